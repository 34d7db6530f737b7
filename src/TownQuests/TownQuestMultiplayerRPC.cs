/*
 * Routes quest kill credit to the player it belongs to. When the credited player is the local one,
 * SendKillCredit applies the credit directly. Otherwise it looks up that player's loaded object,
 * reads the network owner of its ZDO and sends a routed RPC to that peer, where RPC_KillCredit
 * checks the ID again and calls ApplyKillCreditLocally. The handler is registered through
 * Register. The Hud Awake postfix repeats that registration with the flag cleared, and
 * SendKillCredit also calls Register, so a registration skipped while the RPC instance was null is
 * tried again later.
 */
using HarmonyLib;
using UnityEngine;

namespace WelveNor.TownQuests
{
    public static class TownQuestMultiplayerRPC
    {
        /// <summary>
        /// Register and InvokeRoutedRPC both use this same constant, so a peer only handles the
        /// message if it registered under exactly this name.
        /// </summary>
        private const string KillCreditRpc = "Selririo_TownQuest_KillCredit";

        /// <summary>
        /// Set only after a successful registration. The Hud postfix clears it so that a new HUD
        /// registers again.
        /// </summary>
        private static bool _registered;

        public static void Register()
        {
            if (_registered)
            {
                return;
            }

            // With no routed RPC instance yet, nothing is registered and the flag stays false, so
            // the next Register call tries again.
            if (ZRoutedRpc.instance == null)
            {
                return;
            }

            // The handler receives the sender peer ID from the RPC layer, followed by the two
            // declared arguments (player ID, then prefab name), in the same order InvokeRoutedRPC
            // passes them.
            ZRoutedRpc.instance.Register<long, string>(
                KillCreditRpc,
                RPC_KillCredit
            );

            _registered = true;

            Debug.Log("[TownQuestBoard] Multiplayer kill-credit RPC registered.");
        }

        public static void SendKillCredit(
            long creditedPlayerId,
            string prefabName
        )
        {
            // A player ID of 0 or a blank prefab name is dropped before any lookup or network
            // traffic.
            if (creditedPlayerId == 0)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(prefabName))
            {
                return;
            }

            // Makes sure the handler exists on this peer before anything is sent.
            Register();

            Player localPlayer = Player.m_localPlayer;

            // If the credited player is this client's own player, progress is added at once with
            // no network round trip.
            if (
                localPlayer != null &&
                localPlayer.GetPlayerID() == creditedPlayerId
            )
            {
                ApplyKillCreditLocally(
                    creditedPlayerId,
                    prefabName
                );

                return;
            }

            if (ZRoutedRpc.instance == null)
            {
                Debug.LogWarning(
                    "[TownQuestBoard] Cannot send kill credit - ZRoutedRpc.instance is null."
                );

                return;
            }

            // Only players whose objects are loaded on this peer can be found. A player who is not
            // loaded here yields null, and the credit is dropped with a warning.
            Player creditedPlayer =
                FindLoadedPlayer(creditedPlayerId);

            if (creditedPlayer == null)
            {
                Debug.LogWarning(
                    "[TownQuestBoard] Could not find loaded player " +
                    $"for kill credit | PlayerID={creditedPlayerId} | " +
                    $"Target={prefabName}"
                );

                return;
            }

            ZNetView playerNetView =
                creditedPlayer.m_nview;

            if (
                playerNetView == null ||
                !playerNetView.IsValid()
            )
            {
                Debug.LogWarning(
                    "[TownQuestBoard] Credited player's ZNetView is " +
                    $"not valid | PlayerID={creditedPlayerId} | " +
                    $"Target={prefabName}"
                );

                return;
            }

            ZDO playerZdo =
                playerNetView.GetZDO();

            if (playerZdo == null)
            {
                Debug.LogWarning(
                    "[TownQuestBoard] Credited player's ZDO is null | " +
                    $"PlayerID={creditedPlayerId} | " +
                    $"Target={prefabName}"
                );

                return;
            }

