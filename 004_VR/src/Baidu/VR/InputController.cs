/*
 * Defines a base input source whose virtual queries all report nothing: buttons false, axes 0,
 * enum names null and haptics false. Subclasses override the per-button queries. The protected
 * compound helpers combine a left and a right key into one logical button by calling those virtual
 * queries, so their answers follow the subclass. CompoundKeyEnums decides by enum order which keys
 * count as compound, and the freeze flag is only stored here.
 */
using Baidu.VR;

using UnityEngine;

namespace Baidu.VR
{
    public class InputController : MonoBehaviour
    {
        /// <summary>
        /// Written by SetFreeze; nothing in this class reads it, so any effect belongs to
        /// subclasses.
        /// </summary>
        protected bool freezed = false;

        /// <summary>
        /// By default no value maps to a name: this and getAxisEnumName return null for every
        /// input, so callers must handle null.
        /// </summary>
        virtual public string getKeyEnumName(int e)
        {
            return null;
        }

        virtual public string getAxisEnumName(int e)
        {
            return null;
        }

        /// <summary>
        /// Hand detection and loss notices are ignored unless a subclass overrides them.
        /// </summary>
        virtual public void NotifyHandDetected(string name, Teleport.GazeType gazeType) { }
        virtual public void NotifyHandLost(string name, Teleport.GazeType gazeType) { }

        /// <summary>
        /// Each head and key query below defaults to false, meaning not held, not just pressed and
        /// not just released.
        /// </summary>
        virtual public bool GetButton(HeadEnums e)
        {
            return false;
        }

        virtual public bool GetButtonDown(HeadEnums e)
        {
            return false;
        }

        virtual public bool GetButtonUp(HeadEnums e)
        {
            return false;
        }

        virtual public bool GetButton(KeyEnums e)
        {
            return false;
        }

        virtual public bool GetButtonDown(KeyEnums e)
        {
            return false;
        }

        virtual public bool GetButtonUp(KeyEnums e)
        {
            return false;
        }

        /// <summary>
        /// The default axis value is 0 for every axis.
        /// </summary>
        virtual public float GetAxis(AxisEnums e)
        {
            return 0;
        }

        /// <summary>
        /// By default no pulse is sent and the result is false.
        /// </summary>
        virtual public bool TriggerHapticPulse(Teleport.GazeType gazeType, ushort durationMicroSec)
        {
            return false;
        }

        /// <summary>
        /// Only records the flag; the base queries keep returning their defaults whether frozen or
        /// not.
        /// </summary>
        virtual public void SetFreeze(bool freeze)
        {
            freezed = freeze;
        }

        /// <summary>
        /// True for keys at or after BackLeft in KeyEnums declaration order, except X, Y, A and B,
        /// so the result depends on how KeyEnums orders its members.
        /// </summary>
        protected bool CompoundKeyEnums(KeyEnums e)
        {
            return ((int)e >= (int)KeyEnums.BackLeft && e != KeyEnums.X && e != KeyEnums.Y && e != KeyEnums.A && e != KeyEnums.B);
        }

