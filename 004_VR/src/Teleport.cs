/*
 * Base class for objects that respond to gaze and hand pointers, tracking which GazeType sources
 * currently point at or hover over them. Gaze sources are combined as bit flags in mCurGazeType,
 * with the parameterless gaze hooks called on the first enter and the last exit. Hover sources are
 * queued in arrival order in HoveringHands, and only the first HandLimit of them receive hover
 * enter, stay and exit calls; a negative limit means no cap. Changing HandLimit at play time
 * replays enter or exit calls for hands that cross the cap.
 */
using UnityEngine;
using System.Collections.Generic;

//控制反转 将场景里的手柄射线判断的结果反馈到对应的控件执行相应行为
public class Teleport : MonoBehaviour
{

    /// <summary>
    /// Values are distinct powers of two, so several sources can be combined with | in one mask.
    /// </summary>
    public enum GazeType
    {
        None = 0,
        Reticle = 1,
        LeftHand = 2,
        RightHand = 4,
        ReticleCountDown = 8,

        // LeftGestureHand 左手手势是发射点在手柄，但修改了碰撞体积和方向
        // 激光判断
        LeftHandGesture = 16,
        RightHandGesture = 32,


        Mouse = 64,
        Touch = 128
    }
    public void disabledAll(bool _disabled)
    {
        // Includes this component itself, so every Teleport component on the GameObject gets the
        // same Disabled value.
        Teleport[] teleports = gameObject.GetComponents<Teleport>();
        if (teleports.Length > 0)
        {
            foreach (var item in teleports)
            {
                item.Disabled = _disabled;
            }
        }
    }
    [SerializeField]
    protected bool disabled = false;
    virtual public bool Disabled { get { return disabled; } set { disabled = value; } }

    protected Vector3 m_intersectionPosition;

    virtual public void OnTriggerDown(GazeType type) { }
    virtual public void OnTriggerUp(GazeType type) { }
    virtual public void OnTriggerClick(GazeType type) { }
    virtual public void OnBeginDrag(GazeType type) { }
    virtual public void OnDrag(GazeType type) { }
    virtual public void OnEndDrag(GazeType type) { }

    protected GazeType mCurGazeType;
    protected GazeType mCurHoverType;

    virtual public void HoverEnter(GazeType type)
    {
        // Duplicates are ignored, and a hand beyond the limit is only queued; for example, with
        // HandLimit 1, left then right gives OnHoverEnter(LeftHand) only.
        if (!HoveringHands.Contains(type))
        {
            HoveringHands.Add(type);
            if (m_HandLimit < 0 || HoveringHands.Count <= m_HandLimit)
            {
                OnHoverEnter(type);
            }
        }
    }

    virtual public void HoverExit(GazeType type)
    {
        int index = HoveringHands.IndexOf(type);
        if (index >= 0)
        {
            if (m_HandLimit < 0)
            {
                OnHoverExit(type);
            }
            else if (index < m_HandLimit)
            {
                // A leaving hand inside the cap gets OnHoverExit, and the hand waiting at index
                // m_HandLimit is promoted before RemoveAt, while indices still refer to the old
                // list. With limit 1 and [LeftHand, RightHand], left leaving exits left and enters
                // right.
                OnHoverExit(type);
                if (HoveringHands.Count > m_HandLimit)
                {
                    OnHoverEnter(HoveringHands[m_HandLimit]);
                }
            }
            HoveringHands.RemoveAt(index);
        }
    }

    virtual public void HoverStay(GazeType type)
    {
        // Only hands inside the cap forward stay calls.
        for (int i = 0; i < HoveringHands.Count; ++i)
        {
            if (m_HandLimit >= 0 && i >= m_HandLimit)
            {
                break;
            }
            if (HoveringHands[i] == type)
            {
                OnHoverStay(type);
                break;
            }
        }
    }

    virtual public bool OnGazeEnter() { return !disabled; }
    virtual public bool OnGazeStay(Vector3 intersectionPosition) { m_intersectionPosition = intersectionPosition; return !disabled; }
    virtual public void OnGazeExit() { }

