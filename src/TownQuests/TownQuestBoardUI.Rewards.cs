/*
 * Fills the reward area of quest board cards, shows an item tooltip, plays board sound effects,
 * pays out quest rewards and rewrites the definitions of biome quests. RefreshRewardDisplay
 * decides how many reward slots a quest uses, fills them through SetRewardSlot or its own
 * single-reward path, and places them with PositionRewardPair at a small or large scale chosen
 * from the card's width. Icons come from the item database, or, for a few reward prefabs, from a
 * sprite in the welvenor asset bundle that is kept in SpriteCache. One tooltip object is built
 * lazily under _panel and shared by every card. GiveReward pays out the same per-quest reward
 * lists that the card displays, and the biome override methods rewrite the first three quests of
 * each list by position.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelveNor.TownQuests
{
    public static partial class TownQuestBoardUI
    {
        /// <summary>
        /// Returns with nothing changed when card or quest is null.
        /// </summary>
        private static void RefreshRewardDisplay(QuestCardUI card, TownQuest quest)
        {
            if (card == null || quest == null) return;

            // Slots 2 and 3 are hidden first, so a card that earlier showed a multi-reward quest
            // doesn't keep its stale extra slots; the multi-reward branches turn back on only the
            // slots they use.
            card.RewardIcon2.gameObject.SetActive(false);
            card.RewardText2.gameObject.SetActive(false);
            card.RewardIcon3.gameObject.SetActive(false);
            card.RewardText3.gameObject.SetActive(false);

            // These quest ids, items and amounts must match the ones in GiveReward. The card shows
            // exactly what is paid out; in both places the first reward is the quest's RewardPrefab
            // and RewardAmount, from its settings, and the others are fixed.
            if (string.Equals(quest.QuestId, "town_ashlands_spoils_of_the_fallen", StringComparison.OrdinalIgnoreCase))
            {
                SetRewardSlot(card.RewardIcon, card.RewardText, quest.RewardPrefab, quest.RewardAmount);
                SetRewardSlot(card.RewardIcon2, card.RewardText2, "GemstoneRed", 1);
                SetRewardSlot(card.RewardIcon3, card.RewardText3, "GemstoneGreen", 1);

                // The count passed here must match the number of SetRewardSlot calls above it,
                // because LayoutMultiRewardPairs only positions the slots for a count of 2 or 3.
                LayoutMultiRewardPairs(card, 3);
                return;
            }

            if (string.Equals(quest.QuestId, "town_ashlands_heart_of_the_morgen", StringComparison.OrdinalIgnoreCase))
            {
                SetRewardSlot(card.RewardIcon, card.RewardText, quest.RewardPrefab, quest.RewardAmount);
                SetRewardSlot(card.RewardIcon2, card.RewardText2, "FlametalOreNew", 20);

                LayoutMultiRewardPairs(card, 2);
                return;
            }

            // Single-reward path. The amount is always shown, even when no icon can be found for
            // the reward prefab.
            card.RewardText.text = quest.RewardAmount.ToString();

            Sprite rewardIcon = GetRewardIcon(quest);
            // Cards at least 300 units wide use the large set of sizes. LayoutMultiRewardPairs
            // makes the same test, and the two must agree so that single- and multi-reward cards
            // scale alike.
            bool largeCard = card.Root.GetComponent<RectTransform>().rect.width >= 300f;

            if (rewardIcon != null)
            {
                card.RewardIcon.sprite = rewardIcon;
                card.RewardIcon.color = Color.white;
                card.RewardIcon.gameObject.SetActive(true);

                ConfigureRewardTooltip(card.RewardIcon, quest.RewardPrefab);

                // A centre of 0 puts the one icon-and-amount pair in the middle of the reward
                // area, laid out as in PositionRewardPair.
                PositionRewardPair(card.RewardIcon, card.RewardText, 0f, largeCard);
            }
            else
            {
                // Without an icon the image also stops taking raycasts, so a tooltip set up
                // earlier for this card can't be triggered by it.
                card.RewardIcon.raycastTarget = false;
                card.RewardIcon.gameObject.SetActive(false);

                // The amount then stands alone, centred on the anchor point: 80 by 22 on a large
                // card, 55 by 16 on a small one.
                RectTransform textRect = card.RewardText.rectTransform;

                textRect.anchorMin = new Vector2(0.5f, 0.5f);
                textRect.anchorMax = new Vector2(0.5f, 0.5f);
                textRect.pivot = new Vector2(0.5f, 0.5f);
                textRect.sizeDelta = new Vector2(largeCard ? 80f : 55f, largeCard ? 22f : 16f);
                textRect.anchoredPosition = Vector2.zero;
                card.RewardText.alignment = TextAnchor.MiddleCenter;
            }
        }

        /// <summary>
        /// Fills one reward slot from an item prefab name. The amount text is always turned on; the
        /// icon is shown and given a tooltip only when GetItemIcon finds a sprite, and otherwise it
        /// is hidden and stops taking raycasts. Unlike the single-reward path, this goes straight
        /// to GetItemIcon and never tries the bundle sprites in GetRewardIcon.
        /// </summary>
        private static void SetRewardSlot(Image iconImage, Text amountText, string prefabName, int amount)
        {
            Sprite icon = GetItemIcon(prefabName);

            amountText.text = amount.ToString();
            amountText.gameObject.SetActive(true);

            if (icon != null)
            {
                iconImage.sprite = icon;
                iconImage.color = Color.white;
                iconImage.gameObject.SetActive(true);

                ConfigureRewardTooltip(iconImage, prefabName);
            }
            else
            {
                iconImage.raycastTarget = false;
                iconImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Places an icon and its amount side by side as one block centred on pairCenterX, with the
        /// icon on the left. Large card: 22 + 7 + 38 = 67 wide; with centre 0, pairLeft is -33.5,
        /// the icon's centre is at -22.5 and the text's left edge is at -4.5. Small card: 14 + 5 +
        /// 28 = 47 wide, pairLeft -23.5, icon centre -16.5, text starting at -4.5.
        /// </summary>
        private static void PositionRewardPair(Image icon, Text amountText, float pairCenterX, bool largeCard)
        {
            float iconSize = largeCard ? 22f : 14f;
            float gap = largeCard ? 7f : 5f;
            float amountWidth = largeCard ? 38f : 28f;
            float amountHeight = largeCard ? 22f : 16f;

            RectTransform iconRect = icon.rectTransform;

            iconRect.anchorMin = new Vector2(0.5f, 0.5f);
            iconRect.anchorMax = new Vector2(0.5f, 0.5f);
            iconRect.pivot = new Vector2(0.5f, 0.5f);
            iconRect.sizeDelta = new Vector2(iconSize, iconSize);

            float pairWidth = iconSize + gap + amountWidth;
            float pairLeft = pairCenterX - pairWidth / 2f;

            // The icon's pivot is its centre, so half of iconSize is added to reach the icon's
            // middle from the block's left edge.
            iconRect.anchoredPosition = new Vector2(
                pairLeft + iconSize / 2f,
                0f
            );

            RectTransform amountRect = amountText.rectTransform;

            amountRect.anchorMin = new Vector2(0.5f, 0.5f);
            amountRect.anchorMax = new Vector2(0.5f, 0.5f);
            // The amount's pivot sits on its left edge, so its anchored x is where the text
            // starts, just after the icon and the gap.
            amountRect.pivot = new Vector2(0f, 0.5f);
            amountRect.sizeDelta = new Vector2(amountWidth, amountHeight);

            amountRect.anchoredPosition = new Vector2(
                pairLeft + iconSize + gap,
                0f
            );

            amountText.alignment = TextAnchor.MiddleLeft;
        }

        /// <summary>
        /// Only 2 and 3 are handled; any other count leaves the slots where they were.
        /// </summary>
        private static void LayoutMultiRewardPairs(QuestCardUI card, int rewardCount)
        {
            bool largeCard = card.Root.GetComponent<RectTransform>().rect.width >= 300f;

            if (rewardCount == 3)
            {
                // Three pairs sit at -columnX, 0 and +columnX. Large: pairs 67 wide every 105,
                // leaving 38 between blocks; small: pairs 47 wide every 68, leaving 21.
                float columnX = largeCard ? 105f : 68f;

                PositionRewardPair(card.RewardIcon, card.RewardText, -columnX, largeCard);
                PositionRewardPair(card.RewardIcon2, card.RewardText2, 0f, largeCard);
                PositionRewardPair(card.RewardIcon3, card.RewardText3, columnX, largeCard);
            }
            else if (rewardCount == 2)
            {
                // 2 rewards: centered block, expanded left/right.
                float columnX = largeCard ? 72f : 48f;

                PositionRewardPair(card.RewardIcon, card.RewardText, -columnX, largeCard);
                PositionRewardPair(card.RewardIcon2, card.RewardText2, columnX, largeCard);
            }
        }

        /// <summary>
        /// Attaches the hover component once and reuses it on later refreshes of the same icon,
        /// updating only the stored prefab name. A null name is stored as empty, and the icon takes
        /// raycasts only while the name has non-blank text.
        /// </summary>
        private static void ConfigureRewardTooltip(Image rewardIcon, string prefabName)
        {
            if (rewardIcon == null) return;

            RewardTooltipHover hover = rewardIcon.GetComponent<RewardTooltipHover>();
            if (hover == null)
            {
                hover = rewardIcon.gameObject.AddComponent<RewardTooltipHover>();
            }

            hover.PrefabName = prefabName ?? "";
            rewardIcon.raycastTarget = !string.IsNullOrWhiteSpace(hover.PrefabName);
        }

        /// <summary>
        /// Builds the shared tooltip the first time it is needed and never again while
        /// _rewardTooltipRoot exists. Nothing is built until _panel is set, so callers must check
        /// the three tooltip fields afterwards.
        /// </summary>
        private static void EnsureRewardTooltip()
        {
            if (_rewardTooltipRoot != null) return;
            if (_panel == null) return;

            GameObject tooltip = new GameObject("RewardItemTooltip");
            tooltip.transform.SetParent(_panel.transform, false);

            RectTransform tooltipRect = tooltip.AddComponent<RectTransform>();
            tooltipRect.anchorMin = new Vector2(0.5f, 0.5f);
            tooltipRect.anchorMax = new Vector2(0.5f, 0.5f);
            // The pivot is the tooltip's top-left corner, anchored at the panel's centre, which
            // PositionRewardTooltipNearMouse depends on when it computes and clamps the position.
            tooltipRect.pivot = new Vector2(0f, 1f);
            tooltipRect.sizeDelta = new Vector2(390f, 250f);

            // The title sits 14 in and 12 down from the tooltip's top-left corner, 360 wide by 32
            // high; the anchors set below make those offsets measure from that corner.
            _rewardTooltipTitle = CreateText(
                tooltip.transform,
                "",
                new Vector2(14f, -12f),
                new Vector2(360f, 32f),
                17,
                TextAnchor.MiddleLeft,
                true,
                false,
                false
            );

            RectTransform titleRect = _rewardTooltipTitle.rectTransform;
            titleRect.anchorMin = new Vector2(0f, 1f);
            titleRect.anchorMax = new Vector2(0f, 1f);
            titleRect.pivot = new Vector2(0f, 1f);

            _rewardTooltipTitle.color = new Color(1f, 0.86f, 0.58f, 1f);
            // Neither text takes raycasts, so a tooltip that appears under the pointer doesn't
            // block the icons beneath it.
            _rewardTooltipTitle.raycastTarget = false;

            // The body starts 50 down, below the 32-high title, and is 184 high within the
            // 250-high box.
            _rewardTooltipBody = CreateText(
                tooltip.transform,
                "",
                new Vector2(14f, -50f),
                new Vector2(360f, 184f),
                13,
                TextAnchor.UpperLeft,
                false,
                false,
                false
            );

            RectTransform bodyRect = _rewardTooltipBody.rectTransform;
            bodyRect.anchorMin = new Vector2(0f, 1f);
            bodyRect.anchorMax = new Vector2(0f, 1f);
            bodyRect.pivot = new Vector2(0f, 1f);

            _rewardTooltipBody.horizontalOverflow = HorizontalWrapMode.Wrap;
            // Long item text wraps at 360 wide and may run past the bottom of the box instead of
            // being cut off.
            _rewardTooltipBody.verticalOverflow = VerticalWrapMode.Overflow;
            _rewardTooltipBody.color = new Color(0.92f, 0.90f, 0.84f, 1f);
            _rewardTooltipBody.raycastTarget = false;

            // Assigned only after both texts exist, so the guard at the top of the method skips
            // building only for a complete tooltip.
            _rewardTooltipRoot = tooltip;
            tooltip.SetActive(false);
        }

        /// <summary>
        /// Each check returns quietly, leaving the tooltip as it was: a blank name, no ObjectDB, an
        /// unknown prefab or a prefab without item data.
        /// </summary>
        private static void ShowRewardTooltip(string prefabName)
        {
            if (string.IsNullOrWhiteSpace(prefabName)) return;
            if (ObjectDB.instance == null) return;

            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);

            if (prefab == null) return;

            ItemDrop drop = prefab.GetComponent<ItemDrop>();

            if (drop == null || drop.m_itemData == null || drop.m_itemData.m_shared == null)
            {
                return;
            }

            EnsureRewardTooltip();

            if (_rewardTooltipRoot == null || _rewardTooltipTitle == null || _rewardTooltipBody == null)
            {
                return;
            }

            string title = drop.m_itemData.m_shared.m_name;
            // The title is the item's shared m_name and the body is the item's own GetTooltip
            // text. Both pass through Localization when it exists; otherwise they are shown
            // unlocalized.
            string description = drop.m_itemData.GetTooltip();

            if (Localization.instance != null)
            {
                title = Localization.instance.Localize(title);
                description = Localization.instance.Localize(description);
            }

            _rewardTooltipTitle.text = title;
            _rewardTooltipBody.text = description;

            PositionRewardTooltipNearMouse();

            // Moving the tooltip to the last sibling draws it above the panel's other children,
            // cards included.
            _rewardTooltipRoot.transform.SetAsLastSibling();
            _rewardTooltipRoot.SetActive(true);
        }

        /// <summary>
        /// Puts the tooltip's top edge 28 below the pointer, centred horizontally on it, and then
        /// clamps it to stay 8 inside every edge of the panel.
        /// </summary>
        private static void PositionRewardTooltipNearMouse()
        {
            if (_rewardTooltipRoot == null || _panel == null) return;

            RectTransform panelRect = _panel.GetComponent<RectTransform>();
            RectTransform tooltipRect = _rewardTooltipRoot.GetComponent<RectTransform>();

            if (panelRect == null || tooltipRect == null)
            {
                return;
            }

            Vector2 localMousePosition;

            // The null camera is what Unity expects for a screen-space overlay canvas. If the
            // point can't be mapped, the tooltip stays where it was.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                panelRect,
                Input.mousePosition,
                null,
                out localMousePosition))
            {
                return;
            }

            float tooltipWidth = tooltipRect.rect.width;
            float tooltipHeight = tooltipRect.rect.height;

            Vector2 anchoredPosition = new Vector2(
                localMousePosition.x - tooltipWidth * 0.5f,
                localMousePosition.y - 28f
            );

            float halfPanelWidth = panelRect.rect.width * 0.5f;
            float halfPanelHeight = panelRect.rect.height * 0.5f;

            // Example: on an 800-wide panel with the 390-wide tooltip, x may run from -392 to 2; a
            // pointer at x 300 gives 300 - 195 = 105, which is clamped to 2.
            anchoredPosition.x = Mathf.Clamp(
                anchoredPosition.x,
                -halfPanelWidth + 8f,
                halfPanelWidth - tooltipWidth - 8f
            );

            // Because the pivot is the top edge, the lowest allowed y leaves room for the full
            // tooltip height plus 8 above the panel's bottom.
            anchoredPosition.y = Mathf.Clamp(
                anchoredPosition.y,
                -halfPanelHeight + tooltipHeight + 8f,
                halfPanelHeight - 8f
            );

            tooltipRect.anchoredPosition = anchoredPosition;
        }

        private static void HideRewardTooltip()
        {
            if (_rewardTooltipRoot != null)
            {
                _rewardTooltipRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Returns null when ObjectDB isn't loaded, the name matches no item prefab, or the prefab
        /// has no item data; callers hide the icon in that case.
        /// </summary>
        private static Sprite GetItemIcon(string prefabName)
        {
            if (ObjectDB.instance == null) return null;

            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            if (prefab == null) return null;

            ItemDrop drop = prefab.GetComponent<ItemDrop>();
            if (drop == null || drop.m_itemData == null) return null;

            return drop.m_itemData.GetIcon();
        }

        /// <summary>
        /// For four reward prefabs it tries a sprite from the asset bundle first. Every other
        /// prefab, and any of those four whose bundle sprite is missing, falls through to the
        /// item's own icon. The bundle asset names differ from the prefab names and must be kept as
        /// written.
        /// </summary>
        private static Sprite GetRewardIcon(TownQuest quest)
        {
            if (string.Equals(quest.RewardPrefab, "WolfHairBundle", StringComparison.OrdinalIgnoreCase))
            {
                Sprite bundleSprite = LoadBundleSprite("WolfHairBundle");
                if (bundleSprite != null) return bundleSprite;

                Sprite fallback = GetItemIcon("WolfHairBundle");
                if (fallback != null) return fallback;
            }

            if (string.Equals(quest.RewardPrefab, "SurtlingCore", StringComparison.OrdinalIgnoreCase))
            {
                Sprite bundleSprite = LoadBundleSprite("surtling_core");
                if (bundleSprite != null) return bundleSprite;
            }

            if (string.Equals(quest.RewardPrefab, "TinOre", StringComparison.OrdinalIgnoreCase))
            {
                Sprite bundleSprite = LoadBundleSprite("TinOre");
                if (bundleSprite != null) return bundleSprite;
            }

            if (string.Equals(quest.RewardPrefab, "CopperOre", StringComparison.OrdinalIgnoreCase))
            {
                Sprite bundleSprite = LoadBundleSprite("copperore");
                if (bundleSprite != null) return bundleSprite;
            }

            return GetItemIcon(quest.RewardPrefab);
        }

        /// <summary>
        /// Loads a sprite by asset name from the welvenor bundle, keyed in SpriteCache by that same
        /// name. When the asset exists only as a texture, a sprite covering the whole texture with
        /// a centred pivot is built from it. Only successful loads are cached, so a missing asset
        /// is looked up in the bundle again on every call.
        /// </summary>
        private static Sprite LoadBundleSprite(string assetName)
        {
            if (string.IsNullOrWhiteSpace(assetName)) return null;

            if (SpriteCache.TryGetValue(assetName, out Sprite cached))
            {
                return cached;
            }

            AssetBundle bundle = WelveNorPlugin.GetAssetBundle("welvenor");
            if (bundle == null) return null;

            Sprite sprite = bundle.LoadAsset<Sprite>(assetName);

            if (sprite == null)
            {
                Texture2D tex = bundle.LoadAsset<Texture2D>(assetName);

                if (tex != null)
                {
                    sprite = Sprite.Create(
                        tex,
                        new Rect(0f, 0f, tex.width, tex.height),
                        new Vector2(0.5f, 0.5f)
                    );
                }
            }

            if (sprite != null) SpriteCache[assetName] = sprite;

            return sprite;
        }

        /// <summary>
        /// Spawns the sound prefab at the local player's position, or at the world origin when
        /// there is no local player. A missing scene or prefab makes the method return silently.
        /// </summary>
        private static void PlayQuestBoardClickSfx()
        {
            try
            {
                if (ZNetScene.instance == null) return;

                GameObject sfxPrefab = ZNetScene.instance.GetPrefab("sfx_dverger_footsteps");

                if (sfxPrefab == null) return;

                Vector3 sfxPosition = Player.m_localPlayer != null ? Player.m_localPlayer.transform.position : Vector3.zero;

                GameObject.Instantiate(sfxPrefab, sfxPosition, Quaternion.identity);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[TownQuestBoard] Could not play click SFX: {ex.Message}");
            }
        }

        /// <summary>
        /// Works like the click sound, but a missing prefab is logged here, and errors are reported
        /// with their own message.
        /// </summary>
        private static void PlayClaimRewardSfx()
        {
            try
            {
                if (ZNetScene.instance == null) return;

                GameObject sfxPrefab = ZNetScene.instance.GetPrefab("sfx_coins_pile_destroyed");

                if (sfxPrefab == null)
                {
                    Debug.LogWarning("[TownQuestBoard] Could not find claim reward SFX: sfx_coins_pile_destroyed");
                    return;
                }

                Vector3 sfxPosition = Player.m_localPlayer != null
                    ? Player.m_localPlayer.transform.position
                    : Vector3.zero;

                UnityEngine.Object.Instantiate(sfxPrefab, sfxPosition, Quaternion.identity);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[TownQuestBoard] Could not play claim reward SFX: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns true only when every reward for the quest reached the local player's inventory.
        /// The two Ashlands quest ids pay their fixed extras on top of the configured reward; every
        /// other quest pays only RewardPrefab times RewardAmount.
        /// </summary>
        private static bool GiveReward(TownQuest quest)
        {
            if (quest == null) return false;

            if (string.Equals(quest.QuestId, "town_ashlands_spoils_of_the_fallen", StringComparison.OrdinalIgnoreCase))
            {
                return GiveMultipleRewards(
                    (quest.RewardPrefab, quest.RewardAmount),
                    ("GemstoneRed", 1),
                    ("GemstoneGreen", 1)
                );
            }

            if (string.Equals(quest.QuestId, "town_ashlands_heart_of_the_morgen", StringComparison.OrdinalIgnoreCase))
            {
                return GiveMultipleRewards(
                    (quest.RewardPrefab, quest.RewardAmount),
                    ("FlametalOreNew", 20)
                );
            }

            return GiveItemReward(quest.RewardPrefab, quest.RewardAmount);
        }

        /// <summary>
        /// Rewards are added in the order given. The loop stops at the first one GiveItemReward
        /// can't add and returns false, after any earlier rewards have already been added. An empty
        /// or null list also counts as a failure.
        /// </summary>
        private static bool GiveMultipleRewards(params (string prefab, int amount)[] rewards)
        {
            if (rewards == null || rewards.Length == 0)
            {
                return false;
            }

            foreach (var reward in rewards)
            {
                if (!GiveItemReward(reward.prefab, reward.amount))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false with no change when there is no local player or no ObjectDB. A missing
        /// prefab or a prefab without item data is logged first.
        /// </summary>
        private static bool GiveItemReward(string prefabName, int amount)
        {
            Player player = Player.m_localPlayer;
            if (player == null) return false;

            if (ObjectDB.instance == null) return false;

            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            if (prefab == null)
            {
                Debug.LogWarning($"[TownQuestBoard] Reward prefab '{prefabName}' not found.");
                return false;
            }

            ItemDrop drop = prefab.GetComponent<ItemDrop>();
            if (drop == null || drop.m_itemData == null)
            {
                Debug.LogWarning($"[TownQuestBoard] Reward prefab '{prefabName}' has no ItemDrop.");
                return false;
            }

            // The stack is built on the result of Clone rather than on the prefab's own
            // m_itemData. Its drop prefab is set so the item is linked back to this prefab.
            ItemDrop.ItemData item = drop.m_itemData.Clone();
            item.m_dropPrefab = prefab;
            // A zero or negative amount still gives a stack of 1; an amount of 5 gives 5.
            item.m_stack = Mathf.Max(1, amount);

            bool added = player.GetInventory().AddItem(item);

            // A failed AddItem is only logged; the caller learns of it through the false return
            // value.
            if (!added)
            {
                Debug.LogWarning($"[TownQuestBoard] Could not add reward {amount}x {prefabName} to inventory.");
            }

            return added;
        }

        private static void ApplyMeadowsQuestOverrides(List<TownQuest> meadowQuests)
        {
            // The first three quests are overwritten by position, so the order of the list decides
            // which quest gets which definition. With fewer than three quests, nothing is changed.
            // Amounts and rewards are left as the quest has them from its settings.
            if (meadowQuests == null || meadowQuests.Count < 3) return;

            TownQuest quest1 = meadowQuests[0];
            // The targets are item or creature prefab names, used as they are written here.
            TrySetQuestMember(quest1, "Title", "Deer Hunter");
            TrySetQuestMember(quest1, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest1, "TargetPrefab", "Deer");

            TownQuest quest2 = meadowQuests[1];
            TrySetQuestMember(quest2, "Title", "Flint Gatherer");
            TrySetQuestMember(quest2, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest2, "TargetPrefab", "Flint");

            TownQuest quest3 = meadowQuests[2];
            TrySetQuestMember(quest3, "Title", "Berry Forager");
            TrySetQuestMember(quest3, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest3, "TargetPrefab", "Raspberry");
        }

        private static void ApplyBlackForestQuestOverrides(List<TownQuest> blackForestQuests)
        {
            // Same by-position rule as the Meadows overrides: fewer than three quests leaves the
            // list unchanged.
            if (blackForestQuests == null || blackForestQuests.Count < 3) return;

            TownQuest quest1 = blackForestQuests[0];
            TrySetQuestMember(quest1, "Title", "Corewood Cutter");
            TrySetQuestMember(quest1, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest1, "TargetPrefab", "RoundLog");

            TownQuest quest2 = blackForestQuests[1];
            TrySetQuestMember(quest2, "Title", "Thistle Forager");
            TrySetQuestMember(quest2, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest2, "TargetPrefab", "Thistle");

            TownQuest quest3 = blackForestQuests[2];
            TrySetQuestMember(quest3, "Title", "Troll Trouble");
            TrySetQuestMember(quest3, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest3, "TargetPrefab", "Troll");
        }

        private static void ApplySwampQuestOverrides(List<TownQuest> swampQuests)
        {
            // Same rule: a list with fewer than three quests is left untouched.
            if (swampQuests == null || swampQuests.Count < 3) return;

            TownQuest quest1 = swampQuests[0];
            TrySetQuestMember(quest1, "Title", "Chains of the Mire");
            TrySetQuestMember(quest1, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest1, "TargetPrefab", "Chain");

            TownQuest quest2 = swampQuests[1];
            TrySetQuestMember(quest2, "Title", "Ooze Exterminator");
            TrySetQuestMember(quest2, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest2, "TargetPrefab", "BlobElite");

            TownQuest quest3 = swampQuests[2];
            TrySetQuestMember(quest3, "Title", "Abomination Slayer");
            TrySetQuestMember(quest3, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest3, "TargetPrefab", "Abomination");
        }

        private static void ApplyMountainQuestOverrides(List<TownQuest> mountainQuests)
        {
            // Same rule: only lists with three or more quests are changed, and only their first
            // three.
            if (mountainQuests == null || mountainQuests.Count < 3) return;

            TownQuest quest1 = mountainQuests[0];
            TrySetQuestMember(quest1, "Title", "Frozen Harvest");
            TrySetQuestMember(quest1, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest1, "TargetPrefab", "FreezeGland");

            TownQuest quest2 = mountainQuests[1];
            TrySetQuestMember(quest2, "Title", "Fangs in the Frost");
            TrySetQuestMember(quest2, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest2, "TargetPrefab", "Fenring");

            TownQuest quest3 = mountainQuests[2];
            TrySetQuestMember(quest3, "Title", "Stonebound Giants");
            TrySetQuestMember(quest3, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest3, "TargetPrefab", "StoneGolem");
        }

        private static void ApplyPlainsQuestOverrides(List<TownQuest> plainsQuests)
        {
            // Only the second and third Plains quests also get a new Description; the first keeps
            // the one it already had.
            if (plainsQuests == null || plainsQuests.Count < 3) return;

            TownQuest quest1 = plainsQuests[0];
            TrySetQuestMember(quest1, "Title", "Death From Above");
            TrySetQuestMember(quest1, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest1, "TargetPrefab", "Deathsquito");

            TownQuest quest2 = plainsQuests[1];
            TrySetQuestMember(quest2, "Title", "A Vile Hunt");
            TrySetQuestMember(quest2, "Description", "Hunt down and kill Vile roaming the Plains.");
            TrySetQuestMember(quest2, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest2, "TargetPrefab", "Unbjorn");

            TownQuest quest3 = plainsQuests[2];
            TrySetQuestMember(quest3, "Title", "Goblin Slayer");
            TrySetQuestMember(quest3, "Description", "Slay Fulings roaming the Plains.");
            TrySetQuestMember(quest3, "Type", TownQuestType.Kill);
            // Three creature prefab names are given as one string, joined with |.
            TrySetQuestMember(quest3, "TargetPrefab", "Goblin|GoblinBrute|GoblinShaman");
        }

        private static void ApplyMistlandsQuestOverrides(List<TownQuest> mistlandsQuests)
        {
            // Same rule: a list with fewer than three quests is left as it is.
            if (mistlandsQuests == null || mistlandsQuests.Count < 3) return;

            TownQuest quest1 = mistlandsQuests[0];
            TrySetQuestMember(quest1, "Title", "Mistcap Forager");
            TrySetQuestMember(quest1, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest1, "TargetPrefab", "MushroomMagecap");
            // This is the only override that also sets a second target prefab, giving this gather
            // quest two targets.
            TrySetQuestMember(quest1, "SecondTargetPrefab", "MushroomJotunPuffs");

            TownQuest quest2 = mistlandsQuests[1];
            TrySetQuestMember(quest2, "Title", "Trophy in the Mist");
            TrySetQuestMember(quest2, "Type", TownQuestType.Gather);
            TrySetQuestMember(quest2, "TargetPrefab", "TrophyGjall");

            TownQuest quest3 = mistlandsQuests[2];
            TrySetQuestMember(quest3, "Title", "Soldier Breaker");
            TrySetQuestMember(quest3, "Type", TownQuestType.Kill);
            TrySetQuestMember(quest3, "TargetPrefab", "SeekerBrute");
        }
    }
}
