/*
 * Builds three LocationManager locations from the same asset bundle's "assets" folder and keeps
 * each one in a property. They share biome, rotation, height, forest, distance and altitude
 * settings and differ in spawning, map icon, group and uniqueness. Only the "Toski_campNoTree"
 * location can spawn, and whether it does depends on the SpawnToskiCamp config entry.
 */
using System;
using WelveNor.Patches;
using BepInEx;
using UnityEngine;
using System.Diagnostics;
using BepInEx.Configuration;
using Debug = UnityEngine.Debug;

namespace WelveNor.Registration
{
    /// <summary>
    /// The properties have private setters, so only RegisterAll fills them, and each stays null
    /// until that call.
    /// </summary>
    public static class Location
    {
        public static LocationManager.Location MarketOutpost { get; private set; }
        public static LocationManager.Location MarketOutpost1 { get; private set; }
        public static LocationManager.Location MarketOutpostTreeOnly { get; private set; }
        
        /// <summary>
        /// Runs the three registrations in a fixed order, all with the same bundle name.
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            RegisterWelveNor(bundleName);
            RegisterWelveNor1(bundleName);
            RegisterWelveNorTreeOnly(bundleName);
        }

        static void RegisterWelveNor(string bundleName)
        {
            // CanSpawn is false and no map icon is shown, so world generation never places this
            // layout. Its group name is kept apart from the spawning location's group.
            MarketOutpost = new LocationManager.Location(bundleName, "Toski_camp", "assets")
            {
                CanSpawn = false,
                ShowMapIcon = LocationManager.ShowIcon.Never,
                SpawnArea = Heightmap.BiomeArea.Everything,
                Prioritize = false,
                PreferCenter = false,
                Rotation = LocationManager.Rotation.Random,
                HeightDelta = new LocationManager.Range(0f, 3f),
                SnapToWater = false,
                ForestThreshold = new LocationManager.Range(0f, 2.19f),
                Biome = Heightmap.Biome.Meadows,
                SpawnDistance = new LocationManager.Range(100f, 800f),
                SpawnAltitude = new LocationManager.Range(10f, 100f),
                MinimumDistanceFromGroup = 0f,
                GroupName = "WelveNor Manual",
                Count = 1,
                Unique = false,
                ClearArea = true
            };
        }

        static void RegisterWelveNor1(string bundleName)
        {
            // Check config setting for Toski Camp spawning
            bool shouldSpawnToskiCamp = Registration.Config.SpawnToskiCamp == null || Registration.Config.SpawnToskiCamp.Value;

            // CanSpawn is read once from the config here, and a missing entry counts as true. It
            // is the only location set to prioritized and unique, and the only one with an icon
            // that is always shown.
            MarketOutpost1 = new LocationManager.Location(bundleName, "Toski_campNoTree", "assets")
            {
                CanSpawn = shouldSpawnToskiCamp,
                ShowMapIcon = LocationManager.ShowIcon.Always,
                MapIcon = "toskimapicon",
                SpawnArea = Heightmap.BiomeArea.Everything,
                Prioritize = true,
                PreferCenter = false,
                Rotation = LocationManager.Rotation.Random,
                HeightDelta = new LocationManager.Range(0f, 3f),
                SnapToWater = false,
                ForestThreshold = new LocationManager.Range(0f, 2.19f),
                Biome = Heightmap.Biome.Meadows,
                SpawnDistance = new LocationManager.Range(100f, 800f),
                SpawnAltitude = new LocationManager.Range(10f, 100f),
                MinimumDistanceFromGroup = 0f,
                GroupName = "WelveNor",
                Count = 1,
                Unique = true,
                ClearArea = true
            };
        }

        static void RegisterWelveNorTreeOnly(string bundleName)
        {
            // Like the first location, this one is registered with CanSpawn false and no map icon,
            // under its own group name.
            MarketOutpostTreeOnly = new LocationManager.Location(bundleName, "Toski_camp_TreeOnly", "assets")
            {
                CanSpawn = false,
                ShowMapIcon = LocationManager.ShowIcon.Never,
                SpawnArea = Heightmap.BiomeArea.Everything,
                Prioritize = false,
                PreferCenter = false,
                Rotation = LocationManager.Rotation.Random,
                HeightDelta = new LocationManager.Range(0f, 3f),
                SnapToWater = false,
                ForestThreshold = new LocationManager.Range(0f, 2.19f),
                Biome = Heightmap.Biome.Meadows,
                SpawnDistance = new LocationManager.Range(100f, 800f),
                SpawnAltitude = new LocationManager.Range(10f, 100f),
                MinimumDistanceFromGroup = 0f,
                GroupName = "WelveNor Tree Only",
                Count = 1,
                Unique = false,
                ClearArea = true
            };
        }
    }
}
