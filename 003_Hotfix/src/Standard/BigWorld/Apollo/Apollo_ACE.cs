/*
 * Vehicle that adds nothing to ApolloBase and relies only on the base's TTS registration and
 * playback.
 */
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion;
using UnityEngine;
using DG.Tweening;

namespace Hotfix.Standard.BigWorld.Apollo
{
    public class Apollo_ACE : ApolloBase
    {
    }
}
