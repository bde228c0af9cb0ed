/*
 * Shows a static gaze reticle through global shader vectors. The color goes to _ReticleColor once
 * at Start, and _Reticle carries the outer radius, inner radius, edge maximum and edge range.
 * Hovering an interactive object sets the inner radius, and a reset, on enable and on pointer
 * exit, sends -1 in its place.
 */
using UnityEngine;

public class Reticle : Baidu.VR.PointerEvent
{

    public Color mReticleColor = Color.green;

    public float mReticleInnerRingRadius = 0.2f;

    public float mReticleOutRingRadius = 0.5f;

    public float mEdgeMax = 0.55f; //边缘最大值
    public float mEdgeRange = 0.1f; //边缘过渡范围

    // Use this for initialization
    public void Start()
    {
        Shader.SetGlobalVector("_ReticleColor", new Vector4(mReticleColor.r, mReticleColor.g, mReticleColor.b, mReticleColor.a));
    }

    void OnEnable()
    {
        ResetReticle();
    }

    public override void OnPointerEnter(GameObject curHit, Vector3 intersectionPosition, bool isInteractive)
    {
        SetReticle(intersectionPosition, isInteractive);
    }

    public override void OnPointerStay(GameObject curHit, Vector3 intersectionPosition, bool isInteractive)
    {
        SetReticle(intersectionPosition, isInteractive);
    }

    public override void OnPointerExit(GameObject curHit)
    {
        ResetReticle();
    }

    public void SetReticle(Vector3 target, bool interactive)
    {
        // Non-interactive targets change nothing, so the last written vector stays until exit or
        // reset.
        if (interactive)
        {
            Shader.SetGlobalVector("_Reticle", new Vector4(mReticleOutRingRadius, mReticleInnerRingRadius, mEdgeMax, mEdgeRange));
        }
    }

    public void ResetReticle()
    {
        Shader.SetGlobalVector("_Reticle", new Vector4(mReticleOutRingRadius, -1f, mEdgeMax, mEdgeRange));
    }
}
