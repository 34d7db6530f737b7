// Test helper: starts the plug-in as the host does, in a fresh config folder, and keeps the
// tests in one collection without parallelization (the plug-in keeps static state).
using System;
using System.IO;
using System.Reflection;
using WelveNor.Host;
using WelveNor.TownQuests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelveNor.Tests
{
    public sealed class Game
    {
        public readonly StringWriter Output = new();
        public readonly Session Host;
        public readonly string ConfigPath;

        public Game(string? configPath = null)
        {
            ConfigPath = configPath ?? Path.Combine(Path.GetTempPath(), "welvenor-test-" + Guid.NewGuid().ToString("N"));
            // A game starts the plug-in once per process; tests start it again and again, so the
            // quest settings' once-only hook and quest list are cleared for each start.
            typeof(TownQuestConfigRefresh).GetField("_registered", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
            typeof(TownQuestManager).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
            Host = new Session(Output);
            Host.Start(ConfigPath);
        }

        public void Run(params string[] lines)
        {
            foreach (string line in lines) Host.Execute(line);
        }

        /// <summary>
        /// Starts the game in a world of its own (quest state is kept per character and world), with
        /// a player id the kill credit can name, runs the given commands, then places a Toski camp.
        /// </summary>
        public static Game InNewWorld(params string[] before)
        {
            var game = new Game();
            ZNet.m_worldUid = DateTime.UtcNow.Ticks;
            Player.m_localPlayer.m_playerID = 1;
            game.Run(before);
            game.Run("place Toski_campNoTree");
            return game;
        }

        /// <summary>As InNewWorld, then the player uses the camp's dragon and looks at what opened.</summary>
        public static Game UseDragon(params string[] before)
        {
            Game game = InNewWorld(before);
            game.Run("interact Golden_Dragon_Selririo", "show");
            return game;
        }

        /// <summary>A line of the host's output as `show` prints it.</summary>
        public static string Line(string text) => "  " + text + Environment.NewLine;
    }
}