        /// <summary>
        /// Each case ORs the left and right variants through the virtual GetButton, so the answer
        /// is whatever the subclass reports for each side; with the base GetButton both sides are
        /// false. Keys without a case, including the per-side keys themselves, leave ret false.
        /// </summary>
        protected bool GetCompoundButton(KeyEnums e)
        {
            bool ret = false;
            switch (e)
            {
                case KeyEnums.Select:
                    ret = GetButton(KeyEnums.SelectLeft) || GetButton(KeyEnums.SelectRight);
                    break;
                case KeyEnums.Menu:
                    ret = GetButton(KeyEnums.MenuLeft) || GetButton(KeyEnums.MenuRight);
                    break;
                case KeyEnums.Grasp:
                    ret = GetButton(KeyEnums.GraspLeft) || GetButton(KeyEnums.GraspRight);
                    break;
                case KeyEnums.TouchpadTouched:
                    ret = GetButton(KeyEnums.TouchpadTouchedLeft) || GetButton(KeyEnums.TouchpadTouchedRight);
                    break;
                case KeyEnums.TouchpadPressed:
                    ret = GetButton(KeyEnums.TouchpadPressedLeft) || GetButton(KeyEnums.TouchpadPressedRight);
                    break;
                case KeyEnums.ThumbstickPressed:
                    ret = GetButton(KeyEnums.ThumbstickPressedLeft) || GetButton(KeyEnums.ThumbstickPressedRight);
                    break;
                case KeyEnums.Back:
                    ret = GetButton(KeyEnums.BackLeft) || GetButton(KeyEnums.BackRight);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Uses the same mapping as GetCompoundButton but asks GetButtonDown; the || skips the
        /// right side when the left already reports true.
        /// </summary>
        protected bool GetCompoundButtonDown(KeyEnums e)
        {
            bool ret = false;
            switch (e)
            {
                case KeyEnums.Select:
                    ret = GetButtonDown(KeyEnums.SelectLeft) || GetButtonDown(KeyEnums.SelectRight);
                    break;
                case KeyEnums.Menu:
                    ret = GetButtonDown(KeyEnums.MenuLeft) || GetButtonDown(KeyEnums.MenuRight);
                    break;
                case KeyEnums.Grasp:
                    ret = GetButtonDown(KeyEnums.GraspLeft) || GetButtonDown(KeyEnums.GraspRight);
                    break;
                case KeyEnums.TouchpadTouched:
                    ret = GetButtonDown(KeyEnums.TouchpadTouchedLeft) || GetButtonDown(KeyEnums.TouchpadTouchedRight);
                    break;
                case KeyEnums.TouchpadPressed:
                    ret = GetButtonDown(KeyEnums.TouchpadPressedLeft) || GetButtonDown(KeyEnums.TouchpadPressedRight);
                    break;
                case KeyEnums.ThumbstickPressed:
                    ret = GetButtonDown(KeyEnums.ThumbstickPressedLeft) || GetButtonDown(KeyEnums.ThumbstickPressedRight);
                    break;
                case KeyEnums.Back:
                    ret = GetButtonDown(KeyEnums.BackLeft) || GetButtonDown(KeyEnums.BackRight);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors GetCompoundButtonDown using GetButtonUp; an unlisted key yields false.
        /// </summary>
        protected bool GetCompoundButtonUp(KeyEnums e)
        {
            bool ret = false;
            switch (e)
            {
                case KeyEnums.Select:
                    ret = GetButtonUp(KeyEnums.SelectLeft) || GetButtonUp(KeyEnums.SelectRight);
                    break;
                case KeyEnums.Menu:
                    ret = GetButtonUp(KeyEnums.MenuLeft) || GetButtonUp(KeyEnums.MenuRight);
                    break;
                case KeyEnums.Grasp:
                    ret = GetButtonUp(KeyEnums.GraspLeft) || GetButtonUp(KeyEnums.GraspRight);
                    break;
                case KeyEnums.TouchpadTouched:
                    ret = GetButtonUp(KeyEnums.TouchpadTouchedLeft) || GetButtonUp(KeyEnums.TouchpadTouchedRight);
                    break;
                case KeyEnums.TouchpadPressed:
                    ret = GetButtonUp(KeyEnums.TouchpadPressedLeft) || GetButtonUp(KeyEnums.TouchpadPressedRight);
                    break;
                case KeyEnums.ThumbstickPressed:
                    ret = GetButtonUp(KeyEnums.ThumbstickPressedLeft) || GetButtonUp(KeyEnums.ThumbstickPressedRight);
                    break;
                case KeyEnums.Back:
                    ret = GetButtonUp(KeyEnums.BackLeft) || GetButtonUp(KeyEnums.BackRight);
                    break;
            }
            return ret;
        }
    }
}
