using System;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace WelveNor.Patches
{
    /// <summary>
    /// Filters out unnecessary Unity log spam while keeping important messages
    /// </summary>
    public static class LogFilter
    {
        /// <summary>
        /// Set before any patching, so a second Initialize call returns even if the lookup below
        /// found nothing to patch.
        /// </summary>
        private static bool _initialized = false;
        
        /// <summary>
        /// Initialize the log filter by patching the BepInEx Unity log source
        /// </summary>
        public static void Initialize()
        {
            if (_initialized) return;
            _initialized = true;
            
            var harmony = new Harmony("WelveNor.LogFilter");
            
            // Patch the UnityLogSource.OnUnityLogMessageReceived method if it exists
            var unityLogSourceType = Type.GetType("BepInEx.Logging.UnityLogSource, BepInEx");
            // The type and method are found by name through reflection. If either is absent,
            // nothing is patched and every Unity message passes through.
            if (unityLogSourceType != null)
            {
                var onReceivedMethod = unityLogSourceType.GetMethod(
                    "OnUnityLogMessageReceived",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic
                );
                
                if (onReceivedMethod != null)
                {
                    // Harmony binds the prefix's 'message' parameter by name, so it must match the
                    // original's parameter name. A false return skips the original, so the message
                    // never reaches the BepInEx log.
                    harmony.Patch(
                        original: onReceivedMethod,
                        prefix: new HarmonyMethod(typeof(LogFilter), nameof(FilterUnityLogMessage))
                    );
                }
            }
        }
        
        /// <summary>
        /// Filter function that decides whether to allow/block Unity log messages
        /// Returns false to suppress, true to allow
        /// </summary>
        private static bool FilterUnityLogMessage(string message)
        {
            // Null or empty messages are always let through.
            if (string.IsNullOrEmpty(message))
                return true;
            
            // Suppress Unity shader parsing warnings
            if (message.Contains("Failed to find expected binary shader data"))
                return false;
            
            // Suppress audio resource warnings
            if (message.Contains("Attempting to set time on an audio source that has a resource assigned that is not a clip is ignored"))
                return false;
            
            // Suppress NavMesh warnings
            if (message.Contains("RuntimeNavMeshBuilder: Source mesh") && 
                message.Contains("is skipped because it does not allow read access"))
                return false;
            
            // Suppress AssetBundle duplicate load warnings
            if (message.Contains("AssetBundle welvenor in folder assets is already loaded"))
                return false;
            
            // Allow everything else
            return true;
        }
    }
}
