/*
 * Plays a one-shot flight for a saucer. Awake takes the start, altitude and end markers and the
 * saucer from the four extra-data slots. Start builds a DOTween sequence that waits, rises, turns
 * the model toward the end point, shrinks it while flying there, then hides the whole object.
 * Marker positions are copied as local positions, so they line up only when the markers share the
 * saucer's parent space.
 */
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
#pragma warning disable CS0649
namespace Hotfix.Standard
{
    class FlyingSaucer : XRBehaviour
    {
        private Transform saucer;
        private Transform initPos;
        private Transform altitudePos;
        private Transform endPos;

        public override void Awake()
        {
            base.Awake();
            initPos = BaseMono.ExtralDatas[0].parama.transform;
            altitudePos = BaseMono.ExtralDatas[1].parama.transform;
            endPos = BaseMono.ExtralDatas[2].parama.transform;
            saucer = BaseMono.ExtralDatas[3].parama.transform;
        }
        public override void Start()
        {
            base.Start();
            Sequence quence = DOTween.Sequence();
            saucer.localPosition = initPos.localPosition;
            quence.AppendInterval(5);
            quence.Append(saucer.DOLocalMove(altitudePos.localPosition, 5));
            quence.AppendCallback(() =>
            {
                // The angle is truncated to whole degrees. It is a signed yaw in world space, so the
                // turn goes left or right toward the end point.
                var angle = (int)Vector3.SignedAngle(Vector3.ProjectOnPlane(saucer.forward, Vector3.up), Vector3.ProjectOnPlane(endPos.position - saucer.position, Vector3.up), Vector3.up);
                // The turn target is the last child's current world yaw plus the signed angle, so
                // the model ends up facing the end point in the horizontal plane.
                var playerRotationY = saucer.GetChild(saucer.childCount - 1).eulerAngles.y;
                quence.Append(saucer.Find("feichuan_zhenghe_low").DORotate(new Vector3(0, playerRotationY + angle, 0), 1f));
            });
            quence.AppendInterval(1);
            quence.AppendCallback(() =>
            {
                // The shrink is started from a callback and not appended, so it runs alongside the
                // 3-second move that follows.
                saucer.Find("feichuan_zhenghe_low").DOScale(0, 3);
            });
            quence.Append(saucer.DOLocalMove(endPos.localPosition, 3));
            quence.AppendCallback(() =>
            {
                // Deactivates the host object once the move to the end point finishes, so the
                // flight plays once per Start.
                BaseMono.gameObject.SetActive(false);
            });
        }
    }

}
