/*
 * Makes changes to the quest settings take effect while the game runs. Register hooks each
 * quest-related ConfigEntry's SettingChanged event, and a static flag makes any later call do
 * nothing. Most entries share one handler: it rebuilds every quest definition in TownQuestManager
 * and, if the board is open, lays the board out again and redraws it. The reset-version entry has
 * its own handler, which leaves the definitions alone, reloads the current player's saved quest
 * state and redraws an open board. Entries that are still null when Register runs are skipped.
 */
using System;
using BepInEx.Configuration;
using UnityEngine;

namespace WelveNor.TownQuests
{
    public static class TownQuestConfigRefresh
    {
        /// <summary>
        /// Set on the first Register call, and nothing here clears it, so the hooks are attached at
        /// most once per process.
        /// </summary>
        private static bool _registered;

        /// <summary>
        /// Call this only after Registration.Config's entries are bound. An entry that is null at
        /// that moment is skipped by Watch and never hooked, because the flag blocks a second pass.
        /// </summary>
        public static void Register()
        {
            if (_registered)
                return;

            _registered = true;

            // Board visibility
            Watch(Registration.Config.NuggetQuestBoard);

            // Global quest balancing
            Watch(Registration.Config.QuestCooldownHours);
            // The reset version is hooked through WatchResetVersion rather than Watch, so changing
            // it reloads saved player state instead of rebuilding the quest definitions.
            WatchResetVersion(Registration.Config.QuestResetVersion);

            // Meadows
            Watch(Registration.Config.DeerHunterEnabled);
            Watch(Registration.Config.DeerHunterRequiredAmount);
            Watch(Registration.Config.DeerHunterRewardPrefab);
            Watch(Registration.Config.DeerHunterRewardAmount);

            Watch(Registration.Config.FlintGathererEnabled);
            Watch(Registration.Config.FlintGathererRequiredAmount);
            Watch(Registration.Config.FlintGathererRewardPrefab);
            Watch(Registration.Config.FlintGathererRewardAmount);

            Watch(Registration.Config.BerryForagerEnabled);
            Watch(Registration.Config.BerryForagerRequiredAmount);
            Watch(Registration.Config.BerryForagerRewardPrefab);
            Watch(Registration.Config.BerryForagerRewardAmount);

            // Black Forest
            Watch(Registration.Config.CorewoodCutterEnabled);
            Watch(Registration.Config.CorewoodCutterRequiredAmount);
            Watch(Registration.Config.CorewoodCutterRewardPrefab);
            Watch(Registration.Config.CorewoodCutterRewardAmount);

            Watch(Registration.Config.ThistleForagerEnabled);
            Watch(Registration.Config.ThistleForagerRequiredAmount);
            Watch(Registration.Config.ThistleForagerRewardPrefab);
            Watch(Registration.Config.ThistleForagerRewardAmount);

            Watch(Registration.Config.TrollTroubleEnabled);
            Watch(Registration.Config.TrollTroubleRequiredAmount);
            Watch(Registration.Config.TrollTroubleRewardPrefab);
            Watch(Registration.Config.TrollTroubleRewardAmount);

            // Swamps
            Watch(Registration.Config.ChainsOfTheMireEnabled);
            Watch(Registration.Config.ChainsOfTheMireRequiredAmount);
            Watch(Registration.Config.ChainsOfTheMireRewardPrefab);
            Watch(Registration.Config.ChainsOfTheMireRewardAmount);

            Watch(Registration.Config.OozeExterminatorEnabled);
            Watch(Registration.Config.OozeExterminatorRequiredAmount);
            Watch(Registration.Config.OozeExterminatorRewardPrefab);
            Watch(Registration.Config.OozeExterminatorRewardAmount);

            Watch(Registration.Config.AbominationSlayerEnabled);
            Watch(Registration.Config.AbominationSlayerRequiredAmount);
            Watch(Registration.Config.AbominationSlayerRewardPrefab);
            Watch(Registration.Config.AbominationSlayerRewardAmount);

            // Mountain
            Watch(Registration.Config.FrozenHarvestEnabled);
            Watch(Registration.Config.FrozenHarvestRequiredAmount);
            Watch(Registration.Config.FrozenHarvestRewardPrefab);
            Watch(Registration.Config.FrozenHarvestRewardAmount);

            Watch(Registration.Config.FangsInTheFrostEnabled);
            Watch(Registration.Config.FangsInTheFrostRequiredAmount);
            Watch(Registration.Config.FangsInTheFrostRewardPrefab);
            Watch(Registration.Config.FangsInTheFrostRewardAmount);

            Watch(Registration.Config.StoneboundGiantsEnabled);
            Watch(Registration.Config.StoneboundGiantsRequiredAmount);
            Watch(Registration.Config.StoneboundGiantsRewardPrefab);
            Watch(Registration.Config.StoneboundGiantsRewardAmount);

            // Plains
            Watch(Registration.Config.DeathFromAboveEnabled);
            Watch(Registration.Config.DeathFromAboveRequiredAmount);
            Watch(Registration.Config.DeathFromAboveRewardPrefab);
            Watch(Registration.Config.DeathFromAboveRewardAmount);

            Watch(Registration.Config.AVileHuntEnabled);
            Watch(Registration.Config.AVileHuntRequiredAmount);
            Watch(Registration.Config.AVileHuntRewardPrefab);
            Watch(Registration.Config.AVileHuntRewardAmount);

            Watch(Registration.Config.BerserkerHuntEnabled);
            Watch(Registration.Config.BerserkerHuntRequiredAmount);
            Watch(Registration.Config.BerserkerHuntRewardPrefab);
            Watch(Registration.Config.BerserkerHuntRewardAmount);

            // Mistlands
            Watch(Registration.Config.MistcapForagerEnabled);
            Watch(Registration.Config.MistcapForagerRequiredAmount);
            // This is the only watched second amount; it belongs to the one two-target quest,
            // Mistcap Forager.
            Watch(Registration.Config.MistcapForagerSecondRequiredAmount);
            Watch(Registration.Config.MistcapForagerRewardPrefab);
            Watch(Registration.Config.MistcapForagerRewardAmount);

            Watch(Registration.Config.TrophyInTheMistEnabled);
            Watch(Registration.Config.TrophyInTheMistRequiredAmount);
            Watch(Registration.Config.TrophyInTheMistRewardPrefab);
            Watch(Registration.Config.TrophyInTheMistRewardAmount);

            Watch(Registration.Config.SoldierBreakerEnabled);
            Watch(Registration.Config.SoldierBreakerRequiredAmount);
            Watch(Registration.Config.SoldierBreakerRewardPrefab);
            Watch(Registration.Config.SoldierBreakerRewardAmount);

            // Ashlands
            Watch(Registration.Config.SerpentOfTheRedSeaEnabled);
            Watch(Registration.Config.SerpentOfTheRedSeaRequiredAmount);
            Watch(Registration.Config.SerpentOfTheRedSeaRewardPrefab);
            Watch(Registration.Config.SerpentOfTheRedSeaRewardAmount);

            Watch(Registration.Config.SpoilsOfTheFallenEnabled);
            Watch(Registration.Config.SpoilsOfTheFallenRequiredAmount);
            Watch(Registration.Config.SpoilsOfTheFallenRewardPrefab);
            Watch(Registration.Config.SpoilsOfTheFallenRewardAmount);

            Watch(Registration.Config.HeartOfTheMorgenEnabled);
            Watch(Registration.Config.HeartOfTheMorgenRequiredAmount);
            Watch(Registration.Config.HeartOfTheMorgenRewardPrefab);
            Watch(Registration.Config.HeartOfTheMorgenRewardAmount);

            // Because of the guard, this message appears once per process, even if Register is
            // called again.
            Debug.Log("[TownQuestBoard] Quest config refresh hooks registered.");
        }

