/*
 * Shows a randomly chosen tip on a UI panel while the player is inside this object's trigger, and
 * calls one of two animations on a separate controller depending on which tip was drawn. Awake
 * resolves the panel, its Text child and the animation controller from ExtralDatas slots 0 and 1.
 * Trigger entry and exit both go through GetWord, which shows or hides the panel. GetNewIndex
 * compares each draw with lastindex so the same tip never appears twice in a row.
 */
using UnityEngine;
using Baidu.VR.Zion.Global.Event;
using UnityEngine.UI;
using System;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Evbetec
{
    public class XiaoDuController : XRBehaviour
    {
        /// <summary>
        /// Index of the tip shown last. Because it starts at 0, the first draw never lands on index
        /// 0.
        /// </summary>
        private int lastindex = 0;
        string[] tips = {

            "最近总是有‘不要回答！不要回答！···’的声音传来，您能去看看是怎么回事吗？",
            "「沉睡数千年，一醒惊天下」，炫酷而神秘的乐队表演，要不要一起去看看？",
            "旁边的古风一条街开张了，里边好玩的宝贝可真多呀",
            "树林里有个神秘的地方可以穿越时空，听说只有有缘人才能找到",
            "这里好神奇，连汽车都变成人了，好想去找他们玩"
        };

        private Baidu.VR.Player m_Player;
        private GameObject ui;
        private Text text_tips;
        xiaodu_jiqiren_controller xiaoduvideo;
        public override void Awake()
        {
            m_Player = GameObject.FindObjectOfType<Baidu.VR.Player>();
            ui = BaseMono.ExtralDatas[0].parama.gameObject;
            text_tips = ui.transform.Find("Text").GetComponent<Text>();
            xiaoduvideo = BaseMono.ExtralDatas[1].parama.GetComponent<xiaodu_jiqiren_controller>();
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            // Only a collider whose parent transform holds a Player reacts, so other objects
            // entering the trigger are ignored.
            if (other.transform.parent.GetComponent<Baidu.VR.Player>() != null)
            {
                GetWord(true);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);

            if (other.transform.parent.GetComponent<Baidu.VR.Player>() != null)
            {
                GetWord(false);
            }
        }

        private void GetWord(bool active)
        {
            if (active)
            {
                int randindex = GetNewIndex();
                string randtip = tips[randindex];
                ui.SetActive(true);
                text_tips.text = randtip;
                lastindex = randindex;
                // Tips 0 to 2 call Dazhaohu and tips 3 and 4 call Zhishifangxiang. The ?. skips
                // the call when xiaoduvideo is null.
                if(randindex<=2)
                {
                    xiaoduvideo?.Dazhaohu();
                }
                else
                {
                    xiaoduvideo?.Zhishifangxiang();
                }
            }
            else
            {
                ui.SetActive(false);
            }
        }


        private int GetNewIndex()
        {
            // With int bounds, Range excludes the maximum, so for five tips randindex runs 0 to 4.
            // A repeat of lastindex draws again, so in effect each draw picks one of the other
            // four.
            int randindex = UnityEngine.Random.Range(0, tips.Length);
            if (lastindex == randindex)
            {
                return GetNewIndex();
            }
            return randindex;
        }
    }
}
