/*
 * Carries one axis, component and offset for BonePoint's + and - operators; both the indexer
 * getter and Set overwrite all three fields and keep no earlier values.
 */
namespace ALLATRO.Nuwa.Old
{
    public class ParameterSingleBP
    {
        public AxisType Axis { get; set; }
        public AxisXYZType XYZ { get; set; }
        public float Value { get; set; }

        public ParameterSingleBP this[AxisType axis, AxisXYZType xyz, float value]
        {
            get { Axis = axis; XYZ = xyz; Value = value; return this; }
        }
        public void Set(AxisType axis, AxisXYZType xyz, float value)
        {
            Axis = axis; XYZ = xyz; Value = value;
        }
    }
}
