/*
 * Runs the first-launch guide as one coroutine: it plays animation states and waits on the privacy
 * and welcome checks in a fixed order, then marks the step finished and stores a PlayerPrefs flag.
 */
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using Hotfix.DeveloperTool;

namespace Hotfix.Standard
{
    // 新手引导
    internal class Initialize : StandardXRBehaviour
    {
        private Animator _animator;

        public override void Start()
        {
            // The Animator comes from the first extra data entry, which must be a Component;
            // otherwise the cast gives null and GetComponent throws.
            _animator = (BaseMono.ExtralDatas[0].parama as Component).GetComponent<Animator>();
            inputMode(true);
            SetPlayerFeetAndLookDir(Vector3.zero, Vector3.forward);
            Singleton2<CoroutineZion>.Instance.StartCoroutine(StartStep());
        }

        private IEnumerator StartStep()
        {

            const string Anim1Name = "Animation1";
            const string Anim2_1Name = "Animation2_1";
            const string Anim2_2Name = "Animation2_2";
            const string Anim2_3Name = "Animation2_3";
            const string Anim3Name = "Animation3";

            CheckAnimStateEnd animEnd = new CheckAnimStateEnd(_animator);
            // Order: state 2_1, privacy check, states 2_2 and 2_3, welcome check, state 3. Each
            // waits for the one before.
            yield return animEnd.PlayAnimState(Anim2_1Name);
            
            CheckProtocol protocol = new CheckProtocol();
            yield return protocol;

            // A fresh CheckAnimStateEnd per state, since the shown code only ever sets m_isDone to
            // true and never clears it.
            animEnd = new CheckAnimStateEnd(_animator);
            yield return animEnd.PlayAnimState(Anim2_2Name);

            animEnd = new CheckAnimStateEnd(_animator);
            yield return animEnd.PlayAnimState(Anim2_3Name);

            CheckWelcome welcome = new CheckWelcome();
            yield return welcome;

            animEnd = new CheckAnimStateEnd(_animator);
            yield return animEnd.PlayAnimState(Anim3Name);

            // Both flags are written only after the last animation ends, so leaving earlier leaves
            // "Initalize" unset.
            DllMain.StepFinished = true;

            Debug.Log("##### 开始进入露台场景");
            PlayerPrefs.SetInt("Initalize", 1);

            yield return null;
        }
    }
}
