/*
 * Registers the mod's content with the game at load time: companion rings and their upgrade
 * recipes, pet gems, fire wisps, loot boxes, a saddle, creature attack items, red troll
 * throwables, effect and NPC prefabs, and tameable creatures. RegisterAll is the single entry
 * point and runs three private steps in a fixed order: items, then effect prefabs, then creatures.
 * Items are built through ItemManager from the caller's bundle and stored in static properties
 * with private setters, so those properties stay null until RegisterAll has run. Recipes refer to
 * other items by prefab name strings, which forms upgrade chains in which each tier consumes the
 * ring below it.
 */
using BepInEx;
using HarmonyLib;
using ItemManager;
using System.Linq;
using UnityEngine;
using static OfferingBowl;
using static ItemSets;
using static ItemDrop.ItemData;

namespace WelveNor.Registration
{
    /// <summary>
    /// Static holder for the registered item handles, with no instance state. Calling RegisterAll a
    /// second time constructs a new set of ItemManager items under the same prefab names and
    /// overwrites these properties with the new handles.
    /// </summary>
    public static class Item
    {
        /// <summary>
        /// Fire wisp tiers. Tier 1 is the base wisp, and tiers 2 and 3 are Artisan Table upgrades
        /// that each consume the tier below.
        /// </summary>
        public static ItemManager.Item Demister_Fire_Selririo { get; private set; }
        public static ItemManager.Item Demister_Fire_Selririo2 { get; private set; }
        public static ItemManager.Item Demister_Fire_Selririo3 { get; private set; }

        /// <summary>
        /// There is no Ring_Ridgeback_Selririo property. The first Ridgeback tier is Selririo2, and
        /// Selririo3 is its upgrade.
        /// </summary>
        public static ItemManager.Item Ring_Ridgeback_Selririo2 { get; private set; }
        public static ItemManager.Item Ring_Ridgeback_Selririo3 { get; private set; }
        /// <summary>
        /// Eikpyrnir tiers 1 to 3 get Forge recipes in RegisterItem. Tier 4 gets only a name and
        /// description.
        /// </summary>
        public static ItemManager.Item Ring_Eikpyrnir_Selririo { get; private set; }
        public static ItemManager.Item Ring_Eikpyrnir_Selririo2 { get; private set; }
        public static ItemManager.Item Ring_Eikpyrnir_Selririo3 { get; private set; }
        public static ItemManager.Item Ring_Eikpyrnir_Selririo4 { get; private set; }
        public static ItemManager.Item Ring_SnappingTurtle_Selririo { get; private set; }
        public static ItemManager.Item Ring_SnappingTurtle_Selririo2 { get; private set; }
        public static ItemManager.Item Ring_SnappingTurtle_Selririo3 { get; private set; }
        /// <summary>
        /// Crystal rings, with the S_ prefix. Every one of them is given a name and description but
        /// no station or ingredients in this class.
        /// </summary>
        public static ItemManager.Item S_Ring_Croc_Selririo { get; private set; }
        /// <summary>
        /// Pet gems are the first ingredient of each ring chain. None of the gems gets a recipe in
        /// RegisterItem.
        /// </summary>
        public static ItemManager.Item Gem_Pet_Boar_Ridgeback { get; private set; }
        public static ItemManager.Item Gem_Pet_Turtle { get; private set; }
        public static ItemManager.Item Gem_Pet_Bear { get; private set; }
        public static ItemManager.Item Gem_Pet_Lox { get; private set; }
        public static ItemManager.Item Gem_Pet_Boar_Eikpyrnir { get; private set; }
        /// <summary>
        /// Two separate bear chains: Selririo2 then Selririo, and Selririo3 then Selririo4 then
        /// Selririo5. No recipe links one chain to the other.
        /// </summary>
        public static ItemManager.Item Ring_SnowBear_Selririo { get; private set; }
        public static ItemManager.Item Ring_SnowBear_Selririo2 { get; private set; }
        public static ItemManager.Item Ring_SnowBear_Selririo3 { get; private set; }
        public static ItemManager.Item Ring_SnowBear_Selririo4 { get; private set; }
        public static ItemManager.Item Ring_SnowBear_Selririo5 { get; private set; }
        public static ItemManager.Item Ring_Lox_Selririo { get; private set; }
        public static ItemManager.Item Ring_Lox_Selririo2 { get; private set; }
        public static ItemManager.Item Ring_Lox_Selririo3 { get; private set; }
        public static ItemManager.Item Ring_Lox_Selririo4 { get; private set; }
        public static ItemManager.Item Ring_Lox_Selririo5 { get; private set; }
        public static ItemManager.Item S_Ring_SkyLox_Selririo { get; private set; }
        public static ItemManager.Item S_Ring_SpectralBoar { get; private set; }
        public static ItemManager.Item S_Ring_DvergrHorse_Selririo { get; private set; }
        public static ItemManager.Item S_Ring_RedTroll_Selririo_K { get; private set; }
        public static ItemManager.Item S_Ring_RedTroll_Selririo_T { get; private set; }
        public static ItemManager.Item S_Ring_RedTroll_Selririo { get; private set; }
        /// <summary>
        /// Registered with a name and description only; no recipe is added for the saddle.
        /// </summary>
        public static ItemManager.Item Saddle_SilverBear_Selririo { get; private set; }

