// Stand-in for the Unity engine (UnityEngine.Component, Behaviour): a part of a GameObject; lookups go through its GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject
        {
            get { return gameObjectField; }
            internal set { gameObjectField = value; }
        }

        public Transform transform
        {
            // There is no check for a destroyed component here. In Unity, asking a destroyed one
            // for its transform throws a MissingReferenceException.
            get { return gameObjectField.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObjectField.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObjectField.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectField.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectField.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectField.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectField.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        // Turning a MonoBehaviour off calls OnDisable and stops its Update; turning it on calls OnEnable.
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                {
                    return;
                }
                enabledField = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (ReferenceEquals(mb, null))
                {
                    return;
                }
                if (value)
                {
                    Engine.Enable(mb);
                }
                else
                {
                    Engine.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && !destroyed && gameObjectField.activeInHierarchy; }
        }
    }
}
