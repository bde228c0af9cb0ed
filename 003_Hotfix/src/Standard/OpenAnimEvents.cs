using System;

namespace Hotfix.Standard
{
    /// <summary>
    /// Carries the call to make when an opening animation reports its end (CheckAnimFinish).
    /// </summary>
    public class OpenAnimEvents
    {
        public Action callback;
    }
}
