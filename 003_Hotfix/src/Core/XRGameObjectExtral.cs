/*
 * Finds script objects hosted by XRBehaviourUnity components on a GameObject or Transform and
 * returns them typed as T, an XRBehaviour. Each method reads the components in order and accepts
 * one when its scriptClassName equals a class name string or when T is assignable from the type of
 * its DllClass object. The singular methods return the first match or null, and the plural ones
 * collect every match into an array. Variants without a name build it from T as Namespace, a dot,
 * then Name.
 */
using System;
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Core
{
    /// <summary>
    /// Eight extension methods in four pairs. The Transform and GameObject variants share the same
    /// logic, since Transform.GetComponents searches the Transform's own GameObject.
    /// </summary>
    public static class XRGameObjectExtral
    {
        /// <summary>
        /// Returns the first component whose scriptClassName exactly equals TrueClassName, or whose
        /// DllClass is a T, else null. A name match is cast to T, so a matching name whose object
        /// is not a T throws InvalidCastException.
        /// </summary>
        public static T GetXRComponent<T>(this Transform trans, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = trans.GetComponents<XRBehaviourUnity>();

            if (components == null)
            {
                return null;
            }

            var script = typeof(T);

            for (int i = 0; i < components.Length; i++)
            {
                // Both tests run on one component before the loop moves on, so the earliest
                // component passing either test is the one returned.
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    return (T)components[i].DllClass;
                }

                // Catches subclasses of T and objects whose scriptClassName differs from
                // TrueClassName.
                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    return (T)components[i].DllClass;
                }
            }
            // Reached when no component matches, including an empty array; default of a
            // class-constrained T is null.
            return default(T);
        }

        /// <summary>
        /// Same search as the Transform overload, starting from the GameObject.
        /// </summary>
        public static T GetXRComponent<T>(this GameObject obj, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = obj.GetComponents<XRBehaviourUnity>();

            if(components == null)
            {
                return null;
            }

            var script = typeof(T);

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    return (T)components[i].DllClass;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    return (T)components[i].DllClass;
                }

            }
            return default(T);
        }

        /// <summary>
        /// Same first-match search, but the name is derived from T instead of passed in.
        /// </summary>
        public static T GetXRComponent<T>(this Transform trans) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = trans.GetComponents<XRBehaviourUnity>();

            if (components == null)
            {
                return null;
            }

            var script = typeof(T);

            // Example: T named Foo in namespace Hotfix.Standard gives "Hotfix.Standard.Foo"; in
            // the global namespace Namespace is null, which concatenates as empty, giving ".Foo".
            string TrueClassName = script.Namespace + "." + script.Name;

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    return (T)components[i].DllClass;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    return (T)components[i].DllClass;
                }
            }
            return default(T);
        }

        /// <summary>
        /// GameObject form of the derived-name search, with the same rules and result.
        /// </summary>
        public static T GetXRComponent<T>(this GameObject obj) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = obj.GetComponents<XRBehaviourUnity>();

            if (components == null)
            {
                return null;
            }

            var script = typeof(T);

            string TrueClassName = script.Namespace + "." + script.Name;

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    return (T)components[i].DllClass;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    return (T)components[i].DllClass;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Collects every component that matches by name or by type, in component order. Returns
        /// null only if components is null; otherwise it returns an array that is empty when
        /// nothing matches.
        /// </summary>
        public static T[] GetXRComponents<T>(this Transform trans, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = trans.GetComponents<XRBehaviourUnity>();

            System.Collections.Generic.List<T> xrComponents = new System.Collections.Generic.List<T>();

            if (components == null)
            {
                return null;
            }

            var script = typeof(T);

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    xrComponents.Add((T)components[i].DllClass);
                    // Skips the type test, so a component passing both tests is added once, not
                    // twice.
                    continue;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    xrComponents.Add((T)components[i].DllClass);
                }
            }
            // ToArray copies the list, so the caller gets a new array on each call.
            return xrComponents.ToArray();
        }

        /// <summary>
        /// GameObject form of the named collect, with the same order, duplicate rule and empty
        /// result.
        /// </summary>
        public static T[] GetXRComponents<T>(this GameObject obj, string TrueClassName) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = obj.GetComponents<XRBehaviourUnity>();

            System.Collections.Generic.List<T> xrComponents = new System.Collections.Generic.List<T>();

            if (components == null)
            {
                return null;
            }

            var script = typeof(T);

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    xrComponents.Add((T)components[i].DllClass);
                    continue;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    xrComponents.Add((T)components[i].DllClass);
                }
            }
            return xrComponents.ToArray();
        }

        /// <summary>
        /// Collects all matches using the derived Namespace.Name string, as in the singular form.
        /// </summary>
        public static T[] GetXRComponents<T>(this Transform trans) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = trans.GetComponents<XRBehaviourUnity>();

            if (components == null)
            {
                return null;
            }

            System.Collections.Generic.List<T> xrComponents = new System.Collections.Generic.List<T>();

            var script = typeof(T);

            string TrueClassName = script.Namespace + "." + script.Name;

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    xrComponents.Add((T)components[i].DllClass);
                    continue;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    xrComponents.Add((T)components[i].DllClass);
                }
            }
            return xrComponents.ToArray();
        }

        /// <summary>
        /// GameObject form of the derived-name collect.
        /// </summary>
        public static T[] GetXRComponents<T>(this GameObject obj) where T : XRBehaviour
        {
            XRBehaviourUnity[] components = obj.GetComponents<XRBehaviourUnity>();

            System.Collections.Generic.List<T> xrComponents = new System.Collections.Generic.List<T>();

            if (components == null)
            {
                return null;
            }

            var script = typeof(T);

            string TrueClassName = script.Namespace + "." + script.Name;

            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].scriptClassName.Equals(TrueClassName))
                {
                    xrComponents.Add((T)components[i].DllClass);
                    continue;
                }

                if (script.IsAssignableFrom(components[i].DllClass.GetType()))
                {
                    xrComponents.Add((T)components[i].DllClass);
                }
            }
            return xrComponents.ToArray();
        }
    }
}
