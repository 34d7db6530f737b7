/*
 * Replaces the coin-based buy flow of the store GUI with a configurable currency item whenever the
 * open trader is recognized as the Toski NPC. Show and Hide postfixes turn that mode on and off
 * through a shared static flag, and every other hook checks the flag before doing anything, so
 * other traders keep vanilla behavior. While the mode is on, selling is blocked, the sell button
 * is kept hidden, and the buy button, coin counter and coin icons are driven by the player's count
 * of the configured item. A purchase adds the bought item first and then removes the price,
 * calling game methods through reflection so that differing overload signatures still resolve.
 */
using HarmonyLib;
using UnityEngine;
using BepInEx.Configuration;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace WelveNor.Patches
{
    [HarmonyPatch(typeof(StoreGui))]
    public static class ToskiTraderCurrencyPatch
    {
        /// <summary>
        /// Matched exactly against the trader's prefab name, and as a substring of its own object
        /// name or any ancestor's name, ignoring case.
        /// </summary>
        private const string ToskiPrefabName = "NPC_Toski_Selririo";
        /// <summary>
        /// True from a Show on a recognized trader until the next Show or Hide; each patch below
        /// returns early to vanilla behavior when it is false.
        /// </summary>
        private static bool _toskiStoreOpen;
        /// <summary>
        /// Maps each coin image to the sprite it had before the first swap; keeping only the first
        /// value means repeated per-frame swaps never overwrite the real original with the currency
        /// icon.
        /// </summary>
        private static readonly Dictionary<Image, Sprite> OriginalCoinSprites = new Dictionary<Image, Sprite>();
        /// <summary>
        /// The sell button's active state is captured just before it is hidden, so restoring puts
        /// back whatever the store had rather than forcing the button on.
        /// </summary>
        private static bool _originalSellButtonActive = true;

        /* ============================================================
         * STORE MODE
         * ============================================================ */

        private static void ApplyToskiStoreMode(StoreGui store)
        {
            // Records and hides the sell button, then refreshes the counter and icons at once
            // instead of waiting for the next Update.
            if (store == null) return;

            if (store.m_sellButton != null)
            {
                _originalSellButtonActive = store.m_sellButton.gameObject.activeSelf;
                store.m_sellButton.gameObject.SetActive(false);
            }

            UpdateToskiCurrencyDisplay(store);
        }

        private static void RestoreVanillaStoreMode(StoreGui store)
        {
            // Only the sell button is handled here; coin sprites are restored separately by
            // RestoreVanillaCurrencyIcons, and both hooks below call the two together.
            if (store == null) return;

            if (store.m_sellButton != null)
            {
                store.m_sellButton.gameObject.SetActive(_originalSellButtonActive);
            }
        }

        private static void CacheAndApplyToskiCurrencyIcons(StoreGui store, Sprite currencyIcon)
        {
            if (store == null || currencyIcon == null) return;

            // Includes inactive children, so coin images in hidden panels are also swapped and
            // cached.
            Image[] images = store.GetComponentsInChildren<Image>(true);

            foreach (Image img in images)
            {
                if (img == null || img.gameObject == null)
                    continue;

                string goName = img.gameObject.name ?? "";

                // Any Image whose GameObject name contains "coin", in any case, is treated as a
                // coin icon; all others are skipped.
                if (goName.IndexOf("coin", StringComparison.OrdinalIgnoreCase) < 0)
                    continue;

                if (!OriginalCoinSprites.ContainsKey(img))
                    OriginalCoinSprites[img] = img.sprite;

                img.sprite = currencyIcon;
            }
        }

        private static void RestoreVanillaCurrencyIcons()
        {
            // Entries whose Image has been destroyed compare equal to null under Unity's
            // overloaded equality and are skipped.
            foreach (KeyValuePair<Image, Sprite> pair in OriginalCoinSprites)
            {
                if (pair.Key == null) continue;
                pair.Key.sprite = pair.Value;
            }

            // Clearing lets the next Toski session cache fresh originals.
            OriginalCoinSprites.Clear();
        }

        /* ============================================================
         * DETECTION
         * ============================================================ */

        private static bool IsToski(Trader trader)
        {
            // Checks run from most to least specific and stop at the first match: exact prefab
            // name, then the object's name containing the prefab name, then any name up the parent
            // chain, then m_name equal to "Toski". For example, a trader under a parent whose name
            // contains the prefab name matches at the ancestor walk even when its own name does
            // not.
            if (trader == null || trader.gameObject == null)
                return false;

            GameObject go = trader.gameObject;

            string prefab = global::Utils.GetPrefabName(go);
            if (string.Equals(prefab, ToskiPrefabName, StringComparison.OrdinalIgnoreCase))
                return true;

            if (!string.IsNullOrEmpty(go.name) &&
                go.name.IndexOf(ToskiPrefabName, StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            Transform cur = go.transform;
            // The walk starts at the trader's own transform and ends after the scene root, whose
            // parent is null.
            while (cur != null)
            {
                if (!string.IsNullOrEmpty(cur.name) &&
                    cur.name.IndexOf(ToskiPrefabName, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;

                cur = cur.parent;
            }

            if (!string.IsNullOrEmpty(trader.m_name) &&
                string.Equals(trader.m_name, "Toski", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        private static Trader GetCurrentTrader(StoreGui store)
        {
            if (store == null) return null;
            // m_trader is read by field name through Harmony's Traverse.
            return Traverse.Create(store).Field("m_trader").GetValue<Trader>();
        }

        private static Trader.TradeItem GetSelectedItem(StoreGui store)
        {
            if (store == null) return null;
            return Traverse.Create(store).Field("m_selectedItem").GetValue<Trader.TradeItem>();
        }

        /* ============================================================
         * CURRENCY
         * ============================================================ */

        private static string GetCurrencyPrefab()
        {
            // A missing config entry, or one that is blank or whitespace, falls back to "Coins";
            // any other value is trimmed, so " Coins " becomes "Coins".
            string pref = WelveNor.Registration.Config.ToskiCurrencyPrefab?.Value ?? "Coins";

            if (string.IsNullOrWhiteSpace(pref))
                return "Coins";

            return pref.Trim();
        }

        private static int CountPrefab(Inventory inventory, string prefabName)
        {
            if (inventory == null || string.IsNullOrWhiteSpace(prefabName))
                return 0;

            int count = 0;
            // Sums the stack sizes of each item whose drop prefab name equals prefabName, ignoring
            // case; negative stacks count as zero. Example: stacks of 30 and 50 give 80.
            foreach (ItemDrop.ItemData item in inventory.GetAllItems())
            {
                if (item == null || item.m_dropPrefab == null)
                    continue;

                string pn = global::Utils.GetPrefabName(item.m_dropPrefab);
                if (!string.Equals(pn, prefabName, StringComparison.OrdinalIgnoreCase))
                    continue;

                count += Mathf.Max(0, item.m_stack);
            }

            return count;
        }

        private static bool RemovePrefab(Inventory inventory, string prefabName, int amount)
        {
            if (inventory == null || string.IsNullOrWhiteSpace(prefabName) || amount <= 0)
                return false;

            // Refusing up front when the total is short means no stack is reduced for a payment
            // that cannot be made in full.
            int have = CountPrefab(inventory, prefabName);
            if (have < amount)
                return false;

            int remaining = amount;
            // Iterates a copied array so that removing emptied items from the inventory does not
            // change the collection being enumerated.
            ItemDrop.ItemData[] items = inventory.GetAllItems().ToArray();

            foreach (ItemDrop.ItemData item in items)
            {
                if (remaining <= 0) break;
                if (item == null || item.m_dropPrefab == null) continue;

                string pn = global::Utils.GetPrefabName(item.m_dropPrefab);
                if (!string.Equals(pn, prefabName, StringComparison.OrdinalIgnoreCase))
                    continue;

                // Example: paying 60 from stacks of 30 and 50 takes all 30 from the first and
                // removes it, then takes 30 from the second, leaving 20, and returns true.
                int take = Mathf.Min(remaining, item.m_stack);
                item.m_stack -= take;
                remaining -= take;

                if (item.m_stack <= 0)
                    inventory.RemoveItem(item);
            }

            return remaining <= 0;
        }

        /* ============================================================
         * COMPAT CALLS
         * ============================================================ */

        private static ItemDrop.ItemData AddItemCompatible(
            Inventory inventory,
            string prefabName,
            int stack,
            int quality,
            int variant,
            long crafterId,
            string crafterName)
        {
            // Tries the eight-parameter AddItem overload first and falls back to the
            // seven-parameter one; the leading values are the same, and only the trailing bools in
            // the argument array differ.
            MethodInfo mi = AccessTools.Method(
                typeof(Inventory),
                "AddItem",
                new Type[] { typeof(string), typeof(int), typeof(int), typeof(int), typeof(long), typeof(string), typeof(bool), typeof(bool) });

            object[] args;

            if (mi != null)
            {
                args = new object[] { prefabName, stack, quality, variant, crafterId, crafterName, false, true };
            }
            else
            {
                mi = AccessTools.Method(
                    typeof(Inventory),
                    "AddItem",
                    new Type[] { typeof(string), typeof(int), typeof(int), typeof(int), typeof(long), typeof(string), typeof(bool) });

                args = new object[] { prefabName, stack, quality, variant, crafterId, crafterName, false };
            }

            // With neither overload present, the error is logged and null is returned, which the
            // purchase handles the same way as a full inventory.
            if (mi == null)
            {
                WelveNorPlugin.WelveNorLogger.LogError(
                    "Could not find a compatible Inventory.AddItem overload.");
                return null;
            }

            try
            {
                return mi.Invoke(inventory, args) as ItemDrop.ItemData;
            }
            catch (TargetInvocationException tie)
            {
                // Unwraps the reflection wrapper so callers see the exception thrown inside the
                // game method itself.
                throw tie.InnerException ?? tie;
            }
        }

        private static void ShowMessageCompatible(Character character, MessageHud.MessageType type, string message, int amount = 0, Sprite icon = null)
        {
            // Same two-step lookup as AddItemCompatible: the five-parameter Message overload with
            // a trailing false, otherwise the four-parameter one.
            MethodInfo mi = AccessTools.Method(
                typeof(Character),
                "Message",
                new Type[] { typeof(MessageHud.MessageType), typeof(string), typeof(int), typeof(Sprite), typeof(bool) });

            object[] args;

            if (mi != null)
            {
                args = new object[] { type, message, amount, icon, false };
            }
            else
            {
                mi = AccessTools.Method(
                    typeof(Character),
                    "Message",
                    new Type[] { typeof(MessageHud.MessageType), typeof(string), typeof(int), typeof(Sprite) });

                args = new object[] { type, message, amount, icon };
            }

            if (mi == null)
            {
                WelveNorPlugin.WelveNorLogger.LogError(
                    "Could not find a compatible Character.Message overload.");
                return;
            }

            try
            {
                mi.Invoke(character, args);
            }
            catch (TargetInvocationException tie)
            {
                throw tie.InnerException ?? tie;
            }
        }

        private static void CreateEffectsCompatible(EffectList effects, Vector3 position, Quaternion rotation, Transform parent = null, float scale = 1f, int variant = -1)
        {
            if (effects == null) return;

            // Prefers the Create overload ending in a ZDOID, passed as its default value, and
            // otherwise uses the five-parameter form.
            MethodInfo mi = AccessTools.Method(
                typeof(EffectList),
                "Create",
                new Type[] { typeof(Vector3), typeof(Quaternion), typeof(Transform), typeof(float), typeof(int), typeof(ZDOID) });

            object[] args;

            if (mi != null)
            {
                args = new object[] { position, rotation, parent, scale, variant, default(ZDOID) };
            }
            else
            {
                mi = AccessTools.Method(
                    typeof(EffectList),
                    "Create",
                    new Type[] { typeof(Vector3), typeof(Quaternion), typeof(Transform), typeof(float), typeof(int) });

                args = new object[] { position, rotation, parent, scale, variant };
            }

            if (mi == null)
            {
                WelveNorPlugin.WelveNorLogger.LogError(
                    "Could not find a compatible EffectList.Create overload.");
                return;
            }

            try
            {
                mi.Invoke(effects, args);
            }
            catch (TargetInvocationException tie)
            {
                throw tie.InnerException ?? tie;
            }
        }

        /* ============================================================
         * HOOKS
         * ============================================================ */

        [HarmonyPatch("Show")]
        [HarmonyPostfix]
        private static void Show_Postfix(StoreGui __instance, Trader trader)
        {
            // Restoring first undoes any state left from an earlier store session before deciding
            // whether this trader needs the Toski mode.
            RestoreVanillaCurrencyIcons();
            RestoreVanillaStoreMode(__instance);

            _toskiStoreOpen = IsToski(trader);
            if (!_toskiStoreOpen)
                return;

            ApplyToskiStoreMode(__instance);
        }

        [HarmonyPatch("Hide")]
        [HarmonyPostfix]
        private static void Hide_Postfix(StoreGui __instance)
        {
            // Runs after every hide, Toski or not, so coin sprites and the sell button are always
            // returned and the flag is cleared.
            RestoreVanillaCurrencyIcons();
            RestoreVanillaStoreMode(__instance);
            _toskiStoreOpen = false;
        }

        [HarmonyPatch("OnSellItem")]
        [HarmonyPrefix]
        private static bool OnSellItem_Prefix()
        {
            // Returning false from a Harmony prefix skips the original method, so selling does
            // nothing while the Toski store is open.
            if (_toskiStoreOpen)
                return false;

            return true;
        }

        [HarmonyPatch("SellItem")]
        [HarmonyPrefix]
        private static bool SellItem_Prefix()
        {
            if (_toskiStoreOpen)
                return false;

            return true;
        }

        [HarmonyPatch("UpdateBuyButton")]
        [HarmonyPrefix]
        private static bool UpdateBuyButton_Prefix(StoreGui __instance)
        {
            // Re-reads the trader on each call and drops the mode if the store now shows another
            // trader, handing control back to the original method.
            if (!_toskiStoreOpen)
                return true;

            Trader trader = GetCurrentTrader(__instance);
            if (!IsToski(trader))
            {
                _toskiStoreOpen = false;
                return true;
            }

            Player player = Player.m_localPlayer;
            Trader.TradeItem selected = GetSelectedItem(__instance);

            // With no local player or no selection, the button is disabled and the original method
            // is still skipped.
            if (player == null || selected == null)
            {
                __instance.m_buyButton.interactable = false;
                UpdateToskiCurrencyDisplay(__instance);
                return false;
            }

            Inventory inventory = player.GetInventory();
            string currencyPrefab = GetCurrencyPrefab();
            int currencyAmount = CountPrefab(inventory, currencyPrefab);
            // Negative prices are clamped to zero. Example: holding 40 of the currency with a
            // price of 50 leaves the button disabled and shows the localized missing-requirement
            // tooltip; at 50 or more the button is enabled with an empty tooltip.
            int price = Mathf.Max(0, selected.m_price);

            __instance.m_buyButton.interactable = currencyAmount >= price;

            UITooltip tooltip = __instance.m_buyButton.GetComponent<UITooltip>();
            if (tooltip != null)
            {
                tooltip.m_text = currencyAmount < price
                    ? Localization.instance.Localize("$msg_missingrequirement")
                    : "";
            }

            UpdateToskiCurrencyDisplay(__instance);
            return false;
        }

        [HarmonyPatch("UpdateSellButton")]
        [HarmonyPrefix]
        private static bool UpdateSellButton_Prefix(StoreGui __instance)
        {
            if (!_toskiStoreOpen)
                return true;

            if (__instance.m_sellButton != null)
            {
                // The original method is skipped, and the sell button is forced off instead of
                // being set up.
                __instance.m_sellButton.gameObject.SetActive(false);
            }

            UpdateToskiCurrencyDisplay(__instance);
            return false;
        }

        [HarmonyPatch("Update")]
        [HarmonyPostfix]
        private static void Update_Postfix(StoreGui __instance)
        {
            if (!_toskiStoreOpen)
                return;

            // Runs after the store's per-frame Update, so the counter follows inventory changes
            // and the sell button is hidden again if anything has shown it.
            UpdateToskiCurrencyDisplay(__instance);

            if (__instance.m_sellButton != null && __instance.m_sellButton.gameObject.activeSelf)
            {
                __instance.m_sellButton.gameObject.SetActive(false);
            }
        }

        [HarmonyPatch("BuySelectedItem")]
        [HarmonyPrefix]
        private static bool BuySelectedItem_Prefix(StoreGui __instance)
        {
            if (!_toskiStoreOpen)
                return true;

            Trader trader = GetCurrentTrader(__instance);
            if (!IsToski(trader))
            {
                _toskiStoreOpen = false;
                return true;
            }

            Player player = Player.m_localPlayer;
            Trader.TradeItem selected = GetSelectedItem(__instance);

            // Every failure exit returns false, so the vanilla coin purchase never runs for this
            // trader.
            if (player == null || selected == null || selected.m_prefab == null)
                return false;

            Inventory inventory = player.GetInventory();
            string currencyPrefab = GetCurrencyPrefab();
            int price = Mathf.Max(0, selected.m_price);

            int currencyAmount = CountPrefab(inventory, currencyPrefab);
            if (currencyAmount < price)
            {
                ShowMessageCompatible(
                    player,
                    MessageHud.MessageType.Center,
                    string.Format("You need {0} {1}", price, currencyPrefab));
                return false;
            }

            // Quality and variant are copied from the trade prefab's item data; crafter id 0 and
            // an empty crafter name are passed.
            ItemDrop.ItemData itemData = selected.m_prefab.m_itemData;
            if (itemData == null)
                return false;

            string buyPrefabName = global::Utils.GetPrefabName(selected.m_prefab.gameObject);
            if (string.IsNullOrWhiteSpace(buyPrefabName))
                return false;

            // A stack of zero or less still buys one item.
            int buyAmount = Mathf.Max(1, selected.m_stack);

            // The item is added before any currency is taken, so a full inventory leaves the
            // player's currency untouched.
            ItemDrop.ItemData added = AddItemCompatible(
                inventory,
                buyPrefabName,
                buyAmount,
                itemData.m_quality,
                itemData.m_variant,
                0L,
                "");

            if (added == null)
            {
                ShowMessageCompatible(
                    player,
                    MessageHud.MessageType.Center,
                    Localization.instance.Localize("$inventory_full"));
                return false;
            }

            // Free items skip removal entirely, since RemovePrefab returns false for an amount of
            // zero.
            if (price > 0)
            {
                if (!RemovePrefab(inventory, currencyPrefab, price))
                {
                    WelveNorPlugin.WelveNorLogger.LogWarning(
                        "Toski purchase could not remove " + string.Format("{0} x {1}.", price, currencyPrefab));
                    return false;
                }
            }

            if (__instance.m_buyEffects != null)
            {
                CreateEffectsCompatible(
                    __instance.m_buyEffects,
                    __instance.transform.position,
                    Quaternion.identity);
            }

            string itemDisplayName = Localization.instance.Localize(itemData.m_shared.m_name);
            ShowMessageCompatible(
                player,
                MessageHud.MessageType.TopLeft,
                string.Format("Bought {0} x{1} for {2} {3}", itemDisplayName, buyAmount, price, currencyPrefab));

            // Calls the store's private UpdateBuyButton so the button reflects the lowered balance
            // after payment.
            Traverse.Create(__instance).Method("UpdateBuyButton").GetValue();
            UpdateToskiCurrencyDisplay(__instance);
            return false;
        }

        private static void UpdateToskiCurrencyDisplay(StoreGui store)
        {
            // Does nothing outside Toski mode, so vanilla stores keep their own coin text and
            // icons.
            if (store == null || !_toskiStoreOpen)
                return;

            Player player = Player.m_localPlayer;
            if (player == null)
                return;

            string currencyPrefab = GetCurrencyPrefab();
            int currencyAmount = CountPrefab(player.GetInventory(), currencyPrefab);

            // The currency's ItemDrop is looked up in ObjectDB by prefab name; if ObjectDB or the
            // prefab is missing, only the count is shown and the icons stay as they are.
            GameObject currencyObj = ObjectDB.instance != null
                ? ObjectDB.instance.GetItemPrefab(currencyPrefab)
                : null;

            ItemDrop currencyDrop = currencyObj != null
                ? currencyObj.GetComponent<ItemDrop>()
                : null;

            string currencyName = currencyPrefab;
            if (currencyDrop != null &&
                currencyDrop.m_itemData != null &&
                currencyDrop.m_itemData.m_shared != null &&
                !string.IsNullOrEmpty(currencyDrop.m_itemData.m_shared.m_name))
            {
                currencyName = Localization.instance.Localize(currencyDrop.m_itemData.m_shared.m_name);
            }

            if (store.m_coinText != null)
            {
                // The vanilla coin counter text is reused to show the count of the configured
                // item.
                store.m_coinText.text = currencyAmount.ToString();
            }

            if (currencyDrop != null && currencyDrop.m_itemData != null)
            {
                Sprite currencyIcon = currencyDrop.m_itemData.GetIcon();
                if (currencyIcon != null)
                {
                    // Called on every refresh; because the cache keeps only the first original per
                    // image, later calls simply reapply the icon.
                    CacheAndApplyToskiCurrencyIcons(store, currencyIcon);
                }
            }
        }
    }
}
