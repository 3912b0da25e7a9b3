/*
 * Defines the performer types the tests load. Two of them wrap a Label and a Timer in
 * Performer.Performer. TestTable is a Label that implements IPerformer and IDataBinder by hand,
 * with one property (the connection ID), one method and one event with ID 1. DatabaseConnection
 * builds a new EPConnectionString from that property each time it is read. Most notification and
 * run-time members do nothing, which is enough for the toolbox and data-binding tests to list and
 * bind it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP.Tests
{
    /// <summary>A performer type of the tests: a wrapped label.</summary>
    public class TestLabelPerformer : Performer.Performer
    {
        /// <summary>
        /// The first two base arguments are 0 and null, and each instance wraps a new Label of its
        /// own.
        /// </summary>
        public TestLabelPerformer() : base(0, null, new Label()) { }
    }

    /// <summary>A non-visual performer type for the application (kept with the application's data).</summary>
    [Serializable]
    public class TestTimerPerformer : Performer.Performer
    {
        /// <summary>
        /// Built the same way as the label type but wrapping a Timer, a component without a window.
        /// </summary>
        public TestTimerPerformer() : base(0, null, new Timer()) { }
    }

    /// <summary>A performer type of the tests: a data table bound to database connection 1.</summary>
    public class TestTable : Label, IPerformer, IDataBinder
    {
        /// <summary>
        /// Holds the only property, index 0, whose value is the connection ID; getProperty and
        /// setProperty go through its objProperty.
        /// </summary>
        private clsPropertyDesc[] props = { new clsPropertyDesc(0, false, 1) };
        private clsEPEvent[] evs = { new clsEPEvent(1) };
        private string sType = "TestTable", sName = "TestTable1", sDesc = "";
        private int nID, nParent;
        private IEPUIDesigner grp;
        private bool bChanged;
        private Image img;

        public EPConnectionString DatabaseConnection
        {
            // Unboxes the property's core value as int, so the cast throws if that value is null
            // or of another type.
            get { EPConnectionString c = new EPConnectionString(); c.ConnectionID = (int)getProperty(0, null); return c; }
        }
        public string StaticTypeName { get { return sType; } set { sType = value; } }
        public string StaticParentCategory { get { return "Data"; } }
        public string StaticCategory { get { return "Tables"; } }
        public string StaticDescription { get { return sDesc; } set { sDesc = value; } }
        public Image ImageIcon { get { return img; } set { img = value; } }
        public string InstanceName { get { return sName; } set { sName = value; } }
        public int ID { get { return nID; } set { nID = value; } }
        public bool Changed { get { return bChanged; } set { bChanged = value; } }
        public int Count { get { return props.Length; } }
        /// <summary>
        /// Every index gets the same name and description, which matches because Count is 1.
        /// </summary>
        public string GetPropertyName(int i) { return "ConnectionID"; }
        public string GetPropertyDesc(int i) { return "The database connection of the table"; }
        public clsPropertyDesc GetDescObject(int i) { return props[i]; }
        public clsPropertyDesc this[int i] { get { return props[i]; } }
        public void setProperty(int i, object key, object v) { props[i].objProperty.setProperty(v); }
        public object getProperty(int i, object key) { return props[i].objProperty.getCoreValue(); }
        /// <summary>
        /// Applies the raw value directly and never asks for a reload.
        /// </summary>
        public void OnPropertyChange(int i, object raw, ref bool bReload) { setProperty(i, null, raw); }
        public short Version { get { return 1; } }
        public IEPUIDesigner GroupOwner { get { return grp; } set { grp = value; } }
        public int ParentID { get { return nParent; } set { nParent = value; } }
        public void OnClosing() { }
        public void OnRebindData() { }
        public void OnLanguageChange() { }
        public void setDefault() { }
        public void OnModeChange(bool bRun) { }
        public void OnDeserialize() { }
        public void setRunData(string dataName, object data) { }
        public object getRunData(string dataName) { return null; }
        public int getMethodCount() { return 1; }
        public clsMethod getMethod(int i) { return new clsMethod(0, "Reload", "Reads the table again"); }
        public void OnSetMethodParameter(clsMethod m) { }
        public DialogResult SetActionParameters(clsMethod m, clsAction a) { return DialogResult.OK; }
        public void DO(clsAction a, object sender, EPSTDEventArgs e) { }
        public int getEventCount() { return 1; }
        public IEvent getEventByIndex(int i) { return evs[i]; }
        /// <summary>
        /// Only event ID 1 exists; any other ID gives null here and an empty name and description
        /// in the next two methods.
        /// </summary>
        public IEvent getEventByID(int id) { return id == 1 ? evs[0] : null; }
        public string getEventNameByID(int id) { return id == 1 ? "Click" : ""; }
        public string getEventDescByID(int id) { return id == 1 ? "The table is clicked" : ""; }
    }
}
