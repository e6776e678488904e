// Stand-in for the Unity engine: what Unity's serializer would do. Which fields are "serialized", the deep copy
// made by Instantiate (references inside the copied hierarchy remapped), and the filling of null serialized
// fields with blank placeholders when a scene or prefab is built from a description (see DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<string, List<FieldInfo>> s_Fields = new Dictionary<string, List<FieldInfo>>();

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
                   t == typeof(MonoBehaviour);
        }

        internal static bool IsFrameworkType(Type t)
        {
            if (t.Assembly == typeof(object).Assembly) return true;
            string n = t.Assembly.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard";
        }

        // Serialized fields: public or [SerializeField], not static/readonly/const/[NonSerialized], from the
        // most-derived class up to (not including) Object/Component/Behaviour/MonoBehaviour.
        // withEngine = false leaves out the fields declared by the engine's own classes.
        internal static List<FieldInfo> FieldsOf(Type type, bool withEngine)
        {
            string key = type.AssemblyQualifiedName + (withEngine ? "|e" : "|g");
            List<FieldInfo> list;
            lock (s_Fields)
                if (s_Fields.TryGetValue(key, out list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                if (!withEngine && t.Assembly == typeof(Object).Assembly) break;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializedType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            lock (s_Fields) s_Fields[key] = list;
            return list;
        }

        // A [Serializable] class of the game (not the framework's, not a delegate, not an engine Object).
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) &&
                   !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray &&
                   !t.ContainsGenericParameters && !IsFrameworkType(t);
        }

        internal static bool IsListType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (IsListType(t)) return t.GetGenericArguments()[0];
            return null;
        }

        // The types Unity 4 would store for a field.
        internal static bool IsSerializedType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || (t.IsSerializable && !IsFrameworkType(t));
            var et = ElementType(t);
            if (et != null) return ElementType(et) == null && IsSerializedType(et);
            return IsSerializableClass(t);
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }
    }

    sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();
        public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
    }

    // Object.Instantiate
    internal static class Cloner
    {
        const int MaxNesting = 7;

        internal static Object Instantiate(Object original)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcComp = original as Component;
            var srcGo = srcComp != null ? srcComp.gameObject : original as GameObject;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Engine.Suspend();
            try
            {
                root = CopyTree(srcGo, null, map, pairs);
                root.name = srcGo.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            }
            finally { Engine.Resume(); }
            if (srcComp == null) return root;
            object mapped;
            return map.TryGetValue(srcComp, out mapped) ? (Object)mapped : null;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocalFrom(src.transform);
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy;
                try { copy = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); continue; }
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                Engine.Attach(go, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform.m_Children.ToArray())
                if (!child.m_Destroyed) CopyTree(child.m_GameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int nesting)
        {
            foreach (var f in Serialization.FieldsOf(src.GetType(), true))
            {
                object v;
                if (TryCopy(f.GetValue(src), f.FieldType, map, nesting, out v)) f.SetValue(dst, v);
            }
        }

        static bool TryCopy(object value, Type declared, Dictionary<object, object> map, int nesting, out object copy)
        {
            copy = null;
            if (value == null) return true;
            var o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                object m;
                copy = map.TryGetValue(o, out m) ? m : o;
                return true;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) { copy = value; return true; }
            if (nesting >= MaxNesting) return false;
            var et = Serialization.ElementType(declared);
            if (declared.IsArray && et != null)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object item;
                    if (TryCopy(src.GetValue(i), et, map, nesting + 1, out item)) arr.SetValue(item, i);
                }
                copy = arr;
                return true;
            }
            if (et != null)
            {
                var list = (IList)Activator.CreateInstance(declared);
                foreach (var item in (IList)value)
                {
                    object c;
                    list.Add(TryCopy(item, et, map, nesting + 1, out c) ? c : null);
                }
                copy = list;
                return true;
            }
            if (Serialization.IsSerializableClass(t))
            {
                var inst = Serialization.NewInstance(t);
                CopyFields(value, inst, map, nesting + 1);
                copy = inst;
                return true;
            }
            return false;
        }
    }

    // Fills the null serialized fields of the objects of a scene or prefab being built (DESIGN.md
    // "Serialized fields"). Placeholder objects it makes get their own fields filled, up to MaxDepth levels.
