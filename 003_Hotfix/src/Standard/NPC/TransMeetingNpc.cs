/*
 * Lists timed meetings that a portal-like object can send the player to, built from the client
 * functions its network object delivers. Each function's trigger parameter has the form
 * time,start,end|start,end and its description has the form type|destination. Every time pair
 * becomes a MeetingItem that remembers the function's index, and the list is sorted by start time
 * after each function is added. A player entering or leaving the trigger raises OnEncounter or
 * OnLeave once functions exist. Transfer finds the first item whose destination matches and sends
 * that function's trigger type and name as an interaction request.
 */
using System;
using System.Collections.Generic;
using Baidu.Zion.Internal.UI;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

namespace Hotfix.Standard.NPC
{
    public class TransMeetingNpc : XRBehaviour
    {
        public override void Awake()
        {
            _obj = BaseMono.ExtralDatas[0].parama.GetComponent<NetworkObject>();
            // Each delivery of client functions rebuilds the meeting list from scratch.
            _obj.OnReceiveClientFunction += OnReceiveClientFunction;
        }

        public override void OnTriggerEnter(Collider other)
        {
            Debug.Log("TransMeetingNpc::OnTriggerEnter");
            // Only colliders under a Player object count, and only after functions have been
            // received, so touching the trigger before that data arrives does nothing.
            if (other.GetComponentInParent<Player>() != null) //玩家可以交互,
            {
                if (functionList != null)
                {
                    if (functionList.Count > 0)
                    {
                        OnEncounter?.Invoke();
                    }
                }
            }
        }



        public override void OnTriggerExit(Collider other)
        {
            Debug.Log("TransMeetingNpc::OnTriggerExit");
            if (other.GetComponentInParent<Player>() != null) //玩家可以交互,
            {
                if (functionList != null)
                {
                    if (functionList.Count > 0)
                    {
                        OnLeave?.Invoke();
                    }
                }
            }
        }

        private NetworkObject _obj;
        private List<ClientFunction> functionList;
        public List<MeetingItem> meetingItems = new List<MeetingItem>();

        private void OnReceiveClientFunction(List<ClientFunction> clientFunction)
        {
            Debug.Log("[Zion] TransMeetingNpc::OnReceiveClientFunction");
            meetingItems.Clear();
            functionList = clientFunction;
            for (int i = 0; i < functionList.Count; i++)
            {
                // A function without the time, prefix stops parsing at that point: items from
                // earlier functions stay, and later functions are not read.
                if (!functionList[i].strTriggerParam.StartsWith("time,"))
                {
                    Debug.LogError("[Zion] TransMeetingNpc TriggerParam 格式错误" + functionList[i].strTriggerParam);
                    return;
                }
                // Example: time,900,1000|1400,1500 gives two items, with start and end 900/1000
                // and 1400/1500, both pointing at function i.
                var timeParams = functionList[i].strTriggerParam.Replace("time,", "").Split('|');
                foreach (var timeParam in timeParams)
                {
                    var time = timeParam.Split(',');

                    // The description is split again for each time pair. Index 0 is the meeting
                    // type and index 1 the destination, so a description without a | throws here.
                    var strDesc = functionList[i].strDesc.Split('|');

                    meetingItems.Add(new MeetingItem(i, strDesc[1], strDesc[0],
                        uint.Parse(time[0]), uint.Parse(time[1])));
                    Debug.Log(string.Format("TransMeeting Parameters: {0}, {1}, {2}, {3}", functionList[i].strName, functionList[i].strDesc,
                        uint.Parse(time[0]), uint.Parse(time[1])));
                }
                // Sorting after each function keeps the list ordered by start time, but items with
                // equal start times have no guaranteed order.
                meetingItems.Sort(MeetingItem.Compare);
            }
        }

        public Action OnEncounter;
        public Action OnLeave;
        /// <summary>
        /// Callback handed to SendInteractionRequest in Transfer.
        /// </summary>
        public Action<NetworkErrorCode, string> response;

        public void Transfer(string SpaceName)
        {
            if (functionList != null && functionList.Count > 0)
            {
                for (int i = 0; i < meetingItems.Count; i++)
                {
                    // Destinations must match exactly, and because the list is sorted the
                    // earliest-starting match wins. functionID maps back into functionList to
                    // build a request of the form "#" + trigger type + space + name.
                    if (meetingItems[i].destination == SpaceName)
                    {
                        _obj.SendInteractionRequest("#" + functionList[meetingItems[i].functionID].strTriggerType + " " + functionList[meetingItems[i].functionID].strName, response);
                        return;
                    }
                }
                // Reached only when no item matches the requested space.
                Debug.LogError(string.Format("[Zion] Space {0} Portal Not Found in this NPC!", SpaceName));
            }
            else
            {
                Debug.LogError(string.Format("[Zion] functionList not ready!"));
            }
        }

        public class MeetingItem
        {
            public MeetingItem(int functionID, string destination,
                string Meetingtype, uint startTime, uint endTime)
            {
                this.functionID = functionID;
                this.destination = destination;
                this.Meetingtype = Meetingtype;
                this.startTime = startTime;
                this.endTime = endTime;
            }

            /// <summary>
            /// 通过会议开始时间对会议Item进行比较
            /// </summary>
            /// <param name="meetingItem1"></param>
            /// <param name="meetingItem2"></param>
            /// <returns></returns>
            public static int Compare(MeetingItem meetingItem1, MeetingItem meetingItem2)
            {
                // Items are ordered by start time only; end time and destination play no part.
                if (meetingItem1.startTime < meetingItem2.startTime)
                {
                    return -1;
                }
                else if (meetingItem1.startTime > meetingItem2.startTime)
                {
                    return 1;
                }
                else return 0;
            }

            public int functionID;
            public string destination;
            public string Meetingtype;
            public uint startTime;
            public uint endTime;
        }
    }

}
