/*
 * Lists the activities of the area selected on the space map and offers navigation to that area.
 * Start reads the area from SpaceMap, fills the two introduction texts, and sends a
 * GetActivityList request through MessageDispatcher. The response callback hands the array to
 * OnCheckData, which drops finished activities, splits the rest into ongoing and upcoming, sorts
 * both, destroys the rows from the previous pass, and clones the row template once per activity.
 * Each row's image is downloaded by a coroutine on the BaseMono host. The navigation button asks
 * for a route from the player to the area, hands it to the minimap and closes the page; the back
 * button only closes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using DG.Tweening;
using UnityEngine.Events;
using Hotfix.Standard;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Playables;
using Baidu.VR;
using static Teleport;
using UnityEngine.Networking;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Internal;
using Message = Baidu.VR.Zion.Internal.Message;

namespace Hotfix.Custom.UI
{
    /// <summary>
    /// Page controller attached through BaseMono, whose ExtralDatas supply every scene reference
    /// this class uses.
    /// </summary>
    class ActivityPage : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour
    {
        Text _site;
        Text _siteText;
        Transform _introduction;
        Transform _content;
        GameObject _activity;
        GameObject _activityPage;
        Button _backButton;
        Button _btn_navigation;
        /// <summary>
        /// Every row cloned by OnCreatActivity is kept here so that ClearActivityItems can destroy
        /// it before the list is rebuilt.
        /// </summary>
        List<GameObject> mlist_GoCache = new List<GameObject>();
        /// <summary>
        /// Ongoing and upcoming activities from the latest response; OnCheckData clears both before
        /// refilling them.
        /// </summary>
        List<UserActivity> mlist_InActivities = new List<UserActivity>();
        List<UserActivity> mlist_WillActivities = new List<UserActivity>();

        /// <summary>
        /// 目的地
        /// </summary>
        AreaData area;

        /// <summary>
        /// ExtralDatas order is fixed: 0 introduction, 1 row parent, 2 row template, 3 page, 4 back
        /// button, 5 navigation button. The introduction's first two children must carry Text
        /// components.
        /// </summary>
        public override void Awake()
        {
            _introduction = BaseMono.ExtralDatas[0].parama.GetComponent<Transform>();
            _content = BaseMono.ExtralDatas[1].parama.GetComponent<Transform>();
            _activity = BaseMono.ExtralDatas[2].parama.gameObject;
            _activityPage = BaseMono.ExtralDatas[3].parama.gameObject;
            _backButton = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            _btn_navigation = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();

            _site = _introduction.GetChild(0).gameObject.GetComponent<Text>();
            _siteText = _introduction.GetChild(1).gameObject.GetComponent<Text>();                   
            base.Awake();
        }
        public override void Start()
        {
            base.Start();
            _backButton.onClick.AddListener(DestroyGameObject);
            _btn_navigation.onClick.AddListener(ToDrawLine);
            // area must be set before ReadMessage, because SetData writes area.name into each row
            // and ToDrawLine reads area.position.
            area = SpaceMap.Instance.GetAreaData(SpaceMap.currentSpaceId, SpaceMap.selectedAreaId);
            _introduction.GetChild(0).GetComponent<Text>().text = area.name;
            _introduction.GetChild(1).GetComponent<Text>().text = area.desc;
            ReadMessage();
        }
        public override void OnEnable()
        {
            base.OnEnable();
        }



        /// <summary>
        /// 获取数据
        /// </summary>
        void ReadMessage()
        {
            // The request is filtered by both the current space id and the selected area id.
            GetActivityList getActivityList = new GetActivityList
            {
                useSpaceId = true,
                spaceId = SpaceMap.currentSpaceId,
                useAreaId = true,
                areaId = SpaceMap.selectedAreaId,
                response = (code, data) =>
                {
                    // Any non-zero code is ignored, so the rows from the previous pass stay on
                    // screen.
                    if (code == 0)
                    {
                        UserActivity[] result = (UserActivity[])data;
                        
                        OnCheckData(result);
                    }
                }
            };
           
            com.ootii.Messages.MessageDispatcher.SendMessageData(Message.Type.GetActivityList.ToString(), getActivityList, 0f);
        }

        /// <summary>
        /// 数据检测
        /// </summary>
        /// <param name="_data"></param>
        void OnCheckData(UserActivity[] _data)
        {
            mlist_InActivities.Clear();
            mlist_WillActivities.Clear();
            ClearActivityItems();
            // The local millisecond timestamp is compared with the activities' begin_time and
            // end_time, which are treated as milliseconds as well.
            ulong nowTimer = (ulong)GetCurrentTimestamp();
            if (_data.Length != 0)
            {
                for (var i = 0; i < _data.Length; i++)
                {
                    // Activities whose end_time is before now are dropped. With now = 1000: begin
                    // 900 and end 1100 is ongoing, begin 1200 and end 1500 is upcoming, and end
                    // 950 is dropped.
                    if (_data[i].end_time >= nowTimer)
                    {
                        if (_data[i].begin_time <= nowTimer && _data[i].end_time >= nowTimer)
                        {
                            mlist_InActivities.Add(_data[i]);
                        }
                        else
                        {
                            mlist_WillActivities.Add(_data[i]);
                        }
                    }
                }
            }
            // Upcoming activities are sorted by ascending begin_time, so the soonest comes first.
            // Ongoing activities are sorted by descending begin_time, so the most recently started
            // comes first.
            OnSortList(mlist_WillActivities, false);
            OnSortList(mlist_InActivities, true);
            // Ongoing rows are created first. Each clone is appended as the last child of
            // _content, so ongoing rows appear above upcoming ones.
            OnCreatActivity(mlist_InActivities, true);
            OnCreatActivity(mlist_WillActivities, false);
        }

        /// <summary>
        /// 创建活动
        /// </summary>
        /// <param name="list"></param>
        /// <param name="isBegun"></param>
        void OnCreatActivity(List<UserActivity> list, bool isBegun)
        {
            for (var i = 0; i < list.Count; i++)
            {
                // The template is cloned under _content, then its position and scale are reset
                // inside the parent.
                GameObject _tempGo = GameObject.Instantiate(_activity, _content);
                _tempGo.transform.localPosition = Vector3.zero;
                _tempGo.transform.localScale = Vector3.one;
                SetData(_tempGo.transform, list[i]);
                if (isBegun)
                {
                    // The "ActivityName/Image" marker is shown only on ongoing rows.
                    _tempGo.transform.Find("ActivityName/Image").gameObject.SetActive(true);
                }
                else
                {
                    _tempGo.transform.Find("ActivityName/Image").gameObject.SetActive(false);
                }
                _tempGo.gameObject.SetActive(true);
                mlist_GoCache.Add(_tempGo);
            }
        }

        /// <summary>
        /// Rows are destroyed from last to first, then the cache is emptied. Unity's Destroy takes
        /// effect at the end of the frame.
        /// </summary>
        void ClearActivityItems()
        {
            if (mlist_GoCache.Count > 0)
            {
                for (var i = mlist_GoCache.Count - 1; i >= 0; i--)
                {
                    GameObject.Destroy(mlist_GoCache[i]);
                }
            }
            mlist_GoCache.Clear();
        }

        /// <summary>
        /// 对活动进行排序
        /// </summary>
        /// <param name="list">数据</param>
        /// <param name="isReverse">是否倒序</param>
        void OnSortList(List<UserActivity> list, bool isReverse)
        {
            // Bubble sort on begin_time. Elements swap only on a strict comparison, so equal times
            // keep their order. With isReverse true, begin times [5, 9, 7] become [9, 7, 5].
            if (list.Count > 0)
            {
                for (var i = 0; i < list.Count - 1; i++)
                {
                    for (var j = 0; j < list.Count - 1 - i; j++)
                    {
                        if (isReverse)
                        {
                            if (list[j].begin_time < list[j + 1].begin_time)
                            {
                                UserActivity _temp = list[j];
                                list[j] = list[j + 1];
                                list[j + 1] = _temp;
                            }
                        }
                        else
                        {
                            if (list[j].begin_time > list[j + 1].begin_time)
                            {
                                UserActivity _temp = list[j];
                                list[j] = list[j + 1];
                                list[j + 1] = _temp;
                            }
                        }                       
                    }
                }
            }            
        }


        /// <summary>
        /// 开始绘制线路
        /// </summary>
        void ToDrawLine()
        {
            // ToDrawLine asks for a route from the player's current position to the selected
            // area's position.
            GetMapNaviData getMapNaviData = new GetMapNaviData();
            Vector3 startPos = Player.Instance.transform.position;
            // When curPlatform is 1, the head-mounted transform's position is used instead of the
            // player root's position.
            if (DllMain.curPlatform == 1)
            {
                startPos = Player.Instance.hmdTransform.transform.position;
            }
            getMapNaviData.startPos = startPos;
            getMapNaviData.endPos = area.position;
            // On code 0 the data is cast to a list of points, sent to the minimap with navigation
            // on, and the page closes. On failure the page stays open.
            getMapNaviData.response = (code, data) =>
            {
                if (code == 0)
                {
                    List<Vector3> pos = (List<Vector3>)data;
                    MiniMap.miniMapNav(true, pos);
                    DestroyGameObject();
                }
            };

            com.ootii.Messages.MessageDispatcher.SendMessageData(Message.Type.GetMapNaviData.ToString(), getMapNaviData, 0f);
        }


        /// <summary>
        /// The host object is removed from uiCanvas before it is destroyed, which also triggers
        /// OnDestroy.
        /// </summary>
        void DestroyGameObject()
        {
            Standard.Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            GameObject.Destroy(BaseMono.gameObject);
        }

        public override void OnDestroy()
        {
            _backButton.onClick.RemoveListener(DestroyGameObject);
            base.OnDestroy();
        }



        /// <summary>
        /// Children are looked up by name. The time text is the two converted DateTimes joined with
        /// "-", each formatted with DateTime's default string form.
        /// </summary>
        void SetData(Transform target, UserActivity data)
        {
            target.Find("ActivityName").GetComponent<Text>().text = data.name;
            target.Find("ActivityTime").GetComponent<Text>().text = GetServerNow(data.begin_time) + "-" +  GetServerNow(data.end_time);
            target.Find("ActivitySite").GetComponent<Text>().text = area.name;
            target.Find("ActivityText").GetComponent<Text>().text = data.desc;

            // The download coroutine runs on the BaseMono host component, so it stops when the
            // page object is destroyed.
            BaseMono.StartCoroutine(DownSprite(target, data.desc_img));
        }
        /// <summary>
        /// Downloads the image at Imgurl as a texture. When no network error is reported, the
        /// texture is assigned to the row's "ActivityImage" RawImage.
        /// </summary>
        IEnumerator DownSprite(Transform target, string Imgurl)
        {
            UnityWebRequest wr = new UnityWebRequest(Imgurl);
            DownloadHandlerTexture texD1 = new DownloadHandlerTexture();
            wr.downloadHandler = texD1;
            yield return wr.SendWebRequest();
            if (!wr.isNetworkError)
            {
                target.Find("ActivityImage").GetComponent<RawImage>().texture = texD1.texture;
            }
            else
            {
                Debug.Log("error:");
            }

        }

        /// <summary>
        /// Shifts the 1970-01-01 epoch to local time with TimeZone.ToLocalTime, then adds
        /// serverTime as milliseconds. For example, 86,400,000 yields one day after that shifted
        /// epoch.
        /// </summary>
        static DateTime GetServerNow(ulong serverTime)
        {
            TimeSpan toNow = TimeSpan.FromMilliseconds(serverTime);
            DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime target = dt.Add(toNow);
            return target;
        }



        /// <summary>
        /// 获取本地13位时间戳
        /// </summary>
        /// <returns></returns>
        public long GetCurrentTimestamp()
        {
            // Milliseconds between local DateTime.Now and 1970-01-01 08:00:00. If Now were
            // 1970-01-01 09:00:00, the result would be 3,600,000. Current dates give thirteen
            // digits.
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds);
        }
    }
}
