/*
 * Drives scene animations and mode switches from the playback position of a media player. An
 * NPC_Wigwam message supplies a script string, which processNpcScript parses into entries with
 * start and end pts, keeping only the names known from the AnimCtrlStore. Once StartPts supplies
 * the player, Update reads the position every frame. Each entry fires its start action once when
 * pts enters [start, stop) and its stop action once when pts reaches stop, and isStart records
 * which side the entry is on. Some names map to messages or flags, while the rest play or freeze
 * an Animator.
 */
using System.Collections.Generic;
using com.ootii.Messages;
using UnityEngine;
using Hotfix.Standard.Wigwam;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;


namespace Hotfix.Standard.NPC.Conference
{

    public class PtsController : XRBehaviour
    {
        private AnimCtrlStore _animStore;//动画存储对象

        private List<AnimGo> AnimGos;//动画物体
        private AnimCtrl defaultAnim;//默认动画
        private float TimeGranularity;//时间分辨率

        /// <summary>
        /// The last value from GetSeekPosition; it is compared directly with the script's start and
        /// end values, so both must use the same unit.
        /// </summary>
        private long pts;//当前pts
        private string npcScript;//npcScript

        private MediaPlayerCtrl m_MediaPlayerCtrl;

        private WigwamKind m_Kind;

        /// <summary>
        /// Maps each name to its AnimGo; any script name missing from this map is dropped by
        /// processNpcScript.
        /// </summary>
        private Dictionary<string, AnimGo> AnimMapGameObject;
        private List<PtsAnimCtrl> animCtrls;//动画列表

        public override void Awake()
        {
            MessageDispatcher.AddListener("NPC_Wigwam", OnReceiveData);
            Transform animStoreObj = BaseMono.ExtralDatas[0].parama;

            _animStore = animStoreObj.GetComponent<AnimCtrlStore>();
            AnimGos = _animStore.AnimGos;
            defaultAnim = _animStore.defaultAnim;
            TimeGranularity = _animStore.TimeGranularity;

            animCtrls = new List<PtsAnimCtrl>();

            AnimMapGameObject = new Dictionary<string, AnimGo>();
            for (var i = 0; i < AnimGos.Count; i++)
            {
                // Dictionary.Add throws on a duplicate animName, including a store entry that
                // shares the default animation's name.
                AnimMapGameObject.Add(AnimGos[i].animName, new AnimGo(AnimGos[i].animName, AnimGos[i].animGo));
            }
            AnimMapGameObject.Add(defaultAnim.animName, new AnimGo(defaultAnim.animName, defaultAnim.animGo));

        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener("NPC_Wigwam", OnReceiveData);
        }

        /*
         * 播客器开始后处理相关pts并执行动画
         */
        public void StartPts(WigwamKind kind, MediaPlayerCtrl mediaPlayerCtrl)
        {

            m_MediaPlayerCtrl = mediaPlayerCtrl;
            m_Kind = kind;
        }

        public override void Update()
        {

            // The Part kind never drives animations, and nothing runs until StartPts has supplied
            // a player.
            if (m_Kind == WigwamKind.Part)
            {
                return;
            }

            if (m_MediaPlayerCtrl == null)
            {
                return;
            }

            pts = m_MediaPlayerCtrl.GetSeekPosition();

            for (int i = 0; i < animCtrls.Count; i++)
            {

                if (animCtrls[i].isStart)
                {

                    // The stop check applies only to started entries, so an entry whose whole
                    // window is skipped (e.g. a seek from before start to after stop) never starts
                    // and never stops.
                    if (pts >= animCtrls[i].stopPts)
                    {
                        //临时解决singleMode关闭的问题
                        if (animCtrls[i].animCtrl.animName == "singleMode")
                        {
                            // Stopping singleMode only clears the flag when it is set; no message
                            // is sent.
                            if (ClientManager.Instance.ForceSingleMode)
                            {
                                ClientManager.Instance.ForceSingleMode = false;

                            }

                        }
                        else if (animCtrls[i].animCtrl.animName == "flyingMode")
                        {
                            MessageDispatcher.SendMessageData("EndFlyingMode", null);

                        }
                        else if (animCtrls[i].animCtrl.animName == "meetingMode")
                        {
                            MessageDispatcher.SendMessageData("EndMeetingMode", null);

                        }
                        else if (animCtrls[i].animCtrl.animName == "manMachine")
                        {
                            animCtrls[i].animCtrl.animGo.SetActive(false);
                        }
                        else if (animCtrls[i].animCtrl.animName != "leaveConference" && animCtrls[i].animCtrl.on)
                        {
                            // Any other started name ends through EndAim; leaveConference has no
                            // stop action.
                            EndAim(animCtrls[i].animCtrl);
                        }

                        Debug.Log("[Zion][PtsController][update]trigger stop pts, name:" + animCtrls[i].animCtrl.animName + ", pts:" + pts);
                        // The entry goes back to not started, so if pts later returns into its
                        // range, e.g. after a backward seek, its start action can run again.
                        animCtrls[i].isStart = false;
                    }

                }
                else
                {

                    // The range is half-open: with start 1000 and stop 5000, pts 1000 starts the
                    // entry and pts 5000 does not.
                    if (pts >= animCtrls[i].startPts && pts < animCtrls[i].stopPts)
                    {

                        if (animCtrls[i].animCtrl.animName == "singleMode")
                        {
                            // The enter message is sent only on the change of state, so a
                            // singleMode entry that starts while the mode is already forced does
                            // nothing.
                            if (!ClientManager.Instance.ForceSingleMode)
                            {
                                ClientManager.Instance.ForceSingleMode = true;
                                Debug.Log("[Zion][PtsController][update]StartSingleMode:");
                                MessageDispatcher.SendMessage(WigwamController.EnterSingleModeEvent, 0);
                            }

                        }
                        else if (animCtrls[i].animCtrl.animName == "flyingMode")
                        {
                            MessageDispatcher.SendMessage(WigwamController.FlyMode, 0);

                        }
                        else if (animCtrls[i].animCtrl.animName == "meetingMode")
                        {

                            MessageDispatcher.SendMessage(WigwamController.WigwamModel, 0);
                        }
                        else if (animCtrls[i].animCtrl.animName == "manMachine")
                        {
                            animCtrls[i].animCtrl.animGo.SetActive(true);
                        }
                        else if (animCtrls[i].animCtrl.animName == "leaveConference")
                        {
                            MessageDispatcher.SendMessage(WigwamController.ExitMode, 0);

                        }
                        else if (!animCtrls[i].animCtrl.on)
                        {
                            // Remaining names play the Animator state of the same name; the on
                            // flag keeps the same AnimCtrl from being started twice.
                            StartAim(animCtrls[i].animCtrl);
                        }

                        Debug.Log("[Zion][PtsController][update]trigger start pts, name:" + animCtrls[i].animCtrl.animName + ", pts:" + pts);
                        animCtrls[i].isStart = true;
                    }
                }
            }

        }

