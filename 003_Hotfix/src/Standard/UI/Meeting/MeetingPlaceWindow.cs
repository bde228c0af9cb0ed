/*
 * Builds one button per branch session that has not ended, from _transMeetingNpc.meetingItems, and
 * records which one the user picks. CreateConferenceBtns reads the server clock and destroys the
 * buttons from its previous call. It then clones a template button under a content container for
 * each session that is running or still to come, and labels it as running or with its local start
 * time. A click writes the session's destination into now_meeting and whether it had started into
 * now_is_start. OnEnable empties now_meeting.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Baidu.VR.Zion.Internal.Message;
using LitJson;
using Baidu.VR.Zion.Global.Message;
using Hotfix.Standard.NPC;
using System;
using Baidu.VR;
using System.Collections.Generic;
using Baidu.VR.Zion;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.UI.Meeting
{
    /// <summary>
    /// Lists meeting items whose type starts with "branch" and that are not over yet, one button
    /// each. A click records the chosen destination in now_meeting.
    /// </summary>
    public class MeetingPlaceWindow : XRBehaviour
    {
        private Transform _content;

        private GameObject _get_on_button;

        public TransMeetingNpc _transMeetingNpc;

        public override void Awake()
        {
            // Slot 0 of ExtralDatas is the container the buttons are parented to; slot 1 is the
            // template button cloned for each session.
            _content = BaseMono.ExtralDatas[0].parama.GetComponent<Transform>();
            _get_on_button = BaseMono.ExtralDatas[1].parama.gameObject;
        }

        public override void OnEnable()
        {
            // Clears the last pick whenever the window is shown, so now_meeting reads empty until
            // a button is clicked again.
            now_meeting = "";
        }

        private ulong now_time;
        public string now_meeting;
        public bool now_is_start;
        public bool is_conform_time;
        List<GameObject> mlist_GoCache = new List<GameObject>();

        // 创建
        public int CreateConferenceBtns()
        {
            // Server timestamp divided by 1000 and truncated to uint, which puts it in the same
            // unit as startTime and endTime; e.g. 123456789 becomes 123456.
            now_time = (uint)(Baidu.VR.Singleton2<Baidu.VR.Zion.NetworkManager>.Instance.SvrTimestamp / 1000);
            // Without this, every call would add a second set of buttons next to the old ones.
            ClearActivityItems();
            Debug.Log("_transMeetingNpc.Meetingtype.Count:" + _transMeetingNpc.meetingItems.Count);
            int _conference_ = 0;
            for(int i = 0; i < _transMeetingNpc.meetingItems.Count; i++)
            {
                if (_transMeetingNpc.meetingItems[i].Meetingtype.StartsWith("branch"))
                {
                    // Halls not over yet are listed: a running one as such, a later one with its
                    // start time.
                    if (now_time < _transMeetingNpc.meetingItems[i].endTime)
                    {
                        GameObject _btnItem = UnityEngine.Object.Instantiate(_get_on_button, _content); ;
                        _btnItem.transform.localPosition = Vector3.zero;
                        _btnItem.transform.localScale = Vector3.one;
                        _btnItem.transform.Find("Text").GetComponent<Text>().text = _transMeetingNpc.meetingItems[i].destination;
                        // Both comparisons are strict, so at exactly now_time == startTime the
                        // session counts as not started and shows its start time instead.
                        if (now_time > _transMeetingNpc.meetingItems[i].startTime && now_time < _transMeetingNpc.meetingItems[i].endTime)
                        {
                            _btnItem.transform.Find("TextTime").GetComponent<Text>().text = "<color=#FEAB2E>进行中...</color>";
                        }
                        else
                        {
                            System.DateTime date = GetTimeFormattedStr((int)_transMeetingNpc.meetingItems[i].startTime);
                            // Month-day pattern followed by the short time pattern of the current
                            // culture, joined with no separator.
                            _btnItem.transform.Find("TextTime").GetComponent<Text>().text = date.GetDateTimeFormats('M')[0].ToString() + date.GetDateTimeFormats('t')[0].ToString();
                        }
                        _btnItem.gameObject.SetActive(_transMeetingNpc.meetingItems[i].endTime > now_time);
                        // Copied into locals inside the loop so each click handler keeps its own
                        // session's values instead of reading meetingItems[i] after the loop has
                        // moved on.
                        bool InBetween = _transMeetingNpc.meetingItems[i].startTime < now_time && _transMeetingNpc.meetingItems[i].endTime > now_time;
                        string MeetingName = _transMeetingNpc.meetingItems[i].destination;
                        _btnItem.gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            now_is_start = InBetween;
                            now_meeting = MeetingName;
                            Debug.Log("[Zion] 分会场 点击了" + now_meeting);
                        });

                        mlist_GoCache.Add(_btnItem);
                        _conference_++;
                    }
                }
            }
            // Counts created buttons only. 0 means every branch session is over.
            return _conference_;
        }

        private void ClearActivityItems()
        {
            if (mlist_GoCache.Count > 0)
            {
                for (int i = mlist_GoCache.Count - 1; i >= 0; i--)
                {
                    UnityEngine.Object.Destroy(mlist_GoCache[i]);
                }
            }
            mlist_GoCache.Clear();
        }

        private DateTime GetTimeFormattedStr(int _unixtime)
        {
            // The 1970 epoch is converted to local time, then the seconds are added as 100 ns
            // ticks, 10,000,000 per second; e.g. 90 becomes 900,000,000 ticks, 1 min 30 s after
            // the local epoch.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime = _unixtime * 10000000L;
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }
    }
}
