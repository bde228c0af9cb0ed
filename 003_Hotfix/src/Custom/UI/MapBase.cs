/*
 * Abstract base for the space map UI. Init reads the current space id from the client manager,
 * makes it SpaceMap's current space and caches that space's SpaceData. Start loads map info only
 * when that data names a map texture, then shows or hides the object to match. Subclasses assign
 * map and avatar, override LoadMapInfo and the Calc hooks, and call LoadMapImage, which fills map
 * before running its callback. CalcMapBuildingLayer needs mapScale already set. The static
 * navigation fields are shared by every map instance.
 */
using System.Collections.Generic;
using Hotfix.Standard;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Zion = Baidu.VR.Singleton2<Baidu.VR.Zion.ClientManager>;

namespace Hotfix.Custom.UI
{
    public abstract class MapBase : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour
    {
        /// <summary>
        /// Set by Init. It stays null when SpaceMap has no data for the id, and hasMap is then
        /// false.
        /// </summary>
        public SpaceData spaceData { get; protected set; }
        protected ulong spaceId;
        protected Transform avatar;
        /// <summary>
        /// Assigned by subclasses before any load; LoadMapImage writes the loaded texture into it.
        /// </summary>
        protected RawImage map;
        /// <summary>
        /// UI units per world unit. It is zero until a subclass's CalcMapScale runs.
        /// </summary>
        protected float mapScale;
        protected bool isMapReady;
        public RenderTexture render;

        /// <summary>
        /// Static, so one navigation state holds across all map instances.
        /// </summary>
        public static bool isShowNav = false;
        public static List<Vector3> NavVector3;
        public static bool isLeaveSpace = false;
        /// <summary>
        /// Clones made by CalcMapBuildingLayer, kept so the next call can destroy them.
        /// </summary>
        private readonly List<GameObject> buildings = new List<GameObject>();

        protected bool hasMap
        {
            // A usable map needs both space data and a non-empty texture address.
            get { return spaceData != null && !string.IsNullOrEmpty(spaceData.map); }
        }

        public override void Init()
        {
            // The id is read first because SpaceMap's current space must be set before its data is
            // fetched.
            spaceId = Zion.Instance.GetCurSpaceId();
            DD.Log("current spaceId = " + spaceId);
            SpaceMap.Instance.SetCurrentSpace(spaceId);
            spaceData = SpaceMap.Instance.GetSpaceData(spaceId);
        }

        public override void Start()
        {
            if (hasMap)
                LoadMapInfo();

            // With no map, the whole map object is hidden.
            ShowMap(hasMap);
        }

        public void ShowMap(bool show)
        {
            BaseMono.gameObject.SetActive(show);
        }

        public virtual void LoadMapInfo()
        {
        }

        protected void LoadMapImage(string name, UnityAction callback)
        {
            Debug.Log("加载图片name:---" + name);
            // The local function captures callback, so each load runs its own continuation.
            Addressables.LoadAssetAsync<Texture>(name).Completed += OnMapLoaded;
            void OnMapLoaded(AsyncOperationHandle<Texture> obj)
            {
                // The texture is assigned before the callback, so the callback can size the rect
                // from it.
                map.texture = obj.Result;
                callback?.Invoke();
            }
        }

        protected virtual void CalcMapScale()
        {
        }

        protected virtual void CalcMapOffset()
        {
        }

        protected virtual void CalcMapSize()
        {
        }

        protected void CalcRotation()
        {
            // Yaw is negated because UI Z rotation turns counter-clockwise while world yaw turns
            // clockwise seen from above. For example, yaw 90 gives Z -90, so an icon drawn
            // pointing up ends up pointing right.
            float eulerAngle = -Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.transform.eulerAngles.y;
            // On VR the headset's yaw is used and set as local rotation. Elsewhere the player
            // body's yaw is set as world rotation.
            if (DllMain.curPlatform == Platform.VR)
            {
                eulerAngle = -Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.hmdTransform.transform.eulerAngles.y;
                avatar.localRotation = Quaternion.Euler(new Vector3(0, 0, eulerAngle));
                return;
            }

            avatar.rotation = Quaternion.Euler(new Vector3(0, 0, eulerAngle));
        }

        /// <summary>
        /// Clones the template once per area, replacing the buttons of the space before. mapScale
        /// must already be set.
        /// </summary>
        protected void CalcMapBuildingLayer()
        {
            var areas = spaceData.areaDatas;
            // The template button is the child named "template" of the first ExtralDatas
            // transform, and its parent receives the clones.
            var tempBtn = BaseMono.ExtralDatas[0].parama.Find("template").GetComponent<Button>();
            // Earlier clones are removed so that loading another space does not stack buttons.
            buildings.ForEach(GameObject.Destroy);
            buildings.Clear();
            for (int i = 0; i < areas.Length; i++)
            {
                var info = areas[i];
                var building = GameObject.Instantiate(tempBtn);
                // Clones are activated explicitly because the template is deactivated after the
                // first pass and copies inherit that state.
                building.gameObject.SetActive(true);
                buildings.Add(building.gameObject);
                // The area id is stored as the name so the click handler can parse it back.
                building.name = info.areaId.ToString();
                building.transform.parent = tempBtn.transform.parent;
                building.GetComponentInChildren<Text>().text = info.name;
                // World x and z become map x and y. For example, an area at (110,0,40) with center
                // (100,0,20) and mapScale 2 gives (20,0,40), which lands at local (20,40).
                var pos = (info.position - spaceData.spaceCenetr) * mapScale;
                building.transform.localPosition = new Vector3(pos.x, pos.z, 0);
                building.transform.localRotation = Quaternion.identity;
                building.transform.localScale = Vector3.one;

                // Each click loads and opens a fresh activity page asynchronously.
                building.onClick.AddListener(() =>
                {
                    Addressables.InstantiateAsync(
                            AssetsCenter.Instance.GetAssetsPath("UI/ActivityPage.prefab")).Completed += (obj) =>
                    {
                        // The selected area is recorded only after the page has loaded, just
                        // before it opens.
                        SpaceMap.selectedAreaId = ulong.Parse(building.name);
                        var page = obj.Result;
                        Hotfix.Standard.Zion.Instance.uiCanvas.Open(page);
                    };
                });
            }

            tempBtn.gameObject.SetActive(false);
        }
    }
}
