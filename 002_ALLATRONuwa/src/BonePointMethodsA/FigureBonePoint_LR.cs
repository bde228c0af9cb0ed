/*
 * Moves a left/right pair of transforms together as one bone point, mirrored on some axes. The
 * constructor stores each side's starting local position, euler angles and scale. The R methods
 * set one axis to the starting value plus an offset, so repeated calls replace the offset rather
 * than add to it. The A methods set an absolute value and ignore NaN. GetPointValue and
 * GetFormValue convert between a value and an offset, using only the left side's starting values.
 * m_left and m_right are working copies that every setter reuses.
 */
using ALLATRO.Nuwa;
using UnityEngine;

namespace BonePointMethodsA
{
    public class FigureBonePoint_LR : FigureBonePoint
    {
        public FigureBonePoint_LR(NodeInfoData data, Transform left, Transform right)
            : base(data)
        {
            this.m_nodeObjectLeft = left;
            this.m_nodeObjectRight = right;
            this.m_startLocalPositionLeft = this.m_nodeObjectLeft.localPosition;
            this.m_startLocalEulerAnglesLeft = this.m_nodeObjectLeft.localEulerAngles;
            this.m_startLocalScaleLeft = this.m_nodeObjectLeft.localScale;
            this.m_startLocalPositionRight = this.m_nodeObjectRight.localPosition;
            this.m_startLocalEulerAnglesRight = this.m_nodeObjectRight.localEulerAngles;
            this.m_startLocalScaleRight = this.m_nodeObjectRight.localScale;
            this.m_left = new Vector3();
            this.m_right = new Vector3();

            // The node name is the left name up to its last underscore plus "_L", e.g. "Arm_Left"
            // becomes "Arm_L"; with no underscore, LastIndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            base.NodeName = this.m_nodeObjectLeft.name.Substring(0, this.m_nodeObjectLeft.name.LastIndexOf('_')) + "_L";
        }
        public override void Enter()
        {
        }
        public override void Exit()
        {
        }
        public override void ChangeForm_1(float value)
        {
            base.ChangeForm_1(value);
        }
        public override void ChangeForm_2(float value)
        {
            base.ChangeForm_2(value);
        }
        public override void ChangeForm_3(float value)
        {
            base.ChangeForm_3(value);
        }
        public override void ChangeForm(int index, float value)
        {
            base.ChangeForm(index, value);
        }

        /// <summary>
        /// 添加附着物
        /// </summary>
        /// <param name="nodes">骨点挂底后对应的整体度量</param>
        public override void SetAttach(params Transform[] nodes)
        {

        }

        /// <summary>
        /// Subtracts the left start value from the input, negating the input first for position X
        /// and rotation Y and Z; e.g. position X with start 0.2 and value 0.5 gives -0.5 - 0.2 =
        /// -0.7.
        /// </summary>
        public override double GetPointValue(AxisType aType, AxisXYZType xyz, double value)
        {
            switch (aType)
            {
                case AxisType.Position:
                    if (xyz == AxisXYZType.X)
                    {
                        return -value - m_startLocalPositionLeft.x;
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return value - m_startLocalPositionLeft.y;
                    }
                    else
                    {
                        return value - m_startLocalPositionLeft.z;
                    }
                case AxisType.Rotation:
                    if (xyz == AxisXYZType.X)
                    {
                        return value - m_startLocalEulerAnglesLeft.x;
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return -value - m_startLocalEulerAnglesLeft.y;
                    }
                    else
                    {
                        return -value - m_startLocalEulerAnglesLeft.z;
                    }
                case AxisType.Scale:
                    // Scale and any other AxisType leave the switch and use the scale start values
                    // below.
                    break;
                default:
                    break;
            }
            if (xyz == AxisXYZType.X)
            {
                return value - m_startLocalScaleLeft.x;
            }
            else if (AxisXYZType.Y == xyz)
            {
                return value - m_startLocalScaleLeft.y;
            }
            else
            {
                return value - m_startLocalScaleLeft.z;
            }
        }

        /// <summary>
        /// Adds the left start value to the input, except for position X and rotation Y and Z,
        /// which give -value - start; e.g. rotation X with start 10 and value 5 gives 15, while
        /// rotation Y with start 10 and value 5 gives -15.
        /// </summary>
        public override double GetFormValue(AxisType aType, AxisXYZType xyz, double value)
        {
            switch (aType)
            {
                case AxisType.Position:
                    if (xyz == AxisXYZType.X)
                    {
                        return -value - m_startLocalPositionLeft.x;
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return value + m_startLocalPositionLeft.y;
                    }
                    else
                    {
                        return value + m_startLocalPositionLeft.z;
                    }
                case AxisType.Rotation:
                    if (xyz == AxisXYZType.X)
                    {
                        return value + m_startLocalEulerAnglesLeft.x;
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return -value - m_startLocalEulerAnglesLeft.y;
                    }
                    else
                    {
                        return -value - m_startLocalEulerAnglesLeft.z;
                    }
                case AxisType.Scale:
                    break;
                default:
                    break;
            }
            if (xyz == AxisXYZType.X)
            {
                return value + m_startLocalScaleLeft.x;
            }
            else if (AxisXYZType.Y == xyz)
            {
                return value + m_startLocalScaleLeft.y;
            }
            else
            {
                return value + m_startLocalScaleLeft.z;
            }
        }

