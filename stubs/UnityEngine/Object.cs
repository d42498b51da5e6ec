// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component and Behaviour with the Unity 4 lifecycle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only RequireReceiver is declared in this stub; Unity's enum also has DontRequireReceiver, so
    /// a missing receiver can't be allowed here.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0
    }

    public class Object
    {
        private static int nextInstanceId = 1;

        internal int instanceId;
        internal bool destroyed;
        private string objectName = "";

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            // Equality here is by reference alone, unlike Unity, where Equals treats a destroyed
            // object as equal to null the same way == does.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Shallow copy for assets that are not GameObjects or Components (materials, text assets, ...).
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = nextInstanceId++;
            copy.destroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, Time.time + Math.Max(0f, t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindLive(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Engine.FindLive(typeof(T)))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform transformComponent;
        private bool active = true;
        internal bool isAsset;

        /// <summary>
        /// The tag accepts any string in this stub, unlike Unity, which throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            base.SetName(name);
            transformComponent = new Transform();
            transformComponent.owner = this;
            components.Add(transformComponent);
            Engine.gameObjects.Add(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// reports an error for others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = transformComponent;
                while (t != null)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                    t = t.parent;
                }
                return true;
            }
        }

        // In the scene (not a prefab asset, not destroyed).
        internal bool InScene
        {
            get { return !destroyed && !transformComponent.root.gameObject.isAsset; }
        }

        // Components of a live object get the lifecycle messages.
        internal bool IsLive
        {
            get { return InScene && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            RefreshHierarchy();
        }

        // Brings every component below this object in line with its active/enabled state.
        internal void RefreshHierarchy()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                c.UpdateState();
            }
            foreach (Transform child in transformComponent.children.ToArray())
            {
                child.gameObject.RefreshHierarchy();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return transformComponent;
            }
            Component c = Engine.CreateComponent(componentType, this);
            components.Add(c);
            c.UpdateState();
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, found);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)(object)found[i];
            }
            return result;
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in transformComponent.children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            Transform t = transformComponent;
            while (t != null)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
                t = t.parent;
            }
            return null;
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy || destroyed)
            {
                return;
            }
            bool received = false;
            object[] args = value == null ? new object[0] : new object[] { value };
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= Engine.CallMethod(c, methodName, args);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            string[] path = name.Trim('/').Split('/');
            bool mustBeRoot = name.StartsWith("/");
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (!go.IsLive || go.name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != path[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match && (!mustBeRoot || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool enabledState;
        internal bool started;

        public Component()
        {
            owner = Engine.constructingFor;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner == null ? null : owner.transform; }
        }

        internal override string GetName()
        {
            return owner == null ? "" : owner.name;
        }

        internal override void SetName(string value)
        {
            if (owner != null)
            {
                owner.name = value;
            }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return owner.tag == tag;
        }

        // Whether the component's own switch is on (Behaviour.enabled); plain components have none.
        internal virtual bool EnabledFlag
        {
            get { return true; }
        }

        // Runs Awake / OnEnable / OnDisable as the component's state requires.
        internal void UpdateState()
        {
            if (Engine.building > 0 || owner == null)
            {
                return;
            }
            bool live = !destroyed && owner.IsLive;
            if (live && !awoken)
            {
                awoken = true;
                Engine.SendLifecycle(this, "Awake");
                live = !destroyed && owner.IsLive;
            }
            bool enable = live && EnabledFlag;
            if (enable && !enabledState)
            {
                enabledState = true;
                Engine.SendLifecycle(this, "OnEnable");
            }
            else if (!enable && enabledState)
            {
                enabledState = false;
                Engine.SendLifecycle(this, "OnDisable");
                if (!live)
                {
                    Engine.StopCoroutines(this, null);
                }
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value);
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }
    }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                UpdateState();
            }
        }

        internal override bool EnabledFlag
        {
            get { return enabledFlag; }
        }

        // Used by Instantiate: the clone gets the original's switch without running messages.
        internal void CopyEnabledFrom(Behaviour other)
        {
            enabledFlag = other.enabledFlag;
        }
    }
}
