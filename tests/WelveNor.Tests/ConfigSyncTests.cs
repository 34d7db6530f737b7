/*
 * Checks how the Quest Reset Version setting moves between a server and a joined client inside one
 * Game that switches peers with "client 2" and "server" lines. While joined, the client's active
 * value is the server's and its own value is kept aside; "leave" brings the kept value back. Sets
 * made on the joined client change only the kept value, and an unparsable one is logged and
 * dropped. A higher server version reached by joining resets the client's quest progress.
 */
using System;
using WelveNor.Registration;
using WelveNor.TownQuests;
using Xunit;

namespace WelveNor.Tests
{
    public class ConfigSyncTests
    {
        /// <summary>
        /// The trailing space lets a test append the value, and the quotes keep each spaced section
        /// and key name as one argument.
        /// </summary>
        private const string SetResetVersion = "set \"10 - Quest Board - General\" \"03 - Quest Reset Version\" ";

        /// <summary>Client 2 has its own Quest Reset Version 1, the server 3; client 2 joins and a frame delivers the server's values.</summary>
        private static Game JoinedClient()
        {
            var game = new Game();
            // Each set applies to the peer selected last, so client 2 gets 1 and the server 3
            // before the join.
            game.Run("client 2", SetResetVersion + "1", "server", SetResetVersion + "3", "join 2", "frames 1");
            return game;
        }

        [Fact]
        public void AJoiningClientGetsTheServersValueAndItsOwnComesBackWhenItLeaves()
        {
            Game game = JoinedClient();
            // The value is read through the type, so it shows whichever value is active after the
            // last Run.
            Assert.Equal(3, Config.QuestResetVersion.Value);

            game.Run("leave");
            Assert.Equal(1, Config.QuestResetVersion.Value);
        }

        [Fact]
        public void AChangeOnTheServerReachesTheJoinedClientWhoseOwnValueStaysInItsFile()
        {
            Game game = JoinedClient();
            // The server's 7 shows on the client only after switching to it and running a frame.
            // Because leave still gives 1, the synced value never replaced the client's own.
            game.Run("server", SetResetVersion + "7", "client 2", "frames 1");
            Assert.Equal(7, Config.QuestResetVersion.Value);

            game.Run("leave");
            Assert.Equal(1, Config.QuestResetVersion.Value);
        }

        [Fact]
        public void AValueTheJoinedClientSetsOnlyChangesItsOwnKeptValue()
        {
            Game game = JoinedClient();
            // Set while joined, 5 leaves the active 3 alone and becomes the value that leave
            // restores.
            game.Run(SetResetVersion + "5");
            Assert.Equal(3, Config.QuestResetVersion.Value);

            game.Run("leave");
            Assert.Equal(5, Config.QuestResetVersion.Value);
        }

        [Fact]
        public void AnUnreadableValueTheJoinedClientSetsIsIgnoredWithAWarning()
        {
            Game game = JoinedClient();
            // "soon" is not an integer, so the set is dropped and "log" prints the warning. Leave
            // still gives 1, so the kept value is untouched as well.
            game.Run(SetResetVersion + "soon", "frames 1", "log");
            Assert.Equal(3, Config.QuestResetVersion.Value);
            Assert.Contains("could not be parsed and will be ignored", game.Output.ToString());

            game.Run("leave");
            Assert.Equal(1, Config.QuestResetVersion.Value);
        }

        [Fact]
        public void AJoiningClientGetsTheServersHigherResetVersionAndItsQuestProgressIsReset()
        {
            var game = new Game();
            // A world id taken from the clock gives this run a world of its own for the progress
            // it saves.
            ZNet.m_worldUid = DateTime.UtcNow.Ticks;
            // The quest is accepted on the client under version 1, before a server with version 3
            // is joined.
            game.Run("client 2", SetResetVersion + "1", "place Toski_campNoTree", "interact Golden_Dragon_Selririo", "click \"Deer Hunter\"",
                "server", SetResetVersion + "3", "join 2", "show");
            Assert.True(TownQuestPlayerManager.IsAccepted("town_meadows_deer_hunter"));

            // Marking the output length here limits the reset message check to text printed after
            // the join.
            int joined = game.Output.ToString().Length;
            // Three frames let the server's 3 arrive; because 3 is above the client's 1, the
            // accepted quest is cleared.
            game.Run("frames 3", "show");
            Assert.Equal(3, Config.QuestResetVersion.Value);
            Assert.False(TownQuestPlayerManager.IsAccepted("town_meadows_deer_hunter"));
            Assert.Contains("Message Center: Quest Board progress has been reset.", game.Output.ToString().Substring(joined));
        }
    }
}
