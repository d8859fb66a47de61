// Stand-in for the Unity engine (UnityEngine.Object): Unity's null rules, deferred Destroy, DontDestroyOnLoad, FindObjectOfType(s) and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;

        internal int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get
            {
                Component c = this as Component;
                if (!ReferenceEquals(c, null) && !ReferenceEquals(c.gameObject, null))
                {
                    return c.gameObject.name;
                }
                return objectName;
            }
            set
            {
                Component c = this as Component;
                if (!ReferenceEquals(c, null) && !ReferenceEquals(c.gameObject, null))
                {
                    c.gameObject.name = value;
                    return;
                }
                objectName = value;
            }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        // Marks the object (a GameObject with its whole hierarchy, or one component) for destruction at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            // Unity's Destroy also takes an optional delay in seconds; this stub has only the
            // immediate, end-of-frame form.
            Engine.pendingDestroys.Add(obj);
        }

        // Keeps the object's root GameObject through SceneManager.LoadScene.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (!ReferenceEquals(c, null))
            {
                go = c.gameObject;
            }
            if (IsNull(go))
            {
                return;
            }
            // Unity logs a warning and keeps nothing when the target is not a root GameObject or a
            // component on one; this stub instead marks the root of whatever hierarchy holds it.
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Find(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        // The array's runtime type is type[], so callers may cast it with `as T[]`.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Find(type, false);
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                array.SetValue(found[i], i);
            }
            return (Object[])array;
        }

        // Components on active scene objects (enabled ones, for behaviours), in creation order.
        static List<Object> Find(Type type, bool first)
        {
            // Only components are searched, so asking for typeof(GameObject) finds nothing here,
            // while Unity's FindObjectOfType can return a GameObject.
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || go.IsPrefab || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c.destroyed || !type.IsInstanceOfType(c))
                    {
                        continue;
                    }
                    Behaviour b = c as Behaviour;
                    if (!ReferenceEquals(b, null) && !b.enabled)
                    {
                        continue;
                    }
                    found.Add(c);
                    if (first)
                    {
                        return found;
                    }
                }
            }
            return found;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }
    }

    // Instantiate: clones a GameObject hierarchy with new component instances, copies the fields Unity would serialize,
    // points references inside the copied hierarchy at the copies, then runs Awake and OnEnable.
    static class Cloner
    {
        const int MaxDepth = 10;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> ownTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (!ReferenceEquals(sourceComponent, null))
            {
                sourceGo = sourceComponent.gameObject;
            }
            if (ReferenceEquals(sourceGo, null))
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component[]> pairs = new List<Component[]>();
            GameObject root = CloneTree(sourceGo, map, pairs);
            root.name = sourceGo.name + "(Clone)";
            Transform rt = root.transform;
            Transform st = sourceGo.transform;
            if (!ReferenceEquals(parent, null))
            {
                rt.Attach(parent);
            }
            else if (place)
            {
                rt.localPosition = position;
                rt.localRotation = rotation;
            }
            else
            {
                rt.localPosition = st.position;
                rt.localRotation = st.rotation;
            }

            foreach (Component[] pair in pairs)
            {
                CopyFields(pair[0], pair[1], map);
            }

            Engine.Refresh(root);
            return ReferenceEquals(sourceComponent, null) ? (Object)root : map[sourceComponent];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component[]> pairs)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfField = source.activeSelf;
            map[source] = go;

            Transform st = source.transform;
            Transform t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            RectTransform srt = st as RectTransform;
            if (!ReferenceEquals(srt, null))
            {
                ((RectTransform)t).sizeDelta = srt.sizeDelta;
            }
            map[st] = t;

            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = go.CreateComponent(c.GetType());
                Behaviour b = c as Behaviour;
                if (!ReferenceEquals(b, null))
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                map[c] = copy;
                pairs.Add(new Component[] { c, copy });
            }
            foreach (Transform child in st.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.Attach(t);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                object value;
                if (TryCopy(f.GetValue(source), f.FieldType, IsEngineType(f.DeclaringType), map, 0, out value))
                {
                    f.SetValue(target, value);
                }
            }
        }

        // The instance fields Unity would serialize, base classes included; all fields of the engine's own types.
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] cached;
            if (fieldCache.TryGetValue(type, out cached))
            {
                return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !ownTypes.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || HasSerializeField(f))))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (object a in f.GetCustomAttributes(false))
            {
                if (a.GetType().Name == "SerializeField")
                {
                    return true;
                }
            }
            return false;
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
        }

        static bool IsSystemType(Type t)
        {
            return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializable(Type t, bool engine)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || typeof(YieldInstruction).IsAssignableFrom(t))
            {
                return false;
            }
            // Any struct passes this test, while Unity serializes a custom struct only when it is
            // marked Serializable.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Jagged arrays and nested lists such as List<int[]> pass these recursive checks and
            // get copied, while Unity's serializer skips such nested collections.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), engine);
            }
            if (IsList(t))
            {
                return IsSerializable(t.GetGenericArguments()[0], engine);
            }
            if (engine || IsEngineType(t))
            {
                return true;
            }
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(t);
        }

        static bool TryCopy(object value, Type type, bool engine, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            if (!IsSerializable(type, engine) || depth > MaxDepth)
            {
                return false;
            }
            // A null field stays null in the copy, whereas Unity's serializer has no null for
            // these fields and gives the clone an empty array or list, or a new default instance
            // of a custom serializable class.
            if (value == null)
            {
                return true;
            }
            Type t = value.GetType();
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                copy = map.TryGetValue(o, out mapped) ? mapped : o;
                return true;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                copy = value;
                return true;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Type element = t.GetElementType();
                Array target = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object item;
                    TryCopy(source.GetValue(i), element, engine, map, depth + 1, out item);
                    target.SetValue(item, i);
                }
                copy = target;
                return true;
            }
            if (IsList(t))
            {
                IList source = (IList)value;
                Type element = t.GetGenericArguments()[0];
                IList target = (IList)Activator.CreateInstance(t);
                foreach (object entry in source)
                {
                    object item;
                    TryCopy(entry, element, engine, map, depth + 1, out item);
                    target.Add(item);
                }
                copy = target;
                return true;
            }
            if (!t.IsValueType && !IsEngineType(t) && (!t.IsDefined(typeof(SerializableAttribute), false) || IsSystemType(t)))
            {
                // A class the engine does not copy (a .NET collection or helper held by an engine type): shared as is.
                copy = value;
                return true;
            }
            if (t.IsValueType && IsPlain(t))
            {
                copy = value;
                return true;
            }
            // A struct is changed in a boxed copy of its own; a class gets a new instance.
            object target2 = t.IsValueType ? RuntimeHelpers.GetObjectValue(value) : CreateInstance(t);
            // The copy filled here has the value's runtime type, so a subclass instance keeps its
            // subclass fields, while Unity's serializer copies a custom class field as its
            // declared type and drops what a subclass adds.
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
            {
                bool kEngine = IsEngineType(k);
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool keep = kEngine || t.IsValueType || ((f.IsPublic || HasSerializeField(f)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly);
                    object item;
                    if (keep && TryCopy(f.GetValue(value), f.FieldType, kEngine, map, depth + 1, out item))
                    {
                        f.SetValue(target2, item);
                    }
                    else if (t.IsValueType && !f.FieldType.IsValueType)
                    {
                        f.SetValue(target2, null);
                    }
                }
            }
            copy = target2;
            return true;
        }

        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        // A struct holding only numbers, enums and other such structs: copied by value.
        static bool IsPlain(Type t)
        {
            bool plain;
            if (plainCache.TryGetValue(t, out plain))
            {
                return plain;
            }
            plain = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || ft == typeof(decimal) || ft.IsValueType && ft != t && IsPlain(ft)))
                {
                    plain = false;
                    break;
                }
            }
            plainCache[t] = plain;
            return plain;
        }

        static object CreateInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
