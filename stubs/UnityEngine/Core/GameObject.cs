// Stand-in for UnityEngine.GameObject (components, activation with life-cycle messages, tags, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf0 = true;
        Transform _transform;

        public GameObject(string name, params Type[] components) : this(name, components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), false)
        {
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool unused)
        {
            _name = name;
            _transform = (Transform)Activator.CreateInstance(transformType, true);
            _transform.gameObject = this;
            this.components.Add(_transform);
            Engine.roots.Add(_transform);
        }

        public Transform transform => _transform;
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any string works as a tag here; Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public bool activeInHierarchy => activeSelf0 && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf0 == value) return;
            activeSelf0 = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform nt)
            {
                var old = _transform;
                nt.localPosition = old.localPosition; nt.localRotation = old.localRotation; nt.localScale = old.localScale;
                nt.parent0 = old.parent0;
                var sib = old.Siblings;
                sib[sib.IndexOf(old)] = nt;
                nt.children.AddRange(old.children);
                foreach (var ch in nt.children) ch.parent0 = nt;
                components[0] = _transform = nt;
                old.destroyed = true;
                return nt;
            }
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                Engine.behaviours.Add(m);
                Engine.RefreshBehaviour(m);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !((Object)(object)c).destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var ch in go._transform.children) Collect(ch.gameObject, list, includeInactive);
        }

        public void SendMessage(string methodName)
        {
            // Here, every MonoBehaviour gets the message even when the object is inactive, and a
            // missing receiver stays silent; Unity sends nothing to inactive objects and by
            // default logs an error when no component has the method.
            foreach (var m in GetComponents<MonoBehaviour>()) Engine.Send(m, methodName);
        }
    }
}
