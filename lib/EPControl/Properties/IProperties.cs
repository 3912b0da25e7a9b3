// IProperties: the property list of a performer, page, project or action parameter set,
// as the property window, the designers and the saver read and write it.
using System;

namespace EPControl
{
	public interface IProperties
	{
		/// <summary>Set when a property was changed since the owner was last saved.</summary>
		bool Changed { get; set; }
		/// <summary>Number of properties.</summary>
		int Count { get; }
		string GetPropertyName(int index);
		string GetPropertyDesc(int index);
		/// <summary>The descriptor of a property without refreshing it from the owner.</summary>
		clsPropertyDesc GetDescObject(int index);
		/// <summary>The descriptor of a property, refreshed from the owner's current value.</summary>
		clsPropertyDesc this[int index] { get; }
		/// <summary>Writes a value without calling the owner's change handler.</summary>
		void setProperty(int index, object key, object oValue);
		/// <summary>The core value of a property (key selects an item of a multi-valued one).</summary>
		object getProperty(int index, object key);
		/// <summary>Applies a value edited in the property window to the owner.</summary>
		void OnPropertyChange(int index, object rawData, ref bool bReload);
	}
}
