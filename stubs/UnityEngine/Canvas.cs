// Stand-in for the Unity engine (UnityEngine.Canvas, UnityEngine.CanvasGroup): a screen-space canvas at scale 1 and a group alpha.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        float groupAlpha = 1f;

        // Clamped to 0..1 like Unity's.
        public float alpha
        {
            get { return groupAlpha; }
            set { groupAlpha = Mathf.Clamp01(value); }
        }
    }
}