        /// <summary>
        /// Being generic lets one helper take bool, int and string entries. All of them share one
        /// handler, so changing any single value rebuilds the whole quest list, not just the quest
        /// that value belongs to.
        /// </summary>
        private static void Watch<T>(ConfigEntry<T> entry)
        {
            if (entry == null)
                return;

            // Each subscription adds one rebuild per change, so subscribing an entry twice would
            // rebuild twice. The guard in Register is what keeps this from happening.
            entry.SettingChanged += OnQuestSettingChanged;
        }

        /// <summary>
        /// Runs once for each changed watched entry, whatever its type. Changing three values
        /// therefore means three full rebuilds, each one reading every setting as it stands at that
        /// moment.
        /// </summary>
        private static void OnQuestSettingChanged(object sender, EventArgs args)
        {
            // ReloadFromConfig clears the list and rebuilds it whether or not it was built before.
            // A quest just disabled drops off, and a re-enabled one comes back in its fixed board
            // slot.
            TownQuestManager.ReloadFromConfig();

            // A closed board is not redrawn here. An open one is laid out again first, since
            // Refresh only shows or hides the cards that exist: a re-enabled quest needs its card.
            if (TownQuestBoardUI.IsOpen)
            {
                TownQuestBoardUI.RebuildQuestLayout();
                TownQuestBoardUI.Refresh();
            }

            Debug.Log("[TownQuestBoard] Quest config changed. Quest definitions rebuilt.");
        }

        /// <summary>
        /// Takes only an int entry, because the reset version is a number. Its handler is separate,
        /// so a change here never rebuilds the quest definitions.
        /// </summary>
        private static void WatchResetVersion(ConfigEntry<int> entry)
        {
            if (entry == null)
                return;

            entry.SettingChanged += OnResetVersionChanged;
        }

        /// <summary>
        /// Quest definitions are left as they are. The persistence loader for the current player
        /// runs before any redraw, so the board shows whatever state that loader produces for the
        /// new version value.
        /// </summary>
        private static void OnResetVersionChanged(object sender, EventArgs args)
        {
            TownQuestPersistence.EnsureLoadedForCurrentPlayer();

            // Only Refresh is called here, with no layout rebuild, because the set of quests has
            // not changed and every existing card still fits.
            if (TownQuestBoardUI.IsOpen)
            {
                TownQuestBoardUI.Refresh();
            }

            Debug.Log("[TownQuestBoard] Quest Reset Version changed.");
        }
    }
}
