/*
 * Builds and runs a screen-space quest board overlay, plus a separate floating text tracker for
 * accepted quests. Show loads persisted progress for the current player and builds the UI if _root
 * is still null. It then saves cursor and camera state, takes over the mouse, clears input, lays
 * out the biome page again and refreshes. Hide closes popups, hands control back and clears input
 * again. Refresh groups active quests into biome bands of three board slots, passes each band to
 * its override method, then matches cards to quests by id. The tracker has its own persistent
 * canvas and builds a rich-text template from accepted, unclaimed quests. It keeps its hidden flag
 * and position in PlayerPrefs.
 */
using BepInEx;
using WelveNor.Registration;
using WelveNor.TownQuests;
using HarmonyLib;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelveNor.TownQuests
{
    public static partial class TownQuestBoardUI
    {
        /// <summary>
        /// Board canvas. IsOpen reads its active state, and Show and Hide switch it on and off
        /// rather than destroying it.
        /// </summary>
        private static GameObject _root;
        private static GameObject _panel;
        private static GameObject _layoutRoot;
        private static GameObject _cancelConfirmRoot;
        private static Text _cancelConfirmText;
        private static GameObject _rewardTooltipRoot;
        private static Text _rewardTooltipTitle;
        private static Text _rewardTooltipBody;

        private static GameObject _questTrackerCanvasRoot;
        private static GameObject _questTrackerPanel;
        private static Text _questTrackerText;
        /// <summary>
        /// Size of the tracker's scroll window. The scroll index is clamped so the window never
        /// runs past the end, e.g. with 5 quests the index stays in 0..2.
        /// </summary>
        private const int VisibleQuestTrackerCount = 3;
        private static int _questTrackerScrollIndex;
        private static int _questTrackerTotalCount;
        /// <summary>
        /// Loaded from PlayerPrefs under TrackerHiddenKey when the tracker is created; any nonzero
        /// stored int means hidden.
        /// </summary>
        private static bool _questTrackerManuallyHidden;
        private const string TrackerHiddenKey = "WelveNor.TextTracker.HiddenV2";
        /// <summary>
        /// Placeholder written into the template where a color value belongs.
        /// UpdateQuestTrackerReadyPulse swaps it for a fixed RGB value plus a two-digit hex alpha.
        /// </summary>
        private const string ReadyColorToken = "#READY_PULSE#";
        private const float QuestTrackerWidth = 330f;
        private const float QuestTrackerTop = 270f;
        /// <summary>
        /// With no saved value, the tracker sits at x 24 and y -QuestTrackerTop (-270), measured
        /// from the top-left corner of the canvas.
        /// </summary>
        private const string TrackerPositionXKey = "WelveNor.TextTracker.LeftV1.PosX";
        private const string TrackerPositionYKey = "WelveNor.TextTracker.LeftV1.PosY";

        private static Image _biomeViewButtonImage;
        private static Text _biomeViewButtonText;

        private static Image _overviewButtonImage;
        private static Text _overviewButtonText;

        private static bool _cursorStateCaptured;
        private static bool _previousCursorVisible;
        private static CursorLockMode _previousCursorLockMode;
        private static bool _previousMouseCapture;
        private static bool _mouseCaptureStateCaptured;

        private const float PanelWidth = 1540f;
        private const float PanelHeight = 900f;
        private const float QuestCardWidth = 235f;
        private const float QuestCardHeight = 145f;
        private const float QuestCardGap = 9f;
        private const float LargeQuestCardWidth = 255f;
        private const float LargeQuestCardHeight = 455f;
        private const float LargeQuestCardGap = 18f;
        private const float BiomePanelWidth = 1000f;
        private const float BiomePanelHeight = 860f;
        /// <summary>
        /// The two biome column centres mirror each other around the panel centre.
        /// </summary>
        private const float LeftBiomeCenterX = -365f;
        private const float RightBiomeCenterX = 365f;
        private const float FirstBiomeHeaderY = -64f;
        private const float BiomeRowStep = 190f;

        /// <summary>
        /// A missing config entry falls back to 24 hours, and negative hours clamp to 0. For
        /// example, 1.5 h gives 5400 s and 24 h gives 86400 s.
        /// </summary>
        private static double GetQuestCooldownSeconds()
        {
            // 0 = no cooldown.
            float hours = Config.QuestCooldownHours != null
                ? Config.QuestCooldownHours.Value
                : 24f;

            hours = Mathf.Max(0f, hours);

            return hours * 60.0 * 60.0;
        }

        /// <summary>
        /// Uses activeSelf, so the board counts as open once its root is switched on.
        /// </summary>
        public static bool IsOpen
        {
            get { return _root != null && _root.activeSelf; }
        }

        /// <summary>
        /// Builds the UI ahead of time and leaves it inactive, so a later Show finds _root already
        /// set and only has to activate it.
        /// </summary>
        public static void Warmup()
        {
            TownQuestManager.Initialize();

            if (_root == null)
                CreateUI();

            if (_root != null)
                _root.SetActive(false);
        }

        public static void Show()
        {
            // A missing config entry counts as enabled; only an explicit false stops the board
            // from opening.
            if (Config.NuggetQuestBoard != null && !Config.NuggetQuestBoard.Value)
            {
                return;
            }

            // Progress must be loaded before the layout and Refresh below read it.
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            if (_root == null)
                CreateUI();

            // Guards against CreateUI leaving _root unset.
            if (_root == null)
                return;

            // State is captured before the board activates, so Hide restores what the game had
            // before opening.
            CaptureCursorState();
            CaptureGameCameraState();

            _root.SetActive(true);
            _root.transform.SetAsLastSibling();

            ForceQuestBoardMouse();
            BlockGameplayCamera();

            // Clears held attack inputs and axes so input active when the board opens does not
            // carry into it.
            ResetQuestBoardAttackInputs();
            Input.ResetInputAxes();

            // The page is laid out again, so a biome locked or unlocked while the board was closed
            // (a reset, a trophy, another character) shows as it now is.
            RebuildQuestLayout();
            Refresh();
        }

        /// <summary>
        /// Mirrors Show in reverse: popups close first, the root deactivates, then the camera and
        /// the cursor are restored, with the cursor last.
        /// </summary>
        public static void Hide()
        {
            HideCancelConfirmation();
            HideRewardTooltip();

            ResetQuestBoardAttackInputs();
            Input.ResetInputAxes();

            if (_root != null)
                _root.SetActive(false);

            RestoreGameCameraState();
            RestoreCursorState();

            // Input is reset a second time after gameplay control is restored, which also clears
            // anything registered during the restore.
            ResetQuestBoardAttackInputs();
            Input.ResetInputAxes();
        }

        public static void Toggle()
        {
            if (IsOpen)
                Hide();
            else
                Show();
        }

        /// <summary>
        /// The tracker updates even when the board has never been built; the card work below needs
        /// _root.
        /// </summary>
        public static void Refresh()
        {
            RefreshQuestTrackerHud();

            if (_root == null)
                return;

            // Sorted by board slot and capped at MaxActiveTownQuests before any grouping, so
            // quests past the cap reach neither bands nor cards.
            var active = TownQuestManager.GetActiveQuests()
                .OrderBy(q => q.BoardSlot)
                .Take(TownQuestManager.MaxActiveTownQuests)
                .ToList();

            // Each biome owns three consecutive slots (0-2 Meadows, 3-5 Black Forest, and so on up
            // to 18-20 Ashlands). A quest in slot 7, for example, goes to the swamp list; slots
            // outside 0..20 join no band but still reach card matching below.
            var meadowsQuests = active.Where(q => q.BoardSlot >= 0 && q.BoardSlot <= 2).OrderBy(q => q.BoardSlot).ToList();
            var blackForestQuests = active.Where(q => q.BoardSlot >= 3 && q.BoardSlot <= 5).OrderBy(q => q.BoardSlot).ToList();

            var swampQuests = active
                .Where(q => q.BoardSlot >= 6 && q.BoardSlot <= 8)
                .OrderBy(q => q.BoardSlot)
                .ToList();

            var mountainQuests = active
                .Where(q => q.BoardSlot >= 9 && q.BoardSlot <= 11)
                .OrderBy(q => q.BoardSlot)
                .ToList();

            ApplyMeadowsQuestOverrides(meadowsQuests);
            ApplyBlackForestQuestOverrides(blackForestQuests);
            ApplySwampQuestOverrides(swampQuests);
            ApplyMountainQuestOverrides(mountainQuests);
            
            var plainsQuests = active.Where(q => q.BoardSlot >= 12 && q.BoardSlot <= 14).OrderBy(q => q.BoardSlot).ToList();
            ApplyPlainsQuestOverrides(plainsQuests);

            var mistlandsQuests = active
                .Where(q => q.BoardSlot >= 15 && q.BoardSlot <= 17)
                .OrderBy(q => q.BoardSlot)
                .ToList();

            ApplyMistlandsQuestOverrides(mistlandsQuests);
            
            var ashlandsQuests = active
                .Where(q => q.BoardSlot >= 18 && q.BoardSlot <= 20)
                .OrderBy(q => q.BoardSlot)
                .ToList();
                
            ApplyAshlandsQuestOverrides(ashlandsQuests);

            // Cards match quests by QuestId, ignoring case. A card with no active quest is hidden.
            // If two active quests share an id, FirstOrDefault takes the one with the lower slot.
            foreach (var card in QuestCards)
            {
                var quest = active.FirstOrDefault(q => string.Equals(q.QuestId, card.QuestId, StringComparison.OrdinalIgnoreCase));

                if (quest == null)
                {
                    card.Root.SetActive(false);
                    continue;
                }

                card.Root.SetActive(true);
                RefreshCard(card, quest);
            }
        }

        /// <summary>
        /// Reads inventory visibility by reflection. It prefers an IsVisible method, invoked as
        /// static or instance as declared, and falls back to whether m_inventoryRoot is active in
        /// the hierarchy. A missing instance or any exception gives false.
        /// </summary>
        private static bool IsPlayerInventoryOpen()
        {
            if (InventoryGui.instance == null)
                return false;

            try
            {
                var inst = InventoryGui.instance;
                MethodInfo method = AccessTools.Method(typeof(InventoryGui), "IsVisible");

                if (method != null)
                {
                    object valueObj = method.Invoke(method.IsStatic ? null : inst, null);

                    if (valueObj is bool)
                        return (bool)valueObj;
                }

                var field = AccessTools.Field(typeof(InventoryGui), "m_inventoryRoot");
                var root = field?.GetValue(inst) as GameObject;

                return root != null && root.activeInHierarchy;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// With no Hud instance the tracker counts as hidden. A missing method, a non-bool result
        /// or an exception counts as visible.
        /// </summary>
        private static bool IsQuestTrackerHudHidden()
        {
            if (Hud.instance == null)
                return true;

            try
            {
                MethodInfo method = AccessTools.Method(typeof(Hud), "IsUserHidden");

                if (method != null)
                {
                    object valueObj = method.Invoke(method.IsStatic ? null : Hud.instance, null);

                    if (valueObj is bool)
                        return (bool)valueObj;
                }
            }
            catch
            {
                // On failure, assume visible.
            }

            return false;
        }

        /// <summary>
        /// Every condition must hold, so an empty tracker text alone keeps the panel off. SetActive
        /// is only called when the state actually changes.
        /// </summary>
        private static void UpdateQuestTrackerVisibility()
        {
            if (_questTrackerPanel == null)
                return;

            bool enabled = Config.NuggetQuestBoard == null || Config.NuggetQuestBoard.Value;
            bool shouldShow = enabled
                && !_questTrackerManuallyHidden
                && Player.m_localPlayer != null
                && !IsOpen
                && !IsQuestTrackerHudHidden()
                && _questTrackerText != null
                && !string.IsNullOrEmpty(_questTrackerText.text);

            if (_questTrackerPanel.activeSelf != shouldShow)
                _questTrackerPanel.SetActive(shouldShow);
        }

        /// <summary>
        /// The tracker gets its own persistent canvas with sorting order 100, below the board's
        /// 500, so an open board draws over it. The panel is anchored and pivoted at the top-left,
        /// so negative y moves it down the screen.
        /// </summary>
        private static void CreateQuestTrackerHud()
        {
            if (_questTrackerCanvasRoot != null)
                return;

            var canvasGo = new GameObject("TownQuestTrackerCanvas", typeof(RectTransform));
            UnityEngine.Object.DontDestroyOnLoad(canvasGo);

            var canvas = canvasGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 100;

            var scaler = canvasGo.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.matchWidthOrHeight = 0.5f;

            _questTrackerCanvasRoot = canvasGo;
            _questTrackerManuallyHidden = PlayerPrefs.GetInt(TrackerHiddenKey, 0) != 0;
            // The refresh driver component is added before the panel exists, as soon as the canvas
            // is set up.
            canvasGo.AddComponent<QuestTrackerRefreshDriver>();

            // Simple floating tracker: no background, no divider, no image asset.
            var panelGo = new GameObject("TownQuestTextTracker", typeof(RectTransform));
            panelGo.transform.SetParent(canvasGo.transform, false);

            var panelRect = panelGo.GetComponent<RectTransform>();
            panelRect.pivot = new Vector2(0f, 1f);
            panelRect.anchorMin = new Vector2(0f, 1f);
            panelRect.anchorMax = new Vector2(0f, 1f);
            // Saved coordinates are read back here; ClampQuestTextTrackerPosition later pulls them
            // back inside the canvas if the screen size changed.
            panelRect.anchoredPosition = new Vector2(
                PlayerPrefs.GetFloat(TrackerPositionXKey, 24f),
                PlayerPrefs.GetFloat(TrackerPositionYKey, -QuestTrackerTop));
            panelRect.sizeDelta = new Vector2(QuestTrackerWidth, 300f);

            _questTrackerPanel = panelGo;

            _questTrackerText = panelGo.AddComponent<Text>();
            _questTrackerText.font = GetQuestTrackerFont();
            _questTrackerText.fontSize = 15;
            _questTrackerText.fontStyle = FontStyle.Normal;
            _questTrackerText.alignment = TextAnchor.UpperLeft;
            _questTrackerText.color = new Color(0.91f, 0.86f, 0.76f, 1f);
            _questTrackerText.supportRichText = true;
            _questTrackerText.horizontalOverflow = HorizontalWrapMode.Wrap;
            _questTrackerText.verticalOverflow = VerticalWrapMode.Overflow;
            // Not a raycast target, so the tracker never swallows clicks meant for the game.
            _questTrackerText.raycastTarget = false;

            // Starts inactive; the first refresh fills the text and visibility is decided
            // afterwards.
            panelGo.SetActive(false);
            RefreshQuestTrackerHud();
            UpdateQuestTrackerVisibility();
        }

        /// <summary>
        /// Searches every loaded Font for a name containing AveriaSerif, ignoring case, and falls
        /// back to the default font when none is found.
        /// </summary>
        private static Font GetQuestTrackerFont()
        {
            // Use the game's serif font when it is loaded.
            var font = Resources.FindObjectsOfTypeAll<Font>()
                .FirstOrDefault(x => x != null && x.name.IndexOf("AveriaSerif", StringComparison.OrdinalIgnoreCase) >= 0);

            return font != null ? font : GetDefaultFont();
        }

        /// <summary>
        /// Null becomes empty, and angle brackets become single guillemets, so a title like
        /// "&lt;b&gt;" shows as "‹b›" instead of opening a tag.
        /// </summary>
        private static string EscapeQuestTrackerText(string value)
        {
            // Keep quest text from being parsed as rich-text tags.
            return (value ?? "").Replace("<", "‹").Replace(">", "›");
        }

        /// <summary>
        /// Does nothing until both the text and a local player exist. It lists accepted progress
        /// entries whose reward is unclaimed and whose quest id still resolves to a quest
        /// definition.
        /// </summary>
        private static void RefreshQuestTrackerHud()
        {
            if (_questTrackerText == null || Player.m_localPlayer == null)
                return;

            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            var trackedQuests = TownQuestPlayerManager.GetAcceptedQuests()
                .Where(p => p != null && p.Accepted && !p.RewardClaimed)
                .Select(p => new { Progress = p, Quest = TownQuestManager.GetQuest(p.QuestId) })
                .Where(item => item.Quest != null)
                .ToList();

            _questTrackerTotalCount = trackedQuests.Count;
            // Re-clamps the scroll index whenever the list changes. For example, index 2 with 5
            // quests is valid, but if the list drops to 2 quests it becomes 0.
            _questTrackerScrollIndex = Mathf.Clamp(_questTrackerScrollIndex, 0, Mathf.Max(0, trackedQuests.Count - VisibleQuestTrackerCount));

            var sb = new System.Text.StringBuilder();

            foreach (var entry in trackedQuests.Skip(_questTrackerScrollIndex).Take(VisibleQuestTrackerCount))
            {
                var progress = entry.Progress;
                var q = entry.Quest;

                // Puts a blank line between entries but not before the first.
                if (sb.Length > 0)
                    sb.Append("\n\n");

                sb.Append("<color=")
                  .Append(GetQuestTrackerBiomeColor(q.BoardSlot))
                  .Append(">")
                  .Append(EscapeQuestTrackerText(q.Title))
                  .Append("</color>");

                // The ready label uses the token instead of a color so the pulse can animate
                // without rebuilding the whole template.
                if (progress.Completed)
                    sb.Append("  <color=").Append(ReadyColorToken).Append(">Ready</color>");

                sb.Append("\n<size=13>");

                // Both objectives share one verb taken from the quest type (Kill for Kill quests,
                // otherwise Collect), and each line shows its own current and required amounts.
                if (q.HasSecondObjective)
                {
                    string firstVerb = q.Type == TownQuestType.Kill
                        ? "Kill"
                        : "Collect";

                    sb.Append(firstVerb)
                      .Append(" ")
                      .Append(EscapeQuestTrackerText(GetFriendlyItemName(q.TargetPrefab)))
                      .Append(" (")
                      .Append(progress.CurrentAmount)
                      .Append("/")
                      .Append(q.RequiredAmount)
                      .Append(")\n")
                      .Append(firstVerb)
                      .Append(" ")
                      .Append(EscapeQuestTrackerText(GetFriendlyItemName(q.SecondTargetPrefab)))
                      .Append(" (")
                      .Append(progress.SecondCurrentAmount)
                      .Append("/")
                      .Append(q.SecondRequiredAmount)
                      .Append(")");
                }
                else
                {
                    sb.Append(EscapeQuestTrackerText(BuildObjectiveText(q)))
                      .Append(" (")
                      .Append(progress.CurrentAmount)
                      .Append("/")
                      .Append(q.RequiredAmount)
                      .Append(")");
                }

                sb.Append("</size>");
            }

            // The hint footer appears only when at least one quest is tracked, and the range line
            // only when there are more than three. For example, 7 quests at index 3 shows "4-6 / 7
            // quests".
            if (trackedQuests.Count > 0)
            {
                sb.Append("\n\n<size=11><color=#B7AA91>");

                if (trackedQuests.Count > VisibleQuestTrackerCount)
                {
                    int firstVisible = _questTrackerScrollIndex + 1;
                    int lastVisible = Mathf.Min(trackedQuests.Count, _questTrackerScrollIndex + VisibleQuestTrackerCount);
                    sb.Append(firstVisible)
                      .Append("-")
                      .Append(lastVisible)
                      .Append(" / ")
                      .Append(trackedQuests.Count)
                      .Append(" quests\n")
                      .Append("Alt + Mouse Wheel  -  Scroll quests\n");
                }

                sb.Append("Alt + Middle Mouse  -  Hide / Show");

                sb.Append("</color></size>");
            }

            // The template keeps the raw token; only the pulse method writes to the visible text.
            _questTrackerTemplate = sb.ToString();
            UpdateQuestTrackerReadyPulse();

            // The height is at least 100 units, otherwise the preferred height of the current text
            // plus 4.
            float visibleHeight = Mathf.Max(100f, _questTrackerText.preferredHeight + 4f);
            _questTrackerText.rectTransform.sizeDelta = new Vector2(QuestTrackerWidth, visibleHeight);

            _questTrackerText.rectTransform.localScale = Vector3.one;

            // Clamping runs after resizing so the new width is used to keep the panel on the
            // canvas.
            ClampQuestTextTrackerPosition();
            UpdateQuestTrackerVisibility();
        }

        /// <summary>
        /// Maps a sine wave at 3.4 rad/s onto 0..1 and lerps the alpha between 38 and 255. For
        /// example, pulse 0.5 gives 146.5, which rounds to 146 (hex 92), and pulse 1 gives FF.
        /// </summary>
        private static void UpdateQuestTrackerReadyPulse()
        {
            if (_questTrackerText == null)
                return;

            string renderedText = _questTrackerTemplate;

            if (renderedText.Contains(ReadyColorToken))
            {
                float pulse = (Mathf.Sin(Time.unscaledTime * 3.4f) + 1f) * 0.5f;
                int alpha = Mathf.RoundToInt(Mathf.Lerp(38f, 255f, pulse));

                renderedText = renderedText.Replace(
                    ReadyColorToken,
                    "#FFBF3F" + alpha.ToString("X2"));
            }

            // Writes the text only when it differs from what is already shown.
            if (_questTrackerText.text != renderedText)
                _questTrackerText.text = renderedText;
        }

        /// <summary>
        /// Integer division by three picks the biome, clamped to 0..7. Slot 14 gives 4 (Plains),
        /// slot 30 clamps to 7, and slot -4 gives -1, which clamps to 0.
        /// </summary>
        private static string GetQuestTrackerBiomeColor(int boardSlot)
        {
            // Each biome owns 3 board slots.
            switch (Mathf.Clamp(boardSlot / 3, 0, 7))
            {
                case 0: // Meadows
                    return "#A8E37D";

                case 1: // Black Forest
                    return "#4FC7AD";

                case 2: // Swamp
                    return "#B7A16A";

                case 3: // Mountain
                    return "#91CFFF";

                case 4: // Plains
                    return "#F4C66B";

                case 5: // Mistlands
                    return "#D4A0FF";

                case 6: // Ashlands
                    return "#FF8567";

                case 7: // Deep North
                    return "#E2F4FF";

                default:
                    return "#FFB75E";
            }
        }

        /// <summary>
        /// Keeps x between 0 and the canvas width minus the scaled panel width. Keeps y between
        /// -(canvas height - 120) and 0, so the top edge stays at least 120 units above the bottom;
        /// on a 1080-high canvas y cannot go below -960.
        /// </summary>
        private static void ClampQuestTextTrackerPosition()
        {
            if (_questTrackerPanel == null || _questTrackerCanvasRoot == null)
                return;

            var panelRect = _questTrackerPanel.GetComponent<RectTransform>();
            var canvasRect = _questTrackerCanvasRoot.GetComponent<RectTransform>();
            float scaledPanelWidth = panelRect.rect.width * panelRect.localScale.x;
            Vector2 pos = panelRect.anchoredPosition;

            pos.x = Mathf.Clamp(pos.x, 0f, Mathf.Max(0f, canvasRect.rect.width - scaledPanelWidth));
            pos.y = Mathf.Clamp(pos.y, -Mathf.Max(0f, canvasRect.rect.height - 120f), 0f);
            panelRect.anchoredPosition = pos;
        }

        /// <summary>
        /// Writes both coordinates and flushes PlayerPrefs at once.
        /// </summary>
        private static void SaveQuestTextTrackerPosition()
        {
            if (_questTrackerPanel == null)
                return;

            Vector2 pos = _questTrackerPanel.GetComponent<RectTransform>().anchoredPosition;
            PlayerPrefs.SetFloat(TrackerPositionXKey, pos.x);
            PlayerPrefs.SetFloat(TrackerPositionYKey, pos.y);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The board canvas sorts at 500, above the tracker, and its GraphicRaycaster lets its
        /// buttons receive clicks. The main panel is built first because it parents everything
        /// else. Children added later draw over earlier ones, so the footer added after the layout
        /// sits on top. The root ends inactive until Show.
        /// </summary>
        private static void CreateUI()
        {
            var canvasGo = new GameObject("TownQuestBoardCanvas");
            UnityEngine.Object.DontDestroyOnLoad(canvasGo);

            var canvas = canvasGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 500;

            var scaler = canvasGo.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.matchWidthOrHeight = 0.5f;

            canvasGo.AddComponent<GraphicRaycaster>();
            canvasGo.AddComponent<QuestBoardInputHandler>();

            _root = canvasGo;

            _panel = CreateMainPanel(canvasGo.transform);
            CreateQuestTrackerHud();
            CreateTopNavigation(_panel.transform);
            CreateCancelConfirmationPopup(_panel.transform);
            CreateViewModeButtons(_panel.transform);
            CreateCloseButton(_panel.transform);
            RebuildQuestLayout();

            CreateCooldownFooter(_panel.transform);

            _root.SetActive(false);
        }

        /// <summary>
        /// The message is fixed when the footer is built from the config value. Zero or negative
        /// hours give the disabled text. The "0.##" format shows 1.5 as "1.5", 24 as "24" and 0.333
        /// as "0.33".
        /// </summary>
        private static void CreateCooldownFooter(Transform parent)
        {
            var footerGo = new GameObject("CooldownFooter");
            footerGo.transform.SetParent(parent, false);

            var rt = footerGo.AddComponent<RectTransform>();
            rt.anchorMin = new Vector2(0.5f, 0f);
            rt.anchorMax = new Vector2(0.5f, 0f);
            rt.pivot = new Vector2(0.5f, 0f);
            rt.sizeDelta = new Vector2(760f, 24f);
            rt.anchoredPosition = new Vector2(0f, 8f);

            var text = footerGo.AddComponent<Text>();

            float hours = Config.QuestCooldownHours != null
                ? Mathf.Max(0f, Config.QuestCooldownHours.Value)
                : 24f;

            if (hours <= 0f)
            {
                text.text = "Quest cooldowns are disabled.";
            }
            else
            {
                text.text = string.Format(
                    "Quests have a {0:0.##} hour cooldown after completion or cancellation.",
                    hours);
            }

            text.font = GetDefaultFont();
            text.fontSize = 12;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = new Color(0.78f, 0.72f, 0.62f, 0.92f);
            text.raycastTarget = false;
        }

        /// <summary>
        /// Centred 1540x900 panel against the 1920x1080 reference resolution used by the scaler.
        /// </summary>
        private static GameObject CreateMainPanel(Transform parent)
        {
            var panelGo = new GameObject("TownQuestPanel");
            panelGo.transform.SetParent(parent, false);

            var panelRT = panelGo.AddComponent<RectTransform>();
            panelRT.anchorMin = new Vector2(0.5f, 0.5f);
            panelRT.anchorMax = new Vector2(0.5f, 0.5f);
            panelRT.pivot = new Vector2(0.5f, 0.5f);
            panelRT.sizeDelta = new Vector2(PanelWidth, PanelHeight);
            panelRT.anchoredPosition = Vector2.zero;

            var panelImage = panelGo.AddComponent<Image>();
            panelImage.color = new Color(0.025f, 0.022f, 0.018f, 0.94f);

            return panelGo;
        }


        /// <summary>
        /// The ESC button sits 20 units right of and 15 units below the panel's top-left corner.
        /// </summary>
        private static void CreateTopNavigation(Transform parent)
        {
            // Top-left ESC button. Clicking it closes the quest board.
            var escGo = new GameObject("EscButton");
            escGo.transform.SetParent(parent, false);

            var escRT = escGo.AddComponent<RectTransform>();
            escRT.anchorMin = new Vector2(0f, 1f);
            escRT.anchorMax = new Vector2(0f, 1f);
            escRT.pivot = new Vector2(0f, 1f);
            escRT.sizeDelta = new Vector2(38f, 19f);
            escRT.anchoredPosition = new Vector2(20f, -15f);

            var escImage = escGo.AddComponent<Image>();
            escImage.sprite = null;
            escImage.type = Image.Type.Simple;
            escImage.color = new Color(0.17f, 0.085f, 0.035f, 0.98f);

            var escOutline = escGo.AddComponent<Outline>();
            escOutline.effectColor = new Color(0.055f, 0.025f, 0.012f, 0.98f);
            escOutline.effectDistance = new Vector2(1f, -1f);

            var escButton = escGo.AddComponent<Button>();
            escButton.targetGraphic = escImage;
            var escColors = escButton.colors;
            escColors.normalColor = Color.white;
            escColors.highlightedColor = new Color(1.18f, 1.08f, 0.88f, 1f);
            escColors.pressedColor = new Color(0.72f, 0.64f, 0.54f, 1f);
            escColors.selectedColor = escColors.highlightedColor;
            escColors.fadeDuration = 0.06f;
            escButton.colors = escColors;

            // The label stretches over the whole button and is not a raycast target, so clicks on
            // it reach the button image.
            var escText = CreateText(escGo.transform, "ESC", Vector2.zero, Vector2.zero, 9, TextAnchor.MiddleCenter, bold: true, stretch: true);
            var escTextRect = escText.rectTransform;
            escTextRect.anchorMin = Vector2.zero;
            escTextRect.anchorMax = Vector2.one;
            escTextRect.pivot = new Vector2(0.5f, 0.5f);
            escTextRect.offsetMin = Vector2.zero;
            escTextRect.offsetMax = Vector2.zero;
            escText.alignment = TextAnchor.MiddleCenter;
            escText.color = new Color(0.96f, 0.84f, 0.64f, 1f);
            escText.raycastTarget = false;

            // Plays the click sound, then closes the board through Hide so camera and cursor state
            // are restored.
            escButton.onClick.AddListener(() =>
            {
                PlayQuestBoardClickSfx();
                Hide();
            });

            // Clean title with no frame, glow or labels.
            var titleGo = new GameObject("QuestBoardNavigationTitle");
            titleGo.transform.SetParent(parent, false);

            var titleRT = titleGo.AddComponent<RectTransform>();
            titleRT.anchorMin = new Vector2(0.5f, 1f);
            titleRT.anchorMax = new Vector2(0.5f, 1f);
            titleRT.pivot = new Vector2(0.5f, 1f);
            titleRT.sizeDelta = new Vector2(420f, 34f);
            titleRT.anchoredPosition = new Vector2(0f, -16f);

            // The title is not a raycast target, so it never blocks input.
            var titleText = titleGo.AddComponent<Text>();
            titleText.text = "QUEST BOARD";
            titleText.font = GetDefaultFont();
            titleText.fontSize = 23;
            titleText.fontStyle = FontStyle.Bold;
            titleText.alignment = TextAnchor.MiddleCenter;
            titleText.color = new Color(0.92f, 0.88f, 0.78f, 1f);
            titleText.raycastTarget = false;
        }
    }
}
