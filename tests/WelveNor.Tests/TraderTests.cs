/*
 * Checks trading with Squee, whom the player sells to, and Toski, from whom the player buys in a
 * configured currency. The tests drive the store with select, click and key lines, then count
 * inventory stacks. A purchase list holds offers separated by " | ". From the assertions, each
 * offer gives the item and count taken, the reward and its amount, and an optional global key.
 * Offers whose item is unknown or whose key is unset get no row, and row numbers count shown rows
 * only.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace WelveNor.Tests
{
    public class TraderTests
    {
        private const string PurchaseList = "set \"03 - Purchase Lists\" \"01 - Purchase List 1\" ";

        /// <summary>
        /// Adds the stack sizes of every item whose drop prefab has this name, so split stacks
        /// count together and items without a drop prefab are skipped.
        /// </summary>
        private static int Held(string prefab) => Player.m_localPlayer.GetInventory().GetAllItems()
            .Where(i => i.m_dropPrefab != null && i.m_dropPrefab.name == prefab).Sum(i => i.m_stack);

        /// <summary>
        /// The purchase list and the extra lines run before the spawn and interact, so the store
        /// opens with them already applied.
        /// </summary>
        private static Game AtSquee(string purchases, params string[] before)
        {
            var game = new Game();
            game.Run(PurchaseList + purchases);
            game.Run(before);
            game.Run("spawn NPC_Squee_Selririo", "interact NPC_Squee_Selririo", "show");
            return game;
        }

        [Fact]
        public void SellingAnOfferToSqueeTakesTheItemsAndGivesTheReward()
        {
            // One sale of 1 trophy for 2 coins turns 3 trophies and no coins into 2 and 2.
            var game = AtSquee("TrophyDeer,1,Coins,2", "give TrophyDeer 3");
            game.Run("click Sell", "show");
            Assert.Equal(2, Held("TrophyDeer"));
            Assert.Equal(2, Held("Coins"));
            string output = game.Output.ToString();
            Assert.Contains("> 1. Deer trophy  2 [Coins_icon]", output);
            Assert.DoesNotContain("(greyed)", output);
            Assert.Contains("Message TopLeft: Sold Deer trophy x1 for 2 Coins", output);
        }

        [Fact]
        public void AnOfferThePlayerCannotPayIsGreyedAndItsSaleRefused()
        {
            // No trophy is given, so the only offer cannot be paid.
            var game = AtSquee("TrophyDeer,1,Coins,2");
            game.Run("click Sell", "show");
            Assert.Empty(Player.m_localPlayer.GetInventory().GetAllItems());
            string output = game.Output.ToString();
            Assert.Contains("Deer trophy  2 [Coins_icon]  (greyed)", output);
            Assert.Contains("Sell can't be clicked now", output);
            Assert.Contains("[Sell: disabled, Missing requirement]", output);
        }

        [Fact]
        public void ARewardThatNoLongerFitsGivesTheSoldItemsBack()
        {
            // The 50 extra flint given after the row is selected leave no room for the coins. The
            // sale is undone: all 3 trophies are back and no coins are held.
            var game = AtSquee("TrophyDeer,1,Coins,2", "give TrophyDeer 3", "give Flint 1500");
            game.Run("select 1", "give Flint 50", "click Sell");
            Assert.Equal(3, Held("TrophyDeer"));
            Assert.Equal(0, Held("Coins"));
        }

        [Fact]
        public void AnOfferBehindAGlobalKeyShowsOnlyOnceTheKeyIsSet()
        {
            // The Silver offer needs the defeated_eikthyr key and is left out until that key is
            // set.
            var game = AtSquee("TrophyDeer,1,Coins,2 | Silver,1,Coins,5,defeated_eikthyr");
            Assert.DoesNotContain("Silver  5", game.Output.ToString());
            // Escape closes the store; reopening it rebuilds the list with the key now set.
            game.Run("setkey defeated_eikthyr", "key Escape", "interact NPC_Squee_Selririo", "show");
            Assert.Contains("2. Silver  5", game.Output.ToString());
        }

        [Fact]
        public void AnOfferWithoutARowDoesNotShiftTheSelectedRowsOffer()
        {
            // NoSuchItem gets no row, so Silver is row 1 and the deer trophy row 2. Selecting 2
            // sells the trophy for 2 coins.
            var game = AtSquee("NoSuchItem,1,Coins,1 | Silver,1,Coins,5 | TrophyDeer,1,Coins,2", "give TrophyDeer 1");
            game.Run("select 2", "click Sell", "show");
            Assert.Equal(0, Held("TrophyDeer"));
            Assert.Equal(2, Held("Coins"));
            Assert.Contains("> 2. Deer trophy", game.Output.ToString());
        }

        [Fact]
        public void ApplyingTheConfigRenamesSpawnedReverseTraders()
        {
            // The rename is set before Squee spawns, yet the store shows the old name until
            // ApplyConfigToExistingTraders runs and the store is reopened.
            var game = AtSquee("TrophyDeer,1,Coins,2", "set \"02 - Trader Setup\" \"02 - Trader Name\" Snorri");
            Assert.Contains("Store of Squee:", game.Output.ToString());
            WelveNor.Managers.ReverseTraderManager.ApplyConfigToExistingTraders();
            game.Run("key Escape", "interact NPC_Squee_Selririo", "show");
            Assert.Contains("Store of Snorri:", game.Output.ToString());
        }

        private const string ToskiItem = "Gem_Pet_Boar_Ridgeback";

        private static Game AtToski(params string[] before)
        {
            var game = new Game();
            // Coins are given so the tests can show that paying in Silver leaves them untouched.
            game.Run("set \"04 - Toski Trader\" \"01 - Currency Prefab\" Silver", "give Coins 500");
            game.Run(before);
            game.Run("spawn NPC_Toski_Selririo", "interact NPC_Toski_Selririo", "select 1");
            return game;
        }

        [Fact]
        public void BuyingFromToskiPaysThePriceInTheConfiguredCurrency()
        {
            // Silver falls from 120 to 20, so the item cost 100, which is also why 99 is refused
            // below.
            var game = AtToski("give Silver 120");
            game.Run("show", "click Buy", "messages", "key Escape");
            Assert.Equal(1, Held(ToskiItem));
            Assert.Equal(20, Held("Silver"));
            Assert.Equal(500, Held("Coins"));
            string output = game.Output.ToString();
            Assert.Contains("Store of Toski: 120 [Silver_icon]", output);
            Assert.DoesNotContain("[Sell", output);
            Assert.Contains("Message TopLeft: Bought", output);
            // Closed, the store is the game's own again.
            Assert.True(StoreGui.instance.m_sellButton.gameObject.activeSelf);
            Assert.Equal("coin", StoreGui.instance.m_rootPanel.transform.Find("coin icon").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void BuyingFromToskiWithTooLittleCurrencyIsRefused()
        {
            // 99 is one short of the 100 silver the purchase above took.
            var game = AtToski("give Silver 99");
            game.Run("click Buy", "show");
            Assert.Equal(0, Held(ToskiItem));
            Assert.Equal(99, Held("Silver"));
            Assert.Equal(500, Held("Coins"));
            Assert.Contains("[Buy: disabled, Missing requirement]", game.Output.ToString());
        }
    }
}
