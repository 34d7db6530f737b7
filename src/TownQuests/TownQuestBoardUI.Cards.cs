/*
 * Builds the uGUI objects for the town quest board. It makes centred section headers, dim
 * placeholder cards for empty or boss-locked slots, and full quest cards. Every card root anchors
 * to the top centre of its parent, so callers place it with an x offset from the centre line and a
 * negative y measured down from the top. CreateQuestCard picks a large or compact layout from the
 * requested size and stores every child it builds in a QuestCardUI. It wires both buttons to the
 * quest id, adds the card to QuestCards, and lets RefreshRewardDisplay and RefreshCard fill in the
 * live state.
 */
using System;
using System.Resources;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.UI;
using HarmonyLib;
using static Interactable;
namespace WelveNor.TownQuests
{
    public static partial class TownQuestBoardUI
    {
        /// <summary>
        /// Puts a bold, gold, centred title inside a fixed-size box hanging from the top centre of
        /// the parent, with a thin rule on each side. In the small form the box is 700 px wide and
        /// each rule is 200 px, inset 16 px from its edge, so the rules span 16–216 and 484–684 and
        /// leave a 268 px gap in the middle for the text. The large form widens the box to 760 px
        /// and uses QuestCardWidth for both rules.
        /// </summary>
        private static void CreateSectionHeader(Transform parent,
            string textValue, float centerX, float y,
            bool largeHeader = false)
        {
            // The header text becomes part of the object name, which keeps headers easy to tell
            // apart in the hierarchy.
            GameObject root = new GameObject("Section_" + textValue);
            root.transform.SetParent(parent, false);
            RectTransform rootRect = root.AddComponent<RectTransform>();
            // Anchor and pivot at the top centre, so y is the distance down from the parent's top
            // edge.
            rootRect.anchorMin = new Vector2(0.5f, 1.0f);
            rootRect.anchorMax = new Vector2(0.5f, 1.0f);
            rootRect.pivot = new Vector2(0.5f, 1.0f);
            rootRect.sizeDelta = largeHeader
                ? new Vector2(760.0f, 32.0f)
                : new Vector2(700.0f, 26.0f);
            rootRect.anchoredPosition = new Vector2(centerX, y);
            Text text = root.AddComponent<Text>();
            text.text = textValue;
            text.font = GetDefaultFont();
            text.fontSize = largeHeader ? 21 : 16;
            text.fontStyle = FontStyle.Bold;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = new Color(0.82f, 0.72f, 0.52f, 1.0f);
            // The header is decoration only, so it must not catch clicks meant for the cards
            // around it.
            text.raycastTarget = false;

            float lineWidth = largeHeader
                ? QuestCardWidth
                : 200.0f;

            // Left Line
            GameObject lineLeft = CreateLine(root.transform, lineWidth);
            // The left rule is pinned by its own left edge to the vertical middle of the header's
            // left side, so it lines up with the text centre whatever the header height.
            RectTransform leftRect = lineLeft.GetComponent<RectTransform>();
            leftRect.anchorMin = new Vector2(0.0f, 0.5f);
            leftRect.anchorMax = new Vector2(0.0f, 0.5f);
            leftRect.pivot = new Vector2(0.0f, 0.5f);
            leftRect.anchoredPosition = new Vector2(16.0f, 0.0f);
            // Right Line
            GameObject lineRight = CreateLine(root.transform, lineWidth);
            // The right rule mirrors the left one: its right edge is pinned 16 px in from the
            // header's right side.
            RectTransform rightRect = lineRight.GetComponent<RectTransform>();
            rightRect.anchorMin = new Vector2(1.0f, 0.5f);
            rightRect.anchorMax = new Vector2(1.0f, 0.5f);
            rightRect.pivot = new Vector2(1.0f, 0.5f);
            rightRect.anchoredPosition = new Vector2(-16.0f, 0.0f);
        }

        /// <summary>
        /// Returns a 1 px tall strip of the given width, tinted a translucent brown and excluded
        /// from raycasts. Only the size is set here; the caller must set anchors, pivot and
        /// position.
        /// </summary>
        private static GameObject CreateLine(Transform parent, float width)
        {
            GameObject line = new GameObject("Line");
            line.transform.SetParent(parent, false);
            RectTransform rect = line.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, 1.0f);
            Image image = line.AddComponent<Image>();
            image.color = new Color(
                0.42f,
                0.34f,
                0.22f,
                0.75f);
            image.raycastTarget = false;

