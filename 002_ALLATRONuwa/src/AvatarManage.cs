/*
 * NodeInfoData holds an id and a path string; Follow copies its target's local position, rotation
 * and scale onto its own transform every frame, doing nothing until SetTarget gets a non-null
 * target.
 */
using UnityEngine;
namespace ALLATRO.Nuwa
{
    public class NodeInfoData
    {
        public int m_id;
        public string m_path;
    }

    public class Follow : MonoBehaviour
    {
        Transform m_target = null;

        public void SetTarget(Transform target)
        {
            m_target = target;
        }

        void Update()
        {
            if (null != m_target)
            {
                transform.localPosition = m_target.localPosition;
                transform.localEulerAngles = m_target.localEulerAngles;
                transform.localScale = m_target.localScale;
            }
        }
    }
}
