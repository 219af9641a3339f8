// Stand-in for Unity's Resources, TextAsset and ScriptableObject. Load reads the build output's Resources/ folder:
// TextAsset from .txt/.json/.csv/.bytes, a ScriptableObject from .json, art types as blank placeholders, anything else null
// unless a test registered an object under that path (StandIn.AddResource).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.InitSerializedFields(so);
            StandIn.CallByNameAny(so, "Awake");
            StandIn.CallByNameAny(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md" };
        internal static readonly HashSet<Type> artTypes = new HashSet<Type> { typeof(Sprite), typeof(Texture2D), typeof(AudioClip), typeof(Material) };
        internal static void ResetRegistry() => registry.Clear();
        internal static void Add(string path, Object obj) => registry[path] = obj;
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path, IEnumerable<string> extensions)
        {
            foreach (var ext in extensions)
            {
                var f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }
        static bool IsArt(Type t) => artTypes.Any(a => a.IsAssignableFrom(t) || t.IsAssignableFrom(a) && t != typeof(Object));

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (registry.TryGetValue(path, out var reg) && type.IsInstanceOfType(reg)) return reg;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                var f = FindFile(path, new[] { ".json", ".asset" });
                if (f == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var f = FindFile(path, textExtensions);
                if (f != null) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
                if (type == typeof(TextAsset)) return null;
            }
            // Art types come back as a blank object named after the path whether or not a file
            // exists. Unity's Resources.Load returns null when nothing is stored at the path.
            if (type != typeof(Object) && IsArt(type))
            {
                var art = (Object)Activator.CreateInstance(artTypes.First(a => type.IsAssignableFrom(a)), true);
                art.name = Path.GetFileName(path);
                return art;
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var list = registry.Where(kv => (kv.Key == path || kv.Key.StartsWith(path.TrimEnd('/') + "/")) && type.IsInstanceOfType(kv.Value)).Select(kv => kv.Value).ToList();
            var dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var rel = Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/');
                    var o = Load(rel, type);
                    if (o != null) list.Add(o);
                }
            return list.ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs and the request completes before LoadAsync returns. In Unity the
            // request finishes on a later frame, and isDone starts out false.
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }
    }
}
