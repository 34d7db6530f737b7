/*
 * Checks the quest board that interacting with Golden_Dragon_Selririo opens: its first page,
 * accepting and cancelling a quest, the setting that turns the board off, and that attack input is
 * kept from the player while the board is open. Game.UseDragon returns a game with the dragon
 * already used, after any extra command lines given to it. Game.Line frames a label as a whole
 * line of output, and quest state is read straight from TownQuestPlayerManager and
 * TownQuestPersistence.
 */
using System;
using UnityEngine;
using WelveNor.TownQuests;
using Xunit;

namespace WelveNor.Tests
{
    public class QuestBoardTests
    {
        private const string DeerHunter = "town_meadows_deer_hunter";

        [Fact]
        public void UsingTheDragonOpensTheBoardOnTheThreeMeadowsQuests()
        {
            string shown = Game.UseDragon().Output.ToString();

            Assert.Contains("Nugget's Quest Board", shown);
            Assert.Contains(Game.Line("QUEST BOARD"), shown);
            Assert.Contains(Game.Line("MEADOWS"), shown);
            Assert.Contains(Game.Line("Deer Hunter"), shown);
            Assert.Contains(Game.Line("Flint Gatherer"), shown);
            Assert.Contains(Game.Line("Berry Forager"), shown);
        }

        [Fact]
        public void AnAcceptedQuestCancelledThroughThePopupIsNotAcceptedAndOnCooldown()
        {
            Game game = Game.UseDragon();
            game.Run("click \"Deer Hunter\"");
            Assert.True(TownQuestPlayerManager.IsAccepted(DeerHunter));

            // Cancelling takes two clicks: the mission button, then the confirmation.
            game.Run("click \"CANCEL MISSION\"", "click \"YES, CANCEL\"", "show");

            string shown = game.Output.ToString();
            Assert.Contains("Message Center: Quest Accepted: Deer Hunter", shown);
            Assert.Contains("Message Center: Mission Cancelled: Deer Hunter", shown);
            Assert.Contains("READY IN", shown);
            Assert.False(TownQuestPlayerManager.IsAccepted(DeerHunter));
            // The remaining cooldown is in seconds. The range 82800 to 86400 allows for time
            // passed since the cancel, so the cooldown is one day counted from the cancel.
            Assert.InRange(TownQuestPersistence.GetCooldownRemaining(DeerHunter), 23 * 3600, 24 * 3600);
        }

        [Fact]
        public void WithTheBoardSettingOffTheDragonDoesNotOpenIt()
        {
            // The set line runs before the dragon is used, so the board is already off when the
            // interact happens.
            string shown = Game.UseDragon("set \"10 - Quest Board - General\" \"01 - Nugget Quest Board\" false").Output.ToString();

            Assert.False(TownQuestBoardUI.IsOpen);
            Assert.DoesNotContain("Nugget's Quest Board", shown);
            Assert.DoesNotContain(Game.Line("QUEST BOARD"), shown);
        }

        [Fact]
        public void WhileTheBoardIsOpenAnAttackPressDoesNotReachThePlayer()
        {
            var game = new Game();
            Player player = Player.m_localPlayer;
            // With nothing open, one Mouse0 press and a frame start exactly one attack, which is
            // the baseline for the counts below.
            game.Run("key Mouse0", "frames 1");
            Assert.Equal(1, player.m_attacksStarted);

            game.Run("place Toski_campNoTree", "interact Golden_Dragon_Selririo", "key Mouse0", "frames 1");
            Assert.True(TownQuestBoardUI.IsOpen);
            // The count stays at 1 because the open board keeps the press from the player.
            Assert.Equal(1, player.m_attacksStarted);

            // Closing with X lets the next press through, giving 2, so the blocking ends with the
            // board.
            game.Run("click X", "key Mouse0", "frames 1");
            Assert.Equal(2, player.m_attacksStarted);
        }
    }
}
