/*
 * Walks an NPC along the MovePosition waypoints in a loop, with one AITree entry per waypoint
 * giving the walk animation, the speed and an action to run on arrival. LoopMove sets the order:
 * it picks the next waypoint, runs its action through AIDo and waits the time that returns, turns
 * toward the waypoint, then moves and waits out the move's duration. Actions can show a speech
 * bubble with optional sound, play a named animator state for its clip length, or run a three-part
 * sequence with fixed lead-in and lead-out states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.NPC
{
    namespace NPCFunction
    {
        public class NPCPathFindFun : NPCFunBase
        {
            List<Vector3> movePosition = new List<Vector3>();
            int posNumber = -1;
            Transform tranMove;
            Transform npc;
            Animator _anim;
            Transform textBubble;
            NonPlayerData npcData;
            /// <summary>
            /// Indexed by waypoint number; Move and npcRot read it without a bounds check, so it
            /// needs an entry for each waypoint.
            /// </summary>
            AITree[] arTrees;

            public override void Awake()
            {
                base.Awake();
                tranMove = BaseMono.transform.Find("MovePosition");
                npc = BaseMono.transform.Find("MoveNPC");
                textBubble = BaseMono.transform.Find("MoveNPC").Find("BubbleDialog");
                _anim = BaseMono.transform.Find("MoveNPC").GetComponentInChildren<Animator>();
                for (int i = 0; i < tranMove.childCount; i++)
                {
                    movePosition.Add(tranMove.GetChild(i).position);
                }
                npcData = XRnpc.GetInstance().GetNpcData(int.Parse(BaseMono.OtherData));
                arTrees = npcData.AITree;
            }

            public override void Start()
            {
                base.Start();
                BaseMono.transform.Find("UrlCanvas").gameObject.SetActive(false);
                BaseMono.StartCoroutine(LoopMove());
            }

            //运动方法
            float Move(int pos)
            {
                Vector3 TargetPos = movePosition[pos];
                _anim.Play(arTrees[pos].AnimName);
                float sqrnumber = (npc.position - TargetPos).sqrMagnitude;
                float sp = arTrees[pos].Speed;
                // The duration is squared distance over Speed: 6 units at Speed 12 takes 36/12 = 3
                // seconds, and 12 units takes 144/12 = 12 seconds; a Speed of 0 with a nonzero
                // distance gives an infinite time.
                float time = sqrnumber / sp;
                // NPC id 104 uses DOTween's default ease; every other NPC moves at a constant
                // rate.
                if (npcData.NpcId != 104)
                {
                    npc.DOMove(TargetPos, time).SetEase(Ease.Linear);
                }
                else
                {
                    npc.DOMove(TargetPos, time);
                }


                return time;
            }

            IEnumerator LoopMove()
            {
                while (true)
                {
                    float waitTime;
                    if (UnityEngine.Random.Range(0, 2) == 10)
                    {
                        _anim.Play("zhan");
                        waitTime = 5;
                    }
                    else
                    {
                        //判断位置是不是比集合数量小1，如果是+1，不是重置
                        if (posNumber < movePosition.Count - 1)
                        {
                            posNumber++;
                        }
                        else
                        {
                            posNumber = 0;
                        }
                        //ai 对话
                        float time = AIDo(posNumber);
                        // This wait covers the action, such as a bubble's display time or an
                        // animation clip's length, before the NPC turns.
                        yield return new WaitForSeconds(time);

                        //目标朝向
                        npcRot(posNumber);
                        yield return new WaitForSeconds(0.5f);
                        // The loop waits out the returned move duration, so the next action starts
                        // on arrival.
                        waitTime = Move(posNumber);
                    }
                    yield return new WaitForSeconds(waitTime);
                }
            }

            void npcRot(int pos)
            {
                // A failure here is logged with the object and animation name, and the turn toward
                // the waypoint still happens.
                try
                {
                    _anim.Play(arTrees[pos].AnimName);
                }
                catch (Exception)
                {
                    Debug.Log(BaseMono.gameObject.name + "******没有动画************" + arTrees[pos].AnimName);
                }
                npc.DOLookAt(movePosition[pos], 1f);
            }

            float AIDo(int pos)
            {
                float temp = 0;
                // Waypoints past the end of arTrees, and unknown action names, get no action and a
                // 0-second wait.
                if (pos < arTrees.Length)
                {
                    if (arTrees[pos].Name == "NPCOneBubbleFun")
                    {
                        try
                        {
                            // Parm must be an integer bubble id; a parse failure or a missing
                            // bubble lands in the outer catch, which logs Parm and returns 0.
                            NpcBubble bubble = XRnpc.GetInstance().GetBubbleData(int.Parse(arTrees[pos].Parm));
                            string tempText = bubble.Text;
                            try
                            {

                                if (!bubble.Audio.Equals(""))
                                {
                                    AudioEffectPlayer.Instance.PlayEffect(bubble.Audio, null);
                                }
                            }
                            catch (Exception)
                            {

                                // An audio failure is rethrown to the outer catch, so the text is
                                // not shown and the wait is 0.
                                throw;
                            }

                            temp = ShowTime(tempText);

                        }
                        catch (Exception)
                        {
                            Debug.LogError("表信息错误" + arTrees[pos].Parm);
                        }
                    }
                    else if (arTrees[pos].Name == "NPCPlayAmin")
                    {
                        temp = NPCDoAmin(arTrees[pos].Parm);
                    }else if (arTrees[pos].Name == "NoAction")
                    {
                        temp = 0;
                    }
                    else if(arTrees[pos].Name == "NPCNeZhaPlayAmin")
                    {
                        temp = NeZhaDoAmin(arTrees[pos].Parm);
                    }

                }
                return temp;
            }

            float NPCDoAmin(string name)
            {
                float TempTime = 0;
                _anim.Play(name);
                // The clip is found by matching its name to the state name, so both must be equal;
                // with no match the wait is 0, and if several match the last one wins.
                AnimationClip[] TempClip = _anim.runtimeAnimatorController.animationClips;
                foreach (AnimationClip item in TempClip)
                {
                    if (item.name.Equals(name))
                    {
                        TempTime = item.length;
                    }
                }
                return TempTime;
            }

            float NeZhaDoAmin(string name)
            {
                float TempTime = 0;
                AnimationClip[] TempClip = _anim.runtimeAnimatorController.animationClips;
                foreach (AnimationClip item in TempClip)
                {
                    if (item.name.Equals(name))
                    {
                        TempTime = item.length;
                    }
                }
                BaseMono.StartCoroutine(NeZhaAnim(name, TempTime));
                // The extra 5 seconds cover the 3-second "xia_che" lead-in and the 2-second
                // "shang_che" lead-out: a 4-second clip gives 3 + 4 + 2 = 9, which LoopMove waits
                // while NeZhaAnim plays the sequence.
                return TempTime+5;
            }

            IEnumerator NeZhaAnim(string name, float tempTime)
            {
                _anim.Play("xia_che");
                yield return new WaitForSeconds(3);
                _anim.Play(name);
                yield return new WaitForSeconds(tempTime);
                _anim.Play("shang_che");
                yield return new WaitForSeconds(2);
            }

            public float ShowTime(string tempText)
            {
                // The returned wait is one second per 8 characters plus 2, so 16 characters give 4
                // seconds; the bubble itself fades out after the separate 3-second tween below.
                float timeCount = tempText.Length / 8f;
                timeCount = timeCount + 2;

                textBubble.GetComponentInChildren<Text>().text = tempText;

                textBubble.GetComponentInChildren<Image>().DOFade(1, 1f);
                textBubble.GetComponentInChildren<Text>().DOFade(1, 1f);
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
                textBubble.GetComponentInChildren<Image>().DOFade(0, 1f);
                textBubble.GetComponentInChildren<Text>().DOFade(0, 1f);
            }
        }

    }

}
