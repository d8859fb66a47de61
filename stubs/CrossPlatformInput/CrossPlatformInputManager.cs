// Stand-in for Unity Standard Assets (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager): virtual axes by name.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> virtualAxes = new Dictionary<string, VirtualAxis>();

        public static bool AxisExists(string name)
        {
            return virtualAxes.ContainsKey(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (virtualAxes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            virtualAxes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            virtualAxes.Remove(name);
        }

        // A new game (Engine.Reset) starts with no axes.
        internal static void Clear()
        {
            virtualAxes.Clear();
        }

        /// <summary>The registered axis's value; 0 when no axis has that name.</summary>
        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            // In this stub the value always comes from a registered virtual axis, unlike the
            // Standard Assets class, whose standalone input reads Input.GetAxis and ignores
            // virtual axes.
            return virtualAxes.TryGetValue(name, out axis) ? axis.GetValue : 0f;
        }

        public class VirtualAxis
        {
            float value;

            public string name { get; private set; }

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                this.value = value;
            }

            public float GetValue
            {
                get { return value; }
            }
        }
    }
}
