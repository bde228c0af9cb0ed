/*
 * Plays a one-off animation when an object whose parent carries the Player component enters the
 * NPC's trigger. After a 4 second wait, the animation named in OtherData plays and the name and
 * bubble canvases hide. After 47 more seconds the canvases return and the trigger re-arms. The
 * isCanTrigger flag ignores further entries while this sequence runs.
 */
using UnityEngine;
using System.Collections;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
namespace Hotfix.Standard.NPC
{
    public class NPCSpiderMan : XRBehaviour
    {
        private Animator spiderManAnim;
        private float waitTime = 4.0f;
        private Transform nameCanvas;
        private Transform bubbleCanvas;
        private bool isCanTrigger = true;
        private string animName;
        private float animTime = 47.0f;
        private WaitForSeconds wfs;
        public override void Awake()
        {
            base.Awake();
            spiderManAnim = ((Transform)BaseMono.ExtralDatas[0].parama).GetComponent<Animator>();
            nameCanvas = BaseMono.ExtralDatas[1].parama;
            bubbleCanvas = BaseMono.ExtralDatas[2].parama;
            animName = BaseMono.OtherData;
            // Built once and reused on every trigger, since waitTime is only set in its
            // initializer.
            wfs = new WaitForSeconds(waitTime);

        }
        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            if (!isCanTrigger)
                return;
            if (other.transform.parent.GetComponent<Baidu.VR.Player>() != null)
            {
                OnSpiderManClick();
                // Cleared right after the coroutine starts. The coroutine yields before doing
                // anything, so no reset can run before this flag is cleared.
                isCanTrigger = false;
            }
        }

        private void OnSpiderManClick()
        {
            CoroutineZion.Instance.StartCoroutine(OnCoroutineCall());
        }

        private IEnumerator OnCoroutineCall()
        {
            yield return wfs;
            spiderManAnim.Play(animName);
            nameCanvas.gameObject.SetActive(false);
            bubbleCanvas.gameObject.SetActive(false);
            // The hold time is fixed at 47 seconds; the animation's actual length is not checked.
            yield return new WaitForSeconds(animTime);
            OnResetTrigger();
        }

        private void OnResetTrigger()
        {
            isCanTrigger = true;
            nameCanvas.gameObject.SetActive(true);
            bubbleCanvas.gameObject.SetActive(true);
        }
    }
}
