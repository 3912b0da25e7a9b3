using System;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
	/// <summary>
	/// The application and page maps and the debugger on an application of two
	/// pages, a button on the second and an action list bound to its Click, made through the
	/// program's own clsPrjDB on a copy of EP.PRJ0.
	/// </summary>
	public class MapTests
	{
		const int ClickEvent = 4103;	// Button.Click among the wrapped button's events
		const int HideMethod = 11;		// Control.Hide among its methods

		/// <summary>The map's drawn links, which the map keeps to itself.</summary>
		class LinkedMap : frmMap
		{
			public MapLinkList Links { get { return mapLinks; } }
		}

		int page1, page2, task;
		int actShow, actHide;

		/// <summary>Opens a new application and adds Page2 with Button1, the actions and the list.</summary>
		clsPrjDB makeApp()
		{
			string f = TestFiles.CopyOf("EP.PRJ0", "app.ezp");
			frmMain.sPrjFile = f;
			WindowsUtility.clsAppReg.sPrjFile = f;
			frmMain.objMainForm = new frmMain();
			clsPrjDB db = frmMain.objMainForm.objPrj;
			db.Open(f);
			db.LoadMainAppObject(enumAppTypes.Desktop, true);
			page1 = db.CreatePage(1).pageID;
			page2 = db.CreatePage(1).pageID;

			EPForm page = db.readPageObj(page2);
			IPerformer button = Performer.Performer.CreatePerformer(1, page, typeof(Button));
			button.InstanceName = "Button1";
			page.Controls.Add((Control)((Performer.Performer)button).GetObject());
			page.AddChildPerformer(button);
			db.SavePage(page);

			clsAction show = new clsAction();
			show.PrjID = 1; show.sName = "ShowPage1"; show.nPageID = page1;
			db.SaveAction(show);
			clsAction hide = new clsAction();
			hide.PrjID = 1; hide.sName = "HideButton1"; hide.nPageID = page2; hide.nPerformerID = 1; hide.nMethodID = HideMethod;
			db.SaveAction(hide);
			actShow = show.nID; actHide = hide.nID;
			task = db.CreateTask(1, "OnButton1Click");
			db.AddAction2task(task, actHide, false, false);
			db.AddAction2task(task, actShow, false, false);
			db.SaveEventHandler(page2, 1, ClickEvent, task, 0);
			return db;
		}

		static MapObject icon(Form map, int pageID, int controlID)
		{
			foreach (Control c in map.Controls)
			{
				MapObject o = c as MapObject;
				if (o != null && o.PageID == pageID && o.ControlID == controlID) return o;
			}
			return null;
		}

		[Fact]
		public void ApplicationMapLinksPagesKeepsIconPlacesAndRemovesHandler()
		{
			clsPrjDB db = makeApp();

			LinkedMap map = new LinkedMap();
			map.RestoreSize(-1);
			map.loadData();
			MapObject p1 = icon(map, page1, 0), p2 = icon(map, page2, 0);
			Assert.NotNull(icon(map, 0, 0));
			Assert.NotNull(p1);
			Assert.NotNull(p2);
			// Button1's Click shows Page1: a link from Page2 to Page1 that carries that event.
			LinkLine link = null;
			foreach (LinkLine l in map.Links)
				if (l.objStart == p2 && l.objEnd == p1) link = l;
			Assert.NotNull(link);
			EventLinkLine ev = (EventLinkLine)link.destList[0];
			Assert.Equal(ClickEvent, ev.eventSource.EventID);

			// A dragged icon is stored and put back by the next map.
			p2.Left = 333; p2.Top = 444;
			db.SaveMapObjLocation(p2);
			LinkedMap again = new LinkedMap();
			again.RestoreSize(-1);
			again.loadData();
			Assert.Equal(333, icon(again, page2, 0).Left);
			Assert.Equal(444, icon(again, page2, 0).Top);

			// Remove Event Handler deletes the Events row; the link is gone after the reload.
			map.RemoveHandler(ev);
			int handler; bool isAction;
			Assert.False(db.GetEventHandler(page2, 1, ClickEvent, out handler, out isAction));
			Assert.Empty(map.Links);
			map.Dispose(); again.Dispose();
		}

		[Fact]
		public void PageMapShowsThePagesPerformersBelowTheSeparator()
		{
			makeApp();
			frmMapPage map = new frmMapPage();
			map.RestoreSize(page2);
			map.loadData();
			MapObject button = icon(map, page2, 1);
			Assert.NotNull(button);
			Assert.Equal(page2, button.ParentID);
			// The page itself is a page (ParentID -1) and its performer's page is the page.
			Assert.Equal(-1, ((IPerformer)frmMain.objMainForm.objPrj.readPageObj(page2)).ParentID);
			foreach (Control c in map.Controls)
			{
				MapObject o = c as MapObject;
				if (o != null) Assert.True(o.Top > 150, o.ObjName + " lies under the tree at " + o.Top);
			}
			// A reload (after linking or removing a handler) puts the icons back where they were.
			int left = icon(map, page2, 1).Left;
			map.Reload();
			Assert.Equal(left, icon(map, page2, 1).Left);
			map.Dispose();
		}

		[Fact]
		public void IconPlacesAreKeptPerMapAndUnusablePlacesAreNotUsed()
		{
			clsPrjDB db = makeApp();
			// The page map keeps the button's place under its page, apart from the application map.
			frmMapPage pm = new frmMapPage();
			pm.RestoreSize(page2);
			pm.loadData();
			MapObject b = icon(pm, page2, 1);
			b.Left = 400; b.Top = 300;
			db.SaveMapObjLocation(b);
			int x, y;
			db.GetMapObjPos(page2, page2, 1, out x, out y);
			Assert.Equal(400, x);
			db.GetMapObjPos(page2, 1, out x, out y);
			Assert.Equal(-1, x);

			// A place above the tree or beyond 6000 is not used: the icon is laid out again.
			LinkedMap map = new LinkedMap();
			map.RestoreSize(-1);
			map.loadData();
			MapObject p1 = icon(map, page1, 0), p2 = icon(map, page2, 0);
			p1.Left = 50; p1.Top = 5;
			db.SaveMapObjLocation(p1);
			p2.Left = 7000; p2.Top = 300;
			db.SaveMapObjLocation(p2);
			LinkedMap again = new LinkedMap();
			again.RestoreSize(-1);
			again.loadData();
			Assert.True(icon(again, page1, 0).Top >= 150);
			Assert.NotEqual(7000, icon(again, page2, 0).Left);
			frmMapPage pm2 = new frmMapPage();
			pm2.RestoreSize(page2);
			pm2.loadData();
			Assert.Equal(300, icon(pm2, page2, 1).Top);
			pm.Dispose(); map.Dispose(); again.Dispose(); pm2.Dispose();
		}

		static object member(object o, string name, params object[] args)
		{
			System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
			System.Reflection.FieldInfo fi = o.GetType().GetField(name, bf);
			if (fi != null)
			{
				if (args.Length == 1) fi.SetValue(o, args[0]);
				return fi.GetValue(o);
			}
			return o.GetType().GetMethod(name, bf).Invoke(o, args);
		}

		[Fact]
		public void DebuggerBreakpointIsKeptAfterRestartAndHoldsTheListThere()
		{
			clsPrjDB db = makeApp();
			clsAppGlobals.RunMode = false;
			frmDebugger dbg = new frmDebugger();
			dbg.Show();
			member(dbg, "objTask", db.LoadRootTask(task));
			member(dbg, "showTask");
			((DataGrid)member(dbg, "dataGrid1")).CurrentRowIndex = 1;		// ShowPage1
			member(dbg, "btBreak_Click", null, EventArgs.Empty);
			member(dbg, "frmDebugger_Closing", null, new System.ComponentModel.CancelEventArgs());
			dbg.Dispose();

			// A new debugger reads the breakpoint back (registry Debug/BreakPoints of this file).
			frmDebugger again = new frmDebugger();
			Assert.True(again.IsAtBreakPoint(task, actShow, false));
			Assert.False(again.IsAtBreakPoint(task, actHide, false));

			// Running: the first action goes on, the second is held until Play releases it.
			clsTask t = db.LoadRootTask(task);
			again.Show();
			member(again, "objTask", t);
			member(again, "showTask");
			member(again, "state", enumDebugState.PLAY);
			clsAppGlobals.RunMode = true;
			try
			{
				ActionNotify first = new ActionNotify(0, false, t, null, ClickEvent, 0, null, false);
				Assert.True((bool)member(again, "onNotifyExecute", first));
				ActionNotify second = new ActionNotify(1, false, t, null, ClickEvent, 0, null, true);
				Assert.False((bool)member(again, "onNotifyExecute", second));
				Assert.True(second.Break);
				member(again, "picPlay_Click", null, EventArgs.Empty);
				Assert.False(second.Break);
			}
			finally
			{
				clsAppGlobals.RunMode = false;
				again.Dispose();
			}
		}
	}
}
