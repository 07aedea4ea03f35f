// Stand-in for the Unity engine: the player loop. Host is the host-facing side that the example and the tests
// drive (scenes, Resources assets, frames, quit); the rest is the engine's own bookkeeping: lifecycle messages,
// coroutines, end-of-frame destroys, Instantiate and the physics step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<string> errors = new List<string>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>(PairComparer.Instance);
        static string pendingScene;
        static int assetDepth, frame;
        static bool building;
        static float physicsTime;

        /// <summary>Exceptions that scripts threw inside engine callbacks (logged, as the engine does, not rethrown).</summary>
        public static IReadOnlyList<string> Errors => errors;

        /// <summary>What Social.ReportProgress recorded.</summary>
        public static IReadOnlyDictionary<string, double> Achievements => Social.achievements;

        public static void AddScene(string name, Action build) => scenes[name] = build;

        public static void AddAsset(string path, Object asset) => assets[path] = asset;

        /// <summary>Builds objects outside any scene: prefabs and other assets.</summary>
        public static T Asset<T>(Func<T> build) where T : Object
        {
            assetDepth++;
            try { return build(); }
            finally { assetDepth--; }
        }

        public static void SetLayer(int number, string name) => layers[name] = number;

        /// <summary>Puts another player's score on a leaderboard of the social platform.</summary>
        public static void AddScore(string board, string userId, string userName, long value) => Social.Report(board, userId, userName, value);

        public static void Load(string scene)
        {
            Teardown();
            building = true;
            try { scenes[scene](); }
            finally { building = false; }
            foreach (GameObject o in roots.ToList().SelectMany(Subtree).ToList())
                if (o.activeInHierarchy)
                    foreach (Component c in o.components.ToList())
                        Wake(c);
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += 1f / 60)
                Frame();
        }

        public static void Frame(float dt = 1f / 60)
        {
            frame++;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            if (Time.fixedDeltaTime > 0)
            {
                physicsTime += Time.deltaTime;
                for (int n = 0; physicsTime >= Time.fixedDeltaTime; n++)
                {
                    physicsTime -= Time.fixedDeltaTime;
                    // At most 20 physics steps run in one frame, and any time left over is
                    // dropped. Unity instead limits catch-up by clamping the frame's time to
                    // Time.maximumDeltaTime.
                    if (n == 20) { physicsTime = 0; break; }
                    PhysicsStep(Time.fixedDeltaTime);
                }
            }
            Broadcast("Update", true);
            foreach (Coroutine c in running.ToList())
                if (!c.done && c.resumeFrame <= frame && Time.time >= c.resumeTime && (c.waitFor == null || c.waitFor.done))
                    Step(c);
            foreach (Animator a in Breadth().SelectMany(o => o.components.OfType<Animator>()).ToList())
                if (!a.destroying && a.isActiveAndEnabled) a.Advance(Time.deltaTime);
            Broadcast("LateUpdate", true);
            EndOfFrame();
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", false);
            Teardown();
            PlayerPrefs.Save();
        }

        public static void Pause() => Broadcast("OnApplicationPause", false, true);

        public static void Reset()
        {
            roots.Clear(); pendingStart.Clear(); running.Clear(); destroyQueue.Clear();
            scenes.Clear(); assets.Clear(); layers.Clear(); errors.Clear(); contacts.Clear();
            pendingScene = null; frame = 0; physicsTime = 0; assetDepth = 0; building = false;
            Time.Reset();
            Screen.SetResolution(1920, 1080, true);
            RenderSettings.fogEndDistance = 300;
            RenderSettings.reflectionIntensity = 1;
            QualitySettings.SetQualityLevel(0);
            AudioListener.volume = 1;
            Shader.shaders.Clear();
            Social.Reset();
            Random.InitState(Environment.TickCount);
            PlayerPrefs.Load();
        }

        // ---- the engine's own bookkeeping ----

        internal static void Created(GameObject go)
        {
            go.live = assetDepth == 0;
            if (go.live) roots.Add(go);
        }

        internal static void Added(Component c)
        {
            if (!building && c.go.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroying) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.isActiveAndEnabled) Send(mb, "OnEnable");
            pendingStart.Add(mb);
        }

        internal static void ActivationChanged(GameObject go, List<GameObject> activeBefore)
        {
            if (building) return;
            var before = new HashSet<GameObject>(activeBefore, ReferenceEqualityComparer.Instance);
            foreach (GameObject o in Subtree(go))
            {
                bool now = o.activeInHierarchy;
                if (now == before.Contains(o)) continue;
                foreach (MonoBehaviour mb in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now && !mb.awoken) Wake(mb);
                    else if (mb.awoken && mb.enabled)
                    {
                        if (!now) StopCoroutines(c => c.owner == mb);
                        Send(mb, now ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        internal static void Detach(Transform t)
        {
            if (t.parentTransform is null) roots.Remove(t.go);
            else t.parentTransform.children.Remove(t);
        }

        internal static void Attach(Transform t)
        {
            if (!(t.parentTransform is null))
            {
                t.parentTransform.children.Add(t);
                foreach (GameObject o in Subtree(t.go)) o.live = t.parentTransform.go.live;
            }
            else if (t.go.live) roots.Add(t.go);
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(GameObject o) { list.Add(o); foreach (Transform c in o.transform.children.ToList()) Walk(c.go); }
            Walk(go);
            return list;
        }

        /// <summary>Active scene objects, roots first, then level by level; objects being destroyed are left out.</summary>
        internal static IEnumerable<GameObject> Breadth()
        {
            var queue = new Queue<GameObject>(roots.Where(r => r.activeFlag && !r.destroying));
            while (queue.Count > 0)
            {
                GameObject o = queue.Dequeue();
                yield return o;
                foreach (Transform c in o.transform.children.ToList())
                    if (c.go.activeFlag && !c.go.destroying) queue.Enqueue(c.go);
            }
        }

        internal static GameObject Find(string path)
        {
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject o in Breadth())
            {
                if (o.name != parts[0] || (path.StartsWith("/") && !(o.transform.parent is null))) continue;
                if (rest.Length == 0) return o;
                Transform t = o.transform.Find(rest);
                if (!(t is null) && !t.go.destroying) return t.go;
            }
            return null;
        }

        internal static IEnumerable<Component> FindComponents(Type type) =>
            Breadth().SelectMany(o => o.components).Where(c => type.IsInstanceOfType(c) && !c.destroying);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a script's message method if it has one; an exception is logged, as the engine does.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e)
        {
            errors.Add(e.ToString());
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroying) Send(mb, message, args);
        }

        static void Broadcast(string message, bool startedOnly, params object[] args)
        {
            foreach (MonoBehaviour mb in Breadth().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                if (!mb.destroying && (!startedOnly || (mb.started && mb.isActiveAndEnabled)))
                    Send(mb, message, args);
        }

        static void RunStarts()
        {
            var waiting = new List<MonoBehaviour>();
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroying || mb.started) continue;
                    if (!mb.isActiveAndEnabled) { waiting.Add(mb); continue; }
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            pendingStart.AddRange(waiting);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                LogException(new InvalidOperationException("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"));
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner, methodName = name };
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.waitFor = null;
            c.resumeTime = -1;
            c.resumeFrame = frame + 1;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more || c.done) { Finish(c); return; }
            // Any other yielded value resumes on the next frame after Update. That includes null,
            // WaitForEndOfFrame and WaitForFixedUpdate. In Unity, WaitForEndOfFrame resumes at the
            // end of the same frame, and WaitForFixedUpdate resumes after the next physics step.
            switch (c.routine.Current)
            {
                case WaitForSeconds w: c.resumeTime = Time.time + w.seconds; break;
                case Coroutine inner: c.waitFor = inner; break;
                case IEnumerator nested: c.waitFor = StartCoroutine(c.owner, nested, null); break;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in running.Where(match).ToList()) Finish(c);
        }

        // ---- destroy and instantiate ----

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is Transform) { LogException(new InvalidOperationException("Destroying the transform component is not permitted.")); return; }
            if (o is GameObject go)
                foreach (GameObject x in Subtree(go))
                {
                    x.destroying = true;
                    foreach (Component c in x.components) c.destroying = true;
                }
            o.destroying = true;
            destroyQueue.Add(o);
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var objects = Subtree(go);
                foreach (GameObject x in objects)
                    foreach (Component c in x.components.ToList()) Retire(c);
                Detach(go.transform);
                foreach (GameObject x in objects) { x.destroyed = true; x.live = false; }
            }
            else if (o is Component c)
            {
                Retire(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Retire(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
                StopCoroutines(x => x.owner == mb);
            }
            c.destroying = c.destroyed = true;
        }

        static void Teardown()
        {
            foreach (GameObject r in roots.ToList()) DestroyNow(r);
            roots.Clear(); pendingStart.Clear(); running.Clear(); destroyQueue.Clear(); contacts.Clear();
        }

        internal static void LoadAtEndOfFrame(string scene)
        {
            // A scene that was not added throws here. Unity instead logs an error and loads
            // nothing.
            if (!scenes.ContainsKey(scene)) throw new ArgumentException("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
            pendingScene = scene;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : (original as Component)?.go;
            if (source is null) return original.ShallowCopy();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            assetDepth++;
            try { clone = Clone(source, null, map); }
            finally { assetDepth--; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            if (!(parent is null)) clone.transform.SetParent(parent, false);
            else if (assetDepth == 0)
            {
                foreach (GameObject o in Subtree(clone)) o.live = true;
                roots.Add(clone);
                ActivationChanged(clone, new List<GameObject>());
            }
            return (Object)map[original];
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.activeFlag = src.activeFlag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = dst;
                dst.components.Add(copy);
                map[c] = copy;
            }
            if (!(parent is null))
            {
                dst.transform.parentTransform = parent;
                parent.children.Add(dst.transform);
            }
            foreach (Transform child in src.transform.children.Where(t => !t.go.destroyed).ToList())
                Clone(child.go, dst.transform, map);
            return dst;
        }

        /// <summary>Copies what the engine serializes: for its own components every field, for scripts the public
        /// and [SerializeField] ones; references into the original hierarchy are pointed at the clone.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) list.Add(CopyValue(x, map));
                return list;
            }
            if (!t.IsDefined(typeof(SerializableAttribute))) return v;
            object c = RuntimeHelpers.GetUninitializedObject(t);
            for (Type b = t; b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(c, CopyValue(f.GetValue(v), map));
            return c;
        }

        // ---- physics ----

        static void PhysicsStep(float dt)
        {
            float frameDelta = Time.deltaTime;
            Time.deltaTime = dt;
            Broadcast("FixedUpdate", true);
            var objects = Breadth().ToList();
            foreach (Rigidbody rb in objects.SelectMany(o => o.GetComponents<Rigidbody>()))
                rb.Integrate(dt);
            foreach (ConfigurableJoint j in objects.SelectMany(o => o.GetComponents<ConfigurableJoint>()))
                j.Follow();
            Contacts(objects.SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled).ToList());
            Time.deltaTime = frameDelta;
        }

        /// <summary>
        /// Only OnTriggerEnter, OnTriggerExit and OnCollisionEnter are sent. No Stay messages and
        /// no OnCollisionExit are sent, though Unity sends both.
        /// </summary>
        static void Contacts(List<Collider> colliders)
        {
            var now = new HashSet<(Collider, Collider)>(PairComparer.Instance);
            var bounds = colliders.Select(c => c.bounds).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int k = i + 1; k < colliders.Count; k++)
                {
                    Collider a = colliders[i], b = colliders[k];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra is null && rb is null) || (!(ra is null) && ReferenceEquals(ra, rb))) continue;
                    if (!a.isTrigger && !b.isTrigger && (Joined(ra, rb) || ((ra is null || ra.isKinematic) && (rb is null || rb.isKinematic)))) continue;
                    // Two colliders touch here when their axis-aligned bounds boxes intersect.
                    // Unity tests the colliders' actual shapes.
                    if (bounds[i].Intersects(bounds[k])) now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            // Pairs that parted are told first, then the new ones.
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy && a.enabled && b.enabled)
                {
                    Notify(a, "OnTriggerExit", b);
                    Notify(b, "OnTriggerExit", a);
                }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter", b);
                    Notify(b, "OnTriggerEnter", a);
                    continue;
                }
                Vector3 va = a.attachedRigidbody is null ? Vector3.zero : a.attachedRigidbody.velocity;
                Vector3 vb = b.attachedRigidbody is null ? Vector3.zero : b.attachedRigidbody.velocity;
                Notify(a, "OnCollisionEnter", new Collision(b, vb - va));
                Notify(b, "OnCollisionEnter", new Collision(a, va - vb));
            }
            contacts = now;
        }

        static bool Joined(Rigidbody a, Rigidbody b)
        {
            if (a is null || b is null) return false;
            ConfigurableJoint ja = a.GetComponent<ConfigurableJoint>(), jb = b.GetComponent<ConfigurableJoint>();
            return (!(ja is null) && ReferenceEquals(ja.connectedBody, b)) || (!(jb is null) && ReferenceEquals(jb.connectedBody, a));
        }

        /// <summary>A contact message goes to the collider's object and to the object of its rigidbody.</summary>
        static void Notify(Collider c, string message, object arg)
        {
            SendToObject(c.gameObject, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (!(rb is null) && !ReferenceEquals(rb.gameObject, c.gameObject)) SendToObject(rb.gameObject, message, arg);
        }

        /// <summary>
        /// A collider is included when its bounds box lies within the radius. Unity's sphere
        /// overlap tests the collider's actual shape.
        /// </summary>
        internal static Collider[] Overlap(Vector3 center, float radius) =>
            Breadth().SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled && c.bounds.SqrDistance(center) <= radius * radius).ToArray();

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public static readonly PairComparer Instance = new PairComparer();
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }
    }
}