            return line;
        }

        /// <summary>
        /// Draws a near-transparent dark panel with a grey outline for a slot whose biome is not
        /// yet open. With showMessage set, it also prints the boss that has to be beaten first.
        /// </summary>
        private static void CreateLockedBiomeCard(
    Transform parent,
    Vector2 position,
    Vector2 size,
    int biomeIndex,
    bool showMessage)
        {
            GameObject root = new GameObject("QuestBiomeLocked");
            root.transform.SetParent(parent, false);

            RectTransform rect =
                root.AddComponent<RectTransform>();

            // Same top-centre anchoring as every other card, so locked, empty and real cards line
            // up from the same position values.
            rect.anchorMin = new Vector2(0.5f, 1.0f);
            rect.anchorMax = new Vector2(0.5f, 1.0f);
            rect.pivot = new Vector2(0.5f, 1.0f);
            rect.sizeDelta = size;
            rect.anchoredPosition = position;

            Image background =
                root.AddComponent<Image>();

            background.color =
                new Color(
                    0.03f,
                    0.03f,
                    0.03f,
                    0.18f);

            // The panel takes no clicks, so nothing on a locked slot can be pressed.
            background.raycastTarget = false;

            Outline shadow =
                root.AddComponent<Outline>();

            shadow.effectColor =
                new Color(
                    0.18f,
                    0.18f,
                    0.18f,
                    0.65f);

            shadow.effectDistance =
                new Vector2(1.0f, -1.0f);

            // Without a message, only the faint panel and its outline are shown.
            if (!showMessage)
                return;

            // The boss name comes from TownQuestBossProgression for this biome index and is
            // upper-cased with the invariant culture, so the text does not change with the
            // player's locale.
            string bossName =
                TownQuestBossProgression
                    .GetRequiredBossName(
                        biomeIndex);

            string message =
                "There is no active quest in this category\n\n" +
                "DEFEAT " +
                bossName.ToUpperInvariant();

            // Panels 300 px or wider get 18-pt text and narrower ones 12-pt; for example, a 260 px
            // panel uses 12.
            Text label = CreateText(
                root.transform,
                message,
                Vector2.zero,
                Vector2.zero,
                size.x >= 300f ? 18 : 12,
                TextAnchor.MiddleCenter,
                true,
                false,
                false);

            RectTransform labelRect =
                label.rectTransform;

            // The label stretches over the whole panel with a 12 px margin on every side, so long
            // boss names wrap inside the panel instead of spilling over its edge.
            labelRect.anchorMin =
                Vector2.zero;

            labelRect.anchorMax =
                Vector2.one;

            labelRect.offsetMin =
                new Vector2(12f, 12f);

            labelRect.offsetMax =
                new Vector2(-12f, -12f);

            label.color =
                new Color(
                    0.95f,
                    0.73f,
                    0.32f,
                    1.0f);

            label.raycastTarget = false;
        }

        /// <summary>
        /// Draws a darker, more opaque placeholder than the locked card for a slot with no quest.
        /// It has no boss text, and its optional message only says the category is empty.
        /// </summary>
        private static void CreateUnavailableCard(Transform parent, Vector2 position, Vector2 size, bool showMessage)
        {
            GameObject root = new GameObject("QuestUnavailable");
            root.transform.SetParent(parent, false);

            RectTransform rect = root.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.5f, 1.0f);
            rect.anchorMax = new Vector2(0.5f, 1.0f);
            rect.pivot = new Vector2(0.5f, 1.0f);
            rect.sizeDelta = size;
            rect.anchoredPosition = position;

            Image background = root.AddComponent<Image>();
            background.color = new Color(0.055f, 0.052f, 0.047f, 0.72f);
            background.raycastTarget = false;

            // The border child fills the card minus 2 px on each side and carries the Outline, so
            // the outline sits just inside the card edge.
            GameObject border = new GameObject("Border");
            border.transform.SetParent(root.transform, false);
            RectTransform borderRect = border.AddComponent<RectTransform>();
            StretchToParent(borderRect);
            borderRect.offsetMin = new Vector2(2.0f, 2.0f);
            borderRect.offsetMax = new Vector2(-2.0f, -2.0f);

            Outline shadow = border.AddComponent<Outline>();
            shadow.effectColor = new Color(
                0.25f,
                0.23f,
                0.19f,
                0.55f);
            shadow.effectDistance = new Vector2(1.0f, -1.0f);

