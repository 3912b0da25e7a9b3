// IPerformer: a performer (control or component) placed on a page: identity, properties, methods and events.
using System;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A performer: it has an identity (Iepid), properties (IProperties), methods that actions call
	/// and events that tasks are bound to.
	/// </summary>
	public interface IPerformer : Iepid, IProperties
	{
		short Version{get;}
		IEPUIDesigner GroupOwner{get;set;}
		int ParentID{get;set;}
		void OnClosing();
		void OnRebindData();
		void OnLanguageChange();
		void setDefault();
		void OnModeChange(bool bRun);
		void OnDeserialize();
		void setRunData(string dataName, object data);
		object getRunData(string dataName);
		int getMethodCount();
		clsMethod getMethod(int index);
		void OnSetMethodParameter(clsMethod Method);
		DialogResult SetActionParameters(clsMethod Method, clsAction objAct);
		void DO(clsAction objAction, object sender, EPSTDEventArgs e);
		int getEventCount();
		IEvent getEventByIndex(int Index);
		IEvent getEventByID(int eventID);
		string getEventNameByID(int eventID);
		string getEventDescByID(int eventID);
	}
}
