/*
 * Checks that starting a Game writes the settings file and that an edit made to the file between
 * starts is the value Config holds at the next start, a new Game on the same config path.
 */
using System.IO;
using WelveNor.Registration;
using Xunit;

namespace WelveNor.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWritesSettingsAndAnEditedValueIsInForceAtTheNextStart()
        {
            var game = new Game();
            string text = File.ReadAllText(game.Host.ConfigFile);
            Assert.Contains("[02 - Trader Setup]", text);
            Assert.Contains("01 - Prefab Name = NPC_Squee_Selririo", text);

            File.WriteAllText(game.Host.ConfigFile, text.Replace("01 - Prefab Name = NPC_Squee_Selririo", "01 - Prefab Name = Boar"));
            new Game(game.ConfigPath);
            Assert.Equal("Boar", Config.ReverseTraderPrefabName.Value);
        }
    }
}
