/*
 * Holds every plugin setting as a static BepInEx ConfigEntry property and assigns them all in one
 * pass. RegisterAllConfigs calls SyncConfig once per setting, passing a section, a key, a default
 * and a description. SyncConfig forwards to the config method of the shared static
 * WelveNorPlugin.context, and the entry it returns is stored in the matching property; other code
 * reads the setting through .Value. The LocalConfig overloads bind directly on that context's
 * ConfigFile instead. All helpers read WelveNorPlugin.context, so RegisterAllConfigs must run
 * after that field is set; until then, or while it is null, the properties hold null.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace WelveNor.Registration
{
    /// <summary>
    /// Static, so every reader shares one set of entries, and each run of RegisterAllConfigs
    /// overwrites all of them with whatever its calls return.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Binds a setting directly on the plugin's BepInEx ConfigFile with a plain text
        /// description, without the extra true argument that SyncConfig passes. Returns null
        /// instead of throwing when the plugin context is not set, so a caller has to handle a null
        /// entry.
        /// </summary>
        public static ConfigEntry<T>? LocalConfig<T>(string section, string key, T defaultValue, string description)
        {
            // Only the context is checked here, not its Config property; the ConfigDescription
            // overload below checks both.
            if (WelveNorPlugin.context == null)
                return null;

            // BepInEx identifies an entry by its section and key together, so a value saved under
            // a different section or key name is not read into this entry; renaming either string
            // starts from the default again.
            return WelveNorPlugin.context.Config.Bind(section, key, defaultValue, description);
        }

        /// <summary>
        /// Same as the string overload, except that a ConfigDescription can also carry an
        /// AcceptableValue constraint or tags, which a plain string description cannot.
        /// </summary>
        public static ConfigEntry<T>? LocalConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            // Guarding Config as well means that a context whose ConfigFile is not yet available
            // yields null, not a NullReferenceException on Bind.
            if (WelveNorPlugin.context == null || WelveNorPlugin.context.Config == null)
            {
                return null;
            }

            // The Bind call is the same as in the string overload; only the type of the
            // description argument differs.
            return WelveNorPlugin.context.Config.Bind(section, key, defaultValue, description);
        }

        /// <summary>
        /// Every registration in RegisterAllConfigs goes through this helper. It does not call
        /// ConfigFile.Bind itself: it hands its arguments to the context's config method, with true
        /// as the final argument, and returns that method's entry unchanged.
        /// </summary>
        public static ConfigEntry<T>? SyncConfig<T>(string section, string key, T defaultValue, string description)
        {
            // When the context is null, this null is assigned straight into a non-nullable
            // property. Registration itself therefore does not fail, and the failure appears at
            // the first .Value read of that property.
            if (WelveNorPlugin.context == null)
                return null;

            // T is inferred from defaultValue at each call site, so the literal chosen for the
            // default fixes the type of the entry; for example, QuestCooldownHours is a float only
            // because its default is written as 24f.
            return WelveNorPlugin.context.config(section, key, defaultValue, description, true);
        }

        // 02 - Location Setup

        public static ConfigEntry<bool> SpawnToskiCamp { get; private set; } = null!;

        // 02 - Trader Setup

        public static ConfigEntry<string> ReverseTraderPrefabName { get; private set; } = null!;
        /// <summary>
        /// Like every property here, it starts as null! only to satisfy the non-nullable type.
        /// Reading it before RegisterAllConfigs has assigned it yields null, and .Value then
        /// throws. The private setter means only this class can assign it.
        /// </summary>
        public static ConfigEntry<string> ReverseTraderName { get; private set; } = null!;

        // 03 - Purchase Lists

        public static ConfigEntry<string> PurchaseList1 { get; private set; } = null!;
        /// <summary>
        /// Lists 2 to 20 default to an empty string, so only list 1 has content until a user fills
        /// in the others.
        /// </summary>
        public static ConfigEntry<string> PurchaseList2 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList3 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList4 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList5 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList6 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList7 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList8 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList9 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList10 { get; private set; } = null!;
        /// <summary>
        /// From list 11 on, the description spells out the entry format and the Squee Currency
        /// Prefab override; lists 2 to 10 only say "Additional purchases".
        /// </summary>
        public static ConfigEntry<string> PurchaseList11 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList12 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList13 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList14 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList15 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList16 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList17 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList18 { get; private set; } = null!;
        public static ConfigEntry<string> PurchaseList19 { get; private set; } = null!;
        /// <summary>
        /// There are exactly twenty list properties, each with its own registration below, so
        /// adding a list needs both a new property and a new SyncConfig call.
        /// </summary>
        public static ConfigEntry<string> PurchaseList20 { get; private set; } = null!;

        // 05 - Squee Reverse Trader

        public static ConfigEntry<bool> SqueeTraderEnabled { get; private set; } = null!;
        /// <summary>
        /// According to its own description and that of lists 11 to 20, this value takes the place
        /// of the RewardItem field in purchase list entries.
        /// </summary>
        public static ConfigEntry<string> SqueeCurrencyPrefab { get; private set; } = null!;

        // 04 - Toski Trader

        public static ConfigEntry<string> ToskiCurrencyPrefab { get; private set; } = null!;

        // 10 - Quest Board - General

        public static ConfigEntry<bool> NuggetQuestBoard { get; private set; } = null!;
        /// <summary>
        /// An alias, not a separate setting. It returns the same ConfigEntry object as
        /// NuggetQuestBoard, has no key of its own in the config file, cannot be assigned, and is
        /// null until NuggetQuestBoard is assigned.
        /// </summary>
        public static ConfigEntry<bool> QuestsEnabled => NuggetQuestBoard;
        /// <summary>
        /// A float, so fractional values such as 0.5 for half an hour can be stored. Its
        /// description measures the value in real-world hours, not in-game time.
        /// </summary>
        public static ConfigEntry<float> QuestCooldownHours { get; private set; } = null!;

        // Increase this number to reset all player quest progress for every player on this world/server.
        public static ConfigEntry<int> QuestResetVersion { get; private set; } = null!;

        // 11 - Quest - Meadows - Deer Hunter

        public static ConfigEntry<bool> DeerHunterEnabled { get; private set; } = null!;
        /// <summary>
        /// Each of the 21 quest blocks has the same shape: a bool switch, an int required amount, a
        /// reward prefab name and an int reward amount, all bound under that quest's own section.
        /// Only Mistcap Forager adds a second required amount.
        /// </summary>
        public static ConfigEntry<int> DeerHunterRequiredAmount { get; private set; } = null!;
        /// <summary>
        /// Reward prefab names are stored exactly as typed; nothing in this class checks them
        /// against existing prefabs.
        /// </summary>
        public static ConfigEntry<string> DeerHunterRewardPrefab { get; private set; } = null!;
        /// <summary>
        /// Amounts are plain ints bound with a string description, so no AcceptableValue range is
        /// attached, and the file can hold zero or negative values.
        /// </summary>
        public static ConfigEntry<int> DeerHunterRewardAmount { get; private set; } = null!;

        // 12 - Quest - Meadows - Flint Gatherer

        public static ConfigEntry<bool> FlintGathererEnabled { get; private set; } = null!;
        /// <summary>
        /// Going by the descriptions in RegisterAllConfigs, this count is of gathered items, while
        /// the matching property of the hunting quests counts kills; both are the same int type.
        /// </summary>
        public static ConfigEntry<int> FlintGathererRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> FlintGathererRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> FlintGathererRewardAmount { get; private set; } = null!;

        // 13 - Quest - Meadows - Berry Forager

        public static ConfigEntry<bool> BerryForagerEnabled { get; private set; } = null!;
        public static ConfigEntry<int> BerryForagerRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> BerryForagerRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> BerryForagerRewardAmount { get; private set; } = null!;

        // 20 - Quest - Black Forest - Corewood Cutter

        public static ConfigEntry<bool> CorewoodCutterEnabled { get; private set; } = null!;
        public static ConfigEntry<int> CorewoodCutterRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> CorewoodCutterRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> CorewoodCutterRewardAmount { get; private set; } = null!;

        // 21 - Quest - Black Forest - Thistle Forager

        public static ConfigEntry<bool> ThistleForagerEnabled { get; private set; } = null!;
        public static ConfigEntry<int> ThistleForagerRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> ThistleForagerRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> ThistleForagerRewardAmount { get; private set; } = null!;

        // 22 - Quest - Black Forest - Troll Trouble

        public static ConfigEntry<bool> TrollTroubleEnabled { get; private set; } = null!;
        public static ConfigEntry<int> TrollTroubleRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> TrollTroubleRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> TrollTroubleRewardAmount { get; private set; } = null!;

        // 30 - Quest - Swamps - Chains of the Mire

        public static ConfigEntry<bool> ChainsOfTheMireEnabled { get; private set; } = null!;
        public static ConfigEntry<int> ChainsOfTheMireRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> ChainsOfTheMireRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> ChainsOfTheMireRewardAmount { get; private set; } = null!;

        // 31 - Quest - Swamps - Ooze Exterminator

        public static ConfigEntry<bool> OozeExterminatorEnabled { get; private set; } = null!;
        public static ConfigEntry<int> OozeExterminatorRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> OozeExterminatorRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> OozeExterminatorRewardAmount { get; private set; } = null!;

        // 32 - Quest - Swamps - Abomination Slayer

        public static ConfigEntry<bool> AbominationSlayerEnabled { get; private set; } = null!;
        public static ConfigEntry<int> AbominationSlayerRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> AbominationSlayerRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> AbominationSlayerRewardAmount { get; private set; } = null!;

        // 40 - Quest - Mountain - Frozen Harvest

        public static ConfigEntry<bool> FrozenHarvestEnabled { get; private set; } = null!;
        public static ConfigEntry<int> FrozenHarvestRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> FrozenHarvestRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> FrozenHarvestRewardAmount { get; private set; } = null!;

        // 41 - Quest - Mountain - Fangs in the Frost

        public static ConfigEntry<bool> FangsInTheFrostEnabled { get; private set; } = null!;
        public static ConfigEntry<int> FangsInTheFrostRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> FangsInTheFrostRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> FangsInTheFrostRewardAmount { get; private set; } = null!;

        // 42 - Quest - Mountain - Stonebound Giants

        public static ConfigEntry<bool> StoneboundGiantsEnabled { get; private set; } = null!;
        public static ConfigEntry<int> StoneboundGiantsRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> StoneboundGiantsRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> StoneboundGiantsRewardAmount { get; private set; } = null!;

        // 50 - Quest - Plains - Death From Above

        public static ConfigEntry<bool> DeathFromAboveEnabled { get; private set; } = null!;
        public static ConfigEntry<int> DeathFromAboveRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> DeathFromAboveRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> DeathFromAboveRewardAmount { get; private set; } = null!;

        // 51 - Quest - Plains - A Vile Hunt

        public static ConfigEntry<bool> AVileHuntEnabled { get; private set; } = null!;
        public static ConfigEntry<int> AVileHuntRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> AVileHuntRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> AVileHuntRewardAmount { get; private set; } = null!;

        // 52 - Quest - Plains - Berserker Hunt

        public static ConfigEntry<bool> BerserkerHuntEnabled { get; private set; } = null!;
        public static ConfigEntry<int> BerserkerHuntRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> BerserkerHuntRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> BerserkerHuntRewardAmount { get; private set; } = null!;

        // 60 - Quest - Mistlands - Mistcap Forager

        public static ConfigEntry<bool> MistcapForagerEnabled { get; private set; } = null!;
        public static ConfigEntry<int> MistcapForagerRequiredAmount { get; private set; } = null!;
        /// <summary>
        /// The only second requirement among the quests. Its registration binds it under the Jotun
        /// Puff key, while MistcapForagerRequiredAmount uses the Magecap key.
        /// </summary>
        public static ConfigEntry<int> MistcapForagerSecondRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> MistcapForagerRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> MistcapForagerRewardAmount { get; private set; } = null!;

        // 61 - Quest - Mistlands - Trophy in the Mist

        public static ConfigEntry<bool> TrophyInTheMistEnabled { get; private set; } = null!;
        /// <summary>
        /// Defaults to 1, and its description counts trophies held, not kills.
        /// </summary>
        public static ConfigEntry<int> TrophyInTheMistRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> TrophyInTheMistRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> TrophyInTheMistRewardAmount { get; private set; } = null!;

        // 62 - Quest - Mistlands - Soldier Breaker

        public static ConfigEntry<bool> SoldierBreakerEnabled { get; private set; } = null!;
        public static ConfigEntry<int> SoldierBreakerRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> SoldierBreakerRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> SoldierBreakerRewardAmount { get; private set; } = null!;

        // 70 - Quest - Ashlands - Serpent of the Red Sea

        public static ConfigEntry<bool> SerpentOfTheRedSeaEnabled { get; private set; } = null!;
        public static ConfigEntry<int> SerpentOfTheRedSeaRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> SerpentOfTheRedSeaRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> SerpentOfTheRedSeaRewardAmount { get; private set; } = null!;

        // 71 - Quest - Ashlands - Spoils of the Fallen

        public static ConfigEntry<bool> SpoilsOfTheFallenEnabled { get; private set; } = null!;
        public static ConfigEntry<int> SpoilsOfTheFallenRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> SpoilsOfTheFallenRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> SpoilsOfTheFallenRewardAmount { get; private set; } = null!;

        // 72 - Quest - Ashlands - Heart of the Morgen

        public static ConfigEntry<bool> HeartOfTheMorgenEnabled { get; private set; } = null!;
        public static ConfigEntry<int> HeartOfTheMorgenRequiredAmount { get; private set; } = null!;
        public static ConfigEntry<string> HeartOfTheMorgenRewardPrefab { get; private set; } = null!;
        public static ConfigEntry<int> HeartOfTheMorgenRewardAmount { get; private set; } = null!;

        /// <summary>
        /// Binds the settings in source order, one SyncConfig call each, and assigns the results to
        /// the properties. The order of calls does not follow the number prefixes; for example,
        /// section 05 is bound before 04. Every call depends on WelveNorPlugin.context, so if it is
        /// null, every property ends up null. Section and key names carry number prefixes padded
        /// with a leading zero, such as "02 - " and "01 - ", so that sorting by name puts them in
        /// numeric order.
        /// </summary>
        public static void RegisterAllConfigs(ConfigFile config, string modGuid)
        {
            // 02 - Location Setup

            SpawnToskiCamp = SyncConfig(
                "02 - Location Setup",
                "01 - Spawn Toski Camp",
                true,
                "Enable or disable spawning the Toski_camp location."
            );

            // 02 - Trader Setup

            ReverseTraderPrefabName = SyncConfig(
                "02 - Trader Setup",
                "01 - Prefab Name",
                "NPC_Squee_Selririo",
                "The prefab name that will act as the reverse trader. Can be any vanilla prefab or custom prefab. Leave empty to disable."
            );

            // The default "Squee" matches the default prefab NPC_Squee_Selririo above. The two are
            // separate entries, so changing one leaves the other as it is.
            ReverseTraderName = SyncConfig(
                "02 - Trader Setup",
                "02 - Trader Name",
                "Squee",
                "The display name for the reverse trader."
            );

            // 03 - Purchase Lists

            PurchaseList1 = SyncConfig(
                "03 - Purchase Lists",
                "01 - Purchase List 1",
                "TrophyNeck,1,Coins,1 | TrophyDeer,1,Coins,2 | Fish1,1,Coins,5 | Fish2,1,Coins,5 | TrophyEikthyr,1,Coins,25",
                "Format: ItemName,Amount,RewardItem,RewardAmount | ItemName,Amount,RewardItem,RewardAmount"
            );

            // In the list 1 default above, entries are separated by " | " and each has four
            // comma-separated fields. By the stated format, "TrophyDeer,1,Coins,2" is one
            // TrophyDeer for two Coins, and "TrophyEikthyr,1,Coins,25" is one TrophyEikthyr for 25
            // Coins.
            PurchaseList2 = SyncConfig(
                "03 - Purchase Lists",
                "02 - Purchase List 2",
                "",
                "Additional purchases"
            );

            // Each list has its own key in one shared section. The keys are numbered 01 to 20,
            // with a leading zero below ten, so they sort in list order.
            PurchaseList3 = SyncConfig(
                "03 - Purchase Lists",
                "03 - Purchase List 3",
                "",
                "Additional purchases"
            );

            PurchaseList4 = SyncConfig(
                "03 - Purchase Lists",
                "04 - Purchase List 4",
                "",
                "Additional purchases"
            );

            PurchaseList5 = SyncConfig(
                "03 - Purchase Lists",
                "05 - Purchase List 5",
                "",
                "Additional purchases"
            );

            PurchaseList6 = SyncConfig(
                "03 - Purchase Lists",
                "06 - Purchase List 6",
                "",
                "Additional purchases"
            );

            // Lists 2 to 10 share their section, their empty default and their description; only
            // the key and the assigned property change from one call to the next.
            PurchaseList7 = SyncConfig(
                "03 - Purchase Lists",
                "07 - Purchase List 7",
                "",
                "Additional purchases"
            );

            PurchaseList8 = SyncConfig(
                "03 - Purchase Lists",
                "08 - Purchase List 8",
                "",
                "Additional purchases"
            );

            PurchaseList9 = SyncConfig(
                "03 - Purchase Lists",
                "09 - Purchase List 9",
                "",
                "Additional purchases"
            );

            // "10 - Purchase List 10" is the last list whose description is only "Additional
            // purchases".
            PurchaseList10 = SyncConfig(
                "03 - Purchase Lists",
                "10 - Purchase List 10",
                "",
                "Additional purchases"
            );

            // Lists 11 to 20 repeat this long description word for word, so changing the wording
            // means editing all ten calls.
            PurchaseList11 = SyncConfig(
                "03 - Purchase Lists",
                "11 - Purchase List 11",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList12 = SyncConfig(
                "03 - Purchase Lists",
                "12 - Purchase List 12",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList13 = SyncConfig(
                "03 - Purchase Lists",
                "13 - Purchase List 13",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList14 = SyncConfig(
                "03 - Purchase Lists",
                "14 - Purchase List 14",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList15 = SyncConfig(
                "03 - Purchase Lists",
                "15 - Purchase List 15",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList16 = SyncConfig(
                "03 - Purchase Lists",
                "16 - Purchase List 16",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList17 = SyncConfig(
                "03 - Purchase Lists",
                "17 - Purchase List 17",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList18 = SyncConfig(
                "03 - Purchase Lists",
                "18 - Purchase List 18",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            PurchaseList19 = SyncConfig(
                "03 - Purchase Lists",
                "19 - Purchase List 19",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            // The last purchase list. The remaining calls cover the Squee trader, the Toski trader
            // and the quests.
            PurchaseList20 = SyncConfig(
                "03 - Purchase Lists",
                "20 - Purchase List 20",
                "",
                "Additional Squee purchases. Format: ItemPrefab,RequiredAmount,RewardItem,RewardAmount. The RewardItem field is kept for backwards compatibility; Squee Currency Prefab overrides it."
            );

            // 05 - Squee Reverse Trader

            SqueeTraderEnabled = SyncConfig(
                "05 - Squee Reverse Trader",
                "01 - Squee Trader",
                true,
                "Enable or disable interaction with NPC_Squee_Selririo."
            );

            // The description of SqueeTraderEnabled names NPC_Squee_Selririo, the default of
            // ReverseTraderPrefabName. That text does not follow a changed prefab name.
            SqueeCurrencyPrefab = SyncConfig(
                "05 - Squee Reverse Trader",
                "02 - Currency Prefab",
                "Coins",
                "Prefab name Squee pays players with for every reverse-trader purchase. Example: Coins, Thistle, Iron, Silver."
            );

            // 04 - Toski Trader

            ToskiCurrencyPrefab = SyncConfig(
                "04 - Toski Trader",
                "01 - Currency Prefab",
                "Coins",
                "Prefab name of the currency NPC_Toski_Selririo uses when players buy items. Example: Coins, GoldNugget, Iron, Silver."
            );

            // 10 - Quest Board - General

            NuggetQuestBoard = SyncConfig(
                "10 - Quest Board - General",
                "01 - Nugget Quest Board",
                true,
                "Enable or disable interaction with Nugget's Quest Board."
            );

            // The default is written as 24f so that T is inferred as float, matching
            // ConfigEntry<float>. A plain 24 would infer int, and a ConfigEntry<int> cannot be
            // assigned to this property, so the build would fail. According to the description,
            // one cooldown applies after either a claim or a cancel.
            QuestCooldownHours = SyncConfig(
                "10 - Quest Board - General",
                "02 - Quest Cooldown Hours",
                24f,
                "Cooldown in real-world hours after a quest reward is claimed or the quest is cancelled."
            );

            QuestResetVersion = SyncConfig(
                "10 - Quest Board - General",
                "03 - Quest Reset Version",
                0,
                "Increase this number to force all players on this world/server to reset their Town Quest progress. Example: change 0 to 1 for the first reset, then 1 to 2 for another reset later."
            );

            // 11 - Quest - Meadows - Deer Hunter

            DeerHunterEnabled = SyncConfig(
                "11 - Quest - Meadows - Deer Hunter",
                "01 - Enabled",
                true,
                "Enable or disable Deer Hunter."
            );

            // Quest keys restart at "01 - Enabled" in each quest section. Because an entry is
            // identified by its section and key together, the 21 quests can share key names
            // without clashing.
            DeerHunterRequiredAmount = SyncConfig(
                "11 - Quest - Meadows - Deer Hunter",
                "02 - Required Amount",
                10,
                "Number of Deer that must be killed."
            );

            // The three Meadows quests default to a Coins reward. The later quests default to
            // other prefabs, starting with CopperOre for Corewood Cutter.
            DeerHunterRewardPrefab = SyncConfig(
                "11 - Quest - Meadows - Deer Hunter",
                "03 - Reward Prefab",
                "Coins",
                "Prefab name of the reward."
            );

            // With the defaults, Deer Hunter asks for 10 Deer kills and rewards 60 Coins, which is
            // 6 Coins per kill.
            DeerHunterRewardAmount = SyncConfig(
                "11 - Quest - Meadows - Deer Hunter",
                "04 - Reward Amount",
                60,
                "Amount of the reward."
            );

            // 12 - Quest - Meadows - Flint Gatherer

            FlintGathererEnabled = SyncConfig(
                "12 - Quest - Meadows - Flint Gatherer",
                "01 - Enabled",
                true,
                "Enable or disable Flint Gatherer."
            );

            // Per its description, this is a gather count rather than a kill count, though the
            // type is the same int.
            FlintGathererRequiredAmount = SyncConfig(
                "12 - Quest - Meadows - Flint Gatherer",
                "02 - Required Amount",
                25,
                "Amount of Flint required."
            );

            FlintGathererRewardPrefab = SyncConfig(
                "12 - Quest - Meadows - Flint Gatherer",
                "03 - Reward Prefab",
                "Coins",
                "Prefab name of the reward."
            );

            // The defaults trade 25 Flint for 50 Coins, which is 2 Coins per Flint.
            FlintGathererRewardAmount = SyncConfig(
                "12 - Quest - Meadows - Flint Gatherer",
                "04 - Reward Amount",
                50,
                "Amount of the reward."
            );

            // 13 - Quest - Meadows - Berry Forager

            BerryForagerEnabled = SyncConfig(
                "13 - Quest - Meadows - Berry Forager",
                "01 - Enabled",
                true,
                "Enable or disable Berry Forager."
            );

            // The defaults ask for 50 Raspberries.
            BerryForagerRequiredAmount = SyncConfig(
                "13 - Quest - Meadows - Berry Forager",
                "02 - Required Amount",
                50,
                "Amount of Raspberries required."
            );

            BerryForagerRewardPrefab = SyncConfig(
                "13 - Quest - Meadows - Berry Forager",
                "03 - Reward Prefab",
                "Coins",
                "Prefab name of the reward."
            );

            // At the defaults, 40 Coins for 50 Raspberries works out to 0.8 Coin per berry, the
            // lowest Coin reward of the three Meadows quests.
            BerryForagerRewardAmount = SyncConfig(
                "13 - Quest - Meadows - Berry Forager",
                "04 - Reward Amount",
                40,
                "Amount of the reward."
            );

            // 20 - Quest - Black Forest - Corewood Cutter

            CorewoodCutterEnabled = SyncConfig(
                "20 - Quest - Black Forest - Corewood Cutter",
                "01 - Enabled",
                true,
                "Enable or disable Corewood Cutter."
            );

            // The defaults ask for 60 Core Wood and reward 16 CopperOre. Section numbers 20 to 22
            // hold the Black Forest quests, 30 to 32 the Swamps, and so on in steps of ten up to
            // 70 to 72 for the Ashlands.
            CorewoodCutterRequiredAmount = SyncConfig(
                "20 - Quest - Black Forest - Corewood Cutter",
                "02 - Required Amount",
                60,
                "Amount of Core Wood required."
            );

            CorewoodCutterRewardPrefab = SyncConfig(
                "20 - Quest - Black Forest - Corewood Cutter",
                "03 - Reward Prefab",
                "CopperOre",
                "Prefab name of the reward."
            );

            CorewoodCutterRewardAmount = SyncConfig(
                "20 - Quest - Black Forest - Corewood Cutter",
                "04 - Reward Amount",
                16,
                "Amount of the reward."
            );

            // 21 - Quest - Black Forest - Thistle Forager

            ThistleForagerEnabled = SyncConfig(
                "21 - Quest - Black Forest - Thistle Forager",
                "01 - Enabled",
                true,
                "Enable or disable Thistle Forager."
            );

            ThistleForagerRequiredAmount = SyncConfig(
                "21 - Quest - Black Forest - Thistle Forager",
                "02 - Required Amount",
                40,
                "Amount of Thistle required."
            );

            ThistleForagerRewardPrefab = SyncConfig(
                "21 - Quest - Black Forest - Thistle Forager",
                "03 - Reward Prefab",
                "TinOre",
                "Prefab name of the reward."
            );

            // The defaults give 8 TinOre for 40 Thistle, which is one ore per 5 Thistle.
            ThistleForagerRewardAmount = SyncConfig(
                "21 - Quest - Black Forest - Thistle Forager",
                "04 - Reward Amount",
                8,
                "Amount of the reward."
            );

            // 22 - Quest - Black Forest - Troll Trouble

            TrollTroubleEnabled = SyncConfig(
                "22 - Quest - Black Forest - Troll Trouble",
                "01 - Enabled",
                true,
                "Enable or disable Troll Trouble."
            );

            // The defaults are 5 Troll kills for 5 SurtlingCore.
            TrollTroubleRequiredAmount = SyncConfig(
                "22 - Quest - Black Forest - Troll Trouble",
                "02 - Required Amount",
                5,
                "Number of Trolls that must be killed."
            );

            TrollTroubleRewardPrefab = SyncConfig(
                "22 - Quest - Black Forest - Troll Trouble",
                "03 - Reward Prefab",
                "SurtlingCore",
                "Prefab name of the reward."
            );

            TrollTroubleRewardAmount = SyncConfig(
                "22 - Quest - Black Forest - Troll Trouble",
                "04 - Reward Amount",
                5,
                "Amount of the reward."
            );

            // 30 - Quest - Swamps - Chains of the Mire

            ChainsOfTheMireEnabled = SyncConfig(
                "30 - Quest - Swamps - Chains of the Mire",
                "01 - Enabled",
                true,
                "Enable or disable Chains of the Mire."
            );

            // The defaults are 10 Chain for a single WitheredBone.
            ChainsOfTheMireRequiredAmount = SyncConfig(
                "30 - Quest - Swamps - Chains of the Mire",
                "02 - Required Amount",
                10,
                "Amount of Chain required."
            );

            ChainsOfTheMireRewardPrefab = SyncConfig(
                "30 - Quest - Swamps - Chains of the Mire",
                "03 - Reward Prefab",
                "WitheredBone",
                "Prefab name of the reward."
            );

            ChainsOfTheMireRewardAmount = SyncConfig(
                "30 - Quest - Swamps - Chains of the Mire",
                "04 - Reward Amount",
                1,
                "Amount of the reward."
            );

            // 31 - Quest - Swamps - Ooze Exterminator

            OozeExterminatorEnabled = SyncConfig(
                "31 - Quest - Swamps - Ooze Exterminator",
                "01 - Enabled",
                true,
                "Enable or disable Ooze Exterminator."
            );

            // With the default of 1, a single Oozer kill is enough for the default 10 Guck.
            OozeExterminatorRequiredAmount = SyncConfig(
                "31 - Quest - Swamps - Ooze Exterminator",
                "02 - Required Amount",
                1,
                "Number of Oozers that must be killed."
            );

            OozeExterminatorRewardPrefab = SyncConfig(
                "31 - Quest - Swamps - Ooze Exterminator",
                "03 - Reward Prefab",
                "Guck",
                "Prefab name of the reward."
            );

            OozeExterminatorRewardAmount = SyncConfig(
                "31 - Quest - Swamps - Ooze Exterminator",
                "04 - Reward Amount",
                10,
                "Amount of the reward."
            );

            // 32 - Quest - Swamps - Abomination Slayer

            AbominationSlayerEnabled = SyncConfig(
                "32 - Quest - Swamps - Abomination Slayer",
                "01 - Enabled",
                true,
                "Enable or disable Abomination Slayer."
            );

            // The defaults are 5 Abomination kills for 10 IronScrap.
            AbominationSlayerRequiredAmount = SyncConfig(
                "32 - Quest - Swamps - Abomination Slayer",
                "02 - Required Amount",
                5,
                "Number of Abominations that must be killed."
            );

            AbominationSlayerRewardPrefab = SyncConfig(
                "32 - Quest - Swamps - Abomination Slayer",
                "03 - Reward Prefab",
                "IronScrap",
                "Prefab name of the reward."
            );

            AbominationSlayerRewardAmount = SyncConfig(
                "32 - Quest - Swamps - Abomination Slayer",
                "04 - Reward Amount",
                10,
                "Amount of the reward."
            );

            // 40 - Quest - Mountain - Frozen Harvest

            FrozenHarvestEnabled = SyncConfig(
                "40 - Quest - Mountain - Frozen Harvest",
                "01 - Enabled",
                true,
                "Enable or disable Frozen Harvest."
            );

            // The defaults are 30 Freeze Glands for 5 JuteRed.
            FrozenHarvestRequiredAmount = SyncConfig(
                "40 - Quest - Mountain - Frozen Harvest",
                "02 - Required Amount",
                30,
                "Amount of Freeze Glands required."
            );

            FrozenHarvestRewardPrefab = SyncConfig(
                "40 - Quest - Mountain - Frozen Harvest",
                "03 - Reward Prefab",
                "JuteRed",
                "Prefab name of the reward."
            );

            FrozenHarvestRewardAmount = SyncConfig(
                "40 - Quest - Mountain - Frozen Harvest",
                "04 - Reward Amount",
                5,
                "Amount of the reward."
            );

            // 41 - Quest - Mountain - Fangs in the Frost

            FangsInTheFrostEnabled = SyncConfig(
                "41 - Quest - Mountain - Fangs in the Frost",
                "01 - Enabled",
                true,
                "Enable or disable Fangs in the Frost."
            );

            // The defaults are 3 Fenring kills for 6 WolfHairBundle, which is two per kill.
            FangsInTheFrostRequiredAmount = SyncConfig(
                "41 - Quest - Mountain - Fangs in the Frost",
                "02 - Required Amount",
                3,
                "Number of Fenrings that must be killed."
            );

            FangsInTheFrostRewardPrefab = SyncConfig(
                "41 - Quest - Mountain - Fangs in the Frost",
                "03 - Reward Prefab",
                "WolfHairBundle",
                "Prefab name of the reward."
            );

            FangsInTheFrostRewardAmount = SyncConfig(
                "41 - Quest - Mountain - Fangs in the Frost",
                "04 - Reward Amount",
                6,
                "Amount of the reward."
            );

            // 42 - Quest - Mountain - Stonebound Giants

            StoneboundGiantsEnabled = SyncConfig(
                "42 - Quest - Mountain - Stonebound Giants",
                "01 - Enabled",
                true,
                "Enable or disable Stonebound Giants."
            );

            // The defaults are 2 Stone Golem kills for 10 SilverOre.
            StoneboundGiantsRequiredAmount = SyncConfig(
                "42 - Quest - Mountain - Stonebound Giants",
                "02 - Required Amount",
                2,
                "Number of Stone Golems that must be killed."
            );

            StoneboundGiantsRewardPrefab = SyncConfig(
                "42 - Quest - Mountain - Stonebound Giants",
                "03 - Reward Prefab",
                "SilverOre",
                "Prefab name of the reward."
            );

            StoneboundGiantsRewardAmount = SyncConfig(
                "42 - Quest - Mountain - Stonebound Giants",
                "04 - Reward Amount",
                10,
                "Amount of the reward."
            );

            // 50 - Quest - Plains - Death From Above

            DeathFromAboveEnabled = SyncConfig(
                "50 - Quest - Plains - Death From Above",
                "01 - Enabled",
                true,
                "Enable or disable Death From Above."
            );

            // The defaults are 10 Deathsquito kills for 10 Tar.
            DeathFromAboveRequiredAmount = SyncConfig(
                "50 - Quest - Plains - Death From Above",
                "02 - Required Amount",
                10,
                "Number of Deathsquitos that must be killed."
            );

            DeathFromAboveRewardPrefab = SyncConfig(
                "50 - Quest - Plains - Death From Above",
                "03 - Reward Prefab",
                "Tar",
                "Prefab name of the reward."
            );

            DeathFromAboveRewardAmount = SyncConfig(
                "50 - Quest - Plains - Death From Above",
                "04 - Reward Amount",
                10,
                "Amount of the reward."
            );

            // 51 - Quest - Plains - A Vile Hunt

            AVileHuntEnabled = SyncConfig(
                "51 - Quest - Plains - A Vile Hunt",
                "01 - Enabled",
                true,
                "Enable or disable A Vile Hunt."
            );

            // The defaults are 1 Vile creature kill for 10 IronOre.
            AVileHuntRequiredAmount = SyncConfig(
                "51 - Quest - Plains - A Vile Hunt",
                "02 - Required Amount",
                1,
                "Number of Vile creatures that must be killed."
            );

            AVileHuntRewardPrefab = SyncConfig(
                "51 - Quest - Plains - A Vile Hunt",
                "03 - Reward Prefab",
                "IronOre",
                "Prefab name of the reward."
            );

            AVileHuntRewardAmount = SyncConfig(
                "51 - Quest - Plains - A Vile Hunt",
                "04 - Reward Amount",
                10,
                "Amount of the reward."
            );

            // 52 - Quest - Plains - Berserker Hunt

            BerserkerHuntEnabled = SyncConfig(
                "52 - Quest - Plains - Berserker Hunt",
                "01 - Enabled",
                true,
                "Enable or disable Berserker Hunt."
            );

            // The defaults are 30 Fuling Berserker kills for a single GoblinTotem. That is the
            // highest kill count among the quest defaults; the others range from 1 to 10.
            BerserkerHuntRequiredAmount = SyncConfig(
                "52 - Quest - Plains - Berserker Hunt",
                "02 - Required Amount",
                30,
                "Number of Fuling Berserkers that must be killed."
            );

            BerserkerHuntRewardPrefab = SyncConfig(
                "52 - Quest - Plains - Berserker Hunt",
                "03 - Reward Prefab",
                "GoblinTotem",
                "Prefab name of the reward."
            );

            BerserkerHuntRewardAmount = SyncConfig(
                "52 - Quest - Plains - Berserker Hunt",
                "04 - Reward Amount",
                1,
                "Amount of the reward."
            );

            // 60 - Quest - Mistlands - Mistcap Forager

            MistcapForagerEnabled = SyncConfig(
                "60 - Quest - Mistlands - Mistcap Forager",
                "01 - Enabled",
                true,
                "Enable or disable Mistcap Forager."
            );

            // The key here is "02 - Magecap Required Amount", not the "02 - Required Amount" used
            // in every other quest section.
            MistcapForagerRequiredAmount = SyncConfig(
                "60 - Quest - Mistlands - Mistcap Forager",
                "02 - Magecap Required Amount",
                25,
                "Amount of Magecaps required."
            );

            // This third key shifts the reward keys of this section to "04" and "05", one step
            // later than in the other quests. With the defaults, the quest asks for 25 Magecaps
            // and 25 Jotun Puffs together.
            MistcapForagerSecondRequiredAmount = SyncConfig(
                "60 - Quest - Mistlands - Mistcap Forager",
                "03 - Jotun Puff Required Amount",
                25,
                "Amount of Jotun Puffs required."
            );

            MistcapForagerRewardPrefab = SyncConfig(
                "60 - Quest - Mistlands - Mistcap Forager",
                "04 - Reward Prefab",
                "RoyalJelly",
                "Prefab name of the reward."
            );

            // With the defaults, 10 RoyalJelly is paid for the combined 50 items, which is one per
            // 5 items.
            MistcapForagerRewardAmount = SyncConfig(
                "60 - Quest - Mistlands - Mistcap Forager",
                "05 - Reward Amount",
                10,
                "Amount of the reward."
            );

            // 61 - Quest - Mistlands - Trophy in the Mist

            TrophyInTheMistEnabled = SyncConfig(
                "61 - Quest - Mistlands - Trophy in the Mist",
                "01 - Enabled",
                true,
                "Enable or disable Trophy in the Mist."
            );

            // The defaults are 1 Gjall Trophy for 2 BlackCore.
            TrophyInTheMistRequiredAmount = SyncConfig(
                "61 - Quest - Mistlands - Trophy in the Mist",
                "02 - Required Amount",
                1,
                "Amount of Gjall Trophies required."
            );

            TrophyInTheMistRewardPrefab = SyncConfig(
                "61 - Quest - Mistlands - Trophy in the Mist",
                "03 - Reward Prefab",
                "BlackCore",
                "Prefab name of the reward."
            );

            TrophyInTheMistRewardAmount = SyncConfig(
                "61 - Quest - Mistlands - Trophy in the Mist",
                "04 - Reward Amount",
                2,
                "Amount of the reward."
            );

            // 62 - Quest - Mistlands - Soldier Breaker

            SoldierBreakerEnabled = SyncConfig(
                "62 - Quest - Mistlands - Soldier Breaker",
                "01 - Enabled",
                true,
                "Enable or disable Soldier Breaker."
            );

            // The defaults are 6 Seeker Soldier kills for 1 TrophySeekerBrute.
            SoldierBreakerRequiredAmount = SyncConfig(
                "62 - Quest - Mistlands - Soldier Breaker",
                "02 - Required Amount",
                6,
                "Number of Seeker Soldiers that must be killed."
            );

            SoldierBreakerRewardPrefab = SyncConfig(
                "62 - Quest - Mistlands - Soldier Breaker",
                "03 - Reward Prefab",
                "TrophySeekerBrute",
                "Prefab name of the reward."
            );

            SoldierBreakerRewardAmount = SyncConfig(
                "62 - Quest - Mistlands - Soldier Breaker",
                "04 - Reward Amount",
                1,
                "Amount of the reward."
            );

            // 70 - Quest - Ashlands - Serpent of the Red Sea

            SerpentOfTheRedSeaEnabled = SyncConfig(
                "70 - Quest - Ashlands - Serpent of the Red Sea",
                "01 - Enabled",
                true,
                "Enable or disable Serpent of the Red Sea."
            );

            // The defaults are 5 Bonemaw Serpent kills for 1 BellFragment.
            SerpentOfTheRedSeaRequiredAmount = SyncConfig(
                "70 - Quest - Ashlands - Serpent of the Red Sea",
                "02 - Required Amount",
                5,
                "Number of Bonemaw Serpents that must be killed."
            );

            SerpentOfTheRedSeaRewardPrefab = SyncConfig(
                "70 - Quest - Ashlands - Serpent of the Red Sea",
                "03 - Reward Prefab",
                "BellFragment",
                "Prefab name of the reward."
            );

            SerpentOfTheRedSeaRewardAmount = SyncConfig(
                "70 - Quest - Ashlands - Serpent of the Red Sea",
                "04 - Reward Amount",
                1,
                "Amount of the reward."
            );

            // 71 - Quest - Ashlands - Spoils of the Fallen

            SpoilsOfTheFallenEnabled = SyncConfig(
                "71 - Quest - Ashlands - Spoils of the Fallen",
                "01 - Enabled",
                true,
                "Enable or disable Spoils of the Fallen."
            );

            // The defaults are 1 Fallen Valkyrie Trophy for 1 GemstoneBlue.
            SpoilsOfTheFallenRequiredAmount = SyncConfig(
                "71 - Quest - Ashlands - Spoils of the Fallen",
                "02 - Required Amount",
                1,
                "Amount of Fallen Valkyrie Trophies required."
            );

            SpoilsOfTheFallenRewardPrefab = SyncConfig(
                "71 - Quest - Ashlands - Spoils of the Fallen",
                "03 - Reward Prefab",
                "GemstoneBlue",
                "Prefab name of the reward."
            );

            SpoilsOfTheFallenRewardAmount = SyncConfig(
                "71 - Quest - Ashlands - Spoils of the Fallen",
                "04 - Reward Amount",
                1,
                "Amount of the reward."
            );

            // 72 - Quest - Ashlands - Heart of the Morgen

            HeartOfTheMorgenEnabled = SyncConfig(
                "72 - Quest - Ashlands - Heart of the Morgen",
                "01 - Enabled",
                true,
                "Enable or disable Heart of the Morgen."
            );

            // The defaults are 5 Morgen kills for 1 MoltenCore.
            HeartOfTheMorgenRequiredAmount = SyncConfig(
                "72 - Quest - Ashlands - Heart of the Morgen",
                "02 - Required Amount",
                5,
                "Number of Morgens that must be killed."
            );

            HeartOfTheMorgenRewardPrefab = SyncConfig(
                "72 - Quest - Ashlands - Heart of the Morgen",
                "03 - Reward Prefab",
                "MoltenCore",
                "Prefab name of the reward."
            );

            // The last call. Once it returns, every property declared above has been assigned,
            // either to an entry or to null if the context was missing.
            HeartOfTheMorgenRewardAmount = SyncConfig(
                "72 - Quest - Ashlands - Heart of the Morgen",
                "04 - Reward Amount",
                1,
                "Amount of the reward."
            );
        }
    }
}
