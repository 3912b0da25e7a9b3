// enumSecurityTypes, enumPermission, enumLicRegStatus: the security setting of an application,
// project or page, the user rights a check asks for, and the state of a licence record.
using System;

namespace EPControl
{
	/// <summary>
	/// Security of an application, project or page. DisabledSetting, notSecured and ALLOW_ALL are
	/// the same setting seen from different places: nothing is checked.
	/// </summary>
	public enum enumSecurityTypes
	{
		/// <summary>No security at this level: everything is allowed.</summary>
		DisabledSetting = 0,
		notSecured = 0,
		ALLOW_ALL = 0,
		/// <summary>A page uses the application's setting (free in run mode, designer rights to design).</summary>
		UseApps = 1,
		/// <summary>A page is secured: viewer rights to run it, designer rights to design it.</summary>
		Active = 2,
		/// <summary>A project's rights are given per user.</summary>
		specified = 3,
		/// <summary>The project file cannot be written: nothing may be changed.</summary>
		ReadOnly = 4
	}

	/// <summary>
	/// The rights a permission check asks for; the same bits as the program's own enumPermission.
	/// No (the same value as None) asks for nothing: the check is skipped.
	/// </summary>
	public enum enumPermission
	{
		None = 0,
		No = 0,
		Admin = 1,
		Designer = 2,
		Viewer = 4
	}

	/// <summary>State of a licence record (ObjectRec).</summary>
	public enum enumLicRegStatus
	{
		/// <summary>The record was never validated.</summary>
		NotValidated = 0,
		/// <summary>The record was validated when it was issued; its data is checked at each start.</summary>
		Validated = 1,
		/// <summary>The record's data did not pass the check.</summary>
		Invalid = 2,
		/// <summary>The record's release time has passed.</summary>
		Expired = 3
	}
}
