namespace WelveNor.TownQuests
{
    /// <summary>
    /// What a quest asks for. Kill quests count creature deaths and Gather quests count items
    /// entering the local player's inventory; Craft and Deliver have no counting patch yet.
    /// </summary>
    public enum TownQuestType
    {
        Kill,
        Gather,
        Craft,
        Deliver
    }
}
