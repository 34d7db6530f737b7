/*
 * Drives each quest card's look and the board's button actions: RefreshCard turns the player's
 * progress record and any stored cooldown into one visual state, with separate layouts for biome
 * cards and regular cards. The centre card button accepts a quest, while the action button either
 * claims a finished reward or opens a cancel confirmation. For gather quests, claiming first
 * checks and removes the required inventory items and hands them back if the reward cannot be
 * granted. Claiming and cancelling both store a cooldown, which UpdateCooldownVisuals redraws and
 * which triggers a full Refresh when it runs out. The static _pendingCancelQuestId carries the
 * chosen quest from ShowCancelConfirmation to the confirm button, so CreateCancelConfirmationPopup
 * must have built the popup before anything can be shown.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace WelveNor.TownQuests
{
    public static partial class TownQuestBoardUI
    {
        /// <summary>
        /// Sets every widget the card shows from the quest definition, the player's progress record
        /// and the cooldown, so a card can be redrawn from any prior state without being reset
        /// first.
        /// </summary>
        private static void RefreshCard(QuestCardUI card, TownQuest quest)
        {
            // A null record means the player has never accepted this quest, and every flag below
            // treats that as "available".
            TownQuestPlayerProgress prog = TownQuestPlayerManager.GetProgress(quest.QuestId);

            // These flags are computed once; the claimed override below may change active and
            // claimed before a branch is chosen.
            bool active = prog == null || !prog.Accepted;
            bool claimed = prog != null && prog.RewardClaimed;
            bool completedReady = prog != null && prog.Accepted && prog.Completed && !prog.RewardClaimed;
            bool inProgress = prog != null && prog.Accepted && !prog.Completed && !prog.RewardClaimed;

            card.TitleText.text = quest.Title;
            card.ObjectiveText.text = BuildObjectiveText(quest);

            // Keep reward artwork above the quest/flag sprite in non-biome cards.
            if (!card.IsBiomeCard)
            {
                // In Unity UI the last sibling is drawn on top, which is what keeps the reward
                // strip visible.
                card.RewardStrip.transform.SetAsLastSibling();
            }

            RefreshRewardDisplay(card, quest);

            // The cooldown is checked before any progress flag, so a quest on cooldown shows only
            // the countdown whatever its accepted or completed state.
            double remaining = GetCooldownRemaining(quest.QuestId);

            // Biome cards never use the status strip or the in-progress glow here; they are
            // switched off first and only the in-progress branch turns them back on.
            if (card.IsBiomeCard)
            {
                card.StatusStrip.SetActive(false);
                if (card.PressEffect != null) card.PressEffect.SetGlowEnabled(false);
                if (card.InProgressText != null) card.InProgressText.gameObject.SetActive(false);
                // During a cooldown the card cannot be clicked and shows no action button, which
                // matches HandleMainCardClick ignoring clicks while a cooldown is running.
                if (remaining > 0.0)
                {
                    ApplyCooldownVisual(card, remaining);
                    card.ActionArea.SetActive(false);
                    card.ProgressText.text = "";
                    card.MainButton.interactable = false;
                }
                else
                {
                    card.CooldownRoot.SetActive(false);
                    card.BackgroundArt.color = Color.white;

                    // A claimed quest whose cooldown has ended is shown as available again. After
                    // this override exactly one of active, inProgress and completedReady is true:
                    // a record that is not active is accepted and unclaimed, so it is either
                    // completed or not.
                    if (claimed)
                    {
                        active = true;
                        claimed = false;
                    }

                    // The count always reads zero before acceptance; for example a RequiredAmount
                    // of 20 shows "0 / 20".
                    if (active)
                    {
                        // Custom Biome Quest layout:
                        // - No completed/in-progress strip
                        // - Background remains unchanged
                        // - In-progress is shown by the glow toggle and a cancel button
                        card.ProgressText.text =
                            string.Format("0 / {0}", quest.RequiredAmount);

                        card.ProgressText.color = new Color(0.94f, 0.78f, 0.48f, 1f);
                        card.ActionArea.SetActive(false);
                        // Only the available state leaves the main button clickable, so the centre
                        // button can only ever accept.
                        card.MainButton.interactable = true;

                        card.DarkOverlay.color = new Color(0f, 0f, 0f, 0.04f);
                    }
                    else if (inProgress)
                    {
                        // The glow and the in-progress label stand in for the status strip that
                        // regular cards use.
                        if (card.PressEffect != null) card.PressEffect.SetGlowEnabled(true);
                        if (card.InProgressText != null) card.InProgressText.gameObject.SetActive(true);
                        card.ProgressText.text =
                            BuildQuestProgressText(quest, prog);

                        card.ProgressText.color =
                            new Color(0.94f, 0.78f, 0.48f, 1f);

                        card.ActionArea.SetActive(true);
                        // This resets the action area to its plain sprite before NormalAction
                        // tints it, so a glow left from an earlier completed state does not
                        // remain.
                        SetClaimRewardButtonVisual(card, false);
                        card.ActionAreaImage.color = NormalAction;
                        card.ActionButtonText.text = "CANCEL MISSION";
                        card.ActionButtonText.fontSize = 11;
                        // The main button is disabled while the quest is accepted; cancelling goes
                        // through the action button and the confirmation popup instead.
                        card.MainButton.interactable = false;

                        card.DarkOverlay.color =
                            new Color(0f, 0f, 0f, 0.06f);
                    }
                    else if (completedReady)
                    {
                        card.ProgressText.text =
                            BuildCompletedQuestProgressText(quest);

                        card.ProgressText.color =
                            new Color(0.52f, 0.90f, 0.38f, 1f);

                        card.ActionArea.SetActive(true);
                        // The glowing claim sprite is set up by SetClaimRewardButtonVisual; the
                        // label is left empty in the biome layout.
                        SetClaimRewardButtonVisual(card, true);
                        card.ActionButton.interactable = true;
                        card.ActionButtonText.text = "";
                        card.MainButton.interactable = false;

                        card.DarkOverlay.color =
                            new Color(0f, 0f, 0f, 0.04f);
                    }
                }
            }
            else if (remaining > 0.0)
            {
                // On regular cards the cooldown keeps the status strip visible with a grey
                // "COOLDOWN" label on top of the countdown.
                ApplyCooldownVisual(card, remaining);
                card.StatusStrip.SetActive(true);
                card.StatusStripImage.color = new Color(0.28f, 0.27f, 0.24f, 0.97f);
                card.StatusStripText.text = "COOLDOWN";
                card.ActionArea.SetActive(false);
                card.ProgressText.text = "";
                card.MainButton.interactable = false;
            }
            else
            {
                card.CooldownRoot.SetActive(false);
                card.BackgroundArt.color = Color.white;

                // The same override as in the biome branch turns a claimed quest whose cooldown
                // has ended back into an available one.
                if (claimed)
                {
                    active = true;
                    claimed = false;
                }

                if (active)
                {
                    // An available regular card has no strip, no action button and no progress
                    // line; the card itself is the accept button.
                    card.StatusStrip.SetActive(false);
                    card.ActionArea.SetActive(false);
                    card.ProgressText.text = "";
                    card.MainButton.interactable = true;
                    card.DarkOverlay.color = new Color(0f, 0f, 0f, 0.06f);
                }
                else if (inProgress)
                {
                    card.StatusStrip.SetActive(true);
                    card.StatusStripImage.color = InProgressOrange;
                    card.StatusStripText.text = "IN PROGRESS";
                    card.ActionArea.SetActive(true);
                    // The glow is turned off before the orange tint so that the cancel button
                    // never keeps the golden claim sprite.
                    SetClaimRewardButtonVisual(card, false);
                    card.ActionAreaImage.color = NormalAction;
                    card.ActionButton.interactable = true;
                    card.ActionButtonText.text = "CANCEL MISSION";
                    card.ProgressText.text =
                        BuildQuestProgressText(quest, prog);

                    card.MainButton.interactable = false;
                    card.DarkOverlay.color = new Color(0f, 0f, 0f, 0.10f);
                }
                else if (completedReady)
                {
                    card.StatusStrip.SetActive(true);
                    card.StatusStripImage.color = CompletedGreen;
                    card.StatusStripText.text = "COMPLETED";

                    card.ActionArea.SetActive(true);
                    // With glow on, the claim sprite is loaded and the colour is then set to white
                    // so the sprite is not tinted.
                    SetClaimRewardButtonVisual(card, true);
                    card.ActionAreaImage.color = Color.white;
                    card.ActionButton.interactable = true;
                    card.ActionButtonText.text = "CLAIM REWARD";
                    card.ProgressText.text =
                        BuildCompletedQuestProgressText(quest);

                    card.MainButton.interactable = false;
                    card.DarkOverlay.color = new Color(0f, 0f, 0f, 0.08f);
                }
                else if (claimed)
                {
                    card.StatusStrip.SetActive(true);
                    card.StatusStripImage.color = ClaimedGreen;
                    card.StatusStripText.text = "COMPLETED";

                    card.ActionArea.SetActive(true);
                    SetClaimRewardButtonVisual(card, false);
                    card.ActionAreaImage.color = ClaimedGreen;
                    card.ActionButton.interactable = false;
                    card.ActionButtonText.text = "REWARD CLAIMED";
                    card.ProgressText.text =
                        BuildCompletedQuestProgressText(quest);

                    card.MainButton.interactable = false;
                    card.DarkOverlay.color = new Color(0f, 0f, 0f, 0.28f);
                }
            }
        }

        /// <summary>
        /// Switches the action area between the glowing claim look and a plain sprite-less
        /// background; the callers pass true only in the completed-and-unclaimed state.
        /// </summary>
        private static void SetClaimRewardButtonVisual(QuestCardUI card, bool useGlow)
        {
            if (card == null || card.ActionAreaImage == null)
                return;

            // The claim effect is toggled before any early return below, so it follows useGlow on
            // every path that gets past the null check.
            if (card.ClaimRewardEffect != null) card.ClaimRewardEffect.SetEffectEnabled(useGlow);

            if (useGlow)
            {
                // Biome cards use their own background sprite plus an orange outline and return
                // early, so the golden sprite and the final reset never run for them.
                if (card.IsBiomeCard)
                {
                    // Biome cards: orange outline around the collect reward background sprite.
                    Sprite selririoCollectBackgroundSprite =
                        LoadBundleSprite("collectrewardquestygg");

                    if (selririoCollectBackgroundSprite != null)
                    {
                        card.ActionAreaImage.sprite = selririoCollectBackgroundSprite;
                        card.ActionAreaImage.type =
                            Image.Type.Simple;
                        card.ActionAreaImage.preserveAspect = false;
                    }
                    else
                    {
                        // Safe fallback if the custom sprite fails to load:
                        // use the normal panel background instead.
                        Sprite fallbackManualBackgroundSprite =
                            LoadBundleSprite("panel_bkg_128");

                        if (fallbackManualBackgroundSprite != null)
                        {
                            card.ActionAreaImage.sprite =
                                fallbackManualBackgroundSprite;

                            card.ActionAreaImage.type =
                                Image.Type.Sliced;
                        }
                    }

                    // White keeps the loaded sprite's own colours instead of any tint left on the
                    // image, such as NormalAction.
                    card.ActionAreaImage.color = Color.white;

                    // Biome cards use a larger, stronger glow.
                    Outline selririoManualOutline =
                        card.ActionAreaImage.GetComponent<Outline>();

                    // The Outline component is looked up first so repeated refreshes reuse one
                    // outline instead of adding another each time.
                    if (selririoManualOutline == null)
                    {
                        selririoManualOutline =
                            card.ActionAreaImage.gameObject.AddComponent<Outline>();
                    }

                    selririoManualOutline.effectColor =
                        new Color(1f, 0.62f, 0.10f, 0.92f);

                    selririoManualOutline.effectDistance =
                        new Vector2(3f, -3f);

                    return;
                }

                // Regular cards use a sliced golden sprite; if it loads, the method returns before
                // the plain reset below.
                Sprite goldenClaimSprite = LoadBundleSprite("goldencollecttabbuttonyggquest");

                if (goldenClaimSprite != null)
                {
                    card.ActionAreaImage.sprite = goldenClaimSprite;
                    card.ActionAreaImage.type = Image.Type.Sliced;
                    card.ActionAreaImage.color = Color.white;
                    return;
                }

                // After the warning, control falls through to the plain reset, so a missing sprite
                // leaves a usable white button.
                Debug.LogWarning("[TownQuestBoard] Could not find sprite 'goldencollecttabbuttonygg'. Using the normal claim button background.");
            }

            // This reset runs whenever glow is off, and also for regular cards whose golden sprite
            // could not be loaded.
            card.ActionAreaImage.sprite = null;
            card.ActionAreaImage.type = Image.Type.Simple;
            card.ActionAreaImage.color = Color.white;
        }

        /// <summary>
        /// Shows the stored counts against the targets, for example "7 / 20"; quests with a second
        /// objective get two labelled lines, as in "Magecaps 7 / 20" and "Jotun Puffs 3 / 5".
        /// </summary>
        private static string BuildQuestProgressText(TownQuest quest, TownQuestPlayerProgress state)
        {
            if (quest == null || state == null)
                return "";

            if (quest.HasSecondObjective)
            {
                return
                    string.Format("Magecaps {0} / {1}\n", state.CurrentAmount, quest.RequiredAmount) +
                    string.Format("Jotun Puffs {0} / {1}", state.SecondCurrentAmount, quest.SecondRequiredAmount);
            }

            return string.Format("{0} / {1}", state.CurrentAmount, quest.RequiredAmount);
        }

        /// <summary>
        /// Shows each target as fully met, for example "20 / 20", whatever counts are stored, so
        /// finished and claimed cards always read as complete.
        /// </summary>
        private static string BuildCompletedQuestProgressText(TownQuest quest)
        {
            if (quest == null)
                return "";

            if (quest.HasSecondObjective)
            {
                return
                    string.Format("Magecaps {0} / {1}\n", quest.RequiredAmount, quest.RequiredAmount) +
                    string.Format("Jotun Puffs {0} / {1}", quest.SecondRequiredAmount, quest.SecondRequiredAmount);
            }

            return string.Format("{0} / {1}", quest.RequiredAmount, quest.RequiredAmount);
        }
        /// <summary>
        /// Accepts the quest behind the centre card button, after the quest lookup, the cooldown
        /// check and the already-accepted guard all pass.
        /// </summary>
        private static void HandleMainCardClick(string questId)
        {
            TownQuest quest = TownQuestManager.GetQuest(questId);
            if (quest == null)
                return;

            // The cooldown is checked before progress, so clicking a cooling-down card does
            // nothing even if the button was somehow left interactable.
            if (GetCooldownRemaining(questId) > 0.0)
                return;

            TownQuestPlayerProgress prog = TownQuestPlayerManager.GetProgress(questId);

            // Do not silently restart quests from the centre card button.
            if (prog != null && prog.Accepted && !prog.RewardClaimed)
                return;

            // A claimed record gets through the guard above, so a finished quest can be accepted
            // again once its cooldown ends.
            if (TownQuestPlayerManager.AcceptQuest(questId))
            {
                if (Player.m_localPlayer != null)
                {
                    ShowCenterMessageSafe(
                        Player.m_localPlayer,
                        "Quest Accepted: " + quest.Title);
                }
            }

            // The board is refreshed even when AcceptQuest fails, so the cards always match the
            // stored progress.
            Refresh();
        }

        /// <summary>
        /// Handles the card's action button: a completed, unclaimed quest is paid out, and an
        /// accepted, unfinished quest opens the cancel confirmation; any other state does nothing.
        /// </summary>
        private static void HandleActionButton(string questId)
        {
            TownQuest quest = TownQuestManager.GetQuest(questId);
            if (quest == null)
                return;

            TownQuestPlayerProgress prog = TownQuestPlayerManager.GetProgress(questId);
            if (prog == null)
                return;

            // Ready to claim
            if (prog.Completed && !prog.RewardClaimed)
            {
                // Gather quests must still hold the items at turn-in; the check comes before
                // removal so that a shortfall shows a message and takes nothing.
                if (quest.Type == TownQuestType.Gather)
                {
                    if (!HasRequiredTurnInItems(quest, out string missingItemMessage))
                    {
                        ShowCenterMessageSafe(Player.m_localPlayer, missingItemMessage);
                        return;
                    }

                    // ConsumeRequiredTurnInItems hands back the first objective's items itself if
                    // the second removal fails, so no restore is needed here.
                    if (!ConsumeRequiredTurnInItems(quest))
                    {
                        ShowCenterMessageSafe(Player.m_localPlayer, "Could not remove the required quest items");
                        return;
                    }
                }

                // The reward is granted before the progress record is marked, so a failed grant
                // leaves the quest claimable and the consumed items are given back.
                bool granted = GiveReward(quest);

                if (!granted)
                {
                    if (quest.Type == TownQuestType.Gather)
                    {
                        RestoreRequiredTurnInItems(quest);
                    }

                    ShowCenterMessageSafe(
                        Player.m_localPlayer,
                        "Could not claim reward");

                    return;
                }

                // The cooldown, sound and message follow only a successful mark; Refresh runs
                // either way.
                bool claimed = TownQuestPlayerManager.MarkRewardClaimed(questId);

                if (claimed)
                {
                    PlayClaimRewardSfx();

                    StartQuestCooldown(questId);
                    ShowCenterMessageSafe(
                        Player.m_localPlayer,
                        GetRewardClaimMessage(quest));
                }

                Refresh();
                return;
            }

            // In progress -> show confirmation popup
            if (prog.Accepted && !prog.Completed && !prog.RewardClaimed)
            {
                // Claimed or never-accepted records fall through both branches and nothing
                // happens.
                ShowCancelConfirmation(questId);
            }
        }

        /// <summary>
        /// Builds the hidden confirmation popup once under the given parent and stores its root and
        /// title text in static fields for ShowCancelConfirmation to reuse.
        /// </summary>
        private static void CreateCancelConfirmationPopup(Transform parent)
        {
            GameObject root = new GameObject("CancelQuestConfirmation");
            root.transform.SetParent(parent, false);

            RectTransform rr = root.AddComponent<RectTransform>();
            rr.anchorMin = new Vector2(0.5f, 0.5f);
            rr.anchorMax = new Vector2(0.5f, 0.5f);
            rr.pivot = new Vector2(0.5f, 0.5f);
            // The popup is centred on its parent at a fixed 470 by 190 size, with its two buttons
            // placed below the title.
            rr.sizeDelta = new Vector2(470f, 190f);
            rr.anchoredPosition = Vector2.zero;

            Image rootImage = root.AddComponent<Image>();
            Sprite buttonTabSprite = GetButtonTabSprite();

            if (buttonTabSprite != null)
            {
                rootImage.sprite = buttonTabSprite;
                rootImage.type = Image.Type.Sliced;
            }

            // The colour is applied after the optional sprite, so the popup stays dark even when
            // no tab sprite is found.
            rootImage.color = new Color(0.055f, 0.045f, 0.035f, 0.985f);
            rootImage.raycastTarget = true;

            Outline outline = root.AddComponent<Outline>();
            outline.effectColor = new Color(0.68f, 0.34f, 0.08f, 0.95f);
            outline.effectDistance = new Vector2(1f, -1f);

            Text title = CreateText(
                root.transform,
                "Are you sure you want to cancel this quest?",
                Vector2.zero,
                Vector2.zero,
                18,
                TextAnchor.MiddleCenter,
                true,
                true,
                false);

            RectTransform tr = title.rectTransform;
            tr.anchorMin = new Vector2(0.5f, 0.5f);
            tr.anchorMax = new Vector2(0.5f, 0.5f);
            tr.pivot = new Vector2(0.5f, 0.5f);
            tr.sizeDelta = new Vector2(410f, 76f);
            tr.anchoredPosition = new Vector2(0f, 31f);

            title.color = new Color(0.95f, 0.90f, 0.82f, 1f);
            title.horizontalOverflow = HorizontalWrapMode.Wrap;
            title.verticalOverflow = VerticalWrapMode.Overflow;
            // The title is kept so ShowCancelConfirmation can put the chosen quest's name into it
            // each time.
            _cancelConfirmText = title;

            // The two buttons sit symmetrically at x = -95 and x = +95, 52 units below the centre.
            CreateCancelConfirmationButton(
                root.transform,
                "ConfirmCancelYes",
                "YES, CANCEL",
                new Vector2(-95f, -52f),
                ConfirmPendingQuestCancellation);

            CreateCancelConfirmationButton(
                root.transform,
                "ConfirmCancelNo",
                "NO",
                new Vector2(95f, -52f),
                HideCancelConfirmation);

            // The popup starts inactive; only ShowCancelConfirmation makes it visible.
            _cancelConfirmRoot = root;
            root.SetActive(false);
        }

        /// <summary>
        /// Creates one centred 170 by 42 popup button whose click plays the board click sound and
        /// then runs onClick.
        /// </summary>
        private static void CreateCancelConfirmationButton(
            Transform parent,
            string objectName,
            string label,
            Vector2 position,
            UnityEngine.Events.UnityAction onClick)
        {
            GameObject go = new GameObject(objectName);
            go.transform.SetParent(parent, false);

            RectTransform rr = go.AddComponent<RectTransform>();
            rr.anchorMin = new Vector2(0.5f, 0.5f);
            rr.anchorMax = new Vector2(0.5f, 0.5f);
            rr.pivot = new Vector2(0.5f, 0.5f);
            rr.sizeDelta = new Vector2(170f, 42f);
            rr.anchoredPosition = position;

            Image image = go.AddComponent<Image>();
            Sprite buttonTabSprite = GetButtonTabSprite();

            if (buttonTabSprite != null)
            {
                image.sprite = buttonTabSprite;
                image.type = Image.Type.Sliced;
            }

            image.color = new Color(0.15f, 0.10f, 0.055f, 0.98f);

            Button button = go.AddComponent<Button>();
            button.targetGraphic = image;
            // The sound is played inside the wrapper, so every popup button makes it without each
            // callback doing so.
            button.onClick.AddListener(delegate()
            {
                PlayQuestBoardClickSfx();
                onClick();
            });

            Text text = CreateText(
                go.transform,
                label,
                Vector2.zero,
                new Vector2(150f, 30f),
                14,
                TextAnchor.MiddleCenter,
                true,
                false,
                false);

            // Zero offsets on full anchors stretch the label over the whole button, replacing the
            // size given to CreateText.
            RectTransform tr = text.rectTransform;
            tr.anchorMin = Vector2.zero;
            tr.anchorMax = Vector2.one;
            tr.pivot = new Vector2(0.5f, 0.5f);
            tr.offsetMin = Vector2.zero;
            tr.offsetMax = Vector2.zero;

            text.alignment = TextAnchor.MiddleCenter;
            text.color = new Color(0.96f, 0.91f, 0.81f, 1f);
            // Turning off raycasts stops the label itself from being hit-tested.
            text.raycastTarget = false;
        }

        /// <summary>
        /// Records which quest the confirm button will cancel, puts its title into the prompt and
        /// brings the popup to the front; it does nothing if the quest is unknown or the popup was
        /// never built.
        /// </summary>
        private static void ShowCancelConfirmation(string questId)
        {
            TownQuest quest = TownQuestManager.GetQuest(questId);
            if (quest == null || _cancelConfirmRoot == null)
                return;

            _pendingCancelQuestId = questId;

            if (_cancelConfirmText != null)
            {
                _cancelConfirmText.text =
                    "Are you sure you want to cancel\n\"" +
                    quest.Title +
                    "\"?";
            }

            // Moving to the last sibling draws the popup over the cards created after it.
            _cancelConfirmRoot.transform.SetAsLastSibling();
            _cancelConfirmRoot.SetActive(true);
        }

        /// <summary>
        /// Clears the pending quest as well as hiding, so a later confirm click with no pending id
        /// only hides the popup.
        /// </summary>
        private static void HideCancelConfirmation()
        {
            _pendingCancelQuestId = "";

            if (_cancelConfirmRoot != null)
            {
                _cancelConfirmRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Runs when the player confirms; it cancels the pending quest and starts its cooldown,
        /// much as a claim does.
        /// </summary>
        private static void ConfirmPendingQuestCancellation()
        {
            if (string.IsNullOrWhiteSpace(_pendingCancelQuestId))
            {
                HideCancelConfirmation();
                return;
            }

            // The id is copied first because HideCancelConfirmation clears _pendingCancelQuestId.
            string questId = _pendingCancelQuestId;
            TownQuest quest = TownQuestManager.GetQuest(questId);

            // The popup is hidden before the cancel is attempted, so it closes even if the quest
            // has since disappeared or the cancel fails.
            HideCancelConfirmation();

            if (quest == null)
                return;

            bool cancelled = TownQuestPlayerManager.CancelQuest(questId);

            if (cancelled)
            {
                // Cancelling starts the same cooldown as claiming, so the quest cannot be accepted
                // again at once.
                StartQuestCooldown(questId);

                ShowCenterMessageSafe(
                    Player.m_localPlayer,
                    "Mission Cancelled: " + quest.Title);
            }

            Refresh();
        }

        /// <summary>
        /// Checks the local player's inventory against each objective, in order, and on failure
        /// returns a message naming only the first shortfall; for example, holding 7 of 10 needed
        /// gives "You need 10x &lt;item&gt; to turn in this quest".
        /// </summary>
        private static bool HasRequiredTurnInItems(TownQuest quest, out string missingMessage)
        {
            missingMessage = "";
            Player player = Player.m_localPlayer;

            if (player == null)
            {
                missingMessage = "Player inventory is unavailable";
                return false;
            }

            Inventory inv = player.GetInventory();

            if (inv == null)
            {
                missingMessage = "Player inventory is unavailable";
                return false;
            }

            // Counting by prefab name matches stacks however they are split across slots.
            int heldObjectiveOne = CountInventoryPrefab(inv, quest.TargetPrefab);

            if (heldObjectiveOne < quest.RequiredAmount)
            {
                missingMessage =
                    string.Format("You need {0}x ", quest.RequiredAmount) +
                    GetFriendlyItemName(quest.TargetPrefab) +
                    " to turn in this quest";

                return false;
            }

            // The second objective is checked only when the quest has one, and only after the
            // first objective has passed.
            if (quest.HasSecondObjective)
            {
                int heldObjectiveTwo = CountInventoryPrefab(inv, quest.SecondTargetPrefab);

                if (heldObjectiveTwo < quest.SecondRequiredAmount)
                {
                    missingMessage =
                        string.Format("You need {0}x ", quest.SecondRequiredAmount) +
                        GetFriendlyItemName(quest.SecondTargetPrefab) +
                        " to turn in this quest";

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes both objectives' items in order and reports success only if every removal
        /// succeeded.
        /// </summary>
        private static bool ConsumeRequiredTurnInItems(TownQuest quest)
        {
            Player player = Player.m_localPlayer;

            if (player == null)
                return false;

            Inventory inv = player.GetInventory();

            if (inv == null)
                return false;

            // If the first removal fails, nothing has been taken yet, so the method can return at
            // once.
            if (!RemoveInventoryPrefab(inv, quest.TargetPrefab, quest.RequiredAmount))
            {
                return false;
            }

            if (quest.HasSecondObjective)
            {
                if (!RemoveInventoryPrefab(
                    inv,
                    quest.SecondTargetPrefab,
                    quest.SecondRequiredAmount))
                {
                    // The first objective's items were already removed, so they are handed back
                    // through GiveItemReward before failing.
                    GiveItemReward(quest.TargetPrefab, quest.RequiredAmount);
                    return false;
                }
            }

            // The log lists each consumed item and amount, adding the second objective only when
            // the quest has one.
            Debug.Log(
                "[TownQuestBoard] Turn-in consumed: " +
                string.Format(
                    "{0} x{1}",
                    quest.TargetPrefab,
                    quest.RequiredAmount) +
                (
                    quest.HasSecondObjective
                    ? string.Format(
                        " + {0} x{1}",
                        quest.SecondTargetPrefab,
                        quest.SecondRequiredAmount)
                    : ""
                )
            );

            return true;
        }

        /// <summary>
        /// Hands back both objectives' items after they were consumed but the reward grant then
        /// failed, so the player ends up with what they had before.
        /// </summary>
        private static void RestoreRequiredTurnInItems(TownQuest quest)
        {
            GiveItemReward(quest.TargetPrefab, quest.RequiredAmount);

            if (quest.HasSecondObjective)
            {
                GiveItemReward(
                    quest.SecondTargetPrefab,
                    quest.SecondRequiredAmount);
            }

            Debug.LogWarning(
                "[TownQuestBoard] Reward grant failed; restored turn-in items for " +
                quest.Title +
                "."
            );
        }

        /// <summary>
        /// Counts items across all stacks whose drop prefab name, with any "(Clone)" suffix
        /// removed, matches prefabName ignoring case; null inventory, blank names and stacks
        /// without a drop prefab count as zero.
        /// </summary>
        private static int CountInventoryPrefab(Inventory inventory, string prefabName)
        {
            if (inventory == null || string.IsNullOrWhiteSpace(prefabName))
            {
                return 0;
            }

            int count = 0;

            foreach (ItemDrop.ItemData item in inventory.GetAllItems())
            {
                if (item == null || item.m_dropPrefab == null)
                    continue;

                string itemPrefabName =
                    NormalizePrefabName(item.m_dropPrefab.name);

                if (!string.Equals(
                    itemPrefabName,
                    prefabName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Negative stack sizes are clamped to zero so they cannot reduce the total.
                count += Mathf.Max(0, item.m_stack);
            }

            return count;
        }

        /// <summary>
        /// Removes amount items of the given prefab and returns true only when the recount shows at
        /// least that many gone; a null inventory, a blank name, a non-positive amount or an
        /// unknown prefab returns false without touching the inventory.
        /// </summary>
        private static bool RemoveInventoryPrefab(
            Inventory inventory,
            string prefabName,
            int amount)
        {
            if (
                inventory == null ||
                string.IsNullOrWhiteSpace(prefabName) ||
                amount <= 0
            )
            {
                return false;
            }

            // Inventory.RemoveItem works by the item's shared name, so the prefab is looked up in
            // ObjectDB to get that name.
            GameObject prefab =
                ObjectDB.instance != null
                ? ObjectDB.instance.GetItemPrefab(prefabName)
                : null;

            if (prefab == null)
                return false;

            ItemDrop drop = prefab.GetComponent<ItemDrop>();

            if (
                drop == null ||
                drop.m_itemData == null ||
                drop.m_itemData.m_shared == null
            )
            {
                return false;
            }

            string itemName =
                drop.m_itemData.m_shared.m_name;

            if (string.IsNullOrWhiteSpace(itemName))
                return false;

            // Checking the count first means a shortfall returns false before anything is removed.
            int before =
                CountInventoryPrefab(inventory, prefabName);

            if (before < amount)
                return false;

            inventory.RemoveItem(
                itemName,
                amount,
                -1,
                true);

            int after =
                CountInventoryPrefab(inventory, prefabName);

            // Success is judged by the recount, not by the removal call; for example with 12 held
            // and 10 asked for, the result is true only if 2 or fewer remain.
            return after <= before - amount;
        }

        /// <summary>
        /// Removes a trailing "(Clone)" (matched case-sensitively) and surrounding spaces, so that
        /// "Stone(Clone)" becomes "Stone"; a null or blank name becomes an empty string.
        /// </summary>
        private static string NormalizePrefabName(string prefabName)
        {
            if (string.IsNullOrWhiteSpace(prefabName))
                return "";

            if (prefabName.EndsWith(
                "(Clone)",
                StringComparison.Ordinal))
            {
                prefabName =
                    prefabName.Substring(
                        0,
                        prefabName.Length - "(Clone)".Length);
            }

            return prefabName.Trim();
        }

        /// <summary>
        /// Returns the localized display name of an item prefab, found through ObjectDB and the
        /// shared item name.
        /// </summary>
        private static string GetFriendlyItemName(string prefabName)
        {
            if (ObjectDB.instance != null)
            {
                GameObject prefab =
                    ObjectDB.instance.GetItemPrefab(prefabName);

                if (prefab != null)
                {
                    ItemDrop drop =
                        prefab.GetComponent<ItemDrop>();

                    if (
                        drop != null &&
                        drop.m_itemData != null &&
                        drop.m_itemData.m_shared != null
                    )
                    {
                        string itemName =
                            drop.m_itemData.m_shared.m_name;

                        if (
                            !string.IsNullOrWhiteSpace(itemName) &&
                            Localization.instance != null
                        )
                        {
                            return Localization.instance.Localize(
                                itemName);
                        }
                    }
                }
            }

            // If ObjectDB, the prefab, its item data, the name or Localization is unavailable, the
            // raw prefab name is shown instead.
            return prefabName;
        }

        /// <summary>
        /// Shows a centre-screen message through Character.Message found by reflection; a null
        /// player or a blank message is ignored, and any failure is only logged.
        /// </summary>
        private static void ShowCenterMessageSafe(
            Player player,
            string message)
        {
            if (player == null)
                return;

            if (string.IsNullOrWhiteSpace(message))
                return;

            try
            {
                // The method is searched for on every call; the first one named Message whose
                // first two parameters are MessageType and string is used, whatever comes after
                // them.
                MethodInfo messageMethod =
                    typeof(Character)
                    .GetMethods(
                        BindingFlags.Instance |
                        BindingFlags.Public |
                        BindingFlags.NonPublic
                    )
                    .FirstOrDefault(delegate (MethodInfo method)
                    {
                        if (!string.Equals(
                            method.Name,
                            "Message",
                            StringComparison.Ordinal))
                        {
                            return false;
                        }

                        ParameterInfo[] methodParameters =
                            method.GetParameters();

                        return
                            methodParameters.Length >= 2 &&
                            methodParameters[0].ParameterType ==
                            typeof(MessageHud.MessageType) &&
                            methodParameters[1].ParameterType ==
                            typeof(string);
                    });

                if (messageMethod == null)
                {
                    Debug.LogWarning(
                        "[TownQuestBoard] Could not find current Character.Message method."
                    );

                    return;
                }

                ParameterInfo[] parameters =
                    messageMethod.GetParameters();

                // The argument array matches the method's full parameter count, so any extra
                // parameters must be filled in below.
                object[] args = new object[parameters.Length];

                args[0] = MessageHud.MessageType.Center;
                args[1] = message;

                // Extra parameters get their declared default, or otherwise a zero value for value
                // types and null for reference types.
                for (int i = 2; i < parameters.Length; i++)
                {
                    ParameterInfo parameter = parameters[i];

                    if (parameter.HasDefaultValue)
                    {
                        args[i] = parameter.DefaultValue;
                    }
                    else if (parameter.ParameterType.IsValueType)
                    {
                        args[i] =
                            Activator.CreateInstance(
                                parameter.ParameterType);
                    }
                    else
                    {
                        args[i] = null;
                    }
                }

                // A call that throws is caught below and logged as a warning instead of breaking
                // the click handler.
                messageMethod.Invoke(player, args);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(
                    "[TownQuestBoard] Failed to show message: " +
                    ex.Message
                );
            }
        }

        private static string GetRewardClaimMessage(TownQuest quest)
        {
            // These two quest ids pay several items, as GiveReward does: the RewardAmount/
            // RewardPrefab pair first, then their fixed extras. The match ignores case.
            if (string.Equals(quest.QuestId, "town_ashlands_spoils_of_the_fallen", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format("Received {0}x {1}, 1x Bloodstone and 1x Jade", quest.RewardAmount, quest.RewardPrefab);
            }

            if (string.Equals(quest.QuestId, "town_ashlands_heart_of_the_morgen", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format("Received {0}x {1} and 20x Flametal Ore", quest.RewardAmount, quest.RewardPrefab);
            }

            // Other quests report only the main reward, using the raw RewardPrefab name, for
            // example "Received 5x " followed by that name.
            return string.Format(
                "Received {0}x {1}",
                quest.RewardAmount,
                quest.RewardPrefab);
        }

        /// <summary>
        /// Stores an absolute unlock time instead of a countdown, so the remaining time can be
        /// worked out again from the current clock.
        /// </summary>
        private static void StartQuestCooldown(string questId)
        {
            double seconds = GetQuestCooldownSeconds();

            // A zero or negative configured cooldown clears any stored one, which leaves the quest
            // available at once.
            if (seconds <= 0.0)
            {
                TownQuestPersistence.ClearCooldown(questId);
                return;
            }

            // The cast drops any fraction, so 3600.7 configured seconds give an unlock time 3600
            // seconds from now.
            long unlockAt =
                DateTimeOffset.UtcNow.ToUnixTimeSeconds() +
                (long)seconds;

            TownQuestPersistence.SetCooldown(questId, unlockAt);
        }

        /// <summary>
        /// The remaining seconds come from TownQuestPersistence; both RefreshCard and
        /// UpdateCooldownVisuals treat any value above zero as "on cooldown".
        /// </summary>
        private static double GetCooldownRemaining(string questId)
        {
            return TownQuestPersistence.GetCooldownRemaining(questId);
        }

        /// <summary>
        /// Greys the card in proportion to how much cooldown is left and writes a countdown; it
        /// does nothing when the card has no cooldown root.
        /// </summary>
        private static void ApplyCooldownVisual(
            QuestCardUI card,
            double remaining)
        {
            if (card.CooldownRoot == null)
                return;

            card.CooldownRoot.SetActive(true);

            // Progress is remaining divided by the configured total, clamped to 0..1, so 1800 of
            // 3600 seconds gives 0.5; a non-positive total gives 0, the brightest look.
            double totalCooldown = GetQuestCooldownSeconds();

            float progress =
                totalCooldown > 0.0
                    ? Mathf.Clamp01((float)(remaining / totalCooldown))
                    : 0.0f;

            // At progress 0.5 the art tone is Lerp(1, 0.48, 0.5) = 0.74, and below the overlay
            // alpha is Lerp(0.08, 0.58, 0.5) = 0.33.
            float panelTone =
                Mathf.Lerp(1.0f, 0.48f, progress);

            card.BackgroundArt.color =
                new Color(panelTone, panelTone, panelTone, 1.0f);

            float overlayAlpha =
                Mathf.Lerp(0.08f, 0.58f, progress);

            card.DarkOverlay.color =
                new Color(
                    0.10f,
                    0.10f,
                    0.10f,
                    overlayAlpha
                );

            // Rounding up keeps "1s" visible until the cooldown truly ends; for example 0.3
            // seconds left shows "1s".
            int seconds =
                Mathf.CeilToInt((float)remaining);

            int hours = seconds / 3600;
            int minutes = (seconds % 3600) / 60;
            int secs = seconds % 60;

            string countdown;

            // For example 3726 seconds gives 1 hour and 126 % 60 = 2 minutes, shown as "1h 02m";
            // 75 seconds gives "1m 15s"; 40 gives "40s".
            if (hours > 0)
            {
                countdown = string.Format(
                    "{0}h {1:00}m",
                    hours,
                    minutes);
            }
            else if (minutes > 0)
            {
                countdown = string.Format(
                    "{0}m {1:00}s",
                    minutes,
                    secs);
            }
            else
            {
                countdown = string.Format("{0}s", secs);
            }

            // The countdown comes before the "READY IN" line.
            card.CooldownText.text =
                countdown + "\nREADY IN";

            float textTone =
                Mathf.Lerp(1.0f, 0.78f, progress);

            card.CooldownText.color =
                new Color(
                    textTone,
                    textTone * 0.96f,
                    textTone * 0.86f,
                    1f
                );
        }

        /// <summary>
        /// Redraws countdowns on the open board and, when any card's cooldown has just ended,
        /// rebuilds the board once so those cards go back to their normal state.
        /// </summary>
        private static void UpdateCooldownVisuals()
        {
            if (!IsOpen)
                return;

            bool needsRefresh = false;

            foreach (QuestCardUI card in QuestCards)
            {
                double remaining =
                    GetCooldownRemaining(card.QuestId);

                if (remaining > 0.0)
                {
                    ApplyCooldownVisual(
                        card,
                        remaining);
                }
                else
                {
                    // A cooldown root that is still active with no time left means the cooldown
                    // ended since the last redraw; a root that is already hidden does not trigger
                    // another refresh.
                    if (
                        card.CooldownRoot != null &&
                        card.CooldownRoot.activeSelf
                    )
                    {
                        card.CooldownRoot.SetActive(false);
                        needsRefresh = true;
                    }
                }
            }

            // The refresh runs at most once per call, however many cooldowns ran out together.
            if (needsRefresh)
                Refresh();
        }
    }
}
