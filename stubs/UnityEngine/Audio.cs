// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, Animation, Animator): plain values, no sound and no animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;

        // Nothing is heard: a played source counts as playing until it is stopped.
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animation : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        // Deterministic across runs (FNV-1a over the characters).
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        void Store(int id, object value)
        {
            parameters[id] = value;
        }

        T Read<T>(int id)
        {
            object value;
            if (parameters.TryGetValue(id, out value) && value is T) return (T)value;
            return default(T);
        }

        public void SetInteger(int id, int value) { Store(id, value); }
        public void SetInteger(string name, int value) { Store(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Store(id, value); }
        public void SetFloat(string name, float value) { Store(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Store(id, value); }
        public void SetBool(string name, bool value) { Store(StringToHash(name), value); }
        public void SetTrigger(int id) { Store(id, true); }
        public void SetTrigger(string name) { Store(StringToHash(name), true); }

        public int GetInteger(int id) { return Read<int>(id); }
        public int GetInteger(string name) { return Read<int>(StringToHash(name)); }
        public float GetFloat(int id) { return Read<float>(id); }
        public float GetFloat(string name) { return Read<float>(StringToHash(name)); }
        public bool GetBool(int id) { return Read<bool>(id); }
        public bool GetBool(string name) { return Read<bool>(StringToHash(name)); }
    }
}
