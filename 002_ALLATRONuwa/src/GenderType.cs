namespace ALLATRO.Nuwa
{
	/// <summary>定义了性别的类别</summary>
	public enum GenderType
	{
		/// <summary>女性</summary>
		Female,
		/// <summary>男性</summary>
		Male,
		/// <summary>类别数</summary>
		Lenght,
	}
}
