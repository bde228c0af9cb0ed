/*
 * Shows NPC speech bubbles picked from the NPC data's bubble ids: type 0 bubbles answer a click on
 * the NPC, and type 1 bubbles appear when the player comes near. Start sorts the bubbles, hooks
 * the click and starts a half-second coroutine that turns the bubble toward the player and checks
 * the distance. Both paths end in ShowTime, which sets and fades in the text, schedules the
 * fade-out and may play a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.NPC
{
    namespace NPCFunction
    {

        public class NPCBubbleFun : NPCFunBase
        {
            /// <summary>
            /// Type 0 bubbles, one picked at random per click; when this list is empty, clicks do
            /// nothing.
            /// </summary>
            List<NpcBubble> clickBubbles = new List<NpcBubble>();
            /// <summary>
            /// Type 1 bubbles, one picked at random on each approach.
            /// </summary>
            List<NpcBubble> closeBubbles = new List<NpcBubble>();
            Transform textBubble; //文本
            Transform player;  //玩家
            Vector3 TargetRotation;     //目标角度
            /// <summary>
            /// Arming flag for the proximity bubble: it is set while the player is out of range and
            /// cleared when a bubble shows, so one bubble plays per approach.
            /// </summary>
            bool show = false;  //页面UI是否显示
            NonPlayerData npcData;

            /// <summary>
            /// Set only when at least one type 1 bubble exists, so closeBubbles is never empty when
            /// ShowBubble indexes it.
            /// </summary>
            bool isClose;
            /// <summary>
            /// Proximity radius in world units; a later type 1 bubble's Offset overwrites an
            /// earlier one's.
            /// </summary>
            float closeOffest = 10;

            TeleportEventListener listenerClike;


            public override void Awake()
            {
                base.Awake();

                if (DllMain.curPlatform == DllMain.PlatForm.APP)
                {
                    player = Singleton2<Player>.Instance.hmdTransform;
                }
                else
                {
                    //在第一视角下使用第三视角的相机做billboard效果
                    player = Singleton2<Player>.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
                }

                textBubble = BaseMono.transform.Find("MoveNPC").Find("BubbleDialog");
                // OtherData must hold the NPC id as an integer string, or int.Parse throws.
                npcData = XRnpc.GetInstance().GetNpcData(int.Parse(BaseMono.OtherData));
                listenerClike = BaseMono.transform.Find("MoveNPC").GetComponent<TeleportEventListener>();
            }

            public override void Start()
            {
                base.Start();
                BaseMono.transform.Find("UrlCanvas").gameObject.SetActive(false);
           
                //获取所有气泡
                int[] bubbleIDArr = npcData.BubbleDialogID;

                for (int i = 0; i < bubbleIDArr.Length; i++)
                {
                    NpcBubble bubble = XRnpc.GetInstance().GetBubbleData(bubbleIDArr[i]);
                    // A missing bubble id is skipped and the remaining bubbles are still read.
                    if (bubble == null)
                    {
                        continue;
                    }
                    if (bubble.Type == 0)
                    {
                        clickBubbles.Add(bubble);
                    }
                    else if (bubble.Type == 1)
                    {
                        isClose = true;
                        closeOffest = bubble.Offset;
                        closeBubbles.Add(bubble);
                    }
                }
                listenerClike.onTriggerClick += OnClikeNpc;//添加单机监听

                BaseMono.StartCoroutine(bubbleLook());

                //文本初始化
                textBubble.GetComponentInChildren<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                textBubble.GetComponentInChildren<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                // The panel under the bubble gets a 1040 by 300 size and a pivot at its bottom
                // centre, so size changes keep its bottom edge in place.
                textBubble.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(1040, 300);
                textBubble.GetChild(0).GetChild(0).GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            }

            IEnumerator bubbleLook()
            {
                while (true)
                {
                    textBubble.LookAt(player);

                    if (isClose)
                    {
                        // Squared distances avoid a square root: with closeOffest 10 the bubble
                        // triggers when sqrMagnitude is below 100, that is within 10 units.
                        if ((player.position - textBubble.position).sqrMagnitude < closeOffest * closeOffest)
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
                    yield return new WaitForSeconds(0.5f);
                }

            }

            void OnClikeNpc(Teleport.GazeType type)
            {
                if (clickBubbles.Count == 0)
                {
                    return;
                }
                // Random.Range with int arguments excludes the upper bound, so with 3 bubbles num
                // is 0, 1 or 2.
                int num = UnityEngine.Random.Range(0, clickBubbles.Count);
                string tempText = clickBubbles[num].Text;
                ShowTime(tempText);
                try
                {

                    if (!clickBubbles[num].Audio.Equals(""))
                    {
                        AudioEffectPlayer.Instance.PlayEffect(clickBubbles[num].Audio, null);
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            }

            //显示气泡
            void ShowBubble()
            {
                // Fires only when armed, so staying in range does not repeat the bubble every half
                // second; show starts false, so a player already in range at start sees nothing
                // until leaving and returning.
                if (show)
                {
                    show = false;

                    int num = UnityEngine.Random.Range(0, closeBubbles.Count);
                    string tempText = closeBubbles[num].Text;
                    ShowTime(tempText);
                    try
                    {
                        if (!closeBubbles[num].Audio.Equals(""))
                        {
                            AudioEffectPlayer.Instance.PlayEffect(closeBubbles[num].Audio, null);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            public float ShowTime(string tempText)
            {
                // The display time is one second per 8 characters plus 2: a 24-character text
                // gives 24/8 + 2 = 5.
                float timeCount = tempText.Length / 8f;

                timeCount = timeCount + 2;

                textBubble.GetComponentInChildren<Text>().text = tempText;

                textBubble.GetComponentInChildren<Text>().DOFade(1, 1);
                // The tween is only a 3-second timer that drives timeCount toward 1 and then fades
                // the text out; the returned value is the length-based time computed above.
                DOTween.To(() => timeCount, a => timeCount = a, 1, 3)
                    .OnComplete(() =>
                {
                    bubbleClose();
                });
                return timeCount;
            }

            //消失
            void bubbleClose()
            {
                textBubble.GetComponentInChildren<Text>().DOFade(0, 1);
            }

        }
    }

}
