// The host's session: starts the plug-in as BepInEx does and runs the typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;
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
            Verb("place", "place <location>   (places a location prefab of the plug-in's bundle beside the player)", a =>
            {
                GameObject prefab = WelveNorPlugin.GetAssetBundle("welvenor").LoadAsset<GameObject>(a[1]);
                if (prefab == null) { _out.WriteLine($"No location {a[1]}"); return; }
                GameObject placed = UnityEngine.Object.Instantiate(prefab, Player.m_localPlayer.transform.position + Vector3.forward * 5, Quaternion.identity);
                Frames.Run(1, 0.1f);
                _out.WriteLine($"Placed {placed.name}");
            });
            Verb("interact", "interact <object>   (looks at the named object and uses it, as the player's use key does)", a =>
            {
                GameObject? target = GameObject.Find(a[1]) ?? GameObject.Find(a[1] + "(Clone)");
                if (target == null) { _out.WriteLine($"No {a[1]} here"); return; }
                Hoverable hoverable = target.GetComponentInParent<Hoverable>();
                if (hoverable != null) _out.WriteLine("  " + Plain(hoverable.GetHoverText()));
                _out.WriteLine(Player.m_localPlayer.Interact(target, false, false) ? $"Used {a[1]}" : "Nothing happens");
            });
            Verb("click", "click <label>   (clicks a visible button by its text or object name)", a =>
            {
                string label = string.Join(" ", a.Skip(1));
                Button? button = UnityEngine.Object.FindObjectsByType<Text>(FindObjectsSortMode.None)
                    .Where(t => Plain(t.text).Equals(label, StringComparison.OrdinalIgnoreCase)).Select(t => t.GetComponentInParent<Button>())
                    .Concat(UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None).Where(b => b.name.Equals(label, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault(b => b != null);
                if (button == null) { _out.WriteLine($"No button {label}"); return; }
                _out.WriteLine(button.IsInteractable() ? $"Clicked {label}" : $"{label} can't be clicked now");
                button.OnPointerClick(new PointerEventData());
            });
            Verb("key", "key <KeyCode>   (presses a key, e.g. Escape or Mouse0, and runs a frame)", a =>
            {
                Input.Press(Enum.Parse<KeyCode>(a[1], true));
                Frames.Run(1, 0.1f);
            });
            Verb("show", "show   (the texts of the open UI, then the messages since the last look)", _ =>
            {
                foreach (Canvas canvas in UnityEngine.Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None))
                    foreach (Text text in canvas.GetComponentsInChildren<Text>())
                        if (text.enabled && text.color.a > 0f && Plain(text.text).Trim().Length > 0) _out.WriteLine("  " + Plain(text.text));
                if (Menu.IsVisible()) _out.WriteLine("  (the game's menu is open)");
                PrintMessages();
            });
        }

        /// <summary>A text as the player reads it: rich-text tags left out, lines joined with " / ".</summary>
        private static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " / ");

        private int _messagesShown;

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
            MessageHud.instance.gameObject.AddComponent<Hud>();
            new GameObject("Menu").AddComponent<Menu>();
            new GameObject("Main Camera").AddComponent<GameCamera>();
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
