/*
 * Builds trader prefabs' reverse-trade setup from the plug-in's config.
 * SetupReverseTraderFromConfig ensures Trader and ReverseTrader components through
 * ReverseTraderHelper. It replaces the purchase list with entries parsed from the first ten
 * purchase-list settings. It also stores a copy under the prefab's name, so that
 * ReverseTrader.Awake can restore the list on new instances. ApplyConfigToExistingTraders reruns
 * that setup on loaded traders. Setup runs only when the config names a prefab, but the passed
 * prefab is not compared with that name here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveNor.Core;
using BepInEx.Configuration;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WelveNor.Managers
{
    public static class ReverseTraderManager
    {
        public static void SetupReverseTraderFromConfig(GameObject prefab)
        {
            if (prefab == null)
            {
                return;
            }

            // Only configure specific prefabs defined in config
            if (string.IsNullOrEmpty(Registration.Config.ReverseTraderPrefabName?.Value))
            {
                return;
            }

            string traderName = Registration.Config.ReverseTraderName?.Value;
            // The helper copies any existing trade items into m_originalTraderItems and empties
            // Trader.m_items. It returns null only for a null prefab.
            var reverseTrader = ReverseTraderHelper.SetupReverseTrader(prefab, traderName);
            if (reverseTrader == null)
            {
                return;
            }

            // Clear existing purchases to ensure fresh setup from config
            reverseTrader.m_purchases.Clear();

            // The parsed list is a fresh object, and StorePrefabPurchases keeps its own copy of
            // it. Later edits to m_purchases therefore don't reach the stored snapshot.
            List<ReverseTrader.PurchaseItem> purchases = ParsePurchaseLists();
            reverseTrader.m_purchases.AddRange(purchases);
            
            // Store purchases in static dictionary for persistence across instantiations
            ReverseTrader.StorePrefabPurchases(Utils.GetPrefabName(prefab), purchases);

            SetupDialogsFromConfig(prefab);
        }

        /// <summary>
        /// Adds only the components and the trader name. Purchases are left as they are.
        /// </summary>
        public static void SetupReverseTrader(GameObject prefab, string name)
        {
            if (prefab == null) return;
            var rt = ReverseTraderHelper.SetupReverseTrader(prefab, name);
            if (rt == null)
            {
                return;
            }
        }

        /// <summary>
        /// Each setting holds entries separated by '|'. Each entry has the form
        /// item,amount,reward,rewardAmount, and any fields after the fourth are ignored, so no
        /// global key is set here. For example, "Wood,10,Coins,5|Stone" yields one purchase: 10
        /// Wood for 5 Coins. "Stone" is dropped because it has fewer than four parts.
        /// </summary>
        private static List<ReverseTrader.PurchaseItem> ParsePurchaseLists()
        {
            var purchases = new List<ReverseTrader.PurchaseItem>();

            // Parse all purchase config entries
            var configs = new[]
            {
                Registration.Config.PurchaseList1?.Value,
                Registration.Config.PurchaseList2?.Value,
                Registration.Config.PurchaseList3?.Value,
                Registration.Config.PurchaseList4?.Value,
                Registration.Config.PurchaseList5?.Value,
                Registration.Config.PurchaseList6?.Value,
                Registration.Config.PurchaseList7?.Value,
                Registration.Config.PurchaseList8?.Value,
                Registration.Config.PurchaseList9?.Value,
                Registration.Config.PurchaseList10?.Value
            };

            foreach (string config in configs)
            {
                if (string.IsNullOrEmpty(config))
                {
                    continue;
                }

                // Split by '|' to get individual purchase entries
                string[] entries = config.Split('|');

                foreach (string entry in entries)
                {
                    if (string.IsNullOrEmpty(entry.Trim()))
                    {
                        continue;
                    }

                    string[] parts = entry.Split(',');
                    if (parts.Length < 4) // Requires at least: item,amount,reward,rewardAmount
                    {
                        continue;
                    }

                    // A number that fails to parse becomes 1, so "Wood,x,Coins,5" asks for 1 Wood.
                    // Zero and negative amounts are kept as given.
                    var purchase = new ReverseTrader.PurchaseItem
                    {
                        m_itemName = parts[0].Trim(),
                        m_amount = int.TryParse(parts[1].Trim(), out int amount) ? amount : 1,
                        m_rewardItemName = parts[2].Trim(),
                        m_rewardAmount = int.TryParse(parts[3].Trim(), out int rewardAmount) ? rewardAmount : 1
                    };

                    purchases.Add(purchase);
                }
            }

            return purchases;
        }

        private static void SetupDialogsFromConfig(GameObject prefab)
        {
            var trader = prefab.GetComponent<Trader>();
            if (trader == null)
            {
                return;
            }
        }

         // Public method to manually refresh existing traders with current config
         // Use this when you want config changes to immediately affect existing traders
         public static void ApplyConfigToExistingTraders()
         {
           // FindObjectsSortMode.None leaves the order unspecified, and by default inactive
           // objects are not returned.
           ReverseTrader[] allReverseTraders = Object.FindObjectsByType<ReverseTrader>(FindObjectsSortMode.None);

           foreach (ReverseTrader reverseTrader in allReverseTraders)
           {
               // Check if this is actually a trader
               Trader traderComponent = reverseTrader.GetComponent<Trader>();
               // Each rerun clears and refills that instance's purchases and overwrites the
               // snapshot stored for its prefab name.
               if (traderComponent != null)
               {
                   // Refresh configuration
                   SetupReverseTraderFromConfig(reverseTrader.gameObject);
               }
           }
        }
    }
}
