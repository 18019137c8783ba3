// Stand-in for UnityEngine.Resources: loads ScriptableObjects from <path>.json, Sprites from <path>.png and AudioClips from <path>.wav under Resources.Root.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        // Non-Unity: the folder the assets are read from.
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            if (cache.TryGetValue((file, type), out var o) && o != null) return o;
            o = null;
            if (type.IsAssignableFrom(typeof(Sprite)) && File.Exists(file + ".png"))
            {
                var b = File.ReadAllBytes(file + ".png");
                // Only the width and height are read, big-endian from the PNG header at bytes 16
                // and 20; no pixels are loaded, unlike Unity.
                o = Sprite.Create(BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)), Path.GetFileName(file));
            }
            else if (type.IsAssignableFrom(typeof(AudioClip)) && File.Exists(file + ".wav"))
                o = new AudioClip { name = Path.GetFileName(file), length = WavLength(File.ReadAllBytes(file + ".wav")) };
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".json"))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(file);
                cache[(file, type)] = so;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                return so;
            }
            if (o != null) cache[(file, type)] = o;
            return o;
        }

        static float WavLength(byte[] b)
        {
            int byteRate = 0;
            for (int i = 12; i + 8 <= b.Length; )
            {
                string id = Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(b, i + 16);
                if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
                i += 8 + size + (size & 1);
            }
            return 1f;
        }
    }
}
