using EP;

namespace EP
{
	/// <summary>
	/// 保存着软件各模块所支持的功能
	/// </summary>
	public class UpgradeFeatures
	{
		/// <summary>
		/// Each flag stays off until set, so unknown features are treated as unsupported.
		/// </summary>
		public bool bTaskAction2 = false;
		public bool bSupportTaskDesc = false;
        public bool bSupportActionDesc = false;

		public UpgradeFeatures()
		{

		}
    }
}
