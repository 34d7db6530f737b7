// Stand-in for the game's trading: Trader (an NPC with items for sale, who talks and opens the
// store), StoreGui (the store window: list of the trader's items, buying for Coins, selling
// valuables), UITooltip and ScrollRectEnsureVisible (the UI helpers the store uses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Trader : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "Haldor";
    public float m_greetRange = 5f;
    public float m_randomTalkInterval = 30f;
    public List<TradeItem> m_items = new List<TradeItem>();
    public List<string> m_randomTalk = new List<string>();
    public List<string> m_randomGreets = new List<string>();
    public List<string> m_randomGoodbye = new List<string>();
    public List<string> m_randomStartTrade = new List<string>();
    public List<string> m_randomBuy = new List<string>();
    public List<string> m_randomSell = new List<string>();
    /// <summary>Stand-in only: the last words the trader said (the game shows them over its head).</summary>
    public string m_lastSaid = "";
    private bool m_greeted;

    [Serializable]
    public class TradeItem
    {
        public ItemDrop m_prefab;
        public int m_stack = 1;
        public int m_price = 100;
        public string m_requiredGlobalKey = "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start() => InvokeRepeating("RandomTalk", m_randomTalkInterval, m_randomTalkInterval);

    /// <summary>Greets the player coming near and says goodbye when the player leaves.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        bool near = IsPlayerNear();
        if (near != m_greeted) Say(near ? m_randomGreets : m_randomGoodbye);
        m_greeted = near;
    }

    private void RandomTalk()
    {
        if (IsPlayerNear()) Say(m_randomTalk);
    }

    private bool IsPlayerNear() => Player.m_localPlayer != null && Vector3.Distance(Player.m_localPlayer.transform.position, transform.position) < m_greetRange;

    public void Say(List<string> texts)
    {
        if (texts.Count > 0) m_lastSaid = Localization.instance.Localize(texts[UnityEngine.Random.Range(0, texts.Count)]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold) return false;
        StoreGui.instance.Show(this);
        Say(m_randomStartTrade);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_name) + "\n[E] Trade";

    public string GetHoverName() => Localization.instance.Localize(m_name);

    /// <summary>The items for sale: those without a required global key, and those whose key is set.</summary>
    public List<TradeItem> GetAvailableItems() =>
        m_items.Where(i => string.IsNullOrEmpty(i.m_requiredGlobalKey) || ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(i.m_requiredGlobalKey)).ToList();
}

public class StoreGui : MonoBehaviour
{
    public static StoreGui instance;
    public GameObject m_rootPanel;
    public Button m_buyButton;
    public Button m_sellButton;
    public RectTransform m_listRoot;
    public GameObject m_listElement;
    public ScrollRectEnsureVisible m_itemEnsureVisible;
    public RectTransform m_tooltipAnchor;
    public TMP_Text m_coinText;
    public EffectList m_buyEffects = new EffectList();
    public EffectList m_sellEffects = new EffectList();
    public ItemDrop m_coinPrefab;
    public float m_itemSpacing = 30f;
    public float m_hideDistance = 5f;
    // Private in the game; the plug-in reads them by name.
    public List<GameObject> m_itemList = new List<GameObject>();
    public Trader.TradeItem m_selectedItem;
    public Trader m_trader;
    public float m_itemlistBaseSize;

    private void Awake()
    {
        instance = this;
        m_itemlistBaseSize = m_listRoot.rect.height;
    }

    private void OnDestroy() { if (instance == this) instance = null; }

    public static bool IsVisible() => instance != null && instance.m_rootPanel.activeSelf;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(Trader trader)
    {
        m_trader = trader;
        m_rootPanel.SetActive(true);
        FillList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        m_trader = null;
        m_rootPanel.SetActive(false);
    }

