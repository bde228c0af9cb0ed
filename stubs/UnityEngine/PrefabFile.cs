// Stands in for Unity's prefab assets: reads the plain prefab text format into a GameObject tree.
// One object or component per line, 2 spaces of indentation per level, "# comment", a leading "!" marks an inactive object.
// Component lines ": Type key=value key=\"quoted\" list=[a, b]"; ": GameObject tag=… layer=…" sets the object's own values.
// Values: numbers, bools, enum names ("A|B" for flags), vectors/quaternions (euler) "x,y,z", colours "r,g,b,a" or #RRGGBB(AA),
// "@path" (a reference inside the prefab, "@." the root), asset addresses for asset-typed members, and lists "[a, b]"
// (vector items in a list are written "(x,y,z)"). Keys may be dotted ("padding.left=4") to reach a member's member, and
// a number is an item of a list ("AnimGos.0.animName=idle"). An address ending ".renderTexture" is a RenderTexture asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class PrefabFile
    {
        // Builds scene objects (Awake/OnEnable run) from prefab text; tests use it to set up scenes.
        public static GameObject Parse(string text)
        {
            var root = Build(text, "text");
            root.AttachToScene();
            return root;
        }
        // Reads a prefab file as an asset: not in the scene, no life cycle; Instantiate clones it.
        public static GameObject Load(string path) => Build(File.ReadAllText(path, Encoding.UTF8), path);

        sealed class Pending { public object target; public List<(string key, string value, bool quoted)> values; public int line; }

        internal static GameObject Build(string text, string source)
        {
            GameObject root = null;
            var stack = new List<GameObject>();
            var pending = new List<Pending>();
            var lines = text.Replace("\r", "").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                var raw = lines[n];
                var body = raw.Trim();
                if (body.Length == 0 || body.StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                try
                {
                    if (body.StartsWith(":"))
                    {
                        if (depth < 1 || depth > stack.Count) throw new FormatException("component line without an object");
                        var owner = stack[depth - 1];
                        var tokens = Tokenize(body.Substring(1).Trim());
                        var typeName = tokens[0].value;
                        object target = typeName == "GameObject" ? owner
                            : typeName == "Transform" ? owner.transform
                            : (object)owner.AddComponent(TypeNames.Component(typeName));
                        if (tokens.Count > 1) pending.Add(new Pending { target = target, values = tokens.Skip(1).ToList(), line = n + 1 });
                        continue;
                    }
                    if (depth > stack.Count || (depth == 0 && root != null)) throw new FormatException("bad indentation");
                    bool inactive = body.StartsWith("!");
                    var go = new GameObject(inactive ? body.Substring(1) : body, true);
                    if (inactive) go.SetActiveRaw(false);
                    if (depth == 0) root = go;
                    else { go.transform.parentInternal = stack[depth - 1].transform; stack[depth - 1].transform.children.Add(go.transform); }
                    stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(go);
                }
                catch (Exception e) { throw new FormatException(source + ":" + (n + 1) + ": " + e.Message, e); }
            }
            if (root == null) throw new FormatException(source + ": no object");
            foreach (var p in pending)
                foreach (var (key, value, quoted) in p.values)
                {
                    try { SetMember(p.target, key.Split('.'), 0, value, quoted, root); }
                    catch (Exception e) { throw new FormatException(source + ":" + p.line + ": " + key + ": " + e.Message, e); }
                }
            return root;
        }

        // "Type k=v k=\"q\" k=[a, b]" → [(Type), (k, v, quoted)…]
        static List<(string key, string value, bool quoted)> Tokenize(string s)
        {
            var list = new List<(string, string, bool)>();
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                if (i >= s.Length) break;
                int start = i;
                while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '=') i++;
                var key = s.Substring(start, i - start);
                if (i >= s.Length || s[i] != '=') { list.Add((key, key, false)); continue; }
                i++;
                if (i < s.Length && s[i] == '"') { list.Add((key, ReadQuoted(s, ref i), true)); continue; }
                start = i;
                int depth = 0; bool q = false;
                while (i < s.Length && (q || depth > 0 || !char.IsWhiteSpace(s[i])))
                {
                    if (s[i] == '"' && s[i - 1] != '\\') q = !q;
                    else if (!q && (s[i] == '[' || s[i] == '(')) depth++;
                    else if (!q && (s[i] == ']' || s[i] == ')')) depth--;
                    i++;
                }
                list.Add((key, s.Substring(start, i - start), false));
            }
            return list;
        }
        static string ReadQuoted(string s, ref int i)
        {
            var sb = new StringBuilder();
            for (i++; i < s.Length && s[i] != '"'; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 'n' ? '\n' : s[i] == 't' ? '\t' : s[i]); }
                else sb.Append(s[i]);
            }
            i++;
            return sb.ToString();
        }

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Sets the member at path[idx..] and returns target (a new array when an index grows one). A number in the path is
        // an item of a list or array ("AnimGos.0.animName=idle"), made when missing.
        static object SetMember(object target, string[] path, int idx, string value, bool quoted, GameObject root)
        {
            var type = target.GetType();
            var name = path[idx];
            bool last = idx == path.Length - 1;
            if (target is IList list && int.TryParse(name, out int index))
            {
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                if (type.IsArray && index >= list.Count) { var grown = Array.CreateInstance(et, index + 1); ((Array)target).CopyTo(grown, 0); target = list = grown; }
                while (list.Count <= index) list.Add(et.IsValueType ? New(et) : null);
                list[index] = last ? Convert(value, et, quoted, root) : SetMember(list[index] ?? New(et), path, idx + 1, value, quoted, root);
                return target;
            }
            var prop = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
            FieldInfo field = null;
            for (var t = type; field == null && t != null; t = t.BaseType) field = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (prop == null && field == null) throw new MissingMemberException(type.Name + " has no member " + name);
            var mtype = prop != null ? prop.PropertyType : field.FieldType;
            object v;
            if (!last) v = SetMember((prop != null ? prop.GetValue(target) : field.GetValue(target)) ?? New(mtype), path, idx + 1, value, quoted, root);
            else v = Convert(value, mtype, quoted, root);
            if (prop != null && prop.CanWrite) prop.SetValue(target, v);
            else if (field != null) field.SetValue(target, v);
            else if (mtype.IsValueType || last) throw new MissingMemberException(name + " is read-only");
            return target;
        }

        // A member's object as Unity deserializes it: a class without a parameterless constructor is made without one.
        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static float[] Floats(string s) => s.Trim('(', ')').Split(',').Select(x => float.Parse(x.Trim(), Inv)).ToArray();

        internal static object Convert(string s, Type t, bool quoted, GameObject root)
        {
            if (t == typeof(string)) return s;
            if (!quoted && s.StartsWith("@")) return Reference(s.Substring(1), t, root);
            if (!quoted && s.StartsWith("[") && s.EndsWith("]"))
            {
                var et = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
                var items = SplitList(s.Substring(1, s.Length - 2)).Select(x => x.StartsWith("\"") ? Convert(Unquote(x), et, true, root) : Convert(x, et, false, root)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t); foreach (var x in items) l.Add(x); return l;
            }
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, Inv);
            if (t == typeof(Vector2)) { var f = Floats(s); return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { var f = Floats(s); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
            if (t == typeof(Vector4)) { var f = Floats(s); return new Vector4(f[0], f[1], f[2], f.Length > 3 ? f[3] : 0); }
            if (t == typeof(Rect)) { var f = Floats(s); return new Rect(f[0], f[1], f[2], f[3]); }
            if (t == typeof(Quaternion)) { var f = Floats(s); return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f[1], f[2]); }
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color c;
                if (s.StartsWith("#")) { if (!ColorUtility.TryParseHtmlString(s, out c)) throw new FormatException("bad colour " + s); }
                else { var f = Floats(s); c = new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
                return t == typeof(Color) ? (object)c : (Color32)c;
            }
            if (t == typeof(LayerMask)) return (LayerMask)int.Parse(s, Inv);
            if (typeof(Object).IsAssignableFrom(t)) return s == "null" ? null : AssetDatabaseFiles.Load(s, t);
            if (t == typeof(object)) return s;
            throw new FormatException("cannot convert '" + s + "' to " + t.Name);
        }
        static string Unquote(string x) { int i = 0; return ReadQuoted(x, ref i); }

        static List<string> SplitList(string s)
        {
            var r = new List<string>();
            int depth = 0, start = 0; bool q = false;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (!q && depth == 0 && s[i] == ','))
                {
                    var item = s.Substring(start, i - start).Trim();
                    if (item.Length > 0) r.Add(item);
                    start = i + 1; continue;
                }
                if (s[i] == '"' && (i == 0 || s[i - 1] != '\\')) q = !q;
                else if (!q && (s[i] == '(' || s[i] == '[')) depth++;
                else if (!q && (s[i] == ')' || s[i] == ']')) depth--;
            }
            return r;
        }

        // "@a/b" → the object at that path, as the member's type asks: GameObject, Transform, a component on it, or
        // a plain serializable class whose first engine-object field takes the reference.
        static object Reference(string path, Type t, GameObject root)
        {
            if (path == "null") return null;
            var tr = path == "." || path == "" ? root.transform : root.transform.Find(path);
            if (tr == null) throw new ArgumentException("no object at @" + path);
            var go = tr.gameObject;
            if (t == typeof(GameObject) || t == typeof(Object) || t == typeof(object)) return go;
            if (typeof(Component).IsAssignableFrom(t) || t.IsInterface)
                return go.GetComponent(t) ?? throw new ArgumentException("@" + path + " has no " + t.Name);
            if (t.IsClass && !typeof(Object).IsAssignableFrom(t))
            {
                var o = New(t);
                var f = t.GetFields(All).FirstOrDefault(x => typeof(Object).IsAssignableFrom(x.FieldType));
                if (f == null) throw new ArgumentException(t.Name + " has no field for a reference");
                f.SetValue(o, Reference(path, f.FieldType, root));
                return o;
            }
            throw new ArgumentException("@" + path + " cannot be a " + t.Name);
        }
    }
}
