/*
 * Mini map shown during play. Awake binds five ExtralDatas slots (map image, avatar, render image,
 * frame, destination) and collapses the map's parent to scale zero. Start subscribes to core
 * events and the static miniMapNav and OpenBigMap delegates, then runs the base load. Once the
 * texture arrives, LoadMapInfo sizes and scales the map, lays out area buttons, marks it ready and
 * sets up a camera-fed render texture. While ready, each Update turns the avatar icon, shifts the
 * map against the player and hands the map to NavigationBase. Leave and enter space events tear
 * the map down and rebuild it.
 */
using System.Collections.Generic;
using DG.Tweening;
using Hotfix.Standard;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Message = Baidu.VR.Zion.Global.Message;

namespace Hotfix.Custom.UI
{
    public class MiniMap : MapBase
    {
        private GameObject bigMap;
        private RawImage mapRender, frame, destination;
        /// <summary>
        /// Static, so any code can start or stop navigation through the subscribed mini map. The
        /// bool switches it on or off, and the list holds world waypoints.
        /// </summary>
        public static System.Action<bool, List<Vector3>> miniMapNav;
        /// <summary>
        /// Static entry point for opening the big map, bound to OpenSpaceMap in Start.
        /// </summary>
        public static System.Action<bool> OpenBigMap;
        private GameObject camera;

        public override void Awake()
        {
            base.Awake();
            map = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            avatar = BaseMono.ExtralDatas[1].parama;
            mapRender = BaseMono.ExtralDatas[2].parama.GetComponent<RawImage>();
            frame = BaseMono.ExtralDatas[3].parama.GetComponent<RawImage>();
            destination = BaseMono.ExtralDatas[4].parama.GetComponent<RawImage>();
            // Kept at scale zero until NavigationBase, on receiving a new texture through onMap,
            // sets this parent back to one.
            map.transform.parent.transform.localScale = new Vector3(0f, 0f, 0f);
            Debug.Log("地图");
        }

        public override void Start()
        {
            //添加到消息处理机制
            com.ootii.Messages.MessageDispatcher.AddListener(Message.Type.CORE_EVENT.ToString(), OnCoreEvent);

            frame.gameObject.SetActive(false);
            // The frame fades over one second, yoyoing forever (-1 loops), while shown during
            // navigation. OnDestroy kills the tween.
            frame.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
            //小地图导航
            miniMapNav += OnClickOpenNavigation;

            //打开地图
            OpenBigMap += OpenSpaceMap;
            // base.Start runs after the subscriptions are in place; it performs the hasMap check
            // and starts the async load.
            base.Start();
        }

        public override void OnDestroy()
        {
            //从消息处理机制移除监听
            com.ootii.Messages.MessageDispatcher.RemoveListener(Message.Type.CORE_EVENT.ToString(), OnCoreEvent);
            miniMapNav -= OnClickOpenNavigation;
            OpenBigMap -= OpenSpaceMap;
            // DOKill(false) stops the fade without jumping it to its end value.
            frame.DOKill(false);
        }

        private void OnClickOpenNavigation(bool isOpen, List<Vector3> list)
        {
            // The static fields keep the route so Update can detect arrival and OnLeaveSpace can
            // close it.
            isShowNav = isOpen;
            NavVector3 = list;
            frame.gameObject.SetActive(isOpen);

            // Waypoints are converted to map coordinates with the current center and mapScale
            // before NavigationBase draws them.
            NavigationBase.isStartNavigaton?.Invoke(isShowNav, destination, avatar.GetComponent<RawImage>(),
                NavigationData.DrawNavigationData(spaceData.spaceCenetr, mapScale, NavVector3));

            // bigMap exists only after OpenSpaceMap's load has finished; the route is then
            // mirrored to it.
            if (bigMap != null)
            {
                BigMap.bigMapNav(isOpen, list);
            }
        }

        private void InitNavigation()
        {
            // The camera is instantiated once and kept across scene loads. Later calls only build
            // a new render texture for it.
            if (camera == null)
            {
                //加载模型

                var loadPath = Baidu.VR.Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/MiniMapCamera.prefab");
                AsyncOperationHandle<GameObject> handle = Addressables.InstantiateAsync(loadPath);
                handle.Completed += (obj) =>
                {
                    camera = obj.Result;
                    Object.DontDestroyOnLoad(camera);
                    //初始化小地图
                    render = new RenderTexture((int)map.rectTransform.sizeDelta.x, (int)(map.rectTransform.sizeDelta.y),
                        1);
                    render.Create();
                    mapRender.rectTransform.sizeDelta = map.rectTransform.sizeDelta;
                    mapRender.texture = render;
                    camera.GetComponent<Camera>().targetTexture = render;
                    Debug.Log("小地图展开：" + mapRender.texture.name);
                    // The map's own scale is set to one only on the first camera load.
                    map.transform.localScale = new Vector3(1f, 1f, 1f);
                };
            }
            else
            {
                render = new RenderTexture((int)map.rectTransform.sizeDelta.x, (int)(map.rectTransform.sizeDelta.y), 1);
                render.Create();
                mapRender.rectTransform.sizeDelta = map.rectTransform.sizeDelta;
                mapRender.texture = render;
                camera.GetComponent<Camera>().targetTexture = render;
            }
        }

