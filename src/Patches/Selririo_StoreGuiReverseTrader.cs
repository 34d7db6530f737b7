/*
 * Turns the game's store window into a sell-only counter for traders set up as reverse traders:
 * the player hands over listed items and gets a reward item back. Harmony prefixes on Show,
 * FillList, UpdateBuyButton, UpdateSellButton, OnSellItem and SellItem check the shared
 * currentReverseTrader field. When it is set for a configured trader, they skip the original and
 * run the replacements here, and a postfix on Hide clears it. Show has to run first: it sets the
 * field, wires the sell button, builds the rows and refreshes the button and the currency text. A
 * sale maps the highlighted row to its offer through rowOfferIndices, removes the required items
 * and adds the reward, and gives the items back if the reward could not be added.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelveNor.Core;
using BepInEx;
using WelveNor.Registration;
using TMPro;

namespace WelveNor.Patches
{
  [HarmonyPatch(typeof(StoreGui))]
  public static class Selririo_StoreGuiReverseTrader
  {
    /// <summary>
    /// Non-null only while a reverse-trader store is open. Show sets it, and Show, Hide and
    /// FillList clear it. Every prefix and postfix here uses it to decide whether to take over from
    /// the original method.
    /// </summary>
    private static ReverseTrader currentReverseTrader;

    // The offer index of each row: offers that cannot be shown get no row, so the two can differ.
    private static readonly List<int> rowOfferIndices = new List<int>();

    /// <summary>
    /// Falls back to "Coins" when the config entry is missing, null or only whitespace, and trims
    /// anything else, so " Coins " becomes "Coins".
    /// </summary>
    private static string GetSqueeCurrencyPrefab()
    {
      var configured = Config.SqueeCurrencyPrefab?.Value ?? "Coins";
      return string.IsNullOrWhiteSpace(configured) ? "Coins" : configured.Trim();
    }

    /// <summary>
    /// Sums stack sizes of items whose drop prefab name matches, ignoring case. A null inventory or
    /// a blank name gives 0, and negative stacks count as 0, so stacks of 10 and 15 give 25.
    /// </summary>
    private static int CountCurrency(Inventory inventory, string prefabName)
    {
      if (inventory == null || string.IsNullOrWhiteSpace(prefabName))
        return 0;

      var total = 0;
      foreach (var item in inventory.GetAllItems())
      {
        if (item == null || item.m_dropPrefab == null)
          continue;

        // Matches on the prefab name rather than the localized display name, so the count does not
        // depend on the player's language.
        var itemPrefabName = Utils.GetPrefabName(item.m_dropPrefab);
        if (!string.Equals(itemPrefabName, prefabName, StringComparison.OrdinalIgnoreCase))
          continue;

        total += Mathf.Max(0, item.m_stack);
      }

      return total;
    }

    /// <summary>
    /// Shows how much of the configured currency the player carries in the store's coin text, and
    /// swaps the currency's icon into the store's coin images. It returns early when no reverse
    /// trade is active or there is no local player.
    /// </summary>
    private static void UpdateSqueeCurrencyDisplay(StoreGui instance)
    {
      if (instance == null || currentReverseTrader == null || Player.m_localPlayer == null)
        return;

      var currencyPrefab = GetSqueeCurrencyPrefab();
      var inventory = Player.m_localPlayer.GetInventory();
      var squeeCount = CountCurrency(inventory, currencyPrefab);

      // Set the main currency text to the amount carried.
      if (instance.m_coinText != null)
      {
        // The text is set before the icon lookup, so the amount is still shown when the currency
        // prefab or its icon cannot be found.
        instance.m_coinText.text = $"{squeeCount}";
      }

      // Also update any coin icons in the root UI by looking for child images whose
      // name contains "coin" and replacing their sprite with the SquEE icon.
      var itemPrefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(currencyPrefab) : null;
      var itemDrop = itemPrefab != null ? itemPrefab.GetComponent<ItemDrop>() : null;
      if (itemDrop == null || itemDrop.m_itemData == null)
        return;

      var replacement = itemDrop.m_itemData.GetIcon();
      if (replacement == null)
        return;

      // Passing true includes inactive children, so coin images that are hidden at this moment
      // also get the new sprite.
      foreach (var image in instance.GetComponentsInChildren<UnityEngine.UI.Image>(true))
      {
        if (image == null || image.gameObject == null)
          continue;

        var name = image.gameObject.name ?? "";
        if (name.IndexOf("coin", StringComparison.OrdinalIgnoreCase) >= 0)
        {
          image.sprite = replacement;
        }
      }
    }


    /// <summary>
    /// Runs before the original Show. Returning false keeps the original from opening the normal
    /// buy and sell store.
    /// </summary>
    [HarmonyPatch("Show")]
    [HarmonyPrefix]
    private static bool Show_Prefix(StoreGui __instance, Trader trader)
    {
      // Cleared first so that a reverse trade from an earlier visit never carries over into this
      // one.
      currentReverseTrader = null;

      var traverse = Traverse.Create(__instance);
      // Drops the store's own selected trade item; the reverse rows keep their selection only in
      // each row's "selected" child.
      traverse.Field("m_selectedItem").SetValue(null);

      if (trader != null && ReverseTraderChecker.IsConfiguredReverseTrader(trader.gameObject))
      {
        // With the interaction turned off, the store is not opened at all for a configured reverse
        // trader.
        if (!ReverseTraderChecker.IsSqueeInteractionEnabled())
        {
          return false;
        }

        var reverseTrader = trader.GetComponent<ReverseTrader>();
        // A configured trader without a ReverseTrader component falls through to the normal store.
        if (reverseTrader == null)
          return true;

        currentReverseTrader = reverseTrader;

        __instance.m_rootPanel.SetActive(true);
        // Stores the trader in the private field, because the FillList, UpdateBuyButton and
        // UpdateSellButton prefixes read it back to confirm the trader is still a reverse trader.
        traverse.Field("m_trader").SetValue(trader);

        __instance.m_buyButton.gameObject.SetActive(false);
        __instance.m_sellButton.gameObject.SetActive(true);

        // Drops the handler from any earlier visit before adding this trader's, so one click never
        // sells twice or to the wrong trader.
        __instance.m_sellButton.onClick.RemoveAllListeners();
        __instance.m_sellButton.onClick.AddListener(() => SellToReverseTrader(__instance, reverseTrader));

        // The rows must exist before UpdateReverseSellButton, which reads the highlighted row to
        // find the offer.
        FillReverseTraderList(__instance, reverseTrader);
        UpdateReverseSellButton(__instance);

        UpdateSqueeCurrencyDisplay(__instance);
        return false;
      }

      // For a normal trader the buttons are shown again and the reverse-trade click handler is
      // removed, so selling runs only through the original store logic.
      __instance.m_buyButton.gameObject.SetActive(true);
      __instance.m_sellButton.gameObject.SetActive(true);
      __instance.m_sellButton.onClick.RemoveAllListeners();
      return true;
    }

    [HarmonyPatch("Hide")]
    [HarmonyPostfix]
    private static void Hide_Postfix()
    {
      currentReverseTrader = null;
    }

    [HarmonyPatch("FillList")]
    [HarmonyPrefix]
    private static bool FillList_Prefix(StoreGui __instance)
    {
      // If the trader in m_trader is no longer a configured reverse trader, the state is cleared
      // and the original list is built instead.
      if (currentReverseTrader != null)
      {
        var traverse = Traverse.Create(__instance);
        var trader = traverse.Field("m_trader").GetValue<Trader>();
        if (trader != null && ReverseTraderChecker.IsConfiguredReverseTrader(trader.gameObject))
        {
          FillReverseTraderList(__instance, currentReverseTrader);
          return false;
        }

        currentReverseTrader = null;
      }

      return true;
    }

    /// <summary>
    /// While a reverse trade is active, the original sell handlers are skipped; the sell button
    /// calls SellToReverseTrader instead.
    /// </summary>
    [HarmonyPatch("OnSellItem")]
    [HarmonyPrefix]
    private static bool OnSellItem_Prefix()
    {
      return currentReverseTrader == null;
    }

    [HarmonyPatch("SellItem")]
    [HarmonyPrefix]
    private static bool SellItem_Prefix()
    {
      return currentReverseTrader == null;
    }

    /// <summary>
    /// Keeps the buy button hidden on every refresh while a reverse trade is open.
    /// </summary>
    [HarmonyPatch("UpdateBuyButton")]
    [HarmonyPrefix]
    private static bool UpdateBuyButton_Prefix(StoreGui __instance)
    {
      if (currentReverseTrader != null)
      {
        var traverse = Traverse.Create(__instance);
        var trader = traverse.Field("m_trader").GetValue<Trader>();
        if (trader != null && ReverseTraderChecker.IsConfiguredReverseTrader(trader.gameObject))
        {
          __instance.m_buyButton.gameObject.SetActive(false);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Replaces the original sell-button check with the offer-based check for the reverse trader.
    /// </summary>
    [HarmonyPatch("UpdateSellButton")]
    [HarmonyPrefix]
    private static bool UpdateSellButton_Prefix(StoreGui __instance)
    {
      if (currentReverseTrader != null)
      {
        var traverse = Traverse.Create(__instance);
        var trader = traverse.Field("m_trader").GetValue<Trader>();
        if (trader != null && ReverseTraderChecker.IsConfiguredReverseTrader(trader.gameObject))
        {
          UpdateReverseSellButton(__instance);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Rebuilds the rows from the trader's current offers and keeps the earlier highlighted row
    /// when it is still in range. An offer is skipped when its item or reward prefab has no
    /// ItemDrop, or when the row lacks an icon image, icons or a name text. Skipped offers leave no
    /// row, which is why rowOfferIndices is needed.
    /// </summary>
    private static void FillReverseTraderList(StoreGui instance, ReverseTrader reverseTrader)
    {
      var traverse = Traverse.Create(instance);
      var itemList = traverse.Field("m_itemList").GetValue<List<GameObject>>();
      var listRoot = instance.m_listRoot;
      var listElement = instance.m_listElement;
      var itemSpacing = instance.m_itemSpacing;
      var minSizeDelta = traverse.Field("m_itemlistBaseSize").GetValue<float>();
      var tooltipAnchor = instance.m_tooltipAnchor;

      // Read before the old rows are destroyed, since the selection lives only in those rows'
      // "selected" children.
      var selectedIndex = GetSelectedReverseItemIndex(instance);

      foreach (var go in itemList)
        UnityEngine.Object.Destroy(go);
      itemList.Clear();
      rowOfferIndices.Clear();

      var availablePurchases = reverseTrader.GetAvailablePurchases();
      // The height uses the full offer count, skipped ones included, but never drops below the
      // store's base size: with 3 offers at spacing 64 that is 192, so a base of 400 wins.
      listRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(minSizeDelta, availablePurchases.Count * itemSpacing));

      for (var i = 0; i < availablePurchases.Count; i++)
      {
        var purchase = availablePurchases[i];

        var itemPrefab = ObjectDB.instance.GetItemPrefab(purchase.m_itemName);
        if (itemPrefab == null)
          continue;

        var itemDrop = itemPrefab.GetComponent<ItemDrop>();
        if (itemDrop == null || itemDrop.m_itemData == null)
          continue;

        var rewardPrefab = ObjectDB.instance.GetItemPrefab(purchase.m_rewardItemName);
        if (rewardPrefab == null)
          continue;
          
        var rewardItemDrop = rewardPrefab.GetComponent<ItemDrop>();
        if (rewardItemDrop == null || rewardItemDrop.m_itemData == null)
          continue;

        try
        {
          var element = UnityEngine.Object.Instantiate(listElement, listRoot);
          element.SetActive(true);

          var elementTransform = element.transform as RectTransform;
          // Centres the row across the list and also uses the margin as a top offset. With a list
          // width of 300 and a row width of 280, the offset is 10, so row 2 at spacing 64 sits at
          // y = -128 - 10 = -138.
          var xOffset = (listRoot.rect.width - elementTransform.rect.width) / 2;
          elementTransform.anchoredPosition = new Vector2(xOffset, (i * -itemSpacing) - xOffset);

          // Counts by the shared item name and includes the amount shown in the row, so an offer
          // of 5 with 4 carried is drawn as not affordable.
          var canAfford = Player.m_localPlayer.GetInventory().CountItems(itemDrop.m_itemData.m_shared.m_name, -1, true) >= purchase.m_amount;

          var icon = element.transform.Find("icon").GetComponent<Image>();
          if (icon == null || itemDrop.m_itemData.m_shared.m_icons == null || itemDrop.m_itemData.m_shared.m_icons.Length == 0)
          {
            UnityEngine.Object.Destroy(element);
            continue;
          }

          icon.sprite = itemDrop.m_itemData.m_shared.m_icons[0];
          icon.color = canAfford ? UnityEngine.Color.white : new UnityEngine.Color(1f, 0f, 1f, 0f);

          var nameTransform = element.transform.Find("name");
          if (nameTransform == null)
          {
            UnityEngine.Object.Destroy(element);
            continue;
          }

          var nameText = nameTransform.GetComponent<TMP_Text>();
          if (nameText == null)
          {
            UnityEngine.Object.Destroy(element);
            continue;
          }

          var itemName = Localization.instance.Localize(itemDrop.m_itemData.m_shared.m_name);
          // The amount is added to the name only when more than one is needed, for example "Name
          // x3".
          if (purchase.m_amount > 1)
            itemName = $"{itemName} x{purchase.m_amount}";
          nameText.text = itemName;
          nameText.color = canAfford ? UnityEngine.Color.white : UnityEngine.Color.grey;

          // The tooltip shows the item's own tooltip followed by the reward name and amount.
          var tooltip = $"{itemDrop.m_itemData.GetTooltip(-1)}\n\n<color=yellow>Reward:</color>\n{rewardItemDrop.m_itemData.m_shared.m_name} x{purchase.m_rewardAmount}";
          element.GetComponent<UITooltip>().Set(itemDrop.m_itemData.m_shared.m_name, tooltip, tooltipAnchor, UnityEngine.Vector2.zero);

          // Update quantity display
          var priceTransform = element.transform.Find("price");
          // Looks first for a direct child named "price" and then searches all descendants, so a
          // price label nested deeper in the row is still found.
          if (priceTransform == null)
          {
            foreach (var child in element.GetComponentsInChildren<Transform>())
            {
              if (child.name == "price")
              {
                priceTransform = child;
                break;
              }
            }
          }

          if (priceTransform != null)
          {
            var priceText = priceTransform.GetComponent<TMP_Text>();
            if (priceText != null)
            {
              // The price label shows how much of the reward the offer gives, not a cost in coins.
              priceText.text = $"{purchase.m_rewardAmount}";
              if (!canAfford)
                priceText.color = UnityEngine.Color.grey;
            }
          }

          var rewardIcon = rewardItemDrop.m_itemData.GetIcon();
          if (rewardIcon != null)
          {
            // As in the currency display, any image whose name contains "coin" gets the reward's
            // icon, so the row shows what the player is paid in.
            foreach (var image in element.GetComponentsInChildren<UnityEngine.UI.Image>(true))
            {
              if (image == null || image.gameObject == null)
                continue;

              var imageName = image.gameObject.name ?? "";
              if (imageName.IndexOf("coin", StringComparison.OrdinalIgnoreCase) >= 0)
              {
                image.sprite = rewardIcon;
              }
            }
          }

          // The row's own index, which differs from the offer index once an offer was skipped.
          var capturedIndex = itemList.Count;
          element.GetComponent<Button>().onClick.AddListener(() => OnSelectedReverseItem(instance, capturedIndex));
          // Kept in step with itemList: both lists gain one entry per finished row, so row n's
          // offer is rowOfferIndices[n].
          rowOfferIndices.Add(i);
          itemList.Add(element);
        }
        catch (Exception ex)
        {
          // A failure while building one row is logged and the loop moves on to the next offer.
          WelveNorPlugin.WelveNorLogger.LogError($"Exception creating UI element: {ex.Message}");
        }
      }

      // If no row was highlighted, or the list is now shorter, the first row is highlighted; with
      // no rows the call changes nothing.
      if (selectedIndex >= 0 && selectedIndex < itemList.Count)
        SelectReverseItem(instance, selectedIndex, false);
      else
        SelectReverseItem(instance, 0, false);
    }

    private static void OnSelectedReverseItem(StoreGui instance, int index)
    {
      SelectReverseItem(instance, index, false);
      UpdateReverseSellButton(instance);
    }

    /// <summary>
    /// Turns on the "selected" child of the chosen row only. With center set and a non-negative
    /// index, it scrolls that row into view. It always clears the store's own m_selectedItem.
    /// </summary>
    private static void SelectReverseItem(StoreGui instance, int index, bool center)
    {
      var traverse = Traverse.Create(instance);
      var itemList = traverse.Field("m_itemList").GetValue<List<GameObject>>();

      for (var i = 0; i < itemList.Count; i++)
      {
        itemList[i].transform.Find("selected").gameObject.SetActive(i == index);
      }

      if (center && index >= 0)
        instance.m_itemEnsureVisible.CenterOnItem(itemList[index].transform as RectTransform);

      traverse.Field("m_selectedItem").SetValue(null);
    }

    /// <summary>
    /// Returns the first row whose "selected" child is active, or 0 when none is, so row 0 counts
    /// as selected by default.
    /// </summary>
    private static int GetSelectedReverseItemIndex(StoreGui instance)
    {
      var itemList = Traverse.Create(instance).Field("m_itemList").GetValue<List<GameObject>>();

      for (var i = 0; i < itemList.Count; i++)
      {
        if (itemList[i].transform.Find("selected").gameObject.activeSelf)
          return i;
      }

      return 0;
    }

    /// <summary>
    /// Maps the highlighted row to its offer index. With offers 0, 1 and 2 and offer 1 skipped,
    /// rowOfferIndices is [0, 2], so row 1 gives offer 2. With no rows the result is -1.
    /// </summary>
    private static int GetSelectedReverseOfferIndex(StoreGui instance)
    {
      var row = GetSelectedReverseItemIndex(instance);
      return row < rowOfferIndices.Count ? rowOfferIndices[row] : -1;
    }

    /// <summary>
    /// Enables the sell button only when the player carries enough of the offer's item and has an
    /// empty slot for the reward. The tooltip says which of the two is missing. Reads
    /// currentReverseTrader, so it is only called while a reverse trade is open.
    /// </summary>
    private static void UpdateReverseSellButton(StoreGui instance)
    {
      var availablePurchases = currentReverseTrader.GetAvailablePurchases();
      var selectedIndex = GetSelectedReverseOfferIndex(instance);

      if (selectedIndex >= 0 && selectedIndex < availablePurchases.Count)
      {
        var selectedPurchase = availablePurchases[selectedIndex];
        
        var inventory = Player.m_localPlayer.GetInventory();
        var allItems = inventory.GetAllItems();
        var currentAmount = 0;
        foreach (var item in allItems)
        {
          // Matches on the drop prefab's name exactly, the same rule SellToReverseTrader uses
          // before it takes items.
          if (item.m_dropPrefab != null && item.m_dropPrefab.name == selectedPurchase.m_itemName)
          {
            currentAmount += item.m_stack;
          }
        }
        
        var hasEnough = currentAmount >= selectedPurchase.m_amount;
        var hasEmptySlot = inventory.HaveEmptySlot();
        instance.m_sellButton.interactable = hasEnough && hasEmptySlot;

        var tooltip = instance.m_sellButton.GetComponent<UITooltip>();
        if (!hasEnough)
          tooltip.m_text = Localization.instance.Localize("$msg_missingrequirement");
        else if (!hasEmptySlot)
          tooltip.m_text = Localization.instance.Localize("$inventory_full");
        else
          tooltip.m_text = "";
      }
      else
      {
        // An out-of-range offer, such as -1 when there are no rows, leaves the button disabled.
        instance.m_sellButton.interactable = false;
      }

      UpdateSqueeCurrencyDisplay(instance);
    }

    /// <summary>
    /// Refreshes the currency text and icons each frame while a reverse trade is open, so inventory
    /// changes made with the store open show up.
    /// </summary>
    [HarmonyPatch("Update")]
    [HarmonyPostfix]
    private static void Update_Postfix(StoreGui __instance)
    {
      if (currentReverseTrader == null)
        return;

      var trader = Traverse.Create(__instance).Field("m_trader").GetValue<Trader>();
      if (trader == null || !ReverseTraderChecker.IsConfiguredReverseTrader(trader.gameObject))
        return;

      UpdateSqueeCurrencyDisplay(__instance);
    }


    /// <summary>
    /// Calls whichever Inventory.AddItem overload exists, trying the eight-parameter one first and
    /// then the seven-parameter one. It returns the added item, or null when the call adds nothing
    /// or no overload is found. Errors thrown inside the call are rethrown unwrapped, not as
    /// TargetInvocationException.
    /// </summary>
    private static ItemDrop.ItemData AddItemCompatible(
      Inventory inventory,
      string prefabName,
      int stack,
      int quality,
      int variant,
      long crafterId,
      string crafterName)
    {
      var addItem8 = AccessTools.Method(typeof(Inventory), "AddItem", new[]
      {
        typeof(string), typeof(int), typeof(int), typeof(int), typeof(long), typeof(string), typeof(bool), typeof(bool)
      });
      if (addItem8 != null)
      {
        var args = new object[] { prefabName, stack, quality, variant, crafterId, crafterName, false, true };
        try
        {
          return addItem8.Invoke(inventory, args) as ItemDrop.ItemData;
        }
        catch (System.Reflection.TargetInvocationException tie)
        {
          throw tie.InnerException ?? tie;
        }
      }

      var addItem7 = AccessTools.Method(typeof(Inventory), "AddItem", new[]
      {
        typeof(string), typeof(int), typeof(int), typeof(int), typeof(long), typeof(string), typeof(bool)
      });
      if (addItem7 != null)
      {
        var args = new object[] { prefabName, stack, quality, variant, crafterId, crafterName, false };
        try
        {
          return addItem7.Invoke(inventory, args) as ItemDrop.ItemData;
        }
        catch (System.Reflection.TargetInvocationException tie)
        {
          throw tie.InnerException ?? tie;
        }
      }

      WelveNorPlugin.WelveNorLogger.LogError("Could not find a compatible Inventory.AddItem overload.");
      return null;
    }

    /// <summary>
    /// Shows a message on the character through whichever Character.Message overload exists, five
    /// parameters first and then four. If neither is found it only logs an error.
    /// </summary>
    private static void ShowMessageCompatible(Character character, MessageHud.MessageType type, string message, int amount = 0, Sprite icon = null)
    {
      var message5 = AccessTools.Method(typeof(Character), "Message", new[]
      {
        typeof(MessageHud.MessageType), typeof(string), typeof(int), typeof(Sprite), typeof(bool)
      });
      if (message5 != null)
      {
        var args = new object[] { type, message, amount, icon, false };
        try
        {
          message5.Invoke(character, args);
        }
        catch (System.Reflection.TargetInvocationException tie)
        {
          throw tie.InnerException ?? tie;
        }
        return;
      }

      var message4 = AccessTools.Method(typeof(Character), "Message", new[]
      {
        typeof(MessageHud.MessageType), typeof(string), typeof(int), typeof(Sprite)
      });
      if (message4 != null)
      {
        var args = new object[] { type, message, amount, icon };
        try
        {
          message4.Invoke(character, args);
        }
        catch (System.Reflection.TargetInvocationException tie)
        {
          throw tie.InnerException ?? tie;
        }
        return;
      }

      WelveNorPlugin.WelveNorLogger.LogError("Could not find a compatible Character.Message overload.");
    }

    /// <summary>
    /// Spawns the effects through whichever EffectList.Create overload exists, the one with a ZDOID
    /// argument first, given default(ZDOID), and then the one without. Null effects do nothing.
    /// </summary>
    private static void CreateEffectsCompatible(
      EffectList effects,
      Vector3 position,
      Quaternion rotation,
      Transform parent = null,
      float scale = 1f,
      int variant = -1)
    {
      if (effects == null)
        return;

      var create6 = AccessTools.Method(typeof(EffectList), "Create", new[]
      {
        typeof(Vector3), typeof(Quaternion), typeof(Transform), typeof(float), typeof(int), typeof(ZDOID)
      });
      if (create6 != null)
      {
        var args = new object[] { position, rotation, parent, scale, variant, default(ZDOID) };
        try
        {
          create6.Invoke(effects, args);
        }
        catch (System.Reflection.TargetInvocationException tie)
        {
          throw tie.InnerException ?? tie;
        }
        return;
      }

      var create5 = AccessTools.Method(typeof(EffectList), "Create", new[]
      {
        typeof(Vector3), typeof(Quaternion), typeof(Transform), typeof(float), typeof(int)
      });
      if (create5 != null)
      {
        var args = new object[] { position, rotation, parent, scale, variant };
        try
        {
          create5.Invoke(effects, args);
        }
        catch (System.Reflection.TargetInvocationException tie)
        {
          throw tie.InnerException ?? tie;
        }
        return;
      }

      WelveNorPlugin.WelveNorLogger.LogError("Could not find a compatible EffectList.Create overload.");
    }

    /// <summary>
    /// Runs when the sell button is clicked. It rechecks the amount carried, removes exactly the
    /// offer's amount, then adds the reward. On success it plays the sell effects, shows a message
    /// and rebuilds the rows. If the reward comes back null, the removed amount is added back as
    /// one stack.
    /// </summary>
    private static void SellToReverseTrader(StoreGui instance, ReverseTrader reverseTrader)
    {
      var availablePurchases = reverseTrader.GetAvailablePurchases();
      var selectedIndex = GetSelectedReverseOfferIndex(instance);

      // The offer comes from the highlighted row, read again here, because the list may have
      // changed since the button was enabled.
      if (selectedIndex < 0 || selectedIndex >= availablePurchases.Count)
        return;

      var selectedPurchase = availablePurchases[selectedIndex];

      var inventory = Player.m_localPlayer.GetInventory();
      var allItems = inventory.GetAllItems();
      var currentAmount = 0;
      foreach (var item in allItems)
      {
        if (item.m_dropPrefab != null && item.m_dropPrefab.name == selectedPurchase.m_itemName)
        {
          currentAmount += item.m_stack;
        }
      }

      // Nothing is taken unless the full amount is carried.
      if (currentAmount < selectedPurchase.m_amount)
        return;

      var itemPrefab = ObjectDB.instance.GetItemPrefab(selectedPurchase.m_itemName);
      if (itemPrefab == null)
        return;

      var itemDrop = itemPrefab.GetComponent<ItemDrop>();
      if (itemDrop == null)
        return;

      var rewardPrefab = ObjectDB.instance.GetItemPrefab(selectedPurchase.m_rewardItemName);
      if (rewardPrefab == null)
        return;
        
      var rewardItemDrop = rewardPrefab.GetComponent<ItemDrop>();
      if (rewardItemDrop == null)
        return;

      // Consume the required items
      var remainingToConsume = selectedPurchase.m_amount;
      // Iterates a copy because RemoveItem changes the inventory's list. For a need of 5 with
      // stacks of 3 and 4, the 3 is removed, leaving 2 to take, then the 4 drops to 2 and the loop
      // stops.
      foreach (var item in inventory.GetAllItems().ToList())
      {
        if (item.m_dropPrefab != null && item.m_dropPrefab.name == selectedPurchase.m_itemName)
        {
          if (item.m_stack >= remainingToConsume)
          {
            item.m_stack -= remainingToConsume;
            if (item.m_stack <= 0)
              inventory.RemoveItem(item);
            break;
          }
          else
          {
            remainingToConsume -= item.m_stack;
            inventory.RemoveItem(item);
          }
        }
      }

      // Add the reward items
      var reward = AddItemCompatible(inventory, selectedPurchase.m_rewardItemName, selectedPurchase.m_rewardAmount, rewardItemDrop.m_itemData.m_quality, rewardItemDrop.m_itemData.m_variant, 0L, "");
      if (reward != null)
      {
        CreateEffectsCompatible(
          instance.m_sellEffects,
          instance.transform.position,
          UnityEngine.Quaternion.identity,
          null,
          1f,
          -1);

        var itemName = Localization.instance.Localize(itemDrop.m_itemData.m_shared.m_name);
        var rewardName = Localization.instance.Localize(rewardItemDrop.m_itemData.m_shared.m_name);
        var message = $"Sold {itemName} x{selectedPurchase.m_amount} for {selectedPurchase.m_rewardAmount} {rewardName}";
        ShowMessageCompatible(Player.m_localPlayer, MessageHud.MessageType.TopLeft, message, 0, itemDrop.m_itemData.m_shared.m_icons[0]);
        // Rebuilding updates each row's affordable colouring after the inventory changed and keeps
        // the same row highlighted.
        FillReverseTraderList(instance, reverseTrader);

        UpdateSqueeCurrencyDisplay(instance);
      }
      else
      {
        // The reward did not fit, so the items taken for it are given back.
        AddItemCompatible(inventory, selectedPurchase.m_itemName, selectedPurchase.m_amount, itemDrop.m_itemData.m_quality, itemDrop.m_itemData.m_variant, 0L, "");
      }
    }
  }
}