            if (showMessage)
            {
                // Uses the same 300 px width test as the locked card, giving 17-pt or 11-pt text
                // here.
                bool large =
                    size.x >= 300.0f;

                Text message = CreateText(
                    root.transform,
                    "There is no active quest\nin this category",
                    Vector2.zero,
                    Vector2.zero,
                    large ? 17 : 11,
                    TextAnchor.MiddleCenter,
                    false,
                    true,
                    false);

                message.color = new Color(
                    0.66f,
                    0.64f,
                    0.59f,
                    0.92f);
            }
        }

        /// <summary>
        /// Builds one interactive quest card and records its parts in a new QuestCardUI. Children
        /// are created in draw order: optional backdrop, art, overlay, status strip, texts, reward
        /// strip, action button, then the cooldown cover. uGUI draws later siblings on top, so this
        /// order decides what covers what. At the end the card is added to QuestCards and
        /// RefreshCard sets its visible state.
        /// </summary>
        private static void CreateQuestCard(Transform parent, TownQuest quest, Vector2 position, Vector2 size)
        {
            QuestCardUI card = new QuestCardUI();
            card.QuestId = quest.QuestId;

            // A card counts as large only when both sides are big enough: 260×450 is large, while
            // 260×399 and 239×450 are compact. Each font, height and offset choice below follows
            // from this one flag.
            bool largeCard =
                size.x >= 240.0f &&
                size.y >= 400.0f;

            // The large layout flag is kept on the card so later refreshes can tell which layout
            // they are updating.
            card.IsBiomeCard = largeCard;

            float stripHeight =
                largeCard ? 24f : 21f;

            int stripFontSize =
                largeCard ? 11 : 11;

            int titleFontSize =
                largeCard ? 18 : 16;

            int objectiveFontSize =
                largeCard ? 13 : 12;

            int progressFontSize =
                largeCard ? 14 : 12;

            int rewardFontSize =
                largeCard ? 14 : 12;

            float actionAreaHeight =
                largeCard ? 44f : 20f;

            int actionFontSize =
                largeCard ? 1 : 11;

            // The board slot number goes into the object name, for example QuestCard_3.
            GameObject root = new GameObject(string.Format("QuestCard_{0}", quest.BoardSlot));
            root.transform.SetParent(parent, false);
            card.Root = root;

            RectTransform rect = root.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.5f, 1.0f);
            rect.anchorMax = new Vector2(0.5f, 1.0f);
            rect.pivot = new Vector2(0.5f, 1.0f);
            rect.sizeDelta = size;
            rect.anchoredPosition = position;

            // Only large cards get a sliced panel backdrop behind the art. If the sprite cannot be
            // loaded, the same dark tint is drawn as a plain rectangle.
            if (largeCard)
            {
                GameObject bkg =
                    new GameObject("QuestCardBackground");

                bkg.transform.SetParent(
                    root.transform,
                    false);

                RectTransform bkgRect =
                    bkg.AddComponent<RectTransform>();

                StretchToParent(bkgRect);

                Image bkgImage =
                    bkg.AddComponent<Image>();

                Sprite bkgSprite =
                    LoadBundleSprite(
                        "panel_bkg_128");

                if (bkgSprite != null)
                {
                    bkgImage.sprite =
                        bkgSprite;

                    bkgImage.type =
                        Image.Type.Sliced;
                }

                // This tint is applied in both cases; with a sprite it darkens the texture,
                // without one it is the whole fill.
                bkgImage.color =
                    new Color(
                        0.055f,
                        0.050f,
                        0.045f,
                        0.58f);

                bkgImage.raycastTarget =
                    false;
            }

            GameObject art = new GameObject("QuestArt");
            art.transform.SetParent(root.transform, false);
            RectTransform artRect = art.AddComponent<RectTransform>();

            // Large cards show the art as a 215 px band below the strip and title. Compact cards
            // let it fill the whole card behind the text.
            if (largeCard)
            {
                artRect.anchorMin = new Vector2(0.5f, 1.0f);
                artRect.anchorMax = new Vector2(0.5f, 1.0f);
                artRect.pivot = new Vector2(0.5f, 1.0f);
                // Art is 18 px narrower than the card and starts 45 px below the top,
                // leaving room for the strip and title.
                artRect.sizeDelta = new Vector2(size.x - 18.0f, 215.0f);
                artRect.anchoredPosition = new Vector2(0.0f, -45.0f);
            }
            else
            {
                StretchToParent(artRect);
            }

            Image artImage = art.AddComponent<Image>();
            artImage.color = Color.white;
            artImage.raycastTarget = false;
            // The art image is kept on the card so later refreshes can swap or tint it.
            card.BackgroundArt = artImage;

            Sprite questArt = GetQuestArt(quest);
            // With no art sprite, a dark brown fill stands in so the card never shows a blank
            // white block.
            if (questArt != null)
            {
                artImage.sprite = questArt;
                artImage.color = Color.white;
                // preserveAspect is off, so the art stretches to the band and may be distorted
                // rather than letterboxed.
                artImage.preserveAspect = false;
            }
            else
            {
                artImage.color = new Color(0.12f, 0.11f, 0.09f, 1.0f);
            }

            GameObject overlay = new GameObject("DarkOverlay");
            overlay.transform.SetParent(root.transform, false);
            RectTransform overlayRect = overlay.AddComponent<RectTransform>();
            // On large cards the overlay copies the art rect exactly, so the darkening covers only
            // the picture and not the text areas below it.
            if (largeCard)
            {
                overlayRect.anchorMin = artRect.anchorMin;
                overlayRect.anchorMax = artRect.anchorMax;
                overlayRect.pivot = artRect.pivot;
                overlayRect.sizeDelta = artRect.sizeDelta;
                overlayRect.anchoredPosition = artRect.anchoredPosition;
            }
            else
            {
                StretchToParent(overlayRect);
            }

            Image overlayImage = overlay.AddComponent<Image>();
            // The overlay starts almost clear (alpha 0.08) and is stored on the card so refreshes
            // can change its strength.
            overlayImage.color = new Color(0.0f, 0.0f, 0.0f, 0.08f);
            overlayImage.raycastTarget = false;
            card.DarkOverlay = overlayImage;

            // This almost invisible image on the root gives the whole card a raycast target. Every
            // decorative child above has raycasts off, so clicks on them fall through to the
            // card's main button.
            Image mainButtonImage = root.AddComponent<Image>();
            mainButtonImage.color = new Color(1.0f, 1.0f, 1.0f, 0.001f);
            mainButtonImage.raycastTarget = true;

            Button mainButton = root.AddComponent<Button>();
            mainButton.targetGraphic = mainButtonImage;
            card.MainButton = mainButton;

            // The press effect is only attached to large cards; compact cards leave
            // card.PressEffect null.
            if (largeCard)
            {
                card.PressEffect = root.AddComponent< QuestCardPressEffect>();
            }

            // The id string is copied into a local once, and both click handlers below use it.
            // Each card therefore reports the quest it was built for.
            string questId = quest.QuestId;
            mainButton.onClick.AddListener(() =>
            {
                PlayQuestBoardClickSfx();

                HandleMainCardClick(questId);
            });

            // The status strip stretches across the full card width at the top with a fixed height
            // (24 or 21 px). Its colour and text start as "in progress" until RefreshCard sets the
            // real state.
            GameObject strip = new GameObject("StatusStrip");
            strip.transform.SetParent(root.transform, false);
            RectTransform stripRect = strip.AddComponent<RectTransform>();
            stripRect.anchorMin = new Vector2(0.0f, 1.0f);
            stripRect.anchorMax = new Vector2(1.0f, 1.0f);
            stripRect.pivot = new Vector2(0.5f, 1.0f);
            stripRect.sizeDelta = new Vector2(0.0f, stripHeight);
            stripRect.anchoredPosition = Vector2.zero;
            Image stripImage = strip.AddComponent<Image>();
            Sprite tabSprite =
                GetButtonTabSprite();

            // Without the tab sprite the strip is still drawn, as a flat orange bar.
            if (tabSprite != null)
            {
                stripImage.sprite = tabSprite;
                stripImage.type = Image.Type.Sliced;
            }

            stripImage.color = InProgressOrange;
            stripImage.raycastTarget = false;
            card.StatusStrip = strip;
            card.StatusStripImage = stripImage;
            card.StatusStripText = CreateText(strip.transform, "IN PROGRESS", Vector2.zero, Vector2.zero, stripFontSize, TextAnchor.MiddleCenter, true, true, false);

            // Compact cards place the title with the position and size arguments. Large cards pass
            // zeros here and set the rect by hand straight after.
            card.TitleText = CreateText(
                root.transform,
                quest.Title,
                largeCard
                    ? Vector2.zero
                    : new Vector2(9.0f, -24.0f),
                largeCard
                    ? Vector2.zero
                    : new Vector2(-18.0f, 25.0f),
                titleFontSize,
                largeCard
                    ? TextAnchor.MiddleCenter
                    : TextAnchor.UpperCenter,
                true,
                false,
                false);

            if (largeCard)
            {
                RectTransform titleRect =
                    card.TitleText.rectTransform;
                // The large title sits 19 px below the top, just under the 24 px strip, and is 36
                // px narrower than the card; for a 260 px card that is 224×31.
                titleRect.anchorMin = new Vector2(0.5f, 1.0f);
                titleRect.anchorMax = new Vector2(0.5f, 1.0f);
                titleRect.pivot = new Vector2(0.5f, 1.0f);
                titleRect.sizeDelta = new Vector2(size.x - 36.0f, 31.0f);
                titleRect.anchoredPosition = new Vector2(0.0f, -19.0f);

                // Large cards get an extra "in progress..." line near the top. It starts fully
                // transparent (alpha 0) and inactive, and is handed to the press effect, which is
                // its only other reference on the card.
                card.InProgressText = CreateText(
            root.transform,
            "in progress...",
            Vector2.zero,
            Vector2.zero,
            11,
            TextAnchor.MiddleCenter,
            true,
            false,
            false);

                RectTransform progressRect = card.InProgressText.rectTransform;
                progressRect.anchorMin = new Vector2(0.5f, 1.0f);
                progressRect.anchorMax = new Vector2(0.5f, 1.0f);
                progressRect.pivot = new Vector2(0.5f, 1.0f);
                progressRect.sizeDelta = new Vector2(size.x - 38.0f, 18.0f);
                progressRect.anchoredPosition = new Vector2(0.0f, -2.0f);
                card.InProgressText.color = new Color(0.48f, 0.92f, 0.42f, 0.0f);
                card.InProgressText.gameObject.SetActive(false);
                if (card.PressEffect != null)
                {
                    card.PressEffect.InProgressText =
              card.InProgressText;
                }

            }

            // The objective text is built from the quest by BuildObjectiveText. As with the title,
            // compact cards use the arguments and large cards reset the rect below.
            card.ObjectiveText = CreateText(
                root.transform,
                BuildObjectiveText(quest),
                largeCard
                    ? Vector2.zero
                    : new Vector2(9.0f, 27.0f),
                largeCard
                    ? Vector2.zero
                    : new Vector2(-18.0f, 21.0f),
                objectiveFontSize,
                TextAnchor.MiddleCenter,
                false,
                false,
                !largeCard);


            if (largeCard)
            {
                RectTransform objectiveRect =
                    card.ObjectiveText.rectTransform;
                // On a large card the objective sits 305–335 px below the top, under the divider
                // at 297 px.
                objectiveRect.anchorMin = new Vector2(0.5f, 1.0f);
                objectiveRect.anchorMax = new Vector2(0.5f, 1.0f);
                objectiveRect.pivot = new Vector2(0.5f, 1.0f);
                objectiveRect.sizeDelta = new Vector2(size.x - 24.0f, 30.0f);
                objectiveRect.anchoredPosition = new Vector2(0.0f, -305.0f);

            }

            card.ProgressText = CreateText(
                root.transform,
                "",
                largeCard
                    ? Vector2.zero
                    : new Vector2(9.0f, 18.0f),
                largeCard
                    ? Vector2.zero
                    : new Vector2(-18.0f, 17.0f),
                progressFontSize,
                TextAnchor.MiddleCenter,
                true,
                false,
                !largeCard);
            // On a large card the progress line covers 268–293 px below the top, between the art
            // band (which ends at 45 + 215 = 260 px) and the divider.
            if (largeCard)
            {
                RectTransform progressRect =
                    card.ProgressText.rectTransform;
                progressRect.anchorMin = new Vector2(0.5f, 1.0f);
                progressRect.anchorMax = new Vector2(0.5f, 1.0f);
                progressRect.pivot = new Vector2(0.5f, 1.0f);
                progressRect.sizeDelta = new Vector2(size.x - 24.0f, 25.0f);
                progressRect.anchoredPosition = new Vector2(0.0f, -268.0f);


                // The divider is a 1 px rule 38 px narrower than the card, 297 px down, separating
                // progress from objective.
                GameObject divider =
                    new GameObject("QuestDivider");

                divider.transform.SetParent(
                    root.transform,
                    false);

                RectTransform dividerRect =
                    divider.AddComponent<RectTransform>();

                dividerRect.anchorMin =
                    new Vector2(0.5f, 1.0f);

                dividerRect.anchorMax =
                    new Vector2(0.5f, 1.0f);

                dividerRect.pivot =
                    new Vector2(0.5f, 1.0f);

                dividerRect.sizeDelta =
                    new Vector2(size.x - 38.0f, 1.0f);

                dividerRect.anchoredPosition =
                    new Vector2(0.0f, -297.0f);

                Image dividerImage =
                    divider.AddComponent<Image>();

                dividerImage.color =
                    new Color(
                        0.50f,
                        0.43f,
                        0.33f,
                        0.70f);

                dividerImage.raycastTarget =
                    false;
            }

            GameObject rewardStrip = new GameObject("RewardStrip");
            rewardStrip.transform.SetParent(root.transform, false);
            RectTransform rewardRect = rewardStrip.AddComponent<RectTransform>();
            // The reward strip is anchored to the card's bottom centre. On large cards its bottom
            // pivot and +12 offset place it 12–94 px above the bottom. On compact cards its top
            // pivot and −4 offset make it hang below the card, from 4 to 28 px under the bottom
            // edge.
            rewardRect.anchorMin = new Vector2(0.5f, 0.0f);
            rewardRect.anchorMax = new Vector2(0.5f, 0.0f);
            rewardRect.pivot = largeCard ? new Vector2(0.5f, 0.0f) : new Vector2(0.5f, 1.0f);
            rewardRect.sizeDelta = largeCard
                ? new Vector2(size.x - 28.0f, 82.0f)
                : new Vector2(size.x - 14.0f, 24.0f);
            rewardRect.anchoredPosition = largeCard
                ? new Vector2(0.0f, 12.0f)
                : new Vector2(0.0f, -4.0f);
            Image rewardStripImage = rewardStrip.AddComponent<Image>();
            Sprite rewardTabSprite =
                GetButtonTabSprite();

            if (rewardTabSprite != null)
            {
                rewardStripImage.sprite = rewardTabSprite;
                rewardStripImage.type = Image.Type.Sliced;
            }

            // On large cards the strip tint has zero alpha, so the sprite is hidden and only the
            // reward contents show. Compact cards get a dark, nearly opaque bar.
            rewardStripImage.color =
    largeCard
    ? new Color(1f, 1f, 1f, 0f)
    : new Color(0.10f, 0.10f, 0.10f, 0.9f);
            rewardStripImage.raycastTarget = false;
            card.RewardStrip = rewardStrip;
            card.RewardStripImage = rewardStripImage;

            // The "REWARD" caption only appears on large cards. On compact cards it is created
            // empty and then switched off, so the field is never null.
            card.RewardLabel = CreateText(
                rewardStrip.transform,
                largeCard ? "REWARD" : "",
                Vector2.zero,
                Vector2.zero,
                largeCard ? 11 : 1,
                TextAnchor.MiddleCenter,
                true,
                false,
                false);

            if (largeCard)
            {
                RectTransform labelRect =
                    card.RewardLabel.rectTransform;
                labelRect.anchorMin = new Vector2(0.5f, 1.0f);
                labelRect.anchorMax = new Vector2(0.5f, 1.0f);
                labelRect.pivot = new Vector2(0.5f, 1.0f);
                labelRect.sizeDelta = new Vector2(120.0f, 20.0f);
                labelRect.anchoredPosition = new Vector2(0.0f, -5.0f);
                card.RewardLabel.color = new Color(0.92f, 0.78f, 0.48f, 1.0f);
            }
            else
            {
                card.RewardLabel.gameObject.SetActive(false);
            }

            GameObject rewardIcon = new GameObject("RewardIcon");
            rewardIcon.transform.SetParent(rewardStrip.transform, false);
            RectTransform rewardIconRect = rewardIcon.AddComponent<RectTransform>();
            // The first reward icon is centred in the strip and shifted left (−18 px large, −14 px
            // compact), with the amount text starting just to its right.
            rewardIconRect.anchorMin = new Vector2(0.5f, 0.5f);
            rewardIconRect.anchorMax = new Vector2(0.5f, 0.5f);
            rewardIconRect.pivot = new Vector2(0.5f, 0.5f);
            rewardIconRect.sizeDelta = largeCard
                ? new Vector2(28.0f, 28.0f)
                : new Vector2(14.0f, 14.0f);
            rewardIconRect.anchoredPosition = largeCard
                ? new Vector2(-18.0f, -7.0f)
                : new Vector2(-14.0f, 0.0f);
            Image rewardIconImage = rewardIcon.AddComponent<Image>();
            rewardIconImage.raycastTarget = false;
            rewardIconImage.preserveAspect = true;
            card.RewardIcon = rewardIconImage;
            // The first amount starts as the quest's RewardAmount; RefreshRewardDisplay, called
            // further down, may replace it.
            card.RewardText = CreateText(
                rewardStrip.transform,
                quest.RewardAmount.ToString(),
                largeCard
                    ? Vector2.zero
                    : new Vector2(5.0f, 5.0f),
                largeCard
                    ? Vector2.zero
                    : new Vector2(34.0f, 16.0f),
                rewardFontSize,
                largeCard
                    ? TextAnchor.MiddleCenter
                    : TextAnchor.MiddleLeft,
                true,
                false,
                !largeCard);

            if (largeCard)
            {
                RectTransform rewardTextRect =
                    card.RewardText.rectTransform;

                rewardTextRect.anchorMin = new Vector2(0.5f, 0.5f);
                rewardTextRect.anchorMax = new Vector2(0.5f, 0.5f);
                // A left pivot makes the amount grow rightward from 2 px right of the strip
                // centre, so longer numbers do not push into the icon.
                rewardTextRect.pivot = new Vector2(0.0f, 0.5f);
                rewardTextRect.sizeDelta = new Vector2(52f, 28f);

                rewardTextRect.anchoredPosition =
                    new Vector2(2f, -7f);
            }

            // The second and third reward slots start inactive and empty. They are anchored to the
            // strip's bottom centre and spaced 72 px (large) or 52 px (compact) apart.
            GameObject rewardIcon2Root = new GameObject("RewardIcon2");
            rewardIcon2Root.transform.SetParent(rewardStrip.transform, false);
            RectTransform rewardIcon2Rect = rewardIcon2Root.AddComponent<RectTransform>();
            rewardIcon2Rect.anchorMin = new Vector2(0.5f, 0.0f);
            rewardIcon2Rect.anchorMax = new Vector2(0.5f, 0.0f);
            rewardIcon2Rect.pivot = new Vector2(0.5f, 0.0f);
            rewardIcon2Rect.sizeDelta = largeCard
                ? new Vector2(22.0f, 22.0f)
                : new Vector2(14.0f, 14.0f);
            rewardIcon2Rect.anchoredPosition = largeCard
                ? new Vector2(54.0f, 6.0f)
                : new Vector2(38.0f, 5.0f);
            Image rewardIcon2Image = rewardIcon2Root.AddComponent<Image>();
            rewardIcon2Image.raycastTarget = false;
            rewardIcon2Image.preserveAspect = true;
            rewardIcon2Root.SetActive(false);
            card.RewardIcon2 = rewardIcon2Image;
            card.RewardText2 = CreateText(
                rewardStrip.transform,
                "",
                largeCard
                    ? new Vector2(82.0f, 6.0f)
                    : new Vector2(57.0f, 5.0f),
                largeCard
                    ? new Vector2(44.0f, 22.0f)
                    : new Vector2(34.0f, 16.0f),
                rewardFontSize,
                TextAnchor.MiddleLeft,
                true,
                false,
                true);
            card.RewardText2.gameObject.SetActive(false);

            GameObject rewardIcon3Root = new GameObject("RewardIcon3");
            rewardIcon3Root.transform.SetParent(rewardStrip.transform, false);
            RectTransform rewardIcon3Rect = rewardIcon3Root.AddComponent<RectTransform>();
            rewardIcon3Rect.anchorMin = new Vector2(0.5f, 0.0f);
            rewardIcon3Rect.anchorMax = new Vector2(0.5f, 0.0f);
            rewardIcon3Rect.pivot = new Vector2(0.5f, 0.0f);
            rewardIcon3Rect.sizeDelta = largeCard
                ? new Vector2(22.0f, 22.0f)
                : new Vector2(14.0f, 14.0f);
            rewardIcon3Rect.anchoredPosition = largeCard
                ? new Vector2(126.0f, 6.0f)
                : new Vector2(90.0f, 5.0f);
            Image rewardIcon3Image = rewardIcon3Root.AddComponent<Image>();
            rewardIcon3Image.raycastTarget = false;
            rewardIcon3Image.preserveAspect = true;
            rewardIcon3Root.SetActive(false);
            card.RewardIcon3 = rewardIcon3Image;
            card.RewardText3 = CreateText(
                rewardStrip.transform,
                "",
                largeCard
                    ? new Vector2(154.0f, 6.0f)
                    : new Vector2(109.0f, 5.0f),
                largeCard
                    ? new Vector2(44.0f, 22.0f)
                    : new Vector2(34.0f, 16.0f),
                rewardFontSize,
                TextAnchor.MiddleLeft,
                true,
                false,
                true);
            card.RewardText3.gameObject.SetActive(false);

            // This runs only after all three reward icon and text slots exist and are stored on
            // the card, so it can fill any of them.
            RefreshRewardDisplay(card, quest);

            GameObject action = new GameObject("ActionArea");
            action.transform.SetParent(root.transform, false);
            RectTransform actionRect = action.AddComponent<RectTransform>();

            // The large action button is a fixed 132×44 box centred 7 px above the card bottom, on
            // top of the lower part of the reward strip. The compact one stretches full width
            // along the bottom edge, 20 px tall.
            if (largeCard)
            {
                actionRect.anchorMin = new Vector2(0.5f, 0f);
                actionRect.anchorMax = new Vector2(0.5f, 0f);
                actionRect.pivot = new Vector2(0.5f, 0f);
                actionRect.sizeDelta = new Vector2(132f, 44f);
                actionRect.anchoredPosition = new Vector2(0f, 7f);
            }
            else
            {
                actionRect.anchorMin = new Vector2(0f, 0f);
                actionRect.anchorMax = new Vector2(1f, 0f);
                actionRect.pivot = new Vector2(0.5f, 0f);
                actionRect.sizeDelta = new Vector2(0, actionAreaHeight);
                actionRect.anchoredPosition = Vector2.zero;
            }

            // Unlike the decorative images, the action image keeps raycasts on, so clicks on this
            // area reach the action button rather than the card's main button.
            Image actionImage = action.AddComponent<Image>();

            actionImage.color = NormalAction;

            Button actionButton =
                action.AddComponent<Button>();

            actionButton.targetGraphic =
                actionImage;

            // Large cards start with an empty label and compact ones with "CANCEL MISSION";
            // RefreshCard later sets the real caption.
            Text actionText = CreateText(
                action.transform,
                largeCard ?
                    "" : "CANCEL MISSION",
                Vector2.zero,
                Vector2.zero,
                actionFontSize,
                TextAnchor.MiddleCenter,
                true,
                true,
                false);

            card.ActionArea = action;
            card.ActionAreaImage = actionImage;
            card.ActionButton = actionButton;
            card.ActionButtonText = actionText;

            // The claim effect is attached to every card's action area, large or compact, and
            // stored for later state changes.
            card.ClaimRewardEffect = action.AddComponent< ClaimRewardButtonEffect>();

            // The action button reports the same captured quest id as the main button, but goes to
            // HandleActionButton.
            actionButton.onClick.AddListener(() =>
            {
                PlayQuestBoardClickSfx();

                HandleActionButton(questId);
            });

            // The cooldown cover is created last, so it draws on top of every other part of the
            // card. It stretches over the whole card, its text has a black outline for contrast
            // with the art, and it starts hidden.
            GameObject cooldown = new GameObject("CooldownOverlay");
            cooldown.transform.SetParent(root.transform, false);
            RectTransform cooldownRect = cooldown.AddComponent<RectTransform>();
            StretchToParent(cooldownRect);
            Text cooldownText = CreateText(cooldown.transform, "5:00\nREADY IN", Vector2.zero, Vector2.zero, largeCard ? 28 : 18, TextAnchor.MiddleCenter, true, true, false);
            cooldownText.color = new Color(0.94f, 0.9f, 0.8f, 1.0f);
            Outline shadow = cooldownText.gameObject.AddComponent<Outline>();
            shadow.effectColor = new Color(0.0f, 0.0f, 0.0f, 0.85f);
            shadow.effectDistance = new Vector2(1.0f, -1.0f);
            card.CooldownRoot = cooldown;
            card.CooldownText = cooldownText;
            cooldown.SetActive(false);

            // The card is registered before RefreshCard runs, so it is already in QuestCards while
            // its state is filled in.
            QuestCards.Add(card);
            RefreshCard(card, quest);
        }
    }
}
