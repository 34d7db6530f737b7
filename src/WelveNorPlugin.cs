using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ServerSync;
using UnityEngine;

namespace WelveNor
{
    /// <summary>
    /// The class the mod loader creates. Awake binds every setting through the plugin's own
    /// config method, so each entry is also registered with the server sync.
    /// </summary>
    [BepInPlugin(GUID, ModName, Version)]
    public class WelveNorPlugin : BaseUnityPlugin
    {
        public const string GUID = "Selririo.WelveNor";
        public const string ModName = "WelveNor";
        public const string Version = "1.0.0";

        public static WelveNorPlugin context = null!;
        public static ManualLogSource WelveNorLogger = null!;

        private static ConfigSync configSync = null!;

        private void Awake()
        {
            context = this;
            WelveNorLogger = Logger;
            configSync = new ConfigSync(GUID);

            Registration.Config.RegisterAllConfigs(Config, GUID);

            // After the settings: Location reads SpawnToskiCamp when it builds the Toski camp.
            Registration.Item.RegisterAll("welvenor");
            Registration.Location.RegisterAll("welvenor");
            Registration.Piece.RegisterAll("welvenor");

            new Harmony(GUID).PatchAll();
            TownQuests.TownQuestConfigRefresh.Register();

            Patches.LogFilter.Initialize();
            Shaders.VanillaShaders.RegisterAssetBundle("welvenor");
            Shaders.VanillaShaders.InitLogFilter();
        }

        /// <summary>
        /// The loaded asset bundle of that name, or null. The registration loads "welvenor" from
        /// the embedded resource; other code reads its art from the same loaded bundle.
        /// </summary>
        public static AssetBundle GetAssetBundle(string name)
        {
            return AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(bundle => bundle.name == name);
        }

        /// <summary>
        /// Binds a setting on the plugin's ConfigFile and registers it with the server sync,
        /// as a synchronized setting or as one that stays local.
        /// </summary>
        public ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting)
        {
            ConfigEntry<T> entry = Config.Bind(group, name, value, description);
            SyncedConfigEntry<T> syncedEntry = configSync.AddConfigEntry(entry);
            syncedEntry.SynchronizedConfig = synchronizedSetting;
            return entry;
        }
    }
}