        public override void Update()
        {
            base.Update();
            // isMapReady is set only inside the load callback, so these run only after scale and
            // size are known.
            if (hasMap && isMapReady)
            {
                CalcRotation();
                CalcMapOffset();
                NavigationBase.onMap?.Invoke(map);
            }

            // Arrival check: within 10 world units of the last waypoint, navigation turns off
            // through the same handler as a manual stop. For example, a last waypoint of (50,0,50)
            // and a player at (44,0,50) give a distance of 6, which stops navigation.
            if (isShowNav && Vector3.Distance(Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.transform.position, NavVector3[NavVector3.Count - 1]) < 10)
            {
                isShowNav = false;
                OnClickOpenNavigation(isShowNav, NavVector3);
            }
        }

        private void OnCoreEvent(com.ootii.Messages.IMessage msg)
        {
            // The event kind arrives as a string and is compared with the enum names.
            var evt = (Message.CoreEvent)msg.Data;
            if (evt.type == Message.CoreEventType.LeavePlayerSpace.ToString())
            {
                OnLeaveSpace();
            }

            if (evt.type == Message.CoreEventType.EnterPlayerSpace.ToString())
            {
                OnEnterSpace();
            }
        }

        public override void LoadMapInfo()
        {
            base.LoadMapInfo();
            // Order matters. CalcMapSize sets the rect from the texture, CalcMapScale reads that
            // width, the building layer needs mapScale, and navigation is set up last.
            LoadMapImage(spaceData.map, () =>
            {
                //初始化小地图大小
                CalcMapSize();
                CalcMapScale();
                CalcMapBuildingLayer();
                isMapReady = true;
                InitNavigation();
            });
        }

        protected override void CalcMapScale()
        {
            float size = map.rectTransform.sizeDelta.x;
            // For example, a map 1024 units wide over a 512-unit-wide space gives mapScale 2.
            mapScale = size / spaceData.spaceWidth;
        }

        protected override void CalcMapOffset()
        {
            var p = Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.transform.position;
            if (DllMain.curPlatform == Platform.VR)
            {
                p = Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.hmdTransform.transform.position;
            }

            // Negated so the map slides opposite the player, keeping the player under the fixed
            // avatar icon. For example, a player at (120,0,100) with center (100,0,100) and scale
            // 2 gives offset (-40,0,0), so the map sits at (-40,0).
            var offset = (p - spaceData.spaceCenetr) * mapScale * -1;

            var position = (Vector3)offset;
            map.rectTransform.localPosition = new Vector3(position.x, position.z, 0);
        }

        protected override void CalcMapSize()
        {
            base.CalcMapSize();

            // SetNativeSize sets the rect to the texture's pixel size, which CalcMapScale then
            // reads.
            map.SetNativeSize();
        }

        private void OnEnterSpace()
        {
            // Init re-reads the new space, and base.Start reloads its map while skipping
            // MiniMap.Start, so the subscriptions are not added twice.
            Init();
            base.Start();
        }

        private void OnLeaveSpace()
        {
            if (hasMap)
            {
                // The big map is closed and destroyed so that the next open builds one for the new
                // space.
                if (bigMap != null) { Zion.Instance.uiCanvas.Close(bigMap); Object.Destroy(bigMap); }
                ShowMap(false);
                Object.Destroy(map.texture);
                // An active route is ended through the normal handler, which also clears the frame
                // and the NavigationBase line.
                if (isShowNav)
                {
                    isShowNav = false;
                    OnClickOpenNavigation(isShowNav, NavVector3);
                }
            }
        }


        /// <summary>
        /// 打开当前空间地图
        /// </summary>
        public void OpenSpaceMap(bool isOpen)
        {
            // An already loaded big map is reopened instead of being loaded again.
            if (bigMap != null)
            {
                Zion.Instance.uiCanvas.Open(bigMap);
                return;
            }

            Addressables.InstantiateAsync(
                Baidu.VR.Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/BigMap.prefab")).Completed +=
                (obj) => bigMap = obj.Result;
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "openBigMap")
            {
                // The big map opens from this UI event only off VR.
                if (DllMain.curPlatform != Platform.VR)
                {
                    OpenSpaceMap(true);
                }
            }

            // true is returned for every event type.
            return true;
        }
    }
}
