// enumAppProps: indexes of application properties that the program reads by number
// (((IProperties)objApp)[(int)enumAppProps.X]); the application object lists its properties in this order.
using System;

namespace EPControl
{
	public enum enumAppProps
	{
		/// <summary>Whether every action that runs is written to the action log.</summary>
		App_LogActions = 5,
		/// <summary>The project data check; read-only while the application's active page runs.</summary>
		App_IsPrjDataCheck = 6
	}
}
