// The host's session: starts the plug-in as BepInEx does and runs the typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WelveNor.Host
{
    public class Session
    {
        private readonly TextWriter _out;
        private readonly Dictionary<string, (string Usage, Action<string[]> Run)> _verbs = new();

        public WelveNorPlugin Plugin { get; private set; } = null!;
        public string ConfigFile => Plugin.Config.ConfigFilePath;

        public Session(TextWriter output)
        {
            _out = output;
            Verb("help", "help", _ => { foreach (var v in _verbs.Values) _out.WriteLine("  " + v.Usage); });
            Verb("set", "set <section> <key> <value>   (quote names with spaces)", a =>
            {
                Plugin.Config[a[1], a[2]].SetSerializedValue(string.Join(" ", a.Skip(3)));
                _out.WriteLine($"[{a[1]}] {a[2]} = {Plugin.Config[a[1], a[2]].GetSerializedValue()}");
            });
            Verb("get", "get <section> <key>", a => _out.WriteLine($"[{a[1]}] {a[2]} = {Plugin.Config[a[1], a[2]].GetSerializedValue()}"));
            Verb("frames", "frames <n>   (runs n frames of 0.1 s)", a => Frames.Run(int.Parse(a[1]), 0.1f));
            Verb("give", "give <prefab> <n>   (adds items to the player's inventory)", a =>
            {
                bool added = Player.m_localPlayer.GetInventory().AddItem(a[1], a.Length > 2 ? int.Parse(a[2]) : 1, 1, 0, 0, "") != null;
                _out.WriteLine(added ? $"Gave {a[1]}" : $"No item {a[1]}, or no room");
            });
            Verb("inventory", "inventory", _ =>
            {
                foreach (ItemDrop.ItemData item in Player.m_localPlayer.GetInventory().GetAllItems())
                    _out.WriteLine($"  {Localization.instance.Localize(item.m_shared.m_name)} x{item.m_stack}");
            });
            Verb("spawn", "spawn <prefab>   (places a copy of a game prefab beside the player)", a =>
            {
                GameObject prefab = ZNetScene.instance.GetPrefab(a[1]);
                if (prefab == null) { _out.WriteLine($"No prefab {a[1]}"); return; }
                GameObject spawned = UnityEngine.Object.Instantiate(prefab, Player.m_localPlayer.transform.position + Vector3.forward * 2, Quaternion.identity);
                Frames.Run(1, 0.1f);
                _out.WriteLine($"Spawned {spawned.name}");
            });
            Verb("messages", "messages   (the messages shown to the player since the last look)", _ => PrintMessages());
            Verb("interact", "interact <object>   (the player's use key on a spawned object, by prefab name)", a =>
            {
                GameObject target = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).FirstOrDefault(g => Utils.GetPrefabName(g) == a[1] && g.GetComponent<Interactable>() != null);
                if (target == null) { _out.WriteLine($"Nothing named {a[1]} to interact with"); return; }
                target.GetComponent<Interactable>().Interact(Player.m_localPlayer, false, false);
                _out.WriteLine($"Interacted with {target.name}");
            });
            Verb("key", "key <KeyCode>   (presses a key for one frame)", a =>
            {
                if (!Enum.TryParse(a[1], true, out KeyCode key)) { _out.WriteLine($"No key {a[1]}"); return; }
                Input.Press(key);
                Frames.Run(1, 0.1f);
            });
            Verb("setkey", "setkey <key>   (sets a world global key)", a => ZoneSystem.instance.SetGlobalKey(a[1]));
            Verb("select", "select <row>   (clicks a row of the open store, from 1)", a =>
            {
                int row = int.Parse(a[1]);
                if (row < 1 || row > StoreGui.instance.m_listRoot.childCount) { _out.WriteLine($"No row {row}"); return; }
                StoreGui.instance.m_listRoot.GetChild(row - 1).GetComponent<Button>().onClick.Invoke();
            });
            Verb("click", "click <label>   (clicks the visible button with that label)", a =>
            {
                Button button = UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None)
                    .FirstOrDefault(b => b.GetComponentsInChildren<TMP_Text>().Any(t => t.text.Equals(a[1], StringComparison.OrdinalIgnoreCase)));
                if (button == null) _out.WriteLine($"No button {a[1]}");
                else if (!button.interactable) _out.WriteLine($"{a[1]} is disabled: {button.GetComponent<UITooltip>()?.m_text}");
                else
                {
                    button.onClick.Invoke();
                    Frames.Run(1, 0.1f);
                }
            });
            Verb("show", "show   (the open store: coins, rows, buttons; then the new messages)", _ =>
            {
                StoreGui store = StoreGui.instance;
                if (store != null && store.m_rootPanel.activeSelf) PrintStore(store);
                PrintMessages();
            });
        }

        private int _messagesShown;

        private void PrintStore(StoreGui store)
        {
            string Icon(Transform t) => t.Find("coin icon").GetComponent<Image>().sprite?.name ?? "";
            _out.WriteLine($"Store of {Localization.instance.Localize(store.m_trader.m_name)}: {store.m_coinText.text} [{Icon(store.m_rootPanel.transform)}]");
            if (store.m_trader.m_lastSaid.Length > 0) _out.WriteLine($"  {Localization.instance.Localize(store.m_trader.m_name)} says: {store.m_trader.m_lastSaid}");
            int number = 0;
            foreach (Transform row in store.m_listRoot)
            {
                TMP_Text name = row.Find("name").GetComponent<TMP_Text>();
                string selected = row.Find("selected").gameObject.activeSelf ? ">" : " ";
                string greyed = name.color == Color.white ? "" : "  (greyed)";
                _out.WriteLine($"  {selected} {++number}. {name.text}  {row.Find("price").GetComponent<TMP_Text>().text} [{Icon(row)}]{greyed}");
            }
            foreach (Button button in store.m_rootPanel.GetComponentsInChildren<Button>().Where(b => b.transform.parent != store.m_listRoot))
                _out.WriteLine($"  [{button.GetComponentInChildren<TMP_Text>().text}{(button.interactable ? "" : ": disabled")}]");
        }

        private void PrintMessages()
        {
            if (MessageHud.instance == null) return;
            foreach (string message in MessageHud.instance.m_shown.Skip(_messagesShown)) _out.WriteLine("  Message " + message);
            _messagesShown = MessageHud.instance.m_shown.Count;
        }

        /// <summary>Builds the game's world as the game does after the plug-in has loaded: network, scene registries, HUD and the local player.</summary>
        private void BuildWorld()
        {
            var main = new GameObject("_GameMain");
            main.AddComponent<ZNet>();
            main.AddComponent<ZNetScene>();
            main.AddComponent<ObjectDB>();
            new GameObject("Hud").AddComponent<MessageHud>();
            main.AddComponent<ZoneSystem>();
            StoreGui.CreateWindow(MessageHud.instance.transform);
            GameObject player = UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), Vector3.zero, Quaternion.identity);
            Player.m_localPlayer = player.GetComponent<Player>();
            Frames.Run(1, 0.1f);
        }

        private void Verb(string name, string usage, Action<string[]> run) => _verbs[name] = (usage, run);

        /// <summary>Starts the plug-in as the mod loader does: a GameObject with the plug-in added to it.</summary>
        public void Start(string configPath)
        {
            new Harmony(WelveNorPlugin.GUID).UnpatchAll(WelveNorPlugin.GUID);
            Frames.Reset();
            Paths.ConfigPath = configPath;
            Directory.CreateDirectory(configPath);
            var loader = new GameObject("BepInEx_Manager");
            Plugin = loader.AddComponent<WelveNorPlugin>();
            BuildWorld();
        }

        /// <summary>Runs one typed command line; an unknown verb or a failure is reported, not thrown.</summary>
        public void Execute(string line)
        {
            string[] words = Split(line);
            if (words.Length == 0) return;
            if (!_verbs.TryGetValue(words[0], out var verb))
            {
                _out.WriteLine($"Unknown command '{words[0]}'. Type 'help'.");
                return;
            }
            try { verb.Run(words); }
            catch (Exception e) when (e is IndexOutOfRangeException or KeyNotFoundException or FormatException)
            {
                _out.WriteLine("Usage: " + verb.Usage);
            }
        }

        private static string[] Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(word.ToString()); word.Clear(); any = false; }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words.ToArray();
        }
    }
}
