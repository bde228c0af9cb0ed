/*
 * Three call states, with None as the default value 0.
 */
namespace Hotfix.Standard.UI.VoiceCall
{
    using UnityEngine;
    using UnityEngine.UI;
    using Hotfix.Standard.Core;

    public enum CallStatus
    {
        None,
        HaveCall,
        Calling,
    }
}
