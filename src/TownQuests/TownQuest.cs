namespace WelveNor.TownQuests
{
    /// <summary>
    /// One quest definition on the board. The members are fields, because the board's overrides
    /// write them by name through reflection with values of exactly these types.
    /// </summary>
    public class TownQuest
    {
        public string QuestId;
        public string Title;
        public string Description;
        public TownQuestType Type;
        public string TargetPrefab;
        public int RequiredAmount;
        /// <summary>
        /// Empty for a quest with a single objective.
        /// </summary>
        public string SecondTargetPrefab;
        public int SecondRequiredAmount;
        public string RewardPrefab;
        public int RewardAmount;
        public int BoardSlot;

        public TownQuest(
            string questId,
            string title,
            string description,
            TownQuestType questType,
            string targetPrefab,
            int requiredAmount,
            string rewardPrefab,
            int rewardAmount,
            int boardSlot,
            string secondTargetPrefab = "",
            int secondRequiredAmount = 0)
        {
            QuestId = questId ?? "";
            Title = title ?? "";
            Description = description ?? "";
            Type = questType;
            TargetPrefab = targetPrefab ?? "";
            RequiredAmount = requiredAmount;
            SecondTargetPrefab = secondTargetPrefab ?? "";
            SecondRequiredAmount = secondRequiredAmount;
            RewardPrefab = rewardPrefab ?? "";
            RewardAmount = rewardAmount;
            BoardSlot = boardSlot;
        }

        /// <summary>
        /// A second objective counts only when it names a target and needs at least one of it.
        /// </summary>
        public bool HasSecondObjective =>
            !string.IsNullOrWhiteSpace(SecondTargetPrefab) && SecondRequiredAmount > 0;

        /// <summary>
        /// A quest needs an id, a title, a target and an amount above zero to be completable.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(QuestId)
                && !string.IsNullOrWhiteSpace(Title)
                && !string.IsNullOrWhiteSpace(TargetPrefab)
                && RequiredAmount > 0;
        }

        /// <summary>
        /// Every member is a string, number or enum, so a shallow copy is independent of the
        /// original.
        /// </summary>
        public TownQuest Clone()
        {
            return (TownQuest)MemberwiseClone();
        }
    }
}
