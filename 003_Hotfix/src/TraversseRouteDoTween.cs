/*
 * Moves a transform through a list of points in order, using one 1.5-second DOMove per point. Each
 * tween's completion advances the index and starts the next tween, and m_isDone is set after the
 * last point.
 */
using DG.Tweening;
using Hotfix.Standard;
using UnityEngine;

public class TraversseRouteDoTween : CheckMainProcess
{
    private Transform m_Trans;
    private Vector3[] m_PositionCache;
    private int m_CurrentIndex;
    private Tween m_Current;

    public void DoTween(Transform trans, params Vector3[] positions)
    {
        m_Trans = trans;
        m_PositionCache = positions;
        m_CurrentIndex = 0;
        _do();
    }

    public void Break()
    {
        // Killing without completing skips onComplete, so the chain stops where it is and m_isDone
        // is not set here.
        m_Current.Kill(false);
    }

    void _do()
    {
        // An empty list sets done at once.
        if (m_CurrentIndex >= m_PositionCache.Length)
        {
            m_isDone = true;
            return;
        }
        Vector3 target = m_PositionCache[m_CurrentIndex];
        m_Current = m_Trans.DOMove(target, 1.5f);
        m_Current.onComplete +=()=>{ m_CurrentIndex++; _do(); };
        m_Current.Play();
    }
}
