/*
 * Checks that quest progress and cooldowns are saved per character and world and read back in the
 * next run. The next run is a new Game on the same config path. The helper leaves Ann with a Deer
 * Hunter cooldown and Flint Gatherer accepted at 3 flint. The save file is named from character
 * name, id and world. Each test takes its world id from the clock so that no two tests share a
 * save file. The save folder is read through reflection on a private static field.
 */
using System;
using System.IO;
using System.Reflection;
using WelveNor.TownQuests;
using Xunit;

namespace WelveNor.Tests
{
    public class QuestSaveTests
    {
        private const string DeerHunter = "town_meadows_deer_hunter";
        private const string FlintGatherer = "town_meadows_flint_gatherer";

        /// <summary>In a world of its own, Ann (id 7) cancels Deer Hunter (a cooldown), accepts Flint Gatherer and picks up 3 flint.</summary>
        private static Game AnnWithAQuestAndACooldown(long world, string? configPath = null)
        {
            var game = new Game(configPath);
            game.Run($"world {world}", "character Ann 7", "place Toski_campNoTree", "interact Golden_Dragon_Selririo", "click \"Deer Hunter\"",
                "click \"CANCEL MISSION\"", "click \"YES, CANCEL\"", "click \"Flint Gatherer\"", "give Flint 3", "click X", "show");
            return game;
        }

        // The save folder is fixed at its first use in a process: here, in the first test's config folder.
        private static string SaveFolder =>
            (string)typeof(TownQuestPersistence).GetField("SaveDirectory", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;

        [Fact]
        public void InTheNextRunTheCharactersQuestCountAndCooldownAreBackButNotForAnotherCharacter()
        {
            // A world id from the clock gives this test a save file no other test uses.
            long world = DateTime.UtcNow.Ticks;
            // The first Game only writes Ann's save; the second, on the same config path, is the
            // run that reads it.
            var next = new Game(AnnWithAQuestAndACooldown(world).ConfigPath);
            // Bob in the same world gets none of Ann's quests or cooldowns.
            next.Run($"world {world}", "character Bob 8");
            Assert.False(TownQuestPlayerManager.IsAccepted(FlintGatherer));
            Assert.Equal(0, TownQuestPersistence.GetCooldownRemaining(DeerHunter));

            next.Run("character Ann 7");
            Assert.True(TownQuestPlayerManager.IsAccepted(FlintGatherer));
            Assert.Equal(3, TownQuestPlayerManager.GetProgress(FlintGatherer).CurrentAmount);
            Assert.InRange(TownQuestPersistence.GetCooldownRemaining(DeerHunter), 23 * 3600, 24 * 3600);
        }

        [Fact]
        public void RaisingTheResetVersionClearsTheQuestsAndCooldownsAndSavesTheNewVersion()
        {
            long world = DateTime.UtcNow.Ticks;
            Game game = AnnWithAQuestAndACooldown(world);
            // Three frames after the version is raised to 2, quests and cooldowns are gone.
            game.Run("set \"10 - Quest Board - General\" \"03 - Quest Reset Version\" 2", "frames 3", "show");
            Assert.Contains("Message Center: Quest Board progress has been reset.", game.Output.ToString());
            Assert.False(TownQuestPlayerManager.IsAccepted(FlintGatherer));
            Assert.Equal(0, TownQuestPersistence.GetCooldownRemaining(DeerHunter));

            string saved = File.ReadAllText(Path.Combine(SaveFolder, $"Ann_7_World_{world}.tqsave"));
            Assert.Contains("RESETVERSION|2", saved);
            // After the reset the file keeps the version record and no progress or cooldown
            // records.
            Assert.DoesNotContain("PROGRESS|", saved);
            Assert.DoesNotContain("COOLDOWN|", saved);
        }

        [Fact]
        public void ASaveThatCannotBeReadIsNotOverwritten()
        {
            long world = DateTime.UtcNow.Ticks;
            var next = new Game(AnnWithAQuestAndACooldown(world).ConfigPath);
            string path = Path.Combine(SaveFolder, $"Ann_7_World_{world}.tqsave");
            // FileShare.None holds the save open so that no one else can read or write it while
            // these lines run.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                next.Run($"world {world}", "character Ann 7", "place Toski_campNoTree", "interact Golden_Dragon_Selririo", "click \"Deer Hunter\"");
            // The new quest is accepted in memory even though the save could not be read.
            Assert.True(TownQuestPlayerManager.IsAccepted(DeerHunter));
            string saved = File.ReadAllText(path);
            // Once the lock ends, the file still holds the first run's cooldown and progress
            // records, so the unread save was kept rather than replaced.
            Assert.Contains("COOLDOWN|", saved);
            Assert.Contains("|3|0|1|0|0|", saved);
        }

        [Fact]
        public void TheBoardLeftOnABiomeAnotherCharacterUnlockedReopensLockedForThisOne()
        {
            var game = new Game();
            // Ann holds the trophy, so her board can turn to the next page with ">". The board is
            // closed on that page before Bob takes over.
            game.Run($"world {DateTime.UtcNow.Ticks}", "character Ann 7", "give TrophyEikthyr 1", "frames 3", "place Toski_campNoTree",
                "interact Golden_Dragon_Selririo", "click \">\"", "show", "click X", "character Bob 8");
            Assert.Contains("Corewood Cutter", game.Output.ToString());

            // Marking the output length limits the checks to what Bob's opening prints.
            int bob = game.Output.ToString().Length;
            game.Run("interact Golden_Dragon_Selririo", "show");
            // Bob sees the lock on that page instead of Ann's unlocked quest.
            Assert.Contains("DEFEAT EIKTHYR", game.Output.ToString().Substring(bob));
            Assert.DoesNotContain("Corewood Cutter", game.Output.ToString().Substring(bob));
            // The board keeps its page for the next opening, also in the next test's world.
            game.Run("click \"<\"");
        }
    }
}
