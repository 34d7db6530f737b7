using System.Collections.Generic;
using UnityEngine;

namespace WelveNor.Core
{
    public static class ReverseTraderHelper
    {
        /// <summary>
        /// Returns null only for a null prefab. An existing Trader or ReverseTrader on the prefab
        /// is reused, not replaced.
        /// </summary>
        public static ReverseTrader SetupReverseTrader(GameObject prefab, string traderName)
        {
            if (prefab == null)
            {
                WelveNorPlugin.WelveNorLogger.LogError("Cannot add ReverseTrader to null prefab");
                return null;
            }

            // Ensure Trader exists for ReverseTrader to work with
            var trader = prefab.GetComponent<Trader>();
            // This is true only when this call adds the Trader. A repeated call on the same prefab
            // finds that Trader and keeps the flag the first call stored.
            bool traderAddedByMod = false;
            if (trader == null)
            {
                trader = prefab.AddComponent<Trader>();
                traderAddedByMod = true; // Mark that we added this trader
            }

            if (!string.IsNullOrEmpty(traderName))
                trader.m_name = traderName;

            var reverseTrader = prefab.GetComponent<ReverseTrader>();
            if (reverseTrader == null)
                reverseTrader = prefab.AddComponent<ReverseTrader>();

            // Store original Trader items BEFORE clearing them
            if (trader.m_items != null && trader.m_items.Count > 0)
            {
                // The copy is taken before the items are cleared below. When the Trader has no
                // items, any earlier snapshot is kept rather than emptied.
                reverseTrader.m_originalTraderItems = new List<Trader.TradeItem>(trader.m_items);
            }

            // Clear trader items to prevent regular selling
            trader.m_items.Clear();

            // Store whether we added this trader
            reverseTrader.m_traderAddedByMod |= traderAddedByMod;

            return reverseTrader;
        }

        public static void AddPurchase(ReverseTrader reverseTrader, string itemName, int amount, string rewardItemName, int rewardAmount, string requiredGlobalKey = "")
        {
            if (reverseTrader == null)
                return;

            // Values are stored as given, with no check on names or amounts.
            reverseTrader.m_purchases.Add(new ReverseTrader.PurchaseItem
            {
                m_itemName = itemName,
                m_amount = amount,
                m_rewardItemName = rewardItemName,
                m_rewardAmount = rewardAmount,
                m_requiredGlobalKey = requiredGlobalKey
            });
        }

        // Set Trader dialog properties, overriding the default Trader.Awake() dialogs
        public static void SetTraderDialogs(GameObject prefab,
            List<string> greets = null,
            List<string> goodbyes = null,
            List<string> startTrade = null,
            List<string> buy = null,
            List<string> sell = null,
            List<string> randomTalk = null)
        {
            // A prefab without a Trader is left untouched.
            var trader = prefab?.GetComponent<Trader>();
            if (trader == null)
                return;

            // A null argument keeps the current list. The given lists are assigned by reference,
            // not copied.
            if (greets != null) trader.m_randomGreets = greets;
            if (goodbyes != null) trader.m_randomGoodbye = goodbyes;
            if (startTrade != null) trader.m_randomStartTrade = startTrade;
            if (buy != null) trader.m_randomBuy = buy;
            if (sell != null) trader.m_randomSell = sell;
            if (randomTalk != null) trader.m_randomTalk = randomTalk;
        }
    }
}
