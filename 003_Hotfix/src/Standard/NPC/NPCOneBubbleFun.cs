/*
 * Shows a single proximity bubble for an NPC. Start loads the NPC's bubbles by id and raises the
 * bubble to the NPC data's BillBoardOffset. Update checks the distance to the player's tracking
 * origin each frame, and on each approach within 5 units it turns the bubble toward the player and
 * shows the first bubble's text for a timed fade.
 */
using System.Collections.Generic;
using Baidu.VR;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Hotfix.Standard.NPC
{
    namespace NPCFunction
    {
        class NPCOneBubbleFun : NPCFunBase
        {
            Dictionary<int, NpcBubble> bubbleDatas = new Dictionary<int, NpcBubble>();  //气泡数据
            List<NpcBubble> bubbles = new List<NpcBubble>();
            Transform textBubble; //文本
            Transform player;  //玩家
            Vector3 TargetRotation;     //目标角度
            bool show = false;  //页面UI是否显示
            NonPlayerData npcData;       //npc数据

            public override void Awake()
            {
                base.Awake();

                player = Singleton2<Player>.Instance.trackingOriginTransform;   //玩家位置
                textBubble = BaseMono.transform.Find("MoveNPC").Find("BubbleDialog");
                npcData = XRnpc.GetInstance().GetNpcData(int.Parse(BaseMono.OtherData));
            }
            public override void Start()
            {
                base.Start();

                //获取所有气泡
                int[] bubbleIDArr = npcData.BubbleDialogID;

                for (int i = 0; i < bubbleIDArr.Length; i++)
                {
                    NpcBubble bubble = XRnpc.GetInstance().GetBubbleData(bubbleIDArr[i]);
                    // Dictionary.Add throws on a repeated key, so each id in BubbleDialogID must
                    // be unique; whatever GetBubbleData returns is stored, null included.
                    bubbleDatas.Add(bubbleIDArr[i], bubble);
                    bubbles.Add(bubble);
                    
                }
                textBubble.GetComponent<RectTransform>().localPosition = new Vector3(0, npcData.BillBoardOffset, 0);
                // The LookAt target keeps this height, so the bubble turns toward the player's x
                // and z at a fixed height of BillBoardOffset.
                TargetRotation.y = npcData.BillBoardOffset;
            }

            public override void Update()
            {
                base.Update();
                // A squared distance below 25 means within 5 units; show is armed again only after
                // the player leaves that radius, so a bubble plays once per approach.
                if ((player.position - textBubble.position).sqrMagnitude < 5 * 5)
                {
                    ShowBubble();
                }
                else
                {
                    if (!show)
                    {
                        show = true;
                    }
                }
            }

            void ShowBubble()
            {
                TargetRotation.x = player.position.x;
                TargetRotation.z = player.position.z;
                textBubble.LookAt(TargetRotation);
                if (show)
                {
                    show = false;
                    ShowTime();
                }
            }
            void ShowTime()
            {
                // Always the first bubble, so BubbleDialogID needs at least one entry whose data
                // is not null.
                int num = 0;
                string tempText = bubbles[num].Text;
                float timeCount = tempText.Length / 8f;
                textBubble.GetComponentInChildren<Text>().text = tempText;
                textBubble.GetComponentInChildren<Image>().DOFade(1, 1f);
                textBubble.GetComponentInChildren<Text>().DOFade(1, 1f);
                // Acts as a 3-second timer: timeCount, from the length/8 estimate, is tweened to 1
                // and then the bubble fades out, whatever the text length.
                DOTween.To(() => timeCount, a => timeCount = a, 1, 3)
                    .OnComplete(() =>
                {
                    bubbleClose();
                });
            }

           

            //消失
            void bubbleClose()
            {
                textBubble.GetComponentInChildren<Image>().DOFade(0, 1f);
                textBubble.GetComponentInChildren<Text>().DOFade(0, 1f);
            }

        }
    }
}
