/*
 * Full-screen map page built on MapBase. LoadMapInfo loads the map image, fits it to the canvas
 * aspect ratio, derives the map scale and building layer, sets isMapReady, and then calls
 * InitNavigation. InitNavigation loads a shared map camera through Addressables (only when none
 * exists yet), points it at a RenderTexture sized like the map, and only then opens the page on
 * uiCanvas, replaying any navigation already requested. While the map is ready, each Update places
 * the avatar and publishes the map image through BigNavigationBase.onMap. Routes arrive through
 * bigMapNav and are passed, converted to map coordinates, to BigNavigationBase.isStartNavigaton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Hotfix.Custom.UI
{
    public class BigMap : MapBase
    {
        private Button btn_close;
        private RawImage mapRender;
        private Button btn_naviation_close;
        private RawImage destination;

        /// <summary>
        /// Static delegate that instances subscribe to in Start and unsubscribe from in OnDestroy.
        /// Invoking it calls OnClickOpenNavigation on each live instance.
        /// </summary>
        public static Action<bool, List<Vector3>> bigMapNav;
        /// <summary>
        /// The camera is static and kept across scene loads with DontDestroyOnLoad, so it is loaded
        /// once and reused by later instances.
        /// </summary>
        private static GameObject camera;

        /// <summary>
        /// ExtralDatas order: 0 map image, 1 avatar, 2 close button, 3 render target image, 4
        /// navigation close button, 5 destination marker. The navigation close button stays hidden
        /// until a route is shown.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            map = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            avatar = BaseMono.ExtralDatas[1].parama;
            btn_close = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            mapRender = BaseMono.ExtralDatas[3].parama.GetComponent<RawImage>();
            btn_naviation_close = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            destination = BaseMono.ExtralDatas[5].parama.GetComponent<RawImage>();
            btn_naviation_close.gameObject.SetActive(false);
        }


        private void InitNavigation()
        {
            if (camera == null)
            {
                string cameraPath = Baidu.VR.Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/BigMapCamera.prefab");
                // The load is asynchronous, so the page opens only inside this callback, after the
                // camera exists.
                Addressables.InstantiateAsync(cameraPath).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    camera = obj.Result;
                    Object.DontDestroyOnLoad(camera);
                    // Size is the map's sizeDelta truncated to whole pixels, so this must run
                    // after CalcMapSize has fitted the map.
                    render = new RenderTexture((int) map.rectTransform.sizeDelta.x, (int) map.rectTransform.sizeDelta.y, 1);
                    render.Create();
                    mapRender.rectTransform.sizeDelta = map.rectTransform.sizeDelta;
                    mapRender.texture = render;
                    camera.GetComponent<Camera>().targetTexture = render;
                    Standard.Zion.Instance.uiCanvas.Open(BaseMono.gameObject);

                    if (isShowNav)
                    {
                        OnClickOpenNavigation(isShowNav, NavVector3);
                    }
                    
                };
            }
            else
            {
                render = new RenderTexture((int) map.rectTransform.sizeDelta.x, (int) map.rectTransform.sizeDelta.y, 1);
                render.Create();
                mapRender.rectTransform.sizeDelta = map.rectTransform.sizeDelta;
                mapRender.texture = render;
                camera.GetComponent<Camera>().targetTexture = render;
                Standard.Zion.Instance.uiCanvas.Open(BaseMono.gameObject);
                if (isShowNav)
                {
                    OnClickOpenNavigation(isShowNav, NavVector3);
                }
            }
        }

        /// <summary>
        /// The route points are converted by NavigationData.DrawNavigationData using the space
        /// center and mapScale, then BigNavigationBase draws the line and moves the marker.
        /// </summary>
        private void OnClickOpenNavigation(bool isOpen, List<Vector3> array)
        {
            btn_naviation_close.gameObject.SetActive(isShowNav);
            BigNavigationBase.isStartNavigaton?.Invoke(isShowNav, destination, avatar.GetComponent<RawImage>(),
                    NavigationData.DrawNavigationData(spaceData.spaceCenetr, mapScale, NavVector3));
        }

        /// <summary>
        /// Clears isShowNav, hides the close button, turns off minimap navigation, and tells
        /// BigNavigationBase to hide the marker and line and restore the avatar image.
        /// </summary>
        private void OnClickCloseNavigation()
        {
            isShowNav = false;
            btn_naviation_close.gameObject.SetActive(isShowNav);
            MiniMap.miniMapNav(isShowNav, NavVector3);
            BigNavigationBase.isStartNavigaton?.Invoke(isShowNav, destination, avatar.GetComponent<RawImage>(),
                    NavigationData.DrawNavigationData(spaceData.spaceCenetr, mapScale, NavVector3));
        }

        public override void Start()
        {
            bigMapNav += OnClickOpenNavigation;
            btn_close.onClick.AddListener(CloseBigMap);
            btn_naviation_close.onClick.AddListener(OnClickCloseNavigation);
            base.Start();
        }

        /// <summary>
        /// BigNavigationBase.onMap fires every ready frame, but its handler copies the texture only
        /// when the texture has changed.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (isMapReady)
            {
                CalcRotation();
                CalcAvatarOffset();
                BigNavigationBase.onMap?.Invoke(map);
            }
        }

        /// <summary>
        /// Inside the callback, the order matters: CalcMapScale reads the width set by CalcMapSize,
        /// and InitNavigation runs only after isMapReady is set.
        /// </summary>
        public override void LoadMapInfo()
        {
            base.LoadMapInfo();
            this.LoadMapImage(spaceData.map, () =>
            {
                this.CalcMapSize();
                this.CalcMapScale();
                this.CalcMapBuildingLayer();
                this.isMapReady = true;
                this.InitNavigation();
            });
        }

        /// <summary>
        /// Fits the image to the canvas reference aspect. With reference 1920x1080 and a square
        /// image, imgScale is 1, below 1.78, so the map becomes 1080x1080. With a 4:1 image, the
        /// height becomes 1920/4 = 480, giving 1920x480.
        /// </summary>
        protected override void CalcMapSize()
        {
            map.SetNativeSize();
            var canvasScaler = Standard.Zion.Instance.uiCanvas.BaseMono.GetComponent<CanvasScaler>();
            float xDivisor = canvasScaler.referenceResolution.x;
            float yDivisor = canvasScaler.referenceResolution.y;
            float cScale = xDivisor / yDivisor;
            float imgScale = map.rectTransform.sizeDelta.x / map.rectTransform.sizeDelta.y;

            if (imgScale < cScale)
                xDivisor = yDivisor * imgScale;
            else
            {
                yDivisor = xDivisor / imgScale;
            }

            map.rectTransform.sizeDelta = new Vector2(xDivisor, yDivisor);
        }

        /// <summary>
        /// Map units per world unit. A 1080-wide map over a space 540 wide gives a scale of 2.
        /// </summary>
        protected override void CalcMapScale()
        {
            float mapWidth = map.rectTransform.sizeDelta.x;
            mapScale = mapWidth / spaceData.spaceWidth;
        }

        protected override void CalcMapOffset()
        {
        }

        /// <summary>
        /// World x and z offsets from the space center become map x and y, and world height is
        /// dropped. A position of (10, 0, -5) with a center of (0, 0, 0) and a scale of 2 gives
        /// (20, -10, 0).
        /// </summary>
        private void CalcAvatarOffset()
        {
            var pos = Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.transform.position;
            if (DllMain.curPlatform == 1)
            {
                pos = Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.hmdTransform.transform.position;
            }
            var avatarOffset = (pos - spaceData.spaceCenetr) * mapScale;
            avatar.localPosition = new Vector3(avatarOffset.x, avatarOffset.z, 0);
        }

        /// <summary>
        /// Only closes the page on uiCanvas; the object and the shared camera remain.
        /// </summary>
        public void CloseBigMap()
        {
            Standard.Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            btn_close.onClick.RemoveAllListeners();
            bigMapNav -= OnClickOpenNavigation;
            
        }

        /// <summary>
        /// Destroys the loaded map texture, which is not done by OnDestroy.
        /// </summary>
        public void Dispose()
        {
            GameObject.Destroy(map.texture);
        }
    }
}
