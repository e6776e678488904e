// Stand-in for the Unity engine: Resources. There is no art and no binary prefab here:
//  - a prefab at Resources path P is the text file <base>/Resources/P.prefab (a description, format in
//    Description.cs); Load returns a template GameObject (inactive, in no scene, no Awake) that
//    Instantiate copies into a live object. The template's root is named after the file.
//  - a TextAsset is the file P.txt, P.bytes (or P.xml, P.json, P.csv, or the exact file P).
//  - art (Texture/Texture2D, AudioClip, Material, other non-Component asset types, and a Component type
//    whose name ends in "Atlas") asked for by type is a blank placeholder named after the path's last part.
//    Load(path) without a type gives the prefab, else the text, else a blank asset of the kind an (empty)
//    art file at that path is (P.ogg: AudioClip, P.png: Texture2D, P.mat: Material), else null.
// <base> is the directory of the UnityEngine assembly and the AppDomain base directory (both are tried).
// Paths are matched without regard to case. Loads are cached per path and type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv" };
        static readonly Dictionary<string, Type> s_ArtExtensions = new Dictionary<string, Type>
        {
            { ".ogg", typeof(AudioClip) }, { ".wav", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
            { ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".mat", typeof(Material) },
        };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = path.ToLowerInvariant() + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached)) return cached;
            var result = LoadUncached(path, type);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            bool wantComponent = typeof(Component).IsAssignableFrom(type);
            if (wantGo || wantComponent)
            {
                var go = LoadPrefab(path);
                if (go != null)
                {
                    if (wantGo) return go;
                    var c = go.GetComponent(type);
                    if (c != null) return c;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = FindTextFile(path);
                if (file != null) return new TextAsset(leaf, File.ReadAllBytes(file));
            }
            if (type == typeof(Object))
            {
                // no type asked: a blank asset of the kind an art file at that path is (Audio/Main_Bg.ogg)
                foreach (var art in s_ArtExtensions)
                    if (FindFile(path + art.Key) != null) return Placeholders.CreateAsset(art.Value, leaf);
            }
            if (wantGo || type == typeof(TextAsset) || type.IsAbstract) return null;
            if (wantComponent) return Placeholders.IsArtComponent(type) ? Placeholders.CreateArtComponent(type, leaf) : null;
            return Placeholders.CreateAsset(type, leaf);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        // ---- files ----

        static GameObject LoadPrefab(string path)
        {
            var file = FindFile(path + ".prefab");
            if (file == null) return null;
            string fileName = Path.GetFileNameWithoutExtension(file);
            return Description.BuildPrefab(File.ReadAllText(file), fileName, "Resources/" + path + ".prefab");
        }

        static string FindTextFile(string path)
        {
            foreach (var ext in s_TextExtensions)
            {
                var f = FindFile(path + ext);
                if (f != null) return f;
            }
            return FindFile(path);
        }

        internal static IEnumerable<string> Roots()
        {
            var seen = new HashSet<string>();
            var bases = new List<string>();
            try { bases.Add(Path.GetDirectoryName(typeof(Object).Assembly.Location)); } catch { }
            bases.Add(AppDomain.CurrentDomain.BaseDirectory);
            foreach (var b in bases)
            {
                if (string.IsNullOrEmpty(b) || !Directory.Exists(b)) continue;
                var full = Path.GetFullPath(b);
                if (!seen.Add(full)) continue;
                yield return full;
            }
        }

        // <root>/Resources/<relative>, each part matched without regard to case.
        internal static string FindFile(string relative)
        {
            foreach (var root in Roots())
            {
                var dir = FindEntry(root, "Resources", true);
                if (dir == null) continue;
                var parts = relative.Split('/');
                for (int i = 0; i < parts.Length && dir != null; i++)
                    dir = FindEntry(dir, parts[i], i < parts.Length - 1);
                if (dir != null) return dir;
            }
            return null;
        }

        static string FindEntry(string dir, string name, bool directory)
        {
            var exact = Path.Combine(dir, name);
            if (directory ? Directory.Exists(exact) : File.Exists(exact)) return exact;
            try
            {
                var entries = directory ? Directory.GetDirectories(dir) : Directory.GetFiles(dir);
                foreach (var e in entries)
                    if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return null;
        }
    }

    internal static class Placeholders
    {
        // NGUI's atlases are components on prefab assets
        internal static bool IsArtComponent(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Atlas");
        }

        // The component on a blank asset object (a template: in no scene, never awake).
        internal static Component CreateArtComponent(Type t, string name)
        {
            var holder = new GameObject(name);
            holder.m_IsTemplate = true;
            return Engine.AddComponent(holder, t);
        }

        // A blank asset of type t named name (Texture2D: 2x2; Material: with a blank 2x2 main texture).
        internal static Object CreateAsset(Type t, string name)
        {
            Object o;
            if (t == typeof(Texture2D)) o = new Texture2D(2, 2);
            else if (t == typeof(Material)) o = new Material { mainTexture = new Texture2D(2, 2) };
            else
            {
                try { o = (Object)Activator.CreateInstance(t, true); }
                catch (MissingMethodException)
                {
                    o = (Object)FormatterServices.GetUninitializedObject(t);
                    o.InitIdentity();
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                    return null;
                }
            }
            o.name = name;
            return o;
        }
    }
}
