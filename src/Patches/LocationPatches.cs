/*
 * Turns a configured prefab into a reverse trader and routes its trader and crafting station
 * behavior through Harmony patches. After ObjectDB wakes, the first class looks the configured
 * prefab up in ZNetScene and hands it to ReverseTraderManager, and it undoes the setup on a prefab
 * whose name is no longer configured. ReverseTraderChecker is the shared gate: each trader and
 * crafting station patch first asks it whether the object is the configured reverse trader, and
 * leaves every other object alone. For a matching object, the patches skip Trader.Update, open the
 * store on interaction and hide the hover text when Squee interaction is turned off.
 */
using System.Collections.Generic;
using BepInEx;
using WelveNor.Managers;
using WelveNor.Registration;
using HarmonyLib;
using UnityEngine;

namespace WelveNor.Patches
{
    /// <summary>
    /// ObjectDB patches for reverse trader integration.
    /// Sets up the reverse trader after ObjectDB is initialized.
    /// </summary>
    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    public static class Selririo_ObjectDBAwake
    {
        /// <summary>
        /// Name of the prefab that setup last succeeded on, kept so a later call can tell that the
        /// configured name changed and undo the earlier setup.
        /// </summary>
        private static string lastConfiguredPrefab = null;
        
        [HarmonyPostfix]
        private static void Awake_Postfix(ObjectDB __instance)
        {
            // The Unity bool check also rejects a destroyed ObjectDB, and ZNetScene must exist
            // because the setup looks the prefab up there.
            if (!__instance || !ZNetScene.instance) return;
            SetupReverseTraderFromConfig();
        }
        
        public static void SetupReverseTraderFromConfig()
        {
            var configuredPrefabName = Registration.Config.ReverseTraderPrefabName?.Value;
            
            // Example: the last name was "A" and the config now says "B", so "A" is cleaned up
            // before "B" is set up. If the config is now empty, "A" is still cleaned up and the
            // record is cleared below.
            if (!string.IsNullOrEmpty(lastConfiguredPrefab) && lastConfiguredPrefab != configuredPrefabName)
            {
                CleanupOldPrefab(lastConfiguredPrefab);
            }
            
            if (string.IsNullOrEmpty(configuredPrefabName))
            {
                lastConfiguredPrefab = null;
                return;
            }
            
            // On this early return, or when the prefab is not found, lastConfiguredPrefab keeps
            // its old name. A later call then runs the cleanup for that name again, which returns
            // early once the ReverseTrader component is gone.
            if (ZNetScene.instance == null)
            {
                return;
            }
            
            GameObject prefab = ZNetScene.instance.GetPrefab(configuredPrefabName);
            
            if (prefab == null)
            {
                return;
            }
            
            ReverseTraderManager.SetupReverseTraderFromConfig(prefab);
            // Recorded only after setup ran, so a name whose lookup failed is never treated as
            // configured.
            lastConfiguredPrefab = configuredPrefabName;
        }
        
        /// <summary>
        /// Reverses the setup on the prefab itself: restores the saved item list, removes
        /// ReverseTrader, and removes Trader only if the mod added it.
        /// </summary>
        private static void CleanupOldPrefab(string oldPrefabName)
        {
            if (ZNetScene.instance == null) return;
            
            GameObject oldPrefab = ZNetScene.instance.GetPrefab(oldPrefabName);
            if (oldPrefab == null) return;
            
            Core.ReverseTrader reverseTrader = oldPrefab.GetComponent<Core.ReverseTrader>();
            if (reverseTrader == null) return;
            
            // Read before the component is destroyed below, since it lives on that component.
            bool traderAddedByMod = reverseTrader.m_traderAddedByMod;
            Trader trader = oldPrefab.GetComponent<Trader>();
            
            // Restores only when a non-empty saved list exists. The list is copied, so the trader
            // does not share the saved list object.
            if (trader != null && reverseTrader.m_originalTraderItems != null && reverseTrader.m_originalTraderItems.Count > 0)
            {
                trader.m_items = new List<Trader.TradeItem>(reverseTrader.m_originalTraderItems);
            }
            
            Object.DestroyImmediate(reverseTrader);
            
            if (traderAddedByMod && trader != null)
            {
                Object.DestroyImmediate(trader);
            }
        }
        
    }
    
    
    /// <summary>
    /// True only when a configured name exists, the object carries a ReverseTrader component and
    /// its prefab name equals the configured name.
    /// </summary>
    internal static class ReverseTraderChecker
    {
        public static bool IsConfiguredReverseTrader(GameObject obj)
        {
            if (obj == null) return false;
            
            var configuredPrefabName = Registration.Config.ReverseTraderPrefabName?.Value;
            if (string.IsNullOrEmpty(configuredPrefabName)) return false;
            
            var reverseTrader = obj.GetComponent<Core.ReverseTrader>();
            if (reverseTrader == null) return false;
            
            string prefabName = Utils.GetPrefabName(obj);
            return prefabName == configuredPrefabName;
        }
        
