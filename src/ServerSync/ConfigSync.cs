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

internal class ConfigurationManagerAttributes
{
	[UsedImplicitly] public bool? ReadOnly = false;
}
