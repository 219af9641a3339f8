// Stand-in for Unity's serializer: fills serialized fields as Unity does on creation, clones objects for Instantiate,
// and JsonUtility (Newtonsoft.Json with Unity's rules: public and [SerializeField] fields, no properties).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && !f.IsDefined(typeof(SerializeReference))) return false;
            var ft = f.FieldType;
            if (ft.IsArray && ft.GetArrayRank() > 1) return false; // Unity does not serialize multidimensional arrays
            return !typeof(Delegate).IsAssignableFrom(ft) && !ft.IsPointer && !f.Name.Contains("k__BackingField") || f.IsDefined(typeof(SerializeField));
        }
        static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
               && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null
               && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Null strings become "", lists and arrays empty, [Serializable] classes and UnityEvents new instances.</summary>
        internal static void InitSerializedFields(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsList(ft)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft) && !f.IsDefined(typeof(SerializeReference)))
                    {
                        var inst = Activator.CreateInstance(ft);
                        InitSerializedFields(inst, depth + 1);
                        f.SetValue(target, inst);
                    }
                }
                else if (IsSerializableClass(ft) && depth < 7) InitSerializedFields(v, depth + 1);
            }
        }

        /// <summary>Copies a serialized value; Unity objects are mapped through the clone map (objects outside stay as they are).</summary>
        internal static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth = 0)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
            if (t.IsArray)
            {
                var src = (Array)v;
                var dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return dst;
            }
            if (IsList(t))
            {
                var dst = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) dst.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth + 1));
                return dst;
            }
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute))) return v;
            if (!t.IsValueType && (!t.IsDefined(typeof(SerializableAttribute)) || t.GetConstructor(Type.EmptyTypes) == null)) return v;
            var copy = t.IsValueType ? v : Activator.CreateInstance(t);
            foreach (var f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool was = StandIn.creatingAssets;
            StandIn.creatingAssets = true; // no lifecycle until the whole copy is built
            GameObject clone;
            try { clone = CloneTree(srcGo, map); }
            finally { StandIn.creatingAssets = was; }
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform)) Serializer.CopyFields(sc, pair.Value, map);
                else if (pair.Key is Transform st && pair.Value is RectTransform dr && st is RectTransform sr)
                { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
            clone.name = srcGo.name + "(Clone)";
            foreach (var g in map.Values.OfType<GameObject>()) g.isAsset = StandIn.creatingAssets;
            var t = clone.transform;
            t.localPosition = srcGo.transform.localPosition; t.localRotation = srcGo.transform.localRotation; t.localScale = srcGo.transform.localScale;
            if (parent != null)
            {
                if (worldStays) { var p = srcGo.transform.position; var r = srcGo.transform.rotation; t.SetParentInternal(parent); t.position = p; t.rotation = r; }
                else t.SetParentInternal(parent);
                if (parent.gameObject.dontDestroyOnLoad) clone.dontDestroyOnLoad = true;
            }
            if (clone.activeInHierarchy && !clone.isAsset) StandIn.ActivationChanged(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfFlag = src.activeSelfFlag;
            go.tag = src.tag; go.layer = src.layer;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.transform] = go.transform;
            var st = src.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
            }
            foreach (Transform child in st.Children.ToArray())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParentInternal(dt);
            }
            return go;
        }
    }

    public static class JsonUtility
    {
        sealed class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => Serializer.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().Reverse().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (typeof(Object).IsAssignableFrom(objectType)) c.DefaultCreator = () => throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + objectType.Name + ".'");
                return c;
            }
        }
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var obj = JsonConvert.DeserializeObject(json, type, Settings);
            if (obj != null && !(obj is Object)) Serializer.InitSerializedFields(obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
            Serializer.InitSerializedFields(objectToOverwrite);
        }
    }
}
