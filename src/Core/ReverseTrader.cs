using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelveNor.Core
{
    /// <summary>
    /// Component that manages purchase entries for reverse trading functionality.
    /// Not part of original Trader class from Valheim.
    /// Attached to trader GameObjects to enable player-to-NPC sales.
    /// </summary>
    public class ReverseTrader : MonoBehaviour
    {
        // Purchase entry class for reverse trading
        [Serializable]
        public class PurchaseItem
        {
            public string m_itemName = ""; // The item to be sold to the trader (player gives this)
            public int m_amount = 1; // Amount of the item to be sold
            public string m_rewardItemName = ""; // The item the trader will give to the player in return
            public int m_rewardAmount = 1; // Amount of the reward item given to player
            public string m_requiredGlobalKey = ""; // Optional: Only available if this global key is set (e.g. "defeated_eikthyr")
        }

        public List<PurchaseItem> m_purchases = new List<PurchaseItem>();

        // Flag to track if this ReverseTrader was added by our mod
        public bool m_traderAddedByMod = false;

        // Store original Trader items before clearing them (for merging purchases with existing items)
        public List<Trader.TradeItem> m_originalTraderItems = new List<Trader.TradeItem>();

        // Purchases stored per prefab name, used to restore purchases on new instances in Awake()
        private static readonly Dictionary<string, List<PurchaseItem>> s_prefabPurchases = new();

        // Restore purchases in Awake (called after instantiation) - restores from static dictionary
        private void Awake()
        {
            // Restores only into an empty list, so purchases already on the object are kept.
            // Nothing is restored while ZNetScene.instance is null.
            if (m_purchases.Count == 0 && ZNetScene.instance != null)
            {
                // Try to restore purchases from stored prefab data
                string prefabName = Utils.GetPrefabName(gameObject);
                if (s_prefabPurchases.TryGetValue(prefabName, out var storedPurchases))
                {
                    // A new list is made so adding or removing entries here leaves the stored list
                    // unchanged. The PurchaseItem objects themselves are still shared with it.
                    m_purchases = new List<PurchaseItem>(storedPurchases);
                }
            }
        }

        // Store purchases for a prefab - called when prefab is setup
        public static void StorePrefabPurchases(string prefabName, List<PurchaseItem> purchases)
        {
            // Stores a copy of the caller's list, so later changes to that list are not seen. A
            // second call with the same prefab name replaces the earlier entry.
            s_prefabPurchases[prefabName] = new List<PurchaseItem>(purchases);
        }

        /// <summary>
        /// Returns a new list each call, holding only the entries whose global key is currently
        /// met.
        /// </summary>
        public List<PurchaseItem> GetAvailablePurchases()
        {
            // Squee prefabs reload their purchases from config at interaction time,
            // so config changes made at runtime apply without a restart.
            if (IsConfiguredSquee())
            {
                RefreshSqueePurchasesFromConfig();
            }

            // Copy purchases applying global key filtering to avoid any timing issues
            var available = new List<PurchaseItem>();
            foreach (var purchase in m_purchases)
            {
                // An entry passes if it has no required key. Every entry also passes while
                // ZoneSystem.instance is null, so keys are only checked once the world is loaded.
                if (string.IsNullOrEmpty(purchase.m_requiredGlobalKey) ||
                    ZoneSystem.instance == null ||
                    ZoneSystem.instance.GetGlobalKey(purchase.m_requiredGlobalKey))
                {
                    available.Add(purchase);
                }
            }
            return available;
        }

        private bool IsConfiguredSquee()
        {
            string prefab = Registration.Config.ReverseTraderPrefabName?.Value ?? "";
            // With no prefab name configured, no instance counts as the configured one and the
            // stored purchases are used unchanged.
            if (string.IsNullOrWhiteSpace(prefab))
            {
                return false;
            }

            string instancePrefab = Utils.GetPrefabName(gameObject);
            // The match ignores case, so "squee" in config matches a prefab named "Squee".
            return string.Equals(instancePrefab, prefab, StringComparison.OrdinalIgnoreCase);
        }

        private void RefreshSqueePurchasesFromConfig()
        {
            // Lists are read in this order, so entries from PurchaseList1 come first in the
            // result.
            var configEntries = new List<BepInEx.Configuration.ConfigEntry<string>>
            {
                Registration.Config.PurchaseList1,
                Registration.Config.PurchaseList2,
                Registration.Config.PurchaseList3,
                Registration.Config.PurchaseList4,
                Registration.Config.PurchaseList5,
                Registration.Config.PurchaseList6,
                Registration.Config.PurchaseList7,
                Registration.Config.PurchaseList8,
                Registration.Config.PurchaseList9,
                Registration.Config.PurchaseList10,
                Registration.Config.PurchaseList11,
                Registration.Config.PurchaseList12,
                Registration.Config.PurchaseList13,
                Registration.Config.PurchaseList14,
                Registration.Config.PurchaseList15,
                Registration.Config.PurchaseList16,
                Registration.Config.PurchaseList17,
                Registration.Config.PurchaseList18,
                Registration.Config.PurchaseList19,
                Registration.Config.PurchaseList20
            };

            // A missing or blank currency setting falls back to "Coins". Every reward uses this
            // currency; the third field of an entry is never read here.
            string configuredCurrency = Registration.Config.SqueeCurrencyPrefab?.Value ?? "Coins";
            if (string.IsNullOrWhiteSpace(configuredCurrency))
            {
                configuredCurrency = "Coins";
            }
            configuredCurrency = configuredCurrency.Trim();

            var newPurchases = new List<PurchaseItem>();
            foreach (var configEntry in configEntries)
            {
                if (configEntry == null || string.IsNullOrWhiteSpace(configEntry.Value))
                {
                    continue;
                }

                // Example: "Wood,10,Coins,5|Stone,20,Coins,3,defeated_eikthyr" yields two entries,
                // the second shown only once that global key is set.
                string[] entries = configEntry.Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string entry in entries)
                {
                    string trimmed = entry.Trim();
                    if (string.IsNullOrWhiteSpace(trimmed))
                    {
                        continue;
                    }

                    // Fields after the fifth are ignored.
                    string[] parts = trimmed.Split(',');
                    if (parts.Length < 4)
                    {
                        WelveNorPlugin.WelveNorLogger.LogWarning($"Invalid Squee purchase entry: '{trimmed}'. Expected ItemPrefab,RequiredAmount,RewardItem,RewardAmount.");
                        continue;
                    }

                    string itemName = parts[0].Trim();
                    // An unparsable amount or reward amount drops the whole entry, without a
                    // warning.
                    if (!int.TryParse(parts[1].Trim(), out int amount))
                    {
                        continue;
                    }
                    if (!int.TryParse(parts[3].Trim(), out int rewardAmount))
                    {
                        continue;
                    }
                    string requiredGlobalKey = parts.Length >= 5 ? parts[4].Trim() : "";

                    // Zero or negative amounts are dropped, as is a blank item name.
                    if (string.IsNullOrWhiteSpace(itemName) || amount <= 0 || rewardAmount <= 0)
                    {
                        continue;
                    }

                    newPurchases.Add(new PurchaseItem
                    {
                        m_itemName = itemName,
                        m_amount = amount,
                        m_rewardItemName = configuredCurrency,
                        m_rewardAmount = rewardAmount,
                        m_requiredGlobalKey = requiredGlobalKey
                    });
                }
            }

            // Replaces the list outright, so clearing every config list leaves this trader with no
            // purchases.
            m_purchases = newPurchases;

            // Keep prefab snapshot synchronized when possible.
            string prefabName = Utils.GetPrefabName(gameObject);
            if (!string.IsNullOrWhiteSpace(prefabName))
            {
                // Updates the snapshot so that instances whose Awake runs later start from the
                // latest config.
                StorePrefabPurchases(prefabName, newPurchases);
            }
        }
    }
}
