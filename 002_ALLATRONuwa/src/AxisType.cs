namespace ALLATRO.Nuwa
{
	/// <summary>定义了轴的种类</summary>
	public enum AxisType
	{
		/// <summary>位置</summary>
		Position,
		/// <summary>角度</summary>
		Rotation,
		/// <summary>缩放</summary>
		Scale,
		/// <summary>数量</summary>
		Lenght,
	}
}
