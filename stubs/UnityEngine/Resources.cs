// Stands in for the engine's Resources folder: prefab text files, text assets and blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>
        /// A path with no matching file still yields an object, because Find returns a new
        /// placeholder GameObject; Unity's Resources.Load returns null for a missing asset.
        /// </summary>
        public static Object Load(string path)
        {
            Object o;
            if (!s_Cache.TryGetValue(path, out o) || o == null)
            {
                o = s_Cache[path] = Find(path);
            }
            return o;
        }

        /// <summary>
        /// For a real file this returns null on a type mismatch, as Unity does. For a placeholder
        /// it instead makes a new AudioClip named after the placeholder, or returns a component
        /// that GetComponent adds to the placeholder for a non-abstract component type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            GameObject g = o as GameObject;
            if (type.IsInstanceOfType(o) || g == null || !g.m_bPlaceholder)
            {
                return type.IsInstanceOfType(o) ? o : null;
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip { name = g.name };
            }
            return typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        /// <summary>
        /// The body is empty: unlike Unity, which returns an AsyncOperation and frees unreferenced
        /// assets, this returns nothing and unloads nothing, so cached objects stay in s_Cache.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        private static Object Find(string path)
        {
            string full = Path.Combine(Engine.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, file + ".*");
                Array.Sort(files, (a, b) => (b.EndsWith(".prefab") ? 1 : 0) - (a.EndsWith(".prefab") ? 1 : 0));
                foreach (string f in files)
                {
                    if (Path.GetFileNameWithoutExtension(f) == file)
                    {
                        return MakeAsset(file, Path.GetExtension(f), File.ReadAllBytes(f));
                    }
                }
            }
            GameObject g = new GameObject(file, true);
            g.m_bPlaceholder = true;
            return g;
        }

        internal static Object MakeAsset(string name, string ext, byte[] data)
        {
            Object o;
            switch (ext.ToLowerInvariant())
            {
                case ".prefab":
                    return BuildPrefab(name, WWW.Decode(data));
                case ".ogg":
                case ".wav":
                case ".mp3":
                    o = new AudioClip();
                    break;
                default:
                    o = new TextAsset(data);
                    break;
            }
            o.name = name;
            return o;
        }

        internal static GameObject BuildPrefab(string name, string text)
        {
            GameObject root = new GameObject(name, true);
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    int eq = line.IndexOf('=');
                    int colon = line.IndexOf(':');
                    if (eq > 0 && (colon < 0 || colon > eq))
                    {
                        string value = line.Substring(eq + 1);
                        Set(root, line.Substring(0, eq).Trim(), value.StartsWith(" ") ? value.Substring(1) : value);
                    }
                    else if (colon > 0)
                    {
                        MakeChild(root, line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                    }
                    else
                    {
                        Add(root, FindType(line.Trim()));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(name + ".prefab: " + line + ": " + e.Message);
                }
            }
            return root;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (string a in new[] { "Game", "Plugins" })
            {
                try { Assembly.Load(a); } catch (Exception) { }
            }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t != null && (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t))
                    {
                        return s_Types[name] = t;
                    }
                }
            }
            throw new TypeLoadException("no component type " + name);
        }

        private static Component Add(GameObject go, Type t)
        {
            Component c = go.GetComponent(t) ?? go.AddComponent(t);
            if (Engine.IsEngineType(t))
            {
                return c;
            }
            // Unity leaves an unassigned public GameObject or component field null. This stub
            // fills each such field left empty, and each empty element of an existing array, with
            // a new blank child object whenever the field's type is GameObject or an engine
            // component. Fields marked HideInInspector and arrays that are still null are left
            // alone.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (f.IsDefined(typeof(HideInInspector)) || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && Engine.IsEngineType(ft)))
                {
                    continue;
                }
                Array arr = f.GetValue(c) as Array;
                if (!f.FieldType.IsArray && f.GetValue(c) as Object == null)
                {
                    f.SetValue(c, Of(Blank(go, f.Name, ft), ft));
                }
                for (int i = 0; arr != null && i < arr.Length; i++)
                {
                    if (arr.GetValue(i) as Object == null)
                    {
                        arr.SetValue(Of(Blank(go, f.Name, ft), ft), i);
                    }
                }
            }
            return c;
        }

        private static GameObject Blank(GameObject parent, string name, Type t)
        {
            GameObject g = new GameObject(name, true);
            g.transform.SetParent(parent.transform, false);
            if (typeof(Component).IsAssignableFrom(t))
            {
                Add(g, t);
            }
            return g;
        }

        private static object Of(GameObject g, Type t)
        {
            return t == typeof(GameObject) ? g : (object)g.GetComponent(t);
        }

        private static GameObject GoOf(object o)
        {
            return o is Component ? ((Component)o).gameObject : o as GameObject;
        }

        // `m_Field: Type [xN]` (also `m_A.m_Field[i]: Type`): the field's object gets a child carrying Type.
        private static void MakeChild(GameObject root, string left, string right)
        {
            string[] rs = right.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int n = rs.Length > 1 ? int.Parse(rs[1].TrimStart('x')) : 1;
            Type t = rs[0] == "GameObject" ? typeof(GameObject) : FindType(rs[0]);
            int dot = left.LastIndexOf('.');
            int index;
            string field = Split(left.Substring(dot + 1), out index);
            foreach (object owner in dot < 0 ? new List<object> { root } : Resolve(root, left.Substring(0, dot)))
            {
                object target;
                FieldInfo f = (FieldInfo)Member(owner, field, out target, true);
                Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                GameObject parent = GoOf(owner);
                if (!f.FieldType.IsArray)
                {
                    f.SetValue(target, Of(Carrier(parent, field, f.GetValue(target), t), ft));
                    continue;
                }
                Array arr = (Array)f.GetValue(target);
                if (arr == null)
                {
                    arr = Array.CreateInstance(ft, n);
                    f.SetValue(target, arr);
                }
                for (int i = 0; i < arr.Length; i++)
                {
                    if (index < 0 || index == i)
                    {
                        arr.SetValue(Of(Carrier(parent, field, arr.GetValue(i), t), ft), i);
                    }
                }
            }
        }

        private static GameObject Carrier(GameObject parent, string name, object old, Type t)
        {
            GameObject g = GoOf(old as Object != null ? old : null);
            if (g == null)
            {
                return Blank(parent, name, t);
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                Add(g, t);
            }
            return g;
        }

        // `path.member = value`: sets a field or property on the object the path names (each element for an array).
        private static void Set(GameObject root, string left, string value)
        {
            int dot = left.LastIndexOf('.');
            string member = left.Substring(dot + 1);
            foreach (object owner in dot < 0 ? new List<object> { root } : Resolve(root, left.Substring(0, dot)))
            {
                if (member == "active" && owner is Object)
                {
                    GoOf(owner).SetActive(bool.Parse(value));
                    continue;
                }
                object target;
                MemberInfo m = Member(owner, member, out target, false);
                Type mt = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
                object v = Parse(value, mt);
                if (m is FieldInfo)
                {
                    ((FieldInfo)m).SetValue(target, v);
                }
                else
                {
                    ((PropertyInfo)m).SetValue(target, v);
                }
            }
        }

        private static List<object> Resolve(GameObject root, string path)
        {
            List<object> objs = new List<object> { root };
            foreach (string seg in path.Split('.'))
            {
                int index;
                string name = Split(seg, out index);
                List<object> next = new List<object>();
                foreach (object o in objs)
                {
                    object target;
                    MemberInfo m = Member(o, name, out target, false);
                    object v = m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target);
                    if (v is Array)
                    {
                        Array a = (Array)v;
                        for (int i = 0; i < a.Length; i++)
                        {
                            if ((index < 0 || index == i) && a.GetValue(i) != null)
                            {
                                next.Add(a.GetValue(i));
                            }
                        }
                    }
                    else if (v != null)
                    {
                        next.Add(v);
                    }
                }
                objs = next;
            }
            return objs;
        }

        private static string Split(string seg, out int index)
        {
            index = -1;
            int b = seg.IndexOf('[');
            if (b < 0)
            {
                return seg;
            }
            index = int.Parse(seg.Substring(b + 1, seg.IndexOf(']') - b - 1));
            return seg.Substring(0, b);
        }

        // The member on the object itself, else on another component of its object, else on the GameObject.
        private static MemberInfo Member(object o, string name, out object target, bool bFieldOnly)
        {
            List<object> candidates = new List<object> { o };
            GameObject go = GoOf(o);
            if (go != null)
            {
                candidates.AddRange(go.m_Components);
                candidates.Add(go);
            }
            foreach (object c in candidates)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    MemberInfo m = t.GetField(name, ALL);
                    if (m == null && !bFieldOnly)
                    {
                        PropertyInfo p = t.GetProperty(name, ALL);
                        m = p != null && p.CanWrite && p.GetIndexParameters().Length == 0 ? p : null;
                    }
                    if (m != null)
                    {
                        target = c;
                        return m;
                    }
                }
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        private static object Parse(string s, Type t)
        {
            if (t == typeof(string))
            {
                return s.Replace("\\n", "\n");
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, s, true);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = Load(s);
                return t.IsInstanceOfType(o) ? o : (object)((GameObject)o).GetComponent(t);
            }
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
            {
                float[] f = Array.ConvertAll(s.Trim('(', ')', ' ').Split(','), x => float.Parse(x, CultureInfo.InvariantCulture));
                if (t == typeof(Color))
                {
                    return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
                }
                Vector3 v = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
                return t == typeof(Vector2) ? (object)new Vector2(v.x, v.y) : v;
            }
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }
}
