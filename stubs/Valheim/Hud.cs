// Stand-in for the game's messages and texts: MessageHud (centre and corner messages, kept so
// the host can print what the player sees), Localization (the English texts by token) and
// EffectList (effect prefabs instantiated at a position).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }

    public static MessageHud instance;
    /// <summary>Stand-in only: every message shown, oldest first, as "Center: text" or "TopLeft: text".</summary>
    public readonly List<string> m_shown = new List<string>();

    private void Awake() => instance = this;
    private void OnDestroy() { if (instance == this) instance = null; }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        string message = Localization.instance.Localize(text) + (amount > 1 ? " x" + amount : "");
        m_shown.Add(type + ": " + message);
    }
}

public class Localization
{
    private static Localization s_instance;
    public static Localization instance => s_instance ??= new Localization();

    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>
    {
        { "inventory_full", "Inventory full" },
        { "msg_missingrequirement", "Missing requirement" },
        { "item_coins", "Coins" },
        { "item_trophy_deer", "Deer trophy" },
        { "item_silver", "Silver" },
        { "item_flint", "Flint" },
        { "item_mushroomblue", "Magecap" },
        { "item_mushroomjotunpuffs", "Jotun Puffs" },
    };

    public void AddWord(string key, string value) => m_translations[key] = value;

    /// <summary>Replaces every $token with its English text; an unknown token stays as it is.</summary>
    public string Localize(string text)
    {
        if (string.IsNullOrEmpty(text)) return text ?? "";
        return Regex.Replace(text, @"\$([\w\.]+)", m => m_translations.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
    }
}

[Serializable]
public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        var created = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
            if (effect.m_enabled && effect.m_prefab != null)
                created.Add(UnityEngine.Object.Instantiate(effect.m_prefab, basePos, baseRot, baseParent));
        return created.ToArray();
    }
}
