/*
 * Keeps world-space name, friend and effect labels over scene objects. Awake finds the
 * "Namecanvas" and "NameRoot" children, makes the canvas world-space and picks the camera: the HMD
 * camera on VR, otherwise the player's third-person camera. Show registers name and friend labels
 * in NameDic with their target, offset and range. Effects are parented to the target and destroyed
 * after five seconds. While NameDic has entries, each Update moves visible labels to their targets
 * and turns them by the camera, hides those out of range or off screen, and drops entries whose
 * target is gone. SetInitValue should run before name labels are shown, or they get range 0 and a
 * zero scale.
 */
using System.Collections;
using Baidu.VR;
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
namespace Hotfix.Standard
{
    public class HeadTopManager : XRBehaviour
    {
        /// <summary>
        /// Copied into each name entry when Show runs, so later SetInitValue calls do not change
        /// labels already registered.
        /// </summary>
        float maxShowDistance;
        float CaculateDistance;
        Vector3 maxShowScale;
        Camera PlayerThird;
        /// <summary>
        /// Key is the label object, value its target transform, offset and visibility range; name
        /// and friend labels share it.
        /// </summary>
        Dictionary< GameObject, NameInfos> NameDic;
        List<GameObject> EffectLis;
        GameObject CanvasObj;
        GameObject NameRoot;
        /// <summary>
        /// Collects keys whose target was destroyed during the foreach; they are removed after the
        /// loop because changing the dictionary while enumerating it throws.
        /// </summary>
        List<GameObject> desgame = new List<GameObject>();
        public override void Awake()
        {
            base.Awake();
            // Keeps the manager and its labels alive across scene loads.
            Object.DontDestroyOnLoad(BaseMono.gameObject);
            NameDic = new Dictionary<GameObject, NameInfos>();
            EffectLis = new List<GameObject>();
            CanvasObj = BaseMono.transform.Find("Namecanvas").gameObject;
            NameRoot = CanvasObj.transform.Find("NameRoot").gameObject;
            CanvasObj.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

            if (DllMain.curPlatform == DllMain.PLATFORM_VR)
            {
                PlayerThird = Singleton2<Player>.Instance.hmdTransform.GetComponent<Camera>();
            }
            else
            {
                PlayerThird = Singleton2<Player>.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera();
            }
        }
        public void SetInitValue(float MaxShowDistance, Vector3 MaxDistanceScale)
        {
            maxShowDistance = MaxShowDistance;
            maxShowScale = MaxDistanceScale;
        }
        public void Show(Transform WorldPosition, GameObject go, HeadTopShowType type)
        {
            if (type == HeadTopShowType.Name)
            {
                // A label already registered is ignored, so its first target stays.
                if (!NameDic.ContainsKey(go))
                {
                    NameDic.Add(go,new NameInfos(WorldPosition, Vector3.zero, maxShowDistance));
                    go.transform.position = WorldPosition.transform.position;
                    go.transform.SetParent(NameRoot.transform);
                    go.transform.localScale = maxShowScale;
                    // Reactivates the root if it was inactive, so the labels under it can be
                    // shown.
                    if (!NameRoot.activeInHierarchy && NameDic.Count > 0)
                    {
                        NameRoot.SetActive(true);
                    }
                }
            }
            else if (type == HeadTopShowType.Effect)
            {
                // Effects sit 0.3 above the target and are never placed in NameDic; the coroutine
                // runs on the CoroutineZion singleton.
                go.transform.SetParent(WorldPosition);
                go.transform.transform.localPosition = new Vector3(0, 0.3f, 0);
                Singleton2<CoroutineZion>.Instance.StartCoroutine(DelayDestroy(go));
            }
            else if (type == HeadTopShowType.Firend)
            {
                if (!NameDic.ContainsKey(go))
                {
                    // Friend labels use a fixed offset (0.63, 1.51, 0) and a 15-unit range, and
                    // keep their own scale; Close with the Name type removes them too, since they
                    // share NameDic.
                    NameDic.Add(go, new NameInfos(WorldPosition, new Vector3(0.63f, 1.51f, 0), 15));
                    go.transform.position = WorldPosition.transform.position;
                    go.transform.SetParent(NameRoot.transform);
                }
            }
        }
        IEnumerator DelayDestroy(GameObject go)
        {
            Debug.Log("进入销毁程序  等待五秒");
            // Scaled time, so the effect lives longer while the game is slowed.
            yield return new WaitForSeconds(5f);
            Debug.Log("进入销毁");
            Object.Destroy(go);
        }
        /// <summary>
        /// Removing an entry leaves the label where it is and still active; it only stops being
        /// updated.
        /// </summary>
        public void Close(GameObject go, HeadTopShowType type)
        {
            if (type == HeadTopShowType.Name)
            {
                if (NameDic.ContainsKey(go))
                {
                    NameDic.Remove(go);
                }
            }
            else if (type == HeadTopShowType.Effect)
            {
                go.SetActive(false);
                if (EffectLis.Contains(go))
                {
                    EffectLis.Remove(go);
                }
            }
        }
        /// <summary>
        /// Hides the labels and clears both collections without destroying any object.
        /// </summary>
        public void CloseAll()
        {
            if (NameDic.Count > 0)
            {
                List<GameObject> keysLis = NameDic.Keys.ToList();
                for (int i = 0; i < keysLis.Count; i++)
                {
                    if (keysLis[i].activeInHierarchy)
                    {
                        keysLis[i].SetActive(false);
                    }
                }
                NameDic.Clear();
            }
            if (EffectLis.Count > 0)
            {
                for (int i = 0; i < EffectLis.Count; i++)
                {
                    EffectLis[i].SetActive(false);
                }
                EffectLis.Clear();
            }
        }
        public override void Update()
        {
            base.Update();
            if (NameDic.Count > 0)
            { 
                CaculateAllUserPosition();
            }
        }
        void CaculateAllUserPosition()
        {
            foreach (KeyValuePair<GameObject, NameInfos> ine in NameDic)
            {
                // Unity's overloaded == makes a destroyed Transform compare equal to null, so
                // targets destroyed elsewhere are caught here.
                if (ine.Value.worldPosition == null)
                {
                    desgame.Add(ine.Key);
                }
                else
                {
                    CaculateDistance = Vector3.Distance(PlayerThird.transform.position, ine.Value.worldPosition.position);
                    // Both tests must pass: with range 10, a target 12 units away is hidden even
                    // when on screen.
                    if (CaculateDistance <= ine.Value.distance && IsInView(ine.Value.worldPosition.position))
                    {
                        if (!ine.Key.activeInHierarchy)
                        {
                            ine.Key.SetActive(true);
                        }
                        // The offset is in world axes and does not turn with the target: a friend
                        // target at (0, 0, 5) puts the label at (0.63, 1.51, 5).
                        ine.Key.transform.position = ine.Value.worldPosition.position + ine.Value.offset;
                        Quaternion quaternion = Quaternion.identity;
                        quaternion.SetLookRotation(PlayerThird.transform.forward, PlayerThird.transform.up);
                        ine.Key.transform.rotation = quaternion;
                        // Slerp with t = 1 returns the second rotation exactly, so the
                        // camera-aligned rotation above is replaced and the label's forward axis
                        // ends up pointing from the camera to the label.
                        ine.Key.transform.rotation = Quaternion.Slerp(ine.Key.transform.rotation, Quaternion.LookRotation(ine.Key.transform.position - PlayerThird.transform.position), 1.0f);
                    }
                    else
                    {
                        // The entry stays, so the label reappears once it is back in range and
                        // view.
                        ine.Key.SetActive(false);
                    }
                }
            }
            if (desgame.Count > 0)
            {
                for (int i = 0; i < desgame.Count; i++)
                {
                    Close(desgame[i].gameObject, HeadTopShowType.Name);
                }
                desgame.Clear();
            }
        }
        /// <summary>
        /// Viewport x and y must lie in [0, 1], and the dot test rejects points behind the camera,
        /// whose projection can also land inside that range; a point straight behind gives dot -1.
        /// </summary>
        private bool IsInView(Vector3 worldPos)
        {
            Vector2 viewPos = PlayerThird.WorldToViewportPoint(worldPos);
            Vector3 dir = (worldPos - PlayerThird.transform.position).normalized;
            float dot = Vector3.Dot(PlayerThird.transform.forward, dir);
            if (dot > 0 && viewPos.x >= 0 && viewPos.x <= 1 && viewPos.y >= 0 && viewPos.y <= 1)
                return true;
            else return false;
        }
        /// <summary>
        /// One per registered label, created in Show: the target to follow, a world-space offset
        /// and the range in which it is shown.
        /// </summary>
        class NameInfos
        {
            public Transform worldPosition;
            public Vector3 offset;
            public float distance;
            public NameInfos(Transform worldPosition, Vector3 offset, float distance)
            {
                this.worldPosition = worldPosition;
                this.offset = offset;
                this.distance = distance;
            }
        }
    }
}
