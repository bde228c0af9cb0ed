/*
 * Fills a list with buttons cloned from a template, one per label, after playing a voice cue;
 * Start builds three labels. Each clone is cached so ClearActivityItems can destroy the previous
 * set before a new one is built. Each button's click passes its index and label to SkipPlace.
 */
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion;
using com.ootii.Messages;
using System.Collections.Generic;
using static Teleport;
using UnityEngine;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Global;

namespace Hotfix.Standard.Taxi
{
    public class TexiGetOnWindow : XRBehaviour
    {
        private Transform _content;
        private GameObject _get_on_button;

        private AudioTTS _audio_tts;

        private List<GameObject> mlist_GoCache = new List<GameObject>();

        public override void Awake()
        {
            _content = ((Transform)BaseMono.ExtralDatas[0].parama).GetComponent<Transform>();
            _get_on_button = BaseMono.ExtralDatas[1].parama.gameObject;
            _audio_tts = BaseMono.GetComponent<AudioTTS>();
        }

        public override void Start()
        {
            _audio_tts.TTSKey = "mobile_guide_step_1";
            _audio_tts.Play();
            List<string> list = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                list.Add("目标地点" + i);
            }
            OnCreatButtonItem(list);
        }

        void OnCreatButtonItem(List<string> list)
        {
            ClearActivityItems();

            for (int i = 0; i < list.Count; i++)
            {
                // Copied for each iteration because a for loop shares one variable across
                // iterations. Without the copy, every lambda would see the final count.
                int indexs = i;
                GameObject g = UnityEngine.Object.Instantiate(_get_on_button, _content);
                // The clone's local position and scale are reset so it starts at the content
                // root's origin with unit scale.
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                g.gameObject.SetActive(true);
                g.transform.Find("Text").GetComponent<Text>().text = list[indexs];

                g.gameObject.GetComponent<Button>().onClick.AddListener(() => { SkipPlace(indexs, list[indexs]); });

                mlist_GoCache.Add(g);
            }
        }

        void ClearActivityItems()
        {
            if (mlist_GoCache.Count > 0)
            {
                for (int i = mlist_GoCache.Count - 1; i >= 0; i--)
                {
                    // Destroy takes effect at the end of the frame, while the cache list itself is
                    // emptied at once below.
                    UnityEngine.Object.Destroy(mlist_GoCache[i]);
                }
            }
            mlist_GoCache.Clear();
        }

        void SkipPlace(int indexs, string place)
        {
            if (mlist_GoCache.Count > 0)
            {
                for (int i = 0; i < mlist_GoCache.Count; i++)
                {
                    int x = i;
                }
            }
        }
    }
}
