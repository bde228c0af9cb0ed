namespace ALLATRO.Nuwa
{
	/// <summary>回掉函数</summary>
	public delegate void CallBack();
}
