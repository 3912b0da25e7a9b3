using System;
using System.IO;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
	/// <summary>
	/// Actions, action lists and event handlers as the program keeps them in a copy of
	/// EP.PRJ0 and runs them (frmMain.ExecuteTask); connections as saved by clsPrjDB and RegDataSource.
	/// </summary>
	public class ActionTests
	{
		internal static clsPrjDB OpenCopy()
		{
			clsPrjDB db = new clsPrjDB();
			string msg;
			frmMain.sPrjFile = TestFiles.CopyOf("EP.PRJ0", "app.ezp");
			// a new file has no application object yet: its type is asked (dlgAppType), answered OK
			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
			answer.Interval = 200;
			answer.Tick += delegate
			{
				foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
					if (f is dlgAppType && f.Modal)
					{
						f.DialogResult = System.Windows.Forms.DialogResult.OK;
						return;
					}
			};
			answer.Start();
			bool ok = db.Open(frmMain.sPrjFile, out msg);
			answer.Stop();
			Assert.True(ok, msg);
			return db;
		}

		/// <summary>The application's WriteTrace(Text), as the page menus offer it.</summary>
		private static clsMethod WriteTrace()
		{
			return new clsMethod(clsApp.MT_WriteTrace, "WriteTrace", "",
				new clsPropertyDesc[] { new clsPropertyDesc(0, false, "") },
				new string[] { "Text" }, new string[] { "" });
		}

		/// <summary>An application action WriteTrace(text) saved as frmMain.OnCreateAction does.</summary>
		private static clsAction NewAction(clsPrjDB db, string name, string text)
		{
			clsAction act = new clsAction();
			act.sName = name;
			act.PrjID = 1;
			clsMethodParams mp = new clsMethodParams();
			mp.setMethod(WriteTrace());
			mp.HookAction(act);
			((IProperties)mp).setProperty(0, null, text);
			Assert.True(db.CheckNewActionName(act));
			db.SaveAction(act);
			return act;
		}

		private static BoolValue Condition(string left, string right)
		{
			BoolValue b = new BoolValue();
			b.Add(new LogicCondition(enumLogicJoin.And, left, enumLogicType2.eEQ, right));
			return b;
		}

		[Fact]
		public void ActionFromMethodKeepsItsParameterValue()
		{
			clsPrjDB db = OpenCopy();
			clsAction act = NewAction(db, "SayHi", "hi there");
			clsAction loaded = db.LoadAction(null, act.nID);
			Assert.Equal("SayHi", loaded.sName);
			Assert.Equal(clsApp.MT_WriteTrace, loaded.nMethodID);
			Assert.Equal("hi there", clsProperty.ToString(loaded.GetParameterValue(0)));
			// a second action may not take the name
			clsAction dup = new clsAction();
			dup.sName = "SayHi";
			Assert.False(db.CheckNewActionName(dup));
		}

		[Fact]
		public void EditedActionKeepsNewNameDescriptionAndCondition()
		{
			clsPrjDB db = OpenCopy();
			clsAction act = NewAction(db, "SayHi", "hi there");
			act.sName = "SayHello";
			act.SetController(Condition("go", "stop"));
			db.SaveAction(act);
			db.SetActDesc(act.nID, "writes a greeting");
			clsAction loaded = db.LoadAction(null, act.nID);
			Assert.Equal("SayHello", loaded.sName);
			Assert.Equal("writes a greeting", db.GetActDesc(act.nID));
			Assert.False(loaded.Enabled);
			loaded.SetController(Condition("go", "go"));
			Assert.True(loaded.Enabled);
		}

		[Fact]
		public void ActionListsTreeShowsGroupsWithTheirFolders()
		{
			clsPrjDB db = OpenCopy();
			frmMain main = new frmMain();
			main.objPrj = db;
			frmMain.objMainForm = main;
			clsActGroup g = db.CreateActGroup(null, "Greetings");
			Assert.False(db.CheckNewActGroupName(null, "Greetings"));
			System.Windows.Forms.TreeView tv = new System.Windows.Forms.TreeView();
			clsObjNodeType.loadTaskExplorer(null, tv.Nodes, enumTaskSelect.Tasks);
			System.Windows.Forms.TreeNode prj = tv.Nodes[1];
			Assert.Equal(1, ((clsPrj)((clsObjNodeType)prj.Tag).data).nPrjID);
			System.Windows.Forms.TreeNode grp = null;
			foreach (System.Windows.Forms.TreeNode nd in prj.Nodes)
				if (((clsObjNodeType)nd.Tag).type == enumObjNodeTypes.ACTIONGROUP)
					grp = nd;
			Assert.NotNull(grp);
			Assert.Equal("Greetings", ((clsActGroup)((clsObjNodeType)grp.Tag).data).GroupName);
			int folders = 0;
			foreach (System.Windows.Forms.TreeNode nd in grp.Nodes)
			{
				clsObjNodeType t = (clsObjNodeType)nd.Tag;
				if (t.type == enumObjNodeTypes.ACTIONLIST || t.type == enumObjNodeTypes.TASKLIST)
				{
					Assert.Equal(g.GroupID, ((clsActionNode)t.data).GroupID);
					folders++;
				}
			}
			Assert.Equal(2, folders);
		}

		/// <summary>A list IF go=go THEN SayHi, SayBye ELSE SayElse, made out of order and reordered.</summary>
		private static clsTask MakeGreetList(clsPrjDB db, out int taskID)
		{
			clsAction hi = NewAction(db, "SayHi", "then 1");
			clsAction bye = NewAction(db, "SayBye", "then 2");
			clsAction other = NewAction(db, "SayElse", "else");
			taskID = db.CreateTask(1, "Greet");
			db.AddAction2task(taskID, bye.nID, false, false);
			db.AddAction2task(taskID, hi.nID, false, false);
			db.AddAction2task(taskID, other.nID, false, true);
			Assert.True(db.SwitchActions(taskID, 0, 1, false));
			clsTask t = db.LoadTask(null, taskID);
			t.SetEnabler(Condition("go", "go"));
			db.UpdateTaskController(t);
			return db.LoadTask(null, taskID);
		}

		[Fact]
		public void ActionListKeepsOrderBranchesAndCondition()
		{
			clsPrjDB db = OpenCopy();
			int id;
			clsTask t = MakeGreetList(db, out id);
			Assert.Equal("Greet", t.sTaskName);
			Assert.Equal(2, t.Count1);
			Assert.Equal("SayHi", t[0, false].sName);
			Assert.Equal("SayBye", t[1, false].sName);
			Assert.Equal(1, t.Count2);
			Assert.Equal("SayElse", t[0, true].sName);
			Assert.True(t.Enabled);
			// an action used twice in a branch names its list once
			db.AddAction2task(id, t[0, false].nID, false, false);
			db.AddAction2task(id, t[0, true].nID, false, true);
			Assert.Equal("Greet", Assert.Single(db.GetTasksByAction(t[0, false].nID, false)).TaskName);
			Assert.Equal("Greet", Assert.Single(db.GetTasksByAction(t[0, true].nID, false)).TaskName);
			// once a list that calls this one is deleted, as the list window does it, this one is in use no more
			int caller = db.CreateTask(1, "Caller");
			db.AddAction2task(caller, id, true, false);
			Assert.NotNull(db.GetTasksByAction(id, true));
			db.DelTask(caller);
			db.CleanUpTasks();
			Assert.Null(db.GetTasksByAction(id, true));
		}

		/// <summary>
		/// A handler bound to the page's Click runs the THEN list while its condition holds and the ELSE
		/// list when it does not; after removing it the event has no handler.
		/// </summary>
		[Fact]
		public void EventHandlerRunsTheBranchTheConditionSaysAndIsRemoved()
		{
			clsPrjDB db = OpenCopy();
			int id;
			MakeGreetList(db, out id);
			db.SaveEventHandler(7, 0, 6, id, (byte)enumTask.SubTask);

			string dir = TestFiles.NewFolder();
			frmMain main = new frmMain();
			main.objPrj = db;
			frmMain.objMainForm = main;
			frmMain.objApp = new clsApp();
			clsAppGlobals.sAppFolder = dir;
			clsAppGlobals.sAppName = "app";
			bool run = clsAppGlobals.RunMode;
			clsAppGlobals.RunMode = true;
			try
			{
				clsTask handler = db.LoadEventHandler(false, id);
				main.ExecuteTask(handler, null, null, 6, null);
				handler.SetEnabler(Condition("go", "stop"));
				main.ExecuteTask(handler, null, null, 6, null);
				frmMain.objApp.CloseTrace();
			}
			finally
			{
				clsAppGlobals.RunMode = run;
			}
			string[] lines = File.ReadAllLines(Path.Combine(dir, "app_trace.log"));
			Assert.Equal(3, lines.Length);
			Assert.EndsWith(" then 1", lines[0]);
			Assert.EndsWith(" then 2", lines[1]);
			Assert.EndsWith(" else", lines[2]);

			Assert.NotNull(db.GetEventsByAction(id, true));
			db.DeleteEventHandler(7, 0, 6);
			Assert.Null(db.GetEventsByAction(id, true));
		}

		/// <summary>
		/// In run mode a handler whose action is Page2's Show opens Page2 and shows it; with the
		/// application's LogActions flag on, entering run mode opens the action log and the action is written.
		/// </summary>
		[Fact]
		public void HandlerShowsItsPageAndIsLoggedWhenTheAppSaysSo()
		{
			clsPrjDB db = OpenCopy();
			int page2 = db.CreatePage(1).pageID, other = db.CreatePage(1).pageID;
			clsAction act = new clsAction();
			act.sName = "ShowPage2";
			act.PrjID = 1;
			act.nPageID = page2;
			clsMethodParams mp = new clsMethodParams();
			mp.setMethod(((IPerformer)db.readPageObj(page2)).getMethod(0));
			mp.HookAction(act);
			db.SaveAction(act);
			int id = db.CreateTask(1, "Open");
			db.AddAction2task(id, act.nID, false, false);
			db.SaveEventHandler(7, 0, 6, id, (byte)enumTask.SubTask);

			string dir = TestFiles.NewFolder();
			frmMain main = new frmMain();
			main.objPrj = db;
			frmMain.objMainForm = main;
			frmMain.objApp = new clsApp();
			((IProperties)frmMain.objApp).setProperty(clsApp.ID_LogActions, null, true);
			clsAppGlobals.sAppFolder = dir;
			clsAppGlobals.sAppName = "app";
			bool run = clsAppGlobals.RunMode, started = clsAppGlobals.bOnStartedFired;
			clsAppGlobals.RunMode = true;
			clsAppGlobals.bOnStartedFired = true;
			EPForm shown;
			try
			{
				main.SetDesignMode(true);
				// another page in the middle of its loading is not the page the action asks for
				db.LastLoadedPage = db.readPageObj(other);
				Assert.Null(main.findPerformer(page2, 0, false, false));
				main.ExecuteTask(db.LoadEventHandler(false, id), null, null, 6, null);
				shown = main.objPageRing.FindPageByID(page2);
				frmMain.objApp.CloseLog();
			}
			finally
			{
				clsAppGlobals.RunMode = run;
				clsAppGlobals.bOnStartedFired = started;
			}
			Assert.NotNull(shown);
			Assert.True(shown.Visible);
			shown.Close();
			string[] lines = File.ReadAllLines(Path.Combine(dir, "app_actions.log"));
			Assert.EndsWith("\t" + shown.InstanceName + "\tShowPage2", lines[lines.Length - 1]);
		}

		private static bool RunsThen(params object[] conds)
		{
			BoolValue b = new BoolValue();
			for (int i = 0; i < conds.Length; i += 4)
				b.Add((enumLogicJoin)conds[i], conds[i + 1], (enumLogicType2)conds[i + 2], conds[i + 3]);
			clsTask t = new clsTask();
			t.SetEnabler(b);
			t.SetEnabler(BoolValue.FromBytes(t.WriteController()));
			return t.Enabled;
		}

		/// <summary>The branch a task runs: comparisons by value kind, AND binding before OR, missing values.</summary>
		[Fact]
		public void TaskConditionPicksTheBranch()
		{
			enumLogicJoin A = enumLogicJoin.And, O = enumLogicJoin.Or;
			Assert.True(RunsThen(A, "10", enumLogicType2.eGT, "9"));
			Assert.False(RunsThen(A, "abc", enumLogicType2.eGT, "abd"));
			Assert.True(RunsThen(A, "abc", enumLogicType2.eContains, "b"));
			Assert.True(RunsThen(A, "", enumLogicType2.eEmpty, null));
			Assert.False(RunsThen(A, "x", enumLogicType2.eEmpty, null));
			Assert.False(RunsThen(A, "go", enumLogicType2.eEQ, "go", A, "a", enumLogicType2.eEQ, "b"));
			Assert.True(RunsThen(A, "go", enumLogicType2.eEQ, "stop", O, "a", enumLogicType2.eEQ, "a"));
			Assert.True(RunsThen(A, "go", enumLogicType2.eEQ, "go", O, "a", enumLogicType2.eEQ, "b", A, "c", enumLogicType2.eEQ, "c"));
			Assert.False(RunsThen(A, "go", enumLogicType2.eEQ, "stop", A, "x", enumLogicType2.eEQ, "x", O, "a", enumLogicType2.eEQ, "b"));
			Assert.True(RunsThen(A, null, enumLogicType2.eNE, "x"));
			Assert.False(RunsThen(A, null, enumLogicType2.eEQ, "x"));
			Assert.True(new clsTask().Enabled);
		}

		/// <summary>
		/// A connection saved as the connection dialog saves it (project and this computer's registry)
		/// comes back whole when a running application loads it.
		/// </summary>
		[Fact]
		public void ConnectionStringSurvivesSaveAndLoad()
		{
			clsPrjDB db = OpenCopy();
			WindowsUtility.clsAppReg.sPrjFile = "cn" + Guid.NewGuid().ToString("N");
			EPConnectionString cn = new EPConnectionString();
			cn.Name = "Shop";
			cn.AllowTop = false;
			cn.Delimeter = EnumQulifierDelimiter.DoubleQuotes;
			cn.SetString(0, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/shop.mdb");
			cn.SetUserPass(0, "u1");
			cn.SetDBPass(0, "d1");
			db.SaveConnectionStrings(cn);
			new RegDataSource(cn).SaveConnectionString();

			frmMain main = new frmMain();
			main.objPrj = db;
			bool run = clsAppGlobals.RunMode;
			clsAppGlobals.RunMode = true;
			EPConnectionString loaded = new EPConnectionString();
			loaded.ConnectionID = cn.ConnectionID;
			try
			{
				Assert.True(main.LoadConnectionString(loaded));
			}
			finally
			{
				clsAppGlobals.RunMode = run;
			}
			Assert.Equal("Shop", loaded.Name);
			Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/shop.mdb", loaded.GetString());
			Assert.Equal("u1", loaded.GetUserPass());
			Assert.Equal("d1", loaded.GetDBPass());
			Assert.False(loaded.AllowTop);
			Assert.Equal(EnumQulifierDelimiter.DoubleQuotes, loaded.Delimeter);
		}
	}
}
