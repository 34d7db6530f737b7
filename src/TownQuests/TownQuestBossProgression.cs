/*
 * Unlocks quest board biomes for the local player based on boss trophies found in their inventory.
 * A postfix on Player.Update polls the local player's inventory at most every 0.25 s. The first
 * time a trophy prefab is seen, its boss ID is added to a case-insensitive set, persistence is
 * notified, an open board is refreshed and a center-screen message is shown. IsBiomeUnlocked and
 * GetRequiredBossName map biome indexes 1 to 6 onto those bosses, with index 0 open. The
 * persistence code moves the set in and out through ExportPersistedBossUnlocks and
 * ImportPersistedBossUnlocks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace WelveNor.TownQuests
{
    public static class TownQuestBossProgression
    {
        /// <summary>
        /// Boss IDs are the entries stored in DefeatedBosses and in exported lists; every
        /// comparison with them ignores case.
        /// </summary>
        public const string EikthyrBossId = "Eikthyr";
        public const string ElderBossId = "Elder";
        public const string BonemassBossId = "Bonemass";
        public const string ModerBossId = "Moder";
        public const string YagluthBossId = "Yagluth";
        public const string FaderBossId = "Fader";

        /// <summary>
        /// Prefab names matched against each inventory item's m_dropPrefab name, not its display
        /// name.
        /// </summary>
        private const string EikthyrTrophy = "TrophyEikthyr";
        private const string ElderTrophy = "TrophyTheElder";
        private const string BonemassTrophy = "TrophyBonemass";
        private const string ModerTrophy = "TrophyDragonQueen";
        private const string YagluthTrophy = "TrophyGoblinKing";
        private const string FaderTrophy = "TrophySeekerQueen";

        /// <summary>
        /// Case-insensitive, so "eikthyr" and "Eikthyr" are one entry. Only IDs that pass
        /// IsValidBossId are ever added.
        /// </summary>
        private static readonly HashSet<string> DefeatedBosses =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private const float TrophyCheckInterval = 0.25f;
        /// <summary>
        /// Next unscaled time a trophy poll may run; import and reset set it to 0 so the next local
        /// Player.Update polls immediately.
        /// </summary>
        private static float _nextTrophyCheck;

        /// <summary>
        /// Index 0 is open from the start. Each index from 1 to 6 needs one boss, for example index
        /// 2 needs Elder. Index 7 and any other value stay locked.
        /// </summary>
        public static bool IsBiomeUnlocked(int biomeIndex)
        {
            switch (biomeIndex)
            {
                case 0:
                    return true;
                case 1:
                    return HasDefeatedBoss(EikthyrBossId);
                case 2:
                    return HasDefeatedBoss(ElderBossId);
                case 3:
                    return HasDefeatedBoss(BonemassBossId);
                case 4:
                    return HasDefeatedBoss(ModerBossId);
                case 5:
                    return HasDefeatedBoss(YagluthBossId);
                case 6:
                    return HasDefeatedBoss(FaderBossId);
                case 7:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Name shown for the boss a biome needs. For indexes 2 and 6 it differs from the stored ID
        /// ("The Elder", "The Queen"). An empty string means no boss applies.
        /// </summary>
        public static string GetRequiredBossName(int biomeIndex)
        {
            switch (biomeIndex)
            {
                case 0: return "";
                case 1: return EikthyrBossId;
                case 2: return "The Elder";
                case 3: return BonemassBossId;
                case 4: return ModerBossId;
                case 5: return YagluthBossId;
                case 6: return "The Queen";
                case 7: return "";
                default: return "";
            }
        }

        /// <summary>
        /// Loads the current player's saved progress before reading, so a query made before the
        /// first trophy poll still sees earlier unlocks. Blank IDs return false.
        /// </summary>
        public static bool HasDefeatedBoss(string bossId)
        {
            if (string.IsNullOrWhiteSpace(bossId))
            {
                return false;
            }

            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            return DefeatedBosses.Contains(bossId);
        }

        [HarmonyPatch(typeof(Player), "Update")]
        private static class PlayerUpdatePatch
        {
            [HarmonyPostfix]
            private static void Postfix(Player __instance)
            {
                if (__instance == null)
                {
                    return;
                }

                if (__instance != Player.m_localPlayer)
                {
                    return;
                }

                // Only the local player's Update advances the shared timer; a poll at 12.0 s
                // allows the next at 12.25 s.
                if (Time.unscaledTime < _nextTrophyCheck)
                {
                    return;
                }

                _nextTrophyCheck = Time.unscaledTime + TrophyCheckInterval;

                CheckPlayerTrophies(__instance);
            }
        }

        /// <summary>
        /// Nothing is unlocked until EnsureLoadedForCurrentPlayer returns true. One pass checks all
        /// six trophies, so carrying several unlocks several bosses, each with its own message.
        /// </summary>
        private static void CheckPlayerTrophies(Player player)
        {
            if (player == null)
                return;

            Inventory inventory = player.GetInventory();
            if (inventory == null)
                return;

            if (!TownQuestPersistence.EnsureLoadedForCurrentPlayer())
            {
                return;
            }

            // The set lookup comes first, so an already unlocked boss never triggers an inventory
            // scan.
            if (!DefeatedBosses.Contains(EikthyrBossId) &&
                InventoryContainsPrefab(inventory, EikthyrTrophy))
            {
                UnlockBoss(EikthyrBossId, EikthyrTrophy);
            }

            if (!DefeatedBosses.Contains(ElderBossId) &&
                InventoryContainsPrefab(inventory, ElderTrophy))
            {
                UnlockBoss(ElderBossId, ElderTrophy);
            }

            if (!DefeatedBosses.Contains(BonemassBossId) &&
                InventoryContainsPrefab(inventory, BonemassTrophy))
            {
                UnlockBoss(BonemassBossId, BonemassTrophy);
            }

            if (!DefeatedBosses.Contains(ModerBossId) &&
                InventoryContainsPrefab(inventory, ModerTrophy))
            {
                UnlockBoss(ModerBossId, ModerTrophy);
            }

            if (!DefeatedBosses.Contains(YagluthBossId) &&
                InventoryContainsPrefab(inventory, YagluthTrophy))
            {
                UnlockBoss(YagluthBossId, YagluthTrophy);
            }

            if (!DefeatedBosses.Contains(FaderBossId) &&
                InventoryContainsPrefab(inventory, FaderTrophy))
            {
                UnlockBoss(FaderBossId, FaderTrophy);
            }
        }

        /// <summary>
        /// Returns at the first item whose drop prefab name matches, ignoring case. Items that are
        /// null or have no drop prefab are skipped.
        /// </summary>
        private static bool InventoryContainsPrefab(Inventory inventory, string prefabName)
        {
            if (inventory == null)
                return false;

            if (string.IsNullOrWhiteSpace(prefabName))
            {
                return false;
            }

            List<ItemDrop.ItemData> items = inventory.GetAllItems();
            if (items == null)
                return false;

            foreach (ItemDrop.ItemData item in items)
            {
                if (item == null)
                {
                    continue;
                }

                if (item.m_dropPrefab == null)
                {
                    continue;
                }

                string itemPrefabName = item.m_dropPrefab.name;

                if (string.Equals(itemPrefabName, prefabName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when a valid, new ID is added. The order is add, log,
        /// NotifyProgressChanged, refresh if the board is open, then the message.
        /// </summary>
        private static bool UnlockBoss(string bossId, string trophyPrefab)
        {
            if (string.IsNullOrWhiteSpace(bossId))
            {
                return false;
            }

            if (!IsValidBossId(bossId))
            {
                return false;
            }

            if (DefeatedBosses.Contains(bossId))
            {
                return false;
            }

            DefeatedBosses.Add(bossId);

            Debug.Log("[TownQuestBoard] Personal biome progression unlocked. Boss: " + bossId + " | Trophy: " + trophyPrefab);

            TownQuestPersistence.NotifyProgressChanged();

            if (TownQuestBoardUI.IsOpen)
            {
                TownQuestBoardUI.Refresh();
            }

            ShowBossUnlockMessage(bossId);
            return true;
        }

        public static void ReceiveNetworkBossUnlock(string bossId)
        {
            // Old network unlock compatibility removed.
            Debug.Log("[TownQuestBoard] Ignored old network boss unlock for " + bossId + ". Boss progression now uses trophies.");
        }

        /// <summary>
        /// Names the biome each boss opens, matching IsBiomeUnlocked; for example Eikthyr opens
        /// index 1, shown as "Black Forest". Unknown IDs show no message.
        /// </summary>
        private static void ShowBossUnlockMessage(string bossId)
        {
            Player player = Player.m_localPlayer;
            if (player == null)
                return;

            string biomeName = "";

            if (string.Equals(bossId, EikthyrBossId, StringComparison.OrdinalIgnoreCase))
                biomeName = "Black Forest";
            else if (string.Equals(bossId, ElderBossId, StringComparison.OrdinalIgnoreCase))
                biomeName = "Swamps";
            else if (string.Equals(bossId, BonemassBossId, StringComparison.OrdinalIgnoreCase))
                biomeName = "Mountain";
            else if (string.Equals(bossId, ModerBossId, StringComparison.OrdinalIgnoreCase))
                biomeName = "Plains";
            else if (string.Equals(bossId, YagluthBossId, StringComparison.OrdinalIgnoreCase))
                biomeName = "Mistlands";
            else if (string.Equals(bossId, FaderBossId, StringComparison.OrdinalIgnoreCase))
                biomeName = "Ashlands";

            if (string.IsNullOrWhiteSpace(biomeName))
                return;

            ShowCenterMessageSafe(player, "Quest Board Unlocked\n" + biomeName);
        }

        /// <summary>
        /// Finds Character.Message by reflection: the first instance method named Message with at
        /// least two parameters, a MessageHud.MessageType and then a string. Any exception during
        /// lookup or invoke is logged as a warning instead of propagating.
        /// </summary>
        private static void ShowCenterMessageSafe(Player player, string message)
        {
            if (player == null)
                return;

            if (string.IsNullOrWhiteSpace(message))
                return;

            try
            {
                MethodInfo[] methods = typeof(Character).GetMethods(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                MethodInfo messageMethod = null;

                foreach (MethodInfo method in methods)
                {
                    if (!string.Equals(method.Name, "Message", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    ParameterInfo[] parameters = method.GetParameters();

                    if (parameters.Length < 2)
                    {
                        continue;
                    }

                    if (parameters[0].ParameterType != typeof(MessageHud.MessageType))
                    {
                        continue;
                    }

                    if (parameters[1].ParameterType != typeof(string))
                    {
                        continue;
                    }

                    messageMethod = method;
                    break;
                }

                if (messageMethod == null)
                {
                    Debug.LogWarning("[TownQuestBoard] Could not find current Character.Message method.");
                    return;
                }

                ParameterInfo[] finalParameters = messageMethod.GetParameters();
                object[] args = new object[finalParameters.Length];

                args[0] = MessageHud.MessageType.Center;
                args[1] = message;

                // Extra parameters get their declared default, else a zero value for value types,
                // else null. For example, Message(MessageType, string, int, Sprite) without
                // defaults is called with [Center, message, 0, null].
                for (int i = 2; i < finalParameters.Length; i++)
                {
                    ParameterInfo parameter = finalParameters[i];

                    if (parameter.HasDefaultValue)
                    {
                        args[i] = parameter.DefaultValue;
                    }
                    else if (parameter.ParameterType.IsValueType)
                    {
                        args[i] = Activator.CreateInstance(parameter.ParameterType);
                    }
                    else
                    {
                        args[i] = null;
                    }
                }

                messageMethod.Invoke(player, args);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[TownQuestBoard] Failed to show unlock message: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new list, so callers cannot change the live set through it.
        /// </summary>
        internal static List<string> ExportPersistedBossUnlocks()
        {
            return new List<string>(DefeatedBosses);
        }

        /// <summary>
        /// Replaces the whole set rather than merging into it; null input leaves it empty. Blank
        /// and unknown IDs are dropped, and IDs differing only in case collapse into one entry.
        /// </summary>
        internal static void ImportPersistedBossUnlocks(IEnumerable<string> bossIds)
        {
            DefeatedBosses.Clear();
            _nextTrophyCheck = 0f;

            if (bossIds == null)
            {
                return;
            }

            foreach (string bossId in bossIds)
            {
                if (string.IsNullOrWhiteSpace(bossId))
                {
                    continue;
                }

                if (!IsValidBossId(bossId))
                {
                    continue;
                }

                DefeatedBosses.Add(bossId);
            }
        }

        /// <summary>
        /// Accepts exactly the six boss IDs, ignoring case.
        /// </summary>
        private static bool IsValidBossId(string bossId)
        {
            return
                string.Equals(bossId, EikthyrBossId, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(bossId, ElderBossId, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(bossId, BonemassBossId, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(bossId, ModerBossId, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(bossId, YagluthBossId, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(bossId, FaderBossId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// After the reset, the next poll adds back any boss whose trophy is still in the
        /// inventory.
        /// </summary>
        internal static void ResetAllBossProgression()
        {
            DefeatedBosses.Clear();
            _nextTrophyCheck = 0f;
        }
    }
}