// A Component type named *Atlas (NGUI's atlas, a prefab asset in Unity) counts as art: when none is in the
// hierarchy, the field gets a blank asset object outside it (as Resources gives).
    internal sealed class FieldFiller
    {
        const int MaxDepth = 4;
        const int MaxNesting = 5;

        readonly List<GameObject> m_Built = new List<GameObject>();
        readonly Dictionary<GameObject, int> m_Depth = new Dictionary<GameObject, int>();

        HashSet<string> m_SetNull;   // "<component id>.<field>" given null by the description

        internal static void Fill(IEnumerable<GameObject> roots, HashSet<string> setNull = null)
        {
            var f = new FieldFiller();
            f.m_SetNull = setNull ?? new HashSet<string>();
            foreach (var r in roots) f.AddTree(r, 0);
            for (int i = 0; i < f.m_Built.Count; i++)
            {
                var go = f.m_Built[i];
                if (go.m_Destroyed) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (!(c is Transform) && c.GetType().Assembly != typeof(Object).Assembly)
                        f.FillObject(c, go, f.m_Depth[go], 0);
            }
        }

        void AddTree(GameObject go, int depth)
        {
            m_Built.Add(go);
            m_Depth[go] = depth;
            foreach (var child in go.m_Transform.m_Children) AddTree(child.m_GameObject, depth);
        }

        void FillObject(object target, GameObject owner, int depth, int nesting)
        {
            foreach (var f in Serialization.FieldsOf(target.GetType(), false))
            {
                var ft = f.FieldType;
                var cur = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (Object.IsAlive(cur as Object) || m_SetNull.Contains((target is Object ? ((Object)target).GetInstanceID() : 0) + "." + f.Name)) continue;
                    var v = Resolve(ft, f.Name, owner, depth, false);
                    if (v != null) f.SetValue(target, v);
                    continue;
                }
                var et = Serialization.ElementType(ft);
                if (et != null)
                {
                    if (cur == null)
                    {
                        cur = ft.IsArray ? (object)Array.CreateInstance(et, 0) : Activator.CreateInstance(ft);
                        f.SetValue(target, cur);
                    }
                    var list = (IList)cur;
                    for (int i = 0; i < list.Count; i++)
                    {
                        var item = list[i];
                        if (typeof(Object).IsAssignableFrom(et))
                        {
                            if (Object.IsAlive(item as Object)) continue;
                            var v = Resolve(et, f.Name + i, owner, depth, true);
                            if (v != null) list[i] = v;
                        }
                        else if (Serialization.IsSerializableClass(et) && nesting < MaxNesting)
                        {
                            if (item == null) { item = Serialization.NewInstance(et); list[i] = item; }
                            FillObject(item, owner, depth, nesting + 1);
                        }
                    }
                    continue;
                }
                if (Serialization.IsSerializableClass(ft) && nesting < MaxNesting)
                {
                    if (cur == null) { cur = Serialization.NewInstance(ft); f.SetValue(target, cur); }
                    FillObject(cur, owner, depth, nesting + 1);
                }
            }
        }

        // The value for a null field (or array item) of type ft named name, on a component of owner.
        Object Resolve(Type ft, string name, GameObject owner, int depth, bool isItem)
        {
            if (ft == typeof(Object) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))
                return null;
            // a GameObject or Transform field: an object of that name below the owner, else a new child
            if (ft == typeof(GameObject))
            {
                var named = FindNamedBelow(owner, name, null);
                if (named != null) return named;
                return depth < MaxDepth ? NewChild(owner, name, depth) : null;
            }
            if (ft == typeof(Transform))
            {
                var named = FindNamedBelow(owner, name, null);
                if (named != null) return named.transform;
                return depth < MaxDepth ? NewChild(owner, name, depth).transform : null;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                var named = FindNamed(name, owner, ft);
                if (named != null) return named.GetComponent(ft);
                if (!isItem || ft.IsAbstract)
                {
                    for (var t = owner.m_Transform; t != null; t = t.m_Parent)
                    {
                        var c = t.m_GameObject.GetComponent(ft);
                        if (c != null) return c;
                    }
                    var below = FindBelow(owner, ft);
                    if (below != null) return below;
                    foreach (var go in m_Built)
                    {
                        if (go.m_Destroyed) continue;
                        var c = go.GetComponent(ft);
                        if (c != null) return c;
                    }
                }
                if (ft.IsAbstract) return null;
                if (Placeholders.IsArtComponent(ft)) return Placeholders.CreateArtComponent(ft, name);
                if (depth >= MaxDepth) return null;
                var child = NewChild(owner, name, depth);
                return Engine.AddComponent(child, ft);
            }
            // an asset (Texture, AudioClip, Material...): a blank one
            if (ft.IsAbstract) return null;
            return Placeholders.CreateAsset(ft, name);
        }

        GameObject FindNamed(string name, GameObject owner, Type type)
        {
            var found = FindNamedBelow(owner, name, type);
            if (found != null) return found;
            foreach (var go in m_Built)
                if (!go.m_Destroyed && Matches(go, name, type)) return go;
            return null;
        }

        static GameObject FindNamedBelow(GameObject go, string name, Type type)
        {
            foreach (var child in go.m_Transform.m_Children)
            {
                var g = child.m_GameObject;
                if (Matches(g, name, type)) return g;
                var deeper = FindNamedBelow(g, name, type);
                if (deeper != null) return deeper;
            }
            return null;
        }

        static Component FindBelow(GameObject go, Type type)
        {
            foreach (var child in go.m_Transform.m_Children)
            {
                var c = child.m_GameObject.GetComponent(type) ?? FindBelow(child.m_GameObject, type);
                if (c != null) return c;
            }
            return null;
        }

        static bool Matches(GameObject go, string name, Type type)
        {
            return string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase) && (type == null || go.GetComponent(type) != null);
        }

        GameObject NewChild(GameObject owner, string name, int depth)
        {
            var go = new GameObject(name);
            go.m_Transform.m_Parent = owner.m_Transform;
            owner.m_Transform.m_Children.Add(go.m_Transform);
            m_Built.Add(go);
            m_Depth[go] = depth + 1;
            return go;
        }
    }
}
