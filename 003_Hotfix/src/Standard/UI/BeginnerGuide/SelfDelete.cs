/*
 * Destroys its host GameObject five seconds after Start, with the wait run as a coroutine on the
 * shared CoroutineZion singleton.
 */
using System.Collections;
using Baidu.VR;
using UnityEngine;

namespace Hotfix.Standard.UI.BeginnerGuide
{
    public class SelfDelete : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour
    {
        public override void Start()
        {
            Singleton2<Baidu.VR.Zion.Internal.ILRuntimeAddition.CoroutineZion>.Instance.StartCoroutine(DeleteSelf());
        }

        private IEnumerator DeleteSelf()
        {
            yield return new WaitForSeconds(5);
            //防止销毁错误
            if (null != BaseMono && null != BaseMono.gameObject)
            {
                UnityEngine.Object.Destroy(BaseMono.gameObject);
            }
        }
    }
}
