// Stand-in for UnityEngine.Object (the engine is not shipped here): fake null once destroyed,
// Destroy at the end of the frame, Instantiate copying a GameObject tree with its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj is not null && !obj.destroyed) Engine.pendingDestroy.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Here a child object marks its whole root tree to be kept; Unity accepts only root
            // objects and logs a warning for any other.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

        // Copies the tree inactive, re-wires references that point inside the tree to the copies,
        // places it, then activates it as the original was (Awake/OnEnable run then).
        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo is null)
            {
                // A non-scene object is a shallow field copy here, so its reference-type fields
                // stay shared with the original; Unity builds the copy from the object's
                // serialized data.
                var asset = (Object)original.MemberwiseClone();
                asset.id = ++lastId; asset.destroyed = false; asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copies = new List<Component>();
            var root = CopyTree(srcGo, map, copies);
            root.name = srcGo.name + "(Clone)";
            foreach (var c in copies) Remap(c, map);
            var t = root.transform;
            if (pos.HasValue)
            {
                t.SetParent(parent, true);
                t.position = pos.Value; t.rotation = rot.Value;
            }
            else if (parent != null)
            {
                if (worldStays) { t.SetParent(parent, false); t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                else t.SetParent(parent, false);
            }
            root.SetActive(srcGo.activeSelf);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> copies)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            go.activeSelfFlag = false;
            map[src] = go; map[src.transform] = go.transform;
            var st = src.transform; var t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                // MemberwiseClone copies every field, private and non-serialized ones included;
                // Unity's Instantiate copies only serialized fields and leaves the others at the
                // values the new component gets when it is constructed.
                var copy = (Component)c.MemberwiseClone();
                copy.id = ++lastId; copy.destroyed = false; copy.go = go; copy.awoken = false;
                if (copy is MonoBehaviour mb) mb.ResetForClone();
                go.components.Add(copy);
                Engine.Register(copy);
                map[c] = copy; copies.Add(copy);
            }
            foreach (var child in st.children.ToArray())
            {
                var cg = CopyTree(child.gameObject, map, copies);
                cg.activeSelfFlag = child.gameObject.activeSelf;
                cg.transform.SetParent(t, false);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
        static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsOf(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v == null) continue;
                if (v is Delegate) { f.SetValue(c, null); continue; } // not serialized: a copy starts with no handlers
                var nv = RemapValue(v, map);
                if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
            }
        }

        static readonly MethodInfo CloneOf = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object RemapValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            var type = v.GetType();
            // Only [Serializable] classes from the assembly that holds this Object type are copied
            // by value, and only their direct Object fields are remapped, so lists and classes
            // nested in them stay shared; Unity copies serializable classes from any assembly, at
            // every depth.
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly == typeof(Object).Assembly && !(v is Delegate))
            {   // a [Serializable] class is serialized by value: the copy gets its own, pointing into the copy
                var own = CloneOf.Invoke(v, null);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(own) is Object fo && map.TryGetValue(fo, out var fm)) f.SetValue(own, fm);
                return own;
            }
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                if (arr.Rank == 1)
                    for (int i = 0; i < copy.Length; i++)
                        if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var me)) copy.SetValue(me, i);
                return copy;
            }
            var def = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
            if (def == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type, v);
                for (int i = 0; i < list.Count; i++)
                    if (list[i] != null) list[i] = RemapValue(list[i], map);
                return list;
            }
            if (def == typeof(Dictionary<,>) || def == typeof(HashSet<>)) return Activator.CreateInstance(type, v); // own copy, entries shared
            return v;
        }
    }
}
