/*
 * Checks that values in a quest's own section change that quest. Required Amount sets both the
 * kill count and the card text, and Enabled decides whether the board offers the quest at all. The
 * reward prefab and amount take effect at claim time, even when they are changed while the board
 * is open. The section names carry their quotes so they drop straight into set lines.
 */
using System;
using WelveNor.TownQuests;
using Xunit;

namespace WelveNor.Tests
{
    /// <summary>Each quest's settings section shapes the quest.</summary>
    public class QuestSettingsTests
    {
        /// <summary>
        /// The quotes belong to the constant so a section name with spaces stays one argument of
        /// set.
        /// </summary>
        private const string DeerHunterSection = "\"11 - Quest - Meadows - Deer Hunter\"";
        private const string FlintGathererSection = "\"12 - Quest - Meadows - Flint Gatherer\"";

        [Fact]
        public void WithDeerHunterSetToTwoTwoDeerKillsCompleteItAndItsCardSaysSo()
        {
            Game game = Game.UseDragon($"set {DeerHunterSection} \"02 - Required Amount\" 2");
            game.Run("click \"Deer Hunter\"", "click X", "spawn Deer", "kill Deer");
            // One kill of the two required leaves the quest open.
            Assert.False(TownQuestPlayerManager.IsCompleted("town_meadows_deer_hunter"));
            game.Run("spawn Deer", "kill Deer", "interact Golden_Dragon_Selririo", "click OVERVIEW", "show");

            string shown = game.Output.ToString();
            Assert.Contains(Game.Line("Kill 2 Deers"), shown);
            // Matched anywhere in the output, so any earlier board showing "0 / 2" meets it.
            Assert.Contains(Game.Line("0 / 2"), shown);
            Assert.Contains("Message Center: Quest Complete: Deer Hunter", shown);
            // Joining the lines means they must appear in this order, one after another, as a
            // single completed card.
            Assert.Contains(Game.Line("COMPLETED") + Game.Line("Deer Hunter") + Game.Line("Kill 2 Deers") + Game.Line("2 / 2") + Game.Line("CLAIM REWARD"), shown);
        }

        [Fact]
        public void WithFlintGathererDisabledItIsNotOffered()
        {
            string shown = Game.UseDragon($"set {FlintGathererSection} \"01 - Enabled\" false").Output.ToString();

            Assert.Contains(Game.Line("Deer Hunter"), shown);
            Assert.Contains(Game.Line("Berry Forager"), shown);
            Assert.DoesNotContain(Game.Line("Flint Gatherer"), shown);
        }

        [Fact]
        public void ARewardSettingChangedWhileTheBoardIsOpenIsWhatClaimingGives()
        {
            Game game = Game.UseDragon($"set {DeerHunterSection} \"02 - Required Amount\" 1");
            // Flint Gatherer is off while the board is open and when it is opened again, then on.
            game.Run($"set {FlintGathererSection} \"01 - Enabled\" false");
            // Reopening the board while Flint Gatherer is off gives a board built without it.
            game.Run("click \"Deer Hunter\"", "click X", "spawn Deer", "kill Deer", "interact Golden_Dragon_Selririo");
            game.Run($"set {FlintGathererSection} \"01 - Enabled\" true");
            // GetStringBuilder().Length equals the text length, so only the board shown after
            // re-enabling is checked.
            int mark = game.Output.GetStringBuilder().Length;
            game.Run("show");
            Assert.Contains(Game.Line("Flint Gatherer"), game.Output.ToString().Substring(mark));
            // The reward is changed to 7 Flint while the board is open, and the claim gives
            // exactly that instead of coins.
            game.Run($"set {DeerHunterSection} \"03 - Reward Prefab\" Flint", $"set {DeerHunterSection} \"04 - Reward Amount\" 7",
                "click OVERVIEW", "show", "click \"CLAIM REWARD\"", "show");

            Inventory inventory = Player.m_localPlayer.GetInventory();
            Assert.Equal(7, inventory.CountItems("$item_flint"));
            Assert.Equal(0, inventory.CountItems("$item_coins"));
            string shown = game.Output.ToString();
            // The claim button followed by a line reading 7 shows that the card already showed the
            // new amount before the claim.
            Assert.Contains(Game.Line("CLAIM REWARD") + Game.Line("7"), shown);
            Assert.Contains("Message Center: Received 7x Flint", shown);
        }
    }
}
