/*
 * Keeps a static list of enabled LaserPointers and relays add, remove and lock events to optional
 * static callbacks. onAddLaserPointer fires before the pointer joins the list, and
 * onRemoveLaserPointer fires after it has left, so neither handler sees it listed. Lock only
 * forwards to onLock. Queries return null when nothing is registered.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Baidu.VR
{ 
    public class LaserPointerProvider : MonoBehaviour
    {
        public static Action<LaserPointer> onAddLaserPointer;
        public static Action<LaserPointer> onRemoveLaserPointer;
        public static Action<LaserPointer, GameObject> onLock;
        /// <summary>
        /// Written only through AddLaserPointer/RemoveLaserPointer; List.Add keeps duplicates and
        /// Remove drops one entry.
        /// </summary>
        static List<LaserPointer> LaserPointers = new List<LaserPointer>();

        public static void AddLaserPointer(LaserPointer go)
        {
            if (onAddLaserPointer != null)
            {
                onAddLaserPointer(go);
            }

            LaserPointers.Add(go);
        }

        public static void RemoveLaserPointer(LaserPointer go)
        {

            LaserPointers.Remove(go);

            if (onRemoveLaserPointer != null)
            {
                onRemoveLaserPointer(go);
            }
        }

        public static void Lock(LaserPointer go, GameObject targetObject)
        {
            if (onLock != null)
            {
                onLock(go, targetObject);
            }
        }

        public static LaserPointer[] GetLaserPointers()
        {
            // Callers must null-check; a non-empty list is returned as a fresh array copy.
            if (LaserPointers.Count == 0)
            {
                //NOTE!!!!
                //only for the case there is no the Ray Component in scene
                return null;
            }

            return LaserPointers.ToArray();
        }

        public static LaserPointer GetLaserPointer(Teleport.GazeType type)
        {
            LaserPointer[] laserPointers = GetLaserPointers();
            if (laserPointers != null)
            {
                for (int i = 0; i < laserPointers.Length; ++i)
                {
                    // Returns the earliest registered pointer with that gaze type.
                    if (laserPointers[i].gazeType == type)
                    {
                        return laserPointers[i];
                    }
                }
            }
            return null;
        }



    }
}
