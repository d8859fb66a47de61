// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): assets the host registered, else text files under Resources/ beside the build output.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text
        {
            get { return content; }
        }
    }

    public static class Resources
    {
        // A registered asset, else a TextAsset read from Resources/<path>.xml or .txt; null when missing.
        public static Object Load(string path)
        {
            Object asset;
            if (Engine.resources.TryGetValue(path, out asset) && asset != null)
            {
                return asset;
            }
            return LoadText(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (Engine.resources.TryGetValue(path, out asset) && asset is T && asset != null)
            {
                return (T)asset;
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return (T)(Object)LoadText(path);
            }
            return null;
        }

        static TextAsset LoadText(string path)
        {
            foreach (string extension in new string[] { ".xml", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }
    }
}
