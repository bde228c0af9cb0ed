using UnityEngine;

namespace Hotfix.Standard
{
    /// <summary>
    /// A wait that a coroutine yields until the step sets m_isDone.
    /// </summary>
    public abstract class ZionBaseYieldInstruction : CustomYieldInstruction
    {
        protected bool m_isDone;

        public abstract bool IsDone();

        public abstract void Update();
    }
}
