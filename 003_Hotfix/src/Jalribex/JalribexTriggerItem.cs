/*
 * Starts the show on a ShowTimeControl while the player is inside this trigger, if none is
 * running, more than 900 seconds have passed since the last start, and the local minute is 55 to
 * 59, 0 to 5, or 25 to 35. Stay events only count after an enter, which exit undoes.
 */
using System;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.UI;
using BaseMono = Baidu.VR.Zion.Internal.ILRuntimeAddition.BaseMono;

namespace Hotfix.Jalribex
{
    public class JalribexTriggerItem : XRBehaviour
    {
        private ShowTimeControl showTimeControl;
        private bool isPlayerEnter;
        private bool b_playing = false;
        private long _lastPlayTime = 0;

        public override void Awake()
        {
            base.Awake();
            // Found on the Transform in the first ExtralDatas entry by ShowTimeControl's own class
            // name.
            showTimeControl =
                ((Transform)BaseMono.ExtralDatas[0].parama).gameObject.GetXRComponent<ShowTimeControl>();
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            if (other.transform.parent.GetComponent<Player>())
            {
                isPlayerEnter = true;
                CheckIsShowTime();
            }
        }

        public override void OnTriggerStay(Collider other)
        {
            base.OnTriggerStay(other);
            if (other.transform.parent.GetComponent<Player>() && isPlayerEnter)
            {
                CheckIsShowTime();
            }
        }

        private void CheckIsShowTime()
        {
            if (b_playing)
            {
                return;
            }

            long _curTimeStep = GetCurTimeStepSecond();
            // With the last start at 1000 s, a check at 1900 s returns and one at 1901 s passes;
            // the initial 0 lets the first check through.
            if (_curTimeStep - _lastPlayTime <= 15 * 60)
            {
                return;
            }

            var now = DateTime.Now;
            var _minute = now.Minute;
            if (_minute >= 55 || _minute <= 5 || (_minute >= 25 && _minute <= 35))
            {
                // The callback fires only when the show's coroutine finishes, so setting b_playing
                // just after the call still covers the whole show.
                showTimeControl.OnPlayShowTime(() => { b_playing = false; });
                b_playing = true;
                _lastPlayTime = _curTimeStep;
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
            if (other.transform.parent.GetComponent<Player>())
            {
                isPlayerEnter = false;
            }
        }

        private long GetCurTimeStepSecond()
        {
            var _curTime = DateTime.Now;
            _curTime = _curTime.ToUniversalTime();
            // Whole seconds at 10,000,000 ticks each, after a fixed tick offset; only differences
            // between results are used.
            return (_curTime.Ticks - 621355968000000000) / 10000000;
        }
    }
}