        /// <summary>
        /// Snow bear attack items, registered like any other item with short one-word texts. No
        /// recipe in this class uses them or produces them.
        /// </summary>
        public static ItemManager.Item ATK_BearSnow_RSwipe { get; private set; }
        public static ItemManager.Item ATK_BearSnow_Claws { get; private set; }

        /// <summary>
        /// Red troll throwables. The matching projectile and destruction effect are registered as
        /// plain prefabs at the end of RegisterItem.
        /// </summary>
        public static ItemManager.Item redtroll_log_selririo { get; private set; }
        public static ItemManager.Item redtroll_log_yggmini { get; private set; }
        public static ItemManager.Item troll_throwfirerock_Selririo { get; private set; }

        // Loot Box Registration
        public static ItemManager.Item LootBox_Selririo_0 { get; private set; }
        /// <summary>
        /// Loot box tiers 0 to 2 are built as plain items with empty English descriptions. Nothing
        /// in this class defines their contents or what happens when they are used.
        /// </summary>
        public static ItemManager.Item LootBox_Selririo_1 { get; private set; }
        public static ItemManager.Item LootBox_Selririo_2 { get; private set; }

        // Creature Registration
        public static CreatureManager.Creature Bear_Snow_Adult_Selririo { get; private set; }
        public static CreatureManager.Creature Bear_Snow_Adult_Selririo2 { get; private set; }
        public static CreatureManager.Creature Bear_Snow_Adult_Selririo3 { get; private set; }
        public static CreatureManager.Creature Bear_Aesir_Selririo { get; private set; }
        public static CreatureManager.Creature Bear_Aesir_Selririo2 { get; private set; }
        /// <summary>
        /// Red troll creatures in three ages. The red troll crystal ring descriptions name Kid,
        /// Teen and Adult, matching the _Kid, _Teen and unsuffixed names.
        /// </summary>
        public static CreatureManager.Creature RedTrollBerserker_Selririo { get; private set; }
        public static CreatureManager.Creature RedTrollBerserker_Selririo_Kid { get; private set; }
        public static CreatureManager.Creature RedTrollBerserker_Selririo_Teen { get; private set; }

        /// <summary>
        /// bundleName is the asset bundle that ItemManager loads the item prefabs from. The steps
        /// run in sequence and none is wrapped in a try, so an exception thrown in one step leaves
        /// the later steps unrun.
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            // Call the individual registration methods
            RegisterItem(bundleName);
            // RegisterFX and RegisterCreature ignore bundleName and always load from the literal
            // "welvenor" bundle, as do the two prefabs at the end of RegisterItem.
            // Passing another bundle name moves only the ItemManager items.
            RegisterFX(bundleName);
            RegisterCreature(bundleName);
        }

