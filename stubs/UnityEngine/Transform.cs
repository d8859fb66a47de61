// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform, Space): the hierarchy, local values and world values composed from the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Space also has World; with Self alone, Translate's relativeTo, which it ignores,
    /// changes nothing.
    /// </summary>
    public enum Space
    {
        Self
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get
            {
                if (ReferenceEquals(parentField, null))
                {
                    return localPosition;
                }
                return parentField.rotation * Vector3.Scale(parentField.lossyScale, localPosition) + parentField.position;
            }
            set
            {
                if (ReferenceEquals(parentField, null))
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(parentField.rotation) * (value - parentField.position);
                Vector3 s = parentField.lossyScale;
                localPosition = new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentField, null) ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentField, null) ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        /// <summary>
        /// Multiplies the local scales down the chain and leaves out the rotations between them.
        /// Unity works from the full matrix, so results can differ from Unity's under a rotated
        /// transform whose parent is scaled unevenly.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return ReferenceEquals(parentField, null) ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
        }

        /// <summary>
        /// Set only here; Unity's eulerAngles can also be read.
        /// </summary>
        public Vector3 eulerAngles
        {
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        /// <summary>
        /// Get only here; Unity's localEulerAngles can also be set.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// No setter here, unlike Unity, where assigning parent keeps the world values as SetParent
        /// does.
        /// </summary>
        public Transform parent
        {
            get { return parentField; }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.parentField, null))
                {
                    t = t.parentField;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A direct child with that name, active or not.
        public Transform Find(string name)
        {
            // Unlike Unity's Find, a name with '/' is not followed as a path to a deeper child.
            foreach (Transform child in children)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        // worldPositionStays keeps the world position, rotation and scale; otherwise the local values are kept.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentField))
            {
                return;
            }
            for (Transform t = parent; !ReferenceEquals(t, null); t = t.parentField)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: '" + name + "' cannot be a child of its own child.");
                    return;
                }
            }
            bool wasActive = gameObject.activeInHierarchy && !gameObject.IsPrefab;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 s = ReferenceEquals(parent, null) ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
            }
            if (wasActive != (gameObject.activeInHierarchy && !gameObject.IsPrefab))
            {
                Engine.Refresh(gameObject);
            }
        }

        // Moves this transform under the parent (last child), keeping its local values; no messages.
        internal void Attach(Transform parent)
        {
            if (!ReferenceEquals(parentField, null))
            {
                parentField.children.RemoveAt(IndexOf(parentField.children, this));
            }
            parentField = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.children.Add(this);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity reorders the scene's root
            // objects.
            if (ReferenceEquals(parentField, null))
            {
                return;
            }
            List<Transform> siblings = parentField.children;
            siblings.RemoveAt(IndexOf(siblings, this));
            if (index < 0)
            {
                index = 0;
            }
            if (index > siblings.Count)
            {
                index = siblings.Count;
            }
            siblings.Insert(index, this);
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            position = position + rotation * new Vector3(x, y, z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return rotation * Vector3.Scale(lossyScale, point) + position;
        }

        // By reference: destroyed objects compare equal to each other.
        internal static int IndexOf(List<Transform> list, Transform t)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], t))
                {
                    return i;
                }
            }
            return -1;
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    // A UI transform: rect is centred on its position and sized by sizeDelta; anchoredPosition is the local x and y.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
