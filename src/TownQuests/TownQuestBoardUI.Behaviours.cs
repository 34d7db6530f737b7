/*
 * Drives the quest board and quest tracker through Unity components and Harmony patches that share
 * the board's static state, such as IsOpen and the tracker fields. While the board is open, an
 * input handler re-applies the mouse, camera and attack-input overrides in both Update and
 * LateUpdate. It also handles Escape, which closes the cancel confirmation if it is showing and
 * otherwise the board. Patches on Player.SetControls, TextInput.IsVisible and both TakeInput
 * methods keep gameplay from acting on input while the board owns it. A tracker driver handles the
 * HUD tracker's toggle, scrolling and dragging every frame and rebuilds its text every 0.25 s, and
 * a Hud.Awake patch adds a runner that calls Warmup once the game databases exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace WelveNor.TownQuests
{
    public static partial class TownQuestBoardUI
    {
        /// <summary>
        /// Two display modes for the board; no code in these lines reads them.
        /// </summary>
        private enum QuestBoardViewMode
        {
            BiomeView,
            Overview
        }

        private sealed partial class ClaimRewardButtonEffect : MonoBehaviour,
            IPointerDownHandler,
            IPointerUpHandler,
            IPointerExitHandler
        {
            /// <summary>
            /// Treats the pointer leaving the button as a release, so the button returns to
            /// _baseScale even when the mouse button is let go outside it.
            /// </summary>
            public void OnPointerExit(PointerEventData eventData)
            {
                ReleasePress();
            }

            /// <summary>
            /// Does nothing while _enabledEffect is false; otherwise clears _pressed and restores
            /// the base scale, skipping the scale when _rect is null.
            /// </summary>
            private void ReleasePress()
            {
                if (!_enabledEffect)
                {
                    return;
                }

                _pressed = false;

                if (_rect != null)
                {
                    _rect.localScale = _baseScale;
                }
            }
        }


        /// <summary>
        /// An execution order of 10000 runs this component's Update and LateUpdate after scripts
        /// with lower order values, so its cursor, camera and attack resets take effect over
        /// whatever those scripts set in the same frame.
        /// </summary>
        [DefaultExecutionOrder(10000)]
        private sealed class QuestBoardInputHandler : MonoBehaviour
        {
            private void Update()
            {
                if (!IsOpen)
                {
                    return;
                }

                // These overrides are reapplied every frame the board is open, because other game
                // code can change them between frames.
                ForceQuestBoardMouse();
                BlockGameplayCamera();
                ResetQuestBoardAttackInputs();
                UpdateCooldownVisuals();

                // Escape closes only one layer per press: the cancel confirmation if it is active,
                // otherwise the whole board. The escape is consumed both before and after the
                // close call. Input.ResetInputAxes then zeroes all axes and buttons for the rest
                // of the frame. _nativeUiInputGuardUntilFrame is set one frame ahead, for example
                // to 501 when the current frame is 500.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (_cancelConfirmRoot != null && _cancelConfirmRoot.activeSelf)
                    {
                        ConsumeQuestBoardEscape();
                        _nativeUiInputGuardUntilFrame = Time.frameCount + 1;

                        HideCancelConfirmation();

                        ConsumeQuestBoardEscape();
                        Input.ResetInputAxes();
                    }
                    else
                    {
                        ConsumeQuestBoardEscape();
                        _nativeUiInputGuardUntilFrame = Time.frameCount + 1;

                        Hide();

                        ConsumeQuestBoardEscape();
                        Input.ResetInputAxes();
                    }
                }
            }

            /// <summary>
            /// LateUpdate repeats the three overrides after every Update has run, so anything
            /// re-enabled later in the frame is reset again before rendering.
            /// </summary>
            private void LateUpdate()
            {
                if (!IsOpen)
                {
                    return;
                }

                ForceQuestBoardMouse();
                BlockGameplayCamera();
                ResetQuestBoardAttackInputs();
            }
        }

        private sealed class QuestTrackerRefreshDriver : MonoBehaviour
        {
            /// <summary>
            /// Unscaled time before which the tracker text is not rebuilt.
            /// </summary>
            private float _nextRefresh;
            /// <summary>
            /// True from a left-button press inside the panel until Ctrl, the button, the open
            /// inventory or the active panel is lost.
            /// </summary>
            private bool _dragging;
            /// <summary>
            /// Mouse position in canvas-local coordinates from the previous drag frame; the panel
            /// moves by the difference from it.
            /// </summary>
            private Vector2 _previousMouse;

            private void Update()
            {
                UpdateQuestTrackerToggle();
                UpdateQuestTrackerVisibility();
                UpdateDragging();
                UpdateQuestTrackerScrolling();
                UpdateQuestTrackerReadyPulse();

                // Toggle, scroll and drag run every frame, but the text rebuild is throttled.
                // Unscaled time keeps the throttle running while timeScale is 0; a refresh at 10.0
                // s allows the next one at 10.25 s.
                if (Time.unscaledTime < _nextRefresh)
                {
                    return;
                }

                _nextRefresh = Time.unscaledTime + 0.25f;

                // Without a local player the text is blanked and the rebuild and second visibility
                // update are skipped.
                if (Player.m_localPlayer == null)
                {
                    if (_questTrackerText != null)
                    {
                        _questTrackerText.text = "";
                    }

                    return;
                }

                RefreshQuestTrackerHud();
                UpdateQuestTrackerVisibility();
            }

            /// <summary>
            /// Alt plus a middle-click flips the manual-hide flag, but only with a local player
            /// present and the board closed. The flag is written to PlayerPrefs under
            /// TrackerHiddenKey as 1 or 0 and saved at once, so it persists across sessions.
            /// </summary>
            private void UpdateQuestTrackerToggle()
            {
                bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

                if (alt &&
                    Input.GetMouseButtonDown(2) &&
                    Player.m_localPlayer != null &&
                    !IsOpen)
                {
                    _questTrackerManuallyHidden = !_questTrackerManuallyHidden;

                    PlayerPrefs.SetInt(TrackerHiddenKey, _questTrackerManuallyHidden ? 1 : 0);
                    PlayerPrefs.Save();

                    UpdateQuestTrackerVisibility();
                }
            }

            /// <summary>
            /// Scrolling only applies when the panel is active and there are more quests than
            /// visible rows. It needs either Alt held or the mouse over the panel while the
            /// inventory is open.
            /// </summary>
            private void UpdateQuestTrackerScrolling()
            {
                if (_questTrackerPanel == null ||
                    !_questTrackerPanel.activeInHierarchy ||
                    _questTrackerTotalCount <= VisibleQuestTrackerCount)
                {
                    return;
                }

                bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

                bool mouseInTracker =
                    IsPlayerInventoryOpen() &&
                    RectTransformUtility.RectangleContainsScreenPoint(
                        _questTrackerPanel.GetComponent<RectTransform>(),
                        Input.mousePosition);

                if (!alt && !mouseInTracker) return;

                float scroll = Input.mouseScrollDelta.y;
                if (Mathf.Abs(scroll) < 0.01f)
                {
                    return;
                }

                // Each frame moves at most one row, whatever the scroll size; a negative delta
                // (wheel down) moves forward. With 7 quests and 3 visible rows, maxIndex is 4 and
                // the index is clamped to 0..4. The HUD is rebuilt only when the index actually
                // changes.
                int maxIndex = Mathf.Max(0, _questTrackerTotalCount - VisibleQuestTrackerCount);
                int nextIndex = Mathf.Clamp(_questTrackerScrollIndex + (scroll < 0f ? 1 : -1), 0, maxIndex);

                if (nextIndex != _questTrackerScrollIndex)
                {
                    _questTrackerScrollIndex = nextIndex;
                    RefreshQuestTrackerHud();
                }
            }

            /// <summary>
            /// Dragging needs Ctrl, the open inventory, an active panel and the left button all at
            /// once. When any of them is missing, a drag in progress ends and its final position is
            /// saved.
            /// </summary>
            private void UpdateDragging()
            {
                bool control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

                if (!control ||
                    !IsPlayerInventoryOpen() ||
                    _questTrackerPanel == null ||
                    !_questTrackerPanel.activeInHierarchy ||
                    !Input.GetMouseButton(0))
                {
                    if (_dragging)
                    {
                        SaveQuestTextTrackerPosition();
                    }

                    _dragging = false;
                    return;
                }

                RectTransform panelRect = _questTrackerPanel.GetComponent<RectTransform>();
                RectTransform canvasRect = _questTrackerCanvasRoot.GetComponent<RectTransform>();

                Vector2 localPoint;
                // The null camera is what RectTransformUtility expects for a Screen Space Overlay
                // canvas. If the conversion fails, the frame is skipped without ending the drag.
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvasRect,
                    Input.mousePosition,
                    null,
                    out localPoint))
                {
                    return;
                }

                // A drag starts only on the frame the button goes down with the pointer inside the
                // panel. Holding the button and moving onto the panel afterwards does not start
                // one.
                if (!_dragging)
                {
                    if (!Input.GetMouseButtonDown(0) ||
                        !RectTransformUtility.RectangleContainsScreenPoint(panelRect, Input.mousePosition))
                    {
                        return;
                    }

                    _dragging = true;
                    _previousMouse = localPoint;
                }

                // The panel moves by the pointer's canvas-local movement since the last frame,
                // then is clamped back into bounds.
                panelRect.anchoredPosition += localPoint - _previousMouse;
                _previousMouse = localPoint;
                ClampQuestTextTrackerPosition();
            }

            /// <summary>
            /// Disabling the component in the middle of a drag still saves the position and clears
            /// the drag state.
            /// </summary>
            private void OnDisable()
            {
                if (_dragging)
                {
                    SaveQuestTextTrackerPosition();
                }

                _dragging = false;
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.SetControls))]
        private static class QuestBoard_BlockAttackControlsPatch
        {
            /// <summary>
            /// Priority.Last runs this prefix after other prefixes on SetControls. For the local
            /// player only, and only while the board is open, it clears both attack flags before
            /// the original method sees them.
            /// </summary>
            [HarmonyPriority(Priority.Last)]
            private static void Prefix(Player __instance, ref bool attack, ref bool secondaryAttack)
            {
                if (!IsOpen)
                {
                    return;
                }

                if (__instance == null || __instance != Player.m_localPlayer)
                {
                    return;
                }

                attack = false;
                secondaryAttack = false;

                ResetQuestBoardAttackInputs();
            }
        }

        [HarmonyPatch(typeof(TextInput), nameof(TextInput.IsVisible))]
        private static class QuestBoardTextInputVisiblePatch
        {
            /// <summary>
            /// Reports a text input as visible whenever OwnsNativeUiInput is true, so game code
            /// that checks it behaves as if a text field were open.
            /// </summary>
            [HarmonyPostfix]
            private static void Postfix(ref bool __result)
            {
                if (OwnsNativeUiInput())
                {
                    __result = true;
                }
            }
        }

        [HarmonyPatch(typeof(Player), "TakeInput")]
        private static class QuestBoardPlayerTakeInputPatch
        {
            /// <summary>
            /// Forces the player's private TakeInput to return false while the board's UI owns
            /// input.
            /// </summary>
            [HarmonyPostfix]
            private static void Postfix(ref bool __result)
            {
                if (OwnsNativeUiInput())
                {
                    __result = false;
                }
            }
        }

        [HarmonyPatch(typeof(PlayerController), "TakeInput")]
        private static class QuestBoardPlayerControllerTakeInputPatch
        {
            /// <summary>
            /// Does the same for PlayerController, which has its own TakeInput check.
            /// </summary>
            [HarmonyPostfix]
            private static void Postfix(ref bool __result)
            {
                if (OwnsNativeUiInput())
                {
                    __result = false;
                }
            }
        }
    }

    /// <summary>
    /// Adds the warmup runner to the HUD object on Awake. The GetComponent check keeps a second
    /// Awake on the same object from adding a duplicate.
    /// </summary>
    [HarmonyPatch(typeof(Hud), "Awake")]
    public static class TownQuestBoardWarmupPatch
    {
        [HarmonyPostfix]
        private static void Postfix(Hud __instance)
        {
            if (__instance == null)
            {
                return;
            }

            if (__instance.gameObject.GetComponent<QuestBoardWarmupRunner>() == null)
            {
                __instance.gameObject.AddComponent<QuestBoardWarmupRunner>();
            }
        }

        private sealed class QuestBoardWarmupRunner : MonoBehaviour
        {
            /// <summary>
            /// Waits 12 frames, then waits until ObjectDB.instance and ZNetScene.instance both
            /// exist, and calls Warmup once; the coroutine then ends.
            /// </summary>
            private IEnumerator Start()
            {
                for (int i = 0; i < 12; i++)
                {
                    yield return null;
                }

                while (ObjectDB.instance == null || ZNetScene.instance == null)
                {
                    yield return null;
                }

                TownQuestBoardUI.Warmup();
            }
        }
    }
}
