// Small working replacement of the third-party ItemManager registration library, written from
// its callers in src/Registration/Item.cs. An Item is the prefab of that name in the calling
// plug-in's embedded asset bundle; its name and description become tokens whose English text is
// registered with the game's Localization. When the game's ZNetScene wakes, every registered
// prefab goes into its list; when ObjectDB wakes, the items go into its item list and each
// crafting station an item lists gets a Recipe with the item's ingredients and craft amount.
// PrefabManager registers further prefabs of a bundle (effects, NPCs) with ZNetScene.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace ItemManager
{
    public enum CraftingTable
    {
        Workbench,
        Forge,
        ArtisanTable
    }

    /// <summary>A text token whose English text is registered with the game's Localization.</summary>
    public class LocalizeKey
    {
        public readonly string Key;

        public LocalizeKey(string key)
        {
            Key = key;
        }

        public LocalizeKey English(string text)
        {
            Localization.instance.AddWord(Key.TrimStart('$'), text);
            return this;
        }
    }

    /// <summary>The stations an item is crafted at, each with the station level it needs.</summary>
    public class CraftingStationList
    {
        public readonly List<(CraftingTable Table, int Level)> Stations = new List<(CraftingTable, int)>();

        public void Add(CraftingTable table, int level)
        {
            Stations.Add((table, level));
        }
    }

    /// <summary>The ingredients of an item's recipe: prefab name and amount per craft (items have no upgrade levels here).</summary>
    public class RequiredResourceList
    {
        public readonly List<(string ItemName, int Amount)> Requirements = new List<(string, int)>();

        public void Add(string itemName, int amount, int amountPerLevel)
        {
            Requirements.Add((itemName, amount));
        }
    }

    public class Item
    {
        /// <summary>Registered items by prefab name; registering a prefab again replaces its earlier registration.</summary>
        internal static readonly Dictionary<string, Item> Registered = new Dictionary<string, Item>();

        public readonly GameObject Prefab;
        public LocalizeKey Name { get; }
        public LocalizeKey Description { get; }
        public CraftingStationList Crafting { get; } = new CraftingStationList();
        public RequiredResourceList RequiredItems { get; } = new RequiredResourceList();
        public int CraftAmount { get; set; } = 1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Item(string assetBundleFileName, string prefabName)
        {
            string token = "$item_" + prefabName.ToLowerInvariant();
            Name = new LocalizeKey(token);
            Description = new LocalizeKey(token + "_description");
            Prefab = Bundles.LoadPrefab(Assembly.GetCallingAssembly(), "assets", assetBundleFileName, prefabName);
            if (Prefab == null) return;
            ItemDrop itemDrop = Prefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
            {
                Debug.LogError($"[ItemManager] The prefab '{prefabName}' in the asset bundle '{assetBundleFileName}' is no item (no ItemDrop).");
                return;
            }
            itemDrop.m_itemData.m_shared.m_name = Name.Key;
            itemDrop.m_itemData.m_shared.m_description = Description.Key;
            Registered[prefabName] = this;
            Patches.Apply();
        }

        /// <summary>The game's CraftingStation prefab of each table.</summary>
        private static string StationPrefabName(CraftingTable table)
        {
            switch (table)
            {
                case CraftingTable.Forge: return "forge";
                case CraftingTable.ArtisanTable: return "piece_artisanstation";
                default: return "piece_workbench";
            }
        }

        internal Recipe BuildRecipe(CraftingTable table, int level, ObjectDB objectDB)
        {
            Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = "Recipe_" + Prefab.name;
            recipe.m_item = Prefab.GetComponent<ItemDrop>();
            recipe.m_amount = CraftAmount;
            GameObject station = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(StationPrefabName(table)) : null;
            recipe.m_craftingStation = station != null ? station.GetComponent<CraftingStation>() : null;
            recipe.m_minStationLevel = level;
            var resources = new List<Piece.Requirement>();
            foreach ((string itemName, int amount) in RequiredItems.Requirements)
            {
                GameObject ingredient = objectDB.GetItemPrefab(itemName);
                if (ingredient == null)
                {
                    Debug.LogWarning($"[ItemManager] The recipe of '{Prefab.name}' names the item '{itemName}', which does not exist; it is left out.");
                    continue;
                }
                resources.Add(new Piece.Requirement { m_resItem = ingredient.GetComponent<ItemDrop>(), m_amount = amount });
            }
            recipe.m_resources = resources.ToArray();
            return recipe;
        }
    }

    public static class PrefabManager
    {
        internal static readonly Dictionary<string, GameObject> Registered = new Dictionary<string, GameObject>();

        /// <summary>Loads the prefab from the calling plug-in's bundle and registers it with ZNetScene.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject RegisterPrefab(string assetBundleFileName, string prefabName)
        {
            GameObject prefab = Bundles.LoadPrefab(Assembly.GetCallingAssembly(), "assets", assetBundleFileName, prefabName);
            if (prefab == null) return null;
            Registered[prefabName] = prefab;
            Patches.Apply();
            return prefab;
        }
    }

    internal static class Bundles
    {
        /// <summary>
        /// The bundle embedded in the assembly as "assembly name.folder.bundle name", loaded once: a
        /// bundle of that name already loaded is reused (Unity refuses to load one twice).
        /// </summary>
        public static AssetBundle Load(Assembly assembly, string folderName, string assetBundleFileName)
        {
            AssetBundle loaded = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == assetBundleFileName);
            if (loaded != null) return loaded;
            string resourceName = assembly.GetName().Name + "." + folderName + "." + assetBundleFileName;
            using Stream stream = assembly.GetManifestResourceStream(resourceName)
                ?? throw new FileNotFoundException($"[ItemManager] No embedded asset bundle '{resourceName}' in {assembly.GetName().Name}.");
            return AssetBundle.LoadFromStream(stream);
        }

        public static GameObject LoadPrefab(Assembly assembly, string folderName, string assetBundleFileName, string prefabName)
        {
            GameObject prefab = Load(assembly, folderName, assetBundleFileName).LoadAsset<GameObject>(prefabName);
            if (prefab == null) Debug.LogError($"[ItemManager] The asset bundle '{assetBundleFileName}' has no prefab '{prefabName}'.");
            return prefab;
        }
    }

    internal static class Patches
    {
        private static bool applied;

        /// <summary>Patches the game once per process; the patches read the registrations as they are when the game wakes.</summary>
        public static void Apply()
        {
            if (applied) return;
            applied = true;
            new Harmony("ItemManager").PatchAll(typeof(Patches).Assembly);
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class ZNetSceneAwake
        {
            [HarmonyPriority(Priority.VeryHigh)]
            private static void Prefix(ZNetScene __instance)
            {
                foreach (GameObject prefab in Item.Registered.Values.Select(i => i.Prefab).Concat(PrefabManager.Registered.Values))
                    if (!__instance.m_prefabs.Contains(prefab)) __instance.m_prefabs.Add(prefab);
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        private static class ObjectDBAwake
        {
            // Runs before the plug-in's own ObjectDB postfixes, so those find the items and recipes.
            [HarmonyPriority(Priority.VeryHigh)]
            private static void Postfix(ObjectDB __instance)
            {
                foreach (Item item in Item.Registered.Values)
                    if (!__instance.m_items.Contains(item.Prefab)) __instance.m_items.Add(item.Prefab);
                __instance.UpdateRegisters();
                foreach (Item item in Item.Registered.Values)
                    foreach ((CraftingTable table, int level) in item.Crafting.Stations)
                        __instance.m_recipes.Add(item.BuildRecipe(table, level, __instance));
            }
        }
    }
}
