// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): only the members the game's scripts call. Unity is not rebuilt here;
// Engine.cs runs the message methods the way the engine does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        private string m_name = string.Empty;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static void Destroy(Object a_obj)
        {
            Engine.s_destroyQueue.Add(a_obj);
        }

        public static void DestroyImmediate(Object a_obj)
        {
            if (a_obj)
            {
                a_obj.DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object a_obj)
        {
            GameObject go = a_obj is Component ? ((Component)a_obj).gameObject : a_obj as GameObject;
            go.m_keepOnLoad = true;
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
        }

        // A destroyed object equals null and is false, as in Unity.
        public static implicit operator bool(Object a_obj)
        {
            return (object)a_obj != null && !a_obj.m_destroyed;
        }

        public static bool operator ==(Object a_left, Object a_right)
        {
            bool left_null = !a_left;
            bool right_null = !a_right;
            if (left_null || right_null)
            {
                return left_null && right_null;
            }
            return ReferenceEquals(a_left, a_right);
        }

        public static bool operator !=(Object a_left, Object a_right)
        {
            return !(a_left == a_right);
        }

        public override bool Equals(object a_other)
        {
            // This compares references only, so a destroyed object's Equals(null) is false here,
            // unlike Unity, where it is true as with ==.
            return ReferenceEquals(this, a_other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_keepOnLoad;
        private bool m_activeSelf = true;
        private int m_layer;

        public GameObject(string a_name = "New Game Object")
        {
            name = a_name;
            transform = new Transform();
            transform.gameObject = this;
            m_components.Add(transform);
            Engine.s_objects.Add(this);
        }

        public Transform transform { get; private set; }

        public int layer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only Awake is sent on activation; this stub never sends OnEnable or OnDisable, which
        /// Unity sends when an object turns active or inactive.
        /// </summary>
        public void SetActive(bool a_value)
        {
            m_activeSelf = a_value;
            if (activeInHierarchy)
            {
                Awaken();
            }
        }

        // Awake runs once, when a component's object is first active in the hierarchy.
        internal void Awaken()
        {
            foreach (Component component in m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour && activeInHierarchy && !behaviour.m_awoken)
                {
                    behaviour.m_awoken = true;
                    Engine.Send(behaviour, "Awake");
                }
            }
            foreach (Transform child in transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.Awaken();
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour)
            {
                Engine.s_behaviours.Add(component as MonoBehaviour);
                if (activeInHierarchy)
                {
                    Awaken();
                }
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_components)
            {
                if (component is T && component)
                {
                    return (T)component;
                }
            }
            return null;
        }

        // Finds an active object by name, as Unity's GameObject.Find does.
        public static GameObject Find(string a_name)
        {
            // The name is matched whole, so a name with '/' finds only an object named exactly so,
            // whereas Unity reads it as a path through the hierarchy.
            return Engine.s_objects.Find(a_obj => a_obj.activeInHierarchy && a_obj.name == a_name);
        }

        /// <summary>
        /// No OnDestroy message reaches the behaviours here, unlike Unity.
        /// </summary>
        internal override void DestroyNow()
        {
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component component in m_components.ToArray())
            {
                component.DestroyNow();
            }
            transform.parent = null;
            Engine.s_objects.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal override void DestroyNow()
        {
            gameObject.m_components.Remove(this);
            Engine.s_behaviours.Remove(this as MonoBehaviour);
            base.DestroyNow();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent != null)
                {
                    m_parent.m_children.Remove(this);
                }
                // Setting parent keeps localPosition, so the world position moves with the new
                // parent, whereas Unity's parent setter keeps the world position.
                m_parent = value;
                if (m_parent != null)
                {
                    m_parent.m_children.Add(this);
                }
            }
        }

        // World position; the stand-in has no rotation or scale in it.
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator a_routine)
        {
            Coroutine coroutine = new Coroutine(this, a_routine);
            Engine.s_coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public static void print(object a_message)
        {
            Debug.Log(a_message);
        }
    }
}
