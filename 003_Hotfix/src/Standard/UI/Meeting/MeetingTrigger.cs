/*
 * Opens a meeting-venue window when the player meets a teleport NPC and closes it when they leave.
 * On an encounter it reads the server time. If a meeting whose type starts with "master" is
 * running, it loads the main-venue window for that meeting; otherwise it loads a sub-venue window
 * listing venues. Confirming either window sets the NPC's response handler, destroys the window
 * and asks the NPC to transfer. Replies and local checks are shown as fading tips. The open and
 * leave handlers share CurrentOpenWindow, so only one window is tracked at a time.
 */
using System;
using UnityEngine;
using Baidu.VR.Zion;
using UnityEngine.UI;
using DG.Tweening;
using Baidu.Zion.Internal.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using Hotfix.Standard.NPC;
using Hotfix.Core;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.UI.Meeting
{
    public class MeetingTrigger : XRBehaviour
    {
        public GameObject meetingTrigger;
        public TransMeetingNpc transMeetingNpc;

        /// <summary>
        /// Holds the destination of the running main meeting. It is set before the main window
        /// loads and used when that window is confirmed.
        /// </summary>
        private string SelectedMeeting;
        private GameObject CurrentOpenWindow;
        private string errWording;

        public override void Awake()
        {
            meetingTrigger = BaseMono.ExtralDatas[0].parama.gameObject;
            transMeetingNpc = meetingTrigger.GetXRComponent<TransMeetingNpc>();
            // Subscribed once in Awake, so these handlers run for every encounter and leave of
            // that NPC.
            transMeetingNpc.OnEncounter += OnOpenMeetingPlaceWindow;
            transMeetingNpc.OnLeave += OnDestoryMeetingPlaceWindow;
        }
        void OnDestoryMeetingPlaceWindow()
        {
            // A window already destroyed by its own buttons compares equal to null through Unity's
            // overloaded equality, so this check and the open guard treat it as gone.
            if (CurrentOpenWindow != null)
            {
                Zion.Instance.uiCanvas.Close(CurrentOpenWindow);
                GameObject.Destroy(CurrentOpenWindow);
                CurrentOpenWindow = null;
            }
        }


        void OnOpenMeetingPlaceWindow()
        {
            if (CurrentOpenWindow != null)
            {
                Debug.LogError("[Zion] MeetingPlaceWindow exists!");
                return;
            }
            if (transMeetingNpc.meetingItems == null)
            {
                Debug.LogError("[Zion] transMeetingNpc Not Ready!");
                return;
            }
            // SvrTimestamp is treated as milliseconds and divided down to whole seconds; a result
            // of zero means no server time is available yet.
            uint time = (uint)(NetworkManager.Instance.SvrTimestamp / 1000);
            if (time == 0)
            {
                DateTime now = DateTime.Now;
                now = now.ToUniversalTime();
                // Ticks are 100 ns each, so ticks since the Unix epoch divided by 10,000,000 give
                // seconds, the same unit as the server value.
                time = (uint)((now.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / 10000000);
            }
            Debug.Log("Current Server Time: " + time);
            for (int i = 0; i < transMeetingNpc.meetingItems.Count; i++)
            {
                // The first master meeting whose time range strictly contains the current time
                // wins. A time exactly equal to startTime or endTime does not match.
                if (transMeetingNpc.meetingItems[i].Meetingtype.StartsWith("master") && time > transMeetingNpc.meetingItems[i].startTime && time < transMeetingNpc.meetingItems[i].endTime)
                {
                    SelectedMeeting = transMeetingNpc.meetingItems[i].destination;
                    Debug.Log("[Zion] MeetingTrigger Main Conference");
                    Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MainMeetingPlaceWindow.prefab")).Completed += OnMainMeetingPlaceWindowLoadComplete;
                    return;
                }
            }

            Debug.Log("[Zion] MeetingTrigger Sub Conference");

            Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MeetingPlaceWindow.prefab")).Completed += OnMeetingPlaceWindowLoadComplete;
        }

        void OnMainMeetingPlaceWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            // CurrentOpenWindow is set only once loading finishes, not when the load starts.
            GameObject go = GameObject.Instantiate(obj.Result);
            CommonRemindWindow component = go.GetComponent<CommonRemindWindow>();

            Zion.Instance.uiCanvas.Open(go);
            CurrentOpenWindow = go.gameObject;
            component.onConfirmClick.AddListener(() =>
            {
                // The handler replaces any earlier one, so each response shows one tip.
                transMeetingNpc.response = (NetworkErrorCode errorCode, string errorStr) =>
                {
                    // Every reply, OP_DONE included, loads and shows a tip; for OP_DONE the tip
                    // carries the go-to-venue wording.
                    Debug.LogError($"[Zion] [transMeetingNpc.response] errorCode:{errorCode.ToString()},errorStr:{errorStr}");
                    Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MeetingTips.prefab")).Completed += (AsyncOperationHandle<GameObject> _obj) =>
                    {
                        switch (errorCode)
                        {
                            case NetworkErrorCode.OP_DONE:
                                errWording = "前往会场";
                                break;
                            case NetworkErrorCode.MEETING_ROOM_NOT_AVAILABLE_FOR_USE:
                                errWording = "当前会场未到开放时间，请关注官方公布的会议时间";
                                break;
                            case NetworkErrorCode.MEETING_ROOM_FULL:
                                errWording = "会场人数已满";
                                break;
                            default:
                                errWording = "未知错误：" + errorCode.ToString();
                                break;
                        }
                        Tips(_obj, errWording);
                    };
                };

                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
                // Transfers to the destination chosen when the window opened; the meeting time is
                // not checked again at confirm.
                transMeetingNpc.Transfer(SelectedMeeting);
            });
            component.onCancelClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });
        }


        void OnMeetingPlaceWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = GameObject.Instantiate(obj.Result);
            Zion.Instance.uiCanvas.Open(go);
            CurrentOpenWindow = go.gameObject;
            CommonRemindWindow component = go.GetComponent<CommonRemindWindow>();
            MeetingPlaceWindow meetingPlace = go.GetXRComponent<MeetingPlaceWindow>();
            meetingPlace._transMeetingNpc = this.transMeetingNpc;
            component.onConfirmClick.AddListener(() =>
            {
                // An empty now_meeting means no venue was picked, so the window stays open and a
                // tip is shown.
                if (meetingPlace.now_meeting == "")
                {
                    Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MeetingTips.prefab")).Completed += (AsyncOperationHandle<GameObject> _obj) => { Tips(_obj, "请选择一个会场"); };
                    return;
                }
                if (!meetingPlace.now_is_start)
                {
                    // Clears the selection, so the next confirm asks for a venue again.
                    meetingPlace.now_meeting = "";
                    Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MeetingTips.prefab")).Completed += (AsyncOperationHandle<GameObject> _obj) => { Tips(_obj, "当前会场未到开放时间，请关注官方公布的会议时间"); };
                    return;
                }

                transMeetingNpc.response = (NetworkErrorCode errorCode, string errorStr) =>
                {
                    // Success shows nothing; any other code shows the server's errorStr as a tip.
                    if (errorCode == NetworkErrorCode.OP_DONE)
                    {
                        Debug.Log("Success");
                        return;
                    }
                    Debug.LogError("[Zion] ErrorCode " + errorCode + " ErrorStr " + errorStr);
                    Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MeetingTips.prefab")).Completed += (AsyncOperationHandle<GameObject> _obj) => { Tips(_obj, errorStr); };
                    return;
                };
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
                transMeetingNpc.Transfer(meetingPlace.now_meeting);
            });
            component.onCancelClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });
            // The buttons are built after the window is opened and wired. A count of zero or less
            // closes the window again and shows the not-yet-open tip.
            int i = meetingPlace.CreateConferenceBtns();
            if (i <= 0)//防止进入子会场时间超过了会场关闭时间
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
                Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/MeetingTips.prefab")).Completed += (AsyncOperationHandle<GameObject> _obj) => { Tips(_obj, "当前会场未到开放时间，请关注官方公布的会议时间"); };
            }

        }

        void Tips(AsyncOperationHandle<GameObject> obj, string tips)
        {
            Debug.LogError(tips);
            // Each call creates a new tip. The image and text fade to transparent over 5 s, and
            // the object is destroyed when the image fade ends.
            GameObject go = GameObject.Instantiate(obj.Result);
            Zion.Instance.uiCanvas.Open(go);
            Image image = go.GetComponent<Image>();
            // The tip prefab needs a child named Content that carries a Text component.
            Text text = go.transform.Find("Content").GetComponent<Text>();
            text.text = tips;
            image.DOFade(0, 5f).OnComplete(() =>
            {
                Destroy(go);
            });
            text.DOFade(0, 5f);
        }
    }
}
