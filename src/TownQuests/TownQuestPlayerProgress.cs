/*
 * Holds one character's state for one quest: acceptance, counts toward a primary and an optional
 * second objective, completion and reward flags, and UTC tick timestamps. Counts change only while
 * the quest is accepted and not yet completed or claimed. Each count is capped at its required
 * amount, and completion is set once both objectives reach their targets.
 */
using System;

namespace WelveNor.TownQuests
{
    [Serializable]
    public class TownQuestPlayerProgress
    {
        public string QuestId = "";

        public int CurrentAmount = 0;

        public int SecondCurrentAmount = 0;

        public bool Accepted = false;

        public bool Completed = false;

        public bool RewardClaimed = false;

        /// <summary>
        /// DateTime.UtcNow.Ticks at acceptance, in 100-nanosecond units, or 0 while the quest is
        /// not accepted.
        /// </summary>
        public long AcceptedAtTicks = 0;

        public long CompletedAtTicks = 0;

        public TownQuestPlayerProgress()
        {
        }

        public TownQuestPlayerProgress(string questId)
        {
            QuestId = questId ?? "";
        }

        /// <summary>
        /// Accepting a quest that is already accepted changes nothing, so existing progress is not
        /// wiped. Otherwise all counters, flags and timestamps start fresh.
        /// </summary>
        public void Accept()
        {
            if (Accepted)
            {
                return;
            }

            Accepted = true;
            CurrentAmount = 0;
            SecondCurrentAmount = 0;
            Completed = false;
            RewardClaimed = false;
            AcceptedAtTicks = DateTime.UtcNow.Ticks;
            CompletedAtTicks = 0;
        }

        /// <summary>
        /// Single-objective form: the quest completes as soon as the primary count reaches
        /// requiredAmount.
        /// </summary>
        public void AddProgress(
            int amount,
            int requiredAmount
        )
        {
            AddPrimaryProgress(
                amount,
                requiredAmount,
                false,
                0
            );
        }

        public void AddPrimaryProgress(
            int amount,
            int requiredAmount,
            bool hasSecondObjective,
            int secondRequiredAmount
        )
        {
            // Zero or negative amounts and non-positive targets are ignored, as is any progress on
            // a quest that is not accepted, already completed or already claimed.
            if (
                !Accepted ||
                Completed ||
                RewardClaimed ||
                amount <= 0 ||
                requiredAmount <= 0
            )
            {
                return;
            }

            CurrentAmount += amount;

            // Example: with a requirement of 5, a current count of 4 and an added 3, the sum of 7
            // is capped to 5 before completion is checked.
            if (CurrentAmount > requiredAmount)
            {
                CurrentAmount = requiredAmount;
            }

            EvaluateCompletion(
                requiredAmount,
                hasSecondObjective,
                secondRequiredAmount
            );
        }

        public void AddSecondProgress(
            int amount,
            int requiredAmount,
            int secondRequiredAmount
        )
        {
            if (
                !Accepted ||
                Completed ||
                RewardClaimed ||
                amount <= 0 ||
                secondRequiredAmount <= 0
            )
            {
                return;
            }

            SecondCurrentAmount += amount;

            if (
                SecondCurrentAmount >
                secondRequiredAmount
            )
            {
                SecondCurrentAmount =
                    secondRequiredAmount;
            }

            // The second objective always counts here, but completion still also needs the primary
            // count to reach requiredAmount.
            EvaluateCompletion(
                requiredAmount,
                true,
                secondRequiredAmount
            );
        }

        private void EvaluateCompletion(
            int requiredAmount,
            bool hasSecondObjective,
            int secondRequiredAmount
        )
        {
            bool primaryDone =
                CurrentAmount >= requiredAmount;

            bool secondDone =
                !hasSecondObjective ||
                SecondCurrentAmount
                    >= secondRequiredAmount;

            // This method only ever sets Completed and never clears it, so CompletedAtTicks keeps
            // the time of the first completion.
            if (
                primaryDone &&
                secondDone &&
                !Completed
            )
            {
                Completed = true;
                CompletedAtTicks =
                    DateTime.UtcNow.Ticks;
            }
        }

        /// <summary>
        /// Returns true only for the first claim on an accepted, completed quest. Later calls
        /// return false, so callers can use the result to give the reward once.
        /// </summary>
        public bool MarkRewardClaimed()
        {
            if (
                !Accepted ||
                !Completed ||
                RewardClaimed
            )
            {
                return false;
            }

            RewardClaimed = true;

            return true;
        }

        /// <summary>
        /// Keeps QuestId and clears everything else, returning the entry to the not-accepted state.
        /// </summary>
        public void Reset()
        {
            CurrentAmount = 0;
            SecondCurrentAmount = 0;
            Accepted = false;
            Completed = false;
            RewardClaimed = false;
            AcceptedAtTicks = 0;
            CompletedAtTicks = 0;
        }

        /// <summary>
        /// Copies each field. Every field is a value type or a string, so later changes to the copy
        /// never affect this instance.
        /// </summary>
        public TownQuestPlayerProgress Clone()
        {
            return new TownQuestPlayerProgress
            {
                QuestId = QuestId,
                CurrentAmount = CurrentAmount,
                SecondCurrentAmount =
                    SecondCurrentAmount,
                Accepted = Accepted,
                Completed = Completed,
                RewardClaimed = RewardClaimed,
                AcceptedAtTicks =
                    AcceptedAtTicks,
                CompletedAtTicks =
                    CompletedAtTicks
            };
        }
    }
}
