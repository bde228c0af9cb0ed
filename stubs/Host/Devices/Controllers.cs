// Stand-in for the headset's controller input: the device's InputController (004), which the VR pointer's
// input module reads to press and click through the hands' lasers. HostApp's `button` line presses and
// releases its buttons; a press shows as down during the next frame, a release as up.
using System.Collections.Generic;
using UnityEngine;

namespace Baidu.VR
{
    /// <summary>The motion controllers' buttons as the device reports them.</summary>
    public class DeviceInputController : InputController
    {
        readonly HashSet<KeyEnums> held = new HashSet<KeyEnums>();
        /// <summary>The frame in which each button's last press or release shows.</summary>
        readonly Dictionary<KeyEnums, int> changed = new Dictionary<KeyEnums, int>();

        public void Press(KeyEnums key)
        {
            if (held.Add(key)) changed[key] = Time.frameCount + 1;
        }

        public void Release(KeyEnums key)
        {
            if (held.Remove(key)) changed[key] = Time.frameCount + 1;
        }

        bool ChangedNow(KeyEnums key) => changed.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public override bool GetButton(KeyEnums e) => held.Contains(e) || GetCompoundButton(e);

        public override bool GetButtonDown(KeyEnums e) => (held.Contains(e) && ChangedNow(e)) || GetCompoundButtonDown(e);

        public override bool GetButtonUp(KeyEnums e) => (!held.Contains(e) && ChangedNow(e)) || GetCompoundButtonUp(e);
    }
}
