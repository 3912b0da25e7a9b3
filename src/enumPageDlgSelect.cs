using System;
namespace EP
{
	/// <summary>
	/// This enum is similiar to enumObjeNodeTypes. It serves
	/// the same purpose--tell what the underlying of the 
	/// select node
	/// </summary>
	public enum enumPageDlgSelect
	{
		/// <summary>
		/// Implicit values start at 0 with Project, so reordering members changes the stored
		/// numbers.
		/// </summary>
		Project,
		PageTemplate,
		Page,
		Control,
		Performer,
		Property,
		Menu,
		Event,
		Method,
		Action,
		ActionEvents,
		ActionTasks,
        Databases,
		All
	}
}