            // The ZDO owner is the peer that controls the credited player's object, so it is the
            // routed RPC target, not the player ID. An owner of 0 means there is no peer to send
            // to.
            long targetPeerId =
                playerZdo.GetOwner();

            if (targetPeerId == 0)
            {
                Debug.LogWarning(
                    "[TownQuestBoard] Credited player has no network " +
                    $"owner | PlayerID={creditedPlayerId} | " +
                    $"Target={prefabName}"
                );

                return;
            }

            Debug.Log(
                "[TownQuestBoard] Sending targeted kill credit | " +
                $"PlayerID={creditedPlayerId} | " +
                $"PeerID={targetPeerId} | " +
                $"Target={prefabName}"
            );

            // A send failure is logged and swallowed, so the caller's kill handling carries on.
            try
            {
                ZRoutedRpc.instance.InvokeRoutedRPC(
                    targetPeerId,
                    KillCreditRpc,
                    creditedPlayerId,
                    prefabName
                );
            }
            catch (System.Exception ex)
            {
                Debug.LogError(
                    "[TownQuestBoard] Failed sending kill credit | " +
                    $"PlayerID={creditedPlayerId} | " +
                    $"PeerID={targetPeerId} | " +
                    $"Target={prefabName} | Error={ex.Message}"
                );
            }
        }

        /// <summary>
        /// Scans the loaded players in order and returns the first whose player ID matches. An ID
        /// of 0 returns null without scanning.
        /// </summary>
        private static Player FindLoadedPlayer(long playerId)
        {
            if (playerId == 0)
            {
                return null;
            }

            foreach (Player player in Player.GetAllPlayers())
            {
                if (player == null)
                {
                    continue;
                }

                if (player.GetPlayerID() == playerId)
                {
                    return player;
                }
            }

            return null;
        }

        private static void RPC_KillCredit(
            long sender,
            long creditedPlayerId,
            string prefabName
        )
        {
            // The ID is compared again here, so a message that reaches a peer whose local player
            // has a different ID, or no local player, changes nothing.
            Player localPlayer = Player.m_localPlayer;

            if (localPlayer == null)
            {
                return;
            }

            if (
                localPlayer.GetPlayerID() != creditedPlayerId
            )
            {
                return;
            }

            ApplyKillCreditLocally(
                creditedPlayerId,
                prefabName
            );
        }

        private static void ApplyKillCreditLocally(
            long creditedPlayerId,
            string prefabName
        )
        {
            // Repeats the sender-side checks because two paths reach this method: the direct path
            // in SendKillCredit and the RPC handler.
            if (creditedPlayerId == 0)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(prefabName))
            {
                return;
            }

            Player localPlayer = Player.m_localPlayer;

            if (localPlayer == null)
            {
                return;
            }

            if (
                localPlayer.GetPlayerID() != creditedPlayerId
            )
            {
                return;
            }

            // Each kill adds exactly 1 to Kill quests for this prefab name. The returned count is
            // logged, and the board UI is refreshed only when it is above zero, so a kill that
            // matches no quest leaves the UI alone.
            int updatedQuestCount =
                TownQuestPlayerManager.AddProgress(
                    TownQuestType.Kill,
                    prefabName,
                    1
                );

            Debug.Log(
                "[TownQuestBoard] KILL CREDIT APPLIED | " +
                $"PlayerID={creditedPlayerId} | " +
                $"Target={prefabName} | " +
                $"QuestsUpdated={updatedQuestCount}"
            );

            if (updatedQuestCount > 0)
            {
                TownQuestBoardUI.Refresh();
            }
        }

        /// <summary>
        /// Runs after every HUD Awake. Clearing the flag first forces Register to run again even if
        /// an earlier instance was already registered.
        /// </summary>
        [HarmonyPatch(typeof(Hud), "Awake")]
        private static class HudAwakePatch
        {
            [HarmonyPostfix]
            private static void Postfix()
            {
                _registered = false;
                Register();
            }
        }
    }
}
