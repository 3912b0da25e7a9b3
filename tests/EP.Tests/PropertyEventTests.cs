/*
 * Exercises the property and event model through its public surface. Method parameters edited
 * through IProperties are converted, cloned and written out by clsAction, and a mouse event
 * dispatches to the static clsTask.OnExecuteTask hook unless an IEventPlug has plugged it. Page
 * and child names are checked, and application-level performers are saved and reloaded through
 * clsPrjDB. Form-grid and default-value settings are persisted and read back. Several tests set
 * shared static state (clsTask.OnExecuteTask, frmMain.objApp, clsAppReg.sPrjFile) themselves
 * before relying on it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>
    /// Properties keep, convert, copy and save their values; names are checked; application
    /// performers, grid settings and default values are kept; an event runs
    /// the task bound to it.
    /// </summary>
    public class PropertyEventTests
    {
        /// <summary>
        /// Opens a project database on the file TestFiles.CopyOf gives for the EP.PRJ0 template
        /// under the name app.ezp; the caller uses the returned clsPrjDB directly.
        /// </summary>
        private static clsPrjDB openApp()
        {
            clsPrjDB db = new clsPrjDB();
            db.Open(TestFiles.CopyOf("EP.PRJ0", "app.ezp"));
            return db;
        }

        [Fact]
        public void ParameterValueSurvivesEditCopyAndSave()
        {
            // The defaults' types matter here: parameter 0 has an int default and parameter 1 a
            // string one, and the test expects the typed text "42" to come back as the int 42
            // while "hello" stays a string.
            clsPropertyDesc[] types = new clsPropertyDesc[] {
                new clsPropertyDesc(0, false, 0),
                new clsPropertyDesc(1, false, "") };
            clsMethod m = new clsMethod(1, "Set", "sets", types, new string[] { "Count", "Text" }, new string[] { "", "" });
            clsMethodParams mp = new clsMethodParams();
            mp.setMethod(m);
            clsAction act = new clsAction();
            // The values edited through mp are read back from act.methodParams, so the edits must
            // reach the action hooked here.
            mp.HookAction(act);
            IProperties ip = mp;
            // A value typed in the property window is converted to the parameter's type.
            bool bReload = false;
            ip[0].objProperty.setProperty("42");
            // setProperty followed by OnPropertyChange is the pair the property window sends for
            // one edit; bReload is passed by ref and not checked.
            ip.OnPropertyChange(0, "42", ref bReload);
            ip[1].objProperty.setProperty("hello");
            ip.OnPropertyChange(1, "hello", ref bReload);
            Assert.Equal(42, act.methodParams[0].getValue());
            // The method's own descriptor still holds 0, so the edit went into a per-action value
            // and not into the clsMethod shared by all its actions.
            Assert.Equal(0, m.getParameterType(0).objProperty.getValue());
            // A copy keeps the values and does not share them.
            clsAction copy = (clsAction)act.Clone();
            copy.methodParams[0].setProperty(7);
            Assert.Equal(42, act.methodParams[0].getValue());
            Assert.Equal(7, copy.methodParams[0].getValue());
            // Saved and read back, the values are the same.
            clsAction loaded = new clsAction();
            // A fresh clsAction fed WriteParameters' output must restore both values with their
            // types: 42 as an int and "hello" as a string.
            loaded.ReadParameters(act.WriteParameters());
            Assert.Equal(42, loaded.methodParams[0].getValue());
            Assert.Equal("hello", loaded.methodParams[1].getValue());
        }

        [Fact]
        public void EventRunsBoundTaskUntilDesignPlugTakesOver()
        {
            // OnExecuteTask is a static hook seen by every test; it is saved here and restored in
            // finally so the stub below does not stay installed after this test.
            fnExecuteTask old = clsTask.OnExecuteTask;
            try
            {
                clsTask task = new clsTask();
                task.sTaskName = "OnClick";
                clsTask ran = null;
                // The stub records which task was dispatched instead of running it.
                clsTask.OnExecuteTask = delegate (clsTask t, object s, EPSTDEventArgs a, int id, ActionNotify n) { ran = t; };
                clsEPMouseEvent ev = new clsEPMouseEvent((ushort)enumControlEvents.EVENT_MOUSEDOWN);
                ev.getBaseEvent().setTask(task);
                Assert.True(((IEvent)ev).hasHandler());
                // A null sender and a left click at (10, 20); with nothing plugged, the handler
                // dispatches to the bound task through OnExecuteTask.
                ev.epMouseHandler(null, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                Assert.Same(task, ran);
                // In design mode the designer plugs the event: the task does not run.
                ran = null;
                int x = -1;
                IEventPlug plug = ev.getBaseEvent();
                // Index 1 of the EPMouseEventArgs holds X, so a click at (10, 20) sets x to 10; x
                // being 10 while ran stays null shows that the plug ran instead of the task.
                plug.Plug(delegate (object s, EPSTDEventArgs a) { x = (int)((EPMouseEventArgs)a)[1].getValue(); });
                ev.epMouseHandler(null, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                Assert.Equal(10, x);
                Assert.Null(ran);
                // After Unplug the third click reaches the task again.
                plug.Unplug();
                ev.epMouseHandler(null, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                Assert.Same(task, ran);
            }
            finally
            {
                clsTask.OnExecuteTask = old;
            }
        }

        [Fact]
        public void DuplicateOrEmptyNamesAreRefused()
        {
            clsPrjDB db = openApp();
            clsPageHeader h1 = db.CreatePage(1);
            clsPageHeader h2 = db.CreatePage(1);
            EPForm p1 = db.readPageObj(h1.pageID);
            // CanChangeToNewPageName takes the ID of the page being renamed: the second page may
            // not take the first page's name, but the first page may keep it.
            Assert.False(db.CanChangeToNewPageName(h2.pageID, p1.InstanceName));
            Assert.True(db.CanChangeToNewPageName(h1.pageID, p1.InstanceName));
            Assert.True(db.CanChangeToNewPageName(h2.pageID, "Other"));
            // Two CheckBox performers with IDs 2 and 3 on the first page; only a has a name set.
            IPerformer a = Performer.Performer.CreatePerformer(2, p1, typeof(CheckBox));
            IPerformer b = Performer.Performer.CreatePerformer(3, p1, typeof(CheckBox));
            a.InstanceName = "Box";
            p1.AddChildPerformer(a);
            p1.AddChildPerformer(b);
            // The check ignores case, so "box" clashes with "Box", and a name of only whitespace
            // is refused; the last line shows that a performer may keep its own name.
            Assert.False(p1.CheckNewChildName(b, "box"));
            Assert.False(p1.CheckNewChildName(b, " "));
            Assert.True(p1.CheckNewChildName(a, "Box"));
        }

        [Fact]
        public void ApplicationPerformerIsAddedThroughItsDialogKeptAndDeletedWithTheApplication()
        {
            frmMain main = ProjectTests.OpenApp();
            DataLanguageTests.LoadTestTypes(main);
            // Application > New in the project explorer: the dialog offers the non-visual type, OK adds it
            frmPrjExplorer explorer = new frmPrjExplorer();
            // The DialogDriver set up for dlgAddNonUIPerformer is in place while AddChildToApp
            // runs and is disposed when the using block ends.
            using (new DialogDriver().Step("dlgAddNonUIPerformer"))
                explorer.AddChildToApp("Timer");
            explorer.Dispose();
            IPerformer t = Assert.IsType<TestTimerPerformer>(frmMain.objApp.GetChild(0));
            // ParentID 0 places the Timer at application level, and its first generated name is
            // Timer1.
            Assert.Equal(0, t.ParentID);
            Assert.Equal("Timer1", t.InstanceName);
            clsPrjDB db = main.objPrj;
            db.SaveAppData(frmMain.objApp);
            clsApp back = db.LoadAppObject();
            Assert.Equal(1, back.ControlCount);
            Assert.Equal(t.InstanceName, back.GetChild(0).InstanceName);
            Assert.IsType<TestTimerPerformer>(back.GetChild(0));
            // The deletion is saved with Changed set to true, and the reload then has no children.
            Assert.True(back.DeleteChildByID(back.GetChild(0).ID));
            back.Changed = true;
            db.SaveAppData(back);
            Assert.Equal(0, db.LoadAppObject().ControlCount);
            // A library import keeps its name; a new one named as it is taken gets another.
            IPerformer kept = new TestTimerPerformer();
            kept.InstanceName = "Timer2";
            back.AddNewChild(kept);
            IPerformer added = new TestTimerPerformer();
            // added has no name of its own; the assertion expects Timer2_1, a suffix on the name
            // already held by kept.
            back.AddNewChild(added);
            Assert.Equal("Timer2", kept.InstanceName);
            Assert.Equal("Timer2_1", added.InstanceName);
        }

        /// <summary>Saves the application with a Timer child, then opens it as opening the file does.</summary>
        private static IPerformer saveAndReopenTimer(Action<frmMain, IPerformer> edit)
        {
            // Runs edit after the Timer is added to frmMain.objApp but before SaveAppData, so
            // whatever edit stores is part of the saved data; the performer returned is the first
            // child read from frmMain.objApp after LoadMainAppObject.
            frmMain main = ProjectTests.OpenApp();
            DataLanguageTests.LoadTestTypes(main);
            IPerformer t = new TestTimerPerformer();
            frmMain.objApp.AddNewChild(t);
            edit(main, t);
            main.objPrj.SaveAppData(frmMain.objApp);
            main.objPrj.LoadMainAppObject(enumAppTypes.Desktop, false);
            return frmMain.objApp.GetChild(0);
        }

        [Fact]
        public void ApplicationPerformerKeepsItsHandlerInDesignAfterReopening()
        {
            // Tick (after Disposed) of the Timer runs an action
            int tick = Performer.Performer.EVENTID_BASE + 1;
            // The edit saves an action and binds it to the Timer's event in the project database
            // before the application is saved.
            IPerformer back = saveAndReopenTimer(delegate (frmMain main, IPerformer t)
            {
                clsAction act = new clsAction();
                act.PrjID = 1;
                act.sName = "Stop";
                main.objPrj.SaveAction(act);
                // The handler record links application 0, the Timer's ID, the event id and the
                // action's nID; getEventByID on the reopened performer must find it.
                main.objPrj.SaveEventHandler(0, t.ID, tick, act.nID, 1);
            });
            Assert.True(back.getEventByID(tick).hasHandler());
        }

        [Fact]
        public void ApplicationPerformerKeepsValuesEditedOnItsObject()
        {
            IPerformer back = saveAndReopenTimer(delegate (frmMain main, IPerformer t)
            {
                // The application is saved once before the edit, so the later Interval change is
                // made to a Timer that is already stored.
                main.objPrj.SaveAppData(frmMain.objApp);
                // the property window's grid edits the wrapped Timer itself
                FRMproperty wnd = new FRMproperty();
                wnd.showPerformer(t);
                ((Timer)PerformerWrapper.WrappedObject(t)).Interval = 250;
                // The private grid change handler is invoked with null sender and arguments, as
                // after an edit in the grid; this is what must carry the Interval of 250 through
                // the save and reopen.
                typeof(FRMproperty).GetMethod("propertyGrid1_PropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wnd, new object[] { null, null });
                wnd.Dispose();
            });
            Assert.Equal(250, ((Timer)PerformerWrapper.WrappedObject(back)).Interval);
        }

        [Fact]
        public void EnumPropertyDropDownListsEachValueOnce()
        {
            // the application's Security in the property window: 0 has three names, 1 to 4 one each
            clsPropertyWnd wnd = new clsPropertyWnd();
            // Security's values are 0 to 4, with 0 under three names, so seven names make five
            // distinct values and the dropdown must hold five items; a new clsApp selects index 0.
            wnd.setPerformer(new clsApp());
            wnd.BeginEdit(clsApp.ID_Security);
            ComboBox cbx = (ComboBox)wnd.Controls[0];
            Assert.Equal(5, cbx.Items.Count);
            Assert.Equal(0, cbx.SelectedIndex);
        }

        [Fact]
        public void GridSettingsAreKeptWithinThreeToFifty()
        {
            clsPrjDB db = openApp();
            clsConfig c = new clsConfig();
            // 50 is the top of the allowed 3 to 50 range and is read back unchanged, along with
            // both grid flags.
            c.objFormGrid.bShowGrid = true;
            c.objFormGrid.bSnapToGrid = false;
            c.objFormGrid.btGridSize = 50;
            // bDirty is set before every SaveConfig call in this test.
            c.bDirty = true;
            db.SaveConfig(c);
            clsConfig r = db.ReadConfig();
            Assert.True(r.objFormGrid.bShowGrid);
            Assert.False(r.objFormGrid.bSnapToGrid);
            Assert.Equal(50, (int)r.objFormGrid.btGridSize);
            // 60 is outside the range, so ReadConfig gives the grid size of a freshly made
            // clsConfig.
            c.objFormGrid.btGridSize = 60;
            c.bDirty = true;
            db.SaveConfig(c);
            Assert.Equal(new clsConfig().objFormGrid.btGridSize, db.ReadConfig().objFormGrid.btGridSize);
        }

        [Fact]
        public void DefaultValuesOfAControlPerformerAreSavedAndReadBack()
        {
            // A new random project name keeps these defaults apart from any other test's stored
            // data.
            WindowsUtility.clsAppReg.sPrjFile = "defaults" + Guid.NewGuid().ToString("N");
            PerformerDefaults d = new PerformerDefaults();
            d.ForApp = true;
            TestLabelPerformer sample = new TestLabelPerformer();
            int iText = -1;
            // The Text property's index is looked up by name; iText stays -1 if no property is
            // called Text.
            for (int i = 0; i < sample.Count; i++)
                if (sample.GetPropertyName(i) == "Text")
                    iText = i;
            sample.setProperty(iText, null, "Hi");
            PropertyDesignValue v = d.AddType(sample);
            // The flag saved with the value must come back set on the reloaded defaults.
            v.UseDefaults[iText] = true;
            d.SaveData();

            PerformerDefaults r = new PerformerDefaults();
            r.ForApp = true;
            // A separate PerformerDefaults loads what the first one saved, so the check goes
            // through storage.
            r.LoadData();
            PropertyDesignValue back = r.GetDefaults(typeof(TestLabelPerformer));
            Assert.NotNull(back);
            Assert.True(back.UseDefaults[iText]);
            Assert.Equal("Hi", back.Properties.getProperty(iText, null));
        }
    }
}
