using System;
using WelveNor.TownQuests;
using Xunit;

namespace WelveNor.Tests
{
    /// <summary>
    /// Each quest's settings section shapes the quest. Kills are counted through the progress call
    /// the kill credit makes (TownQuestPlayerManager.AddProgress), until the host can kill a Deer.
    /// </summary>
    public class QuestSettingsTests
    {
        private const string DeerHunterSection = "\"11 - Quest - Meadows - Deer Hunter\"";

        private static Game UseDragon(params string[] before)
        {
            var game = new Game();
            ZNet.m_worldUid = DateTime.UtcNow.Ticks;
            game.Run(before);
            game.Run("place Toski_campNoTree", "interact Golden_Dragon_Selririo", "show");
            return game;
        }

        private static string Line(string text) => "  " + text + Environment.NewLine;

        private static void KillDeer(int count)
        {
            for (int i = 0; i < count; i++) TownQuestPlayerManager.AddProgress(TownQuestType.Kill, "Deer");
        }

        [Fact]
        public void WithDeerHunterSetToTwoTwoDeerKillsCompleteItAndItsCardSaysSo()
        {
            Game game = UseDragon($"set {DeerHunterSection} \"02 - Required Amount\" 2");
            game.Run("click \"Deer Hunter\"");
            KillDeer(1);
            Assert.False(TownQuestPlayerManager.IsCompleted("town_meadows_deer_hunter"));
            KillDeer(1);
            game.Run("click OVERVIEW", "show");

            string shown = game.Output.ToString();
            Assert.Contains(Line("Kill 2 Deers"), shown);
            Assert.Contains(Line("0 / 2"), shown);
            Assert.Contains("Message Center: Quest Complete: Deer Hunter", shown);
            Assert.Contains(Line("COMPLETED") + Line("Deer Hunter") + Line("Kill 2 Deers") + Line("2 / 2") + Line("CLAIM REWARD"), shown);
        }

        [Fact]
        public void WithFlintGathererDisabledItIsNotOffered()
        {
            string shown = UseDragon("set \"12 - Quest - Meadows - Flint Gatherer\" \"01 - Enabled\" false").Output.ToString();

            Assert.Contains(Line("Deer Hunter"), shown);
            Assert.Contains(Line("Berry Forager"), shown);
            Assert.DoesNotContain(Line("Flint Gatherer"), shown);
        }

        [Fact]
        public void ARewardSettingChangedWhileTheBoardIsOpenIsWhatClaimingGives()
        {
            Game game = UseDragon($"set {DeerHunterSection} \"02 - Required Amount\" 1");
            game.Run("click \"Deer Hunter\"");
            KillDeer(1);
            game.Run($"set {DeerHunterSection} \"03 - Reward Prefab\" Flint", $"set {DeerHunterSection} \"04 - Reward Amount\" 7",
                "click OVERVIEW", "show", "click \"CLAIM REWARD\"", "show");

            Inventory inventory = Player.m_localPlayer.GetInventory();
            Assert.Equal(7, inventory.CountItems("$item_flint"));
            Assert.Equal(0, inventory.CountItems("$item_coins"));
            string shown = game.Output.ToString();
            Assert.Contains(Line("CLAIM REWARD") + Line("7"), shown);
            Assert.Contains("Message Center: Received 7x Flint", shown);
        }
    }
}
