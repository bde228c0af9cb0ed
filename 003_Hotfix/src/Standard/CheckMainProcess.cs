/*
 * Base wait objects for the startup flow: CheckMainProcess reports IsDone and keepWaiting from the
 * inherited m_isDone flag, which subclasses set from UI or animation callbacks. CheckAnimFinish
 * hooks an OpenAnimEvents callback that logs, starts the subclass's SetFinish coroutine and marks
 * the wait done.
 */
using System.Collections;
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    // 必须等待的任务
    public class CheckMainProcess : ZionBaseYieldInstruction
    {
        public override bool IsDone()
        {
            return m_isDone;
        }
        // 结束等待
        public override bool keepWaiting
        {
            get
            {
                // Always the inverse of IsDone, so a yield on this object continues once a
                // subclass sets m_isDone.
                return !m_isDone;
            }
        }

        public override void Update()
        {
        }
    }

    // 动画随机事件结束
    public abstract class CheckAnimFinish : CheckMainProcess
    {
        public CheckAnimFinish()
        {
            new OpenAnimEvents().callback = new System.Action(OnFinishCallback);
        }

        public void OnFinishCallback()
        {
            Debug.LogError("[Zion] FINISHED");
            CoroutineZion.Instance.StartCoroutine(SetFinish());
            m_isDone = true;
        }


        public abstract IEnumerator SetFinish();
    }
}
