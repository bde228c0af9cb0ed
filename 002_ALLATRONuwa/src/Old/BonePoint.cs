/*
 * Moves bone transforms by setting one local position, rotation or scale component to an offset
 * from the value captured at construction. NodeTransform reads and writes a Transform's local
 * vectors by AxisType. BonePoint stores those start vectors, writes one component on its node and
 * copies the resulting vector to each attached node. ModelBonePoint_Centre drives one bone, while
 * ModelBonePoint_LR drives a left and right pair, negating some components on the right side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Nuwa.Old
{
    /// <summary>
    /// Exposes a Transform's local position, Euler rotation and scale as vectors indexed by
    /// AxisType.
    /// </summary>
    public class NodeTransform
    {
        public NodeTransform(Transform transform)
        {
            Target = transform;
        }

        public Transform Target { get; private set; }
        public Vector3 this[AxisType axis]
        {
            get
            {
                switch (axis)
                {
                    case AxisType.Position: return Target.localPosition;
                    case AxisType.Rotation: return Target.localEulerAngles;
                    case AxisType.Scale: return Target.localScale;
                    // AxisType.Lenght, or any other value, has no vector, so negative infinity is
                    // returned; the setter ignores such values.
                    default: return Vector3.negativeInfinity;
                }
            }
            set
            {
                switch (axis)
                {
                    case AxisType.Position: Target.localPosition = value; break;
                    case AxisType.Rotation: Target.localEulerAngles = value; break;
                    case AxisType.Scale: Target.localScale = value; break;
                }
            }
        }
    }
    public class BonePoint
    {
        readonly NodeTransform m_nodeObject = null;
        /// <summary>
        /// Holds one start vector per AxisType entry, indexed by its int value; offsets are always
        /// applied to these, so repeated calls do not accumulate.
        /// </summary>
        readonly Vector3[] m_startLocal = null;
        /// <summary>
        /// Extra nodes keyed by Transform name; each write copies the main node's vector to them.
        /// </summary>
        readonly Dictionary<string, NodeTransform> m_attach = null;
        Vector3 m_target;

        public BonePoint(Transform nodeObject)
        {
            m_nodeObject = new NodeTransform(nodeObject);
            m_startLocal = new Vector3[(int)AxisType.Lenght];
            // Reads the current vectors in AxisType order, so Lenght is only the array size and
            // never has a stored vector.
            for (int i = 0; i < (int)AxisType.Lenght; ++i) m_startLocal[i] = m_nodeObject[(AxisType)i];
            m_attach = new Dictionary<string, NodeTransform>();
            m_target = new Vector3();
        }
        /// <summary>
        /// Write-only indexer that changes one component and keeps the node's other two current
        /// components; for example, position (1,2,3) with [Position, Y] = 5 gives (1,5,3).
        /// </summary>
        public float this[AxisType axis, AxisXYZType xyz]
        {
            set
            {
                m_target = m_nodeObject[axis]; m_target[(int)xyz] = value;
                m_nodeObject[axis] = m_target;
                // Attached nodes receive the main node's whole vector, so their other two
                // components are overwritten as well.
                foreach (NodeTransform node in m_attach.Values) node[axis] = m_target;
            }
        }

        public NodeTransform NodeObject { get { return m_nodeObject; } }
        public void AddAttach(params Transform[] nodes)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                // Null entries are skipped, and Dictionary.Add throws if two attached nodes share
                // a name.
                if (null != nodes[i]) m_attach.Add(nodes[i].name, new NodeTransform(nodes[i]));
            }
        }
        public float GetStartLocal(AxisType axis, AxisXYZType xyz) { return m_startLocal[(int)axis][(int)xyz]; }
        /// <summary>
        /// Sets the component to the start value plus the offset, not the current value plus the
        /// offset, so the result is absolute: a start of 0.1 with Value 0.02 gives 0.12 on every
        /// call.
        /// </summary>
        public static BonePoint operator +(BonePoint bp, ParameterSingleBP singleBP)
        {
            bp[singleBP.Axis, singleBP.XYZ] = bp.GetStartLocal(singleBP.Axis, singleBP.XYZ) + singleBP.Value;
            return bp;
        }
        /// <summary>
        /// Uses the start value minus the offset, so a start of 0.1 with Value 0.02 gives 0.08.
        /// </summary>
        public static BonePoint operator -(BonePoint bp, ParameterSingleBP singleBP)
        {
            bp[singleBP.Axis, singleBP.XYZ] = bp.GetStartLocal(singleBP.Axis, singleBP.XYZ) - singleBP.Value;
            return bp;
        }
    }
    public class ModelBonePoint_Centre : ModelBonePoint
    {
        protected BonePoint m_bonePoint = null;
        protected readonly ParameterSingleBP m_singleBP = null;

        public ModelBonePoint_Centre(ModelObject owner, Transform nodeObject)
            : base(owner)
        {
            m_bonePoint = new BonePoint(nodeObject);
            m_singleBP = new ParameterSingleBP();
            NodeName = nodeObject.name;
            IsLR = false;
        }

        public override void SetAttach(params Transform[] nodes)
        {
            m_bonePoint.AddAttach(nodes);
        }

        public override float GetStartLocal(AxisType axis, AxisXYZType xyz) { return m_bonePoint.GetStartLocal(axis, xyz); }

        public override void RChangePositionX(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Position, AxisXYZType.X, single];
        }
        public override void RChangePositionY(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Position, AxisXYZType.Y, single];
        }
        public override void RChangePositionZ(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Position, AxisXYZType.Z, single];
        }
        public override void RChangeRotationX(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Rotation, AxisXYZType.X, single];
        }
        public override void RChangeRotationY(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Rotation, AxisXYZType.Y, single];
        }
        public override void RChangeRotationZ(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Rotation, AxisXYZType.Z, single];
        }
        public override void RChangeScaleX(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Scale, AxisXYZType.X, single];
        }
        public override void RChangeScaleY(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Scale, AxisXYZType.Y, single];
        }
        public override void RChangeScaleZ(float single)
        {
            m_bonePoint += m_singleBP[AxisType.Scale, AxisXYZType.Z, single];
        }
    }
    public class ModelBonePoint_LR : ModelBonePoint
    {
        BonePoint m_leftBonePoint = null;
        BonePoint m_rightBonePoint = null;
        readonly ParameterSingleBP m_singleBP = null;

        public ModelBonePoint_LR(ModelObject owner, Transform left, Transform right)
            : base(owner)
        {
            m_leftBonePoint = new BonePoint(left);
            m_rightBonePoint = new BonePoint(right);
            m_singleBP = new ParameterSingleBP();
            // Replaces the text after the last underscore of the left bone's name with _L; a name
            // without an underscore makes Substring throw.
            NodeName = left.name.Substring(0, left.name.LastIndexOf('_')) + "_L";
            IsLR = true;
        }

        public override void SetAttach(params Transform[] nodes)
        {
            m_leftBonePoint.AddAttach(nodes);
            Transform[] reverse = new Transform[nodes.Length];
            for (int i = 0; i < nodes.Length; i++)
            {
                // Looks among the node's siblings for the right-side counterpart, whose name ends
                // in _R in place of the last underscore suffix; if the input is null or Find
                // returns null, the slot stays null and AddAttach skips it.
                if (null != nodes[i]) reverse[i] = nodes[i].parent.Find(nodes[i].name.Substring(0, nodes[i].name.LastIndexOf('_')) + "_R");
            }
            m_rightBonePoint.AddAttach(reverse);
        }

        /// <summary>
        /// Reports only the left bone's start values; the right bone's start values may differ.
        /// </summary>
        public override float GetStartLocal(AxisType axis, AxisXYZType xyz) { return m_leftBonePoint.GetStartLocal(axis, xyz); }

        /// <summary>
        /// Subtracts the X position offset on the right side, so the pair moves symmetrically: an
        /// offset of 0.02 with starts 0.1 and -0.1 gives 0.12 and -0.12.
        /// </summary>
        public override void RChangePositionX(float single)
        {
            m_singleBP.Set(AxisType.Position, AxisXYZType.X, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint -= m_singleBP;
        }
        public override void RChangePositionY(float single)
        {
            m_singleBP.Set(AxisType.Position, AxisXYZType.Y, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint += m_singleBP;
        }
        public override void RChangePositionZ(float single)
        {
            m_singleBP.Set(AxisType.Position, AxisXYZType.Z, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint += m_singleBP;
        }
        public override void RChangeRotationX(float single)
        {
            m_singleBP.Set(AxisType.Rotation, AxisXYZType.X, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint += m_singleBP;
        }
        /// <summary>
        /// Negates the Y and Z rotations on the right side, along with X position, matching a
        /// mirror across the YZ plane; every other component keeps the same sign on both sides.
        /// </summary>
        public override void RChangeRotationY(float single)
        {
            m_singleBP.Set(AxisType.Rotation, AxisXYZType.Y, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint -= m_singleBP;
        }
        public override void RChangeRotationZ(float single)
        {
            m_singleBP.Set(AxisType.Rotation, AxisXYZType.Z, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint -= m_singleBP;
        }
        public override void RChangeScaleX(float single)
        {
            m_singleBP.Set(AxisType.Scale, AxisXYZType.X, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint += m_singleBP;
        }
        public override void RChangeScaleY(float single)
        {
            m_singleBP.Set(AxisType.Scale, AxisXYZType.Y, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint += m_singleBP;
        }
        public override void RChangeScaleZ(float single)
        {
            m_singleBP.Set(AxisType.Scale, AxisXYZType.Z, single);
            m_leftBonePoint += m_singleBP;
            m_rightBonePoint += m_singleBP;
        }
    }
}
