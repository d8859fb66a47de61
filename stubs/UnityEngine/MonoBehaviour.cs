// Stand-in for the Unity engine (UnityEngine.MonoBehaviour, Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame): script messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;     // OnEnable has run and OnDisable has not run since
        internal bool started;

        // The body runs up to its first yield before this returns. Refused on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = null;
            for (Type t = GetType(); t != null && m == null; t = t.BaseType)
            {
                // Only a method with no parameters is found here, and this stub has no counterpart
                // to Unity's overload that passes one argument to the coroutine method by name.
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (destroyed || !gameObject.activeInHierarchy || gameObject.IsPrefab)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        // Harmless when the coroutine has already finished or is null.
        public void StopCoroutine(Coroutine routine)
        {
            if (!ReferenceEquals(routine, null) && routine.owner == this)
            {
                Engine.Stop(routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.coroutines.ToArray())
            {
                if (co.owner == this && co.methodName == methodName)
                {
                    Engine.Stop(co);
                }
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopAll(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class YieldInstruction
    {
    }

    // Wait state lives in the scheduler, so one instance can be yielded again and again.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Running, Frame, Time, EndOfFrame, Coroutine }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal Wait wait;
        internal int waitFrame;
        internal double resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    // The script messages, found by reflection on private, protected and public methods; the most-derived
    // declaration wins and a base class's private message still runs when nothing hides it.
    internal static class Messages
    {
        /// <summary>
        /// Only these twelve messages are looked up and sent, so Unity messages outside this list,
        /// such as OnCollisionEnter or OnTriggerExit, never run under this stub.
        /// </summary>
        internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, FixedUpdate = 5,
            OnTriggerEnter = 6, OnTriggerStay = 7, OnDisable = 8, OnDestroy = 9, OnApplicationQuit = 10, OnGUI = 11;

        static readonly string[] names =
        {
            "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate",
            "OnTriggerEnter", "OnTriggerStay", "OnDisable", "OnDestroy", "OnApplicationQuit", "OnGUI"
        };

        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Methods(Type type)
        {
            MethodInfo[] methods;
            if (cache.TryGetValue(type, out methods))
            {
                return methods;
            }
            methods = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                Type[] args = i == OnTriggerEnter || i == OnTriggerStay ? new Type[] { typeof(Collider) } : Type.EmptyTypes;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && methods[i] == null; t = t.BaseType)
                {
                    methods[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                }
            }
            cache[type] = methods;
            return methods;
        }

        // Exceptions are logged and the game goes on, as in Unity.
        internal static void Send(MonoBehaviour mb, int message, object arg = null)
        {
            MethodInfo m = Methods(mb.GetType())[message];
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, arg == null ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Engine.LogException(e.InnerException, mb.GetType().Name + "." + names[message]);
            }
        }
    }
}
