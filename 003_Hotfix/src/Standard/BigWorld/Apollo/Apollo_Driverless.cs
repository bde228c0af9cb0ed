/*
 * Vehicle that speaks its introduction when clicked. A trigger click on its TeleportEventListener
 * silences any other vehicle's TTS and then starts its own. Start also destroys the first Animator
 * found under the object, leaving it unanimated.
 */
using UnityEngine;
using static Teleport;
using Baidu.VR.Zion.Global.Event;

namespace Hotfix.Standard.BigWorld.Apollo
{
    public class Apollo_Driverless : ApolloBase
    {
        private TeleportEventListener clickedEvent;

        private Animator animator;

        public override void Awake()
        {
            base.Awake();

            clickedEvent = BaseMono.GetComponent<TeleportEventListener>();
            animator = BaseMono.GetComponentInChildren<Animator>();
        }

        public override void Start()
        {
            base.Start();
            clickedEvent.onTriggerClick += PlayerClicked;

            if(animator != null)
            {// 删除动画
                GameObject.Destroy(animator);
            }
        }

        private void PlayerClicked(GazeType type)
        {
            Debug.Log("[ApolloPark] 点击无人驾驶车 ： " + BaseMono.name);
            // Stopping the others first means at most one registered vehicle is speaking after the
            // click.
            StopLastPlayingTTS();
            PlayTTS();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the same handler that Start added, so the listener keeps no reference after
            // this object is destroyed.
            clickedEvent.onTriggerClick -= PlayerClicked;
        }
    }
}
