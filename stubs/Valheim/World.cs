// Stand-in for the game's world data: ZoneSystem with the list of locations the world generator
// may place (ZoneLocation and its placement settings) and the world's global keys, and
// Heightmap's biome enums.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public List<ZoneLocation> m_locations = new List<ZoneLocation>();
    public HashSet<string> m_globalKeys = new HashSet<string>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() => instance = this;

    private void OnDestroy() { if (instance == this) instance = null; }

    public bool GetGlobalKey(string name) => m_globalKeys.Contains(name);
    public void SetGlobalKey(string name) => m_globalKeys.Add(name);
}

/// <summary>A location the world generator may place, with its placement settings; m_enable false keeps it from being placed.</summary>
[Serializable]
public class ZoneLocation
{
    public bool m_enable = true;
    public string m_prefabName = "";
    public GameObject m_prefab;
    public Heightmap.Biome m_biome;
    public Heightmap.BiomeArea m_biomeArea = Heightmap.BiomeArea.Everything;
    public int m_quantity;
    public bool m_prioritized;
    public bool m_unique;
    public string m_group = "";
    /// <summary>Stand-in only: the map icon shown for the placed location (the game keeps it with the minimap).</summary>
    public Sprite m_icon;
    public float m_minDistance, m_maxDistance;
    public float m_minAltitude, m_maxAltitude;
}

public class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome { None = 0, Meadows = 1 }

    [Flags]
    public enum BiomeArea { Edge = 1, Median = 2, Everything = Edge | Median }
}
