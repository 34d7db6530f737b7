/*
 * Checks which audio group music and spawned sounds play in, and which shader a spawned creature's
 * material reports. Each test drives a fresh Game with command lines and reads back only the text
 * those lines printed. Placing the Toski camp hands music to the camp's own sound, and moving away
 * gives the meadows track back.
 */
using Xunit;

namespace WelveNor.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// Clearing the captured output first means the returned text holds only what these lines
        /// printed, so text printed earlier by the same game cannot satisfy or spoil a later check.
        /// </summary>
        private static string Look(Game game, params string[] lines)
        {
            game.Output.GetStringBuilder().Clear();
            game.Run(lines);
            return game.Output.ToString();
        }

        [Fact]
        public void InsideTheToskiCampItsMusicPlaysInTheMusicGroupAndTheGamesMusicStops()
        {
            var game = new Game();
            Assert.Contains("Music meadows, playing", Look(game, "music"));

            // DoesNotContain covers both music reports, so the meadows track must already be gone
            // right after the place line, not only after the frame.
            string inside = Look(game, "place Toski_campNoTree", "music", "frames 1", "music", "sounds Toski_campNoTree");
            Assert.Contains("Music none, stopped, queued none", inside);
            Assert.DoesNotContain("Music meadows", inside);
            Assert.Contains("group Music, playing", inside);

            // Moving to 0 0 100 and letting two frames pass brings the meadows track back, so
            // leaving the camp undoes the stop.
            Assert.Contains("Music meadows, playing", Look(game, "goto 0 0 100", "frames 2", "music"));
        }

        [Fact]
        public void SpawnedSnowBearAndToskiSoundPlayInTheGamesSfxGroup()
        {
            var game = new Game();
            string sounds = Look(game, "spawn Bear_Snow_Adult_Selririo", "spawn sfx_toski_talk_Hello", "sounds Bear_Snow_Adult_Selririo", "sounds sfx_toski_talk_Hello");
            Assert.Contains("Sound Bear_Snow_Adult_Selririo(Clone): group SFX", sounds);
            Assert.Contains("Sound sfx_toski_talk_Hello(Clone): group SFX", sounds);
        }

        [Fact]
        public void SpawnedSnowBearDrawsWithTheGamesWorkingShader()
        {
            var game = new Game();
            Assert.Contains("BearSnow_mat, shader Custom/Creature (working)", Look(game, "spawn Bear_Snow_Adult_Selririo", "materials Bear_Snow_Adult_Selririo"));
        }
    }
}
