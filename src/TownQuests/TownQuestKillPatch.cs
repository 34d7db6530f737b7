/*
 * Credits kill quests in two steps. A prefix on Character.RPC_Damage records, for each damaged
 * non-player character, which player hit it last and when. A postfix on Character.OnDeath looks
 * that record up, and if the hit came within 30 seconds, sends kill credit for the victim's prefab
 * name to that player's ID through TownQuestMultiplayerRPC. CountedDeaths stops one object's death
 * from being credited twice. ResetCountedDeaths clears both tables. Credit always goes to the last
 * hitter, whoever dealt the most damage.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace WelveNor.TownQuests
{
    public static class TownQuestKillPatch
    {
        /// <summary>
        /// The comparison uses Time.time and includes the boundary. For example, a last hit at 100
        /// followed by death at 130 is credited, while death at 130.5 is not.
        /// </summary>
        private const float KillCreditWindowSeconds = 30f;

        /// <summary>
        /// Keyed by the victim GameObject's instance ID, and a later hit replaces an earlier
        /// record. Records are removed only when the victim dies or on reset, so a creature that is
        /// hit but never killed keeps its record until then.
        /// </summary>
        private static readonly Dictionary<int, PlayerHitCredit> RecentPlayerHits =
            new Dictionary<int, PlayerHitCredit>();

        /// <summary>
        /// Grows by one for each credited death until ResetCountedDeaths clears it.
        /// </summary>
        private static readonly HashSet<int> CountedDeaths =
            new HashSet<int>();

        /// <summary>
        /// Tries Utils.GetPrefabName first and falls back to the object name. It then removes a
        /// trailing "(Clone)" with a case-insensitive match, so "Troll(Clone)" becomes "Troll", the
        /// form that kill quests name.
        /// </summary>
        private static string GetPrefabName(Character character)
        {
            if (character == null || character.gameObject == null)
            {
                return "";
            }

            string prefabName = Utils.GetPrefabName(
                character.gameObject
            );

            if (string.IsNullOrWhiteSpace(prefabName))
            {
                prefabName = character.gameObject.name;
            }

            if (string.IsNullOrWhiteSpace(prefabName))
            {
                return "";
            }

            prefabName = prefabName.Trim();

            if (prefabName.EndsWith(
                "(Clone)",
                StringComparison.OrdinalIgnoreCase
            ))
            {
                prefabName = prefabName.Substring(
                    0,
                    prefabName.Length - "(Clone)".Length
                );
            }

            return prefabName.Trim();
        }

        /// <summary>
        /// Reset kill-credit tracking for scene/session transitions.
        /// </summary>
        public static void ResetCountedDeaths()
        {
            // Both tables are cleared together, so any hit records still pending are dropped along
            // with the counted deaths.
            CountedDeaths.Clear();

            RecentPlayerHits.Clear();
        }

        private sealed class PlayerHitCredit
        {
            public long PlayerId;
            public float LastHitTime;
            public string PlayerName = "";
        }

        /// <summary>
        /// Record which player most recently hit a non-player character.
        /// </summary>
        [HarmonyPatch(
            typeof(Character),
            "RPC_Damage"
        )]
        private static class CharacterRpcDamagePatch
        {
            [HarmonyPrefix]
            private static void Prefix(
                Character __instance,
                long sender,
                HitData hit
            )
            {
                if (__instance == null || hit == null)
                    return;

                // Damage done to players is never recorded, so killing a player never produces
                // quest credit.
                if (__instance.IsPlayer())
                    return;

                string targetPrefabName = GetPrefabName(__instance);

                if (string.IsNullOrWhiteSpace(targetPrefabName))
                    return;

                Character attackerCharacter = hit.GetAttacker();

                if (attackerCharacter == null)
                    return;

                // The attacker can be the Player itself, or a Player component on the same object
                // or on a parent. If none of these is found, the hit earns no credit.
                Player attackerPlayer =
                    attackerCharacter as Player;

                if (attackerPlayer == null)
                {
                    attackerPlayer =
                        attackerCharacter.GetComponent<Player>();
                }

                if (attackerPlayer == null)
                {
                    attackerPlayer =
                        attackerCharacter.GetComponentInParent<Player>();
                }

                if (attackerPlayer == null)
                    return;

                long playerId = attackerPlayer.GetPlayerID();

                // A player ID of 0 is treated as unknown. The hit is logged and not recorded, so
                // any earlier hit record for this victim stays in place.
                if (playerId == 0)
                {
                    Debug.LogWarning(
                        "[TownQuestBoard] RPC_Damage player had no PlayerID | Target="
                        + targetPrefabName
                    );
                    return;
                }

                string playerName =
                    attackerPlayer.GetPlayerName();

                int instanceId =
                    __instance.gameObject.GetInstanceID();

                RecentPlayerHits[instanceId] =
                    new PlayerHitCredit
                    {
                        PlayerId = playerId,
                        PlayerName = playerName ?? "",
                        LastHitTime = Time.time
                    };

            }
        }

        /// <summary>
        /// Detect player kills and request quest credit, but only if
        /// the RPC_Damage patch recorded a player hit recently.
        /// </summary>
        [HarmonyPatch(
            typeof(Character),
            "OnDeath"
        )]
        private static class CharacterDeathPatch
        {
            [HarmonyPostfix]
            private static void Postfix(
                Character __instance
            )
            {
                if (__instance == null)
                    return;

                if (__instance.IsPlayer())
                    return;

                int instanceId =
                    __instance.gameObject.GetInstanceID();

                if (CountedDeaths.Contains(instanceId))
                    return;

                string prefabName =
                    GetPrefabName(__instance);

                if (!RecentPlayerHits.TryGetValue(
                    instanceId,
                    out PlayerHitCredit killCredit
                ))
                {
                    return;
                }

                // The record is removed before the window check, so an expired record is used up
                // and cannot give credit later.
                RecentPlayerHits.Remove(instanceId);

                float secondsSinceHit =
                    Time.time - killCredit.LastHitTime;

                if (secondsSinceHit > KillCreditWindowSeconds)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(prefabName))
                    return;

                // The death is marked before sending, so a second OnDeath for the same object
                // returns early at the CountedDeaths check.
                CountedDeaths.Add(instanceId);

                // Credit goes to the recorded hitter's ID, who need not be the local player, keyed
                // by the victim's prefab name.
                TownQuestMultiplayerRPC.SendKillCredit(
                    killCredit.PlayerId,
                    prefabName
                );
            }
        }
    }
}
