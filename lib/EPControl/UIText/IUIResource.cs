// IUIResource: an object (performer, project) that owns translatable text sets without being one.
using System;

namespace EPControl
{
	public interface IUIResource
	{
		/// <summary>The text sets of the object; null when it has none.</summary>
		IUIText[] GetUITexts();
	}
}