        /// <summary>
        /// The left side moves by +single from its start and the right side by -single from its
        /// start, so they mirror; e.g. starts 1 and -1 with single 0.5 give 1.5 and -1.5.
        /// </summary>
        public override void RChangePositionX(float single)
        {
            Vector3 vector = Vector3.right * single;
            // The current vectors are read first so that only X is written back and Y and Z stay
            // as they are.
            m_left = m_nodeObjectLeft.localPosition;
            m_right = m_nodeObjectRight.localPosition;
            m_left.x = (m_startLocalPositionLeft + vector).x;
            m_right.x = (m_startLocalPositionRight - vector).x;
            m_nodeObjectLeft.localPosition = m_left;
            m_nodeObjectRight.localPosition = m_right;
        }

        /// <summary>
        /// Y is not mirrored: both sides get the same offset from their own start.
        /// </summary>
        public override void RChangePositionY(float single)
        {
            Vector3 vector = Vector3.up * single;
            m_left = m_nodeObjectLeft.localPosition;
            m_right = m_nodeObjectRight.localPosition;
            m_left.y = (m_startLocalPositionLeft + vector).y;
            m_right.y = (m_startLocalPositionRight + vector).y;
            m_nodeObjectLeft.localPosition = m_left;
            m_nodeObjectRight.localPosition = m_right;
        }

        public override void RChangePositionZ(float single)
        {
            Vector3 vector = Vector3.forward * single;
            m_left = m_nodeObjectLeft.localPosition;
            m_right = m_nodeObjectRight.localPosition;
            m_left.z = (m_startLocalPositionLeft + vector).z;
            m_right.z = (m_startLocalPositionRight + vector).z;
            m_nodeObjectLeft.localPosition = m_left;
            m_nodeObjectRight.localPosition = m_right;
        }

        /// <summary>
        /// Rotation X turns both sides by the same offset; localEulerAngles is read and written in
        /// degrees.
        /// </summary>
        public override void RChangeRotationX(float single)
        {
            Vector3 vector = Vector3.right * single;
            m_left = m_nodeObjectLeft.localEulerAngles;
            m_right = m_nodeObjectRight.localEulerAngles;
            m_left.x = (m_startLocalEulerAnglesLeft + vector).x;
            m_right.x = (m_startLocalEulerAnglesRight + vector).x;
            m_nodeObjectLeft.localEulerAngles = m_left;
            m_nodeObjectRight.localEulerAngles = m_right;
        }

        /// <summary>
        /// Rotation Y is mirrored: the left side gets start + single and the right side gets start
        /// - single.
        /// </summary>
        public override void RChangeRotationY(float single)
        {
            Vector3 vector = Vector3.up * single;
            m_left = m_nodeObjectLeft.localEulerAngles;
            m_right = m_nodeObjectRight.localEulerAngles;
            m_left.y = (m_startLocalEulerAnglesLeft + vector).y;
            m_right.y = (m_startLocalEulerAnglesRight - vector).y;
            m_nodeObjectLeft.localEulerAngles = m_left;
            m_nodeObjectRight.localEulerAngles = m_right;
        }

        /// <summary>
        /// Rotation Z is mirrored in the same way as Y.
        /// </summary>
        public override void RChangeRotationZ(float single)
        {
            Vector3 vector = Vector3.forward * single;
            m_left = m_nodeObjectLeft.localEulerAngles;
            m_right = m_nodeObjectRight.localEulerAngles;
            m_left.z = (m_startLocalEulerAnglesLeft + vector).z;
            m_right.z = (m_startLocalEulerAnglesRight - vector).z;
            m_nodeObjectLeft.localEulerAngles = m_left;
            m_nodeObjectRight.localEulerAngles = m_right;
        }

        /// <summary>
        /// Scale offsets are added to both sides in the same direction on every axis.
        /// </summary>
        public override void RChangeScaleX(float single)
        {
            Vector3 vector = Vector3.right * single;
            m_left = m_nodeObjectLeft.localScale;
            m_right = m_nodeObjectRight.localScale;
            m_left.x = (m_startLocalScaleLeft + vector).x;
            m_right.x = (m_startLocalScaleRight + vector).x;
            m_nodeObjectLeft.localScale = m_left;
            m_nodeObjectRight.localScale = m_right;
        }

        public override void RChangeScaleY(float single)
        {
            Vector3 vector = Vector3.up * single;
            m_left = m_nodeObjectLeft.localScale;
            m_right = m_nodeObjectRight.localScale;
            m_left.y = (m_startLocalScaleLeft + vector).y;
            m_right.y = (m_startLocalScaleRight + vector).y;
            m_nodeObjectLeft.localScale = m_left;
            m_nodeObjectRight.localScale = m_right;
        }

