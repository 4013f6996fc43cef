// Stands in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] private string m_Name = string.Empty;
        [NonSerialized] internal bool m_bDestroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.m_bDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return o is Object ? this == (Object)o : (o == null && m_bDestroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        internal virtual Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.m_Name = m_Name + "(Clone)";
            return o;
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyLater(obj);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_bAwoken;
        [NonSerialized] internal bool m_bStarted;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { m_GameObject.name = value; }
        }

        public virtual string Describe()
        {
            return null;
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            // This setter only stores the flag; unlike Unity, enabling or disabling a behaviour
            // here calls no OnEnable or OnDisable.
            set { m_bEnabled = value; }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_nFrame;
        internal int m_nTick;
        internal float m_fUntil;
        internal bool m_bDone;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartRoutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this);
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_bActive = true;
        [NonSerialized] internal bool m_bAsset;
        [NonSerialized] internal bool m_bPlaceholder;

        public int layer;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool bAsset)
        {
            this.name = name;
            m_bAsset = bAsset;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!bAsset)
            {
                Engine.s_Roots.Add(this);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_Components[0]; } }
        public bool activeSelf { get { return m_bActive; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.m_Parent;
                return m_bActive && !m_bAsset && !m_bDestroyed && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_bActive == value)
            {
                return;
            }
            bool bWas = activeInHierarchy;
            m_bActive = value;
            Engine.ActiveChanged(this, bWas);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Added(c);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
                {
                    return c;
                }
            }
            // Unity's GetComponent returns null when no matching component exists, but on a
            // placeholder GameObject this stub adds and returns a new component of any
            // non-abstract component type.
            if (m_bPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return AddComponent(type);
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        private T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_bDestroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.m_bActive)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform t in go.transform.m_Children)
            {
                Collect(t.gameObject, list, includeInactive);
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            Engine.Send(this, methodName, value);
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            GameObject go = gameObject;
            bool bWas = go.activeInHierarchy;
            if (m_Parent != null)
            {
                Engine.Drop(m_Parent.m_Children, this);
            }
            else
            {
                Engine.Drop(Engine.s_Roots, go);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else if (!go.m_bAsset)
            {
                Engine.s_Roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.ActiveChanged(go, bWas);
        }

        public Vector3 position
        {
            // Unlike Unity, the parent's scale and rotation play no part, so world position is
            // just the sum of local positions up the chain: a child at local (1,0,0) under a
            // parent at (2,0,0) scaled by 2 gives (3,0,0) here, where Unity gives (4,0,0).
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public void DetachChildren()
        {
            foreach (Transform t in m_Children.ToArray())
            {
                t.parent = null;
            }
        }

    }
}
