// Small working replacement of the third-party CreatureManager registration library, written
// from its callers in src/Registration/Item.cs. A Creature is the prefab of that name in the
// calling plug-in's embedded asset bundle. When the game's ZNetScene wakes, the prefab goes into
// its list; when ObjectDB wakes, a creature that CanBeTamed gets a Tameable and its MonsterAI
// eats the FoodItems (comma-separated item prefab names); when a SpawnSystem wakes, a creature
// that CanSpawn is added to its natural spawns.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace CreatureManager
{
    public class Creature
    {
        /// <summary>Registered creatures by prefab name; registering a prefab again replaces its earlier registration.</summary>
        internal static readonly Dictionary<string, Creature> Registered = new Dictionary<string, Creature>();

        public readonly GameObject Prefab;
        public bool CanBeTamed { get; set; }
        public string FoodItems { get; set; } = "";
        public bool CanSpawn { get; set; } = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Creature(string assetBundleFileName, string prefabName)
        {
            Prefab = LoadBundle(Assembly.GetCallingAssembly(), assetBundleFileName).LoadAsset<GameObject>(prefabName);
            if (Prefab == null)
            {
                Debug.LogError($"[CreatureManager] The asset bundle '{assetBundleFileName}' has no prefab '{prefabName}'.");
                return;
            }
            Registered[prefabName] = this;
            Patches.Apply();
        }

        /// <summary>
        /// The bundle embedded in the assembly as "assembly name.assets.bundle name", loaded once: a
        /// bundle of that name already loaded is reused (Unity refuses to load one twice).
        /// </summary>
        private static AssetBundle LoadBundle(Assembly assembly, string assetBundleFileName)
        {
            AssetBundle loaded = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == assetBundleFileName);
            if (loaded != null) return loaded;
            string resourceName = assembly.GetName().Name + ".assets." + assetBundleFileName;
            using Stream stream = assembly.GetManifestResourceStream(resourceName)
                ?? throw new FileNotFoundException($"[CreatureManager] No embedded asset bundle '{resourceName}' in {assembly.GetName().Name}.");
            return AssetBundle.LoadFromStream(stream);
        }

        internal void SetupTaming(ObjectDB objectDB)
        {
            if (!CanBeTamed) return;
            if (Prefab.GetComponent<Tameable>() == null) Prefab.AddComponent<Tameable>();
            MonsterAI monsterAI = Prefab.GetComponent<MonsterAI>() ?? Prefab.AddComponent<MonsterAI>();
            monsterAI.m_consumeItems = new List<ItemDrop>();
            foreach (string name in FoodItems.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                GameObject food = objectDB.GetItemPrefab(name);
                if (food == null) Debug.LogWarning($"[CreatureManager] The food '{name}' of '{Prefab.name}' is no item; it is left out.");
                else monsterAI.m_consumeItems.Add(food.GetComponent<ItemDrop>());
            }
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
            new Harmony("CreatureManager").PatchAll(typeof(Patches).Assembly);
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class ZNetSceneAwake
        {
            [HarmonyPriority(Priority.VeryHigh)]
            private static void Prefix(ZNetScene __instance)
            {
                foreach (Creature creature in Creature.Registered.Values)
                    if (!__instance.m_prefabs.Contains(creature.Prefab)) __instance.m_prefabs.Add(creature.Prefab);
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        private static class ObjectDBAwake
        {
            private static void Postfix(ObjectDB __instance)
            {
                foreach (Creature creature in Creature.Registered.Values) creature.SetupTaming(__instance);
            }
        }

        [HarmonyPatch(typeof(SpawnSystem), "Awake")]
        private static class SpawnSystemAwake
        {
            private static void Postfix(SpawnSystem __instance)
            {
                foreach (Creature creature in Creature.Registered.Values.Where(c => c.CanSpawn))
                    __instance.m_spawners.Add(new SpawnSystem.SpawnData { m_prefab = creature.Prefab });
            }
        }
    }
}
