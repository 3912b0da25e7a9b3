// Iepid: the identity of a performer (its type name, category, description, icon, instance name and ID).
using System;
using System.Drawing;

namespace EPControl
{
	/// <summary>
	/// Identity of every performer type and instance: shown in the toolbox, the explorer and the maps.
	/// </summary>
	public interface Iepid
	{
		string StaticTypeName{get;set;}
		string StaticParentCategory{get;}
		string StaticCategory{get;}
		string StaticDescription{get;set;}
		Image ImageIcon{get;set;}
		string InstanceName{get;set;}
		int ID{get;set;}
	}
}
