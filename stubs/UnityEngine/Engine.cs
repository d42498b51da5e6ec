// Stand-in for the Unity engine (UnityEngine): the host-facing Engine (frame loop, registries, messages by reflection, cloning) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        // Sums kept in double so that many small steps add up without drift.
        internal static double timeSum;
        internal static double unscaledTimeSum;
    }

    public static class Engine
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeatRate;
            public bool cancelled;
        }

        private sealed class PendingDestroy
        {
            public Object target;
            public float time;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static GameObject constructingFor;
        internal static int building;

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        private static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Action<GameObject>> scenes = new Dictionary<string, Action<GameObject>>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static readonly List<string> log = new List<string>();

        internal static event Action FrameStart;
        internal static event Action FrameEnd;
        internal static event Action Resetting;

        // ---- Host-facing calls ----

        // One frame: physics, Start, Update, coroutines, Invoke timers, LateUpdate, then pending destroys.
        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTimeSum += deltaTime;
            Time.timeSum += (double)deltaTime * Time.timeScale;
            Time.unscaledTime = (float)Time.unscaledTimeSum;
            Time.time = (float)Time.timeSum;

            if (FrameStart != null)
            {
                FrameStart();
            }
            // Physics advances exactly once per frame, by the scaled frame delta. Unity instead
            // steps physics at a fixed timestep and may run it zero, one or several times in a
            // single frame.
            Physics.Simulate(Time.deltaTime);

            foreach (MonoBehaviour mb in EnabledBehaviours())
            {
                if (!mb.started && mb.enabledState)
                {
                    mb.started = true;
                    object result;
                    if (TryCall(mb, "Start", new object[0], out result) && result is IEnumerator)
                    {
                        StartCoroutine(mb, (IEnumerator)result, "Start");
                    }
                }
            }
            foreach (MonoBehaviour mb in EnabledBehaviours())
            {
                if (mb.started && mb.enabledState)
                {
                    CallMethod(mb, "Update", new object[0]);
                }
            }
            RunCoroutines();
            RunInvokes();
            foreach (MonoBehaviour mb in EnabledBehaviours())
            {
                if (mb.started && mb.enabledState)
                {
                    CallMethod(mb, "LateUpdate", new object[0]);
                }
            }
            if (FrameEnd != null)
            {
                FrameEnd();
            }
            RunPendingDestroys();
        }

        // Steps frames of deltaTime until that much engine time (unscaled) has passed.
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        public static void Reset()
        {
            if (Resetting != null)
            {
                Resetting();
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed)
                {
                    DestroyNow(go);
                }
            }
            gameObjects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            prefabs.Clear();
            scenes.Clear();
            PlayerPrefs.DeleteAll();
            LayerMask.ResetNames();
            Physics.ResetIgnored();
            building = 0;
            Time.timeSum = 0;
            Time.unscaledTimeSum = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.unscaledTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            log.Clear();
        }

        // A new prefab asset: outside the scene, registered for Resources.Load(name).
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            prefabs[name] = go;
            return go;
        }

        public static void RegisterScene(string name, Action<GameObject> build)
        {
            scenes[name] = build;
        }

        internal static Object FindPrefab(string name)
        {
            Object asset;
            return prefabs.TryGetValue(name, out asset) && asset ? asset : null;
        }

        internal static Action<GameObject> FindScene(string name)
        {
            Action<GameObject> build;
            return scenes.TryGetValue(name, out build) ? build : null;
        }

        // ---- Messages by name ----

        // Calls the method on every MonoBehaviour of every active scene object that declares it.
        internal static void SendToAll(string method, params object[] args)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.IsLive)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && !c.destroyed && go.IsLive)
                    {
                        CallMethod(c, method, args);
                    }
                }
            }
        }

        // Calls the method by name (any access, inherited) on one target; false when it has none.
        internal static bool CallMethod(Component target, string method, object[] args)
        {
            object result;
            return TryCall(target, method, args, out result);
        }

        internal static void SendLifecycle(Component c, string message)
        {
            if (c is MonoBehaviour)
            {
                CallMethod(c, message, new object[0]);
            }
        }

        internal static bool TryCall(Component target, string method, object[] args, out object result)
        {
            result = null;
            if (ReferenceEquals(target, null) || target.destroyed)
            {
                return false;
            }
            if (args == null)
            {
                args = new object[0];
            }
            MethodInfo m = FindMethod(target.GetType(), method, args.Length);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] callArgs;
            if (ps.Length == 0)
            {
                callArgs = null;
            }
            else if (ps.Length == 1 && ps[0].ParameterType == typeof(object[]) &&
                     !(args.Length == 1 && (args[0] == null || args[0] is object[])))
            {
                callArgs = new object[] { args };
            }
            else
            {
                callArgs = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    if (i < args.Length)
                    {
                        callArgs[i] = args[i];
                    }
                    else if (ps[i].HasDefaultValue)
                    {
                        callArgs[i] = ps[i].DefaultValue;
                    }
                    else if (ps[i].ParameterType.IsValueType)
                    {
                        callArgs[i] = Activator.CreateInstance(ps[i].ParameterType);
                    }
                }
            }
            try
            {
                result = m.Invoke(target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        // The most derived declaration of the method (a virtual one is then dispatched once).
        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            (Type, string) key = (type, name);
            MethodInfo[] candidates;
            if (!methodCache.TryGetValue(key, out candidates))
            {
                candidates = new MethodInfo[0];
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    List<MethodInfo> found = new List<MethodInfo>();
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public |
                                                           BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && !mi.IsGenericMethodDefinition)
                        {
                            found.Add(mi);
                        }
                    }
                    if (found.Count > 0)
                    {
                        candidates = found.ToArray();
                        break;
                    }
                }
                methodCache[key] = candidates;
            }
            if (candidates.Length == 0)
            {
                return null;
            }
            foreach (MethodInfo mi in candidates)
            {
                if (mi.GetParameters().Length == argCount)
                {
                    return mi;
                }
            }
            return candidates[0];
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) ||
                   t == typeof(Object) || t == typeof(object);
        }

        // ---- Objects and lifecycle ----

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            GameObject previous = constructingFor;
            constructingFor = owner;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.owner = owner;
                return c;
            }
            finally
            {
                constructingFor = previous;
            }
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.IsLive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        private static List<MonoBehaviour> EnabledBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in gameObjects)
            {
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabledState && !mb.destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        internal static IEnumerable<T> LiveComponents<T>() where T : Component
        {
            foreach (Object c in FindLive(typeof(T)))
            {
                yield return (T)c;
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            pendingDestroys.Add(new PendingDestroy { target = obj, time = time });
        }

        private static void RunPendingDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                List<PendingDestroy> due = pendingDestroys.FindAll(p => p.time <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(p => p.time <= Time.time);
                foreach (PendingDestroy p in due)
                {
                    if (p.target)
                    {
                        DestroyNow(p.target);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> all = new List<GameObject>();
                CollectHierarchy(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.enabledState)
                        {
                            c.enabledState = false;
                            SendLifecycle(c, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed)
                        {
                            SendLifecycle(c, "OnDestroy");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    gameObjects.Remove(g);
                }
                go.transform.DetachFromParent();
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                if (comp.enabledState)
                {
                    comp.enabledState = false;
                    SendLifecycle(comp, "OnDisable");
                }
                if (comp.awoken && !comp.destroyed)
                {
                    SendLifecycle(comp, "OnDestroy");
                }
                comp.destroyed = true;
                if (comp.gameObject != null)
                {
                    comp.gameObject.components.Remove(comp);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectHierarchy(child.gameObject, all);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (comp != null)
            {
                go = comp.gameObject;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> originals = new List<GameObject>();
            GameObject root;
            building++;
            try
            {
                root = CloneObjects(go, null, map, originals);
                root.name = go.name + "(Clone)";
                root.transform.localPosition = place ? position : go.transform.position;
                root.transform.localRotation = place ? rotation : go.transform.rotation;

                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                foreach (GameObject orig in originals)
                {
                    GameObject target = (GameObject)map[orig];
                    foreach (Component c in orig.components)
                    {
                        if (c is Transform || c.destroyed)
                        {
                            continue;
                        }
                        Component clone = CreateComponent(c.GetType(), target);
                        target.components.Add(clone);
                        map[c] = clone;
                        pairs.Add(new KeyValuePair<Component, Component>(c, clone));
                    }
                }
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                building--;
            }
            root.RefreshHierarchy();
            return comp != null ? (Object)map[comp] : root;
        }

        private static GameObject CloneObjects(GameObject orig, Transform parent, Dictionary<object, object> map,
            List<GameObject> originals)
        {
            GameObject clone = new GameObject(orig.name);
            clone.tag = orig.tag;
            clone.layer = orig.layer;
            if (!orig.activeSelf)
            {
                clone.SetActive(false);
            }
            clone.transform.localPosition = orig.transform.localPosition;
            clone.transform.localRotation = orig.transform.localRotation;
            clone.transform.localScale = orig.transform.localScale;
            if (parent != null)
            {
                clone.transform.AttachRaw(parent);
            }
            map[orig] = clone;
            map[orig.transform] = clone.transform;
            originals.Add(orig);
            foreach (Transform child in orig.transform.children)
            {
                if (!child.gameObject.destroyed)
                {
                    CloneObjects(child.gameObject, clone.transform, map, originals);
                }
            }
            return clone;
        }

        // Shallow copy of the component's own fields; references into the cloned hierarchy are remapped.
        private static void CopyFields(Component orig, Component clone, Dictionary<object, object> map)
        {
            Behaviour b = clone as Behaviour;
            if (b != null)
            {
                b.CopyEnabledFrom((Behaviour)orig);
            }
            foreach (FieldInfo f in FieldsOf(orig.GetType()))
            {
                f.SetValue(clone, Remap(f.GetValue(orig), map));
            }
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                // Every instance field declared below the engine base types is collected, private
                // fields included. Unity's Instantiate copies only serialized fields and leaves
                // the others at the values the new instance starts with.
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Events and [NonSerialized] fields keep the clone's own initial value, as in Unity.
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            object mapped;
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType && array.Rank == 1)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(Remap(copy.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other reference value, such as a plain class instance or a dictionary, ends up
            // shared by the original and the clone. Unity gives the clone its own copy of a
            // serializable class field.
            return value;
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name +
                               "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.methodName = methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(Component owner, string methodName)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)owner && (methodName == null || co.methodName == methodName))
                {
                    co.done = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.IsLive)
                {
                    co.done = true;
                    continue;
                }
                if (co.Ready)
                {
                    co.Advance();
                }
            }
            // A coroutine waiting for one that just finished goes on in the same frame.
            for (bool progressed = true; progressed;)
            {
                progressed = false;
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (!co.done && co.waitCoroutine != null && co.waitCoroutine.done && co.Ready &&
                        !co.owner.destroyed && co.owner.gameObject.IsLive)
                    {
                        co.Advance();
                        progressed = true;
                    }
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke timers ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeatRate)
        {
            invokes.Add(new InvokeEntry
            {
                target = target, method = method, time = Time.time + Math.Max(0f, delay), repeatRate = repeatRate
            });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (e.target == (object)target && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || e.target.destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.time > Time.time)
                {
                    continue;
                }
                if (e.repeatRate < 0f)
                {
                    e.cancelled = true;
                }
                else
                {
                    e.time = e.repeatRate > 0f ? e.time + e.repeatRate : Time.time;
                }
                if (!CallMethod(e.target, e.method, new object[0]))
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method +
                                   " couldn't be called.");
                }
            }
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}
