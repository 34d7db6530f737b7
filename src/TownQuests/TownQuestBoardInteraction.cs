/*
 * Turns a world object into a quest board that shows a name and open prompt on hover and opens the
 * quest board UI for the local player on a single press. Each entry point re-checks the config
 * toggle, so turning it off hides the text and blocks opening.
 */
using UnityEngine;

namespace WelveNor.TownQuests
{
    public class TownQuestBoardInteraction : MonoBehaviour, Hoverable, Interactable
    {
        private const string BoardName = "Nugget's Quest Board";
        private const string BoardNameColor = "#E9A23B";

        private static bool IsBoardEnabled()
        {
            // A missing (null) config entry counts as enabled.
            return Registration.Config.NuggetQuestBoard == null || Registration.Config.NuggetQuestBoard.Value;
        }

        // --- Valheim Hoverable ---
        public string GetHoverName()
        {
            return IsBoardEnabled() ? BoardName : "";
        }

        public string GetHoverText()
        {
            if (!IsBoardEnabled()) return "";
            return $"<color={BoardNameColor}><b>{BoardName}</b></color>\n[<color=yellow><b>E</b></color>] Open";
        }

        // --- Valheim Interactable ---
        public bool Interact(Humanoid user, bool hold, bool alt)
        {
            if (!IsBoardEnabled()) return false;
            // Only a single press opens the board, not a held key.
            if (hold) return false;

            // Only allow the local player to open the UI.
            Player player = user as Player;
            if (player == null) return false;
            // Players other than the local one are refused.
            if (player != Player.m_localPlayer) return false;

            OpenTownQuestBoard();
            return true;
        }

        public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

        private static void OpenTownQuestBoard()
        {
            if (!IsBoardEnabled()) return;
            // Initialize and load the player's state before Show so the UI has data.
            WelveNor.TownQuests.TownQuestManager.Initialize();
            WelveNor.TownQuests.TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            WelveNor.TownQuests.TownQuestBoardUI.Show();
        }
    }
}
