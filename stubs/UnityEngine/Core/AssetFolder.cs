// Stand-in for Unity's asset database: not the engine. Addresses resolve to files under one asset folder
// (StandIn.assetFolder); prefabs and scenes are read from a plain text description that the stand-in defines:
//   one object per line; '#' lines and blank lines are skipped; depth = leading spaces / 2;
//   the line splits on " | ": first the object's name, then optional tag=X layer=N active=false;
//   each further segment is a component type followed by member=value pairs (fields or properties).
//   Values: numbers, true/false, enum names, "quoted strings", bare words, comma lists for vectors, colours and
//   rects, ';' between the items of an array or list, @Path/Below/Root (or @ for the root) for objects and
//   components of the same file, $Address for an asset.
// Other files: .inputactions -> InputActionAsset, .wav .ogg .mp3 -> AudioClip (a blank placeholder plays one
// second), .png .jpg -> Texture2D or Sprite, anything else -> TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static partial class StandIn
    {
        private static string folder;

        /// <summary>The folder the stand-in's addresses resolve in: Assets/ at the repo root unless set.</summary>
        public static string assetFolder
        {
            get => folder ??= FindAssetFolder(Directory.GetCurrentDirectory()) ?? FindAssetFolder(AppContext.BaseDirectory);
            set
            {
                folder = value;
                AssetFolder.cache.Clear();
            }
        }

        private static string FindAssetFolder(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Assets");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }
    }

    internal static class AssetFolder
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };
        private static readonly string[] imageExtensions = { ".png", ".jpg" };

        internal static bool Exists(string key) => FindFile(key) != null || Directory.Exists(PathOf(key));

        internal static Object Load(string address, Type type)
        {
            string file = FindFile(address);
            return file == null ? null : LoadFile(file, type);
        }

        internal static List<Object> LoadAll(string key, Type type)
        {
            string dir = PathOf(key);
            if (Directory.Exists(dir))
            {
                return Directory.GetFiles(dir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                    .Select(f => LoadFile(f, type)).Where(o => o != null).ToList();
            }
            Object single = Load(key, type);
            return single == null ? new List<Object>() : new List<Object> { single };
        }

        /// <summary>Loads Scenes/name.scene into the scene; its objects are awoken as on a scene load.</summary>
        internal static void LoadScene(string name)
        {
            string file = FindFile("Scenes/" + name) ?? throw new ArgumentException($"Scene '{name}' couldn't be loaded: no such file in {StandIn.assetFolder}/Scenes");
            foreach (GameObject root in ReadHierarchy(file))
            {
                GameObject.CloneHierarchy(root, null, false, root.name);
                Object.DestroyImmediate(root);
            }
        }

        private static string PathOf(string key) => Path.Combine(StandIn.assetFolder, key.Replace('\\', '/'));

        private static string FindFile(string address)
        {
            string path = PathOf(address);
            if (File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir)) return null;
            string prefix = Path.GetFileName(path) + ".";
            return Directory.GetFiles(dir).Where(f => Path.GetFileName(f).StartsWith(prefix, StringComparison.Ordinal)).OrderBy(f => f).FirstOrDefault();
        }

        private static Object LoadFile(string file, Type type)
        {
            bool sprite = type?.Name == "Sprite";
            string key = file + "|" + sprite;
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;

            string name = Path.GetFileNameWithoutExtension(file);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (extension == ".prefab" || extension == ".scene")
            {
                asset = ReadHierarchy(file).FirstOrDefault();
            }
            else if (extension == ".inputactions")
            {
                asset = (Object)Call("UnityEngine.InputSystem.InputActionAsset", "FromJson", File.ReadAllText(file));
            }
            else if (audioExtensions.Contains(extension))
            {
                // Any audio file becomes a clip built from only its name and a length of one
                // second, so the file's own samples and duration are never read; Unity imports the
                // clip from the file's contents.
                asset = (Object)Call("UnityEngine.AudioClip", "Create", name, 1f);
            }
            else if (imageExtensions.Contains(extension))
            {
                // Every image loads as a blank 2×2 texture whatever its size or pixels, and a
                // sprite covers that whole texture with its pivot at the centre; Unity gives the
                // image's real dimensions and pixels.
                Object texture = (Object)Activator.CreateInstance(typeof(Object).Assembly.GetType("UnityEngine.Texture2D"), 2, 2);
                asset = sprite
                    ? (Object)Call("UnityEngine.Sprite", "Create", texture, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f))
                    : texture;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(typeof(Object).Assembly.GetType("UnityEngine.TextAsset"), File.ReadAllText(file));
            }
            if (asset == null) return null;
            asset.name = name;
            cache[key] = asset;
            return asset;
        }

        /// <summary>Calls a static creator of another stand-in part, found by name.</summary>
        private static object Call(string typeName, string method, params object[] args)
        {
            Type type = typeof(Object).Assembly.GetType(typeName) ?? throw new NotSupportedException(typeName + " is not in the stand-in");
            return type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, args.Select(a => a.GetType()).ToArray()).Invoke(null, args);
        }

        /// <summary>Reads a text description into asset objects (out of the scene): its roots in order.</summary>
        private static List<GameObject> ReadHierarchy(string file)
        {
            List<GameObject> roots = new List<GameObject>();
            List<GameObject> stack = new List<GameObject>();
            List<Action> links = new List<Action>();
            bool wasBuilding = GameObject.buildingAsset;
            GameObject.buildingAsset = true;
            try
            {
                string[] lines = File.ReadAllLines(file);
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n];
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                    string[] segments = line.Trim().Split(" | ");
                    List<string> head = Tokens(segments[0]);

                    GameObject go = new GameObject(head[0]);
                    foreach (string setting in head.Skip(1))
                    {
                        string[] pair = setting.Split('=', 2);
                        if (pair[0] == "tag") go.tag = Unquote(pair[1]);
                        else if (pair[0] == "layer") go.layer = int.Parse(pair[1], CultureInfo.InvariantCulture);
                        else if (pair[0] == "active") go.SetActive(bool.Parse(pair[1]));
                    }

                    if (depth == 0) roots.Add(go);
                    else go.transform.SetParent(stack[depth - 1].transform, false);
                    if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(go);

                    GameObject root = stack[0];
                    foreach (string segment in segments.Skip(1))
                    {
                        List<string> tokens = Tokens(segment);
                        Type type = FindType(tokens[0]) ?? throw new FormatException($"{file}:{n + 1}: no component type '{tokens[0]}'");
                        Component component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType() == type) ?? go.AddComponent(type);
                        foreach (string token in tokens.Skip(1))
                        {
                            string[] pair = token.Split('=', 2);
                            MemberInfo member = FindMember(type, pair[0]) ?? throw new FormatException($"{file}:{n + 1}: {type.Name} has no member '{pair[0]}'");
                            Type memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                            string value = pair[1];
                            links.Add(() => SetMember(component, member, Convert(value, memberType, root)));
                        }
                    }
                }
            }
            finally
            {
                GameObject.buildingAsset = wasBuilding;
            }
            foreach (Action link in links) link();
            return roots;
        }

        private static void SetMember(Component component, MemberInfo member, object value)
        {
            if (member is FieldInfo field) field.SetValue(component, value);
            else ((PropertyInfo)member).SetValue(component, value);
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
                if (member is PropertyInfo p && !p.CanWrite) continue;
                if (member != null) return member;
            }
            return null;
        }

        private static Type FindType(string name)
        {
            Type found = FindTypeIn(new[] { typeof(Object).Assembly }, name) ?? FindTypeIn(AppDomain.CurrentDomain.GetAssemblies(), name);
            if (found != null) return found;
            foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly.LoadFrom(dll);
                }
                catch (BadImageFormatException)
                {
                }
            }
            return FindTypeIn(AppDomain.CurrentDomain.GetAssemblies(), name);
        }

        private static Type FindTypeIn(IEnumerable<Assembly> assemblies, string name)
        {
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                Type type = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
                if (type != null) return type;
            }
            return null;
        }

        private static object Convert(string text, Type type, GameObject root)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (string item in text.Split(';', StringSplitOptions.RemoveEmptyEntries)) items.Add(Convert(item, element, root));
                if (!type.IsArray) return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (text.StartsWith("@"))
            {
                Transform target = text.Length == 1 ? root.transform : root.transform.Find(text.Substring(1));
                if (target == null) throw new FormatException($"no object '{text}' in the prefab");
                if (type == typeof(GameObject)) return target.gameObject;
                return target.gameObject.GetComponent(type);
            }
            if (text.StartsWith("$")) return Load(text.Substring(1), type);
            if (type == typeof(string)) return Unquote(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            float[] n = type.IsPrimitive ? null : text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
            if (type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
            if (type == typeof(Vector2Int)) return new Vector2Int((int)n[0], (int)n[1]);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Splits on spaces outside quotes.</summary>
        private static List<string> Tokens(string segment)
        {
            List<string> tokens = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < segment.Length; i++)
            {
                char c = segment[i];
                if (c == '\\' && quoted && i + 1 < segment.Length)
                {
                    current.Append(c).Append(segment[++i]);
                    continue;
                }
                if (c == '"') quoted = !quoted;
                if (c == ' ' && !quoted)
                {
                    if (current.Length > 0) tokens.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            if (current.Length > 0) tokens.Add(current.ToString());
            return tokens;
        }

        private static string Unquote(string text)
        {
            if (text.Length < 2 || text[0] != '"') return text;
            StringBuilder result = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length - 1)
                {
                    char next = text[++i];
                    result.Append(next == 'n' ? '\n' : next);
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