        /// <summary>
        /// Each block follows the same pattern: construct the item from its prefab name, set the
        /// English name and description, then optionally add a station, the ingredients by prefab
        /// name, and CraftAmount. Ingredients are matched by string, so renaming a prefab means
        /// updating every recipe that lists it, and a misspelt name is not caught by the compiler.
        /// The recipe for Ring_SnowBear_Selririo names Selririo2 as a string before that item is
        /// constructed, so the recipes here depend on names rather than on the order in which items
        /// are constructed.
        /// </summary>
        private static void RegisterItem(string bundleName)
        {
            // Ridgeback Boar Gem Item

            Gem_Pet_Boar_Ridgeback = new ItemManager.Item(bundleName, "Gem_Pet_Boar_Ridgeback");
            Gem_Pet_Boar_Ridgeback.Name.English("Ridgeback Boar Gem");
            Gem_Pet_Boar_Ridgeback.Description.English("Gem Infused Ridgeback Boar. Youll need a Boar Trophy and Flint to craft this into a Summoner Ring");

            // Turtle Item 

            Gem_Pet_Turtle = new ItemManager.Item(bundleName, "Gem_Pet_Turtle");
            // Consumed by Snapping Turtle Ring I, together with TrophyTheElder and Bronze.
            Gem_Pet_Turtle.Name.English("Snapping Turtle Gem");
            Gem_Pet_Turtle.Description.English("Gem Infused Turtle Gem.");

            // Snow Bear Item 

            Gem_Pet_Bear = new ItemManager.Item(bundleName, "Gem_Pet_Bear");
            // Consumed by Ring_SnowBear_Selririo2, the first tier of the bear chain, not by the
            // tier named without a number.
            Gem_Pet_Bear.Name.English("Snow Bear Gem");
            Gem_Pet_Bear.Description.English("Gem Infused Snow Bear.");

            // Lox Item 

            Gem_Pet_Lox = new ItemManager.Item(bundleName, "Gem_Pet_Lox");
            // Consumed by Lox Ring I, together with BlackMetal and TrophyLox.
            Gem_Pet_Lox.Name.English("Lox Gem");
            Gem_Pet_Lox.Description.English("Gem Infused Lox.");

            // Eikpyrnir Item

            Gem_Pet_Boar_Eikpyrnir = new ItemManager.Item(bundleName, "Gem_Pet_Boar_Eikpyrnir");
            // Consumed by the first Eikpyrnir ring alongside the Ridgeback II ring. Reaching any
            // Eikpyrnir tier therefore uses two gems in total, the Ridgeback gem and this one.
            Gem_Pet_Boar_Eikpyrnir.Name.English("Eikpynir Gem");
            Gem_Pet_Boar_Eikpyrnir.Description.English("Gem Infused Eikpyrnir.");

            // Register Black Ridgeback Ring

            Ring_Ridgeback_Selririo2 = new ItemManager.Item(bundleName, "Ring_Ridgeback_Selririo2");
            // First Ridgeback tier. One Ridgeback gem, one TrophyBoar and one Flint at a Workbench
            // yield one ring.
            Ring_Ridgeback_Selririo2.Name.English("Ridgeback Ring I");
            // Rich text: the color tags render in the tooltip and each \r\n pair breaks a line.
            // The same summon help block appears in Ridgeback II and the first Eikpyrnir ring,
            // while the higher tiers use a one-line description.
            Ring_Ridgeback_Selririo2.Description.English("Spawns a Ridgeback Boar Companion Mount on Equip.\r\n\r\nUse the Summon Ring to call and manage your companion.\r\n\r\n<color=#4BF14B>Shift + R</color> — Summon\r\n<color=#4BF14B>Shift + Q</color> — Unsummon\r\n<color=#4BF14B>Shift + I</color> — Open Companion Stats\r\n" +
                "<color=#E6A23C>Check Valheim Compendium for more info</color>");
            // The second argument is the required station level. Every recipe in this method
            // passes 0.
            Ring_Ridgeback_Selririo2.Crafting.Add(ItemManager.CraftingTable.Workbench, 0);
            // Arguments are the ingredient prefab name, the amount, and a third value that every
            // recipe in this method leaves at 0.
            Ring_Ridgeback_Selririo2.RequiredItems.Add("Gem_Pet_Boar_Ridgeback", 1, 0);
            Ring_Ridgeback_Selririo2.RequiredItems.Add("TrophyBoar", 1, 0);
            Ring_Ridgeback_Selririo2.RequiredItems.Add("Flint", 1, 0);
            // Every recipe in this class sets CraftAmount to 1, so each craft yields a single
            // item.
            Ring_Ridgeback_Selririo2.CraftAmount = 1;

            // Upgrade Ridgeback Ring

            Ring_Ridgeback_Selririo3 = new ItemManager.Item(bundleName, "Ring_Ridgeback_Selririo3");
            // Tier II is the last Ridgeback recipe at the Workbench. The next upgrade, the first
            // Eikpyrnir ring, moves to the Forge.
            Ring_Ridgeback_Selririo3.Name.English("Ridgeback Ring II");
            Ring_Ridgeback_Selririo3.Description.English("Spawns a Black Ridgeback Boar Companion Mount on Equip.\r\n\r\nUse the Summon Ring to call and manage your companion.\r\n\r\n<color=#4BF14B>Shift + R</color> — Summon\r\n<color=#4BF14B>Shift + Q</color> — Unsummon\r\n<color=#4BF14B>Shift + I</color> — Open Companion Stats\r\n" +
                "<color=#E6A23C>Check Valheim Compendium for more info</color>");
            Ring_Ridgeback_Selririo3.Crafting.Add(ItemManager.CraftingTable.Workbench, 0);
            // Upgrades consume the previous tier's ring, so crafting replaces the old companion
            // ring rather than adding a second one. The Ridgeback chain runs
            // Gem_Pet_Boar_Ridgeback, then Selririo2, then Selririo3, then into the Eikpyrnir rings.
            Ring_Ridgeback_Selririo3.RequiredItems.Add("Ring_Ridgeback_Selririo2", 1, 0);
            Ring_Ridgeback_Selririo3.RequiredItems.Add("TrophyBoar", 1, 0);
            Ring_Ridgeback_Selririo3.RequiredItems.Add("Copper", 1, 0);
            Ring_Ridgeback_Selririo3.CraftAmount = 1;

            // Eikpyrnir Rings 

            Ring_Eikpyrnir_Selririo = new ItemManager.Item(bundleName, "Ring_Eikpyrnir_Selririo");
            // The first Forge recipe in the Ridgeback line. It consumes the Ridgeback II ring and
            // the Eikpyrnir gem, plus TrophyBoar and TrophyEikthyr.
            Ring_Eikpyrnir_Selririo.Name.English("Eikpyrnir Ring");
            Ring_Eikpyrnir_Selririo.Description.English("Spawns an Eikpyrnir Boar Companion Mount on Equip.\r\n\r\nUse the Summon Ring to call and manage your companion.\r\n\r\n<color=#4BF14B>Shift + R</color> — Summon\r\n<color=#4BF14B>Shift + Q</color> — Unsummon\r\n<color=#4BF14B>Shift + I</color> — Open Companion Stats\r\n" +
                "<color=#E6A23C>Check Valheim Compendium for more info</color>");
            Ring_Eikpyrnir_Selririo.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            Ring_Eikpyrnir_Selririo.RequiredItems.Add("Ring_Ridgeback_Selririo3", 1, 0);
            Ring_Eikpyrnir_Selririo.RequiredItems.Add("TrophyBoar", 1, 0);
            Ring_Eikpyrnir_Selririo.RequiredItems.Add("TrophyEikthyr", 1, 0);
            Ring_Eikpyrnir_Selririo.RequiredItems.Add("Gem_Pet_Boar_Eikpyrnir", 1, 0);
            Ring_Eikpyrnir_Selririo.CraftAmount = 1;

            // Eikpyrnir Rings Boar Blue 

            Ring_Eikpyrnir_Selririo2 = new ItemManager.Item(bundleName, "Ring_Eikpyrnir_Selririo2");
            // From tier II on, the Eikpyrnir descriptions drop the summon key help text.
            Ring_Eikpyrnir_Selririo2.Name.English("Eikpyrnir Ring II");
            Ring_Eikpyrnir_Selririo2.Description.English("Spawns a Blue Eikpyrnir Boar Companion Mount on Equip.");
            Ring_Eikpyrnir_Selririo2.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            // Each Eikpyrnir upgrade keeps a TrophyBoar and consumes the ring below. Going from
            // the Ridgeback gem to Eikpyrnir III costs five TrophyBoar in total: one each for
            // Ridgeback I, Ridgeback II, and Eikpyrnir I, II and III.
            Ring_Eikpyrnir_Selririo2.RequiredItems.Add("Ring_Eikpyrnir_Selririo", 1, 0);
            Ring_Eikpyrnir_Selririo2.RequiredItems.Add("TrophyBoar", 1, 0);
            Ring_Eikpyrnir_Selririo2.RequiredItems.Add("TrophyFrostTroll", 1, 0);
            Ring_Eikpyrnir_Selririo2.RequiredItems.Add("Bronze", 1, 0);
            Ring_Eikpyrnir_Selririo2.CraftAmount = 1;

            // Eikpyrnir White Boar 

            Ring_Eikpyrnir_Selririo3 = new ItemManager.Item(bundleName, "Ring_Eikpyrnir_Selririo3");
            Ring_Eikpyrnir_Selririo3.Name.English("Eikpyrnir Ring III");
            Ring_Eikpyrnir_Selririo3.Description.English("Spawns a White Eikpyrnir Snow Boar Companion Mount on Equip.");
            Ring_Eikpyrnir_Selririo3.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            // The third trophy changes per tier (TrophyEikthyr, TrophyFrostTroll,
            // TrophyCultist_Hildir), and so does the metal (none, Bronze, Silver).
            Ring_Eikpyrnir_Selririo3.RequiredItems.Add("Ring_Eikpyrnir_Selririo2", 1, 0);
            Ring_Eikpyrnir_Selririo3.RequiredItems.Add("TrophyBoar", 1, 0);
            Ring_Eikpyrnir_Selririo3.RequiredItems.Add("TrophyCultist_Hildir", 1, 0);
            Ring_Eikpyrnir_Selririo3.RequiredItems.Add("Silver", 1, 0);
            Ring_Eikpyrnir_Selririo3.CraftAmount = 1;

            // Eikpyrnir Nightfeeder Boar 

            Ring_Eikpyrnir_Selririo4 = new ItemManager.Item(bundleName, "Ring_Eikpyrnir_Selririo4");
            // No Crafting or RequiredItems call is made for tier 4, and no recipe in this method
            // consumes Ring_Eikpyrnir_Selririo3. The Eikpyrnir recipe chain therefore ends at tier
            // III here.
            Ring_Eikpyrnir_Selririo4.Name.English("Dark Eikpyrnir Ring");
            Ring_Eikpyrnir_Selririo4.Description.English("Spawns a Black Nightfeeder Eikpyrnir Boar Companion Mount on Equip.");

            // Register Snapping Turtle Rings

            Ring_SnappingTurtle_Selririo2 = new ItemManager.Item(bundleName, "Ring_SnappingTurtle_Selririo2");
            Ring_SnappingTurtle_Selririo2.Name.English("Snapping Turtle Ring I");
            Ring_SnappingTurtle_Selririo2.Description.English("Spawns a Snapping Turtle Companion Mount on Equip.");
            Ring_SnappingTurtle_Selririo2.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            // Turtle chain: Gem_Pet_Turtle, then Selririo2, then Selririo3. No item is constructed for the
            // Ring_SnappingTurtle_Selririo property, so only these two turtle rings exist.
            Ring_SnappingTurtle_Selririo2.RequiredItems.Add("Gem_Pet_Turtle", 1, 0);
            Ring_SnappingTurtle_Selririo2.RequiredItems.Add("TrophyTheElder", 1, 0);
            Ring_SnappingTurtle_Selririo2.RequiredItems.Add("Bronze", 1, 0);
            Ring_SnappingTurtle_Selririo2.CraftAmount = 1;

            // Tier II consumes tier I. Both share the same description text, so only the display
            // name tells them apart in a tooltip.
            Ring_SnappingTurtle_Selririo3 = new ItemManager.Item(bundleName, "Ring_SnappingTurtle_Selririo3");
            Ring_SnappingTurtle_Selririo3.Name.English("Snapping Turtle Ring II");
            Ring_SnappingTurtle_Selririo3.Description.English("Spawns a Snapping Turtle Companion Mount on Equip.");
            Ring_SnappingTurtle_Selririo3.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            Ring_SnappingTurtle_Selririo3.RequiredItems.Add("Ring_SnappingTurtle_Selririo2", 1, 0);
            Ring_SnappingTurtle_Selririo3.RequiredItems.Add("TrophySerpent", 1, 0);
            Ring_SnappingTurtle_Selririo3.RequiredItems.Add("Iron", 1, 0);
            Ring_SnappingTurtle_Selririo3.CraftAmount = 1;

            // Snowbear item

            Ring_SnowBear_Selririo = new ItemManager.Item(bundleName, "Ring_SnowBear_Selririo");
            Ring_SnowBear_Selririo.Name.English("Ísbjörn Silver Ring");
            Ring_SnowBear_Selririo.Description.English("Spawns a White Snow Bear Companion Mount on Equip.");
            Ring_SnowBear_Selririo.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            // Naming is inverted in this chain. Ring_SnowBear_Selririo2 is the first tier, crafted from
            // the gem, and Ring_SnowBear_Selririo is the upgrade that consumes it. The chain runs
            // Gem_Pet_Bear, then Selririo2, then Selririo.
            Ring_SnowBear_Selririo.RequiredItems.Add("Ring_SnowBear_Selririo2", 1, 0);
            Ring_SnowBear_Selririo.RequiredItems.Add("TrophyWolf", 1, 0);
            Ring_SnowBear_Selririo.RequiredItems.Add("Silver", 1, 0);
            Ring_SnowBear_Selririo.CraftAmount = 1;

            // First bear tier: one Bear gem, one TrophyBjorn and one Iron at the Forge. Adding its
            // upgrade, the full path from the gem to the Ísbjörn Silver Ring costs one
            // TrophyBjorn, one Iron, one TrophyWolf and one Silver.
            Ring_SnowBear_Selririo2 = new ItemManager.Item(bundleName, "Ring_SnowBear_Selririo2");
            Ring_SnowBear_Selririo2.Name.English("Ísbjörn Ring");
            Ring_SnowBear_Selririo2.Description.English("Spawns a Black Bear Companion Mount on Equip.");
            Ring_SnowBear_Selririo2.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            Ring_SnowBear_Selririo2.RequiredItems.Add("Gem_Pet_Bear", 1, 0);
            Ring_SnowBear_Selririo2.RequiredItems.Add("TrophyBjorn", 1, 0);
            Ring_SnowBear_Selririo2.RequiredItems.Add("Iron", 1, 0);
            Ring_SnowBear_Selririo2.CraftAmount = 1;

            Ring_SnowBear_Selririo3 = new ItemManager.Item(bundleName, "Ring_SnowBear_Selririo3");
            Ring_SnowBear_Selririo3.Name.English("Æsir Ísbjörn Ring");
            // No recipe is added to Ring_SnowBear_Selririo3 here. The Selririo4 and Selririo5 recipes below
            // therefore need a Selririo3 already in the player's inventory.
            Ring_SnowBear_Selririo3.Description.English("Spawns a Rare Aesir Grizzly Bear Cub Companion Mount on Equip.");


            Ring_SnowBear_Selririo4 = new ItemManager.Item(bundleName, "Ring_SnowBear_Selririo4");
            Ring_SnowBear_Selririo4.Name.English("Æsir Ísbjörn Ring II");
            // Tiers II and III share this description text, so only the display name tells them
            // apart.
            Ring_SnowBear_Selririo4.Description.English("Spawns a Rare Aesir Grizzly Bear Companion Mount on Equip.");
            Ring_SnowBear_Selririo4.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            // Consumes the Selririo3 ring, so the Aesir chain runs Selririo3, then Selririo4, then Selririo5. Selririo5
            // needs only the previous ring and Silver, with no trophy.
            Ring_SnowBear_Selririo4.RequiredItems.Add("Ring_SnowBear_Selririo3", 1, 0);
            Ring_SnowBear_Selririo4.RequiredItems.Add("TrophyBjorn", 1, 0);
            Ring_SnowBear_Selririo4.RequiredItems.Add("Iron", 1, 0);
            Ring_SnowBear_Selririo4.CraftAmount = 1;

            // Final Aesir tier. Starting from a Selririo3 ring, the two upgrades together cost one
            // TrophyBjorn, one Iron and one Silver.
            Ring_SnowBear_Selririo5 = new ItemManager.Item(bundleName, "Ring_SnowBear_Selririo5");
            Ring_SnowBear_Selririo5.Name.English("Æsir Ísbjörn Ring III");
            Ring_SnowBear_Selririo5.Description.English("Spawns a Rare Aesir Grizzly Bear Companion Mount on Equip.");
            Ring_SnowBear_Selririo5.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            Ring_SnowBear_Selririo5.RequiredItems.Add("Ring_SnowBear_Selririo4", 1, 0);
            Ring_SnowBear_Selririo5.RequiredItems.Add("Silver", 1, 0);
            Ring_SnowBear_Selririo5.CraftAmount = 1;

            // Lox Ring 

            Ring_Lox_Selririo = new ItemManager.Item(bundleName, "Ring_Lox_Selririo");
            Ring_Lox_Selririo.Name.English("Lox Ring I");
            Ring_Lox_Selririo.Description.English("Spawns a Lox Hopper Companion Mount on Equip.");
            Ring_Lox_Selririo.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            // Lox chain: Gem_Pet_Lox, then Lox Ring I, then Lox Ring II, which consumes
            // Ring_Lox_Selririo. Tiers III to V are registered with names and descriptions only.
            Ring_Lox_Selririo.RequiredItems.Add("Gem_Pet_Lox", 1, 0);
            Ring_Lox_Selririo.RequiredItems.Add("BlackMetal", 1, 0);
            Ring_Lox_Selririo.RequiredItems.Add("TrophyLox", 1, 0);
            Ring_Lox_Selririo.CraftAmount = 1;

            // Lox Ring II swaps BlackMetal for Silver but keeps TrophyLox. Going from the Lox gem
            // to tier II therefore uses two TrophyLox, one BlackMetal and one Silver.
            Ring_Lox_Selririo2 = new ItemManager.Item(bundleName, "Ring_Lox_Selririo2");
            Ring_Lox_Selririo2.Name.English("Lox Ring II");
            Ring_Lox_Selririo2.Description.English("Spawns a Snow Lox Hopper Companion Mount on Equip.");
            Ring_Lox_Selririo2.Crafting.Add(ItemManager.CraftingTable.Forge, 0);
            Ring_Lox_Selririo2.RequiredItems.Add("Ring_Lox_Selririo", 1, 0);
            Ring_Lox_Selririo2.RequiredItems.Add("Silver", 1, 0);
            Ring_Lox_Selririo2.RequiredItems.Add("TrophyLox", 1, 0);
            Ring_Lox_Selririo2.CraftAmount = 1;

            Ring_Lox_Selririo3 = new ItemManager.Item(bundleName, "Ring_Lox_Selririo3");
            Ring_Lox_Selririo3.Name.English("Lox Ring III");
            // From tier III on, the descriptions say Companion rather than Companion Mount, as the
            // crystal rings below also do.
            Ring_Lox_Selririo3.Description.English("Spawns a Berry Lox Hopper Companion on Equip.");

            Ring_Lox_Selririo4 = new ItemManager.Item(bundleName, "Ring_Lox_Selririo4");
            Ring_Lox_Selririo4.Name.English("Lox Ring IV");
            Ring_Lox_Selririo4.Description.English("Spawns a Golden Lox Hopper Companion on Equip.");


            Ring_Lox_Selririo5 = new ItemManager.Item(bundleName, "Ring_Lox_Selririo5");
            Ring_Lox_Selririo5.Name.English("Lox Ring V");
            Ring_Lox_Selririo5.Description.English("Spawns a Nightfeeder Lox Hopper Companion on Equip.");


            // Skylox Ring 

            S_Ring_SkyLox_Selririo = new ItemManager.Item(bundleName, "S_Ring_SkyLox_Selririo");
            // The crystal rings below share one pattern: a name and a description, with no station
            // and no ingredients.
            S_Ring_SkyLox_Selririo.Name.English("SkyLox Crystal Ring");
            S_Ring_SkyLox_Selririo.Description.English("Spawns a rare SkyLox Companion on Equip.");

            // Red Troll

            S_Ring_RedTroll_Selririo_K = new ItemManager.Item(bundleName, "S_Ring_RedTroll_Selririo_K");
            // All three red troll rings share this display name. Only the description, with Kid,
            // Teen or Adult, tells them apart in game.
            S_Ring_RedTroll_Selririo_K.Name.English("Red Troll Crystal Ring");
            S_Ring_RedTroll_Selririo_K.Description.English("Spawns Kid Red Troll Squee on Equip.");

            // Red Troll

            S_Ring_RedTroll_Selririo_T = new ItemManager.Item(bundleName, "S_Ring_RedTroll_Selririo_T");
            S_Ring_RedTroll_Selririo_T.Name.English("Red Troll Crystal Ring");
            S_Ring_RedTroll_Selririo_T.Description.English("Spawns Teen Red Troll Squee on Equip.");


            // Red Troll

            S_Ring_RedTroll_Selririo = new ItemManager.Item(bundleName, "S_Ring_RedTroll_Selririo");
            S_Ring_RedTroll_Selririo.Name.English("Red Troll Crystal Ring");
            S_Ring_RedTroll_Selririo.Description.English("Spawns Adult Red Troll Squee on Equip.");


            // Spectral Boar 

            S_Ring_SpectralBoar = new ItemManager.Item(bundleName, "S_Ring_SpectralBoar");
            // Like the other crystal rings, no recipe produces it here.
            S_Ring_SpectralBoar.Name.English("Spectral Boar Crystal Ring");
            S_Ring_SpectralBoar.Description.English("Spawns a rare Spectral Boar Companion on Equip.");

            // Dvergr Horse 

            S_Ring_DvergrHorse_Selririo = new ItemManager.Item(bundleName, "S_Ring_DvergrHorse_Selririo");
            S_Ring_DvergrHorse_Selririo.Name.English("Dvergr Crystal Ring");
            S_Ring_DvergrHorse_Selririo.Description.English("Spawns a rare Dvergr Horse Companion on Equip.");

            // Croc

            S_Ring_Croc_Selririo = new ItemManager.Item(bundleName, "S_Ring_Croc_Selririo");
            S_Ring_Croc_Selririo.Name.English("Croc Crystal Ring");
            S_Ring_Croc_Selririo.Description.English("Spawns a rare Swamp Crocodile Companion on Equip.");


            // Fire Wisp 

            Demister_Fire_Selririo = new ItemManager.Item(bundleName, "Demister_Fire_Selririo");
            // Base wisp with no recipe in this class. Its description mentions light only, while
            // tier 2 adds warmth and tier 3 adds mist clearing in their texts.
            Demister_Fire_Selririo.Name.English("Fire Wisp");
            Demister_Fire_Selririo.Description.English("Spawns a Fire Wisp that helps you see and build structures at night provides Light on Equip.");

            Demister_Fire_Selririo2 = new ItemManager.Item(bundleName, "Demister_Fire_Selririo2");
            Demister_Fire_Selririo2.Name.English("Warmth Fire Wisp");
            Demister_Fire_Selririo2.Description.English("Spawns a Fire Wisp that provides Light and Warmth on Equip.");
            Demister_Fire_Selririo2.Crafting.Add(ItemManager.CraftingTable.ArtisanTable, 0);
            // The base Fire Wisp has no recipe in this method, so this upgrade is only reachable
            // with a Fire Wisp obtained some other way. The wisp chain runs Selririo, then Selririo2, then
            // Selririo3, all at the Artisan Table.
            Demister_Fire_Selririo2.RequiredItems.Add("Demister_Fire_Selririo", 1, 0);
            // Worked cost for tier 2: one base wisp, one DragonTear, one SurtlingCore and one
            // TrophySurtling, each consumed.
            Demister_Fire_Selririo2.RequiredItems.Add("DragonTear", 1, 0);
            Demister_Fire_Selririo2.RequiredItems.Add("SurtlingCore", 1, 0);
            Demister_Fire_Selririo2.RequiredItems.Add("TrophySurtling", 1, 0);
            Demister_Fire_Selririo2.CraftAmount = 1;

            Demister_Fire_Selririo3 = new ItemManager.Item(bundleName, "Demister_Fire_Selririo3");
            Demister_Fire_Selririo3.Name.English("Legendary Fire Wisp");
            Demister_Fire_Selririo3.Description.English("Spawns a White Fire Wisp that provides Light, Warmth and Clears Mist on Equip.");
            Demister_Fire_Selririo3.Crafting.Add(ItemManager.CraftingTable.ArtisanTable, 0);
            // Tier 3 also consumes an item named Demister alongside the tier 2 wisp. The full path
            // from the base wisp therefore uses up one Demister, one BlackCore and one Softtissue.
            Demister_Fire_Selririo3.RequiredItems.Add("Demister_Fire_Selririo2", 1, 0);
            Demister_Fire_Selririo3.RequiredItems.Add("Softtissue", 1, 0);
            Demister_Fire_Selririo3.RequiredItems.Add("Demister", 1, 0);
            Demister_Fire_Selririo3.RequiredItems.Add("BlackCore", 1, 0);
            Demister_Fire_Selririo3.CraftAmount = 1;



            // Loot Boxes 

            LootBox_Selririo_0 = new ItemManager.Item(bundleName, "LootBox_Selririo_0");
            LootBox_Selririo_0.Name.English("Starter Loot Box");
            LootBox_Selririo_0.Description.English("");


            // The loot boxes differ only in prefab and display name here. None gets a recipe or a
            // description.
            LootBox_Selririo_1 = new ItemManager.Item(bundleName, "LootBox_Selririo_1");
            LootBox_Selririo_1.Name.English("Silver Reward Loot Box");
            LootBox_Selririo_1.Description.English("");


            LootBox_Selririo_2 = new ItemManager.Item(bundleName, "LootBox_Selririo_2");
            LootBox_Selririo_2.Name.English("Gold Reward Loot Box");
            LootBox_Selririo_2.Description.English("");


            // Silver Saddle 

            Saddle_SilverBear_Selririo = new ItemManager.Item(bundleName, "Saddle_SilverBear_Selririo");
            Saddle_SilverBear_Selririo.Name.English("Silver Bear Saddle");
            Saddle_SilverBear_Selririo.Description.English("Crafted Silver Saddle for Snow Bears.");




            // Bear Energy Attacks 

            ATK_BearSnow_Claws = new ItemManager.Item(bundleName, "ATK_BearSnow_Claws");
            // Name and description are short plain identifiers rather than player-facing prose.
            ATK_BearSnow_Claws.Name.English("Bear Claw");
            ATK_BearSnow_Claws.Description.English("BearClaw");

            // Snow Bear 

            ATK_BearSnow_RSwipe = new ItemManager.Item(bundleName, "ATK_BearSnow_RSwipe");
            ATK_BearSnow_RSwipe.Name.English("Bear Swipe");
            ATK_BearSnow_RSwipe.Description.English("BearSwipe");
            

            // Red Troll Log and Throwing Projectiles 

            redtroll_log_selririo = new ItemManager.Item(bundleName, "redtroll_log_selririo");
            redtroll_log_selririo.Name.English("redtrolllog");
            redtroll_log_selririo.Description.English("redtrolllog");


            // A separate prefab from redtroll_log_selririo. Its display text marks it as the small
            // log.
            redtroll_log_yggmini = new ItemManager.Item(bundleName, "redtroll_log_yggmini");
            redtroll_log_yggmini.Name.English("redtrolllogsmall");
            redtroll_log_yggmini.Description.English("redtrolllogsmall");


            troll_throwfirerock_Selririo = new ItemManager.Item(bundleName, "troll_throwfirerock_Selririo");
            troll_throwfirerock_Selririo.Name.English("redtrolllogfirerock");
            troll_throwfirerock_Selririo.Description.English("redtrolllogfirerock");

            // Red Troll Projectile and its destruction effect

            var fireRockProjectile = PrefabManager.RegisterPrefab("welvenor", "troll_throwfirerock_Projectile_Selririo");
            // These two are plain prefabs, not items. They are loaded from the literal welvenor
            // bundle through PrefabManager and get no name, description or recipe.
            var fireRockDestroyedVfx = PrefabManager.RegisterPrefab("welvenor", "vfx_troll_rock_destroyedfirerock_Selririo");
        }

