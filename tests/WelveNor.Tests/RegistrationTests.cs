/*
 * Checks what the mod registers into the game: the Ridgeback ring recipe, the snow bear's taming
 * and spawning, and the Toski camp location, which depends on a setting. Each test starts a new
 * Game and reads ObjectDB and ZoneSystem directly or through the "inventory" and "prefab"
 * commands.
 */
using System.Linq;
using Xunit;

namespace WelveNor.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void RidgebackRingIsCraftedAtTheWorkbenchFromGemTrophyAndFlint()
        {
            var game = new Game();
            // Assert.Single fails if the ring has no recipe or more than one.
            Recipe recipe = Assert.Single(ObjectDB.instance.m_recipes, r => r.m_item.name == "Ring_Ridgeback_Selririo2");
            Assert.Equal("piece_workbench", recipe.m_craftingStation.name);
            // Equal compares the sequences in order, so the resources must also be listed in this
            // order.
            Assert.Equal(new[] { "Gem_Pet_Boar_Ridgeback", "TrophyBoar", "Flint" }, recipe.m_resources.Select(r => r.m_resItem.name));
            Assert.All(recipe.m_resources, r => Assert.Equal(1, r.m_amount));
            Assert.Equal(1, recipe.m_amount);

            game.Run("give Ring_Ridgeback_Selririo2 1", "inventory");
            Assert.Contains("Ridgeback Ring I x1", game.Output.ToString());
        }

        [Fact]
        public void SnowBearIsTameableWithItsFoodAndDoesNotSpawnNaturally()
        {
            var game = new Game();
            game.Run("prefab Bear_Snow_Adult_Selririo");
            string shown = game.Output.ToString();
            Assert.Contains("tameable, eats: SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat", shown);
            Assert.Contains("does not spawn naturally", shown);
        }

        [Fact]
        public void ToskiCampSpawnsOnlyWhileTheSettingIsOn()
        {
            var game = new Game();
            // The camp is the only enabled location.
            ZoneLocation camp = Assert.Single(ZoneSystem.instance.m_locations, l => l.m_enable);
            Assert.Equal("Toski_campNoTree", camp.m_prefabName);
            Assert.Equal(Heightmap.Biome.Meadows, camp.m_biome);
            Assert.True(camp.m_unique);
            Assert.Equal("toskimapicon", camp.m_icon.name);

            // The setting is saved, and a new Game on the same config path is the next start that
            // reads it.
            game.Run("set \"02 - Location Setup\" \"01 - Spawn Toski Camp\" false");
            new Game(game.ConfigPath);
            Assert.DoesNotContain(ZoneSystem.instance.m_locations, l => l.m_enable);
            // With the setting off the camp is still registered, so there are still 3 locations;
            // it is only disabled, not removed.
            Assert.Equal(3, ZoneSystem.instance.m_locations.Count);
        }
    }
}
