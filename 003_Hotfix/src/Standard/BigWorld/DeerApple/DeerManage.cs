/*
 * Keeps a list of deer objects that DeerListAdd fills from the non-null objects in this object's
 * ExtralDatas slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard.BigWorld.DeerApple
{
	public class DeerManage : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour
    {
        public List<GameObject> deerList = new List<GameObject>();
        public override void Start()
        {
            base.Start();
        }

        public void DeerListAdd()
        {

            // Each call appends without clearing the list, so calling it twice lists every deer
            // twice. Empty slots are skipped.
            for (int a = 0;a<BaseMono.ExtralDatas.Count;a++)
            {
                if (BaseMono.ExtralDatas[a].parama!=null)
                {
                    deerList.Add(BaseMono.ExtralDatas[a].parama.gameObject);
                }


            }
        }
    }
    

}
