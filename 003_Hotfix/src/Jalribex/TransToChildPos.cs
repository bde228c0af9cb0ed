/*
 * Teleports the player to this object's first child whenever the player's feet come within a set
 * distance of it. Awake reads the object from ExtralDatas[0] and the distance as text from
 * ExtralDatas[1], finds a Player in the scene, and starts the check on CoroutineZion, which
 * OnDestroy stops.
 */
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using BaseMono = Baidu.VR.Zion.Internal.ILRuntimeAddition.BaseMono;

namespace Hotfix.Jalribex
{
    /// <summary>
    /// 检测玩家靠近，就传送
    /// </summary>
    public class TransToChildPos : XRBehaviour
    {
        private Transform m_Myself;
        private Transform m_EndPos;
        private Player m_Player;
        private float distance;
        private bool veryNear;
        private Coroutine checkCor;

        public override void Awake()
        {
            m_Myself = BaseMono.ExtralDatas[0].parama.GetComponent<Transform>();
            // The object needs at least one child, or GetChild(0) throws.
            m_EndPos = m_Myself.GetChild(0);
            distance = float.Parse(BaseMono.ExtralDatas[1].paramaName);
            m_Player = GameObject.FindObjectOfType<Player>();
            checkCor = CoroutineZion.Instance.StartCoroutine(CheckNear());
        }
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            CoroutineZion.Instance.StopCoroutine(checkCor);
        }

        /// <summary>
        /// Checks every half second after Awake; a player who walks in range is moved.
        /// </summary>
        public IEnumerator CheckNear()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                if (Vector3.Distance(m_Myself.position, m_Player.feetPositionGuess) <= distance && !veryNear)
                {
                    // If the child itself lies within distance, the player is moved again every
                    // half second while standing there.
                    m_Player.SetFeetPosition(m_EndPos.position);
                }
            }
        }
    }
}
