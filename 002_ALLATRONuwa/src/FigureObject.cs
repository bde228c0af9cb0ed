/*
 * Wraps one character head: a name index of its skeleton, its set of facial control points, and
 * its gender. The constructor builds BoneNodes from the root bone and hands it to FigurePoint to
 * create the points. It then hides the head until SetAction shows it. Bone data and value queries
 * are forwarded to that FigurePoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Nuwa
{
    public class FigureObject
    {
        public class BoneNodes
        {
            protected readonly Transform m_rootBone = null;
            protected readonly Dictionary<string, Transform> m_allBones = null;
            protected readonly string[] m_prefixName = null;

            public BoneNodes(Transform rootBone)
            {
                m_rootBone = rootBone;
                m_allBones = new Dictionary<string, Transform>();

                // GetComponentsInChildren includes the root itself. When a name repeats, the later
                // transform in the list replaces the earlier one.
                Transform[] transforms = m_rootBone.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i ++ )
                {
                    m_allBones[transforms[i].name] = transforms[i];
                }

                // Prefixes for companion bones: with "Hair_", a query for "Nose" also looks up
                // "Hair_Nose".
                m_prefixName = new string[] { "Hair_" };
            }

            public Transform GetBoneObject(string name)
            {
                // Text from the last space onward is dropped, so "Neck (1)" is looked up as
                // "Neck". A name that is still missing gives null.
                int index = name.LastIndexOf(' ');
                if (0 <= index)
                {
                    name = name.Remove(index);
                }

                if (m_allBones.ContainsKey(name))
                {
                    return m_allBones[name];
                }
                return null;
            }

            public Transform[] GetCorrelationBoneObject(string name)
            {
                // One slot per prefix, in prefix order. A slot stays null when its bone does not
                // exist.
                Transform[] correlations = new Transform[m_prefixName.Length];

                for (int i = 0; i < m_prefixName.Length; i ++)
                {
                    correlations[i] = GetBoneObject(m_prefixName[i] + name);
                }

                return correlations;
            }
        }

        protected readonly int m_gender;
        protected readonly Transform m_head = null;

        public FigureObject(int gender, Transform head, Transform rootBone,
            NodeInfoData[] datas)
        {
            m_gender = gender;
            m_head = head;

            Point = new FigurePoint(datas, Bones = new BoneNodes(rootBone));

            // Starts hidden; SetAction(true) shows it.
            m_head.gameObject.SetActive(false);
        }

        public FigureObject(GenderType gender, Transform head, Transform rootBone,
            NodeInfoData[] datas) : this((int)gender, head, rootBone, datas)
        {
        }

        public GenderType Gender { get { return (GenderType)m_gender; } }
        public BoneNodes Bones { get; protected set; }
        public FigurePoint Point { get; protected set; }

        virtual public void SetAction(bool action)
        {
            m_head.gameObject.SetActive(action);
        }

        public void SetAllBone(BonePointData data)
        {
            Point.SetAllBone(data);
        }

        public void SetPartBone(BonePointData data)
        {
            Point.SetPartBone(data);
        }

        public double GetPointValue(string nodename, AxisType aType, AxisXYZType xyz, double value)
        {
            // The name must be a known point, because the FigurePoint indexer returns null for any
            // other name.
            return Point[nodename].GetPointValue(aType, xyz, value);
        }

        public double GetFormValue(string nodename, AxisType aType, AxisXYZType xyz, double value)
        {
            return Point[nodename].GetFormValue(aType, xyz, value);
        }
    }

    
}
