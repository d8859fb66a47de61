// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, TrailRenderer, LineRenderer, Material, Sprite, ParticleSystem, Light, Camera): plain values, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        Material[] slots = new Material[1];

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                if (slots.Length == 0) slots = new Material[1];
                slots[0] = value;
            }
        }

        // A copy of the slots; assigning stores a copy.
        public Material[] materials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        Gradient gradient = new Gradient();

        public float time { get; set; } = 5f;

        // Like Unity, get returns a copy and set stores a copy: callers edit the copy and assign it back.
        public Gradient colorGradient
        {
            get { return Copy(gradient); }
            set { gradient = value == null ? new Gradient() : Copy(value); }
        }

        static Gradient Copy(Gradient source)
        {
            Gradient copy = new Gradient();
            copy.alphaKeys = source.alphaKeys;
            return copy;
        }

        // Drops the trail's points; there are none to drop here.
        public void Clear()
        {
        }
    }

    // The positions are not kept: nothing reads them back.
    public class LineRenderer : Renderer
    {
        public bool useWorldSpace { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
        }
    }

    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        MinMaxCurve emissionRate = 10f;

        // A handle on this system's emission: copies kept in fields still write to the system.
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.emissionRate; }
                set { system.emissionRate = value; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; } = 60f;

        // Perspective projection onto the Screen.width x Screen.height screen (origin bottom left);
        // z is the depth along the camera's forward, negative behind the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Screen.height / 2f;
            float halfWidth = Screen.width / 2f;
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(halfWidth, halfHeight, local.z);
            float focal = halfHeight / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(halfWidth + local.x / local.z * focal, halfHeight + local.y / local.z * focal, local.z);
        }
    }
}
