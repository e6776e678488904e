// Stand-in for the Unity engine: builds scenes and prefabs from a small text description (there are no
// binary scene or prefab files). The same format serves Host.RegisterScene and Resources/<path>.prefab.
//
// FORMAT
//   One object per line; a child is indented deeper than its parent (2 spaces per level; a tab counts as 2).
//   Blank lines and lines starting with # or // are ignored.
//
//     <name> [:] [<Component> ...] [inactive] [<key>=<value> ...]
//
//   <name>        the GameObject's name (in double quotes if it has spaces).
//   <Component>   a component type by simple name (global namespace or UnityEngine), e.g. UILabel, BoxCollider.
//                 A type is added once.
//   inactive      the object starts with SetActive(false).
//   tag="T"       the GameObject's tag; layer=N its layer.
//   Comp.member=v sets a field or property of the first component whose type (or a base type) is named Comp
//                 ("GameObject.tag" and "Transform.localPosition" work too).
//   member=v      sets it on the first component that has such a field or settable property.
//   Values:  "text" (escapes \" \\ \n \t)  |  12  -3.5  |  true false  |  null (a field set to null stays empty,
//            as None in the inspector; it gets no placeholder)
//            an enum member: Center, UIWidget.Pivot.Center, or flags A|B
//            a static property of the field's type: red (Color.red), one (Vector3.one)
//            (x, y) (x, y, z) (x, y, z, w): a struct built by its constructor (Vector2/3/4, Color...);
//                 for a Quaternion (x, y, z) are Euler angles
//            (member=v, ...): an item of a [Serializable] class with these members set, e.g. (name="a")
//            @Root/child/sub: the object at that path (the first part names a root of this description) or, for a
//                 component-typed field, its component of that type; @"UI Root/Camera" if a name has spaces
//            @Root/child:Method: for a value that calls a method (an EventDelegate), built by its
//                 (MonoBehaviour target, string method) constructor with the object's script that has the method;
//                 @Root/child:Method(@Root/a, @Root/b:name) with the inspector's arguments: an object, or its field
//            res:Prefabs/Foo: Resources.Load("Prefabs/Foo", <field type>)
//            [N]: an array or list of length N (items kept, the rest null, then filled)
//            {v1, v2, ...}: an array or list with these items
//   After the values are set, null serialized fields are filled with placeholders (Serialization.cs).
//
// EXAMPLE
//   AlertDialog : UIPanel
//     Dialog : ClickOutSideMonitor
//       label_msg : UILabel text="hello"
//       btn_positive : BoxCollider UIEventListener
//         btn_text : UILabel text="OK"
//       btn_negative : BoxCollider UIEventListener inactive
//   Camera : Camera UICamera tag="MainCamera" Transform.localPosition=(0, 0, -1)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal sealed class Description
    {
        sealed class Node
        {
            public string name;
            public int line;
            public int indent;
            public readonly List<string> components = new List<string>();
            public bool inactive;
            public readonly List<string[]> sets = new List<string[]>();   // { target or null, member, value }
            public readonly List<Node> children = new List<Node>();
            public GameObject go;
        }

        readonly string m_Source;
        readonly List<Node> m_Roots = new List<Node>();
        readonly HashSet<string> m_SetNull = new HashSet<string>();   // fields given null: left empty, as None

        Description(string source) { m_Source = source; }

        void Error(int line, string message)
        {
            Debug.LogError(m_Source + ":" + line + ": " + message);
        }

        // ---- entry points ----

        // Builds a scene: live root objects, awake once the whole scene is built.
        internal static List<GameObject> BuildScene(string text, string source)
        {
            var d = new Description(source);
            d.Parse(text);
            var roots = d.Build(false, null);
            foreach (var go in roots) Engine.Refresh(go);
            return roots;
        }

        // Builds a prefab: one template root (inactive, in no scene), named rootName.
        internal static GameObject BuildPrefab(string text, string rootName, string source)
        {
            var d = new Description(source);
            d.Parse(text);
            if (d.m_Roots.Count == 0) { d.Error(1, "the prefab describes no object"); return null; }
            if (d.m_Roots.Count > 1) d.Error(d.m_Roots[1].line, "a prefab has one root; the other roots are ignored");
            d.m_Roots.RemoveRange(1, d.m_Roots.Count - 1);
            var roots = d.Build(true, rootName);
            return roots.Count > 0 ? roots[0] : null;
        }

        // ---- parsing ----

        void Parse(string text)
        {
            var stack = new List<Node>();
            var lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string raw = lines[i];
                int indent = 0, p = 0;
                while (p < raw.Length && (raw[p] == ' ' || raw[p] == '\t')) { indent += raw[p] == '\t' ? 2 : 1; p++; }
                string body = raw.Substring(p).TrimEnd();
                if (body.Length == 0 || body.StartsWith("#") || body.StartsWith("//")) continue;
                var node = ParseLine(body, i + 1);
                if (node == null) continue;
                node.indent = indent;
                while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                if (stack.Count == 0) m_Roots.Add(node);
                else stack[stack.Count - 1].children.Add(node);
                stack.Add(node);
            }
        }

        Node ParseLine(string body, int line)
        {
            List<string> tokens;
            try { tokens = Tokenize(body); }
            catch (FormatException e) { Error(line, e.Message); return null; }
            if (tokens.Count == 0) return null;
            var node = new Node { line = line };
            string first = tokens[0];
            if (first.EndsWith(":") && first.Length > 1 && !first.StartsWith("\"")) first = first.Substring(0, first.Length - 1);
            if (first.StartsWith("\"")) first = Unquote(first);
            else if (first.Contains("=")) { Error(line, "a line starts with the object's name"); return null; }
            node.name = first;
            for (int i = 1; i < tokens.Count; i++)
            {
                string tok = tokens[i];
                if (tok == ":") continue;
                if (tok.StartsWith(":")) tok = tok.Substring(1);
                if (tok == "inactive") { node.inactive = true; continue; }
                int eq = IndexOfTopLevel(tok, '=');
                if (eq > 0)
                {
                    string key = tok.Substring(0, eq), value = tok.Substring(eq + 1);
                    int dot = key.LastIndexOf('.');
                    node.sets.Add(dot > 0
                        ? new[] { key.Substring(0, dot), key.Substring(dot + 1), value }
                        : new[] { null, key, value });
                    continue;
                }
                node.components.Add(tok);
            }
            return node;
        }

        // Splits on blanks outside quotes and brackets.
        static List<string> Tokenize(string s)
        {
            var tokens = new List<string>();
            var cur = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted)
                {
                    cur.Append(c);
                    if (c == '\\' && i + 1 < s.Length) { cur.Append(s[++i]); continue; }
                    if (c == '"') quoted = false;
                    continue;
                }
                if (c == '"') { quoted = true; cur.Append(c); continue; }
                if (c == '(' || c == '[' || c == '{') depth++;
                if (c == ')' || c == ']' || c == '}') depth--;
                if (char.IsWhiteSpace(c) && depth <= 0)
                {
                    if (cur.Length > 0) { tokens.Add(cur.ToString()); cur.Length = 0; }
                    continue;
                }
                cur.Append(c);
            }
            if (quoted) throw new FormatException("a string is not closed");
            if (cur.Length > 0) tokens.Add(cur.ToString());
            return tokens;
        }

        static int IndexOfTopLevel(string s, char what)
        {
            bool quoted = false;
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted) { if (c == '\\') i++; else if (c == '"') quoted = false; continue; }
                if (c == '"') quoted = true;
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (c == what && depth == 0) return i;
            }
            return -1;
        }

        static List<string> SplitList(string inner)
        {
            var parts = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false;
            int depth = 0;
            for (int i = 0; i < inner.Length; i++)
            {
                char c = inner[i];
                if (quoted)
                {
                    cur.Append(c);
                    if (c == '\\' && i + 1 < inner.Length) { cur.Append(inner[++i]); continue; }
                    if (c == '"') quoted = false;
                    continue;
                }
                if (c == '"') quoted = true;
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (c == ',' && depth == 0) { parts.Add(cur.ToString().Trim()); cur.Length = 0; continue; }
                cur.Append(c);
            }
            if (cur.ToString().Trim().Length > 0 || parts.Count > 0) parts.Add(cur.ToString().Trim());
            return parts;
        }

        static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') throw new FormatException("bad string " + s);
            var sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length - 1)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        // ---- building ----

        List<GameObject> Build(bool template, string rootName)
        {
            var result = new List<GameObject>();
            Engine.Suspend();
            try
            {
                foreach (var r in m_Roots)
                {
                    var go = Create(r, null, template);
                    if (rootName != null) go.name = rootName;
                    result.Add(go);
                }
                foreach (var r in m_Roots) ApplyValues(r);
                FieldFiller.Fill(result, m_SetNull);
            }
            finally { Engine.Resume(); }
            return result;
        }

        GameObject Create(Node node, GameObject parent, bool template)
        {
            var go = new GameObject(node.name);
            node.go = go;
            if (template && parent == null) go.m_IsTemplate = true;
            go.m_ActiveSelf = !node.inactive;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
            }
            foreach (var typeName in node.components)
            {
                var t = TypeIndex.FindComponentType(typeName);
                if (t == null) { Error(node.line, "no component type named '" + typeName + "'"); continue; }
                if (t.IsAbstract) { Error(node.line, "'" + typeName + "' is abstract"); continue; }
                // A type already on the object is not added again, so naming it twice gives one
                // component. A Unity GameObject can hold several components of one type, such as
                // two BoxColliders.
                bool present = false;
                foreach (var c in go.m_Components) if (c.GetType() == t) present = true;
                if (!present) Engine.AddComponent(go, t);
            }
            foreach (var child in node.children) Create(child, go, template);
            return go;
        }

        void ApplyValues(Node node)
        {
            foreach (var set in node.sets)
            {
                try { Apply(node, set[0], set[1], set[2]); }
                catch (Exception e)
                {
                    if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    Error(node.line, (set[0] != null ? set[0] + "." : "") + set[1] + ": " + e.Message);
                }
            }
            foreach (var child in node.children) ApplyValues(child);
        }

        void Apply(Node node, string target, string member, string value)
        {
            var go = node.go;
            if ((target == null || target == "GameObject") && (member == "tag" || member == "layer"))
            {
                if (member == "tag") go.tag = (string)Convert(value, typeof(string), null);
                else go.layer = (int)Convert(value, typeof(int), null);
                return;
            }
            if (target == "GameObject") throw new FormatException("only tag and layer can be set on the GameObject");
            foreach (var c in go.m_Components.ToArray())
            {
                if (target != null && !TypeNamed(c.GetType(), target)) continue;
                var m = Member.Find(c.GetType(), member);
                if (m == null)
                {
                    if (target != null) throw new FormatException(c.GetType().Name + " has no settable '" + member + "'");
                    continue;
                }
                m.Set(c, Convert(value, m.Type, m.Get(c)));
                if (value == "null") m_SetNull.Add(c.GetInstanceID() + "." + member);
                return;
            }
            throw new FormatException(target != null ? "the object has no component " + target : "no component has a settable '" + member + "'");
        }

        static bool TypeNamed(Type t, string name)
        {
            for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
            return false;
        }

        // ---- values ----

        object Convert(string token, Type type, object current)
        {
            if (token == "null") return null;
            if (token.StartsWith("\""))
            {
                string s = Unquote(token);
                if (type == typeof(string) || type == typeof(object)) return s;
                if (type == typeof(char)) return s.Length > 0 ? s[0] : '\0';
                return Convert(s, type, current);
            }
            if (token.StartsWith("@"))
            {
                string path = PathOf(token.Substring(1));
                int colon = path.LastIndexOf(':', path.IndexOf('(') < 0 ? path.Length - 1 : path.IndexOf('('));
                if (colon > 0 && !typeof(Object).IsAssignableFrom(type)) return Call(path.Substring(0, colon), path.Substring(colon + 1), type);
                return Reference(path, type);
            }
            if (token.StartsWith("res:"))
            {
                string path = PathOf(token.Substring(4));
                var asset = Resources.Load(path, typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
                if (asset == null) throw new FormatException("Resources has nothing at " + path);
                return asset;
            }
            var et = Serialization.ElementType(type);
            if (token.StartsWith("[") && token.EndsWith("]"))
            {
                if (et == null) throw new FormatException("[N] needs an array or a list");
                int n = int.Parse(token.Substring(1, token.Length - 2).Trim(), CultureInfo.InvariantCulture);
                var items = new List<object>();
                var old = current as IList;
                for (int i = 0; i < n; i++) items.Add(old != null && i < old.Count ? old[i] : null);
                return MakeList(type, et, items);
            }
            if (token.StartsWith("{") && token.EndsWith("}"))
            {
                if (et == null) throw new FormatException("{...} needs an array or a list");
                var items = new List<object>();
                foreach (var part in SplitList(token.Substring(1, token.Length - 2))) items.Add(Convert(part, et, null));
                return MakeList(type, et, items);
            }
            if (token.StartsWith("(") && token.EndsWith(")")) return Construct(type, SplitList(token.Substring(1, token.Length - 2)));
            if (type == typeof(string)) return token;
            if (type == typeof(bool))
            {
                if (token == "true") return true;
                if (token == "false") return false;
                throw new FormatException("not a bool: " + token);
            }
            if (type.IsEnum)
            {
                long n;
                if (long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return Enum.ToObject(type, n);
                var names = new List<string>();
                foreach (var part in token.Split('|')) names.Add(part.Substring(part.LastIndexOf('.') + 1).Trim());
                return Enum.Parse(type, string.Join(",", names.ToArray()), true);
            }
            if (IsNumber(type) || type == typeof(object))
            {
                string num = token.EndsWith("f") || token.EndsWith("F") ? token.Substring(0, token.Length - 1) : token;
                if (type == typeof(object)) return double.Parse(num, CultureInfo.InvariantCulture);
                if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                    return System.Convert.ChangeType(double.Parse(num, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                long l;
                if (long.TryParse(num, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                    return System.Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(Math.Round(double.Parse(num, CultureInfo.InvariantCulture)), type, CultureInfo.InvariantCulture);
            }
            var named = StaticValue(type, token);
            if (named != null) return named;
            throw new FormatException("cannot read '" + token + "' as " + type.Name);
        }

        // a path after @ or res:, in double quotes if it has spaces
        static string PathOf(string s) { return s.StartsWith("\"") ? Unquote(s) : s; }

        static bool IsNumber(Type t)
        {
            return t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(long) || t == typeof(short) ||
                   t == typeof(byte) || t == typeof(sbyte) || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) ||
                   t == typeof(decimal);
        }

        static object StaticValue(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var p = type.GetProperty(name, flags);
            if (p != null && p.PropertyType == type && p.GetIndexParameters().Length == 0) return p.GetValue(null, null);
            var f = type.GetField(name, flags);
            if (f != null && f.FieldType == type) return f.GetValue(null);
            return null;
        }

        object Construct(Type type, List<string> parts)
        {
            if (type == typeof(Quaternion) && parts.Count == 3)
                return Quaternion.Euler(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]));
            if (Serialization.IsSerializableClass(type) && parts.TrueForAll(part => part.Contains("=")))
            {
                // (member=v, ...): a [Serializable] class item with these members set
                var item = Serialization.NewInstance(type);
                foreach (var part in parts)
                {
                    int eq = part.IndexOf('=');
                    var m = Member.Find(type, part.Substring(0, eq).Trim());
                    if (m == null) throw new FormatException(type.Name + " has no member " + part.Substring(0, eq));
                    m.Set(item, Convert(part.Substring(eq + 1).Trim(), m.Type, m.Get(item)));
                }
                return item;
            }
            foreach (var ctor in type.GetConstructors())
            {
                var ps = ctor.GetParameters();
                if (ps.Length != parts.Count) continue;
                bool numeric = true;
                foreach (var p in ps) if (!IsNumber(p.ParameterType)) numeric = false;
                if (!numeric) continue;
                var args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) args[i] = Convert(parts[i], ps[i].ParameterType, null);
                return ctor.Invoke(args);
            }
            throw new FormatException(type.Name + " has no constructor taking " + parts.Count + " numbers");
        }

        static float ParseFloat(string s)
        {
            if (s.EndsWith("f") || s.EndsWith("F")) s = s.Substring(0, s.Length - 1);
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static object MakeList(Type type, Type et, List<object> items)
        {
            if (type.IsArray)
            {
                var arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (var item in items) list.Add(item ?? (et.IsValueType ? Activator.CreateInstance(et) : null));
            return list;
        }

        object Reference(string path, Type type)
        {
            var go = FindPath(path);
            if (go == null) throw new FormatException("no object at @" + path);
            if (type == typeof(GameObject) || type == typeof(Object) || type == typeof(object)) return go;
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                var c = go.GetComponent(type);
                if (c == null) throw new FormatException("@" + path + " has no " + type.Name);
                return c;
            }
            throw new FormatException("a reference cannot be stored in a " + type.Name);
        }

        // @path:Method, a value that calls a method (NGUI's EventDelegate in a button's onClick): built by the
        // type's (MonoBehaviour target, string method) constructor, the target being the object's script that has it.
        // @path:Method(@arg, @arg:field): with the inspector's arguments (Parameter(Object obj, string field) items in
        // its mParameters): the object at each path, as the method's parameter type asks, or that object's (or its
        // component's) field.
        object Call(string path, string method, Type type)
        {
            var go = FindPath(path);
            if (go == null) throw new FormatException("no object at @" + path);
            int open = method.IndexOf('(');
            var args = open < 0 ? null : SplitList(method.Substring(open + 1, method.Length - open - 2));
            if (open >= 0) method = method.Substring(0, open);
            foreach (var c in go.GetComponents<MonoBehaviour>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != method || args != null && m.GetParameters().Length != args.Count) continue;
                    var call = Activator.CreateInstance(type, c, method);
                    if (args == null) return call;
                    var pt = type.GetNestedType("Parameter");
                    var items = Array.CreateInstance(pt, args.Count);
                    for (int i = 0; i < args.Count; i++)
                    {
                        string arg = PathOf(args[i].Substring(1));
                        int colon = arg.LastIndexOf(':');
                        var obj = colon > 0 ? Reference(arg.Substring(0, colon), typeof(GameObject)) : Reference(arg, m.GetParameters()[i].ParameterType);
                        // a field the object lacks is its component's (e.g. an input's value)
                        if (colon > 0 && Member.Find(typeof(GameObject), arg.Substring(colon + 1)) == null)
                            foreach (var co in ((GameObject)obj).GetComponents<Component>())
                                if (Member.Find(co.GetType(), arg.Substring(colon + 1)) != null) { obj = co; break; }
                        items.SetValue(Activator.CreateInstance(pt, obj, colon > 0 ? arg.Substring(colon + 1) : null), i);
                    }
                    Member.Find(type, "mParameters").Set(call, items);
                    return call;
                }
            throw new FormatException("@" + path + " has no script with a method " + method);
        }

        GameObject FindPath(string path)
        {
            var parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (var r in m_Roots)
            {
                if (r.go == null || r.go.name != parts[0] && r.name != parts[0]) continue;
                if (parts.Length == 1) return r.go;
                var t = r.go.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        // A settable field or property found by name (exact case first) on a type or its bases.
        sealed class Member
        {
            public Type Type;
            FieldInfo m_Field;
            PropertyInfo m_Property;

            public object Get(object target)
            {
                try { return m_Field != null ? m_Field.GetValue(target) : (m_Property.CanRead ? m_Property.GetValue(target, null) : null); }
                catch { return null; }
            }

            public void Set(object target, object value)
            {
                if (m_Field != null) m_Field.SetValue(target, value);
                else m_Property.SetValue(target, value, null);
            }

            public static Member Find(Type type, string name)
            {
                return Find(type, name, StringComparison.Ordinal) ?? Find(type, name, StringComparison.OrdinalIgnoreCase);
            }

            static Member Find(Type type, string name, StringComparison cmp)
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var p in t.GetProperties(flags))
                        if (string.Equals(p.Name, name, cmp) && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod(true) != null)
                            return new Member { Type = p.PropertyType, m_Property = p };
                    foreach (var f in t.GetFields(flags))
                        if (string.Equals(f.Name, name, cmp) && !f.IsInitOnly && !f.IsLiteral)
                            return new Member { Type = f.FieldType, m_Field = f };
                }
                return null;
            }
        }
    }
}
