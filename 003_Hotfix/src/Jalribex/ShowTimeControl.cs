/*
 * Holds scene objects from ExtralDatas 0 to 7 and plays a fixed-length show. BeginPlay swaps the
 * bg1 backgrounds for bg2, shows the singer, starts the audio and hides both texts. It then waits
 * 167 s, restores the backgrounds, hides the singer and invokes the callback. Each call starts its
 * own coroutine, so the caller has to keep shows from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using BaseMono = Baidu.VR.Zion.Internal.ILRuntimeAddition.BaseMono;

namespace Hotfix.Jalribex
{
    public class ShowTimeControl : XRBehaviour
    {
        private Text m_leftText;
        private Text m_rightText;

        private GameObject leftbg1, leftbg2, rightbg1, rightbg2;
        private GameObject songer;
        private AudioSource audiosource;

        public override void Awake()
        {
            // GetComponent<Transform> on a Transform returns that same Transform, so the Text is
            // read from the ExtralDatas object itself.
            m_leftText = ((Transform) BaseMono.ExtralDatas[0].parama).GetComponent<Transform>().GetComponent<Text>();
            m_rightText = ((Transform) BaseMono.ExtralDatas[1].parama).GetComponent<Transform>().GetComponent<Text>();
            songer = ((Transform) BaseMono.ExtralDatas[2].parama).gameObject;
            audiosource = ((Transform) BaseMono.ExtralDatas[3].parama).GetComponent<AudioSource>();
            leftbg1 = ((Transform) BaseMono.ExtralDatas[4].parama).gameObject;
            leftbg2 = ((Transform) BaseMono.ExtralDatas[5].parama).gameObject;
            rightbg1 = ((Transform) BaseMono.ExtralDatas[6].parama).gameObject;
            rightbg2 = ((Transform) BaseMono.ExtralDatas[7].parama).gameObject;
            // The texts start empty, and BeginPlay hides them without showing them again.
            m_leftText.text = "";
            m_rightText.text = "";
        }

        public void OnPlayShowTime(Action onPlayOver)
        {
            CoroutineZion.Instance.StartCoroutine(BeginPlay(onPlayOver));
        }

        public IEnumerator BeginPlay(Action onPlayOver)
        {
            leftbg1.SetActive(false);
            rightbg1.SetActive(false);
            songer.SetActive(true);
            audiosource.Play();
            leftbg2.SetActive(true);
            rightbg2.SetActive(true);
            m_leftText.gameObject.SetActive(false);
            m_rightText.gameObject.SetActive(false);
            // A fixed wait, independent of the audio clip's length.
            yield return new WaitForSeconds(167);
            leftbg1.SetActive(true);
            rightbg1.SetActive(true);
            leftbg2.SetActive(false);
            rightbg2.SetActive(false);
            songer.SetActive(false);
            // The ?. skips a null callback.
            onPlayOver?.Invoke();
        }
    }
}