        public override void RChangeScaleZ(float single)
        {
            Vector3 vector = Vector3.forward * single;
            m_left = m_nodeObjectLeft.localScale;
            m_right = m_nodeObjectRight.localScale;
            m_left.z = (m_startLocalScaleLeft + vector).z;
            m_right.z = (m_startLocalScaleRight + vector).z;
            m_nodeObjectLeft.localScale = m_left;
            m_nodeObjectRight.localScale = m_right;
        }

        /// <summary>
        /// NaN is ignored so that no transform gets a NaN component; position X is written as
        /// -single on the left and +single on the right, e.g. 0.3 gives -0.3 and 0.3.
        /// </summary>
        public override void AChangePositionX(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localPosition;
            m_right = m_nodeObjectRight.localPosition;
            m_left.x = -single;
            m_right.x = single;
            m_nodeObjectLeft.localPosition = m_left;
            m_nodeObjectRight.localPosition = m_right;
        }

        /// <summary>
        /// Absolute Y is written unchanged to both sides.
        /// </summary>
        public override void AChangePositionY(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localPosition;
            m_right = m_nodeObjectRight.localPosition;
            m_left.y = single;
            m_right.y = single;
            m_nodeObjectLeft.localPosition = m_left;
            m_nodeObjectRight.localPosition = m_right;
        }

        public override void AChangePositionZ(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localPosition;
            m_right = m_nodeObjectRight.localPosition;
            m_left.z = single;
            m_right.z = single;
            m_nodeObjectLeft.localPosition = m_left;
            m_nodeObjectRight.localPosition = m_right;
        }

        /// <summary>
        /// Absolute rotation X is the same on both sides.
        /// </summary>
        public override void AChangeRotationX(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localEulerAngles;
            m_right = m_nodeObjectRight.localEulerAngles;
            m_left.x = single;
            m_right.x = single;
            m_nodeObjectLeft.localEulerAngles = m_left;
            m_nodeObjectRight.localEulerAngles = m_right;
        }

        /// <summary>
        /// Absolute rotation Y is negated on the left side and kept on the right side.
        /// </summary>
        public override void AChangeRotationY(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localEulerAngles;
            m_right = m_nodeObjectRight.localEulerAngles;
            m_left.y = -single;
            m_right.y = single;
            m_nodeObjectLeft.localEulerAngles = m_left;
            m_nodeObjectRight.localEulerAngles = m_right;
        }

        /// <summary>
        /// Absolute rotation Z gets the same value on both sides, while RChangeRotationZ mirrors Z.
        /// </summary>
        public override void AChangeRotationZ(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localEulerAngles;
            m_right = m_nodeObjectRight.localEulerAngles;
            m_left.z = single;
            m_right.z = single;
            m_nodeObjectLeft.localEulerAngles = m_left;
            m_nodeObjectRight.localEulerAngles = m_right;
        }

        /// <summary>
        /// Absolute scale is written as given to both sides; the Y and Z versions below follow the
        /// same pattern.
        /// </summary>
        public override void AChangeScaleX(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localScale;
            m_right = m_nodeObjectRight.localScale;
            m_left.x = single;
            m_right.x = single;
            m_nodeObjectLeft.localScale = m_left;
            m_nodeObjectRight.localScale = m_right;
        }

        public override void AChangeScaleY(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localScale;
            m_right = m_nodeObjectRight.localScale;
            m_left.y = single;
            m_right.y = single;
            m_nodeObjectLeft.localScale = m_left;
            m_nodeObjectRight.localScale = m_right;
        }

        public override void AChangeScaleZ(float single)
        {
            if (float.IsNaN(single))
                return;
            m_left = m_nodeObjectLeft.localScale;
            m_right = m_nodeObjectRight.localScale;
            m_left.z = single;
            m_right.z = single;
            m_nodeObjectLeft.localScale = m_left;
            m_nodeObjectRight.localScale = m_right;
        }
        /// <summary>
        /// These are captured once in the constructor, and all relative setters and value
        /// conversions are measured from them.
        /// </summary>
        protected readonly Vector3 m_startLocalPositionLeft;
        protected readonly Vector3 m_startLocalEulerAnglesLeft;
        protected readonly Vector3 m_startLocalScaleLeft;
        protected readonly Vector3 m_startLocalPositionRight;
        protected readonly Vector3 m_startLocalEulerAnglesRight;
        protected readonly Vector3 m_startLocalScaleRight;
        protected readonly Transform m_nodeObjectLeft = null;
        protected readonly Transform m_nodeObjectRight = null;
        /// <summary>
        /// These are overwritten at the start of every setter, so between calls they only hold
        /// whatever the last call left in them.
        /// </summary>
        protected Vector3 m_left;
        protected Vector3 m_right;
    }
}
