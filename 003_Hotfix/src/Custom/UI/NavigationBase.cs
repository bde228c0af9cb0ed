/*
 * Draws navigation on a second copy of the map rendered by its own camera. Start binds ExtralDatas
 * slots for an image carrying a LineRenderer, a camera object and a canvas, hides the line, and
 * subscribes to the static onMap and isStartNavigaton delegates that MiniMap invokes.
 * OnMapChangedCallBack mirrors the mini map's texture, size and position. StartNavigation shows or
 * hides the destination marker and route line, and swaps the avatar icon between arrow and plain
 * avatar images.
 */
using System;
using System.Collections.Generic;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Hotfix.Custom.UI
{
    class NavigationBase:XRBehaviour
    {
        private RawImage map;
        public GameObject mapCamera;
        public LineRenderer navigationLine;
        public Canvas canvas;

        /// <summary>
        /// Invoked by MiniMap every ready frame with its map image.
        /// </summary>
        public static Action<RawImage> onMap;
        /// <summary>
        /// The parameters are on/off, destination marker, avatar image and map-space waypoints.
        /// </summary>
        public static Action<bool, RawImage, RawImage, List<Vector3>> isStartNavigaton;///< 开始导航回调

        public override void Start()
        {
            base.Start();
            map = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            mapCamera = BaseMono.ExtralDatas[1].parama.gameObject;
            canvas = BaseMono.ExtralDatas[2].parama.GetComponent<Canvas>();
            //默认没有路径线
            map.transform.GetComponent<LineRenderer>().enabled = false;
            onMap += OnMapChangedCallBack;//监听拿到的地图信息
            isStartNavigaton += StartNavigation;//开始导航
        }

        private void OnMapChangedCallBack(RawImage raw)
        {
            // The texture, size and parent scale are copied only when the texture changes, but the
            // position is copied on every call.
            if (map.texture != raw.texture)
            {
                Debug.Log("map");
                map.texture = raw.texture;
                // Restores the source image's parent, which MiniMap.Awake collapses to scale zero.
                raw.transform.parent.transform.localScale =  new Vector3(1f,1f,1f);
                map.rectTransform.sizeDelta = raw.rectTransform.sizeDelta;
            }

            // The canvas is switched to camera space once, the first time no world camera is set.
            if (canvas.worldCamera == null)
            {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = mapCamera.GetComponent<Camera>();
            }
            map.rectTransform.localPosition = raw.rectTransform.localPosition;
        }
        public override void OnDestroy()
        {
            onMap -= OnMapChangedCallBack;
            isStartNavigaton -= StartNavigation;
            base.OnDestroy();
        }

        private void StartNavigation(bool _isShow, RawImage destination, RawImage avatar, List<Vector3> pos)
        {

            destination.gameObject.SetActive(_isShow);
            // The line's visibility follows the navigation state.
            map.transform.GetComponent<LineRenderer>().enabled = _isShow;
            if (_isShow)
            {
                DrawLine(destination,pos);
				// During navigation the arrow icon is centred on its pivot so it turns about its
				// middle. The plain avatar uses pivot y 0.2.
				var loadPath = AssetsCenter.Instance.GetAssetsPath("Map/minimap_arrows.png");
                Addressables.LoadAssetAsync<Texture>(loadPath).Completed += (obj) =>
                {
                    avatar.GetComponent<RawImage>().texture = obj.Result;
                    avatar.GetComponent<RawImage>().SetNativeSize();
                    avatar.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                };
            }
            else
            {
                var loadPath = AssetsCenter.Instance.GetAssetsPath("Map/map_mini_avatar.png");
                Addressables.LoadAssetAsync<Texture>(loadPath).Completed += (obj) =>
                {
                    avatar.GetComponent<RawImage>().texture = obj.Result;
                    avatar.GetComponent<RawImage>().SetNativeSize();
                    avatar.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.2f);
                };
            }
        }

        public void DrawLine(RawImage destination, List<Vector3> pos)
        {
            navigationLine = map.transform.GetComponent<LineRenderer>();
            navigationLine.startWidth = navigationLine.endWidth = 0.5f;
            navigationLine.startColor = navigationLine.endColor = Color.yellow;
            // The points are map-space values from NavigationData, so the line is drawn in the map
            // image's own coordinates.
            navigationLine.positionCount = pos.Count;
            for (int i = 0; i < pos.Count; i++)
            {
                navigationLine.SetPosition(i, pos[i]);
            }
            // The destination marker goes to the last waypoint, which requires a non-empty list.
            var mPosition = pos[pos.Count - 1];
            destination.rectTransform.localPosition = new Vector2(mPosition.x, mPosition.y);
        }
    }
}
