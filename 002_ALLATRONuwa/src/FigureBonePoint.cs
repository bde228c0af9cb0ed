/*
 * Abstract facial control point that applies position, rotation and scale values per axis to bones
 * handled by a subclass. The constructor fills a 3x3 table of the relative handlers, with rows for
 * position, rotation and scale and columns for x, y and z. GetAxisEvent and ChangeForm index that
 * table with the integer values of AxisType and AxisXYZType. SetPointData pushes a full set of
 * stored values through the handlers, and ChangeForm then changes one axis of the group picked by
 * OptionAxisType and writes the value back into AxisValueDatas.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ALLATRO.Nuwa
{
    public abstract class FigureBonePoint : FigurePointBase, FigureBonePoint.IChangeTransformRelative, FigureBonePoint.IChangeTransformAbsolute
    {
        /// <summary>
        /// 关于点的变化
        /// </summary>
        public interface IChangeTransformRelative
        {
            void RChangePositionX(float single);
            void RChangePositionY(float single);
            void RChangePositionZ(float single);

            void RChangeRotationX(float single);
            void RChangeRotationY(float single);
            void RChangeRotationZ(float single);

            void RChangeScaleX(float single);
            void RChangeScaleY(float single);
            void RChangeScaleZ(float single);
        }

        /// <summary>
        /// 关于驱动骨骼的变化
        /// </summary>
        public interface IChangeTransformAbsolute
        {
            void AChangePositionX(float single);
            void AChangePositionY(float single);
            void AChangePositionZ(float single);

            void AChangeRotationX(float single);
            void AChangeRotationY(float single);
            void AChangeRotationZ(float single);

            void AChangeScaleX(float single);
            void AChangeScaleY(float single);
            void AChangeScaleZ(float single);
        }

        protected readonly NodeInfoData m_data;

        /// <summary>
        /// 事件
        /// </summary>
        protected readonly UnityAction<float>[][] m_axisEvent;

        public FigureBonePoint(NodeInfoData data)
        {
            m_data = data;

            m_axisEvent = new UnityAction<float>[3][];

            m_axisEvent[0] = new UnityAction<float>[3];
            m_axisEvent[0][0] = RChangePositionX;
            m_axisEvent[0][1] = RChangePositionY;
            m_axisEvent[0][2] = RChangePositionZ;

            m_axisEvent[1] = new UnityAction<float>[3];
            m_axisEvent[1][0] = RChangeRotationX;
            m_axisEvent[1][1] = RChangeRotationY;
            m_axisEvent[1][2] = RChangeRotationZ;

            m_axisEvent[2] = new UnityAction<float>[3];
            m_axisEvent[2][0] = RChangeScaleX;
            m_axisEvent[2][1] = RChangeScaleY;
            m_axisEvent[2][2] = RChangeScaleZ;

        }

        public string NodeName { get; protected set; }
        public AxisValueData[] AxisValueDatas { get; protected set; }

        /// <summary>
        /// Selects the row of m_axisEvent and of AxisValueDatas that ChangeForm_1 to ChangeForm_3
        /// act on. It starts at the zero value of AxisType.
        /// </summary>
        public AxisType OptionAxisType { protected get; set; }//对哪个轴进行操作

        public UnityAction<float> GetAxisEvent(AxisType aType, AxisXYZType xyz)
        {
            // Returns a relative handler. Both enum values must map to 0, 1 or 2, or the array
            // index throws.
            return m_axisEvent[(int)aType][(int)xyz];
        }

        /// <summary>
        /// 设置驱动数据
        /// </summary>
        /// <param name="axes">位置、旋转、缩放三组轴数据</param>
        public void SetPointData(AxisValueData[] axes)
        {
            // A null array is ignored, leaving earlier values untouched. Otherwise three entries
            // are read: 0 is position, 1 is rotation and 2 is scale, and each component is
            // narrowed to float.
            if (null == axes) return;

            // The array reference itself is kept, so later ChangeForm writes land in the caller's
            // array.
            AxisValueDatas = axes;

            RChangePositionX((float)axes[0].x);
            RChangePositionY((float)axes[0].y);
            RChangePositionZ((float)axes[0].z);

            RChangeRotationX((float)axes[1].x);
            RChangeRotationY((float)axes[1].y);
            RChangeRotationZ((float)axes[1].z);

            RChangeScaleX((float)axes[2].x);
            RChangeScaleY((float)axes[2].y);
            RChangeScaleZ((float)axes[2].z);

        }
        /// <summary>
        /// ChangeForm_1 to ChangeForm_3 map to the x, y and z columns, indices 0 to 2.
        /// </summary>
        public override void ChangeForm_1(float value)
        {
            ChangeForm(0, value);
        }
        public override void ChangeForm_2(float value)
        {
            ChangeForm(1, value);
        }
        public override void ChangeForm_3(float value)
        {
            ChangeForm(2, value);
        }
        public override void ChangeForm(int index, float value)
        {
            // Applies the value first and records it second, so AxisValueDatas must already be
            // set, normally by SetPointData. Example: with OptionAxisType at 2 and index 1,
            // RChangeScaleY runs and the y of the scale entry is set.
            m_axisEvent[(int)OptionAxisType][index](value);
            AxisValueDatas[(int)OptionAxisType][(AxisXYZType)index] = value;
        }

        public abstract double GetPointValue(AxisType aType, AxisXYZType xyz, double value);

        public abstract double GetFormValue(AxisType aType, AxisXYZType xyz, double value);

        /// <summary>
        /// Receives the companion bones that FigurePoint.Create finds through
        /// GetCorrelationBoneObject.
        /// </summary>
        public abstract void SetAttach(params Transform[] nodes);

        /// <summary>
        /// These fill m_axisEvent, so SetPointData and ChangeForm reach the bones only through
        /// them.
        /// </summary>
        public abstract void RChangePositionX(float single);
        public abstract void RChangePositionY(float single);
        public abstract void RChangePositionZ(float single);

        public abstract void RChangeRotationX(float single);
        public abstract void RChangeRotationY(float single);
        public abstract void RChangeRotationZ(float single);

        public abstract void RChangeScaleX(float single);
        public abstract void RChangeScaleY(float single);
        public abstract void RChangeScaleZ(float single);

        public abstract void AChangePositionX(float single);
        public abstract void AChangePositionY(float single);
        public abstract void AChangePositionZ(float single);

        public abstract void AChangeRotationX(float single);
        public abstract void AChangeRotationY(float single);
        public abstract void AChangeRotationZ(float single);

        public abstract void AChangeScaleX(float single);
        public abstract void AChangeScaleY(float single);
        public abstract void AChangeScaleZ(float single);
    }
}
