using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;

namespace ServerSync;

// This class is a wrapper around a config entry to add server sync configuration capabilities.
[PublicAPI]
internal abstract class OwnConfigEntryBase
{
	public object? LocalBaseValue;
	public abstract ConfigEntryBase? BaseConfig { get; }
	public bool SynchronizedConfig = true;
}

[PublicAPI]
internal class SyncedConfigEntry<T> : OwnConfigEntryBase
{
	public readonly ConfigEntry<T> SourceConfig;

	public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

	public void AssignLocalValue(T value)
	{
		// While LocalBaseValue is null, the value goes straight into the BepInEx entry. Otherwise
		// only the held local value changes, and the entry keeps its current value.
		if (LocalBaseValue == null)
		{
			Value = value;
		}
		else
		{
			LocalBaseValue = value;
		}
	}

	public override ConfigEntryBase BaseConfig => SourceConfig;
	/// <summary>
	/// Reads and writes go directly to the wrapped BepInEx entry.
	/// </summary>
	public T Value { get => SourceConfig.Value; set => SourceConfig.Value = value; }
}

[PublicAPI]
internal class ConfigSync
{
	public readonly string Name;
	private readonly List<OwnConfigEntryBase> allConfigs = new();
	internal readonly List<CustomSyncedValueBase> allCustomValues = new();

	// One sync per name: its values travel under a routed call named after it, so a plug-in started
	// again takes the name over from the copy it replaces.
	private static readonly Dictionary<string, ConfigSync> configSyncs = new();

	private string RpcName => Name + " ConfigSync";

	// The game's and BepInEx's methods are patched once per process; the patches reach every sync through configSyncs.
	static ConfigSync()
	{
		Harmony harmony = new("ServerSync");
		harmony.Patch(AccessTools.Method(typeof(ZNet), "Awake"), postfix: new HarmonyMethod(typeof(ConfigSync), nameof(RegisterRpcs)));
		harmony.Patch(AccessTools.Method(typeof(ZNet), nameof(ZNet.AddPeer)), postfix: new HarmonyMethod(typeof(ConfigSync), nameof(SendToNewPeer)));
		harmony.Patch(AccessTools.Method(typeof(ZNet), nameof(ZNet.Shutdown)), prefix: new HarmonyMethod(typeof(ConfigSync), nameof(RestoreLocalValues)));
		harmony.Patch(AccessTools.Method(typeof(ConfigEntryBase), nameof(ConfigEntryBase.SetSerializedValue)), prefix: new HarmonyMethod(typeof(ConfigSync), nameof(AssignLocalSerializedValue)));
		harmony.Patch(AccessTools.Method(typeof(ConfigFile), nameof(ConfigFile.Save)), prefix: new HarmonyMethod(typeof(ConfigSync), nameof(StartSaving)), finalizer: new HarmonyMethod(typeof(ConfigSync), nameof(EndSaving)));
		harmony.Patch(AccessTools.Method(typeof(ConfigEntryBase), nameof(ConfigEntryBase.GetSerializedValue)), prefix: new HarmonyMethod(typeof(ConfigSync), nameof(SaveLocalValue)));
	}

	public ConfigSync(string name)
	{
		Name = name;
		configSyncs[name] = this;
	}

	public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
	{
		if (allConfigs.FirstOrDefault(c => c.BaseConfig == configEntry) is SyncedConfigEntry<T> existing)
		{
			return existing;
		}

		SyncedConfigEntry<T> syncedEntry = new(configEntry);
		allConfigs.Add(syncedEntry);
		configEntry.SettingChanged += (_, _) => OnEntryChanged(syncedEntry);
		return syncedEntry;
	}

	// A change on the server goes to every client. SynchronizedConfig is read here rather than when
	// the entry is added, because the plug-in sets it after AddConfigEntry has returned.
	private void OnEntryChanged(OwnConfigEntryBase entry)
	{
		if (entry.SynchronizedConfig && ZNet.instance != null && ZNet.instance.IsServer())
		{
			ZRoutedRpc.instance?.InvokeRoutedRPC(ZRoutedRpc.Everybody, RpcName, Package(new[] { entry }));
		}
	}

