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

	public ConfigSync(string name) => Name = name;

	public IEnumerable<OwnConfigEntryBase> AllConfigs => allConfigs;

	public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
	{
		if (allConfigs.FirstOrDefault(c => c.BaseConfig == configEntry) is SyncedConfigEntry<T> existing)
		{
			return existing;
		}

		SyncedConfigEntry<T> syncedEntry = new(configEntry);
		allConfigs.Add(syncedEntry);
		return syncedEntry;
	}

	internal void AddCustomValue(CustomSyncedValueBase customValue)
	{
		if (allCustomValues.Any(v => v.Identifier == customValue.Identifier))
		{
			throw new InvalidOperationException($"Duplicate custom synced value identifier {customValue.Identifier}");
		}

		allCustomValues.Add(customValue);
		allCustomValues.Sort((a, b) => b.Priority.CompareTo(a.Priority));
	}
}

internal class ConfigurationManagerAttributes
{
	[UsedImplicitly] public bool? ReadOnly = false;
}
