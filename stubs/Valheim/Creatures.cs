// Stand-in for the game's creature AI, taming and natural spawning: MonsterAI with the food a
// creature eats, Tameable (on a creature that can be tamed), and SpawnSystem with the list of
// creatures the world spawns naturally.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MonsterAI : MonoBehaviour
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();
}

/// <summary>Marks a creature that can be tamed by feeding it the food of its MonsterAI.</summary>
public class Tameable : MonoBehaviour
{
}

public class SpawnSystem : MonoBehaviour
{
    public List<SpawnData> m_spawners = new List<SpawnData>();

    [Serializable]
    public class SpawnData
    {
        public bool m_enabled = true;
        public GameObject m_prefab;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() { }
}
