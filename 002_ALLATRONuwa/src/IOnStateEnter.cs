namespace ALLATRO.Nuwa
{
	/// <summary>定义了函数OnEnter</summary>
	public interface IOnStateEnter
	{
		/// <summary>用于状态切换完毕, 由Engine中的状态切换函数来调用</summary>
		void OnEnter();
	}
}
