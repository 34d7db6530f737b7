/*
 * Keeps the static list of quest definitions shown on the board. The list is built lazily:
 * Initialize runs CreateDefaultQuests once, and every public getter calls Initialize first, so the
 * first read builds it. Each built-in quest takes its enabled flag, amounts and reward from
 * Registration.Config and goes through AddQuest. AddQuest enforces validity, the cap, and unique
 * slots and IDs, and keeps the list sorted by slot. One quest, Mistcap Forager, also gets a second
 * target and amount. Getters hand out clones only, and ReloadFromConfig and ResetToDefaults both
 * clear and rebuild the list from the current settings.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using WelveNor.Registration;

namespace WelveNor.TownQuests
{
    public static class TownQuestManager
    {
        /// <summary>
        /// Also the slot range the getters accept, 0 to 23. The built-in quests fill slots 0 to 20,
        /// twenty-one in all, which leaves 21 to 23 for quests added through AddQuest from
        /// elsewhere.
        /// </summary>
        public const int MaxActiveTownQuests = 24;

        /// <summary>
        /// Kept sorted by BoardSlot by AddQuest. It is never returned directly, only cloned.
        /// </summary>
        private static readonly List<TownQuest> ActiveQuests = new List<TownQuest>();
        private static bool _initialized;

        public static void Initialize()
        {
            // Later calls return at once, so calling this from every getter is cheap and never
            // resets the list.
            if (_initialized)
                return;
                
            // The flag is set before building, so a nested call to Initialize during the build
            // would return immediately.
            _initialized = true;

            // Clearing first means that if the list was filled by AddQuest before the first
            // Initialize, those quests are dropped when the built-in quests are created.
            ActiveQuests.Clear();
            CreateDefaultQuests();
        }

        /// <summary>
        /// Builds the default board. Every quest goes through AddQuest, so one that fails IsValid,
        /// repeats a slot or ID, or goes past the cap is dropped without any log. If a block is
        /// copied without changing boardSlot, the copy is dropped. A quest whose section in the
        /// settings is disabled is left off; its amounts and reward come from that section, and the
        /// literal stands only while the setting is not bound.
        /// </summary>
        private static void CreateDefaultQuests()
        {
            // ---------------- Meadows ----------------
            if (Config.DeerHunterEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_meadows_deer_hunter",

                    title: 
                        "Deer Hunter",

                    description: 
                        "Hunt deer roaming the Meadows.",

                    questType: 
                        TownQuestType.Kill,

                    targetPrefab: 
                        "Deer",
                        
                    requiredAmount: 
                        Config.DeerHunterRequiredAmount?.Value ?? 10,

                    rewardPrefab: 
                        Config.DeerHunterRewardPrefab?.Value ?? "Coins",

                    rewardAmount: 
                        Config.DeerHunterRewardAmount?.Value ?? 60,

                    boardSlot: 
                        0
                )
            );

            // Slot 1, a Gather quest. The gather patch reports gains under the drop prefab's name
            // with "(Clone)" removed, and "Flint" is the name this quest expects. If all its
            // values are at their literals, 25 Flint earn 50 Coins.
            if (Config.FlintGathererEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_meadows_flint_gatherer",

                    title: 
                        "Flint Gatherer",

                    description: 
                        "Gather flint from the shores of the Meadows.",

                    questType: 
                        TownQuestType.Gather,

                    targetPrefab: 
                        "Flint",
                        
                    requiredAmount: 
                        Config.FlintGathererRequiredAmount?.Value ?? 25,

                    rewardPrefab: 
                        Config.FlintGathererRewardPrefab?.Value ?? "Coins",

                    rewardAmount: 
                        Config.FlintGathererRewardAmount?.Value ?? 50,

                    boardSlot: 
                        1
                )
            );

            // Slot 2. Each field falls back on its own: if only the amount entry is bound, the
            // quest uses that amount with the literal "Coins" and 40.
            if (Config.BerryForagerEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_meadows_berry_forager",

                    title: 
                        "Berry Forager",

                    description: 
                        "Forage raspberries growing throughout the Meadows.",

                    questType: 
                        TownQuestType.Gather,

                    targetPrefab: 
                        "Raspberry",

                    requiredAmount: 
                        Config.BerryForagerRequiredAmount?.Value ?? 50,

                    rewardPrefab: 
                        Config.BerryForagerRewardPrefab?.Value ?? "Coins",

                    rewardAmount: 
                        Config.BerryForagerRewardAmount?.Value ?? 40,

                    boardSlot: 
                        2
                )
            );

            // ---------------- Black Forest ----------------
            if (Config.CorewoodCutterEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_blackforest_corewood_cutter",

                    title: 
                        "Corewood Cutter",

                    description: 
                        "Cut down pine trees and gather Core Wood.",

                    questType: 
                        TownQuestType.Gather,

                    targetPrefab: 
                        "RoundLog",
                        
                    requiredAmount: 
                        Config.CorewoodCutterRequiredAmount?.Value ?? 60,

                    rewardPrefab: 
                        Config.CorewoodCutterRewardPrefab?.Value ?? "CopperOre",

                    rewardAmount: 
                        Config.CorewoodCutterRewardAmount?.Value ?? 16,

                    boardSlot: 
                        3
                )
            );

            // Slot 4, a Gather quest for "Thistle". It rewards TinOre rather than Coins, which
            // shows the reward prefab can be any item name the settings supply.
            if (Config.ThistleForagerEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_blackforest_thistle_forager",

                    title: 
                        "Thistle Forager",

                    description: 
                        "Forage thistles hidden throughout the Black Forest.",

                    questType: 
                        TownQuestType.Gather,

                    targetPrefab: 
                        "Thistle",
                        
                    requiredAmount: 
                        Config.ThistleForagerRequiredAmount?.Value ?? 40,

                    rewardPrefab: 
                        Config.ThistleForagerRewardPrefab?.Value ?? "TinOre",

                    rewardAmount: 
                        Config.ThistleForagerRewardAmount?.Value ?? 8,

                    boardSlot: 
                        4
                )
            );

            // Slot 5, a Kill quest. The kill patch reports "Troll" for a dying "Troll(Clone)", but
            // only if a player hit it within the 30-second window before it died.
            if (Config.TrollTroubleEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_blackforest_troll_trouble",

                    title: 
                        "Troll Trouble",

                    description: 
                        "Trolls are threatening travelers in the Black Forest.",

                    questType: 
                        TownQuestType.Kill,

                    targetPrefab: 
                        "Troll",
                        
                    requiredAmount: 
                        Config.TrollTroubleRequiredAmount?.Value ?? 5,

                    rewardPrefab: 
                        Config.TrollTroubleRewardPrefab?.Value ?? "SurtlingCore",

                    rewardAmount: 
                        Config.TrollTroubleRewardAmount?.Value ?? 5,

                    boardSlot: 
                        5
                )
            );

            // ---------------- Swamps ---------------- 
            if (Config.ChainsOfTheMireEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_swamps_chains_of_the_mire",

                    title: 
                        "Chains of the Mire",

                    description: 
                        "Collect chains from the dangers lurking in the Swamps.",

                    questType: 
                        TownQuestType.Gather,

                    targetPrefab: 
                        "Chain",
                        
                    requiredAmount: 
                        Config.ChainsOfTheMireRequiredAmount?.Value ?? 10,

                    rewardPrefab: 
                        Config.ChainsOfTheMireRewardPrefab?.Value ?? "WitheredBone",

                    rewardAmount: 
                        Config.ChainsOfTheMireRewardAmount?.Value ?? 1,

                    boardSlot: 
                        6
                )
            );

            // Slot 7. A kill counts through the prefab name "BlobElite", not through the title or
            // description, so rewording those text fields leaves credit unchanged. At its literal,
            // a single kill completes it.
            if (Config.OozeExterminatorEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_swamps_ooze_exterminator",

                    title: 
                        "Ooze Exterminator",

                    description: 
                        "Destroy the dangerous Oozers infesting the Swamps.",

                    questType: 
                        TownQuestType.Kill,

                    targetPrefab: 
                        "BlobElite",
                        
                    requiredAmount: 
                        Config.OozeExterminatorRequiredAmount?.Value ?? 1,

                    rewardPrefab: 
                        Config.OozeExterminatorRewardPrefab?.Value ?? "Guck",

                    rewardAmount: 
                        Config.OozeExterminatorRewardAmount?.Value ?? 10,

                    boardSlot: 
                        7
                )
            );

            // Slot 8, a Kill quest for "Abomination". It has the same shape as the other kill
            // blocks; only the ID, slot and values differ.
            if (Config.AbominationSlayerEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId: 
                        "town_swamps_abomination_slayer",
                    
                    title:
                        "Abomination Slayer",
                    
                    description:
                        "Destroy Abominations stalking the Swamps.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "Abomination",
                        
                    requiredAmount:
                        Config.AbominationSlayerRequiredAmount?.Value ?? 5,
                        
                    rewardPrefab:
                        Config.AbominationSlayerRewardPrefab?.Value ?? "IronScrap",
                        
                    rewardAmount:
                        Config.AbominationSlayerRewardAmount?.Value ?? 10,
                        
                    boardSlot:
                        8                    
                    )
            );
                     
            // ---------------- Mountain ---------------- 
            if (Config.FrozenHarvestEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_mountain_frozen_harvest",
                        
                    title:
                        "Frozen Harvest",
                        
                    description:
                        "Collect Freeze Glands from the frozen peaks.",
                        
                    questType:
                        TownQuestType.Gather,
                        
                    targetPrefab:
                        "FreezeGland",
                        
                    requiredAmount:
                        Config.FrozenHarvestRequiredAmount?.Value ?? 30,
                        
                    rewardPrefab:
                        Config.FrozenHarvestRewardPrefab?.Value ?? "JuteRed",
                        
                    rewardAmount:
                        Config.FrozenHarvestRewardAmount?.Value ?? 5,
                        
                    boardSlot:
                        9)
                        
            );        
                
            // Slot 9 is the Gather block just above; this is slot 10. The kill patch reports
            // "Fenring" and requires the last hit to come from a player.
            if (Config.FangsInTheFrostEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_mountain_fangs_in_the_frost",
                        
                    title:
                        "Fangs in the Frost",
                        
                    description:
                        "Hunt Fenrings prowling the Mountain at night.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "Fenring",
                        
                    requiredAmount:
                        Config.FangsInTheFrostRequiredAmount?.Value ?? 3,
                        
                    rewardPrefab:
                        Config.FangsInTheFrostRewardPrefab?.Value ?? "WolfHairBundle",
                        
                    rewardAmount:
                        Config.FangsInTheFrostRewardAmount?.Value ?? 6,
                        
                    boardSlot:
                        10)
                        
            );        
                
            // Slot 11. Its fallback reward is SilverOre, 10 of them for 2 kills of "StoneGolem".
            if (Config.StoneboundGiantsEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_mountain_stonebound_giants",
                        
                    title:
                        "Stonebound Giants",
                        
                    description:
                        "Bring down Stone Golems guarding the frozen peaks.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "StoneGolem",
                        
                    requiredAmount:
                        Config.StoneboundGiantsRequiredAmount?.Value ?? 2,
                        
                    rewardPrefab:
                        Config.StoneboundGiantsRewardPrefab?.Value ?? "SilverOre",
                        
                    rewardAmount:
                        Config.StoneboundGiantsRewardAmount?.Value ?? 10,
                        
                    boardSlot:
                        11)
                        
            );        
            
            // ---------------- Plains ---------------- 
            if (Config.DeathFromAboveEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_plains_death_from_above",
                        
                    title:
                        "Death From Above",
                        
                    description:
                        "Hunt the Deathsquitos roaming the Plains.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "Deathsquito",
                        
                    requiredAmount:
                        Config.DeathFromAboveRequiredAmount?.Value ?? 10,
                        
                    rewardPrefab:
                        Config.DeathFromAboveRewardPrefab?.Value ?? "Tar",
                        
                    rewardAmount:
                        Config.DeathFromAboveRewardAmount?.Value ?? 10,
                        
                    boardSlot:
                        12)
                        
            );        
                
            // Slot 13. The target "Unbjorn" is what the kill patch's prefab name has to match; the
            // title and description wording play no part in credit.
            if (Config.AVileHuntEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_plains_a_vile_hunt",
                        
                    title:
                        "A Vile Hunt",
                        
                    description:
                        "Hunt down and kill Vile roaming the Plains.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "Unbjorn",
                        
                    requiredAmount:
                        Config.AVileHuntRequiredAmount?.Value ?? 1,
                        
                    rewardPrefab:
                        Config.AVileHuntRewardPrefab?.Value ?? "IronOre",
                        
                    rewardAmount:
                        Config.AVileHuntRewardAmount?.Value ?? 10,
                        
                    boardSlot:
                        13)
                        
            );        
                
            // The target is one string joining three names with '|'. The kill patch reports a
            // single name per death, such as "GoblinBrute", so exact equality with the whole
            // string would never hold; credit needs matching that treats the names separately. The
            // ID and settings keep the BerserkerHunt name while the title reads "Goblin Slayer".
            if (Config.BerserkerHuntEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_plains_berserker_hunt",
                        
                    title:
                        "Goblin Slayer",
                        
                    description:
                        "Slay Fulings roaming the Plains.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "Goblin|GoblinBrute|GoblinShaman",
                        
                    requiredAmount:
                        Config.BerserkerHuntRequiredAmount?.Value ?? 30,
                        
                    rewardPrefab:
                        Config.BerserkerHuntRewardPrefab?.Value ?? "GoblinTotem",
                        
                    rewardAmount:
                        Config.BerserkerHuntRewardAmount?.Value ?? 1,
                        
                    boardSlot:
                        14)
                        
            );    
            
            // ---------------- Mistlands ---------------- 
            if (Config.MistcapForagerEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_mistlands_mistcap_forager",
                        
                    title:
                        "Mistcap Forager",
                        
                    description:
                        "Forage Magecaps and Jotun Puffs throughout the Mistlands.",
                        
                    questType:
                        TownQuestType.Gather,
                        
                    targetPrefab:
                        "MushroomMagecap",
                        
                    requiredAmount:
                        Config.MistcapForagerRequiredAmount?.Value ?? 25,
                        
                    secondTargetPrefab:
                        "MushroomJotunPuffs",
                        
                    secondRequiredAmount:
                        Config.MistcapForagerSecondRequiredAmount?.Value ?? 25,
                        
                    rewardPrefab:
                        Config.MistcapForagerRewardPrefab?.Value ?? "RoyalJelly",
                        
                    rewardAmount:
                        Config.MistcapForagerRewardAmount?.Value ?? 10,
                        
                    boardSlot:
                        15)
                        
            );        
                
            // Slot 16, a Gather quest with no second target, unlike the Mistcap block before it.
            // Progress comes from inventory gains, not kills, so a trophy counts whenever it
            // enters the local player's inventory through the patched AddItem overload.
            if (Config.TrophyInTheMistEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_mistlands_trophy_in_the_mist",
                        
                    title:
                        "Trophy in the Mist",
                        
                    description:
                        "Acquire a Gjall Trophy from the Mistlands.",
                        
                    questType:
                        TownQuestType.Gather,
                        
                    targetPrefab:
                        "TrophyGjall",
                        
                    requiredAmount:
                        Config.TrophyInTheMistRequiredAmount?.Value ?? 1,
                        
                    rewardPrefab:
                        Config.TrophyInTheMistRewardPrefab?.Value ?? "BlackCore",
                        
                    rewardAmount:
                        Config.TrophyInTheMistRewardAmount?.Value ?? 2,
                        
                    boardSlot:
                        16)
                        
            );        
                
            // Slot 17, a Kill quest for "SeekerBrute". Its fallback reward is that creature's own
            // trophy, one of them.
            if (Config.SoldierBreakerEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_mistlands_soldier_breaker",
                        
                    title:
                        "Soldier Breaker",
                        
                    description:
                        "Defeat Seeker Soldiers in the Mistlands.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "SeekerBrute",
                        
                    requiredAmount:
                        Config.SoldierBreakerRequiredAmount?.Value ?? 6,
                        
                    rewardPrefab:
                        Config.SoldierBreakerRewardPrefab?.Value ?? "TrophySeekerBrute",
                        
                    rewardAmount:
                        Config.SoldierBreakerRewardAmount?.Value ?? 1,
                        
                    boardSlot:
                        17)
                        
            );        
            
            // ---------------- Ashlands ---------------- 
            if (Config.SerpentOfTheRedSeaEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_ashlands_serpent_of_the_red_sea",
                        
                    title:
                        "Serpent of the Red Sea",
                        
                    description:
                        "Hunt Bonemaw Serpents in the burning seas.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "BonemawSerpent",
                        
                    requiredAmount:
                        Config.SerpentOfTheRedSeaRequiredAmount?.Value ?? 5,
                        
                    rewardPrefab:
                        Config.SerpentOfTheRedSeaRewardPrefab?.Value ?? "BellFragment",
                        
                    rewardAmount:
                        Config.SerpentOfTheRedSeaRewardAmount?.Value ?? 1,
                        
                    boardSlot:
                        18)
                        
            );        
                
            // Slot 19, a Gather quest. At its literal, a single "TrophyFallenValkyrie" entering
            // the inventory completes it.
            if (Config.SpoilsOfTheFallenEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_ashlands_spoils_of_the_fallen",
                        
                    title:
                        "Spoils of the Fallen",
                        
                    description:
                        "Bring back a Fallen Valkyrie Trophy.",
                        
                    questType:
                        TownQuestType.Gather,
                        
                    targetPrefab:
                        "TrophyFallenValkyrie",
                        
                    requiredAmount:
                        Config.SpoilsOfTheFallenRequiredAmount?.Value ?? 1,
                        
                    rewardPrefab:
                        Config.SpoilsOfTheFallenRewardPrefab?.Value ?? "GemstoneBlue",
                        
                    rewardAmount:
                        Config.SpoilsOfTheFallenRewardAmount?.Value ?? 1,
                        
                    boardSlot:
                        19)
                        
            );        
                
            // Slot 20, the last built-in quest. With every quest enabled this makes 21
            // definitions, and slots 21 to 23 stay empty.
            if (Config.HeartOfTheMorgenEnabled?.Value ?? true) AddQuest(
                new TownQuest(
                    questId:
                        "town_ashlands_heart_of_the_morgen",
                        
                    title:
                        "Heart of the Morgen",
                        
                    description:
                        "Destroy the Morgens stalking the Ashlands.",
                        
                    questType:
                        TownQuestType.Kill,
                        
                    targetPrefab:
                        "Morgen",
                        
                    requiredAmount:
                        Config.HeartOfTheMorgenRequiredAmount?.Value ?? 5,
                        
                    rewardPrefab:
                        Config.HeartOfTheMorgenRewardPrefab?.Value ?? "MoltenCore",
                        
                    rewardAmount:
                        Config.HeartOfTheMorgenRewardAmount?.Value ?? 1,
                        
                    boardSlot:
                        20)
                        
            );            
            
        }

        /// <summary>
        /// Checks run in this order: null, IsValid, cap, then duplicate slot or ID. Any failure
        /// returns false and changes nothing. For example, a new quest in slot 5 is rejected while
        /// Troll Trouble holds that slot, even though its ID is different.
        /// </summary>
        public static bool AddQuest(TownQuest quest)
        {
            if (quest == null)
                return false;

            if (!quest.IsValid())
                return false;

            // With 24 quests already stored, a 25th is refused before its slot or ID is even
            // looked at.
            if (ActiveQuests.Count >= MaxActiveTownQuests)
                return false;

            // IDs are compared case-insensitively, so "TOWN_MEADOWS_DEER_HUNTER" clashes with the
            // Deer Hunter quest.
            bool slotOrIdTaken = ActiveQuests.Any(
                q =>
                    q.BoardSlot == quest.BoardSlot
                    || string.Equals(
                        q.QuestId,
                        quest.QuestId,
                        System.StringComparison.OrdinalIgnoreCase
                    )
            );

            if (slotOrIdTaken)
                return false;

            ActiveQuests.Add(quest);
            // Re-sorted after every insert. Slots are unique by this point, so the order is always
            // fully determined.
            ActiveQuests.Sort(
                (a, b) => a.BoardSlot.CompareTo(b.BoardSlot)
            );
            return true;
        }

        /// <summary>
        /// The result is ordered and cloned per call. Editing a returned quest never changes the
        /// stored definition; AddQuest is the only way into the list.
        /// </summary>
        public static List<TownQuest> GetActiveQuests()
        {
            Initialize();

            return ActiveQuests
                .OrderBy(q => q.BoardSlot)
                .Select(q => q.Clone())
                .ToList();
        }

        /// <summary>
        /// A null or blank ID and an unknown ID both return null. Matching ignores case, as it does
        /// in AddQuest.
        /// </summary>
        public static TownQuest GetQuest(string questId)
        {
            Initialize();

            if (string.IsNullOrWhiteSpace(questId))
                return null;

            TownQuest quest = ActiveQuests.FirstOrDefault(
                q => string.Equals(
                    q.QuestId,
                    questId,
                    System.StringComparison.OrdinalIgnoreCase
                )
            );

            return quest?.Clone();
        }

        public static TownQuest GetQuestBySlot(int boardSlot)
        {
            Initialize();

            // Slots outside 0 to 23 return null without searching; an empty slot inside the range
            // also returns null.
            if (boardSlot < 0 || boardSlot >= MaxActiveTownQuests)
            {
                return null;
            }

            TownQuest quest = ActiveQuests.FirstOrDefault(
                q => q.BoardSlot == boardSlot
            );

            return quest?.Clone();
        }

        /// <summary>
        /// True only when there are exactly 24 quests and every slot from 0 to 23 holds one. With
        /// only the built-in quests this is false, because they fill 21 slots.
        /// </summary>
        public static bool HasFullBoard()
        {
            Initialize();

            if (ActiveQuests.Count != MaxActiveTownQuests)
                return false;

            for (int slot = 0; slot < MaxActiveTownQuests; slot++)
            {
                if (!ActiveQuests.Any(q => q.BoardSlot == slot))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool HasQuestInSlot(int boardSlot)
        {
            Initialize();

            // An out-of-range slot is reported as empty instead of being searched for.
            if (boardSlot < 0 || boardSlot >= MaxActiveTownQuests)
            {
                return false;
            }

            return ActiveQuests.Any(
                q => q.BoardSlot == boardSlot
            );
        }

        public static int GetActiveQuestCount()
        {
            Initialize();

            // Counts only quests that passed AddQuest: 21 when every built-in quest is enabled,
            // and fewer for each one disabled in settings.
            return ActiveQuests.Count;
        }

        /// <summary>
        /// Unlike Initialize, this always clears and rebuilds, reading every setting's current
        /// value. The config refresh handler calls it on each watched change.
        /// </summary>
        public static void ReloadFromConfig()
        {
            ActiveQuests.Clear();

            // Setting the flag here stops a later Initialize from clearing and rebuilding the list
            // a second time.
            _initialized = true;

            CreateDefaultQuests();
        }

        /// <summary>
        /// Explicit registry rebuild.
        /// Does not touch player quest progress.
        /// </summary>
        public static void ResetToDefaults()
        {
            // Same steps as ReloadFromConfig. It rebuilds from the current settings rather than
            // the literals, because each literal applies only while its setting is unbound.
            ActiveQuests.Clear();

            _initialized = true;

            CreateDefaultQuests();
        }
    }
}
