using System;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;

namespace ServerSync;

[PublicAPI]
internal abstract class CustomSyncedValueBase
{
	public object? LocalBaseValue;
	// A value is owned locally until a server's value is put in force.
	protected bool localIsOwner = true;

	public object? BoxedValue { get; set; }

	protected CustomSyncedValueBase(ConfigSync configSync, string identifier, Type type, int priority) => configSync.AddCustomValue(this);
}

// Synced struct type compatible with ZPackage.First/Read/Write
[PublicAPI]
internal sealed class CustomSyncedValue<T> : CustomSyncedValueBase
{
	public T Value { get => (T)BoxedValue; set => BoxedValue = value; }
	public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default, int priority = 0) : base(configSync, identifier, typeof(T), priority) => Value = value;
	public void AssignLocalValue(T value)
	{
		// Only when the local side owns the value is it applied directly. Otherwise it is kept as
		// LocalBaseValue and the current value stays in place.
		if (localIsOwner)
		{
			Value = value;
		}
		else
		{
			LocalBaseValue = value;
		}
	}
}