        /// <summary>
        /// Registers effect, sound and NPC prefabs by name from the welvenor bundle, so they can be
        /// found by name once registered. The call itself performs the registration, and the
        /// returned values are not needed afterwards.
        /// </summary>
        private static void RegisterFX(string bundleName)
        {
            // Register all Prefab, FX VFX and SFX 

            var FX1 = PrefabManager.RegisterPrefab("welvenor", "vfx_love_pettoski_Selririo");
            var FX2 = PrefabManager.RegisterPrefab("welvenor", "sfx_loxcalfpettoski_Selririo");
            var FX3 = PrefabManager.RegisterPrefab("welvenor", "sfx_toskihellocamp_selririo");
            var FX4 = PrefabManager.RegisterPrefab("welvenor", "sfx_boar_love_Toski_Selririo");
            var FX5 = PrefabManager.RegisterPrefab("welvenor", "sfx_lox_breath_toski_Selririo");
            var FX6 = PrefabManager.RegisterPrefab("welvenor", "sfx_gjall_love_Toski_Selririo");
            // The two NPC prefabs are registered here alongside the effects rather than through
            // CreatureManager, so they get none of the taming or food settings that
            // RegisterCreature applies.
            var squeeNpc = PrefabManager.RegisterPrefab("welvenor", "NPC_Squee_Selririo");
            var toskiNpc = PrefabManager.RegisterPrefab("welvenor", "NPC_Toski_Selririo");
            // Three fire ball prefabs, named with no suffix, 0 and 1, each registered separately.
            var FX10 = PrefabManager.RegisterPrefab("welvenor", "demister_ballfirefloat");
            var FX11 = PrefabManager.RegisterPrefab("welvenor", "demister_ballfirefloat0");
            var FX12 = PrefabManager.RegisterPrefab("welvenor", "demister_ballfirefloat1");
            var FX13 = PrefabManager.RegisterPrefab("welvenor", "sfx_pickupbear_Selririo");
            var FX14 = PrefabManager.RegisterPrefab("welvenor", "vfx_HitSparksBear_Selririo");
            var FX15 = PrefabManager.RegisterPrefab("welvenor", "sfx_toski_talk_Buy");
            var FX16 = PrefabManager.RegisterPrefab("welvenor", "sfx_toski_talk_Bye");
            var FX17 = PrefabManager.RegisterPrefab("welvenor", "sfx_toski_talk_Hello");
            // Death and tombstone effects go through the same RegisterPrefab call as the sounds;
            // nothing distinguishes their kind here except the name.
            var FX18 = PrefabManager.RegisterPrefab("welvenor", "fx_death_toski_creatures");
            var FX19 = PrefabManager.RegisterPrefab("welvenor", "fx_tombstone_questfinisygg");
        }

