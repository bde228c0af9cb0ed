/*
 * Loads this NPC's data using the integer id in the host's OtherData. For each script name in that
 * data, it adds a component that runs the same-named class from the NPC function namespace, and
 * passes the same id on to it.
 */
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.NPC
{
    public class LocalNpc : XRBehaviour
    {
        /// 角色头部UI
        private Transform tranNPCHead;
        /// NPC数据
        private NonPlayerData npcData;
        public override void Init()
        {
            base.Init();
            InitData();
        }
        public override void Awake()
        {
            base.Awake();
            tranNPCHead = (Transform)BaseMono.ExtralDatas[0].parama;
        }
        /// 初始化数据
        private void InitData()
        {
            // int.Parse throws if OtherData is not an integer, so the NPC's OtherData must hold a
            // numeric id.
            npcData = XRnpc.GetInstance().GetNpcData(int.Parse(BaseMono.OtherData));
            // 初始化NPC
            InitNPC();
        }
        /// 初始化NPC
        private void InitNPC()
        {
            foreach (string item in npcData.NpcScript)
            {
                // The object is inactive while each component is added and given its class name
                // and data. Unity delays the new component's Awake until reactivation, so it
                // starts with both already set.
                BaseMono.gameObject.SetActive(false);
                XRBehaviourUnity compoennt = BaseMono.gameObject.AddComponent<XRBehaviourUnity>();
                compoennt.scriptClassName = "Hotfix.Standard.NPC.NPCFunction." + item.ToString();
                compoennt.OtherData = BaseMono.OtherData;
                BaseMono.gameObject.SetActive(true);

            }
        }

    }

}
