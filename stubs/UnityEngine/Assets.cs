// Stand-in for Unity's asset types and asset bundles. A bundle here is a text placeholder that
// names its assets: prefabs with their children and components (and the few field values a job
// reads), sprites, textures and materials; the art itself is blank. Format, one entry a line,
// children and component lines indented under their object:
//   bundle <name>
//   prefab <name> [inactive]          a prefab asset (never wakes; Instantiate makes a live copy)
//     child <name> [inactive]         a child object, with its own indented lines
//     <ComponentType> [field=value]   a component; values: number, bool, text ("quoted" for spaces),
//                                     @asset (a prefab, its component of the field's type, or an
//                                     asset), lists comma-separated
//       + <listField> [field=value]   appends an element of a list field of the component
//   sprite <name> | texture <name> [w h] | shader <name> [stub] | material <name> <shader>
//   audioclip <name> | mixergroup <name>
// Every item of the game has an icon: an ItemDrop whose line sets no m_itemData.m_shared.m_icons
// gets a blank sprite "<prefab>_icon".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; } = 64;
        public int height { get; set; } = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect and pivot are ignored, and the sprite only takes the texture's name; Unity's
        /// sprite keeps the given rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class Shader : Object
    {
        /// <summary>Stand-in only: a bundle's shaders are stubs (not supported, no passes), the game's are working.</summary>
        public bool isSupported { get; set; } = true;
        public int passCount { get; set; } = 1;
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindAll<T>(true, true).ToArray();
        /// <summary>
        /// A path with no live object of that name gives a new empty object of type T in this stub;
        /// Unity returns only its own built-in resources.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var existing = Object.FindAll<T>(true, true).FirstOrDefault(o => o.name == path);
            if (existing != null) return existing;
            var created = (T)Activator.CreateInstance(typeof(T), true)!;
            created.name = path;
            return created;
        }
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> LoadedBundles = new();
        private readonly Dictionary<string, Object> _assets = new(StringComparer.OrdinalIgnoreCase);

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => LoadedBundles.Where(b => b);

        /// <summary>
        /// The stream is read as the text format above, not as Unity's binary bundle format. As in
        /// Unity, a second bundle with an already loaded name logs an error and gives null.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            using var reader = new StreamReader(stream);
            var bundle = new AssetBundle();
            bundle.Parse(reader.ReadToEnd());
            if (LoadedBundles.Any(b => b && b.name == bundle.name))
            {
                Debug.LogError($"The AssetBundle '{bundle.name}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null!;
            }
            LoadedBundles.Add(bundle);
            return bundle;
        }

        public bool Contains(string name) => _assets.ContainsKey(name);

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T))!;
        public Object? LoadAsset(string name, Type type)
        {
            if (!_assets.TryGetValue(name, out Object? asset)) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }
        public T[] LoadAllAssets<T>() where T : Object => _assets.Values.OfType<T>().ToArray();

        // ---- the placeholder's reader ----

        private sealed class Line
        {
            public int Indent;
            public string[] Words = Array.Empty<string>();
            public readonly List<Line> Children = new();
        }

        private void Parse(string text)
        {
            var root = new Line { Indent = -1 };
            var stack = new Stack<Line>();
            stack.Push(root);
            foreach (string raw in text.Split('\n'))
            {
                string trimmed = raw.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                var line = new Line { Indent = raw.Length - raw.TrimStart().Length, Words = SplitWords(trimmed) };
                while (stack.Peek().Indent >= line.Indent) stack.Pop();
                stack.Peek().Children.Add(line);
                stack.Push(line);
            }

            var fills = new List<Action>();
            foreach (Line line in root.Children)
            {
                string kind = line.Words[0], assetName = line.Words.Length > 1 ? line.Words[1] : "";
                switch (kind)
                {
                    case "bundle": name = assetName; break;
                    case "prefab":
                        GameObject prefab = BuildObject(line, null, fills);
                        prefab.m_isAsset = true;
                        break;
                    case "sprite":
                        var tex = new Texture2D(64, 64) { name = assetName };
                        _assets[assetName] = Sprite.Create(tex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                        break;
                    case "texture":
                        _assets[assetName] = new Texture2D(line.Words.Length > 3 ? int.Parse(line.Words[2]) : 64, line.Words.Length > 3 ? int.Parse(line.Words[3]) : 64) { name = assetName };
                        break;
                    case "shader":
                        bool stub = line.Words.Contains("stub");
                        var shader = new Shader { name = assetName, isSupported = !stub, passCount = stub ? 0 : 1 };
                        // Shaders are stored under a prefixed key, so LoadAsset and Contains with
                        // a shader's plain name find nothing here, though LoadAllAssets<Shader>
                        // still lists them. Unity finds a bundle's shader by its name.
                        _assets["shader:" + assetName] = shader;
                        break;
                    case "material":
                        string shaderName = line.Words[2];
                        Shader matShader = _assets.TryGetValue("shader:" + shaderName, out Object? s) ? (Shader)s : new Shader { name = shaderName, isSupported = false, passCount = 0 };
                        _assets[assetName] = new Material(matShader) { name = assetName };
                        break;
                    case "audioclip": _assets[assetName] = new AudioClip { name = assetName }; break;
                    case "mixergroup": _assets[assetName] = new Audio.AudioMixerGroup { name = assetName }; break;
                    default: throw new FormatException($"Unknown bundle entry '{kind}'");
                }
            }
            foreach (Action fill in fills) fill();
        }

        private GameObject BuildObject(Line line, Transform? parent, List<Action> fills)
        {
            var go = new GameObject(line.Words[1]);
            if (parent != null) go.transform.SetParent(parent, false);
            else _assets[go.name] = go;
            if (line.Words.Contains("inactive")) go.SetActive(false);
            go.m_isAsset = true;
            foreach (Line child in line.Children)
            {
                if (child.Words[0] == "child") { BuildObject(child, go.transform, fills); continue; }
                Type type = FindType(child.Words[0]);
                Component component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                fills.Add(() => Fill(component, child.Words.Skip(1)));
                // An item whose line names no icon gets a blank one (see the format above).
                if (type.Name == "ItemDrop" && !child.Words.Any(w => w.StartsWith("m_itemData.m_shared.m_icons=")))
                {
                    string icon = go.name + "_icon";
                    _assets[icon] = new Sprite { name = icon };
                    fills.Add(() => SetMember(component, "m_itemData.m_shared.m_icons", "@" + icon));
                }
                foreach (Line element in child.Children.Where(c => c.Words[0] == "+"))
                    fills.Add(() => AddElement(component, element.Words));
            }
            return go;
        }

        private static Type FindType(string typeName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type? type = assembly.GetType(typeName) ?? assembly.GetType("UnityEngine." + typeName)
                    ?? assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
                if (type != null && typeof(Component).IsAssignableFrom(type)) return type;
            }
            throw new FormatException($"Unknown component type '{typeName}' in bundle");
        }

        private void Fill(object target, IEnumerable<string> assignments)
        {
            foreach (string assignment in assignments)
            {
                int split = assignment.IndexOf('=');
                if (split <= 0) continue;
                string member = assignment.Substring(0, split);
                SetMember(target, member, assignment.Substring(split + 1));
            }
        }

        private void AddElement(object target, string[] words)
        {
            FieldInfo field = target.GetType().GetField(words[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new FormatException($"No list field {words[1]} on {target.GetType().Name}");
            var list = (IList)(field.GetValue(target) ?? Activator.CreateInstance(field.FieldType)!);
            field.SetValue(target, list);
            Type elementType = field.FieldType.IsArray ? field.FieldType.GetElementType()! : field.FieldType.GetGenericArguments()[0];
            object element = Activator.CreateInstance(elementType, true)!;
            Fill(element, words.Skip(2));
            list.Add(element);
        }

        private void SetMember(object target, string member, string text)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            int dot = member.IndexOf('.');
            if (dot > 0)
            {
                // a path into a nested plain object, e.g. m_itemData.m_shared.m_name
                FieldInfo outer = target.GetType().GetField(member.Substring(0, dot), flags) ?? throw new FormatException($"No member {member} on {target.GetType().Name}");
                object inner = outer.GetValue(target) ?? Activator.CreateInstance(outer.FieldType, true)!;
                SetMember(inner, member.Substring(dot + 1), text);
                outer.SetValue(target, inner);
                return;
            }
            FieldInfo? field = target.GetType().GetField(member, flags);
            PropertyInfo? property = field == null ? target.GetType().GetProperty(member, flags) : null;
            Type type = field?.FieldType ?? property?.PropertyType ?? throw new FormatException($"No member {member} on {target.GetType().Name}");
            object? value = Convert(text, type);
            if (field != null) field.SetValue(target, value);
            else property!.SetValue(target, value);
        }

        private object? Convert(string text, Type type)
        {
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.IsArray ? type.GetElementType()! : type.GetGenericArguments()[0];
                object?[] items = text.Length == 0 ? Array.Empty<object>() : text.Split(',').Select(t => Convert(t, elementType)).ToArray();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, items.Length);
                    for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type)!;
                foreach (object? item in items) list.Add(item);
                return list;
            }
            if (text.StartsWith("@"))
            {
                Object? asset = LoadAsset(text.Substring(1), typeof(Object))
                    ?? (_assets.TryGetValue("shader:" + text.Substring(1), out Object? sh) ? sh : null);
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return asset;
            }
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Vector3))
            {
                float[] v = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string[] SplitWords(string line)
        {
            var words = new List<string>();
            var word = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"') quoted = !quoted;
                else if (c == ' ' && !quoted) { if (word.Length > 0) words.Add(word.ToString()); word.Clear(); }
                else word.Append(c);
            }
            if (word.Length > 0) words.Add(word.ToString());
            return words.ToArray();
        }
    }
}