        public void OnReceiveData(IMessage rMessage)
        {


            // Casts the message data to MapObjectInfo; the script is read only when
            // usr.sceneani.params holds a string.
            MapObjectInfo mapObjectInfo = (MapObjectInfo)rMessage.Data;

            Debug.Log("[Zion][PtsController][OnReceiveData]data:" + mapObjectInfo);

            if (mapObjectInfo.Object.Pool.AllVars.TryGetValue("usr.sceneani.params", out VarObj varObj) && varObj != null && varObj.Var is string)
            {

                npcScript = (string)varObj.Var;
                processNpcScript(npcScript);
            }
        }

        private void EndAim(AnimCtrl animatorGo)
        {
            try
            {
                // Freezes the animator on the first frame of its current clip, then destroys the
                // object; any exception, e.g. when there is no current clip, is caught and logged,
                // and the destroy is then skipped.
                var ani = animatorGo.animGo.GetComponent<Animator>();
                if (ani != null)
                {
                    var clipInfos = ani.GetCurrentAnimatorClipInfo(0);
                    var clipInfo = new AnimatorClipInfo();
                    if (clipInfos.Length > 0)
                    {
                        clipInfo = clipInfos[0];
                    }

                    ani.Play(clipInfo.clip.name, 0, 0);
                    ani.speed = 0;
                }
                animatorGo.on = true;

                GameObject.Destroy(animatorGo.animGo);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[Zion][PtsController][EndAim]No Such Animation " + animatorGo.animName);
            }

        }
        private void StartAim(AnimCtrl animatorGo)
        {
            try
            {
                var ani = animatorGo.animGo.GetComponent<Animator>();
                if (ani != null)
                {
                    ani.enabled = true;
                    // Playback mode is left before Play so the state begins from normalized time 0
                    // at speed 1.
                    ani.StopPlayback();
                    ani.speed = 1;
                    ani.Play(animatorGo.animName, 0, 0);
                }

                animatorGo.on = true;
            }
            catch (System.Exception e)
            {
                Debug.LogError("[Zion][PtsController][EndAim] PlayAnim Failed: " + animatorGo.animName);
            }
        }

        /*
        * 处理动画脚本
        */
        public void processNpcScript(string npcScript)
        {
            // Each new script replaces the whole entry list, including started entries, without
            // running their stop actions.
            animCtrls.Clear();
            Debug.Log($"[Zion][PtsController][processNpcScript]Script:{npcScript}");
            //处理空格
            npcScript = npcScript.Replace(" ", "");
            //支持同时开启动画
            var ptss = npcScript.Split(';');
            // Entries are split on ';' and fields on ','; fields are positional: 0 name, 2
            // start_pts, 3 end_pts, 4 is_repeat, and field 1 is not read. E.g.
            // "name:flyingMode,x,start_pts:100,end_pts:900,is_repeat:0" gives start 100, end 900,
            // not repeating.
            foreach (var pts in ptss)
            {

                var item = pts.Split(',');

                // A malformed or missing field throws here and stops parsing the rest of the
                // script, while entries already added are kept.
                var starttime = long.Parse(item[2].Replace("start_pts:", ""));
                var endtime = long.Parse(item[3].Replace("end_pts:", ""));
                // Any nonzero is_repeat value counts as true.
                var isrepeat = int.Parse(item[4].Replace("is_repeat:", "")) == 0 ? false : true;

                //动画名称
                var name = item[0].Replace("name:", "");

                Debug.Log("[Zion][PtsController][processNpcScript]name:" + name + ", start_pts:" + starttime + ", end_pts:" + endtime);
                Debug.LogWarning(name + " " + starttime + " " + endtime);

                // Each entry gets a new AnimCtrl with on set to false, but shares the mapped
                // GameObject with any other entry of the same name.
                if (AnimMapGameObject.ContainsKey(name))
                {
                    AnimCtrl animCtrl = new AnimCtrl(name, AnimMapGameObject[name].animGo, false, isrepeat);
                    animCtrls.Add(new PtsAnimCtrl(animCtrl, starttime, endtime));
                }
            }
        }

    }
}