	// Each value travels as the text the config file holds for it.
	private static ZPackage Package(IEnumerable<OwnConfigEntryBase> entries)
	{
		List<ConfigEntryBase> synchronized = entries.Where(e => e.SynchronizedConfig).Select(e => e.BaseConfig!).ToList();
		ZPackage package = new();
		package.Write(synchronized.Count);
		foreach (ConfigEntryBase config in synchronized)
		{
			package.Write(config.Definition.Section);
			package.Write(config.Definition.Key);
			package.Write(config.GetSerializedValue());
		}

		return package;
	}

	// On a client the server's values are put in force, so SettingChanged fires and the plug-in's hooks
	// react. The client's own value is kept aside in LocalBaseValue the first time only, so a later
	// value from the server doesn't replace it.
	private void RPC_ConfigSync(long sender, ZPackage package)
	{
		if (ZNet.instance == null || ZNet.instance.IsServer())
		{
			return;
		}

		for (int count = package.ReadInt(); count > 0; --count)
		{
			ConfigDefinition definition = new(package.ReadString(), package.ReadString());
			string value = package.ReadString();
			if (allConfigs.FirstOrDefault(e => e.BaseConfig!.Definition.Equals(definition)) is not { BaseConfig: { } config } entry)
			{
				continue;
			}

			entry.LocalBaseValue ??= config.BoxedValue;
			config.BoxedValue = TomlTypeConverter.ConvertToValue(value, config.SettingType);
		}
	}

	private static bool IsClient() => ZNet.instance != null && !ZNet.instance.IsServer();

	private static OwnConfigEntryBase? FindEntry(ConfigEntryBase config) => configSyncs.Values.SelectMany(c => c.allConfigs).FirstOrDefault(e => e.BaseConfig == config);

	private static void RegisterRpcs()
	{
		foreach (ConfigSync configSync in configSyncs.Values)
		{
			ZRoutedRpc.instance.Register<ZPackage>(configSync.RpcName, configSync.RPC_ConfigSync);
		}
	}

	private static void SendToNewPeer(ZNet __instance, long uid)
	{
		if (!__instance.IsServer())
		{
			return;
		}

		foreach (ConfigSync configSync in configSyncs.Values)
		{
			ZRoutedRpc.instance.InvokeRoutedRPC(uid, configSync.RpcName, Package(configSync.allConfigs));
		}
	}

	// Leaving the server puts the client's own values back in force.
	private static void RestoreLocalValues(ZNet __instance)
	{
		if (__instance.IsServer())
		{
			return;
		}

		foreach (OwnConfigEntryBase entry in configSyncs.Values.SelectMany(c => c.allConfigs).Where(e => e.LocalBaseValue != null))
		{
			object localValue = entry.LocalBaseValue!;
			entry.LocalBaseValue = null;
			entry.BaseConfig!.BoxedValue = localValue;
		}
	}

	// A value set on a client, by the player or by the config file being read again, is the client's
	// own: it goes through AssignLocalValue, which keeps it aside while the server's value is in force.
	// A value that can't be converted is left to the original method, which ignores it with a warning.
	private static bool AssignLocalSerializedValue(ConfigEntryBase __instance, string value)
	{
		if (!IsClient() || FindEntry(__instance) is not { SynchronizedConfig: true } entry)
		{
			return true;
		}

		object converted;
		try
		{
			converted = TomlTypeConverter.ConvertToValue(value, __instance.SettingType);
		}
		catch (Exception)
		{
			return true;
		}

		entry.GetType().GetMethod(nameof(SyncedConfigEntry<object>.AssignLocalValue))!.Invoke(entry, new[] { converted });
		return false;
	}

	// The config file keeps the client's own values while the server's are in force, so they are
	// still there after a restart.
	private static bool savingConfigFile;

	private static void StartSaving() => savingConfigFile = true;

	private static void EndSaving() => savingConfigFile = false;

	private static bool SaveLocalValue(ConfigEntryBase __instance, ref string __result)
	{
		if (!savingConfigFile || !IsClient() || FindEntry(__instance)?.LocalBaseValue is not { } localValue)
		{
			return true;
		}

		__result = TomlTypeConverter.ConvertToString(localValue, __instance.SettingType);
		return false;
	}

	internal void AddCustomValue(CustomSyncedValueBase customValue) => allCustomValues.Add(customValue);
}

internal class ConfigurationManagerAttributes
{
	[UsedImplicitly] public bool? ReadOnly = false;
}