    /// <summary>While open: closes on Escape or when the player is away from the trader, else refreshes the buttons and the coin count.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (!m_rootPanel.activeSelf) return;
        Player player = Player.m_localPlayer;
        if (player == null || m_trader == null || Input.GetKeyDown(KeyCode.Escape) ||
            Vector3.Distance(m_trader.transform.position, player.transform.position) > m_hideDistance)
        {
            Hide();
            return;
        }
        UpdateBuyButton();
        UpdateSellButton();
        m_coinText.text = GetPlayerCoins().ToString();
    }

    /// <summary>One row a trader's available item (icon, name, price; greyed when the player's coins don't cover it), then selects the kept or first row.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FillList()
    {
        int coins = GetPlayerCoins();
        List<Trader.TradeItem> items = m_trader.GetAvailableItems();
        int selected = Math.Max(0, items.IndexOf(m_selectedItem));
        foreach (GameObject row in m_itemList) Destroy(row);
        m_itemList.Clear();
        m_listRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(m_itemlistBaseSize, items.Count * m_itemSpacing));
        for (int i = 0; i < items.Count; i++)
        {
            ItemDrop.ItemData data = items[i].m_prefab.m_itemData;
            GameObject row = Instantiate(m_listElement, m_listRoot);
            row.SetActive(true);
            ((RectTransform)row.transform).anchoredPosition = new Vector2(0, i * -m_itemSpacing);
            Color color = items[i].m_price <= coins ? Color.white : Color.grey;
            row.transform.Find("icon").GetComponent<Image>().sprite = data.GetIcon();
            TMP_Text name = row.transform.Find("name").GetComponent<TMP_Text>();
            name.text = Localization.instance.Localize(data.m_shared.m_name) + (items[i].m_stack > 1 ? " x" + items[i].m_stack : "");
            name.color = color;
            TMP_Text price = row.transform.Find("price").GetComponent<TMP_Text>();
            price.text = items[i].m_price.ToString();
            price.color = color;
            row.GetComponent<UITooltip>().Set(data.m_shared.m_name, data.GetTooltip(), m_tooltipAnchor, Vector2.zero);
            int index = i;
            row.GetComponent<Button>().onClick.AddListener(() => SelectItem(index, false));
            m_itemList.Add(row);
        }
        SelectItem(Math.Min(selected, m_itemList.Count - 1), false);
    }

    private void SelectItem(int index, bool center)
    {
        for (int i = 0; i < m_itemList.Count; i++) m_itemList[i].transform.Find("selected").gameObject.SetActive(i == index);
        if (center && index >= 0) m_itemEnsureVisible.CenterOnItem(m_itemList[index].transform as RectTransform);
        List<Trader.TradeItem> items = m_trader.GetAvailableItems();
        m_selectedItem = index >= 0 && index < items.Count ? items[index] : null;
        UpdateBuyButton();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateBuyButton()
    {
        UITooltip tooltip = m_buyButton.GetComponent<UITooltip>();
        bool canAfford = m_selectedItem != null && GetPlayerCoins() >= m_selectedItem.m_price;
        bool hasRoom = Player.m_localPlayer.GetInventory().HaveEmptySlot();
        m_buyButton.interactable = canAfford && hasRoom;
        tooltip.m_text = m_selectedItem == null ? "" : !canAfford ? Localization.instance.Localize("$msg_missingrequirement") : !hasRoom ? Localization.instance.Localize("$inventory_full") : "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateSellButton() => m_sellButton.interactable = GetSellableItem() != null;

    private void OnBuyItem() => BuySelectedItem();

    /// <summary>Pays the selected item's price in Coins and adds the item.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuySelectedItem()
    {
        if (m_selectedItem == null || GetPlayerCoins() < m_selectedItem.m_price) return;
        Inventory inventory = Player.m_localPlayer.GetInventory();
        ItemDrop.ItemData data = m_selectedItem.m_prefab.m_itemData;
        ItemDrop.ItemData bought = inventory.AddItem(Utils.GetPrefabName(m_selectedItem.m_prefab.gameObject), m_selectedItem.m_stack, data.m_quality, data.m_variant, 0L, "");
        if (bought == null)
        {
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, "$inventory_full");
            return;
        }
        inventory.RemoveItem(m_coinPrefab.m_itemData.m_shared.m_name, m_selectedItem.m_price);
        m_buyEffects.Create(transform.position, Quaternion.identity);
        Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, data.m_shared.m_name, m_selectedItem.m_stack, data.GetIcon());
        m_trader.Say(m_trader.m_randomBuy);
        FillList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSellItem() => SellItem();

    /// <summary>Sells the first valuable item stack in the inventory for its value in Coins.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SellItem()
    {
        ItemDrop.ItemData item = GetSellableItem();
        if (item == null) return;
        int price = item.m_shared.m_value * item.m_stack;
        Inventory inventory = Player.m_localPlayer.GetInventory();
        inventory.RemoveItem(item);
        inventory.AddItem(Utils.GetPrefabName(m_coinPrefab.gameObject), price, 1, 0, 0L, "");
        m_sellEffects.Create(transform.position, Quaternion.identity);
        Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, m_coinPrefab.m_itemData.m_shared.m_name, price, m_coinPrefab.m_itemData.GetIcon());
        m_trader.Say(m_trader.m_randomSell);
        FillList();
    }

    private ItemDrop.ItemData GetSellableItem() => Player.m_localPlayer.GetInventory().GetAllItems().FirstOrDefault(i => i.m_shared.m_value > 0);

    private int GetPlayerCoins() => Player.m_localPlayer.GetInventory().CountItems(m_coinPrefab.m_itemData.m_shared.m_name);

    /// <summary>
    /// Stand-in only: builds the store window as the game's Hud holds it (hidden panel, coin icon
    /// and count, item list with its row template, Buy and Sell buttons wired in the scene to
    /// OnBuyItem and OnSellItem) under the given parent, then wakes it.
    /// </summary>
    public static StoreGui CreateWindow(Transform parent)
    {
        var root = new GameObject("Store", typeof(RectTransform));
        root.SetActive(false);
        StoreGui store = root.AddComponent<StoreGui>();
        store.m_coinPrefab = ObjectDB.instance.GetItemPrefab("Coins").GetComponent<ItemDrop>();
        Sprite coinIcon = Sprite.Create(new Texture2D(64, 64) { name = "coin" }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        GameObject panel = Element("StorePanel", root.transform);
        panel.SetActive(false);
        store.m_rootPanel = panel;
        Element("coin icon", panel.transform).AddComponent<Image>().sprite = coinIcon;
        store.m_coinText = Element("coins", panel.transform).AddComponent<TMP_Text>();
        GameObject view = Element("ItemList", panel.transform);
        store.m_itemEnsureVisible = view.AddComponent<ScrollRectEnsureVisible>();
        store.m_listRoot = (RectTransform)Element("ListRoot", view.transform).transform;
        store.m_listRoot.sizeDelta = new Vector2(300, 400);
        GameObject row = Element("ItemElement", panel.transform);
        row.SetActive(false);
        ((RectTransform)row.transform).sizeDelta = new Vector2(280, 30);
        row.AddComponent<Button>();
        row.AddComponent<UITooltip>();
        Element("icon", row.transform).AddComponent<Image>();
        Element("name", row.transform).AddComponent<TMP_Text>();
        Element("price", row.transform).AddComponent<TMP_Text>();
        Element("coin icon", row.transform).AddComponent<Image>().sprite = coinIcon;
        Element("selected", row.transform).SetActive(false);
        store.m_listElement = row;
        store.m_buyButton = LabelledButton("Buy", panel.transform, store.OnBuyItem);
        store.m_sellButton = LabelledButton("Sell", panel.transform, store.OnSellItem);
        store.m_tooltipAnchor = (RectTransform)Element("TooltipAnchor", panel.transform).transform;
        root.transform.SetParent(parent, false);
        root.SetActive(true);
        return store;
    }

    private static GameObject Element(string name, Transform parent)
    {
        var element = new GameObject(name, typeof(RectTransform));
        element.transform.SetParent(parent, false);
        return element;
    }

    private static Button LabelledButton(string label, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = Element(label, parent);
        Button button = go.AddComponent<Button>();
        go.AddComponent<UITooltip>();
        Element("Text", go.transform).AddComponent<TMP_Text>().text = label;
        button.onClick.AddPersistentListener(onClick);
        return button;
    }
}

public class UITooltip : MonoBehaviour
{
    public string m_text = "";

    /// <summary>
    /// Only the text is kept, and the topic, anchor and offset are dropped, while the game's
    /// tooltip keeps the topic and the anchor as well.
    /// </summary>
    public void Set(string topic, string text, RectTransform anchor = null, Vector2 offset = default) => m_text = text;
}

public class ScrollRectEnsureVisible : MonoBehaviour
{
    /// <summary>Scrolls the list (the item's parent) so the item sits in the middle of this view.</summary>
    public void CenterOnItem(RectTransform item)
    {
        var content = (RectTransform)item.parent;
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -item.anchoredPosition.y - ((RectTransform)transform).rect.height / 2f);
    }
}
