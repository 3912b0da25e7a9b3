// Interfaces a performer may implement besides IPerformer: group designers, parents of child performers,
// default providers, automatic settings, application-only and internal performers, data binders.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A performer that designs other performers placed on it (a container or a group).
	/// </summary>
	public interface IEPUIDesigner
	{
		/// <summary>The ID of the group the designer belongs to (0: none).</summary>
		int GroupID{get;}
		/// <summary>True when performers can be placed on it.</summary>
		bool IsContainer{get;}
		/// <summary>True when it is a group of performers that act together.</summary>
		bool IsGroup{get;}
		/// <summary>True when a performer dragged over it may be dropped into it.</summary>
		bool CanDropInPerformer{get;}
		/// <summary>The designer of the group instance currently acted on.</summary>
		IEPUIDesigner CurrentItem{get;}
		/// <summary>The controls of the group.</summary>
		Control[] SubItems{get;}
		void OnAddItem(IPerformer np);
		void OnItemDeleted(IPerformer p);
		void OnMoved(IPerformer p);
		void OnResized(IPerformer p);
		void BeforeDeleted();
	}

	/// <summary>
	/// A performer that owns child performers (reached by index).
	/// </summary>
	public interface IPerformerParent
	{
		int ItemCount{get;}
		/// <summary>The child at index; eNew creates it when it does not exist yet.</summary>
		IPerformer Items(int index, enumChildCreation creation);
	}

	/// <summary>
	/// Marks a performer that only exists as the child of another performer.
	/// </summary>
	public interface IChildPerformer
	{
	}

	/// <summary>
	/// Supplies the design-time default property values of a performer type.
	/// </summary>
	public interface IDefaultsProvider
	{
		PropertyDesignValue GetDefaults(Type tp);
	}

	/// <summary>
	/// A window that stores and restores its own settings (position, options) automatically.
	/// </summary>
	public interface IAutoSettings
	{
		/// <summary>bSave true: writes the settings into set; false: applies set.</summary>
		void AutoSettings(ref object set, bool bSave);
	}

	/// <summary>
	/// A performer that can only be a child of the application, not of a page.
	/// </summary>
	public interface IForAppOnly
	{
		/// <summary>True when the application may hold only one of it.</summary>
		bool SingleInstance{get;}
	}

	/// <summary>
	/// Marks a performer used by the program itself; it is not offered in the toolbox.
	/// </summary>
	public interface IInternal
	{
	}

	/// <summary>
	/// A performer bound to a database connection.
	/// </summary>
	public interface IDataBinder
	{
		EPConnectionString DatabaseConnection{get;}
	}
}
