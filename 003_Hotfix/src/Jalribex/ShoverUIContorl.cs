/*
 * Auto-scrolls a UI content rect upward when it is taller than the rect two levels above it.
 * SetContent measures that overflow once the first frame ends and enables scrolling. The polling
 * coroutine then ticks every 0.06 s: it waits about 2 s at the top, moves 1.2 units per tick (20
 * per second), waits about 2 s at the bottom, and jumps back to 0.
 */
using System.Collections;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.Assertions;

namespace Hotfix.Jalribex
{
    /// <summary>
    /// 铲子UI滑动
    /// </summary>
    public class ShoverUIContorl : XRBehaviour
    {
        private float _scrollSpeed = 20;
        private float _waitTime = 0.06f;
        private bool isStartScroll;
        private float waitTime = 2f;

        private GameObject _content;
        private float heightChange;
        private float posY;
        private RectTransform contentRect;
        private WaitForSeconds _wfs;
        private Coroutine scrollCor;
        public override void Awake()
        {
            _content = ((Transform) BaseMono.ExtralDatas[0].parama).gameObject;
            // Started before contentRect is set, but SetContent reads sizes only after the frame
            // ends.
            CoroutineZion.Instance.StartCoroutine(SetContent(_content, _scrollSpeed));
            contentRect = _content.GetComponent<RectTransform>();
            _wfs = new WaitForSeconds(_waitTime);
            // Does nothing until SetContent turns isStartScroll on.
            scrollCor = CoroutineZion.Instance.StartCoroutine(OnCoroutineCall());
        }
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (scrollCor != null)
                CoroutineZion.Instance.StopCoroutine(scrollCor);
        }

        IEnumerator OnCoroutineCall()
        {
            while (true)
            {
                yield return _wfs;
                if (isStartScroll)
                {
                    // Bottom pause: waitTime falls by 0.06 per tick from 2 and first reaches zero
                    // or below on about the 34th tick, then posY snaps back to 0.
                    if (posY >= heightChange)
                    {
                        waitTime -= _waitTime;
                        if (waitTime <= 0)
                        {
                            posY = 0;
                            waitTime = 2f;
                        }
                    }
                    else if (posY == 0)
                    {
                        // Top pause: the same countdown, after which the first 1.2 step moves posY
                        // off 0, so the plain stepping branch takes over.
                        waitTime -= _waitTime;
                        if (waitTime <= 0)
                        {
                            posY += _waitTime * _scrollSpeed;
                            waitTime = 2f;
                        }
                    }
                    else
                    {
                        posY += _waitTime * _scrollSpeed;
                    }

                    contentRect.anchoredPosition = new Vector2(5f, posY);
                }
            }
        }

        public IEnumerator SetContent(GameObject content, float scrollSpeed)
        {
            yield return new WaitForEndOfFrame();
            _content = content;
            _scrollSpeed = scrollSpeed;
            // Content 300 high in a 200 high rect gives heightChange 100, about 84 steps of 1.2; a
            // value of 0 or less means the content fits and nothing scrolls.
            heightChange = content.GetComponent<RectTransform>().sizeDelta.y -
                           content.transform.parent.parent.GetComponent<RectTransform>().sizeDelta.y;
            posY = 0;
            if (heightChange > 0)
            {
                isStartScroll = true;
            }
            else
            {
                isStartScroll = false;
            }
        }
    }
}
