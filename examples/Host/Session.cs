// The host's session: starts the plug-in as BepInEx does and runs the typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelveNor.Host
{
    /// <summary>
    /// Holds the command table and the per-peer state that lets one process play the server and
    /// several clients in turn; the constructor registers every verb, Start loads the plug-in and
    /// builds the world, and Execute then runs one typed line at a time against that world.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// All verb output goes here; nothing is thrown back to the caller for the errors Execute
        /// catches.
        /// </summary>
        private readonly TextWriter _out;
        /// <summary>
        /// Keyed by the first word of a line; each entry pairs the usage text that help and Execute
        /// print with the action, which gets the whole word array, so a[0] is the verb and a[1] the
        /// first argument.
        /// </summary>
        private readonly Dictionary<string, (string Usage, Action<string[]> Run)> _verbs = new();

        /// <summary>
        /// Assigned only in Start, so a verb that touches the config before Start throws a
        /// NullReferenceException, which Execute does not turn into a usage line.
        /// </summary>
        public WelveNorPlugin Plugin { get; private set; } = null!;
        /// <summary>
        /// ActAs keeps each peer's copy of the settings beside this path, in the same folder.
        /// </summary>
        public string ConfigFile => Plugin.Config.ConfigFilePath;

        public Session(TextWriter output)
        {
            _out = output;
            // Prints the usage of every registered verb, the help entry itself included.
            Verb("help", "help", _ => { foreach (var v in _verbs.Values) _out.WriteLine("  " + v.Usage); });
            // Section and key must each be one word, or quoted; the value is every word after them
            // joined by single spaces, so `set A B x   y` stores "x y" because Split drops the
            // extra whitespace.
            Verb("set", "set <section> <key> <value>   (quote names with spaces)", a =>
            {
                // An unknown section or key throws KeyNotFoundException from the indexer and too
                // few words throw IndexOutOfRangeException; Execute prints the usage for both,
                // while a value that can't be parsed is only logged and the old value stays.
                Plugin.Config[a[1], a[2]].SetSerializedValue(string.Join(" ", a.Skip(3)));
                // Read back after the set, so a rejected value shows the value still in force.
                _out.WriteLine($"[{a[1]}] {a[2]} = {Plugin.Config[a[1], a[2]].GetSerializedValue()}");
            });
            Verb("get", "get <section> <key>", a => _out.WriteLine($"[{a[1]}] {a[2]} = {Plugin.Config[a[1], a[2]].GetSerializedValue()}"));
            Verb("frames", "frames <n>   (runs n frames of 0.1 s)", a => Frames.Run(int.Parse(a[1]), 0.1f));
            Verb("give", "give <prefab> <n>   (adds items to the player's inventory)", a =>
            {
                // The count defaults to 1 when no second argument is given; a null result from
                // AddItem is what the code reports as failure.
                bool added = Player.m_localPlayer.GetInventory().AddItem(a[1], a.Length > 2 ? int.Parse(a[2]) : 1, 1, 0, 0, "") != null;
                _out.WriteLine(added ? $"Gave {a[1]}" : $"No item {a[1]}, or no room");
            });
            Verb("drop", "drop <prefab> <n>   (takes items out of the player's inventory)", a =>
            {
                // A null prefab is reported here instead of throwing, as the next line would.
                GameObject? prefab = ObjectDB.instance.GetItemPrefab(a[1]);
                if (prefab == null) { _out.WriteLine($"No item {a[1]}"); return; }
                // Removal is keyed on the item's shared name, the name its item data carries, so
                // the prefab name typed is first turned into that name.
                Player.m_localPlayer.GetInventory().RemoveItem(prefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_name, a.Length > 2 ? int.Parse(a[2]) : 1);
                _out.WriteLine($"Dropped {a[1]}");
            });
            Verb("inventory", "inventory", _ =>
            {
                // Names are localized as the player would see them, followed by the stack size.
                foreach (ItemDrop.ItemData item in Player.m_localPlayer.GetInventory().GetAllItems())
                    _out.WriteLine($"  {Localization.instance.Localize(item.m_shared.m_name)} x{item.m_stack}");
            });
            Verb("spawn", "spawn <prefab>   (places a copy of a game prefab beside the player)", a =>
            {
                // Looks the name up in the scene's prefab registry; an unknown name gives null and
                // is reported.
                GameObject prefab = ZNetScene.instance.GetPrefab(a[1]);
                if (prefab == null) { _out.WriteLine($"No prefab {a[1]}"); return; }
                // Placed two units along world +z from the player, not along the player's facing,
                // with no rotation; Unity names the copy with a "(Clone)" suffix, which the echo
                // shows.
                GameObject spawned = UnityEngine.Object.Instantiate(prefab, Player.m_localPlayer.transform.position + Vector3.forward * 2, Quaternion.identity);
                // One frame runs so the new object is updated once before the result is reported.
                Frames.Run(1, 0.1f);
                _out.WriteLine($"Spawned {spawned.name}");
            });
            Verb("prefab", "prefab <name>   (a game prefab's components, item text, taming and natural spawning)", a => ShowPrefab(a[1]));
            Verb("recipe", "recipe <item>   (the item's recipes: station, ingredients, craft amount)", a =>
            {
                // Matches the object name of the recipe's item exactly and case-sensitively; every
                // recipe for that item is printed, and a null m_item is skipped.
                List<Recipe> recipes = ObjectDB.instance.m_recipes.Where(r => r.m_item != null && r.m_item.name == a[1]).ToList();
                if (recipes.Count == 0) _out.WriteLine($"No recipe makes {a[1]}");
                foreach (Recipe recipe in recipes)
                {
                    // A recipe without a crafting station is shown as "no station"; otherwise the
                    // station's object name, display name and minimum level.
                    string station = recipe.m_craftingStation != null ? $"{recipe.m_craftingStation.name} ({recipe.m_craftingStation.m_name}) level {recipe.m_minStationLevel}" : "no station";
                    // Ingredients are listed by their object name with the amount each craft
                    // takes.
                    string ingredients = string.Join(", ", recipe.m_resources.Select(r => $"{r.m_resItem.name} x{r.m_amount}"));
                    _out.WriteLine($"{Localization.instance.Localize(recipe.m_item.m_itemData.m_shared.m_name)} x{recipe.m_amount} at {station}: {ingredients}");
                }
            });
            Verb("locations", "locations   (the locations the world generator knows, with their placement settings)", _ =>
            {
                foreach (ZoneLocation l in ZoneSystem.instance.m_locations)
                    _out.WriteLine($"  {l.m_prefabName}: {(l.m_enable ? "spawns" : "does not spawn")}, {l.m_biome} ({l.m_biomeArea}), distance {l.m_minDistance}-{l.m_maxDistance}, altitude {l.m_minAltitude}-{l.m_maxAltitude}, group '{l.m_group}', " +
                        $"count {l.m_quantity}{(l.m_unique ? ", unique" : "")}{(l.m_prioritized ? ", prioritized" : "")}, map icon {(l.m_icon != null ? l.m_icon.name : "none")}");
            });
            Verb("messages", "messages   (the messages shown to the player since the last look)", _ => PrintMessages());
            Verb("setkey", "setkey <key>   (sets a world global key)", a => ZoneSystem.instance.SetGlobalKey(a[1]));
            Verb("select", "select <row>   (clicks a row of the open store, from 1)", a =>
            {
                int row = int.Parse(a[1]);
                // Rows are counted from 1, as PrintStore numbers them, so row n is child n-1;
                // anything outside 1..childCount is refused before GetChild could throw.
                if (row < 1 || row > StoreGui.instance.m_listRoot.childCount) { _out.WriteLine($"No row {row}"); return; }
                // Invokes the row button's listeners directly, which, unlike a pointer click, does
                // not check whether the button is interactable.
                StoreGui.instance.m_listRoot.GetChild(row - 1).GetComponent<Button>().onClick.Invoke();
            });
            Verb("goto", "goto <object> | goto <x> <y> <z>   (moves the player there, runs a frame)", a =>
            {
                // With more than two words the three coordinates are parsed, so `goto 1 2` fails
                // on a[3] and prints the usage; with one word the object is looked up by prefab
                // name.
                Player.m_localPlayer.transform.position = a.Length > 2
                    ? new Vector3(float.Parse(a[1]), float.Parse(a[2]), float.Parse(a[3]))
                    : (FindSpawned(a[1]) ?? throw new KeyNotFoundException()).transform.position;
                // One frame runs after the move so the reported position is the one after the game
                // has updated.
                Frames.Run(1, 0.1f);
                _out.WriteLine($"Player at {Player.m_localPlayer.transform.position}");
            });
            Verb("music", "music   (what the game's music manager plays)", _ =>
            {
                MusicMan music = MusicMan.instance;
                string playing = music.m_musicSource.isPlaying ? "playing" : "stopped";
                // Each music name falls back to "none" when no music is current or queued, and the
                // group to "none" when the source has no mixer group.
                _out.WriteLine($"  Music {music.m_currentMusic?.m_name ?? "none"}, {playing}, queued {music.m_queuedMusic?.m_name ?? "none"}, group {music.m_musicSource.outputAudioMixerGroup?.name ?? "none"}");
            });
            Verb("sounds", "sounds <object>   (a spawned object's audio sources and their mixer groups)", a =>
            {
                // Inactive children are included, so stopped or disabled sources also appear.
                foreach (AudioSource source in (FindSpawned(a[1]) ?? throw new KeyNotFoundException()).GetComponentsInChildren<AudioSource>(true))
                    _out.WriteLine($"  Sound {source.name}: group {source.outputAudioMixerGroup?.name ?? "none"}, {(source.isPlaying ? "playing" : "stopped")}");
            });
            Verb("materials", "materials <object>   (a spawned object's materials and shaders)", a =>
            {
                foreach (Renderer renderer in (FindSpawned(a[1]) ?? throw new KeyNotFoundException()).GetComponentsInChildren<Renderer>(true))
                    foreach (Material material in renderer.sharedMaterials)
                        _out.WriteLine($"  Material {renderer.name}: {material.name}, shader {material.shader.name} ({(material.shader.isSupported && material.shader.passCount > 0 ? "working" : "stub")})");
            });
            Verb("log", "log   (the log lines written since the last look)", _ =>
            {
                // The unseen lines are copied before printing so that a line logged during the
                // loop can't disturb the enumeration.
                foreach (string line in _log.Skip(_logShown).ToList()) _out.WriteLine("  Log " + line);
                // Marks every line so far as shown, so the next `log` prints only newer lines.
                _logShown = _log.Count;
            });
            Verb("server", "server   (the host acts as the server, peer 1)", _ => ActAs(ServerUid, true));
            Verb("client", "client <n>   (the host acts as the client peer n, with its own settings)", a => ActAs(long.Parse(a[1]), false));
            Verb("join", "join <n>   (peer n joins the server; the host then acts as that client)", a =>
            {
                long uid = long.Parse(a[1]);
                // The peer is added while the host acts as the server, so the addition lands in
                // the server's peer list, which ActAs then stores under ServerUid when it switches
                // to the client.
                ActAs(ServerUid, true);
                ZNet.instance.AddPeer(uid);
                ActAs(uid, false);
                // As the client, the server is added to the client's own peer list, which ActAs
                // stores for that peer on the next switch.
                ZNet.m_peerIDs.Add(ServerUid);
            });
            Verb("leave", "leave   (the client the host acts as leaves the server)", _ =>
            {
                // Only a client can leave; the server stays in the world and the host must switch
                // away from it first.
                if (ZNet.instance.IsServer()) { _out.WriteLine("The server doesn't leave; 'client <n>' first"); return; }
                ZNet.instance.Shutdown();
                // Edits the server's stored peer list, which ActAs puts back the next time the
                // host acts as the server.
                _peersOf[ServerUid].Remove(ZNet.m_localUid);
                _out.WriteLine($"Peer {ZNet.m_localUid} left the server");
            });
            Verb("place", "place <location>   (places a location prefab of the plug-in's bundle beside the player)", a =>
            {
                // Loads from the plug-in's own asset bundle named "welvenor", not from the game's
                // prefab registry, and places the copy five units along world +z.
                GameObject prefab = WelveNorPlugin.GetAssetBundle("welvenor").LoadAsset<GameObject>(a[1]);
                if (prefab == null) { _out.WriteLine($"No location {a[1]}"); return; }
                GameObject placed = UnityEngine.Object.Instantiate(prefab, Player.m_localPlayer.transform.position + Vector3.forward * 5, Quaternion.identity);
                Frames.Run(1, 0.1f);
                _out.WriteLine($"Placed {placed.name}");
            });
            Verb("interact", "interact <object>   (looks at the named object and uses it, as the player's use key does)", a =>
            {
                // Tries the exact name first and then the instantiated "(Clone)" name;
                // GameObject.Find only sees active objects.
                GameObject? target = GameObject.Find(a[1]) ?? GameObject.Find(a[1] + "(Clone)");
                if (target == null) { _out.WriteLine($"No {a[1]} here"); return; }
                Hoverable hoverable = target.GetComponentInParent<Hoverable>();
                // The hover text is printed before the interaction, so it shows the prompt as it
                // was before use.
                if (hoverable != null) _out.WriteLine("  " + Plain(hoverable.GetHoverText()));
                Player.m_localPlayer.Interact(target, false, false);
                _out.WriteLine($"Used {a[1]}   (`show` prints what opened)");
            });
            Verb("click", "click <label>   (clicks a visible button by its text or object name)", a =>
            {
                // The remaining words are joined again, so multi-word labels work without quotes.
                string label = string.Join(" ", a.Skip(1));
                // Legacy Text labels are matched first, case-insensitively after rich-text tags
                // are removed, and then buttons by object name; a text with no parent Button gives
                // null, which FirstOrDefault skips.
                Button? button = UnityEngine.Object.FindObjectsByType<Text>(FindObjectsSortMode.None)
                    .Where(t => Plain(t.text).Equals(label, StringComparison.OrdinalIgnoreCase)).Select(t => t.GetComponentInParent<Button>())
                    .Concat(UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None).Where(b => b.name.Equals(label, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault(b => b != null);
                if (button == null) { _out.WriteLine($"No button {label}"); return; }
                // The message tells whether the click can take effect, but the click is sent
                // either way; Unity's Button ignores it while it is not interactable.
                _out.WriteLine(button.IsInteractable() ? $"Clicked {label}" : $"{label} can't be clicked now");
                button.OnPointerClick(new PointerEventData());
            });
            Verb("key", "key <KeyCode>...   (presses keys together, e.g. Escape, or LeftAlt Mouse2, and runs a frame)", a =>
            {
                // Key names are parsed case-insensitively and all keys are pressed before a single
                // frame runs, so they count as held together.
                foreach (string key in a.Skip(1)) Input.Press(Enum.Parse<KeyCode>(key, true));
                Frames.Run(1, 0.1f);
            });
            Verb("character", "character <name> <id>   (the local player leaves the world; that character enters it)", a => Enter(a[1], long.Parse(a[2])));
            Verb("world", "world <uid>   (the local player leaves and enters the world with that id)", a =>
            {
                // Only the world id changes; the same character then re-enters, so Enter carries
                // its inventory over.
                ZNet.m_worldUid = long.Parse(a[1]);
                Enter(Player.m_localPlayer.m_playerName, Player.m_localPlayer.m_playerID);
            });
            Verb("kill", "kill <prefab>   (the player hits the spawned creature, a frame between hits, until its health is gone)", a =>
            {
                // Looks up the "(Clone)" name first here, the reverse order of interact, and keeps
                // only a Character component.
                Character? target = (GameObject.Find(a[1] + "(Clone)") ?? GameObject.Find(a[1]))?.GetComponent<Character>();
                if (target == null || target.IsPlayer()) { _out.WriteLine($"No {a[1]} here"); return; }
                // The owner is read before any hit so the final message can name it even if the
                // creature is gone.
                long owner = target.m_nview.GetZDO().GetOwner();
                // Hits needed at 4 damage each, rounded up: 10 health gives ceil(10 / 4) = 3 hits.
                int hits = Mathf.CeilToInt(target.GetHealth() / PlayerHitDamage);
                for (int i = 0; i < hits; i++)
                {
                    // The attacker is the local player's network object id, and one frame runs
                    // between hits.
                    target.Damage(new HitData { m_damage = PlayerHitDamage, m_attacker = Player.m_localPlayer.m_nview.GetZDO().m_uid });
                    Frames.Run(1, 0.1f);
                }
                // Unity's == reports a destroyed Character as null, so a creature removed during
                // the hits is reported as killed; one still alive is reported as handled by its
                // owner.
                _out.WriteLine(target == null ? $"Killed {a[1]} with {hits} hits" : $"Hit {a[1]} {hits} times; its owner, peer {owner}, takes the hits");
            });
            Verb("show", "show   (the texts of the open UI, then the messages since the last look)", _ =>
            {
                foreach (Canvas canvas in UnityEngine.Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None))
                    foreach (Text text in canvas.GetComponentsInChildren<Text>())
                        if (text.enabled && text.color.a > 0f && Plain(text.text).Trim().Length > 0) _out.WriteLine("  " + Plain(text.text));
                if (Menu.IsVisible()) _out.WriteLine("  (the game's menu is open)");
                // The store is printed only while its panel is open.
                if (StoreGui.instance != null && StoreGui.instance.m_rootPanel.activeSelf) PrintStore(StoreGui.instance);
                PrintMessages();
            });
            BepInEx.Logging.Logger.LineWritten += _log.Add;
        }

        /// <summary>
        /// The peer id the host starts as, which every `server` and `join` switches back to.
        /// </summary>
        private const long ServerUid = 1;
        /// <summary>
        /// Damage of each hit in `kill`, which also sets how many hits are dealt.
        /// </summary>
        private const float PlayerHitDamage = 4f;
        /// <summary>
        /// Each peer's list of peer ids, stored when the host stops acting as that peer and
        /// restored when it acts as it again.
        /// </summary>
        private readonly Dictionary<long, List<long>> _peersOf = new();
        /// <summary>
        /// Each peer's local player, so switching back reuses the character instead of spawning
        /// another.
        /// </summary>
        private readonly Dictionary<long, Player> _playerOf = new();
        /// <summary>
        /// One (value, kept) pair per synced entry in allConfigs order; ActAs restores pair i onto
        /// entry i, so that order must stay the same between storing and restoring.
        /// </summary>
        private readonly Dictionary<long, List<(object Value, object? Kept)>> _settingsOf = new();

        /// <summary>
        /// The local player leaves and the character enters the world, as when the game spawns the
        /// player from the chosen profile; the same character keeps its inventory.
        /// </summary>
        private void Enter(string name, long id)
        {
            // Kept to compare with the new character and to be destroyed once the new one is in
            // place.
            Player left = Player.m_localPlayer;
            Player.m_localPlayer = SpawnPlayer(name, id);
            // Only when the name and id both match is the old inventory object handed over, so the
            // same character keeps its items and a different one starts from the prefab's.
            if (left.m_playerName == name && left.m_playerID == id) Player.m_localPlayer.m_inventory = left.m_inventory;
            UnityEngine.Object.Destroy(left.gameObject);
            // Three frames run so the removal and the new player's start take effect before the
            // line is printed.
            Frames.Run(3, 0.1f);
            _out.WriteLine($"{name} ({id}) entered world {ZNet.m_worldUid}");
        }

        private static Player SpawnPlayer(string name, long id)
        {
            // Every character is a fresh copy of the "Player" prefab at the world origin; only its
            // name and id differ.
            Player player = UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), Vector3.zero, Quaternion.identity).GetComponent<Player>();
            player.m_playerName = name;
            player.m_playerID = id;
            return player;
        }

        /// <summary>
        /// The plug-in's settings are one set per process, so the host acting as another peer swaps
        /// that peer's state in: its peer id, role and peers, and its own settings. These are the
        /// values in force and a joined client's own values kept aside (the server sync's
        /// LocalBaseValue), put away for the peer left and put back for the peer acted as while the
        /// game is no server, so they raise no sync of their own. A peer acted as for the first time
        /// reads its config file, kept beside the plug-in's as peer&lt;n&gt;.cfg, or else the one of
        /// the peer left. Each peer is a game with its own local player (a new peer's character has
        /// the peer's id, and is spawned once the host acts as that peer, which so owns it); the
        /// others' players stay in the world as remote ones.
        /// </summary>
        private void ActAs(long uid, bool server)
        {
            // Gives peer 2 the file peer2.cfg in the same folder as the plug-in's config.
            string PeerFile(long peer) => Path.Combine(Path.GetDirectoryName(ConfigFile)!, $"peer{peer}.cfg");
            // Reads the plug-in's static configSync field and its allConfigs list through
            // reflection, wrapping each entry so its private members can be reached.
            List<Traverse> entries = Traverse.Create<WelveNorPlugin>().Field("configSync").Field<IList>("allConfigs").Value.Cast<object>().Select(Traverse.Create).ToList();
            // Saved first so the copy below holds the values in force for the peer being left.
            Plugin.Config.Save();
            File.Copy(ConfigFile, PeerFile(ZNet.m_localUid), true);
            // Each entry's value in force and its kept local value are stored for the peer being
            // left.
            _settingsOf[ZNet.m_localUid] = entries.Select(e => (e.Property<ConfigEntryBase>("BaseConfig").Value.BoxedValue, e.Field("LocalBaseValue").GetValue())).ToList();
            _peersOf[ZNet.m_localUid] = ZNet.m_peerIDs.ToList();
            _playerOf[ZNet.m_localUid] = Player.m_localPlayer;
            ZNet.m_localUid = uid;
            // A peer acted as for the first time gets a new character whose id is its peer id.
            Player.m_localPlayer = _playerOf.GetValueOrDefault(uid) ?? SpawnPlayer("Player", uid);
            // The game is made no server while the settings are swapped, so the restore raises no
            // sync.
            ZNet.instance.m_isServer = false;
            ZNet.m_peerIDs.Clear();
            // A peer not stored before starts with no peers.
            ZNet.m_peerIDs.AddRange(_peersOf.GetValueOrDefault(uid, new List<long>()));
            // Without a file of its own, the main config keeps the previous peer's values, which a
            // new peer then reads.
            if (File.Exists(PeerFile(uid))) File.Copy(PeerFile(uid), ConfigFile, true);
            List<(object Value, object? Kept)>? settings = _settingsOf.GetValueOrDefault(uid);
            for (int i = 0; i < entries.Count; i++)
            {
                // A first-time peer gets null as its kept value; a known peer gets the value
                // stored for it.
                entries[i].Field("LocalBaseValue").SetValue(settings?[i].Kept!);
                if (settings != null) entries[i].Property<ConfigEntryBase>("BaseConfig").Value.BoxedValue = settings[i].Value;
            }
            // Only a first-time peer rereads the file; a known peer already has its stored values
            // set above.
            if (settings == null) Plugin.Config.Reload();
            // The role is set last, after the settings are in place.
            ZNet.instance.m_isServer = server;
            _out.WriteLine(server ? $"Acting as the server, peer {uid}" : $"Acting as client peer {uid}");
        }

        /// <summary>A text as the player reads it: rich-text tags left out, lines joined with " / ".</summary>
        private static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " / ");

        /// <summary>
        /// Filled by the logger subscription made at the end of the constructor.
        /// </summary>
        private readonly List<string> _log = new();
        /// <summary>
        /// How many log lines `log` has printed so far.
        /// </summary>
        private int _logShown;

        /// <summary>The latest spawned (live, non-asset) object of a prefab name.</summary>
        private static GameObject? FindSpawned(string name) =>
            UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Include, FindObjectsSortMode.None)
                .LastOrDefault(g => g.transform.parent == null && Utils.GetPrefabName(g) == name);

        /// <summary>
        /// Index into the HUD's shown messages up to which they have been printed.
        /// </summary>
        private int _messagesShown;

        private void PrintStore(StoreGui store)
        {
            // Reads the sprite of a child named "coin icon"; a missing child or image throws here.
            string Icon(Transform t) => t.Find("coin icon").GetComponent<Image>().sprite?.name ?? "";
            _out.WriteLine($"Store of {Localization.instance.Localize(store.m_trader.m_name)}: {store.m_coinText.text} [{Icon(store.m_rootPanel.transform)}]");
            // The trader's last words are printed only when something was said.
            if (store.m_trader.m_lastSaid.Length > 0) _out.WriteLine($"  {Localization.instance.Localize(store.m_trader.m_name)} says: {store.m_trader.m_lastSaid}");
            int number = 0;
            // Rows are numbered from 1, the numbers `select` takes.
            foreach (Transform row in store.m_listRoot)
            {
                TMP_Text name = row.Find("name").GetComponent<TMP_Text>();
                // ">" marks the selected row, a blank the others.
                string selected = row.Find("selected").gameObject.activeSelf ? ">" : " ";
                // A name in any colour other than exactly white counts as greyed.
                string greyed = name.color == Color.white ? "" : "  (greyed)";
                _out.WriteLine($"  {selected} {++number}. {name.text}  {row.Find("price").GetComponent<TMP_Text>().text} [{Icon(row)}]{greyed}");
            }
            // The store's own buttons, those outside the item list; a disabled one shows its
            // tooltip text as the reason.
            foreach (Button button in store.m_rootPanel.GetComponentsInChildren<Button>().Where(b => b.transform.parent != store.m_listRoot))
                _out.WriteLine($"  [{button.GetComponentInChildren<TMP_Text>().text}{(button.interactable ? "" : ": disabled, " + button.GetComponent<UITooltip>().m_text)}]");
        }

        private void ShowPrefab(string name)
        {
            GameObject prefab = ZNetScene.instance.GetPrefab(name);
            if (prefab == null) { _out.WriteLine($"No prefab {name}"); return; }
            // Lists the type names of all components on the prefab's root.
            _out.WriteLine($"{name}: {string.Join(", ", prefab.GetComponents<Component>().Select(c => c.GetType().Name))}");
            if (prefab.GetComponent<ItemDrop>() is ItemDrop item)
                _out.WriteLine($"  {Localization.instance.Localize(item.m_itemData.m_shared.m_name)}: {Localization.instance.Localize(item.m_itemData.m_shared.m_description)}");
            if (prefab.GetComponent<MonsterAI>() is MonsterAI ai)
            {
                // Tameable means the prefab has a Tameable component; the food list comes from the
                // AI's consume items.
                _out.WriteLine($"  {(prefab.GetComponent<Tameable>() != null ? "tameable" : "not tameable")}, eats: {string.Join(", ", ai.m_consumeItems.Select(f => f.name))}");
                // A creature spawns naturally when any spawn system has an enabled entry for this
                // exact prefab object.
                bool spawns = UnityEngine.Object.FindObjectsOfType<SpawnSystem>().Any(s => s.m_spawners.Any(d => d.m_prefab == prefab && d.m_enabled));
                _out.WriteLine($"  {(spawns ? "spawns" : "does not spawn")} naturally");
            }
        }

        private void PrintMessages()
        {
            // Without a HUD nothing is printed and the count stays unchanged.
            if (MessageHud.instance == null) return;
            // Skips the messages already printed, so each call shows only the new ones.
            foreach (string message in MessageHud.instance.m_shown.Skip(_messagesShown)) _out.WriteLine("  Message " + message);
            _messagesShown = MessageHud.instance.m_shown.Count;
        }

        /// <summary>Builds the game's world as the game does after the plug-in has loaded: network, scene registries, HUD and the local player.</summary>
        private void BuildWorld()
        {
            // One object carries the network, prefab registry, item database, zone and spawn
            // systems.
            var main = new GameObject("_GameMain");
            main.AddComponent<ZNet>();
            main.AddComponent<ZNetScene>();
            main.AddComponent<ObjectDB>();
            main.AddComponent<ZoneSystem>();
            main.AddComponent<SpawnSystem>();
            new GameObject("Hud").AddComponent<MessageHud>();
            // Relies on MessageHud.instance being set by the line above, so the two lines must
            // stay in this order.
            MessageHud.instance.gameObject.AddComponent<Hud>();
            new GameObject("Menu").AddComponent<Menu>();
            new GameObject("Main Camera").AddComponent<GameCamera>();
            // The store window is created under the HUD's transform.
            StoreGui.CreateWindow(MessageHud.instance.transform);
            UnityEngine.Object.Instantiate(GameContent.Bundle.LoadAsset<GameObject>("_MusicMan"));
            // The first character has id 0; since Start sets the peer id to the server's first,
            // ActAs later stores this player as the server's.
            Player.m_localPlayer = SpawnPlayer("Player", 0);
            // One frame runs so the new world has been updated once before the first command.
            Frames.Run(1, 0.1f);
        }

        /// <summary>
        /// Registering a name again replaces the earlier verb.
        /// </summary>
        private void Verb(string name, string usage, Action<string[]> run) => _verbs[name] = (usage, run);

        /// <summary>Starts the plug-in as the mod loader does: a GameObject with the plug-in added to it.</summary>
        public void Start(string configPath)
        {
            // Removes every patch owned by the plug-in's id, so starting again does not stack
            // patches on top of earlier ones.
            new Harmony(WelveNorPlugin.GUID).UnpatchAll(WelveNorPlugin.GUID);
            Frames.Reset();
            // Peer state starts as the server with no peers, before the plug-in loads.
            ZNet.m_localUid = ServerUid;
            ZNet.m_peerIDs.Clear();
            // Set before the plug-in is added, so its config file lands in this folder.
            Paths.ConfigPath = configPath;
            BepInEx.Logging.UnityLogSource.Attach();
            Directory.CreateDirectory(configPath);
            var loader = new GameObject("BepInEx_Manager");
            // Adding the component is what loads the plug-in, as the mod loader's manager object
            // does.
            Plugin = loader.AddComponent<WelveNorPlugin>();
            // The world is built only after the plug-in has loaded.
            BuildWorld();
        }

        /// <summary>Runs one typed command line; an unknown verb or a failure is reported, not thrown.</summary>
        public void Execute(string line)
        {
            // A blank line gives no words and does nothing.
            string[] words = Split(line);
            if (words.Length == 0) return;
            if (!_verbs.TryGetValue(words[0], out var verb))
            {
                _out.WriteLine($"Unknown command '{words[0]}'. Type 'help'.");
                return;
            }
            // Only missing arguments, unknown names and unparsable numbers become the usage line:
            // `get A` fails on a[2] and prints "Usage: get <section> <key>"; any other exception
            // reaches the caller.
            try { verb.Run(words); }
            catch (Exception e) when (e is IndexOutOfRangeException or KeyNotFoundException or FormatException)
            {
                _out.WriteLine("Usage: " + verb.Usage);
            }
        }

        /// <summary>
        /// Splits on whitespace outside double quotes and drops the quotes, so `set "My Section"
        /// Key 5` gives set, My Section, Key and 5; `""` gives an empty word, and an unclosed quote
        /// runs to the end of the line.
        /// </summary>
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
