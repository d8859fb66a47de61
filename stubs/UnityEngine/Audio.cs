// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, Animation, Animator): plain values, no sound and no animation.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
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

    // Parameters are not kept: nothing reads them back.
    public class Animator : Behaviour
    {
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

        public void SetInteger(int id, int value) { }
        public void SetFloat(int id, float value) { }
        public void SetBool(int id, bool value) { }
        public void SetTrigger(int id) { }
    }
}
