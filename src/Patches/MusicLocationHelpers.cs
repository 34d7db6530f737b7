using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Audio;

namespace WelveNor.Patches
{
    /// <summary>
    /// Tracks active BMO MusicLocation instances so that MusicMan music can be stopped
    /// and environment music suppressed while the local player is inside a BMO music zone.
    /// </summary>
    public static class MusicLocationTracker
    {
        /// <summary>
        /// Static, so entries last until a later Register drops them. Destroyed locations compare
        /// equal to null in Unity and are skipped in the check below.
        /// </summary>
        private static readonly HashSet<MusicLocation> activeMusicLocations = new HashSet<MusicLocation>();

        /// <summary>
        /// Register a music location when it becomes active
        /// </summary>
        public static void Register(MusicLocation location)
        {
            // Locations destroyed since, as their zones unloaded, are dropped here. A repeated Add
            // of the same instance is ignored by the HashSet.
            activeMusicLocations.RemoveWhere(l => l == null);
            activeMusicLocations.Add(location);
        }

        /// <summary>
        /// Unregister a music location when destroyed
        /// </summary>
        public static void Unregister(MusicLocation location)
        {
            activeMusicLocations.Remove(location);
        }

        /// <summary>
        /// Check if the local player is in any active BMO music location.
        /// Uses a distance check against each location's m_radius.
        /// </summary>
        public static bool IsPlayerInAnyMusicLocation()
        {
            if (Player.m_localPlayer == null)
                return false;

            // Check registered locations
            foreach (var location in activeMusicLocations)
            {
                // The null check runs first, so a destroyed entry left in the set is skipped
                // before its transform is read.
                if (location == null || location.m_audioSource == null)
                    continue;

                // Check if player is within this location's radius
                float distance = Vector3.Distance(location.transform.position, Player.m_localPlayer.transform.position);
                // Both conditions must hold. For example, with radius 20 and the player 15 away, a
                // volume of 0.05 still returns false.
                if (distance <= location.m_radius && location.volume > 0.1f)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Patch MusicMan.UpdateCurrentMusic to stop MusicMan music when player is in a BMO location.
    /// </summary>
    [HarmonyPatch(typeof(MusicMan), "UpdateCurrentMusic")]
    public static class Selririo_MusicManUpdateCurrentMusic
    {
        /// <summary>
        /// Runs before every UpdateCurrentMusic call, so the whole tracked set is scanned each
        /// time.
        /// </summary>
        private static void Prefix(MusicMan __instance)
        {
            // If player is in a BMO music location, stop the current MusicMan music
            if (MusicLocationTracker.IsPlayerInAnyMusicLocation())
            {
                // Only stop when music is playing and nothing is queued
                if (__instance.m_currentMusic != null && __instance.m_queuedMusic == null)
                {
                    __instance.StopMusic();
                }
            }
        }
    }

    /// <summary>
    /// Patch MusicMan.HandleEnvironmentMusic to prevent environment music updates
    /// when player is in a BMO music location.
    /// </summary>
    [HarmonyPatch(typeof(MusicMan), "HandleEnvironmentMusic")]
    public static class Selririo_MusicManHandleEnvironmentMusic
    {
        private static bool Prefix(ref bool __result)
        {
            // If player is in a BMO music location, don't update environment music
            if (MusicLocationTracker.IsPlayerInAnyMusicLocation())
            {
                __result = false; // Don't queue new environment music
                return false; // Skip original method
            }
            return true;
        }
    }

    /// <summary>
    /// Register MusicLocation instances when they become active (enabled).
    /// </summary>
    [HarmonyPatch(typeof(MusicLocation), "Awake")]
    public static class Selririo_MusicLocationAwake
    {
        /// <summary>
        /// Every MusicLocation is added here, with no filter by location, so any tracked music zone
        /// in range suppresses MusicMan.
        /// </summary>
        private static void Postfix(MusicLocation __instance)
        {
            MusicLocationTracker.Register(__instance);
        }
    }

    /// <summary>
    /// Fix MusicLocation outputAudioMixerGroup if it references a non-existent "Music_ontop" mixer group.
    /// Replaces it with MusicMan.instance.m_musicSource.outputAudioMixerGroup.
    /// </summary>
    [HarmonyPatch(typeof(MusicLocation), "Awake")]
    public static class Selririo_MusicLocationFixMixerOutput
    {
        /// <summary>
        /// Runs alongside the registering postfix on the same Awake, and neither depends on the
        /// other.
        /// </summary>
        private static void Postfix(MusicLocation __instance)
        {
            if (__instance.m_audioSource != null && __instance.m_audioSource.outputAudioMixerGroup != null)
            {
                var currentGroup = __instance.m_audioSource.outputAudioMixerGroup.name;
                // Matched by the group's name only. If MusicMan.instance or its music source is
                // not ready at Awake, the group is left unchanged.
                if (currentGroup == "Music_ontop")
                {
                    if (MusicMan.instance != null && MusicMan.instance.m_musicSource != null)
                    {
                        var musicSourceMixerGroup = MusicMan.instance.m_musicSource.outputAudioMixerGroup;
                        if (musicSourceMixerGroup != null)
                        {
                            __instance.m_audioSource.outputAudioMixerGroup = musicSourceMixerGroup;
                        }
                    }
                }
            }
        }
    }
}
