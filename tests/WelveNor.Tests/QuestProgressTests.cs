/*
 * Checks how meadows quest progress is counted and claimed: gathered items, kill credit tied to
 * the player's last hit, kills credited across peers, and a biome page unlocked by a trophy. Each
 * test starts from Game.InNewWorld, drives the board with click lines, then reads progress from
 * TownQuestPlayerManager and the local player's inventory. A claim takes the quest's items from
 * the inventory before it gives the reward.
 */
using System;
using UnityEngine;
using WelveNor.TownQuests;
using Xunit;

namespace WelveNor.Tests
{
    public class QuestProgressTests
    {
        private const string DeerHunter = "town_meadows_deer_hunter";
        private const string FlintGatherer = "town_meadows_flint_gatherer";

        // The board keeps its view for the process, so a test that turns to the overview (its cards
        // label the claim) turns back.

        private static Inventory Inventory => Player.m_localPlayer.GetInventory();

        /// <summary>
        /// Reads the count for whichever player is local when called, so after a "client 2" or
        /// "server" line it reads that peer's player.
        /// </summary>
        private static int Kills() => TownQuestPlayerManager.GetProgress(DeerHunter).CurrentAmount;

        [Fact]
        public void Picking25FlintCompletesFlintGathererAndClaimingTakesTheFlintForTheCoins()
        {
            Game game = Game.InNewWorld();
            // The final BIOME VIEW click turns the board back, as the note above requires.
            game.Run("interact Golden_Dragon_Selririo", "click \"Flint Gatherer\"", "give Flint 25", "click OVERVIEW", "click \"CLAIM REWARD\"", "show", "click \"BIOME VIEW\"");

            string shown = game.Output.ToString();
            Assert.Contains("Message Center: Quest Complete: Flint Gatherer", shown);
            Assert.NotNull(GameObject.Find("fx_tombstone_questfinisygg(Clone)"));
            Assert.Contains("Message Center: Received 50x Coins", shown);
            Assert.NotNull(GameObject.Find("sfx_coins_pile_destroyed(Clone)"));
            // Claiming took all 25 flint and gave 50 coins, both counted by the items' name
            // tokens.
            Assert.Equal(0, Inventory.CountItems("$item_flint"));
            Assert.Equal(50, Inventory.CountItems("$item_coins"));
            Assert.True(TownQuestPlayerManager.GetProgress(FlintGatherer).RewardClaimed);
        }

        [Fact]
        public void ClaimingAGatherQuestWithoutItsItemsIsRefusedAndTakesNothing()
        {
            Game game = Game.InNewWorld();
            // Dropping 5 leaves 20, under the 25 the quest needs. The claim is refused even though
            // picking up 25 had completed the quest.
            game.Run("interact Golden_Dragon_Selririo", "click \"Flint Gatherer\"", "give Flint 25", "drop Flint 5", "click OVERVIEW", "click \"CLAIM REWARD\"", "show", "click \"BIOME VIEW\"");

            Assert.Contains("Message Center: You need 25x Flint to turn in this quest", game.Output.ToString());
            Assert.Equal(20, Inventory.CountItems("$item_flint"));
            Assert.Equal(0, Inventory.CountItems("$item_coins"));
            // The quest can still be claimed, so a refused claim neither spends it nor undoes its
            // completion.
            Assert.True(TownQuestPlayerManager.CanClaim(FlintGatherer));
        }

        [Fact]
        public void ADeerKilledByThePlayerCountsButNotOneDying31SecondsAfterThePlayersLastHit()
        {
            Game game = Game.InNewWorld();
            game.Run("interact Golden_Dragon_Selririo", "click \"Deer Hunter\"", "click X", "spawn Deer", "kill Deer");
            Assert.Equal(1, Kills());

            game.Run("spawn Deer");
            Character deer = GameObject.Find("Deer(Clone)").GetComponent<Character>();
            // Only this hit names the player, through the uid of the player's ZDO; the killing hit
            // below names no attacker.
            deer.Damage(new HitData { m_damage = 1f, m_attacker = Player.m_localPlayer.m_nview.GetZDO().m_uid });
            // Game time moves 31 seconds past the player's hit before the killing blow, which is
            // past the time the player's last hit still earns the kill.
            Frames.Seconds(31f);
            deer.Damage(new HitData { m_damage = 100f });
            game.Run("frames 1");

            // Unity's overloaded equality makes a destroyed object compare equal to null, which
            // proves the deer died.
            Assert.True(deer == null);
            Assert.Equal(1, Kills());
        }

        [Fact]
        public void AKillCreditedToThePlayerOfAnotherPeerReachesThatPeerAndCountsForThatPlayerOnly()
        {
            Game game = Game.InNewWorld();
            // Both peers accept Deer Hunter. The server spawns the deer, client 2 kills it, then
            // the server runs a frame.
            game.Run("interact Golden_Dragon_Selririo", "click \"Deer Hunter\"", "click X",
                "join 2", "interact Golden_Dragon_Selririo", "click \"Deer Hunter\"", "click X",
                "server", "spawn Deer", "client 2", "kill Deer", "server", "frames 1");
            Assert.Equal(0, Kills());

            game.Run("client 2");
            // Client 2's count is still 0 until one of its own frames delivers the credit.
            Assert.Equal(0, Kills());
            game.Run("frames 1", "show");
            Assert.Equal(1, Kills());
            Assert.Contains("Deer Hunter / Kill 10 Deers (1/10)", game.Output.ToString());

            game.Run("server");
            Assert.Equal(0, Kills());
        }

        [Fact]
        public void TrophyEikthyrInTheInventoryUnlocksTheBlackForestPageForGood()
        {
            Game game = Game.InNewWorld();
            // Three frames with the trophy held unlock the page. Removing everything and running
            // more frames shows the unlock stays without the trophy.
            game.Run("give TrophyEikthyr 1", "frames 3");
            Inventory.RemoveAll();
            game.Run("frames 3", "interact Golden_Dragon_Selririo", "click OVERVIEW", "show", "click \"BIOME VIEW\"");

            string shown = game.Output.ToString();
            // The message carries a literal newline, while board lines end in Environment.NewLine.
            Assert.Contains("Message Center: Quest Board Unlocked\nBlack Forest", shown);
            Assert.Contains("  Corewood Cutter" + Environment.NewLine, shown);
            Assert.DoesNotContain("DEFEAT EIKTHYR", shown);
            Assert.Contains("DEFEAT THE ELDER", shown);
        }
    }
}
