/*
 * Secondary map view that mirrors BigMap and draws its navigation route. Awake subscribes to two
 * static delegates and OnDestroy removes them. onMap copies the map texture and size whenever the
 * texture changes. isStartNavigaton toggles the destination marker and the LineRenderer on the map
 * object, and swaps the avatar image loaded through Addressables: an arrow with a centered pivot
 * while navigating, and the avatar picture with a lower pivot otherwise.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using System.Collections.Generic;
using UnityEngine;
using Color = UnityEngine.Color;
using Random = System.Random;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = UnityEngine.Object;

namespace Hotfix.Custom.UI
{
    class BigNavigationBase : XRBehaviour
    {
        private RawImage map;
        public GameObject mapCamera;
        public LineRenderer navigationLine;


        public static Action<RawImage> onMap;
        /// <summary>
        /// Arguments are the show flag, the destination marker, the avatar image, and the route
        /// points already converted to map coordinates.
        /// </summary>
        public static Action<bool,RawImage, RawImage, List<Vector3>> isStartNavigaton;

        public override void Awake()
        {
            base.Awake();
            map = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            mapCamera = BaseMono.ExtralDatas[1].parama.gameObject;
            // The route line stays disabled until StartNavigation turns it on.
            map.transform.GetComponent<LineRenderer>().enabled = false;

            onMap += OnMapChangedCallBack;
            isStartNavigaton += StartNavigation;
        }


        /// <summary>
        /// Comparing textures means the size is copied only when a new texture arrives, not on
        /// every frame that BigMap publishes.
        /// </summary>
        void OnMapChangedCallBack(RawImage raw)
        {
            if (map.texture != raw.texture)
            {
                map.texture = raw.texture;
                map.rectTransform.sizeDelta = raw.rectTransform.sizeDelta;
            }
        }

        public override void OnDestroy()
        {
            onMap -= OnMapChangedCallBack;
            isStartNavigaton -= StartNavigation;
            base.OnDestroy();
        }

        /// <summary>
        /// The line is drawn at once, while the avatar texture swap arrives later in the
        /// Addressables callback.
        /// </summary>
        private void StartNavigation(bool _isShow, RawImage destination, RawImage avatar, List<Vector3> pos)
        {
            destination.gameObject.SetActive(_isShow);
            map.transform.GetComponent<LineRenderer>().enabled = _isShow;
            if (_isShow)
            {
                DrawLine(destination, pos);
                string arrow = Baidu.VR.Singleton2<AssetsCenter>.Instance.GetAssetsPath("Map/bigmap_arrows.png");
                Addressables.LoadAssetAsync<Texture>(arrow).Completed += (AsyncOperationHandle<Texture> obj) =>
                {
                    avatar.GetComponent<RawImage>().texture = obj.Result;
                    avatar.GetComponent<RawImage>().SetNativeSize();
                    avatar.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                };
            }
            else
            {
                string avatarImg = Baidu.VR.Singleton2<AssetsCenter>.Instance.GetAssetsPath("Map/map_big_avatar.png");
                Addressables.LoadAssetAsync<Texture>(avatarImg).Completed += (AsyncOperationHandle<Texture> obj) =>
                {
                    avatar.GetComponent<RawImage>().texture = obj.Result;
                    avatar.GetComponent<RawImage>().SetNativeSize();
                    avatar.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.2f);
                };
            }
        }

        /// <summary>
        /// Each route point is written to the map's LineRenderer in order, and the destination
        /// marker is moved to the last point's x and y. An empty list throws when reading the last
        /// element.
        /// </summary>
        public void DrawLine(RawImage destination, List<Vector3> pos)
        {
            navigationLine = map.transform.GetComponent<LineRenderer>();
            navigationLine.startWidth = navigationLine.endWidth = 0.7f;
            navigationLine.startColor = navigationLine.endColor = Color.yellow;
            navigationLine.positionCount = pos.Count;
            for (int i = 0; i < pos.Count; i++)
            {
                navigationLine.SetPosition(i, pos[i]);
            }
            Vector3 end = pos[pos.Count - 1];
            destination.rectTransform.localPosition =
                (Vector3)new Vector2(end.x, end.y);
        }
    }
}
