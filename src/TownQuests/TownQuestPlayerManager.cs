/*
 * Keeps the local player's town quest progress in memory, keyed by quest id, and changes it
 * through accept, cancel, progress and claim calls. Each public method first calls
 * TownQuestPersistence.EnsureLoadedForCurrentPlayer, so stored progress is loaded before it is
 * read or changed, and each call that changes state ends with NotifyProgressChanged. Quest
 * definitions come from TownQuestManager.GetQuest: entries for unknown quests are refused on
 * accept, skipped when progress is added by type, and dropped on import. When added progress turns
 * a quest from incomplete to complete, an effect is spawned at the player and a center-screen
 * message is shown. Readers return Clone() results rather than the stored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WelveNor.TownQuests
{
    public static class TownQuestPlayerManager
    {
        /// <summary>
        /// Uses OrdinalIgnoreCase, so "Quest1" and "quest1" share one entry. Entries are only added
        /// by AcceptQuest or ImportPersistedProgress.
        /// </summary>
        private static readonly Dictionary<string, TownQuestPlayerProgress> Progress =
            new Dictionary<string, TownQuestPlayerProgress>(StringComparer.OrdinalIgnoreCase);

        public static bool AcceptQuest(string questId)
        {
            // Loading runs before the argument checks, so even a rejected call triggers it.
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            if (string.IsNullOrWhiteSpace(questId)) return false;

            TownQuest quest = TownQuestManager.GetQuest(questId);
            if (quest == null) return false;

            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state))
            {
                state = new TownQuestPlayerProgress(questId);
                Progress[questId] = state;
            }

            // Refuses to accept again while the quest is accepted and unclaimed, whether it is in
            // progress or complete. A claimed entry, or one that was never accepted, falls through
            // and is restarted from scratch.
            if (state.Accepted && !state.RewardClaimed)
            {
                return false;
            }

            // QuestId is written again after Reset and before Accept, so the restarted entry keeps
            // the id it is stored under.
            state.Reset();
            state.QuestId = questId;
            state.Accept();
            TownQuestPersistence.NotifyProgressChanged();
            return true;
        }

        public static bool CancelQuest(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            if (string.IsNullOrWhiteSpace(questId)) return false;
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state)) return false;
            // Only an accepted quest that is neither complete nor claimed can be cancelled. The
            // entry is reset but stays in the dictionary.
            if (!state.Accepted || state.Completed || state.RewardClaimed) return false;

            state.Reset();
            TownQuestPersistence.NotifyProgressChanged();
            return true;
        }

        public static bool AddProgress(string questId, int amount = 1)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            // Zero or negative amounts are refused.
            if (string.IsNullOrWhiteSpace(questId) || amount <= 0)
            {
                return false;
            }

            TownQuest quest = TownQuestManager.GetQuest(questId);
            if (quest == null) return false;

            // Progress by id never creates an entry, unlike AcceptQuest. An unaccepted quest
            // therefore gets nothing.
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state))
            {
                return false;
            }

            if (!CanReceiveProgress(state)) return false;

            int oldAmount = state.CurrentAmount;
            bool wasCompleted = state.Completed;

            // AddPrimaryProgress receives the quest's required amounts and decides completion
            // itself. This method only compares the state before and after the call.
            state.AddPrimaryProgress(amount, quest.RequiredAmount, quest.HasSecondObjective, quest.SecondRequiredAmount);

            // If CurrentAmount did not move, the call counts as no update, and nothing is
            // announced or persisted.
            if (state.CurrentAmount == oldAmount) return false;

            // Completion is announced only when this call flips Completed from false to true.
            if (!wasCompleted && state.Completed)
            {
                NotifyQuestCompleted(quest);
            }

            TownQuestPersistence.NotifyProgressChanged();
            return true;
        }

        /// <summary>
        /// Applies an event to every accepted, unfinished quest of the given type and returns how
        /// many quests changed. For example, an event for "Boar" that advances one quest targeting
        /// "Boar|Neck" and another whose second target is "boar" returns 2.
        /// </summary>
        public static int AddProgress(TownQuestType type, string targetPrefab, int amount = 1)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            if (string.IsNullOrWhiteSpace(targetPrefab) || amount <= 0)
            {
                return 0;
            }

            int updates = 0;

            // Only the entry objects are changed inside the loop, never the dictionary itself, so
            // the enumeration stays valid.
            foreach (var pair in Progress)
            {
                TownQuestPlayerProgress state = pair.Value;
                if (!CanReceiveProgress(state)) continue;

                TownQuest quest = TownQuestManager.GetQuest(pair.Key);
                if (quest == null) continue;
                if (quest.Type != type) continue;

                bool matchesPrimary = TargetPrefabMatches(quest.TargetPrefab, targetPrefab);
                // One prefab can match both objectives of a quest. Both counters then advance by
                // the same amount, but the quest still adds one to updates.
                bool matchesSecond = quest.HasSecondObjective && TargetPrefabMatches(quest.SecondTargetPrefab, targetPrefab);

                if (!matchesPrimary && !matchesSecond) continue;

                int oldPrimary = state.CurrentAmount;
                int oldSecond = state.SecondCurrentAmount;
                bool wasCompleted = state.Completed;

                if (matchesPrimary)
                {
                    state.AddPrimaryProgress(amount, quest.RequiredAmount, quest.HasSecondObjective, quest.SecondRequiredAmount);
                }

                if (matchesSecond)
                {
                    state.AddSecondProgress(amount, quest.RequiredAmount, quest.SecondRequiredAmount);
                }

                // Neither counter moved, for example because the objective was already full, so
                // this quest is not counted.
                if (state.CurrentAmount == oldPrimary && state.SecondCurrentAmount == oldSecond)
                {
                    continue;
                }

                updates++;

                if (!wasCompleted && state.Completed)
                {
                    NotifyQuestCompleted(quest);
                }
            }

            // Persistence is notified once per call, not once per changed quest.
            if (updates > 0)
            {
                TownQuestPersistence.NotifyProgressChanged();
            }

            return updates;
        }

        /// <summary>
        /// The configured value may list several prefabs separated by '|', ',' or ';'. For example,
        /// "Boar, Deer;Neck" splits into "Boar", " Deer" and "Neck", and the trimmed "Deer" matches
        /// " deer " ignoring case.
        /// </summary>
        private static bool TargetPrefabMatches(string configuredTargets, string eventPrefab)
        {
            if (string.IsNullOrWhiteSpace(configuredTargets) || string.IsNullOrWhiteSpace(eventPrefab))
            {
                return false;
            }

            string normalizedEvent = eventPrefab.Trim();
            string[] tokens = configuredTargets.Split(new[] { '|', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string token in tokens)
            {
                if (string.Equals(token.Trim(), normalizedEvent, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only an accepted, incomplete, unclaimed entry can take progress. Both AddProgress
        /// overloads use this gate.
        /// </summary>
        private static bool CanReceiveProgress(TownQuestPlayerProgress state)
        {
            if (state == null) return false;
            if (!state.Accepted) return false;
            if (state.Completed) return false;
            if (state.RewardClaimed) return false;
            return true;
        }

        private static void NotifyQuestCompleted(TownQuest quest)
        {
            PlayQuestCompleteVfx();
            // The title and a second line pointing back to the Quest Board are shown together in
            // one message.
            ShowCenterMessageSafe(Player.m_localPlayer, "Quest Complete: " + quest.Title + "\nReturn to the Quest Board");
        }

        /// <summary>
        /// Finds Character.Message by reflection and calls it as a center message,
        /// filling any parameters after the first two with defaults.
        /// </summary>
        private static void ShowCenterMessageSafe(Player player, string message)
        {
            if (player == null) return;
            if (string.IsNullOrWhiteSpace(message)) return;

            try
            {
                var method = typeof(Character)
                    .GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .FirstOrDefault(m =>
                    {
                        if (!string.Equals(m.Name, "Message", StringComparison.Ordinal)) return false;
                        var ps = m.GetParameters();
                        // Takes the first method named Message whose first two parameters are a
                        // MessageHud.MessageType and a string. Methods with fewer parameters are
                        // ignored.
                        return ps.Length >= 2 && ps[0].ParameterType == typeof(MessageHud.MessageType) && ps[1].ParameterType == typeof(string);
                    });

                if (method == null)
                {
                    Debug.LogWarning("[TownQuestBoard] Could not find current Character.Message method.");
                    return;
                }

                var parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                args[0] = MessageHud.MessageType.Center;
                args[1] = message;

                // Fill any remaining params with defaults (bool/int/etc.)
                for (int i = 2; i < parameters.Length; i++)
                {
                    // Parameters without a declared default get the zero value of their type if it
                    // is a value type, and null otherwise.
                    var p = parameters[i];

                    if (p.HasDefaultValue)
                    {
                        args[i] = p.DefaultValue;
                        continue;
                    }

                    // Otherwise, construct something safe.
                    args[i] = p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
                }

                method.Invoke(player, args);
            }
            catch (System.Exception ex)
            {
                // A failure in the lookup or the invoke is only logged. This keeps quest
                // completion from throwing out of the progress call.
                Debug.LogWarning("[TownQuestBoard] Failed to show quest-complete message: " + ex.Message);
            }
        }

        private static void PlayQuestCompleteVfx()
        {
            Player player = Player.m_localPlayer;
            if (player == null) return;
            if (ZNetScene.instance == null) return;

            // The effect prefab is looked up by name in ZNetScene. If it is missing, a warning is
            // logged and only the effect is skipped, because NotifyQuestCompleted still shows the
            // message.
            GameObject vfxPrefab = ZNetScene.instance.GetPrefab("fx_tombstone_questfinisygg");
            if (vfxPrefab == null)
            {
                Debug.LogWarning("[TownQuestBoard] Quest completion VFX prefab 'fx_tombstone_questfinisygg' was not found.");
                return;
            }

            // Spawns the effect 0.15 units above the player's feet with no rotation.
            Vector3 pos = player.transform.position + (Vector3.up * 0.15f);
            GameObject.Instantiate(vfxPrefab, pos, Quaternion.identity);
        }

        public static TownQuestPlayerProgress GetProgress(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            if (string.IsNullOrWhiteSpace(questId)) return null;
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state)) return null;

            return state.Clone();
        }

        public static List<TownQuestPlayerProgress> GetAcceptedQuests()
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            // Includes completed and claimed entries as long as Accepted is still set.
            return Progress.Values.Where(x => x.Accepted).Select(x => x.Clone()).ToList();
        }

        public static bool IsAccepted(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state)) return false;
            return state.Accepted;
        }

        public static bool IsCompleted(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state)) return false;
            // A completed flag counts only while the quest is also accepted.
            return state.Accepted && state.Completed;
        }

        public static bool CanClaim(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state)) return false;
            return state.Accepted && state.Completed && !state.RewardClaimed;
        }

        public static bool MarkRewardClaimed(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            if (!Progress.TryGetValue(questId, out TownQuestPlayerProgress state)) return false;

            // The entry decides whether claiming succeeds, and persistence is notified only when
            // it does.
            bool claimed = state.MarkRewardClaimed();
            if (claimed)
            {
                TownQuestPersistence.NotifyProgressChanged();
            }

            return claimed;
        }

        /// <summary>
        /// Raw amount/required display.
        /// </summary>
        public static string GetStatusText(string questId)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            // Status checks run in order: an unknown quest gives "Unavailable", a missing or
            // unaccepted entry gives "Available", then "Claimed", then "Complete". A quest needing
            // 10 and 5 with progress 3 and 5 shows "3/10 | 5/5", and a single objective shows "3 /
            // 10".
            TownQuest quest = TownQuestManager.GetQuest(questId);
            if (quest == null) return "Unavailable";

            TownQuestPlayerProgress state = GetProgress(questId);
            if (state == null || !state.Accepted)
            {
                return "Available";
            }

            if (state.RewardClaimed) return "Claimed";
            if (state.Completed) return "Complete";

            if (quest.HasSecondObjective)
            {
                return $"{state.CurrentAmount}/{quest.RequiredAmount} | {state.SecondCurrentAmount}/{quest.SecondRequiredAmount}";
            }

            return $"{state.CurrentAmount} / {quest.RequiredAmount}";
        }

        public static void ResetAll()
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();
            Progress.Clear();
            // Also resets the kill patch's counted deaths, so both stores are cleared together
            // before the change is persisted.
            TownQuestKillPatch.ResetCountedDeaths();
            TownQuestPersistence.NotifyProgressChanged();
        }

        internal static List<TownQuestPlayerProgress> ExportPersistedProgress()
        {
            // Skips the load check, so it returns whatever is currently in memory.
            return Progress.Values.Select(x => x.Clone()).ToList();
        }

        internal static void ImportPersistedProgress(IEnumerable<TownQuestPlayerProgress> entries)
        {
            // The dictionary is cleared first, so null input leaves no progress. Entries with a
            // blank id or an unknown quest are dropped, and a later duplicate id, ignoring case,
            // overwrites an earlier one.
            Progress.Clear();

            if (entries == null) return;

            foreach (var entry in entries)
            {
                if (entry == null || string.IsNullOrWhiteSpace(entry.QuestId))
                {
                    continue;
                }

                TownQuest quest = TownQuestManager.GetQuest(entry.QuestId);
                if (quest == null)
                {
                    continue;
                }

                Progress[entry.QuestId] = entry.Clone();
            }
        }
    }
}
