// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject, AndroidJavaClass): no Java here; each request is written to the log.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJavaObject: new " + className + "(" + Join(args) + ")");
        }

        // A class, or an object handed back by a call: no constructor is logged for it.
        internal AndroidJavaObject(string className, bool returned)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject: " + className + "." + methodName + "(" + Join(args) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(className + "." + methodName + "()");
        }

        // A string field answers its own name; an object field a new object named after it.
        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("AndroidJavaObject: " + className + "." + fieldName);
            if (typeof(T) == typeof(string)) return (T)(object)fieldName;
            return Result<T>(className + "." + fieldName);
        }

        static T Result<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name, true);
            return default(T);
        }

        static string Join(object[] args)
        {
            if (args == null) return "";
            string[] parts = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject o = args[i] as AndroidJavaObject;
                parts[i] = o != null ? o.className : (args[i] == null ? "null" : args[i].ToString());
            }
            return string.Join(", ", parts);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
            Debug.Log("AndroidJavaClass: " + className);
        }
    }
}