        public static bool IsSqueeInteractionEnabled()
        {
            // A missing config entry counts as enabled.
            return Registration.Config.SqueeTraderEnabled == null || Registration.Config.SqueeTraderEnabled.Value;
        }
    }
    
    [HarmonyPatch(typeof(Trader), "Start")]
    public static class Selririo_TraderStart
    {
        [HarmonyPostfix]
        private static void Start_Postfix(Trader __instance)
        {
            if (!ReverseTraderChecker.IsConfiguredReverseTrader(__instance.gameObject)) return;
            
            // On a configured reverse trader without any Animator in its children, the scheduled
            // RandomTalk invocation is cancelled.
            if (__instance.GetComponentInChildren<Animator>() == null)
            {
                __instance.CancelInvoke("RandomTalk");
            }
        }
    }
    
    [HarmonyPatch(typeof(Trader), "Update")]
    public static class Selririo_TraderUpdate
    {
        [HarmonyPrefix]
        private static bool Update_Prefix(Trader __instance)
        {
            // Returning false skips Trader.Update entirely for the configured reverse trader.
            // Every other trader runs the original.
            if (ReverseTraderChecker.IsConfiguredReverseTrader(__instance.gameObject))
            {
                return false;
            }
            return true;
        }
    }
    
    [HarmonyPatch(typeof(Trader), "Interact")]
    public static class Selririo_TraderInteract
    {
        [HarmonyPrefix]
        private static bool Interact_Prefix(Trader __instance, Humanoid character, bool hold, bool alt, ref bool __result)
        {
            if (!ReverseTraderChecker.IsConfiguredReverseTrader(__instance.gameObject)) return true;
            if (!ReverseTraderChecker.IsSqueeInteractionEnabled())
            {
                __result = false;
                return false;
            }
            // A held interaction does nothing. A single press opens the store when StoreGui
            // exists. Every path for the reverse trader reports false and skips the original
            // Interact.
            if (hold) 
            {
                __result = false;
                return false;
            }
            
            if (StoreGui.instance != null)
            {
                StoreGui.instance.Show(__instance);
            }
            
            __result = false;
            return false;
        }
    }

    [HarmonyPatch(typeof(CraftingStation), "Interact")]
    public static class Selririo_CraftingStationInteract
    {
        [HarmonyPrefix]
        private static bool Interact_Prefix(CraftingStation __instance, Humanoid user, bool repeat, bool alt, ref bool __result)
        {
            // Repeated interactions go to the original method untouched.
            if (repeat) return true;
            
            if (!ReverseTraderChecker.IsConfiguredReverseTrader(__instance.gameObject))
            {
                return true;
            }

            if (!ReverseTraderChecker.IsSqueeInteractionEnabled())
            {
                __result = false;
                return false;
            }

            // The store needs a Trader on the same object. Without one, the station falls back to
            // its normal crafting interaction, as it also does when StoreGui is missing.
            Trader trader = __instance.GetComponent<Trader>();
            if (trader == null)
            {
                return true;
            }

            if (StoreGui.instance != null)
            {
                StoreGui.instance.Show(trader);
                __result = false;
                return false; 
            }

            return true;
        }
    }
    
    [HarmonyPatch(typeof(Trader), "GetHoverText")]
    public static class Selririo_TraderGetHoverText
    {
        [HarmonyPrefix]
        private static bool GetHoverText_Prefix(Trader __instance, ref string __result)
        {
            if (!ReverseTraderChecker.IsConfiguredReverseTrader(__instance.gameObject))
            {
                return true;
            }
            
            // When interaction is enabled, the original hover text is kept.
            if (ReverseTraderChecker.IsSqueeInteractionEnabled())
            {
                return true;
            }
            
            // An empty hover text hides the prompt, matching the Interact patches that do nothing
            // while Squee interaction is disabled.
            __result = "";
            return false;
        }
    }
}
