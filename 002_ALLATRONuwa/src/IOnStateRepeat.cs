namespace ALLATRO.Nuwa
{
	/// <summary>定义了函数OnRepeat</summary>
	public interface IOnStateRepeat
	{
		/// <summary>用于同状态切换时调用</summary>
		void OnRepeat();
	}
}
