// Text indexes and sizes used with the shared text tables (ep.objMenus, the action data messages).
using System;

namespace EPControl
{
	/// <summary>Indexes of menu texts in ep.objMenus.</summary>
	public enum enumEPMenu
	{
		AdjustSubControlsH = 15,
		AdjustSubControlsV = 16
	}
	/// <summary>Indexes of the messages of the action data error subset.</summary>
	public enum enumSubsetErrorsIndex
	{
		errNeedEventData = 0,
		errNeedActionName = 1,
		errNeedNumber = 2
	}
	/// <summary>The category of the action data error subset ("System").</summary>
	public enum enumUISubsetErrors
	{
		SubsetErrors = 0
	}
	/// <summary>The number of texts in the action data error subset.</summary>
	public enum enumUITextSubCategory
	{
		catE40 = 3
	}
}
