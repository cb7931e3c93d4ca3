// Stand-in for the Unity player loop, driven by host/ and tests/: scenes and their loading,
// frames of 1/60 s with fixed steps, the messages sent to MonoBehaviours, coroutines, deferred
// destruction, keys and pointer events, and the record of what the plugin stand-ins did.
// Exceptions thrown by messages, coroutines or clip events are printed and kept, as Unity logs
// them, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances game time by exactly this amount, whatever the wall clock does. In
        /// Unity, deltaTime follows real elapsed time.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<UnityEngine.Object> destroyQueue = new List<UnityEngine.Object>();
        private static readonly List<(string Name, Action Build)> scenes = new List<(string, Action)>();
        private static readonly List<(Animator Animator, string Trigger, string Method, float Due, bool Unscaled, int Update)> clipEvents = new List<(Animator, string, string, float, bool, int)>();
        private static int animatorUpdates;
        private static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();
        private static int pendingScene = -1;

        internal static bool Loading;
        internal static bool InFixedStep;
        internal static float time, unscaledTime, fixedTime, timeScale = 1f, fixedDeltaTime = 0.02f;
        private static float fixedAccumulator;
        private static int fixedStepCount;

        /// <summary>Every exception and error the stand-in printed, so a test can assert none happened.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>What the plugin stand-ins did (analytics events, ads, purchases, sign-in, shares), one line each.</summary>
        public static readonly List<(string Channel, string Text)> Records = new List<(string, string)>();

        public static int FrameCount { get; private set; }
        public static int ActiveSceneIndex { get; private set; } = -1;
        public static string ActiveSceneName { get { return ActiveSceneIndex < 0 ? "" : scenes[ActiveSceneIndex].Name; } }
        public static bool QuitRequested { get; internal set; }
        public static bool DevelopmentBuild { get; set; }
        public static string Identifier { get; set; } = "";
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1728;
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>The loaded scene's root objects, those kept across loads included, in creation order.</summary>
        public static GameObject[] SceneRoots { get { return roots.ToArray(); } }

        private static string dataPath;
        /// <summary>Application.persistentDataPath: save/ in the working folder unless the host sets it.</summary>
        public static string DataPath
        {
            get { return dataPath ?? (DataPath = Path.Combine(Environment.CurrentDirectory, "save")); }
            set { dataPath = Path.GetFullPath(value); Directory.CreateDirectory(dataPath); PlayerPrefs.Unload(); }
        }

        #region Driving (host and tests)
        public static void RegisterScene(string name, Action build) { scenes.Add((name, build)); }

        /// <summary>Loads a scene at once, as the player does for the first scene.</summary>
        public static void LoadScene(int index) { LoadSceneNow(index); }

        /// <summary>Makes a GameObject a prefab: an asset outside the scene that gets no messages.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            roots.Remove(go);
            go.isAsset = true;
            return go;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
                Frame();
        }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

        /// <summary>Presses a key for the next frame (Escape is the device back button).</summary>
        public static void PressKey(KeyCode key) { queuedKeys.Add(key); }

        public static void PointerDown(GameObject target)
        {
            // Only the target's own enabled handlers are called, with an empty PointerEventData.
            // Unity's event system instead climbs to the nearest parent that has a handler when
            // the target itself has none.
            foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>(target))
                Guard(() => handler.OnPointerDown(new PointerEventData()));
        }

        public static void PointerUp(GameObject target)
        {
            foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>(target))
                Guard(() => handler.OnPointerUp(new PointerEventData()));
        }

        public static void Record(string channel, string text)
        {
            Records.Add((channel, text));
            Out.WriteLine("[" + channel + "] " + text);
        }

        /// <summary>Forgets every object, scene and record, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                DestroyNow(root);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); scenes.Clear();
            clipEvents.Clear(); queuedKeys.Clear(); keysDown.Clear(); keysHeld.Clear();
            Errors.Clear(); Records.Clear();
            Collider2D.all.Clear(); Camera.all.Clear();
            pendingScene = -1; ActiveSceneIndex = -1; FrameCount = 0; fixedStepCount = 0;
            time = unscaledTime = fixedTime = fixedAccumulator = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f;
            QuitRequested = false; Loading = false; InFixedStep = false;
            Resources.ClearCache();
            UnityEngine.Advertisements.Advertisement.ResetStandIn();
            UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.ResetStandIn();
            GooglePlayGames.PlayGamesPlatform.ResetStandIn();
            UnityEngine.SceneManagement.SceneManager.ResetStandIn();
        }
        #endregion

        #region The frame
        public static void Frame()
        {
            FrameCount++;
            unscaledTime += FrameTime;
            time += FrameTime * timeScale;
            keysHeld.Clear();
            keysDown.Clear();
            keysDown.UnionWith(queuedKeys);
            keysHeld.UnionWith(queuedKeys);
            queuedKeys.Clear();

            RunStarts();

            fixedAccumulator += FrameTime * timeScale;
            // Nothing here plays the part of Unity's Time.maximumDeltaTime cap. For example, with
            // timeScale 100 each frame adds 1.67 s to the accumulator and runs 83 fixed steps.
            while (fixedDeltaTime > 0f && fixedAccumulator >= fixedDeltaTime)
            {
                fixedAccumulator -= fixedDeltaTime;
                fixedTime += fixedDeltaTime;
                fixedStepCount++;
                InFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    ResumeCoroutines(c => c.wait is WaitForFixedUpdate && c.waitStep < fixedStepCount);
                }
                finally { InFixedStep = false; }
            }

            Broadcast("Update");
            ResumeCoroutines(ReadyAfterUpdate);
            FireClipEvents();
            Broadcast("LateUpdate");

            EndOfFrame();
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                // Those woken during this pass start in the next one, after the ones already waiting.
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.Where(b => !b.started && b.awoken && Receives(b)).ToArray())
                {
                    if (mb.started || !Receives(mb))
                        continue;
                    mb.started = true;
                    any = true;
                    Messages.Send(mb, "Start");
                }
                if (!any)
                    return;
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Receives(mb) && Messages.Find(mb.GetType(), message) != null)
                    Messages.Send(mb, message);
        }

        private static bool Receives(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.owner.activeInHierarchy && !mb.owner.IsAsset;
        }

        private static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                UnityEngine.Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (UnityEngine.Object o in batch)
                    DestroyNow(o);
            }
            behaviours.RemoveAll(mb => mb.destroyed);
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadSceneNow(index);
            }
        }
        #endregion

        #region Scenes
        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build.");
                return;
            }
            pendingScene = index;
        }

        internal static void RequestScene(string name) { RequestScene(scenes.FindIndex(s => s.Name == name)); }

        private static void LoadSceneNow(int index)
        {
            foreach (GameObject root in roots.ToArray())
                if (!root.persistent)
                    DestroyNow(root);
            behaviours.RemoveAll(mb => mb.destroyed);
            ActiveSceneIndex = index;
            Loading = true;
            try { scenes[index].Build(); }
            catch (Exception e) { Report(e); }
            finally { Loading = false; }
            foreach (GameObject root in roots.ToArray())
                if (!root.destroyed && root.activeSelf)
                    Activate(root);
            Guard(UnityEngine.SceneManagement.SceneManager.RaiseSceneLoaded);
        }
        #endregion

        #region Object life
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
            else if (c is Collider2D collider)
                Collider2D.all.Add(collider);
            else if (c is Camera camera)
                Camera.all.Add(camera);
        }

        internal static void OnComponentAdded(Component c)
        {
            Register(c);
            if (c is MonoBehaviour && !Loading && !c.owner.IsAsset && c.owner.activeInHierarchy)
                Activate(c.owner, c);
        }

        internal static void OnInstantiated(GameObject root)
        {
            if (!Loading && !root.IsAsset && root.activeInHierarchy)
                Activate(root);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (Loading || go.IsAsset || now == wasActive)
                return;
            if (now)
                Activate(go);
            else
                Deactivate(go);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || Loading || !mb.awoken || mb.owner == null || !mb.owner.activeInHierarchy || mb.owner.IsAsset)
                return;
            if (mb.enabled && !mb.onEnableSent)
            {
                mb.onEnableSent = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnableSent)
            {
                mb.onEnableSent = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        /// <summary>Awake (once) and OnEnable for the behaviours of an object that has become active, then its children.</summary>
        private static void Activate(GameObject go, Component only = null)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || (only != null && c != only) || !go.activeInHierarchy)
                    continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Messages.Send(mb, "Awake");
                }
                if (mb.enabled && !mb.onEnableSent && !mb.destroyed && go.activeInHierarchy)
                {
                    mb.onEnableSent = true;
                    Messages.Send(mb, "OnEnable");
                }
            }
            if (only != null)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.destroyed && go.activeInHierarchy)
                    Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(co => co.owner == mb);
                    if (mb.onEnableSent)
                    {
                        mb.onEnableSent = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(UnityEngine.Object o)
        {
            if (!(o is null) && !o.destroyed && !destroyQueue.Contains(o))
                destroyQueue.Add(o);
        }

        internal static void DestroyNow(UnityEngine.Object o)
        {
            if (o is null || o.destroyed)
                return;
            // Destruction here sends only OnDisable: through Deactivate for an active object, and
            // below for a single behaviour. Unity also sends OnDestroy to each behaviour that had
            // been awoken.
            if (o is GameObject go)
            {
                if (go.activeInHierarchy && !go.IsAsset)
                    Deactivate(go);
                Transform parent = go.transform.parentTransform;
                if (parent != null)
                    parent.children.Remove(go.transform);
                else
                    roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                if (c is MonoBehaviour mb && mb.onEnableSent)
                {
                    mb.onEnableSent = false;
                    Messages.Send(mb, "OnDisable");
                }
                c.owner.components.Remove(c);
                Unregister(c);
            }
            else
                o.destroyed = true;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                Unregister(c);
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        private static void Unregister(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
                StopCoroutines(co => co.owner == mb);
            else if (c is Collider2D collider)
                Collider2D.all.Remove(collider);
            else if (c is Camera camera)
                Camera.all.Remove(camera);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (owner.destroyed || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (match(c))
                    c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        private static bool ReadyAfterUpdate(Coroutine c)
        {
            if (c.waitFrame >= FrameCount)
                return false;
            switch (c.wait)
            {
                case null: return true;
                case WaitForSeconds w: return time >= c.resumeAt;
                case WaitForSecondsRealtime r: return unscaledTime >= c.resumeAt;
                case Coroutine other: return other.done;
                // Any other yielded object that is not an IEnumerator (an IEnumerator runs inline
                // in Step) leaves the coroutine waiting for good. In Unity, a coroutine that
                // yields WaitForEndOfFrame resumes at the end of that frame.
                default: return false;
            }
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ready(c))
                    Step(c);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine up to its next yield; a yielded IEnumerator runs inline.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Report(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        c.done = true;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other && other.done)
                    continue;
                c.wait = yielded;
                c.waitFrame = FrameCount;
                c.waitStep = fixedStepCount;
                if (yielded is WaitForSeconds seconds)
                    c.resumeAt = time + seconds.seconds;
                else if (yielded is WaitForSecondsRealtime realtime)
                    c.resumeAt = unscaledTime + realtime.waitTime;
                return;
            }
        }
        #endregion

        #region Animator clip events
        internal static void ScheduleClipEvent(Animator animator, string trigger, string method, float length)
        {
            bool unscaled = animator.updateMode == AnimatorUpdateMode.UnscaledTime;
            clipEvents.Add((animator, trigger, method, (unscaled ? unscaledTime : time) + length, unscaled, animatorUpdates));
        }

        /// <summary>A trigger reset before the animators' next update never starts its clip.</summary>
        internal static void CancelClipEvents(Animator animator, string trigger)
        {
            clipEvents.RemoveAll(e => e.Animator == animator && e.Trigger == trigger && e.Update == animatorUpdates);
        }

        /// <summary>The clips of a motion end: their events still ahead never fire.</summary>
        internal static void EndClips(Animator animator, string[] motion)
        {
            clipEvents.RemoveAll(e => e.Animator == animator && Array.IndexOf(motion, e.Trigger) >= 0);
        }

        private static void FireClipEvents()
        {
            animatorUpdates++;
            foreach (var e in clipEvents.ToArray())
            {
                if ((e.Unscaled ? unscaledTime : time) < e.Due)
                    continue;
                clipEvents.Remove(e);
                if (e.Animator == null || !e.Animator.enabled || !e.Animator.gameObject.activeInHierarchy)
                    continue;
                foreach (Component c in e.Animator.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && Messages.Find(mb.GetType(), e.Method) != null)
                        Messages.Send(mb, e.Method);
            }
        }
        #endregion

        #region Errors
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            string at = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
            string line = e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : "");
            Errors.Add(line);
            Out.WriteLine("[exception] " + line);
        }

        /// <summary>Runs an action as the engine runs a message: an exception is printed and kept, not thrown.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        private static IEnumerable<T> Handlers<T>(GameObject target)
        {
            return target.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
        }
        #endregion
    }

    /// <summary>Finds and sends Unity's messages: methods found by name, private or public, on the type or its bases.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            cache[(type, name)] = found;
            return found;
        }

        public static void Send(MonoBehaviour target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
                return;
            object result = null;
            try { result = method.Invoke(target, null); }
            catch (Exception e) { Engine.Report(e); }
            // Here any message whose method returns an IEnumerator runs as a coroutine. Unity
            // allows this only for Start and some event messages, and rejects it for Awake and the
            // update messages.
            if (result is IEnumerator routine && !target.destroyed && target.gameObject.activeInHierarchy)
                target.StartCoroutine(routine);
        }
    }
}
