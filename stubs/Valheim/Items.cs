// Stand-in for the game's items: ItemDrop (a world item carrying its ItemData), ItemData with
// its SharedData (name token, description, icons, stack size), and the player's Inventory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public int m_stack = 1;
        public int m_quality = 1;
        public int m_variant;
        public Vector2i m_gridPos;
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;

        public ItemData Clone()
        {
            var copy = (ItemData)MemberwiseClone();
            return copy;
        }

        public Sprite GetIcon() => m_shared.m_icons != null && m_shared.m_icons.Length > 0 ? m_shared.m_icons[Mathf.Clamp(m_variant, 0, m_shared.m_icons.Length - 1)] : null;

        /// <summary>
        /// This gives only the localized description and ignores stackOverride, while the game's
        /// tooltip also lists the item's stats, such as its weight.
        /// </summary>
        public string GetTooltip(int stackOverride = -1) => Localization.instance.Localize(m_shared.m_description);

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public Sprite[] m_icons = Array.Empty<Sprite>();
            public int m_maxStackSize = 1;
            public int m_value;
        }
    }

    protected virtual void Awake()
    {
        if (m_itemData.m_dropPrefab == null) m_itemData.m_dropPrefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(Utils.GetPrefabName(gameObject)) : null;
    }
}

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class Inventory
{
    public int m_width;
    public int m_height;
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public Action m_onChanged;

    /// <summary>
    /// The name and background sprite are ignored in this stub, while the game's Inventory keeps
    /// both.
    /// </summary>
    public Inventory(string name, Sprite bkg, int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public bool HaveEmptySlot() => m_inventory.Count < m_width * m_height;

    /// <summary>Counts the items whose name token (m_shared.m_name) is the given name.</summary>
    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true) =>
        m_inventory.Where(i => i.m_shared.m_name == name && (quality < 0 || i.m_quality == quality)).Sum(i => i.m_stack);

    /// <summary>Adds the item, filling stacks of the same item first; false when it doesn't fit.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddItem(ItemDrop.ItemData item)
    {
        int room = m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality)
                       .Sum(i => Math.Max(0, i.m_shared.m_maxStackSize - i.m_stack))
                   + (m_width * m_height - m_inventory.Count) * Math.Max(1, item.m_shared.m_maxStackSize);
        if (room < item.m_stack) return false;
        int left = item.m_stack;
        foreach (ItemDrop.ItemData stack in m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality))
        {
            int moved = Math.Min(left, stack.m_shared.m_maxStackSize - stack.m_stack);
            if (moved <= 0) continue;
            stack.m_stack += moved;
            left -= moved;
        }
        while (left > 0)
        {
            ItemDrop.ItemData part = item.Clone();
            part.m_stack = Math.Min(left, Math.Max(1, item.m_shared.m_maxStackSize));
            part.m_gridPos = FreeSlot();
            m_inventory.Add(part);
            left -= part.m_stack;
        }
        Changed();
        return true;
    }

    /// <summary>Adds a new item made from the named prefab; null when there is no such item or no room.</summary>
    public ItemDrop.ItemData AddItem(string name, int stack, int quality, int variant, long crafterID, string crafterName, bool pickedUp = false, bool isWorldLevel = false)
    {
        // The crafterID, crafterName, pickedUp and isWorldLevel arguments are ignored in this
        // stub, while the game records the crafter on the new item.
        GameObject prefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(name) : null;
        if (prefab == null) return null;
        ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = prefab;
        item.m_stack = stack;
        item.m_quality = quality;
        item.m_variant = variant;
        return AddItem(item) ? m_inventory.LastOrDefault(i => i.m_shared.m_name == item.m_shared.m_name) : null;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Remove(item)) return false;
        Changed();
        return true;
    }

    /// <summary>Removes up to amount items whose name token is the given name.</summary>
    public void RemoveItem(string name, int amount, int itemQuality = -1, bool worldLevelBased = true)
    {
        foreach (ItemDrop.ItemData item in m_inventory.Where(i => i.m_shared.m_name == name && (itemQuality < 0 || i.m_quality == itemQuality)).ToList())
        {
            if (amount <= 0) break;
            int taken = Math.Min(amount, item.m_stack);
            item.m_stack -= taken;
            amount -= taken;
            if (item.m_stack <= 0) m_inventory.Remove(item);
        }
        Changed();
    }

    public void RemoveAll() { m_inventory.Clear(); Changed(); }

    private Vector2i FreeSlot()
    {
        for (int y = 0; y < m_height; y++)
        for (int x = 0; x < m_width; x++)
            if (!m_inventory.Any(i => i.m_gridPos.x == x && i.m_gridPos.y == y)) return new Vector2i(x, y);
        return new Vector2i(-1, -1);
    }

    private void Changed() => m_onChanged?.Invoke();
}
