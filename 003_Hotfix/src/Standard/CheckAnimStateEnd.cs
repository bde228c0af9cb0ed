/*
 * Plays one Animator state from its start on layer 0 and, run as a coroutine, waits until that
 * state is 99% through before marking the check done.
 */
using System.Collections;
using UnityEngine;

namespace Hotfix.Standard
{
    // 动画片头结束
    internal class CheckAnimStateEnd : CheckMainProcess
    {
        private Animator _animator;

        public CheckAnimStateEnd(Animator animator)
        {
            _animator = animator;
        }

        // 播放动画状态
        public IEnumerator PlayAnimState(string StateName)
        {
            // 重新播放文件
            _animator.Play(StateName, 0, 0f);
            // Waits one frame so the state info read below reflects the newly played state rather
            // than the previous one.
            yield return null;
            while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < .99f)
            {
                yield return null;
            }

            m_isDone = true;
        }
    }
}