    /// <summary>
    /// The parameterless OnGazeEnter runs only for the first source, while the mask is empty; later
    /// sources are just added to the mask. Disabled objects always report false.
    /// </summary>
    virtual public bool OnGazeEnter(GazeType type)
    {
        bool enableAcquireFocus = true;
        if (mCurGazeType == GazeType.None)
        {
            enableAcquireFocus = OnGazeEnter();
        }
        mCurGazeType |= type;
        return enableAcquireFocus && !disabled;
    }
    /// <summary>
    /// Priority goes to the reticle if it is in the mask; otherwise, with both hands only the left
    /// hand's updates count, and with one hand that hand's. Other source types are neither
    /// forwarded nor recorded and return !disabled. The position is stored again after the call, so
    /// it is kept even if an override of OnGazeStay(Vector3) skips the base.
    /// </summary>
    virtual public bool OnGazeStay(GazeType type, Vector3 intersectionPosition)
    {
        bool enableAcquireFocus = true;
        if ((mCurGazeType & GazeType.Reticle) > 0)
        {
            enableAcquireFocus = OnGazeStay(intersectionPosition);
            m_intersectionPosition = intersectionPosition;
        }
        else if ((mCurGazeType & GazeType.LeftHand) > 0 && (mCurGazeType & GazeType.RightHand) > 0)
        {
            if (type == GazeType.LeftHand)
            {
                enableAcquireFocus = OnGazeStay(intersectionPosition);
                m_intersectionPosition = intersectionPosition;
            }
        }
        else if ((mCurGazeType & GazeType.LeftHand) > 0)
        {
            enableAcquireFocus = OnGazeStay(intersectionPosition);
            m_intersectionPosition = intersectionPosition;
        }
        else if ((mCurGazeType & GazeType.RightHand) > 0)
        {
            enableAcquireFocus = OnGazeStay(intersectionPosition);
            m_intersectionPosition = intersectionPosition;
        }
        return enableAcquireFocus && !disabled;
    }
    virtual public void OnGazeExit(GazeType type)
    {
        // XOR clears the bit only when it was set, so each exit must pair with an earlier
        // OnGazeEnter of the same type; the parameterless exit runs once the mask is empty.
        mCurGazeType ^= type;
        if (mCurGazeType == GazeType.None)
        {
            OnGazeExit();
        }
    }

    virtual public void OnHoverEnter() { }
    virtual public void OnHoverExit() { }

    /// <summary>
    /// Hover flags combine like the gaze mask: the parameterless OnHoverEnter runs on the first
    /// source and OnHoverExit once the last one leaves.
    /// </summary>
    virtual public void OnHoverEnter(GazeType type)
    {
        if (mCurHoverType == GazeType.None)
        {
            OnHoverEnter();
        }
        mCurHoverType |= type;
    }
    virtual public void OnHoverStay(GazeType type) { }
    virtual public void OnHoverExit(GazeType type)
    {
        mCurHoverType ^= type;
        if (mCurHoverType == GazeType.None)
        {
            OnHoverExit();
        }
    }

    virtual public void OnAttachedToHand(GazeType type) { }
    virtual public void OnDetachedFromHand(GazeType type) { }
    virtual public void OnAttachStay(GazeType type) { }

    virtual public void OnHandFocusAcquired(GazeType type) { }
    virtual public void OnHandFocusLost(GazeType type) { }

    /// <summary>
    /// Hover sources in arrival order; the first m_HandLimit entries are the ones that received
    /// OnHoverEnter.
    /// </summary>
    List<GazeType> HoveringHands = new List<GazeType>();

    [SerializeField]
    private int m_HandLimit = -1;
    public int HandLimit
    {
        get
        {
            return m_HandLimit;
        }
        set
        {
            if (m_HandLimit != value)
            {
                // Outside play mode only the field changes; at play time, enter and exit calls are
                // replayed for hands crossing the cap, using the old value because the field is
                // set last.
                if (Application.isPlaying && HoveringHands != null)
                {
                    // Going from no cap to a cap exits the hands at index value and above, newest
                    // first.
                    if (m_HandLimit < 0)
                    {
                        if (value >= 0)
                        {
                            if (HoveringHands.Count > value)
                            {
                                for (int i = HoveringHands.Count - 1; i >= value; --i)
                                {
                                    OnHoverExit(HoveringHands[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Removing the cap enters every hand that was waiting past the old limit.
                        if (value < 0)
                        {
                            for (int i = m_HandLimit; i < HoveringHands.Count; ++i)
                            {
                                OnHoverEnter(HoveringHands[i]);
                            }
                        }
                        else
                        {
                            // Raising the cap enters hands from the old limit up to the new limit
                            // or the end of the list; for example, old 1 and new 3 with three
                            // hands enters the second and third.
                            if (value > m_HandLimit)
                            {
                                if (HoveringHands.Count > m_HandLimit)
                                {
                                    for (int i = m_HandLimit, len = Mathf.Min(HoveringHands.Count, value); i < len; ++i)
                                    {
                                        OnHoverEnter(HoveringHands[i]);
                                    }
                                }
                            }
                            else
                            {
                                // Lowering the cap exits served hands, going from the lower of the
                                // count and the old limit down to the new limit.
                                if (HoveringHands.Count > value)
                                {
                                    for (int i = Mathf.Min(HoveringHands.Count, m_HandLimit) - 1; i >= value; --i)
                                    {
                                        OnHoverExit(HoveringHands[i]);
                                    }
                                }
                            }
                        }
                    }
                }
                m_HandLimit = value;
            }
        }
    }
}
