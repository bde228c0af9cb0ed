/*
 * Every two seconds while the network is connected, collects the voice tags whose scene matches
 * the active scene and whose area contains the player, then sends them to VoiceCheck. The object
 * survives scene loads, and TAG_ALL is added to every report.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using System.Collections.Generic;
using Baidu.VR.Zion.Internal.Core.Native;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Hotfix.Standard.UI
{
    public class XiaoDuTagManager : XRBehaviour
    {
        private float lastCheckTime = 0f;
        private static string TAG_ALL = "10";

        public override void Awake()
        {
            base.Awake();
            UnityEngine.Object.DontDestroyOnLoad(BaseMono.gameObject);
        }

        public override void Update()
        {
            //未联网，则不上报语音tags
            if(!Baidu.VR.Singleton2<ClientManager>.Instance.NetworkConnected){
                // Offline frames leave lastCheckTime unchanged, so the first connected frame after
                // two seconds reports at once.
                return;
            }

            var now = UnityEngine.Time.realtimeSinceStartup;
            if(now - lastCheckTime >= 2.0f) {
                var hitTags = new List<string>();
                lastCheckTime = now;
                if(XiaoDuTags.items.Count > 0) {
                    var currScene = SceneManager.GetActiveScene().name;
                    var currPos = Baidu.VR.Singleton2<Baidu.VR.Player>.Instance.transform.position;
                    foreach(var item in XiaoDuTags.items) {
                        var tag = item.tag;
                        // Tags shared by several items are skipped after the first hit, so each
                        // tag is sent once.
                        if(!hitTags.Contains(tag) && HitTag(item, currScene, currPos)) {
                            hitTags.Add(tag);
                        }
                    }
                }
                if(!hitTags.Contains(TAG_ALL)) {
                    hitTags.Add(TAG_ALL);
                }
                Baidu.VR.Singleton2<VoiceCheck>.Instance.UpdateXiaoduTags(hitTags.ToArray());
            }
        }

        private bool HitTag(XiaoDuTagItem item, string scene, UnityEngine.Vector3 pos) {
            if(item.scene != scene) {
                return false;
            }
            // Both area shapes use only the x and z axes; the player's height is ignored.
            switch(item.shape) {
                case XiaoDuTagShape.ShapeAll:
                    return true;
                case XiaoDuTagShape.ShapeCircle:
                    return CircleInRange(pos, item.center, item.size);
                case XiaoDuTagShape.ShapeSquare:
                    return SquareInRnage(pos, item.center, item.size);
                default:
                    return false;
            }
        }

        private bool CircleInRange(UnityEngine.Vector3 pos, UnityEngine.Vector3 center, float radius) {
            // Compares squared distances to avoid a square root; with the center at the origin and
            // radius 5, a position at x 3, z 4 gives 25 ≤ 25 and counts as a hit.
            return (pos.x - center.x)*(pos.x - center.x) + (pos.z - center.z)*(pos.z - center.z) <= radius * radius;
        }

        private bool SquareInRnage(UnityEngine.Vector3 pos, UnityEngine.Vector3 center, float size) {            
            //杀掉unity的开平方操作，可以减少算力消耗，用abs避免使用乘方 
            if(Math.Abs(pos.x - center.x) <= size/2 && Math.Abs(pos.z - center.z) <= size/2) {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
