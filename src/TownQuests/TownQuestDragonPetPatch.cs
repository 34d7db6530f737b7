/*
 * Turns one named dragon object into the entry point for the quest board by putting Harmony
 * prefixes on four Petable methods. Each prefix first checks the object's name, with or without
 * Unity's "(Clone)" suffix, and then checks the board setting. If either check fails it returns
 * true, so the game's own method runs unchanged. For the dragon it sets the hover name and text,
 * refuses item use, and on a press by the local player loads quests and saved progress before
 * opening the board.
 */
using UnityEngine;
using HarmonyLib;

namespace WelveNor.TownQuests
{
    public static class TownQuestDragonPetPatch
    {
        private const string DragonObjectName = "Golden_Dragon_Selririo";
        private const string BoardName = "Nugget's Quest Board";
        private const string BoardNameColor = "#E9A23B";

        /// <summary>
        /// A null entry counts as enabled, so the dragon acts as the board until the setting is
        /// bound and turned off.
        /// </summary>
        private static bool IsBoardEnabled()
        {
            return Registration.Config.NuggetQuestBoard == null
                || Registration.Config.NuggetQuestBoard.Value;
        }

        private static bool IsTownQuestDragon(Petable petable)
        {
            if (petable == null)
                return false;

            if (petable.gameObject == null)
                return false;

            // The match is exact and case-sensitive. Only the bare name or the name plus "(Clone)"
            // qualifies, so a copy named with any other suffix stays an ordinary Petable.
            string objectName = petable.gameObject.name;

            return objectName == DragonObjectName
                || objectName == DragonObjectName + "(Clone)";
        }

        [HarmonyPatch(
            typeof(Petable),
            "GetHoverName"
        )]
        private static class GetHoverNamePatch
        {
            /// <summary>
            /// Returning false skips Petable's own method, and the value written to __result is
            /// used instead.
            /// </summary>
            private static bool Prefix(
                Petable __instance,
                ref string __result
            )
            {
                if (!IsTownQuestDragon(__instance))
                {
                    return true;
                }

                if (!IsBoardEnabled())
                {
                    return true;
                }

                __result = BoardName;
                return false;
            }
        }

        [HarmonyPatch(
            typeof(Petable),
            "GetHoverText"
        )]
        private static class GetHoverTextPatch
        {
            private static bool Prefix(
                Petable __instance,
                ref string __result
            )
            {
                if (!IsTownQuestDragon(__instance))
                {
                    return true;
                }

                if (!IsBoardEnabled())
                {
                    return true;
                }

                // The "[E] Open" hint is fixed rich text; it is not read from the player's key
                // bindings.
                __result =
                    $"<color={BoardNameColor}><b>" +
                    $"{BoardName}" +
                    $"</b></color>\n" +
                    $"[<color=yellow><b>E</b></color>] Open";

                return false;
            }
        }

        [HarmonyPatch(
            typeof(Petable),
            "Interact"
        )]
        private static class InteractPatch
        {
            private static bool Prefix(
                Petable __instance,
                Humanoid user,
                bool hold,
                bool alt,
                ref bool __result
            )
            {
                if (!IsTownQuestDragon(__instance))
                {
                    return true;
                }

                if (!IsBoardEnabled())
                {
                    return true;
                }

                // A held interaction returns false and skips the original, so holding the key
                // neither opens the board nor pets the dragon. Only a press gets past this point.
                if (hold)
                {
                    __result = false;
                    return false;
                }

                Player player = user as Player;

                if (player == null)
                {
                    __result = false;
                    return false;
                }

                // Interactions from any other player return false, so the board only ever opens on
                // the machine of the player who pressed.
                if (player != Player.m_localPlayer)
                {
                    __result = false;
                    return false;
                }

                // Initialize builds the quests only the first time. Saved progress is loaded
                // before Show, so the first drawn board already shows the player's progress.
                TownQuestManager.Initialize();
                TownQuestPersistence.EnsureLoadedForCurrentPlayer();

                TownQuestBoardUI.Show();

                __result = true;

                return false;
            }
        }

        [HarmonyPatch(
            typeof(Petable),
            "UseItem"
        )]
        private static class UseItemPatch
        {
            private static bool Prefix(
                Petable __instance,
                ref bool __result
            )
            {
                if (!IsTownQuestDragon(__instance))
                {
                    return true;
                }

                if (!IsBoardEnabled())
                {
                    return true;
                }

                // While the board is enabled, every item use on the dragon is refused and the
                // game's own handling never runs.
                __result = false;

                return false;
            }
        }
    }
}