        /// <summary>
        /// Builds each creature from the welvenor bundle with the same three settings: tameable,
        /// the same twelve food prefab names, and CanSpawn false, which leaves it out of
        /// CreatureManager's natural world spawning.
        /// </summary>
        private static void RegisterCreature(string bundleName)
        {

            // Import Prefab from Asset Bundle Creature 


            CreatureManager.Creature Bear_Snow_Adult_Yggprefab = new CreatureManager.Creature("welvenor", "Bear_Snow_Adult_Selririo")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };



            // FoodItems is one comma-separated string of item prefab names. A change to the diet
            // has to be repeated in all eight creatures, because each repeats the literal.
            CreatureManager.Creature Bear_Snow_Adult_Yggprefab2 = new CreatureManager.Creature("welvenor", "Bear_Snow_Adult_Selririo2")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };
             

            CreatureManager.Creature Bear_Snow_Adult_Yggprefab3 = new CreatureManager.Creature("welvenor", "Bear_Snow_Adult_Selririo3")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };


            // Aesir bear creatures. The Aesir ring descriptions mention a cub and an adult
            // grizzly, but nothing in this class ties a ring to a creature.
            CreatureManager.Creature Bear_Aesir_Yggprefab = new CreatureManager.Creature("welvenor", "Bear_Aesir_Selririo")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };
            CreatureManager.Creature Bear_Aesir_Yggprefab2 = new CreatureManager.Creature("welvenor", "Bear_Aesir_Selririo2")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };

            CreatureManager.Creature RedTrollBerserker_Selririo_Kid = new CreatureManager.Creature("welvenor", "RedTrollBerserker_Selririo_Kid")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };
            // Teen red troll. Its settings are identical to the Kid and adult versions, so only
            // the prefab differs.
            CreatureManager.Creature RedTrollBerserker_Selririo_Teen = new CreatureManager.Creature("welvenor", "RedTrollBerserker_Selririo_Teen")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };



            // Adult red troll, the last of the eight creatures. Like the rest, it is created from
            // welvenor regardless of bundleName.
            CreatureManager.Creature RedTrollBerserker_Selririo = new CreatureManager.Creature("welvenor", "RedTrollBerserker_Selririo")
            {
                CanBeTamed = true,
                FoodItems = "SerpentMeat, SerpentMeatCooked, RawMeat, CookedMeat, QueensJam, DeerMeat, CookedDeerMeat, WolfMeat, CookedWolfMeat, WolfMeatSkewer, LoxMeat, CookedLoxMeat",
                CanSpawn = false
            };

        }
    }
}
