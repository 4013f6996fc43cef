// Stands in for the engine's player loop, clock and scene; Frame/Reset/Find/Show are the host's side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        public static string ResourcesPath = "Resources";
        public static readonly List<string> Errors = new List<string>();

        internal static List<GameObject> s_Roots = new List<GameObject>();
        internal static int s_nSuppress;
        private static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static List<Coroutine> s_Routines = new List<Coroutine>();
        private static List<Object> s_Destroys = new List<Object>();
        private static Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static int s_nFrame;
        private static int s_nTick;

        public static void Frame(float fDelta)
        {
            Time.Advance(fDelta);
            Input.BeginFrame();
            Reap();
            s_nFrame++;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (Live(b) && !b.m_bStarted)
                {
                    b.m_bStarted = true;
                    IEnumerator e = Call(b, "Start") as IEnumerator;
                    if (e != null)
                    {
                        StartRoutine(b, e);
                    }
                }
            }
            Phase("Update");
            s_nTick++;
            Resume(false);
            Phase("LateUpdate");
            // FixedUpdate runs once a frame here, after LateUpdate, whatever fDelta is; Unity runs
            // it before Update, zero or more times a frame on its fixed timestep. OnGUI also runs
            // once here, where Unity calls it once for each GUI event, several times a frame.
            Phase("FixedUpdate");
            Phase("OnGUI");
            s_nTick++;
            Resume(true);
            Reap();
            Input.EndFrame();
        }

        private static void Reap()
        {
            List<Object> due = s_Destroys;
            s_Destroys = new List<Object>();
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
            s_Behaviours.RemoveAll(b => b.m_bDestroyed);
        }

        public static void Reset()
        {
            for (int i = 0; i < 3 && s_Roots.Count > 0; i++)
            {
                foreach (GameObject go in s_Roots.ToArray())
                {
                    DestroyNow(go);
                }
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Routines.Clear();
            s_Destroys.Clear();
            s_nFrame = 0;
            Time.Reset();
            Input.Clear();
            PlayerPrefs.s_Prefs = null;
            Resources.s_Cache.Clear();
            lock (Errors)
            {
                Errors.Clear();
            }
        }

        public static GameObject Find(string pName)
        {
            int n = 0;
            int i = pName.LastIndexOf('#');
            if (i > 0 && int.TryParse(pName.Substring(i + 1), out n))
            {
                pName = pName.Substring(0, i);
            }
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject go in s_Roots)
            {
                Walk(go, all);
            }
            foreach (GameObject go in all)
            {
                if (go.name == pName && n-- == 0)
                {
                    return go;
                }
            }
            return null;
        }

        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in s_Roots)
            {
                Show(go, 0, sb);
            }
            return sb.ToString();
        }

        private static void Show(GameObject go, int nDepth, StringBuilder sb)
        {
            if (!go.m_bActive)
            {
                return;
            }
            sb.Append(' ', nDepth * 2).Append(go.name);
            foreach (Component c in go.m_Components)
            {
                string s = c.Describe();
                if (!string.IsNullOrEmpty(s))
                {
                    sb.Append(" [").Append(s).Append(']');
                }
            }
            sb.AppendLine();
            foreach (Transform t in go.transform.m_Children)
            {
                Show(t.gameObject, nDepth + 1, sb);
            }
        }

        private static void Walk(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.transform.m_Children)
            {
                Walk(t.gameObject, all);
            }
        }

        private static bool Live(MonoBehaviour b)
        {
            return !b.m_bDestroyed && b.m_bAwoken && b.enabled && b.m_GameObject.activeInHierarchy;
        }

        private static void Phase(string pMethod)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_bStarted && Live(b))
                {
                    Call(b, pMethod);
                }
            }
        }

        // ---- lifecycle

        internal static void Added(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go.m_bAsset)
            {
                return;
            }
            if (c is MonoBehaviour)
            {
                s_Behaviours.Add((MonoBehaviour)c);
            }
            if (s_nSuppress == 0 && go.activeInHierarchy)
            {
                Awake(c);
            }
        }

        private static void Awake(Component c)
        {
            c.m_bAwoken = true;
            Call(c, "Awake");
        }

        internal static void ActiveChanged(GameObject go, bool bWas)
        {
            bool bNow = go.activeInHierarchy;
            if (bWas != bNow && (s_nSuppress == 0 || !bNow))
            {
                Activate(go, bNow);
            }
        }

        /// <summary>
        /// Activation only wakes components and stops coroutines. OnEnable and OnDisable are never
        /// called here, unlike Unity, which calls them when an object becomes active or inactive in
        /// the hierarchy.
        /// </summary>
        private static void Activate(GameObject go, bool bNow)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_bDestroyed || (bNow && !go.m_bActive))
                {
                    continue;
                }
                if (bNow && !c.m_bAwoken)
                {
                    Awake(c);
                }
                if (!bNow && c is MonoBehaviour)
                {
                    StopRoutines((MonoBehaviour)c);
                }
            }
            foreach (Transform t in go.transform.m_Children.ToArray())
            {
                if (t.gameObject.m_bActive)
                {
                    Activate(t.gameObject, bNow);
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj != null)
            {
                s_Destroys.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                Kill(go);
                Transform p = go.transform.m_Parent;
                if (p != null)
                {
                    Drop(p.m_Children, go.transform);
                }
                Drop(s_Roots, go);
            }
            else if (comp != null && !(comp is Transform))
            {
                KillComponent(comp);
                Drop(comp.m_GameObject.m_Components, comp);
            }
            else if (comp == null)
            {
                obj.m_bDestroyed = true;
            }
        }

        private static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                KillComponent(c);
            }
            foreach (Transform t in go.transform.m_Children.ToArray())
            {
                Kill(t.gameObject);
            }
            go.m_bDestroyed = true;
        }

        private static void KillComponent(Component c)
        {
            if (c.m_bDestroyed)
            {
                return;
            }
            if (c.m_bAwoken)
            {
                Call(c, "OnDestroy");
            }
            c.m_bDestroyed = true;
        }

        // Destroyed objects equal each other, so lists drop by reference.
        internal static void Drop<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        // ---- reflection

        private static MethodInfo[] Methods(Type type, string pName)
        {
            MethodInfo[] found;
            if (!s_Methods.TryGetValue((type, pName), out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == pName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                s_Methods[(type, pName)] = found;
            }
            return found;
        }

        private static object Call(Component c, string pMethod)
        {
            foreach (MethodInfo m in Methods(c.GetType(), pMethod))
            {
                if (m.GetParameters().Length == 0)
                {
                    return Invoke(c, m, null);
                }
            }
            return null;
        }

        private static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            return null;
        }

        internal static void Send(GameObject go, string pMethod, object value)
        {
            bool bFound = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MethodInfo[] ms = Methods(c.GetType(), pMethod);
                if (ms.Length == 0 || c.m_bDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (value != null ? 1 : 0)) ?? ms[0];
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    object v = value;
                    // A string argument is parsed into the parameter's type, or into its enum,
                    // before the call. Unity's SendMessage does no such conversion and fails to
                    // call a method whose parameter type does not match.
                    if (v is string && !pt.IsInstanceOfType(v))
                    {
                        v = pt.IsEnum ? Enum.Parse(pt, (string)v) : Convert.ChangeType(v, pt, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    args = new object[] { v == null && pt.IsValueType ? Activator.CreateInstance(pt) : v };
                }
                bFound = true;
                IEnumerator e = Invoke(c, m, args) as IEnumerator;
                if (e != null && c is MonoBehaviour)
                {
                    StartRoutine((MonoBehaviour)c, e);
                }
            }
            if (!bFound)
            {
                Debug.LogError("SendMessage " + pMethod + " has no receiver! (" + go.name + ")");
            }
        }

        // ---- coroutines

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine r = new Coroutine();
            r.m_Owner = owner;
            r.m_Stack.Push(routine);
            s_Routines.Add(r);
            Step(r);
            return r;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine r in s_Routines)
            {
                if (r.m_Owner == (object)owner)
                {
                    r.m_bDone = true;
                }
            }
        }

        private static void Step(Coroutine r)
        {
            while (!r.m_bDone)
            {
                IEnumerator e = r.m_Stack.Peek();
                bool bMoved = false;
                try
                {
                    bMoved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                    r.m_bDone = true;
                    return;
                }
                if (!bMoved)
                {
                    r.m_Stack.Pop();
                    r.m_bDone = r.m_Stack.Count == 0;
                    continue;
                }
                object w = e.Current;
                if (w is IEnumerator)
                {
                    r.m_Stack.Push((IEnumerator)w);
                    continue;
                }
                r.m_Wait = w;
                r.m_nFrame = s_nFrame;
                r.m_nTick = s_nTick;
                if (w is WaitForSeconds)
                {
                    r.m_fUntil = Time.time + ((WaitForSeconds)w).m_fSeconds;
                }
                return;
            }
        }

        private static void Resume(bool bEndOfFrame)
        {
            foreach (Coroutine r in s_Routines.ToArray())
            {
                if (r.m_bDone)
                {
                    continue;
                }
                if (r.m_Owner.m_bDestroyed)
                {
                    r.m_bDone = true;
                    continue;
                }
                object w = r.m_Wait;
                bool bReady;
                if (w is WaitForEndOfFrame)
                {
                    bReady = bEndOfFrame && r.m_nTick < s_nTick;
                }
                else if (bEndOfFrame || r.m_nFrame >= s_nFrame)
                {
                    bReady = false;
                }
                else if (w is WaitForSeconds)
                {
                    bReady = Time.time >= r.m_fUntil;
                }
                else if (w is WWW)
                {
                    bReady = ((WWW)w).isDone;
                }
                else
                {
                    // Anything else resumes on the next frame after Update, including a yielded
                    // Coroutine. Unity waits for that coroutine to finish, and it resumes
                    // WaitForFixedUpdate after the fixed step.
                    bReady = true;
                }
                if (bReady)
                {
                    Step(r);
                }
            }
            s_Routines.RemoveAll(r => r.m_bDone);
        }

        // ---- cloning

        internal static Object Clone(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (src == null)
            {
                return original.CloneAsset();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> comps = new List<Component>();
            GameObject root;
            s_nSuppress++;
            try
            {
                root = CloneTree(src, null, map, comps);
                foreach (Component c in comps)
                {
                    CopyFields(c, (Component)map[c], map);
                }
                root.name = src.name + "(Clone)";
                root.transform.localPosition = src.transform.position;
            }
            finally
            {
                s_nSuppress--;
            }
            if (root.activeInHierarchy)
            {
                Activate(root, true);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> comps)
        {
            GameObject g = new GameObject(src.name, false);
            if (parent != null)
            {
                s_Roots.Remove(g);
                g.transform.m_Parent = parent;
                parent.m_Children.Add(g.transform);
            }
            g.m_bActive = src.m_bActive;
            g.layer = src.layer;
            g.m_bPlaceholder = src.m_bPlaceholder;
            map[src] = g;
            foreach (Component c in src.m_Components)
            {
                if (c.m_bDestroyed)
                {
                    continue;
                }
                Component n = c is Transform ? g.transform : g.AddComponent(c.GetType());
                if (c is Behaviour)
                {
                    ((Behaviour)n).m_bEnabled = ((Behaviour)c).m_bEnabled;
                }
                map[c] = n;
                comps.Add(c);
            }
            foreach (Transform t in src.transform.m_Children)
            {
                CloneTree(t.gameObject, g.transform, map, comps);
            }
            return g;
        }

        internal static bool IsEngineType(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return a == "UnityEngine" || a == "Plugins";
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool bAll = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For script types, only public fields that are not readonly are copied, so
                    // private fields marked SerializeField keep the clone's own initial values;
                    // Unity copies them. Fields holding plain class instances that are neither
                    // lists nor strings are skipped too, where Unity copies Serializable ones by
                    // value.
                    if (f.IsNotSerialized || (!bAll && (f.IsInitOnly || !f.IsPublic)))
                    {
                        continue;
                    }
                    object v = f.GetValue(from);
                    Type ft = f.FieldType;
                    if (bAll || v == null || ft.IsValueType || ft == typeof(string) || v is Object || v is IList)
                    {
                        f.SetValue(to, Map(v, map));
                    }
                }
            }
        }

        private static object Map(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if ((object)o != null)
            {
                Object n;
                return map.TryGetValue(o, out n) ? n : o;
            }
            if (v is Array)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(Map(a.GetValue(i), map), i);
                }
                return a;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in (IList)v)
                {
                    l.Add(Map(x, map));
                }
                return l;
            }
            return v;
        }
    }
}
