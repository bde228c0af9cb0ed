/*
 * Logs any object to the Unity console behind a blue "devlog" rich-text prefix.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace Hotfix.Custom.UI
{
    public class DD{
        public static void Log(object o) => Debug.Log("<color=blue>【devlog】 ：</color> " + o);
    }
}
