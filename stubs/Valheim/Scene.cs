// Stand-in for the game's scene registries: ZNetScene (every network prefab by name) and
// ObjectDB (the items and recipes), filled from the game's data list when they wake, and the
// game's data list itself (content.txt, read as an asset placeholder).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class GameContent
{
    private static AssetBundle s_content;

    /// <summary>The game's own prefabs (the stand-in's small data list), loaded once.</summary>
    public static AssetBundle Bundle
    {
        get
        {
            if (s_content == null)
                s_content = AssetBundle.LoadFromStream(typeof(GameContent).Assembly.GetManifestResourceStream("game-content"));
            return s_content;
        }
    }

    public static GameObject[] Prefabs => Bundle.LoadAllAssets<GameObject>();
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public List<GameObject> m_nonNetViewPrefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        m_prefabs.AddRange(GameContent.Prefabs.Where(p => !m_prefabs.Contains(p)));
        foreach (GameObject prefab in m_prefabs.Concat(m_nonNetViewPrefabs))
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    private void OnDestroy() { if (instance == this) instance = null; }

    public GameObject GetPrefab(string name) => m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab) ? prefab : null;
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    private readonly Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        m_items.AddRange(GameContent.Prefabs.Where(p => p.GetComponent<ItemDrop>() != null && !m_items.Contains(p)));
        UpdateRegisters();
    }

    private void OnDestroy() { if (instance == this) instance = null; }

    public void UpdateRegisters()
    {
        m_itemByHash.Clear();
        foreach (GameObject item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(string name) => m_itemByHash.TryGetValue(name.GetStableHashCode(), out GameObject item) ? item : null;
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public CraftingStation m_craftingStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Piece : MonoBehaviour
{
    [System.Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
    }
}

public class CraftingStation : MonoBehaviour, Interactable
{
    public string m_name = "";

    /// <summary>Opens the station for a player: the game shows its crafting panel, which is not drawn here.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid user, bool repeat, bool alt) => !repeat && user is Player;

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

public static class Utils
{
    /// <summary>The prefab name of an object: its name without the "(Clone)" suffix.</summary>
    public static string GetPrefabName(GameObject gameObject) => GetPrefabName(gameObject.name);

    public static string GetPrefabName(string name)
    {
        int clone = name.IndexOf("(Clone)", System.StringComparison.Ordinal);
        return (clone >= 0 ? name.Substring(0, clone) : name).Trim();
    }
}

public static class StringExtensionMethods
{
    /// <summary>A hash of the text that is the same on every run and machine.</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash1 = 5381, hash2 = hash1;
            for (int i = 0; i < str.Length && str[i] != '\0'; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ str[i];
                if (i == str.Length - 1 || str[i + 1] == '\0') break;
                hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
            }
            return hash1 + hash2 * 1566083941;
        }
    }
}
