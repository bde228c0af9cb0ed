/*
 * Drives a gaze reticle with an auto-click countdown by writing ring sizes into the global shader
 * vector _Reticle: x is the background diameter, y the alpha limit, z the inner ring diameter, and
 * w the outer ring diameter or -1 when that ring is off. Pointer callbacks set target diameters,
 * and Update eases current values toward them each frame. Looking at an interactive object starts
 * the AutoClickTimer coroutine, which grows the outer ring over two seconds. Leaving the object,
 * losing interactivity or clicking stops or resets it, and ResetReticle snaps every value back to
 * its minimum and writes the vector at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Baidu.VR
{
    [RequireComponent(typeof(Renderer))]
    public class ReticleCountDown : PointerEvent
    {

        private const float kReticleMinInnerAngle = 0.2f;
        private const float kReticleMinOuterAngle = 0.3f;
        private const float kReticleDistanceMin = 0.45f;
        private const float kReticleDistanceMax = 3.5f;
        /// <summary>
        /// Velocity state for Smoothing.SpringSmooth, passed by ref so each ring's easing carries
        /// over between frames.
        /// </summary>
        private float mReticleTransitionSpeed;
        private float mReticleOuterTransitionSpeed;
        private float mReticleBkColorTransitionSpeed;

        /// <summary>
        /// Set by AutoClickTimer once the inner ring has nearly grown; while it is false, Update
        /// sends -1 for the outer ring.
        /// </summary>
        private bool mNeedOuterRing;

        public int reticleSegments = 20;
        public float reticleGrowthSpeed = 8.0f;
        private float reticleInnerAngle = kReticleMinOuterAngle;
        private float reticleOuterAngle = 0.5f;
        private float reticleDistanceInMeters = 10f;

        public float kReticleGrowthAngle = 0.5f;
        public float mReticleInnerRingMinDiameter = 0.18f;
        public float mReticleInnerRingMaxDiameter = 0.3f;
        private float mReticleInnerRingCurrentDiameter = 0.18f;
        private float mReticleInnerRingTargetDiameter = 0.18f;

        private float mReticleOuterRingMinDiameter = 0.3f;
        private float mReticleOuterRingMaxDiameter = 0.67f;
        private float mReticleOuterRingCurrentDiameter = 0.3f;
        private float mReticleOuterRingTargetDiameter = 0.3f;

        private float mReticleBkColorMinDiameter = 0.38f;
        private float mReticleBkColorMaxDiameter = 0.76f;
        private float mReticleBkColorCurrentDiameter = 0.38f;
        private float mReticleBkColorTargetDiameter = 0.38f;

        private float mReticleAlphaMaxLimit = 0.76f;

        /// <summary>
        /// Interactive state seen on the previous pointer callback, so OnPointerStay can react only
        /// to changes.
        /// </summary>
        private bool mIsInteractive = false;

        // Use this for initialization
        public void Start()
        {
            // Overwrites the inspector values for the inner ring with a minimum of 0.18 and a
            // maximum of kReticleMinOuterAngle (0.3), so edits to these public fields have no
            // effect after Start.
            mReticleInnerRingMinDiameter = 0.18f;
            mReticleInnerRingMaxDiameter = kReticleMinOuterAngle;
        }

        public void Update()
        {
            // Eases the inner ring and background diameters toward the targets chosen by
            // SetReticle or ResetReticle; the outer ring is eased only inside AutoClickTimer.
            mReticleInnerRingCurrentDiameter = Smoothing.SpringSmooth(mReticleInnerRingCurrentDiameter,
                                                                        mReticleInnerRingTargetDiameter,
                                                                        ref mReticleTransitionSpeed,
                                                                        0.1f,
                                                                        Time.deltaTime);

            mReticleBkColorCurrentDiameter = Smoothing.SpringSmooth(mReticleBkColorCurrentDiameter,
                                                                        mReticleBkColorTargetDiameter,
                                                                        ref mReticleBkColorTransitionSpeed,
                                                                        0.1f,
                                                                        Time.deltaTime);
            // Published every frame, so the shader always shows the latest eased sizes.
            Shader.SetGlobalVector("_Reticle", new Vector4(mReticleBkColorCurrentDiameter,
                                                            mReticleAlphaMaxLimit,
                                                            mReticleInnerRingCurrentDiameter,
                                                            mNeedOuterRing ? mReticleOuterRingCurrentDiameter : -1f));
        }

        public override void OnPointerEnter(GameObject curHit, Vector3 intersectionPosition, bool isInteractive)
        {
            SetReticle(intersectionPosition, isInteractive);
            if (isInteractive)
            {
                // Starting the coroutine by name lets the StopCoroutine calls below stop it by the
                // same name; 2f is the countdown length in seconds.
                StartCoroutine("AutoClickTimer", 2f);
            }
            mIsInteractive = isInteractive;
        }

        public override void OnPointerStay(GameObject curHit, Vector3 intersectionPosition, bool isInteractive)
        {
            SetReticle(intersectionPosition, isInteractive);
            // Starts the countdown only when the target turns interactive during the stay, and
            // stops and resets it when the target stops being interactive; an unchanged state
            // leaves a running countdown alone.
            if (isInteractive && !mIsInteractive)
            {
                StartCoroutine("AutoClickTimer", 2f);
            }
            else if (!isInteractive && mIsInteractive)
            {
                StopCoroutine("AutoClickTimer");
                ResetReticle();
            }
            mIsInteractive = isInteractive;
        }

        public override void OnPointerExit(GameObject curHit)
        {
            // Stops the countdown before resetting, so the coroutine cannot keep growing the outer
            // ring after the reset.
            StopCoroutine("AutoClickTimer");
            ResetReticle();
            mIsInteractive = false;
        }

        public override void OnPointerClick(GameObject curHit)
        {
            ResetReticle();
        }

        public void SetReticle(Vector3 target, bool interactive)
        {
            Vector3 m_localIntersectionPosition = transform.InverseTransformPoint(target);
            // Distance to the hit point along local Z, less 0.02, clamped to 0.45..3.5; for
            // example, a local z of 1.02 gives 1.0 and 0.2 gives 0.45.
            reticleDistanceInMeters = Mathf.Clamp(m_localIntersectionPosition.z - 0.02f, kReticleDistanceMin, kReticleDistanceMax);
            // Interactive targets widen the inner ring and background to their maxima, and other
            // targets shrink them to their minima.
            if (interactive)
            {
                mReticleInnerRingTargetDiameter = mReticleInnerRingMaxDiameter;
                mReticleBkColorTargetDiameter = mReticleBkColorMaxDiameter;
            }
            else
            {
                mReticleInnerRingTargetDiameter = mReticleInnerRingMinDiameter;
                mReticleBkColorTargetDiameter = mReticleBkColorMinDiameter;
            }
        }

        public IEnumerator AutoClickTimer(float seconds)
        {
            mReticleOuterRingTargetDiameter = mReticleOuterRingMaxDiameter;
            // _count advances by deltaTime / seconds, so with seconds = 2 it passes 1 after about
            // two seconds of frames and the loop ends.
            float _step = 1f / seconds;
            float _count = 0f;
            while (_count <= 1f)
            {
                _count += Time.deltaTime * _step;
                // The smoothing time passed here is seconds minus kReticleMinInnerAngle, which is
                // 1.8 for a 2 second countdown.
                mReticleOuterRingCurrentDiameter = Smoothing.SpringSmooth(mReticleOuterRingCurrentDiameter,
                                                                            mReticleOuterRingTargetDiameter,
                                                                            ref mReticleOuterTransitionSpeed,
                                                                            seconds - kReticleMinInnerAngle,
                                                                            Time.deltaTime);
                // Caps any overshoot so the outer ring never exceeds its 0.67 maximum.
                if (mReticleOuterRingCurrentDiameter > mReticleOuterRingTargetDiameter)
                {
                    mReticleOuterRingCurrentDiameter = mReticleOuterRingTargetDiameter;
                }
                // Shows the outer ring only once the inner ring is within 0.04 of its maximum,
                // which is 0.26 with the maximum of 0.3 set in Start.
                if (mReticleInnerRingCurrentDiameter >= mReticleInnerRingMaxDiameter - .04f)
                {
                    mNeedOuterRing = true;
                }
                // Waits one frame per step.
                yield return 0;
            }
        }

        public void ResetReticle()
        {
            // Snaps current and target values together so Update does not ease back from the old
            // sizes.
            mReticleOuterRingTargetDiameter = mReticleOuterRingCurrentDiameter = mReticleOuterRingMinDiameter;
            mNeedOuterRing = false;

            mReticleInnerRingCurrentDiameter = mReticleInnerRingTargetDiameter = mReticleInnerRingMinDiameter;
            mReticleBkColorCurrentDiameter = mReticleBkColorTargetDiameter = mReticleBkColorMinDiameter;

            reticleDistanceInMeters = kReticleDistanceMax;
            reticleInnerAngle = kReticleMinInnerAngle;
            reticleOuterAngle = kReticleMinOuterAngle;

            // Writes the shader vector immediately so the reset shows without waiting for the next
            // Update.
            Shader.SetGlobalVector("_Reticle", new Vector4(mReticleBkColorCurrentDiameter,
                                                            mReticleAlphaMaxLimit,
                                                            mReticleInnerRingCurrentDiameter,
                                                            mNeedOuterRing ? mReticleOuterRingCurrentDiameter : -1f));
        }
    }
}
