/*
 * Helpers for the static quest board UI. They rewrite three Ashlands quests through reflection,
 * turn a quest's title into objective text and bundle art, build uGUI text and a close button, and
 * save and restore the game camera's mouse capture and the cursor while the board is up. Each
 * card's widgets are kept in a QuestCardUI record, and the records are collected in QuestCards.
 * Small MonoBehaviours animate card presses, reward hovers and the claim button using unscaled
 * time. The Capture calls must run before BlockGameplayCamera and ForceQuestBoardMouse, so that
 * the Restore calls put back the player's own settings and not the board's.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
namespace WelveNor.TownQuests
{
    public static partial class TownQuestBoardUI
    {
        /// <summary>
        /// Overwrites the first three quests by position: index 0 becomes a Bonemaw kill, 1 a
        /// Fallen Valkyrie trophy gather, and 2 a Morgen kill. Any later quests are left as they
        /// are. The titles set here are the same phrases BuildObjectiveText and GetQuestArt look
        /// for, so these quests pick up their matching objective line and art.
        /// </summary>
        private static void ApplyAshlandsQuestOverrides(List<TownQuest> ashlandsQuests)
        {
            // A null list or a list with fewer than three quests is left untouched, so the fixed
            // indexes below can never run out of range.
            if (ashlandsQuests == null || ashlandsQuests.Count < 3) return;
            TownQuest serpent = ashlandsQuests[0];
            TrySetQuestMember(serpent, "Title", "Serpent of the Red Sea");
            TrySetQuestMember(serpent, "Type", TownQuestType.Kill);
            TrySetQuestMember(serpent, "TargetPrefab", "BonemawSerpent");
            TownQuest spoils = ashlandsQuests[1];
            TrySetQuestMember(spoils, "Title", "Spoils of the Fallen");
            TrySetQuestMember(spoils, "Type", TownQuestType.Gather);
            TrySetQuestMember(spoils, "TargetPrefab", "TrophyFallenValkyrie");
            TownQuest heart = ashlandsQuests[2];
            TrySetQuestMember(heart, "Title", "Heart of the Morgen");
            TrySetQuestMember(heart, "Type", TownQuestType.Kill);
            TrySetQuestMember(heart, "TargetPrefab", "Morgen");
        }
        /// <summary>
        /// Writes a member by name even when TownQuest exposes it only as a private field or
        /// property. A field is tried first and a successful write returns at once. If there is no
        /// field, or setting it throws, a writable property of that name is tried next. If neither
        /// exists, the call silently does nothing.
        /// </summary>
        private static void TrySetQuestMember(TownQuest quest, string memberName, object value)
        {
            if (quest == null) return;
            Type type = quest.GetType();
            System.Reflection.FieldInfo field = type.GetField(memberName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic);
            if (field != null)
            {
                // A value of the wrong type, such as a string for Type, makes SetValue throw. The
                // catch only logs it, and control then falls through to the property attempt.
                try { field.SetValue(quest, value); return; }
                catch (Exception ex) { Debug.LogWarning("[TownQuestBoard] Could not set TownQuest." + memberName + " field: " + ex.Message); }
            }
            System.Reflection.PropertyInfo prop = type.GetProperty(memberName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic);
            // Read-only properties are skipped because CanWrite is false, so a getter-only member
            // is never changed.
            if (prop != null && prop.CanWrite)
            {
                try { prop.SetValue(quest, value, null); }
                catch (Exception ex) { Debug.LogWarning("[TownQuestBoard] Could not set TownQuest." + memberName + " property: " + ex.Message); }
            }
        }
        /// <summary>
        /// The first title match wins, compared as a case-insensitive substring, so a longer title
        /// containing one of these phrases gets its text. The amounts are the quest's own, so the
        /// line follows its settings. Expects a non-null quest and Title.
        /// </summary>
        private static string BuildObjectiveText(TownQuest quest)
        {
            // Example: a quest titled "Daily Deer Hunter" with RequiredAmount 10 yields "Kill 10
            // Deers". The text is fixed per title, whatever TargetPrefab holds.
            if (quest.Title.IndexOf("Deer Hunter", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Deers";
            if (quest.Title.IndexOf("Flint Gatherer", StringComparison.OrdinalIgnoreCase) >= 0) return "Gather " + quest.RequiredAmount + " Flint";
            if (quest.Title.IndexOf("Berry Forager", StringComparison.OrdinalIgnoreCase) >= 0) return "Forage " + quest.RequiredAmount + " Raspberry";
            if (quest.Title.IndexOf("Corewood Cutter", StringComparison.OrdinalIgnoreCase) >= 0) return "Chop " + quest.RequiredAmount + " Core Wood";
            if (quest.Title.IndexOf("Thistle Forager", StringComparison.OrdinalIgnoreCase) >= 0) return "Forage " + quest.RequiredAmount + " Thistles";
            if (quest.Title.IndexOf("Troll Trouble", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Trolls";
            if (quest.Title.IndexOf("Chains of the Mire", StringComparison.OrdinalIgnoreCase) >= 0) return "Collect " + quest.RequiredAmount + " Chains";
            if (quest.Title.IndexOf("Ooze Exterminator", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Oozer";
            if (quest.Title.IndexOf("Abomination Slayer", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Abominations";
            if (quest.Title.IndexOf("Frozen Harvest", StringComparison.OrdinalIgnoreCase) >= 0) return "Collect " + quest.RequiredAmount + " Freeze Glands";
            if (quest.Title.IndexOf("Fangs in the Frost", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Fenrings";
            if (quest.Title.IndexOf("Stonebound Giants", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Stone Golems";
            if (quest.Title.IndexOf("Death From Above", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Deathsquitos";
            if (quest.Title.IndexOf("A Vile Hunt", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Vile";
            if (quest.Title.IndexOf("Goblin Slayer", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Fulings";
            // This is the only entry that uses two amounts. RequiredAmount 8 and
            // SecondRequiredAmount 4 give "Forage 8 Magecaps + 4 Jotun Puffs".
            if (quest.Title.IndexOf("Mistcap Forager", StringComparison.OrdinalIgnoreCase) >= 0) return "Forage " + quest.RequiredAmount + " Magecaps + " + quest.SecondRequiredAmount + " Jotun Puffs";
            if (quest.Title.IndexOf("Trophy in the Mist", StringComparison.OrdinalIgnoreCase) >= 0) return "Acquire " + quest.RequiredAmount + " Gjall Trophy";
            if (quest.Title.IndexOf("Soldier Breaker", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Seeker Soldiers";
            if (quest.Title.IndexOf("Serpent of the Red Sea", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Bonemaw Serpents";
            if (quest.Title.IndexOf("Spoils of the Fallen", StringComparison.OrdinalIgnoreCase) >= 0) return "Collect " + quest.RequiredAmount + " Fallen Valkyrie Trophy";
            if (quest.Title.IndexOf("Heart of the Morgen", StringComparison.OrdinalIgnoreCase) >= 0) return "Kill " + quest.RequiredAmount + " Morgen";
            // Used only when no title phrase matched. The verb comes from the quest type and the
            // raw prefab name is used as the noun. For example, Type Craft, RequiredAmount 3 and
            // TargetPrefab "Bow" give "Craft 3 Bow", and an unlisted type gives "Complete 3 Bow".
            string verb;
            switch (quest.Type)
            {
                case TownQuestType.Kill: verb = "Kill"; break;
                case TownQuestType.Gather: verb = "Gather"; break;
                case TownQuestType.Craft: verb = "Craft"; break;
                case TownQuestType.Deliver: verb = "Deliver"; break;
                default: verb = "Complete"; break;
            }
            return verb + " " + quest.RequiredAmount + " " + quest.TargetPrefab;
        }
        /// <summary>
        /// Searches every Sprite Unity currently has loaded, including assets not placed in a
        /// scene, and returns the first whose name equals "button_tab" ignoring case. The scan is
        /// repeated on every call. It returns null if no such sprite is loaded or if the search
        /// throws.
        /// </summary>
        private static Sprite GetButtonTabSprite()
        {
            try
            {
                Sprite[] sprites = Resources.FindObjectsOfTypeAll<Sprite>();
                if (sprites == null) return null;
                for (int i = 0; i < sprites.Length; i++)
                {
                    Sprite s = sprites[i];
                    if (s == null) continue;
                    if (string.Equals(s.name, "button_tab", StringComparison.OrdinalIgnoreCase)) return s;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[TownQuestBoard] Could not load button_tab sprite: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Picks an asset name by testing the title and the target prefab in order, and the first
        /// branch that matches wins. For example, any title or prefab containing "Deer" gets the
        /// deer art even if it also mentions something later in the chain. Several later branches
        /// look at the title only, so those quests depend on their exact title phrase.
        /// </summary>
        private static Sprite GetQuestArt(TownQuest quest)
        {
            string artName = "";
            if (quest.Title.IndexOf("Deer", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Deer", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questdeerygg";
            else if (quest.Title.IndexOf("Flint", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Flint", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questflintygg";
            else if (quest.Title.IndexOf("Berry", StringComparison.OrdinalIgnoreCase) >= 0 || quest.Title.IndexOf("Raspberry", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Raspberry", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questraspberryygg";
            else if (quest.Title.IndexOf("Corewood", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("RoundLog", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questlogygg";
            else if (quest.Title.IndexOf("Thistle", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Thistle", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questthistleygg";
            else if (quest.Title.IndexOf("Troll", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Troll", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questtrollygg";
            else if (quest.Title.IndexOf("Chains of the Mire", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Chain", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questchainygg";
            else if (quest.Title.IndexOf("Ooze", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("BlobElite", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questoozerygg";
            else if (quest.Title.IndexOf("Abomination", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Abomination", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questaboygg";
            else if (quest.Title.IndexOf("Frozen Harvest", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("FreezeGland", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questfreezeglandygg";
            else if (quest.Title.IndexOf("Fangs in the Frost", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("Fenring", StringComparison.OrdinalIgnoreCase) >= 0) artName = "questfenringygg";
            else if (quest.Title.IndexOf("Stonebound Giants", StringComparison.OrdinalIgnoreCase) >= 0 || quest.TargetPrefab.IndexOf("StoneGolem", StringComparison.OrdinalIgnoreCase) >= 0) artName = "queststonegolemygg";
            else if (quest.Title.IndexOf("Death From Above", StringComparison.OrdinalIgnoreCase) >= 0) artName = "plainsquestygg1";
            else if (quest.Title.IndexOf("A Vile Hunt", StringComparison.OrdinalIgnoreCase) >= 0) artName = "plainsquestygg2";
            else if (quest.Title.IndexOf("Goblin Slayer", StringComparison.OrdinalIgnoreCase) >= 0 || quest.Title.IndexOf("Berserker Hunt", StringComparison.OrdinalIgnoreCase) >= 0) artName = "plainsquestygg3";
            else if (quest.Title.IndexOf("Mistcap Forager", StringComparison.OrdinalIgnoreCase) >= 0) artName = "mistlandquestygg1";
            else if (quest.Title.IndexOf("Trophy in the Mist", StringComparison.OrdinalIgnoreCase) >= 0) artName = "mistlandquestygg2";
            else if (quest.Title.IndexOf("Soldier Breaker", StringComparison.OrdinalIgnoreCase) >= 0) artName = "mistlandquestygg3";
            else if (quest.Title.IndexOf("Serpent of the Red Sea", StringComparison.OrdinalIgnoreCase) >= 0) artName = "ashlandsquestygg1";
            else if (quest.Title.IndexOf("Spoils of the Fallen", StringComparison.OrdinalIgnoreCase) >= 0) artName = "ashlandsquestygg2";
            else if (quest.Title.IndexOf("Heart of the Morgen", StringComparison.OrdinalIgnoreCase) >= 0) artName = "ashlandsquestygg3";
            // No branch matched, so the card shows no art and the asset bundle is never touched.
            if (string.IsNullOrWhiteSpace(artName)) return null;
            AssetBundle bundle = WelveNorPlugin.GetAssetBundle("welvenor");
            if (bundle == null)
            {
                Debug.LogWarning("[TownQuestBoard] WelveNor AssetBundle is not available.");
                return null;
            }
            // A sprite asset with that name is preferred. Otherwise a texture of that name is
            // wrapped in a new Sprite covering the whole texture, with its pivot at the centre. A
            // new Sprite is built on each call down that path.
            Sprite spriteAsset = bundle.LoadAsset<Sprite>(artName);
            if (spriteAsset != null) return spriteAsset;
            Texture2D texture = bundle.LoadAsset<Texture2D>(artName);
            if (texture == null)
            {
                Debug.LogWarning("[TownQuestBoard] Quest art '" + artName + "' was not found in the AssetBundle.");
                return null;
            }
            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        /// <summary>
        /// Builds a non-clickable uGUI Text under parent in one of three layouts. stretch fills the
        /// parent and ignores position and size. anchorBottom measures from the parent's bottom
        /// edge. The default measures from the top edge. stretch is checked first, so it overrides
        /// anchorBottom.
        /// </summary>
        private static Text CreateText(Transform parent, string value, Vector2 position, Vector2 size, int fontSize, TextAnchor alignment, bool bold, bool stretch, bool anchorBottom = false)
        {
            GameObject go = new GameObject("Text");
            go.transform.SetParent(parent, false);
            RectTransform rect = go.AddComponent<RectTransform>();
            if (stretch)
            {
                StretchToParent(rect);
            }
            else if (anchorBottom)
            {
                // Bottom layout: the rect spans the parent's width, its bottom edge sits
                // position.y above the parent's bottom, and its top edge sits position.y + size.y
                // above it. For example, position (10, 8) and size (-20, 24) give a strip from 8
                // to 32 above the bottom.
                rect.anchorMin = new Vector2(0f, 0f);
                rect.anchorMax = new Vector2(1f, 0f);
                rect.pivot = new Vector2(0.5f, 0f);
                rect.offsetMin = new Vector2(position.x, position.y);
                rect.offsetMax = new Vector2(position.x + size.x, position.y + size.y);
            }
            else
            {
                // Top layout: the horizontal anchors stretch across the parent, so offsetMin.x is
                // measured from the left edge and offsetMax.x from the right edge. The width is
                // therefore the parent's width plus size.x. For example, on a 300-wide parent,
                // position (10, -20) and size (-20, 30) give a box from x 10 to 290 and from 20 to
                // 50 below the top.
                rect.anchorMin = new Vector2(0f, 1f);
                rect.anchorMax = new Vector2(1f, 1f);
                rect.pivot = new Vector2(0.5f, 1f);
                rect.offsetMin = new Vector2(position.x, position.y - size.y);
                rect.offsetMax = new Vector2(position.x + size.x, position.y);
            }
            Text text = go.AddComponent<Text>();
            text.text = value;
            text.font = GetDefaultFont();
            text.fontSize = fontSize;
            text.fontStyle = bold ? FontStyle.Bold : FontStyle.Normal;
            text.alignment = alignment;
            text.color = Color.white;
            // Text wraps across the width, and anything past the height is cut off rather than
            // spilling out. The layouts above therefore have to leave enough height for the
            // longest line.
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            text.verticalOverflow = VerticalWrapMode.Truncate;
            // Labels do not take pointer hits, so clicks pass through to the card or button
            // underneath.
            text.raycastTarget = false;
            return text;
        }
        /// <summary>
        /// A 23 by 19 button pinned to the parent's top-right corner and inset 15 units from the
        /// top and right edges. Clicking it plays the board click sound and then calls Hide.
        /// </summary>
        private static void CreateCloseButton(Transform parent)
        {
            GameObject go = new GameObject("CloseButton");
            go.transform.SetParent(parent, false);
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(1f, 1f);
            rect.anchorMax = new Vector2(1f, 1f);
            rect.pivot = new Vector2(1f, 1f);
            rect.sizeDelta = new Vector2(23f, 19f);
            rect.anchoredPosition = new Vector2(-15f, -15f);
            // plain inked button, no sprite
            Image image = go.AddComponent<Image>();
            image.sprite = null;
            image.type = Image.Type.Simple;
            image.color = new Color(0.17f, 0.085f, 0.035f, 0.98f);
            Outline outline = go.AddComponent<Outline>();
            outline.effectColor = new Color(0.055f, 0.025f, 0.012f, 0.98f);
            outline.effectDistance = new Vector2(1f, -1f);
            Button button = go.AddComponent<Button>();
            button.targetGraphic = image;
            // ColorBlock is a struct, so it is copied out, edited and written back. Changing
            // button.colors fields directly would not stick.
            ColorBlock colors = button.colors;
            colors.normalColor = Color.white;
            colors.highlightedColor = new Color(1.18f, 1.08f, 0.88f, 1f);
            colors.pressedColor = new Color(0.72f, 0.64f, 0.54f, 1f);
            colors.selectedColor = colors.highlightedColor;
            colors.fadeDuration = 0.06f;
            button.colors = colors;
            // X label, warm text
            Text x = CreateText(go.transform, "X", Vector2.zero, Vector2.zero, 10, TextAnchor.MiddleCenter, true, true);
            // The label is already stretched by CreateText. These lines set the same full-size
            // anchors again and give the X its own warm colour in place of CreateText's white.
            RectTransform xRect = x.rectTransform;
            xRect.anchorMin = Vector2.zero;
            xRect.anchorMax = Vector2.one;
            xRect.pivot = new Vector2(0.5f, 0.5f);
            xRect.offsetMin = Vector2.zero;
            xRect.offsetMax = Vector2.zero;
            x.alignment = TextAnchor.MiddleCenter;
            x.color = new Color(0.96f, 0.84f, 0.64f, 1f);
            x.raycastTarget = false;
            button.onClick.AddListener(() => { PlayQuestBoardClickSfx(); Hide(); });
        }
        /// <summary>
        /// True while the board is open, and also until the frame stored in
        /// _nativeUiInputGuardUntilFrame has passed. For example, a guard of 500 keeps ownership
        /// through frame 500 even after the board closes. The default of -1 never holds it past
        /// closing.
        /// </summary>
        private static bool OwnsNativeUiInput()
        {
            return IsOpen || Time.frameCount <= _nativeUiInputGuardUntilFrame;
        }

        /// <summary>
        /// Clears the escape and menu buttons in the game's input layer, and resets Unity's input
        /// axes for this frame, so the key press that closed the board is not seen again by the
        /// game's own menu handling in the same frame.
        /// </summary>
        private static void ConsumeQuestBoardEscape()
        {
            ZInput.ResetButtonStatus("Escape");
            ZInput.ResetButtonStatus("Menu");
            Input.ResetInputAxes();
        }

        /// <summary>
        /// Clears primary and secondary attack for both mouse and gamepad, so a click meant for the
        /// board does not also make the player attack.
        /// </summary>
        private static void ResetQuestBoardAttackInputs()
        {
            ZInput.ResetButtonStatus("Attack");
            ZInput.ResetButtonStatus("JoyAttack");
            ZInput.ResetButtonStatus("SecondaryAttack");
            ZInput.ResetButtonStatus("JoySecondaryAttack");
        }

        /// <summary>
        /// Remembers the camera's mouse-capture setting once. Later calls do nothing until
        /// RestoreGameCameraState clears the flag, so opening the board twice cannot overwrite the
        /// saved value with the board's own capture-off state. If there is no camera instance,
        /// nothing is saved and the flag stays false.
        /// </summary>
        private static void CaptureGameCameraState()
        {
            if (_mouseCaptureStateCaptured) return;
            GameCamera camera = GameCamera.instance;
            if (camera == null) return;
            _previousMouseCapture = camera.m_mouseCapture;
            _mouseCaptureStateCaptured = true;
        }

        /// <summary>
        /// Turns mouse capture off only when it is on, and calls UpdateMouseCapture so the change
        /// takes effect now rather than waiting for the camera's next check.
        /// </summary>
        private static void BlockGameplayCamera()
        {
            GameCamera camera = GameCamera.instance;
            if (camera == null) return;
            if (camera.m_mouseCapture)
            {
                camera.m_mouseCapture = false;
                camera.UpdateMouseCapture();
            }
        }

        /// <summary>
        /// Does nothing unless a value was captured. The flag is cleared even when the camera has
        /// gone, so the next capture starts fresh instead of restoring a stale value later.
        /// </summary>
        private static void RestoreGameCameraState()
        {
            if (!_mouseCaptureStateCaptured) return;
            GameCamera camera = GameCamera.instance;
            if (camera != null)
            {
                camera.m_mouseCapture = _previousMouseCapture;
                camera.UpdateMouseCapture();
            }
            _mouseCaptureStateCaptured = false;
        }

        /// <summary>
        /// The same one-shot pattern as the camera: the cursor's visibility and lock mode are saved
        /// only on the first call after a restore.
        /// </summary>
        private static void CaptureCursorState()
        {
            if (_cursorStateCaptured) return;
            _previousCursorVisible = Cursor.visible;
            _previousCursorLockMode = Cursor.lockState;
            _cursorStateCaptured = true;
        }
        /// <summary>
        /// Unlocks and shows the cursor so the board's buttons can be clicked. This must come after
        /// CaptureCursorState, or the saved state would be this forced one.
        /// </summary>
        private static void ForceQuestBoardMouse()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        /// <summary>
        /// Puts back the lock mode first and then visibility, exactly as saved, and re-arms capture
        /// by clearing the flag. Without a prior capture it changes nothing.
        /// </summary>
        private static void RestoreCursorState()
        {
            if (!_cursorStateCaptured) return;
            Cursor.lockState = _previousCursorLockMode;
            Cursor.visible = _previousCursorVisible;
            _cursorStateCaptured = false;
        }
        /// <summary>
        /// Uses Unity's built-in Arial font, so text does not depend on the game's own fonts or the
        /// asset bundle.
        /// </summary>
        private static Font GetDefaultFont()
        {
            return Resources.GetBuiltinResource<Font>("Arial.ttf");
        }
        /// <summary>
        /// Anchors the rect to all four corners of its parent with zero offsets, so it always
        /// matches the parent's size.
        /// </summary>
        private static void StretchToParent(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
        /// <summary>
        /// An empty string here stands for no quest id being held.
        /// </summary>
        private static string _pendingCancelQuestId = "";
        private static string _questTrackerTemplate = "";
        private static QuestBoardViewMode _currentViewMode = QuestBoardViewMode.BiomeView;
        private static int _selectedBiomeIndex = 0;
        /// <summary>
        /// Eight display names, so a valid index runs from 0 ("MEADOWS") to 7 ("DEEP NORTH").
        /// </summary>
        private static readonly string[] BiomePageNames = new string[] {
            "MEADOWS", "BLACK FOREST", "SWAMPS", "MOUNTAIN",
            "PLAINS", "MISTLANDS", "ASHLANDS", "DEEP NORTH"
        };
        /// <summary>
        /// Holds references to one card's built widgets so they can be updated later without
        /// searching the hierarchy. Every reference starts as null until the card is built, and
        /// QuestId starts empty.
        /// </summary>
        private sealed class QuestCardUI
        {
            /// <summary>
            /// A flag telling biome cards apart from other cards in the same QuestCards list.
            /// </summary>
            public bool IsBiomeCard;
            public string QuestId = "";
            public GameObject Root = null;
            public Button MainButton = null;
            public Image BackgroundArt = null;
            public Image DarkOverlay = null;
            public Text InProgressText = null;
            public QuestCardPressEffect PressEffect = null;
            public GameObject StatusStrip = null;
            public Image StatusStripImage = null;
            public Text StatusStripText = null;
            public Text TitleText = null;
            public Text ObjectiveText = null;
            public Text ProgressText = null;
            public GameObject RewardStrip = null;
            public Image RewardStripImage = null;
            public Text RewardLabel = null;
            public Image RewardIcon = null;
            public Text RewardText = null;
            public Image RewardIcon2 = null;
            public Text RewardText2 = null;
            public Image RewardIcon3 = null;
            public Text RewardText3 = null;
            public GameObject ActionArea = null;
            public Image ActionAreaImage = null;
            public Button ActionButton = null;
            public Text ActionButtonText = null;
            public ClaimRewardButtonEffect ClaimRewardEffect = null;
            public GameObject CooldownRoot = null;
            public Text CooldownText = null;
        }

        private static readonly List<QuestCardUI> QuestCards = new List<QuestCardUI>();
        /// <summary>
        /// Keys are compared ignoring case, so "Icon" and "icon" share one entry.
        /// </summary>
        private static readonly Dictionary<string, Sprite> SpriteCache = new Dictionary<string, Sprite>(StringComparer.OrdinalIgnoreCase);
        private static int _nativeUiInputGuardUntilFrame = -1;
        /// <summary>
        /// Fixed palette for card status and action areas. Alpha is just below 1 for most of them,
        /// so a little of the background shows through.
        /// </summary>
        private static readonly Color InProgressOrange = new Color(0.92f, 0.56f, 0.12f, 1f);
        private static readonly Color CompletedGreen = new Color(0.18f, 0.48f, 0.1f, 0.97f);
        private static readonly Color ClaimedGreen = new Color(0.1f, 0.28f, 0.07f, 0.97f);
        private static readonly Color NormalAction = new Color(0.16f, 0.12f, 0.07f, 0.97f);
        private static readonly Color CompleteAction = new Color(0.12f, 0.34f, 0.08f, 0.98f);

        /// <summary>
        /// Squeezes a card slightly while it is pressed and eases it back afterwards. It also fades
        /// the "in progress" label in and out while the glow is on.
        /// </summary>
        private sealed class QuestCardPressEffect : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IPointerExitHandler
        {
            private Vector3 _targetScale = Vector3.one;
            public Text InProgressText;
            private bool _glowEnabled;
            private float _glowTime;

            /// <summary>
            /// Resets the scale on enable, so a card hidden while pressed does not reappear shrunk.
            /// </summary>
            private void OnEnable() { transform.localScale = Vector3.one; _targetScale = Vector3.one; }
            private void Update()
            {
                // Moves a share of the remaining gap toward the target scale each frame. At 60 fps
                // that is about 18/60, or 0.3, of the gap. Unscaled time keeps the animation
                // running even when the game's time scale is paused.
                transform.localScale = Vector3.Lerp(transform.localScale, _targetScale, Time.unscaledDeltaTime * 18f);

                if (InProgressText == null) return;
                if (!_glowEnabled)
                {
                    // With the glow off, the label is kept fully transparent every frame instead
                    // of being hidden.
                    InProgressText.color = new Color(0.48f, 0.92f, 0.42f, 0f);
                    return;
                }
                _glowTime += Time.unscaledDeltaTime;
                // The sine is mapped to the range 0 to 1, with a period of about 2π/3.25, or
                // roughly 1.9 seconds. SmoothStep then eases the ends, so the alpha lingers near
                // fully clear and fully shown.
                float pulse = (Mathf.Sin(_glowTime * 3.25f) + 1f) * 0.5f;
                float smoothPulse = Mathf.SmoothStep(0f, 1f, pulse);
                InProgressText.color = new Color(0.48f, 0.92f, 0.42f, smoothPulse);
            }
            public void SetGlowEnabled(bool enabled)
            {
                _glowEnabled = enabled;
                // Enabling restarts the cycle at time 0, where the sine is 0, so the pulse begins
                // at half alpha. Disabling clears the label's colour at once rather than waiting
                // for the next Update.
                if (enabled) _glowTime = 0f;
                else if (InProgressText != null) InProgressText.color = new Color(0.48f, 0.92f, 0.42f, 0f);
            }
            /// <summary>
            /// The card shrinks to 96.5 percent of its size on press. Release and leaving the card
            /// both return the target to full size, so dragging off a pressed card does not leave
            /// it shrunk.
            /// </summary>
            public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) { _targetScale = new Vector3(0.965f, 0.965f, 1f); }
            public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) { _targetScale = Vector3.one; }
            public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) { _targetScale = Vector3.one; }
        }

        /// <summary>
        /// Shows the reward tooltip for PrefabName while the pointer is over the widget. A blank
        /// name never opens a tooltip.
        /// </summary>
        private sealed class RewardTooltipHover : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
        {
            public string PrefabName = "";
            public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
            {
                if (string.IsNullOrWhiteSpace(PrefabName)) return;
                ShowRewardTooltip(PrefabName);
            }
            public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) { HideRewardTooltip(); }
            /// <summary>
            /// Hiding on disable closes the tooltip when the card is deactivated under the pointer,
            /// since no exit event arrives in that case.
            /// </summary>
            private void OnDisable() { HideRewardTooltip(); }
        }

        private sealed partial class ClaimRewardButtonEffect : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IPointerExitHandler
        {
            /// <summary>
            /// Makes a claim button pulse between grey and white while the effect is enabled, and
            /// shrink and darken while it is held down.
            /// </summary>
            private Image _image;
            private RectTransform _rect;
            private Vector3 _baseScale;
            private bool _enabledEffect;
            private bool _pressed;
            /// <summary>
            /// The scale present at Awake is kept as the resting size that the press shrinks from
            /// and returns to.
            /// </summary>
            private void Awake()
            {
                _image = GetComponent<Image>();
                _rect = GetComponent<RectTransform>();
                if (_rect != null) _baseScale = _rect.localScale;
            }
            /// <summary>
            /// Any toggle cancels a press in progress, returns the button to its resting scale, and
            /// clears the tint to white. Turning the effect off therefore leaves the button looking
            /// plain.
            /// </summary>
            public void SetEffectEnabled(bool enabled)
            {
                _enabledEffect = enabled;
                _pressed = false;
                if (_rect != null) _rect.localScale = _baseScale;
                if (_image != null) _image.color = Color.white;
            }
            private void Update()
            {
                if (!_enabledEffect || _image == null) return;
                if (_pressed)
                {
                    // While held, the tint stays at 0.78 grey, which is the dimmest point of the
                    // pulse below.
                    _image.color = new Color(0.78f, 0.78f, 0.78f, 1f);
                    return;
                }
                // Based on unscaledTime, not a per-button timer, so every pulsing claim button is
                // in step with the others. The grey moves between 0.78 and 1.0 with a period of
                // about 1.8 seconds.
                float pulse = (Mathf.Sin(Time.unscaledTime * 3.5f) + 1f) * 0.5f;
                float gray = Mathf.Lerp(0.78f, 1.0f, pulse);
                _image.color = new Color(gray, gray, gray, 1f);
            }
            public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
            {
                // Presses are ignored while the effect is off, so a disabled button neither
                // shrinks nor darkens.
                if (!_enabledEffect) return;
                _pressed = true;
                // The button shrinks to 90 percent of its resting scale, for example from 1 to
                // 0.9. The 0.72 tint shows only until the next Update, which sets the held tint of
                // 0.78.
                if (_rect != null) _rect.localScale = _baseScale * 0.90f;
                if (_image != null) _image.color = new Color(0.72f, 0.72f, 0.72f, 1f);
            }
            public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
            {
                // The press is undone by ReleasePress, which is the same release routine this
                // class uses elsewhere.
                ReleasePress();
            }
        }
    }
}
