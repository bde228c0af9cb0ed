/*
 * While the player is inside this object's trigger, shows a UI object and sets the "hello" bool on
 * the Animator found under ExtralDatas slot 0. Leaving the trigger clears both. Slot 1 holds the
 * UI object.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.Assertions;

namespace Hotfix.Evbetec
{
    public class Xiaohesang : XRBehaviour
    {

        public override void Awake()
        {
            m_Myself = BaseMono.ExtralDatas[0].parama;
            ani = m_Myself.GetComponentInChildren<Animator>();
            ui = BaseMono.ExtralDatas[1].parama.gameObject;
            m_Player = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Transform>();
        }

        Transform m_Myself;
        Transform m_Player;
        GameObject ui;
        Animator ani;
        private string aniKey = "hello";


        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            // Only a collider whose parent carries a Player counts. Exit uses the same test, so
            // the UI and animation are switched on and off by the same collider.
            if (other.transform.parent.GetComponent<Baidu.VR.Player>() != null)
            {
                ui.SetActive(true);
                ani.SetBool(aniKey, true);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);

            if (other.transform.parent.GetComponent<Baidu.VR.Player>() != null)
            {
                ui.SetActive(false);
                ani.SetBool(aniKey, false);
            }
        }

    }
}
