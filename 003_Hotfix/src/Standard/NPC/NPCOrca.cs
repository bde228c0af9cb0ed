/*
 * Moves an orca NPC when it is clicked. Awake records the world positions of the MovePosition
 * children and reads OtherData as an integer. Start hooks the click to OrcaMove when that value is
 * 0, which sends the orca to a random recorded point, and to RandomOrcaMove otherwise, which sends
 * it to a random local point in a square of that size. Each move turns the orca over one second,
 * travels over ten and holds the isSwimming animator flag true until arrival. Move, npcRot and
 * LoopMove form a loop that visits the recorded points in order.
 */
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using UnityEngine;

namespace Hotfix.Standard.NPC  
{
    namespace NPCFunction
    {
        public class NPCOrca : XRBehaviour
        {
            List<Vector3> movePosition = new List<Vector3>();
            int posNumber = -1;
            Transform tranMove;
            Transform npc;
            Animator _anim;
            TeleportEventListener listenerClike;    //监听
            /// <summary>
            /// A value of 0 selects the waypoint mode; any other value is the side of the square,
            /// in local units, for random targets.
            /// </summary>
            int limits;//是否是限域虎鲸  

            public override void Awake()
            {
                base.Awake();
                tranMove = BaseMono.transform.Find("MovePosition");
                npc = BaseMono.transform.Find("MoveNPC");
                _anim = BaseMono.transform.Find("MoveNPC").GetComponentInChildren<Animator>();
                for (int i = 0; i < tranMove.childCount; i++)
                {
                    movePosition.Add(tranMove.GetChild(i).position);
                }
                listenerClike = BaseMono.transform.Find("MoveNPC").GetComponent<TeleportEventListener>();
                limits = int.Parse(BaseMono.OtherData);
            }

            public override void Start()
            {
                base.Start();

                if (limits == 0)
                {
                    listenerClike.onTriggerClick += OrcaMove;
                }
                else
                {
                    listenerClike.onTriggerClick += RandomOrcaMove;
                }
                

            }
            void OrcaMove(Teleport.GazeType type)
            {
                // Needs at least one MovePosition child; each click starts new turn and move
                // tweens toward the chosen point.
                int n = Random.Range(0, movePosition.Count);
                Vector3 rangePos = movePosition[n];
                _anim.SetBool("isSwimming", true);
                npc.DOLookAt(rangePos, 1f);
                npc.DOMove(rangePos, 10f).OnComplete(() =>
                {
                    _anim.SetBool("isSwimming", false);
                });
            }

            void RandomOrcaMove(Teleport.GazeType type)
            {
                // Integer Random.Range excludes the maximum: limits 20 gives x and z from 0 to 19,
                // with y fixed at 0 in the parent's space.
                int x = Random.Range(0, limits);
                int z = Random.Range(0, limits);
                Vector3 rangePos = new Vector3(x, 0, z);//获取随机坐标
                float sqrnumber = (npc.position - rangePos).sqrMagnitude;
                float sp = 50f;
                float time = sqrnumber / sp;

                _anim.SetBool("isSwimming", true);
                // The target is local to the parent, so it is converted to world space for
                // DOLookAt, while DOLocalMove takes it as is.
                npc.DOLookAt(npc.parent.TransformPoint(rangePos), 1f);
                npc.DOLocalMove(rangePos, 10f).OnComplete(() =>
                {
                    _anim.SetBool("isSwimming", false);
                });
            }
            float Move(int pos)
            {
                Vector3 TargetPos = movePosition[pos];
                _anim.Play("Orca_Swim");
                float sqrnumber = (npc.position - TargetPos).sqrMagnitude;
                float sp = 10;
                // The duration is the squared distance over 10: a waypoint 20 units away takes
                // 400/10 = 40 seconds.
                float time = sqrnumber / sp;
                npc.DOMove(TargetPos, time);

                return time;


            }
            IEnumerator LoopMove()
            {
                // posNumber starts at -1, so the first pass goes to waypoint 0, and after the last
                // waypoint it wraps back to 0; each step turns, waits half a second, then waits
                // for the move's own duration.
                while (true)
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
                    //目标朝向
                    npcRot(posNumber);
                    yield return new WaitForSeconds(0.5f);

                    //运动时间
                    yield return new WaitForSeconds(Move(posNumber));
                    //运动完成

                }


            }
            void npcRot(int pos)
            {
                _anim.Play("Orca_Swim");
                npc.DOLookAt(movePosition[pos], 1f);
            }
        }

    }

}
