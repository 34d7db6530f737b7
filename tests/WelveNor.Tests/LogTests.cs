/*
 * Checks that a filter keeps the Unity warnings it names out of the log while other warnings and
 * plain messages get through. The first "log" runs before the messages and the second prints them.
 * Both share the same output, so every check covers both. The two navmesh lines share a prefix but
 * only one is filtered, so the filter matches more than that prefix.
 */
using UnityEngine;
using Xunit;

namespace WelveNor.Tests
{
    public class LogTests
    {
        [Fact]
        public void UnityNoiseNamedByTheFilterStaysOutOfTheLogAndOtherLinesGetThrough()
        {
            var game = new Game();
            game.Run("log");
            Debug.LogWarning("Failed to find expected binary shader data in 'Custom/Creature'");
            Debug.LogWarning("RuntimeNavMeshBuilder: Source mesh rock is skipped because it does not allow read access");
            Debug.LogWarning("RuntimeNavMeshBuilder: Source mesh rock has no triangles");
            Debug.Log("[Camp] the Toski camp is ready");
            game.Run("log");

            string log = game.Output.ToString();
            Assert.DoesNotContain("binary shader data", log);
            Assert.DoesNotContain("read access", log);
            Assert.Contains("Source mesh rock has no triangles", log);
            Assert.Contains("[Camp] the Toski camp is ready", log);
        }
    }
}
