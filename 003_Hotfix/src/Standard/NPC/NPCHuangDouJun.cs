/*
 * Spins the NPC around its local vertical axis at TypeParameter times 200 degrees per second: a
 * TypeParameter of 0.5 gives 100 degrees each second, applied per frame as deltaTime times speed.
 */
using System;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;

namespace Hotfix.Standard.NPC
{
    namespace NPCFunction
    {
        class NPCHuangDouJun : NPCFunBase
        {
            float speed = 0;
            public override void Awake()
            {
                base.Awake();

                float tempSpeed = Convert.ToSingle(XRnpc.GetInstance().GetNpcData(int.Parse(BaseMono.OtherData)).TypeParameter);
                speed = tempSpeed * 200f;
            }

            public override void Update()
            {
                base.Update();
                BaseMono.gameObject.transform.Rotate(new Vector3(0, 10, 0), Time.deltaTime * speed, Space.Self);
            }
        }
    }
}
