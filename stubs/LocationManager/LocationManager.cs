// Small working replacement of the third-party LocationManager registration library, written
// from its callers in src/Registration/Location.cs. A Location is the prefab of that name in the
// calling plug-in's embedded asset bundle (resource "assembly name.folder.bundle name") with its
// placement settings. When the game's ZoneSystem wakes, each location goes into its location
// list: CanSpawn decides whether the world generator may place it, and a map icon shown Always
// is the sprite of that name from the same bundle.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace LocationManager
{
    public enum ShowIcon
    {
        Never,
        Always
    }

    public enum Rotation
    {
        Random
    }

    public struct Range
    {
        public float min;
        public float max;

        public Range(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public class Location
    {
        /// <summary>Registered locations by prefab name; registering a prefab again replaces its earlier registration.</summary>
        internal static readonly Dictionary<string, Location> Registered = new Dictionary<string, Location>();

        public readonly GameObject Prefab;
        private readonly AssetBundle bundle;

        public bool CanSpawn = true;
        public ShowIcon ShowMapIcon = ShowIcon.Never;
        public string MapIcon;
        public Heightmap.BiomeArea SpawnArea = Heightmap.BiomeArea.Everything;
        public bool Prioritize;
        public bool PreferCenter;
        public Rotation Rotation = Rotation.Random;
        public Range HeightDelta;
        public bool SnapToWater;
        public Range ForestThreshold;
        public Heightmap.Biome Biome;
        public Range SpawnDistance;
        public Range SpawnAltitude;
        public float MinimumDistanceFromGroup;
        public string GroupName = "";
        public int Count = 1;
        public bool Unique;
        public bool ClearArea;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Location(string assetBundleFileName, string prefabName, string folderName)
        {
            bundle = LoadBundle(Assembly.GetCallingAssembly(), folderName, assetBundleFileName);
            Prefab = bundle.LoadAsset<GameObject>(prefabName);
            if (Prefab == null)
            {
                Debug.LogError($"[LocationManager] The asset bundle '{assetBundleFileName}' has no prefab '{prefabName}'.");
                return;
            }
            Registered[prefabName] = this;
            Patches.Apply();
        }

        /// <summary>The bundle embedded in the assembly, loaded once: a bundle of that name already loaded is reused.</summary>
        private static AssetBundle LoadBundle(Assembly assembly, string folderName, string assetBundleFileName)
        {
            AssetBundle loaded = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == assetBundleFileName);
            if (loaded != null) return loaded;
            string resourceName = assembly.GetName().Name + "." + folderName + "." + assetBundleFileName;
            using Stream stream = assembly.GetManifestResourceStream(resourceName)
                ?? throw new FileNotFoundException($"[LocationManager] No embedded asset bundle '{resourceName}' in {assembly.GetName().Name}.");
            return AssetBundle.LoadFromStream(stream);
        }

        internal ZoneLocation ToZoneLocation()
        {
            Sprite icon = null;
            if (ShowMapIcon == ShowIcon.Always && !string.IsNullOrEmpty(MapIcon))
            {
                icon = bundle.LoadAsset<Sprite>(MapIcon);
                if (icon == null) Debug.LogWarning($"[LocationManager] The map icon '{MapIcon}' of '{Prefab.name}' is not in the asset bundle.");
            }
            return new ZoneLocation
            {
                m_enable = CanSpawn,
                m_prefabName = Prefab.name,
                m_prefab = Prefab,
                m_biome = Biome,
                m_biomeArea = SpawnArea,
                m_quantity = Count,
                m_prioritized = Prioritize,
                m_unique = Unique,
                m_group = GroupName,
                m_icon = icon,
                m_minDistance = SpawnDistance.min,
                m_maxDistance = SpawnDistance.max,
                m_minAltitude = SpawnAltitude.min,
                m_maxAltitude = SpawnAltitude.max
            };
        }
    }

    internal static class Patches
    {
        private static bool applied;

        /// <summary>Patches the game once per process; the patch reads the registrations as they are when the game wakes.</summary>
        public static void Apply()
        {
            if (applied) return;
            applied = true;
            new Harmony("LocationManager").PatchAll(typeof(Patches).Assembly);
        }

        [HarmonyPatch(typeof(ZoneSystem), "Awake")]
        private static class ZoneSystemAwake
        {
            private static void Postfix(ZoneSystem __instance)
            {
                foreach (Location location in Location.Registered.Values)
                {
                    __instance.m_locations.RemoveAll(l => l.m_prefabName == location.Prefab.name);
                    __instance.m_locations.Add(location.ToZoneLocation());
                }
            }
        }
    }
}
