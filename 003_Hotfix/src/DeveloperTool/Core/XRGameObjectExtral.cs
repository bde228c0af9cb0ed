/*
 * Finds hot-update behaviour objects hosted by XRBehaviourUnity components on a GameObject or
 * Transform. Each method fetches all XRBehaviourUnity components and tests them in order: a
 * component matches when its scriptClassName equals the wanted class name, or otherwise when the
 * runtime type of its DllClass can be assigned to T. The single versions return the first match's
 * DllClass cast to T, and the plural versions collect every match. Without an explicit name, the
 * name is built from T as its namespace, a ".", then its type name.
 */
using System;
using System.Collections.Generic;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using UnityEngine;

namespace Hotfix.DeveloperTool.Core
{
    public static class XRGameObjectExtral
    {
        /// <summary>
        /// A name match is accepted before any type test, so the named component is cast to T
        /// without its DllClass type being checked against T first; if no component matches by
        /// either rule the result is null.
        /// </summary>
        public static T GetXRComponent<T>(this Transform trans, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = trans.GetComponents<XRBehaviourUnity>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            // The order GetComponents returns decides which of several matches wins.
            for (int i = 0; i < xrb.Length; i++)
            {
                // string.Equals is ordinal and case-sensitive, so the name must match exactly,
                // namespace included.
                if (xrb[i].scriptClassName.Equals(TrueClassName))
                {
                    return (T) xrb[i].DllClass;
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    return (T) xrb[i].DllClass;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as the Transform overload above, started from the GameObject.
        /// </summary>
        public static T GetXRComponent<T>(this GameObject obj, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = obj.GetComponents<XRBehaviourUnity>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(TrueClassName))
                {
                    return (T) xrb[i].DllClass;
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    return (T) xrb[i].DllClass;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses T's own full name: for T = ShowTimeControl in namespace Hotfix.Jalribex the name
        /// compared is "Hotfix.Jalribex.ShowTimeControl".
        /// </summary>
        public static T GetXRComponent<T>(this Transform trans) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = trans.GetComponents<XRBehaviourUnity>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            // A type with no namespace yields "." followed by the type name, since a null string
            // concatenates as empty.
            string className = type.Namespace + "." + type.Name;
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(className))
                {
                    return (T) xrb[i].DllClass;
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    return (T) xrb[i].DllClass;
                }
            }

            return null;
        }

        /// <summary>
        /// GameObject form of the lookup by T's own name.
        /// </summary>
        public static T GetXRComponent<T>(this GameObject obj) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = obj.GetComponents<XRBehaviourUnity>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            string className = type.Namespace + "." + type.Name;
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(className))
                {
                    return (T) xrb[i].DllClass;
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    return (T) xrb[i].DllClass;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects matches instead of stopping at the first; the else-if adds each component at
        /// most once even when it passes both tests. With no matching component it returns an empty
        /// array, not null.
        /// </summary>
        public static T[] GetXRComponents<T>(this Transform trans, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = trans.GetComponents<XRBehaviourUnity>();
            List<T> listTs = new List<T>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(TrueClassName))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
            }

            // The array keeps GetComponents order.
            return listTs.ToArray();
        }

        /// <summary>
        /// GameObject form of the named plural lookup.
        /// </summary>
        public static T[] GetXRComponents<T>(this GameObject obj, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = obj.GetComponents<XRBehaviourUnity>();
            List<T> listTs = new List<T>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(TrueClassName))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
            }

            return listTs.ToArray();
        }

        /// <summary>
        /// Plural lookup under T's namespace-qualified name, with the same assignability fallback.
        /// </summary>
        public static T[] GetXRComponents<T>(this Transform trans) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = trans.GetComponents<XRBehaviourUnity>();
            if (xrb == null)
            {
                return null;
            }
            List<T> listTs = new List<T>();
            Type type = typeof(T);
            string className = type.Namespace + "." + type.Name;
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(className))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
            }

            return listTs.ToArray();
        }

        /// <summary>
        /// GameObject form of the plural lookup by T's own name.
        /// </summary>
        public static T[] GetXRComponents<T>(this GameObject obj) where T : XRBehaviour
        {
            XRBehaviourUnity[] xrb = obj.GetComponents<XRBehaviourUnity>();
            List<T> listTs = new List<T>();
            if (xrb == null)
            {
                return null;
            }

            Type type = typeof(T);
            string className = type.Namespace + "." + type.Name;
            for (int i = 0; i < xrb.Length; i++)
            {
                if (xrb[i].scriptClassName.Equals(className))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
                else if (type.IsAssignableFrom(xrb[i].DllClass.GetType()))
                {
                    listTs.Add((T) xrb[i].DllClass);
                }
            }

            return listTs.ToArray();
        }
    }
}
