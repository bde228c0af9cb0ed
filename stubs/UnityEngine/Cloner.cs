// Stands in for Unity's serialization as Instantiate uses it: deep-clones a hierarchy, copying serialized fields
// (public or [SerializeField], and the engine's own component state) and remapping references inside the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object Skip = new object();

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = CloneGO(src, null, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            return root;
        }

        static GameObject CloneGO(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            dst.SetActiveRaw(src.activeSelf);
            map[src] = dst;
            if (src.transform is RectTransform) dst.transform.BecomeRect();
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst; dst.components.Add(n); n.OnAdded();
                map[c] = n; pairs.Add((c, n));
            }
            if (parent != null) { dst.transform.parentInternal = parent; parent.children.Add(dst.transform); }
            foreach (var ch in src.transform.children.ToArray()) CloneGO(ch.gameObject, dst.transform, map, pairs);
            return dst;
        }

        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsNotSerialized && !f.IsLiteral && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.DeclaringType.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)));

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    var v = CloneValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null here, while Unity's serializer gives a null field of a
            // [Serializable] class a new default instance unless the field is marked
            // [SerializeReference].
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 8 || v is Delegate) return Skip;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CloneValue(a.GetValue(i), map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = CloneValue(e, map, depth + 1); l.Add(c == Skip ? null : c); }
                return l;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return Skip;
            object n;
            // Every occurrence gets its own copy here, so two fields sharing one object end up
            // pointing at two objects; Unity keeps such sharing for [SerializeReference] fields.
            try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }

    // Component type lookup by class name: the simple name when it is unique among loaded component types, else the full name.
    internal static class TypeNames
    {
        static Dictionary<string, Type> byName;
        static int assemblyCount;
        internal static Type Component(string name) => Find(name) ?? throw new ArgumentException("Unknown component type '" + name + "'");
        internal static Type Find(string name)
        {
            lock (typeof(TypeNames))
            {
                if (byName == null || AppDomain.CurrentDomain.GetAssemblies().Length != assemblyCount) Build();
                if (byName.TryGetValue(name, out var t)) return t;
                LoadReferenced();
                Build();
                return byName.TryGetValue(name, out t) ? t : null;
            }
        }
        static void Build()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            assemblyCount = asms.Length;
            var d = new Dictionary<string, Type>();
            var dup = new HashSet<string>();
            foreach (var a in asms)
            {
                if (a.IsDynamic) continue;
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in ts)
                {
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                    d[t.FullName] = t;
                    if (d.TryGetValue(t.Name, out var prev) && prev != t) dup.Add(t.Name); else d[t.Name] = t;
                }
            }
            foreach (var n in dup) if (d.TryGetValue(n, out var t) && t.FullName != n) d.Remove(n);
            byName = d;
        }
        static void LoadReferenced()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (queue.Count > 0)
                foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(r.Name) || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft")) continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                }
        }
    }
}
