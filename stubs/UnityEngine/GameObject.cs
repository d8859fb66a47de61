// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation with OnEnable/OnDisable cascades, tags, layers and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal bool prefab;
        internal bool dontDestroyOnLoad;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            transformField = rectTransform ? new RectTransform() : new Transform();
            transformField.gameObject = this;
            components.Add(transformField);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return transformField; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformField; !ReferenceEquals(t, null); t = t.parentField)
                {
                    if (!t.gameObject.activeSelfField)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // An asset made by Engine.CreatePrefab (or a part of one): no messages run on it and the scene lookups skip it.
        internal bool IsPrefab
        {
            get { return transformField.root.gameObject.prefab; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed)
            {
                return;
            }
            activeSelfField = value;
            Engine.Refresh(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && !go.IsPrefab && go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && !go.IsPrefab && go.activeInHierarchy && go.tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Awake and OnEnable run before it returns when the object is active in the scene.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return UseRectTransform();
            }
            Component c = CreateComponent(componentType);
            if (c is MonoBehaviour)
            {
                Engine.Wake((MonoBehaviour)c);
                Engine.Enable((MonoBehaviour)c);
            }
            return c;
        }

        // A new instance of the type on this object, without messages.
        internal Component CreateComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                Engine.behaviours.Add(mb);
            }
            return c;
        }

        // Adding a RectTransform replaces the Transform, keeping its values, parent and children.
        RectTransform UseRectTransform()
        {
            RectTransform existing = transformField as RectTransform;
            if (!ReferenceEquals(existing, null))
            {
                return existing;
            }
            Transform old = transformField;
            RectTransform rt = new RectTransform();
            rt.gameObject = this;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentField = old.parentField;
            if (!ReferenceEquals(old.parentField, null))
            {
                List<Transform> siblings = old.parentField.children;
                siblings[Transform.IndexOf(siblings, old)] = rt;
            }
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
            {
                child.parentField = rt;
            }
            old.children.Clear();
            old.parentField = null;
            old.destroyed = true;
            components[0] = rt;
            transformField = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(this, typeof(T), false, true, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        // Itself first, then its children depth-first in pre-order; active objects only unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, typeof(T), includeInactive, false, found, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, typeof(T), includeInactive, false, found);
            return found.ToArray();
        }

        static bool Collect<T>(GameObject go, Type type, bool includeInactive, bool selfOnly, List<T> found, bool first = false)
        {
            if (go.destroyed || !includeInactive && !selfOnly && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    found.Add((T)(object)c);
                    if (first)
                    {
                        return true;
                    }
                }
            }
            if (selfOnly)
            {
                return false;
            }
            foreach (Transform child in go.transformField.children.ToArray())
            {
                if (Collect(child.gameObject, type, includeInactive, false, found, first))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
