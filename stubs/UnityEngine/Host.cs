// Stand-in for the Unity engine's player loop: what the host program (example/, tests/) calls to run
// frames, clear the scene and set the input. Not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Exceptions thrown by game code, logged as Unity logs them and kept for tests.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Runs frames of FrameTime for the given unscaled seconds.</summary>
        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>One frame: Start, FixedUpdate, triggers, Update, Invokes, coroutines, LateUpdate.</summary>
        public static void Frame(float dt = FrameTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.started && Alive(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, and not at all while timeScale is 0;
            // Unity runs it on its own fixed timestep, which can be zero or several times in one
            // frame.
            if (Time.deltaTime > 0)
            {
                Message("FixedUpdate");
            }
            CheckTriggers();
            Message("Update");
            foreach (Invocation invocation in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                if (invokes.Remove(invocation) && !invocation.owner.destroyed)
                {
                    Call(invocation.owner, invocation.method);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && Ready(coroutine))
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
            Message("LateUpdate");
            Input.EndFrame();
        }

        /// <summary>Destroys the whole scene and sets time, input and stand-ins back, as a new launch.</summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null).ToList())
            {
                Destroy(gameObject);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            touching.Clear();
            Errors.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Reset();
            PlayerPrefs.Reload();
            GoogleMobileAds.Api.AdsHost.Reset();
            GooglePlayGames.PlayGamesHost.Reset();
            Purchasing.StoreHost.PayNextPurchase = false;
            // A new launch starts with the game's static events empty, as a new process would.
            Assembly stubs = typeof(Host).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name)))
            {
                foreach (FieldInfo field in assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral && !field.DeclaringType.ContainsGenericParameters)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        public static void PressButton(string buttonName)
        {
            Input.buttonsUp.Add(buttonName);
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            Input.axes[axisName] = value;
        }

        /// <summary>A held touch at x (screen pixels), or none for null.</summary>
        public static void SetTouch(float? x)
        {
            Input.touch = x.HasValue ? new Touch { position = new Vector2(x.Value, Screen.height / 2f) } : (Touch?)null;
        }

        public static void SetController(string controllerName)
        {
            Input.controller = controllerName;
        }

        /// <summary>
        /// Only destruction, Awake and the GameObject's active state are checked, not the
        /// behaviour's own enabled flag, so a disabled script still gets Start, FixedUpdate, Update
        /// and LateUpdate here, while Unity skips them.
        /// </summary>
        static bool Alive(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.awoken && behaviour.gameObject.activeInHierarchy;
        }

        static void Message(string methodName)
        {
            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.started && Alive(behaviour))
                {
                    Call(behaviour, methodName);
                }
            }
        }

        internal static MethodInfo Method(Type type, string methodName, int parameters)
        {
            (Type, string, int) key = (type, methodName, parameters);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && (parameters < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == parameters));
                }
                methods[key] = found;
            }
            return found;
        }

        internal static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = Method(behaviour.GetType(), methodName, 0);
            if (method != null)
            {
                Call(behaviour, method, null);
            }
        }

        internal static void Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.gameObject.activeInHierarchy)
            {
                Call(behaviour, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            Call(behaviour, "OnDisable");
            coroutines.Where(c => c.owner == behaviour).ToList().ForEach(c => c.done = true);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable down the hierarchy whose active state changed.</summary>
        internal static void ActiveChanged(GameObject gameObject, bool nowActive)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                if (gameObject.activeInHierarchy != nowActive)
                {
                    return;
                }
                if (behaviour.destroyed)
                {
                    continue;
                }
                if (nowActive)
                {
                    Enable(behaviour);
                }
                else if (behaviour.awoken)
                {
                    Disable(behaviour);
                }
            }
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child = gameObject.transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    ActiveChanged(child, nowActive);
                }
            }
        }

        /// <summary>
        /// Destruction takes effect at once, within this call; Unity's Object.Destroy waits until
        /// after the current Update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.SetActive(false);
                for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(gameObject.transform.GetChild(i).gameObject);
                }
                foreach (Component component in gameObject.components.ToList())
                {
                    Destroy(component);
                }
                gameObject.transform.SetParent(null);
                gameObject.destroyed = true;
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                {
                    if (behaviour.gameObject.activeInHierarchy)
                    {
                        Disable(behaviour);
                    }
                    Call(behaviour, "OnDestroy");
                    invokes.RemoveAll(i => i.owner == behaviour);
                }
                component.destroyed = true;
                if (!(component is Transform))
                {
                    component.gameObject.components.Remove(component);
                }
                behaviours.Remove(component as Behaviour);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine, method = methodName };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static bool Ready(Coroutine coroutine)
        {
            switch (coroutine.wait)
            {
                case WaitForSeconds _: return Time.time >= coroutine.until;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= coroutine.until;
                case AsyncOperation operation: return operation.isDone;
                case Coroutine nested: return nested.done;
                // Any other yielded value resumes on the next frame, including ones Unity resumes
                // later in the same frame, such as WaitForEndOfFrame.
                default: return Time.frameCount > coroutine.frame;
            }
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Errors.Add(e);
                Debug.LogError(e);
                return;
            }
            object wait = coroutine.wait = coroutine.routine.Current;
            coroutine.frame = Time.frameCount;
            if (wait is WaitForSeconds seconds)
            {
                coroutine.until = Time.time + seconds.seconds;
            }
            else if (wait is WaitForSecondsRealtime realtime)
            {
                coroutine.until = Time.unscaledTime + realtime.seconds;
            }
        }

        /// <summary>Sends OnTriggerEnter2D to both objects when two active colliders start to overlap.</summary>
        static void CheckTriggers()
        {
            // Every pair of active colliders on different objects can trigger, with no Rigidbody2D
            // or isTrigger needed as Unity requires; only enter is sent, never OnTriggerStay2D or
            // OnTriggerExit2D.
            List<Collider2D> colliders = behaviours.OfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToList();
            touching.RemoveWhere(pair => !colliders.Contains(pair.Item1) || !colliders.Contains(pair.Item2) || !Overlap(pair.Item1, pair.Item2));
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && Overlap(a, b) && touching.Add((a, b)))
                    {
                        Trigger(a, b);
                        Trigger(b, a);
                    }
                }
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            // Circles sit on the transform's world position with the radius as set, and touching
            // edges (distance equal to the radius sum) do not count; Unity scales a circle
            // collider's radius by the transform and applies its offset.
            return Vector3.Distance(a.transform.position, b.transform.position) < a.Radius + b.Radius;
        }

        static void Trigger(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in self.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = Method(behaviour.GetType(), "OnTriggerEnter2D", 1);
                if (method != null && Alive(behaviour) && other.isActiveAndEnabled)
                {
                    Call(behaviour, method, new object[] { other });
                }
            }
        }

        /// <summary>Clones a GameObject with its children and components, as a scene or prefab copy:
        /// public and [SerializeField] fields are copied, references inside the copy point into it.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
            {
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Any field type is copied by reference, so a list or array is shared with
                        // the original; Unity serializes such collections, so its copy gets its
                        // own, and it skips fields of types it cannot serialize.
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        {
                            object value = field.GetValue(pair.Key);
                            field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            copy.transform.SetParent(parent);
            copy.SetActive(source.active);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, active = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.position = source.transform.position;
            copy.transform.eulerAngles = source.transform.eulerAngles;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(clone);
                map[component] = clone;
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = Clone(source.transform.GetChild(i).gameObject, map);
                child.active = source.transform.GetChild(i).gameObject.active;
                child.transform.SetParent(copy.transform);
            }
            return copy;
        }
    }
}
