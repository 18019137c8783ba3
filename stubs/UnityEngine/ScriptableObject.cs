// Stand-in for UnityEngine.ScriptableObject (data assets; loaded from JSON by Resources).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            // Unlike Unity, this stub calls no Awake or OnEnable on the new instance.
            return so;
        }
    }
}
