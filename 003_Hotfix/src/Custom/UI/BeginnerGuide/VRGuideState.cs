/*
 * Internal guide states numbered 1 to 3, so default(VRGuideState), 0, matches no member.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Custom.UI.BeginnerGuide
{
    internal enum VRGuideState
    {
        LEFT = 1,
        RIGHT = 2,
        MENU = 3
    }
}
