// Stand-in for UnityEngine.Object: names, "destroyed equals null", Instantiate (hierarchy clone with remapped references), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static void Destroy(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyObject(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>
        /// Only components attached to GameObjects are searched, so asking for GameObject itself
        /// yields an empty array, whereas Unity's FindObjectsOfType also returns the loaded
        /// GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) =>
            Engine.AllObjects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToArray();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, typeof(Object), map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var root = CloneTree(srcGo, map);
            root._name = srcGo._name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c)
                    CopyFields(c, pair.Value, StopType(c), map);
            var src = srcGo.transform;
            var rt = root.transform;
            if (worldPositionStays || parent == null) { rt.localPosition = src.position; rt.localRotation = src.rotation; rt.localScale = src.lossyScale; }
            if (parent != null) rt.Attach(parent, worldPositionStays);
            Engine.Refresh(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src._name, src.transform.GetType(), false);
            map[src] = go;
            go.tag = src.tag;
            go.activeSelf0 = src.activeSelf0;
            var t = go.transform;
            map[src.transform] = t;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).enabled0 = b.enabled0;
                go.components.Add(nc);
                map[c] = nc;
                if (nc is MonoBehaviour m) Engine.behaviours.Add(m);
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map).transform.Attach(t, false);
            return go;
        }

        static Type StopType(Component c) => c is Transform ? typeof(Transform) : c is MonoBehaviour ? typeof(MonoBehaviour) : c is Behaviour ? typeof(Behaviour) : typeof(Component);

        /// <summary>
        /// Every instance field below the stop type is copied, private and [NonSerialized] ones
        /// included, whereas Unity's Instantiate copies only serialized fields and leaves the rest
        /// at their initial values.
        /// </summary>
        static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        // [Serializable] (on the class or a base) and UnityEvents are copied like Unity's serialized data.
        static bool Serialized(Type t)
        {
            for (; t != null && t.Assembly != typeof(object).Assembly; t = t.BaseType)
                if (t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        // Objects inside the cloned hierarchy map to their clones; collections and [Serializable] classes are copied; the rest is shared.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Object) return v;
            // Delegates are carried into the clone with any target inside the hierarchy swapped
            // for its copy; Unity does not serialize plain C# delegates, so it does not copy them
            // on Instantiate.
            if (v is Delegate d)
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target != null && map.TryGetValue(x.Target, out var nt)
                    ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (v is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(type);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return nd;
            }
            // An instance of a class without [Serializable] is shared by the original and the
            // clone here, while Unity would leave that field at the clone's own initial value.
            if (!Serialized(type)) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            CopyFields(v, copy, typeof(object), map);
            return copy;
        }
    }
}
