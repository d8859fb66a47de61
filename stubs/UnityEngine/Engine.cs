// Stand-in for the Unity engine's player loop (the host, UnityEngine.Engine) and UnityEngine.Time: runs frames in Unity's order and keeps the scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.deltaTime; }
        }

        public static float time
        {
            get { return (float)Engine.time; }
        }

        public static float realtimeSinceStartup
        {
            // This is game time, advanced by each frame. In Unity it is real seconds since
            // startup, unaffected by timeScale or frame steps.
            get { return (float)Engine.time; }
        }
    }

    // The host's part: example/ and tests/ build scenes with it and run frames.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static string activeScene = "";
        internal static int frameCount;
        internal static double time;
        internal static float deltaTime;

        // Where PlayerPrefs.Save writes and where the first use after a Reset reads.
        public static string PlayerPrefsPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn.PlayerPrefs.txt");

        // Quits the running game (OnApplicationQuit, then OnDisable and OnDestroy) and clears every object, time,
        // registered resources and scenes, keys, virtual axes, the in-memory PlayerPrefs and the active scene name.
        public static void Reset()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.destroyed)
                {
                    Messages.Send(mb, Messages.OnApplicationQuit);
                }
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null))
                {
                    DestroyGameObject(go);
                }
            }
            // Objects made by the OnDisable or OnDestroy calls above go too.
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            resources.Clear();
            scenes.Clear();
            keys.Clear();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Clear();
            activeScene = "";
            frameCount = 0;
            time = 0;
            deltaTime = 0f;
            PlayerPrefs.Clear();
            Physics.Clear();
            Input.mousePosition = Vector3.zero;
            Input.touchCount = 0;
        }

        // One frame: time; Start of new behaviours; FixedUpdate; trigger messages; Update; coroutines waiting on
        // null or time; LateUpdate; OnGUI; WaitForEndOfFrame coroutines; deferred Destroys.
        public static void Frame(float dt = 1f / 60f)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Messages.Send(mb, Messages.Start);
                }
            }
            // This runs once per frame whatever dt is. Unity calls FixedUpdate once per fixed time
            // step, which can be zero or several times a frame.
            SendToStarted(Messages.FixedUpdate);
            Physics.Step();
            SendToStarted(Messages.Update);
            ResumeCoroutines(false);
            SendToStarted(Messages.LateUpdate);
            SendToStarted(Messages.OnGUI);
            ResumeCoroutines(true);

            while (pendingDestroys.Count > 0)
            {
                Object[] list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (double elapsed = 0; elapsed + dt / 2 < seconds; elapsed += dt)
            {
                Frame(dt);
            }
        }

        // A GameObject outside the scene (an asset): no messages run on it and the scene lookups never see it.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        // Behaviours added during the pass wait for the next one.
        static void SendToStarted(int message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && mb.started && !mb.destroyed)
                {
                    Messages.Send(mb, message);
                }
            }
        }

        // Destroys what is not kept by DontDestroyOnLoad, sets the name, then builds the scene if a builder is registered.
        internal static void LoadScene(string name)
        {
            // The load happens within the call. Unity's SceneManager.LoadScene completes the load
            // only in the next frame, so the old objects live until then.
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.prefab && !go.dontDestroyOnLoad)
                {
                    DestroyGameObject(go);
                }
            }
            activeScene = name;
            Action build;
            if (scenes.TryGetValue(name, out build) && build != null)
            {
                build();
            }
        }

        // Brings the messages of the object and its children in line with their activity: Awake and OnEnable when
        // active in the scene, OnDisable and stopped coroutines when not.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            bool on = go.activeInHierarchy && !go.IsPrefab;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null))
                {
                    continue;
                }
                if (on)
                {
                    Wake(mb);
                    Enable(mb);
                }
                else
                {
                    Disable(mb);
                    StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        static bool InScene(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken || !InScene(mb))
            {
                return;
            }
            mb.awoken = true;
            Messages.Send(mb, Messages.Awake);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.live || !mb.enabledField || !InScene(mb))
            {
                return;
            }
            if (!mb.awoken)
            {
                Wake(mb);
                if (mb.live || !mb.enabledField || !InScene(mb))
                {
                    return;
                }
            }
            mb.live = true;
            Messages.Send(mb, Messages.OnEnable);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.live)
            {
                return;
            }
            mb.live = false;
            Messages.Send(mb, Messages.OnDisable);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (!ReferenceEquals(go, null))
            {
                DestroyGameObject(go);
                return;
            }
            Component c = o as Component;
            if (ReferenceEquals(c, null))
            {
                o.destroyed = true;
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the GameObject instead.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                Disable(mb);
                StopAll(mb);
                if (mb.awoken)
                {
                    Messages.Send(mb, Messages.OnDestroy);
                }
            }
            c.destroyed = true;
            c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
            behaviours.RemoveAll(x => ReferenceEquals(x, c));
        }

        // OnDisable, then OnDestroy, for the whole hierarchy; then it is detached and gone.
        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null))
                    {
                        Disable(mb);
                        StopAll(mb);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && mb.awoken && !mb.destroyed)
                    {
                        Messages.Send(mb, Messages.OnDestroy);
                    }
                }
            }
            go.transform.Attach(null);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                }
            }
            objects.RemoveAll(x => x.destroyed);
            behaviours.RemoveAll(x => x.destroyed);
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, all);
            }
        }

        // Runs the coroutine to its next yield and records what it waits for.
        internal static void Step(Coroutine co)
        {
            if (co.done)
            {
                return;
            }
            co.wait = Coroutine.Wait.Running;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e, "coroutine of " + co.owner.GetType().Name);
                Stop(co);
                return;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                Stop(co);
                foreach (Coroutine waiter in coroutines.ToArray())
                {
                    if (waiter.wait == Coroutine.Wait.Coroutine && ReferenceEquals(waiter.waitFor, co))
                    {
                        Step(waiter);
                    }
                }
                return;
            }
            object yielded = co.routine.Current;
            co.waitFrame = frameCount;
            co.wait = Coroutine.Wait.Frame;
            if (yielded is WaitForSeconds)
            {
                co.wait = Coroutine.Wait.Time;
                co.resumeTime = time + ((WaitForSeconds)yielded).seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                co.wait = Coroutine.Wait.EndOfFrame;
            }
            else if (yielded is Coroutine || yielded is System.Collections.IEnumerator)
            {
                Coroutine inner = yielded as Coroutine;
                if (ReferenceEquals(inner, null))
                {
                    inner = co.owner.StartCoroutine((System.Collections.IEnumerator)yielded);
                }
                if (!co.done && !ReferenceEquals(inner, null) && !inner.done)
                {
                    co.wait = Coroutine.Wait.Coroutine;
                    co.waitFor = inner;
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, mb))
                {
                    Stop(co);
                }
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (!InScene(co.owner))
                {
                    Stop(co);
                    continue;
                }
                bool ready;
                if (endOfFrame)
                {
                    ready = co.wait == Coroutine.Wait.EndOfFrame;
                }
                else
                {
                    ready = frameCount > co.waitFrame
                        && (co.wait == Coroutine.Wait.Frame || co.wait == Coroutine.Wait.Time && time >= co.resumeTime - 1e-5);
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        internal static void LogException(Exception e, string where)
        {
            Debug.LogError("Exception in " + where + ": " + e);
        }
    }
}
