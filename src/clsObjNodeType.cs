/*
 * Builds and maintains WinForms TreeView hierarchies for the application, projects, page
 * templates, pages, controls, properties, events, methods, actions, tasks, database connections,
 * user groups and performer types. Each node is tagged with a clsObjNodeType that records what the
 * node shows (type, data) and how its children load (dlgUsage, bIncludeEvent, imgMan,
 * creationType). Most branches load lazily: a TOBELOADED placeholder child makes a node
 * expandable, RemoveNodeToBeLoaded finds and removes it, and LoadNextLevel on the owning tag fills
 * in the real children, branching on dlgUsage and then on type, and setting nextLevelLoaded so
 * that a second call adds nothing. Wherever imgMan yields a LibItemData, data comes from that
 * library item; otherwise it comes from the main form's project database and page ring. The
 * remaining static helpers find, rename, move or remove project, action-group and user-group nodes
 * by walking the tree recursively.
 */
namespace EP
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using EPControl;
	using Performer;
	using System.Collections;

	public class	clsObjNodeType:ICloneable
	{
		/// <summary>
		/// Kind of node. LoadNextLevel and needLoadNextLevel switch on it, AddSubNodeSorted orders
		/// only siblings of equal type, and TOBELOADED marks a placeholder child.
		/// </summary>
		public enumObjNodeTypes				type;
		/// <summary>
		/// Payload whose class follows from type and dlgUsage as the builders below set them:
		/// clsPageHeader for PAGE, clsControlHeader for CONTROL and the property, event and method
		/// list nodes, clsPropheader for PROPERTY, MethodHeader for method nodes, and list headers
		/// for the action event and task lists. LoadNextLevel casts it accordingly, some branches
		/// with a hard cast that throws on a mismatch.
		/// </summary>
		public object						data;
		/// <summary>
		/// Runtime type of the represented object. In this file it is only assigned, and carried
		/// onward by Copy and by the placeholder in loadSubPerformer.
		/// </summary>
		public System.Type					objType = null;
		/// <summary>
		/// Set by LoadNextLevel before it loads, and set ahead of time by builders that fill
		/// children eagerly. Once it is set, a later LoadNextLevel call on the same tag adds
		/// nothing and needLoadNextLevel reports false.
		/// </summary>
		public bool							nextLevelLoaded = false;
		/// <summary>
		/// Chooses the LoadNextLevel branch. The default PageTemplate, like Page, Project and All,
		/// has no branch there, so such a node loads nothing lazily.
		/// </summary>
		public enumPageDlgSelect			dlgUsage = enumPageDlgSelect.PageTemplate;
		/// <summary>
		/// Handed down to the child loaders so that each control node they create also gets event
		/// and method list children.
		/// </summary>
		public bool							bIncludeEvent = false;
		/// <summary>
		/// Icon provider and source of the LibItemData. When null, GetIconIndex returns the
		/// caller's default and the loaders read from the main form's project instead of a library
		/// item.
		/// </summary>
		public IImageListMan				imgMan = null;
		/// <summary>
		/// Creation mode passed to IPerformerParent.Items in the Control branch of LoadNextLevel.
		/// Builders copy it from the page header and then prefer imgMan.CreationType when imgMan is
		/// set.
		/// </summary>
		public enumChildCreation			creationType = enumChildCreation.Normal;
	
		public clsObjNodeType()
		{
		}

		/// <summary>
		/// Copies every field of this tag into obj. References such as data and imgMan are shared,
		/// not duplicated; loadProperties uses this to seed a NodeProperties placeholder from a
		/// plain tag.
		/// </summary>
		public virtual void Copy(clsObjNodeType obj)
		{
			obj.type = type;
			obj.data = data;
			obj.objType = objType;
			obj.nextLevelLoaded = nextLevelLoaded;
			obj.dlgUsage = dlgUsage;
			obj.bIncludeEvent = bIncludeEvent;
			obj.imgMan = imgMan;
			obj.creationType = creationType;
		}

		/// <summary>
		/// Always creates the base class, so cloning a derived tag through this implementation
		/// yields a plain clsObjNodeType with the same field values.
		/// </summary>
		public virtual object Clone()
		{
			clsObjNodeType		obj = new clsObjNodeType();
			Copy(obj);
			return obj;
		}

		/// <summary>
		/// Null means no library item is involved; every loader in this file then falls back to
		/// frmMain.objMainForm and its project.
		/// </summary>
		public LibItemData GetLibItem()
		{
			if (imgMan != null)
				return	imgMan.GetLibItem();
			return	null;
		}

		/// <summary>
		/// Picks an image index. Examples: with imgMan null it returns nDefault; with
		/// UseDefaultIcon true and nDefault 14 it returns 14; with UseDefaultIcon true and nDefault
		/// -1, or with UseDefaultIcon false, it returns imgMan.StandardImage(tp). The else pairs
		/// with the inner if.
		/// </summary>
		public int GetIconIndex(enumProjectIcons tp, int nDefault)
		{
			if (imgMan != null)
				if (imgMan.UseDefaultIcon && nDefault != -1)
					return	nDefault;
				else
					return	imgMan.StandardImage(tp);
			return nDefault;
		}

		/// <summary>
		/// Keeps siblings of one node type alphabetically ordered without moving other types: nd
		/// goes before the first sibling of the same type whose text sorts after it, otherwise to
		/// the end. Example: with siblings A(EVENT), C(EVENT), M(METHOD), inserting B(EVENT) lands
		/// at index 1, while Z(EVENT) is appended after M. A node whose tag is not a clsObjNodeType
		/// is always appended.
		/// </summary>
		public static void AddSubNodeSorted(
			TreeNodeCollection	nodeParent,
			TreeNode			nd)
		{
			clsObjNodeType		obj = nd.Tag as clsObjNodeType;
			clsObjNodeType		obj2;

			if (obj != null)
			{
				for (int i=0;i<nodeParent.Count;i++)
				{
					obj2 = nodeParent[i].Tag as clsObjNodeType;
					if (obj2 != null && obj.type == obj2.type)
						if (nd.Text.CompareTo(nodeParent[i].Text) < 0)
						{
							nodeParent.Insert(i, nd);
							return;
						}
				}
			}
			nodeParent.Add(nd);
		}

		/// <summary>
		/// Reports whether a node still has children to fetch. This holds only while
		/// nextLevelLoaded is false, and only for pages in Control mode, or for pages, controls,
		/// property lists and the enum value 0 in Property mode; every other combination returns
		/// false.
		/// </summary>
		public bool needLoadNextLevel()
		{
			bool	bLoad = false;

			if (!nextLevelLoaded)
				switch (dlgUsage)
				{
					case enumPageDlgSelect.Control:
						if (type == enumObjNodeTypes.PAGE)
							bLoad = true;
						break;

					case enumPageDlgSelect.Property:
						if (type == enumObjNodeTypes.PAGE
							|| type == enumObjNodeTypes.CONTROL
							|| (int) type == 0
							|| type == enumObjNodeTypes.PROPERTYLIST)
							bLoad = true;
						break;
				}
			return bLoad;
		}

		/// <summary>
		/// Adds one event node under nodeParent and, for a clsMultiEvent, its sub-events beneath
		/// it. The tag takes its image manager and creation type from the control's page header,
		/// with imgMan.CreationType winning when present. The icon shows whether the event has a
		/// handler, falling back to 14 or to the numeric EVENT value. tp is only passed on to the
		/// recursive calls.
		/// </summary>
		public void LoadEvent(
			TreeNodeCollection	nodeParent,
			System.Type			tp,
			clsControlHeader	objHeader,
			IPerformer			p,
			int					i,
			IEvent				e)
		{
			clsObjNodeType		ndType;

			EventHeader			eventHeader = new EventHeader();
			eventHeader.sName = p.getEventNameByID(e.ID);
			eventHeader.sDesc = p.getEventDescByID(e.ID);
			eventHeader.objControl = objHeader;
			eventHeader.eventIndex = i;
			eventHeader.Event = e;

			ndType = new clsObjNodeType();
			ndType.bIncludeEvent = true;
			ndType.data = eventHeader;
			if (objHeader.objPageHeader != null)
			{
				ndType.imgMan = objHeader.objPageHeader.imgMan;
				ndType.creationType = objHeader.objPageHeader.creationType;
				if (ndType.imgMan != null)
					ndType.creationType = ndType.imgMan.CreationType;
			}
			ndType.dlgUsage = enumPageDlgSelect.Event;
			ndType.type = enumObjNodeTypes.EVENT;

			TreeNode			node = new TreeNode(eventHeader.ToString());

			node.Tag = ndType;
			if (e.hasHandler())
			{
				node.SelectedImageIndex = ndType.GetIconIndex(enumProjectIcons.EventHasHandler, 14);
				node.ImageIndex = node.SelectedImageIndex;
			}
			else
			{
				node.SelectedImageIndex = ndType.GetIconIndex(enumProjectIcons.Event, (int) ndType.type);
				node.ImageIndex = node.SelectedImageIndex;
			}
			AddSubNodeSorted(nodeParent, node);

			clsMultiEvent	multiE = e as clsMultiEvent;

			if (multiE != null)
			{
				int	n = multiE.Count;

				// i is reused as the sub-event index, so each sub-event's header records its
				// position inside the multi-event, not the outer event's index.
				for (i = 0; i < n; i++)
				{
					LoadEvent(
						node.Nodes,
						tp,
						objHeader,
						p,
						i,
						multiE[i]);
				}
			}
		}

		/// <summary>
		/// Adds one method node. The action count for this page, control and method index comes
		/// from this tag's library item, else from the project. A method with actions gets the
		/// has-action icon and a placeholder, so expanding it reaches the Action branch of
		/// LoadNextLevel through its MethodHeader data and Action usage; a method without actions
		/// stays a leaf.
		/// </summary>
		public void LoadMethod(
			TreeNodeCollection	nodeParent,
			System.Type			tp,
			clsControlHeader	objHeader,
			IPerformer			p,
			int					i,
			clsMethod			e)
		{
			clsObjNodeType		ndType;
			MethodHeader		methodHeader = new MethodHeader();

			methodHeader.sName = e.MethodName;
			methodHeader.sDesc = e.MethodDesc;
			methodHeader.objControl = objHeader;
			methodHeader.methodIndex = i;
			methodHeader.method = e;

			ndType = new clsObjNodeType();
			ndType.bIncludeEvent = true;
			ndType.data = methodHeader;
			if (objHeader.objPageHeader != null)
			{
				ndType.imgMan = objHeader.objPageHeader.imgMan;
				ndType.creationType = objHeader.objPageHeader.creationType;
				if (ndType.imgMan != null)
					ndType.creationType = ndType.imgMan.CreationType;
			}
			ndType.dlgUsage = enumPageDlgSelect.Action;
			ndType.type = enumObjNodeTypes.METHOD;

			TreeNode			node = new TreeNode(methodHeader.ToString());

			node.Tag = ndType;

			int						nActionCount = 0;
			// GetLibItem here reads the list tag's own imgMan, not the image manager copied into
			// the new method tag.
			LibItemData				objLib = GetLibItem();

			if (objLib != null)
				nActionCount = objLib.GetActionCount(
					objHeader.objPageHeader.pageID,
					objHeader.ControlID,
					methodHeader.methodIndex);
			else
				nActionCount = frmMain.objMainForm.objPrj.GetActionCount(
					objHeader.objPageHeader.pageID,
					objHeader.ControlID,
					methodHeader.methodIndex);

			if (nActionCount > 0)
			{
				node.SelectedImageIndex = ndType.GetIconIndex(enumProjectIcons.MethodHasAction, 18);
				node.ImageIndex = node.SelectedImageIndex;
				AddNodeToBeLoaded(node.Nodes, ndType);
			}
			else
			{
				node.SelectedImageIndex = ndType.GetIconIndex(enumProjectIcons.Method, 16);
				node.ImageIndex = node.SelectedImageIndex;
			}
			AddSubNodeSorted(nodeParent, node);
		}

		/// <summary>
		/// Adds one task node that uses an action, plus two fixed children: an event list and a
		/// task list, each with an empty-text TOBELOADED placeholder. The task node itself has
		/// usage All, which has no LoadNextLevel branch.
		/// </summary>
		public void LoadActionTask(
			TreeNodeCollection		nodeParent,
			ActionTaskListHeader	objHeader,
			ActionTaskHeader		e)
		{
			clsObjNodeType		ndType;
			clsObjNodeType		listType;

			ndType = new clsObjNodeType();
			ndType.data = e;
			ndType.dlgUsage = enumPageDlgSelect.All;
			ndType.type = enumObjNodeTypes.INTASK;
			ndType.imgMan = imgMan;
			ndType.creationType = creationType;

			// Prefers the image manager of the page that owns the action's method, but only when
			// the whole chain from the list header down to the page header is present; otherwise
			// the list tag's own imgMan stays.
			if (objHeader.ah != null
				&& objHeader.ah.methodHeader != null
				&& objHeader.ah.methodHeader.objControl != null
				&& objHeader.ah.methodHeader.objControl.objPageHeader != null)
				ndType.imgMan = objHeader.ah.methodHeader.objControl.objPageHeader.imgMan;

			TreeNode			nodeTask = new TreeNode(e.ToString());

			nodeTask.Tag = ndType;
			nodeTask.SelectedImageIndex = ndType.GetIconIndex(enumProjectIcons.Tasks, 9);
			nodeTask.ImageIndex = nodeTask.SelectedImageIndex;

			AddSubNodeSorted(nodeParent, nodeTask);
			
			// The two list tags carry no imgMan, so their icons come from the task tag's
			// GetIconIndex; their captions are texts 19 and 20 of ep.objMenus.
			TaskEventListHeader	eventList = new TaskEventListHeader();
			eventList.TaskID = e.TaskID;
			listType = new clsObjNodeType();
			listType.type = enumObjNodeTypes.INEVENTS;
			listType.data = eventList;
			listType.creationType = creationType;
			listType.dlgUsage = enumPageDlgSelect.ActionEvents;
			TreeNode			node = new TreeNode(frmMain.objUIText.GetText(ep.objMenus, 19));
			node.Tag = listType;
			node.ImageIndex = ndType.GetIconIndex(enumProjectIcons.EventAction, 19);
			node.SelectedImageIndex = node.ImageIndex;
			nodeTask.Nodes.Add(node);
			// This placeholder sets only its type, so it carries none of the parent's context.
			TreeNode			node1 = node.Nodes.Add("");
			clsObjNodeType		ndType1 = new clsObjNodeType();
			ndType1.type = enumObjNodeTypes.TOBELOADED;
			node1.Tag = ndType1;
						
			TaskTaskListHeader	taskList = new TaskTaskListHeader();
			taskList.TaskID = e.TaskID;
			listType = new clsObjNodeType();
			listType.type = enumObjNodeTypes.INTASKS;
			listType.creationType = creationType;
			listType.data = taskList;
			listType.dlgUsage = enumPageDlgSelect.ActionTasks;
			node = new TreeNode(frmMain.objUIText.GetText(ep.objMenus, 20));
			node.Tag = listType;
			node.ImageIndex = ndType.GetIconIndex(enumProjectIcons.Tasks, 20);
			node.SelectedImageIndex = node.ImageIndex;
			nodeTask.Nodes.Add(node);
			node1 = node.Nodes.Add("");
			ndType1 = new clsObjNodeType();
			ndType1.type = enumObjNodeTypes.TOBELOADED;
			node1.Tag = ndType1;
		}

		/// <summary>
		/// Adds a leaf node for one event that uses an action; its icon comes from this list tag's
		/// image manager, with fallback 14.
		/// </summary>
		public void LoadActionEvent(
			TreeNodeCollection		nodeParent,
			ActionEventListHeader	objHeader,
			ActionEventHeader		e)
		{
			clsObjNodeType		ndType;

			ndType = new clsObjNodeType();
			ndType.data = e;
			ndType.dlgUsage = enumPageDlgSelect.All;
			ndType.type = enumObjNodeTypes.INEVENT;
			ndType.imgMan = imgMan;
			ndType.creationType = creationType;

			TreeNode			node = new TreeNode(e.ToString());

			node.Tag = ndType;
			node.SelectedImageIndex = GetIconIndex(enumProjectIcons.EventHasHandler, 14);
			node.ImageIndex = node.SelectedImageIndex;

			AddSubNodeSorted(nodeParent, node);
		}

		/// <summary>
		/// Adds one action under a method node, then two children listing where the action is used:
		/// an event list and a task list. Each list gets an ActionEventListHeader or
		/// ActionTaskListHeader pointing at the new ActionHeader, plus a placeholder. Expanding
		/// those lists runs the ActionEvents and ActionTasks branches of LoadNextLevel, which look
		/// up the uses by the list header's ActionID and IsTask.
		/// </summary>
		public void LoadAction(
			TreeNodeCollection	nodeParent,
			MethodHeader		objHeader,
			clsAction			e)
		{
			clsObjNodeType		ndType;

			ActionHeader		actHeader = new ActionHeader();

			actHeader.methodHeader = objHeader;
			actHeader.objAct = e;

			ndType = new clsObjNodeType();
			ndType.bIncludeEvent = true;
			ndType.creationType = creationType;
			ndType.data = actHeader;
			ndType.dlgUsage = enumPageDlgSelect.Action;
			ndType.type = enumObjNodeTypes.METHODAction;
			ndType.imgMan = imgMan;

			TreeNode			node = new TreeNode(actHeader.ToString());

			node.Tag = ndType;

			// Icons for the action and its lists come from this method tag's image manager,
			// falling back to 17, 19 and 20.
			node.SelectedImageIndex = GetIconIndex(enumProjectIcons.Action, 17);
			node.ImageIndex = node.SelectedImageIndex;
			AddSubNodeSorted(nodeParent, node);

			ActionEventListHeader	eventList = new ActionEventListHeader();
			eventList.ah = actHeader;
			ndType = new clsObjNodeType();
			ndType.type = enumObjNodeTypes.INEVENTS;
			ndType.data = eventList;
			ndType.creationType = creationType;
			ndType.dlgUsage = enumPageDlgSelect.ActionEvents;
			ndType.imgMan = imgMan;
			TreeNode				node1 = new TreeNode("Used in Events");
			node1.Tag = ndType;
			node1.ImageIndex = GetIconIndex(enumProjectIcons.EventAction, 19);
			node1.SelectedImageIndex = node1.ImageIndex;
			node.Nodes.Add(node1);

			TreeNode				node3 = node1.Nodes.Add("");
			clsObjNodeType			type1 = new clsObjNodeType();
			type1.type = enumObjNodeTypes.TOBELOADED;
			node3.Tag = type1;

			ActionTaskListHeader	taskList = new ActionTaskListHeader();
			taskList.ah = actHeader;
			ndType = new clsObjNodeType();
			ndType.type = enumObjNodeTypes.INTASKS;
			ndType.data = taskList;
			ndType.creationType = creationType;
			ndType.dlgUsage = enumPageDlgSelect.ActionTasks;
			ndType.imgMan = imgMan;
			TreeNode				node2 = new TreeNode("Used in Tasks");
			node2.Tag = ndType;
			node2.ImageIndex = GetIconIndex(enumProjectIcons.Task, 20);
			node2.SelectedImageIndex = node2.ImageIndex;
			node.Nodes.Add(node2);
			TreeNode			node4 = node2.Nodes.Add("");
			clsObjNodeType		type2 = new clsObjNodeType();
			type2.type = enumObjNodeTypes.TOBELOADED;
			node4.Tag = type2;
		}

		/// <summary>
		/// Fills nodeParent with the children of this tag's node, at most once per tag. It branches
		/// on dlgUsage, and then on type where needed, and reads from the library item when this
		/// tag's imgMan supplies one, otherwise from the main form's project. A non-null tp
		/// restricts which controls are listed. Several branches stop quietly when a lookup returns
		/// null, leaving the node empty but already marked as loaded.
		/// </summary>
		public virtual void LoadNextLevel(
			TreeNodeCollection	nodeParent,
			System.Type			tp)
		{
			if (!nextLevelLoaded)
			{
				// Set before loading, so recursive or repeated calls on this tag return at once,
				// even when the load below finds nothing or stops early.
				nextLevelLoaded = true;

				int						i;
				object					v;
				clsPropheader			propHeader;
				clsPageHeader			pageHeader;
				clsControlHeader		controlHeader;
				EPForm					p;
				IPerformer				team = null;
				MethodHeader			methodHeader;
				ActionEventListHeader	eventHeader;
				ActionTaskListHeader	taskHeader;
				LibItemData				objLib = GetLibItem();

				switch (dlgUsage)
				{
					// Tasks that use an action: each returned ActionTaskHeader becomes a task node
					// via LoadActionTask. A null array leaves the list empty.
					case enumPageDlgSelect.ActionTasks:
						taskHeader = data as ActionTaskListHeader;
						if (taskHeader != null)
						{
							ActionTaskHeader[]			tasks = null;

							if (objLib == null)
								tasks = frmMain.objMainForm.objPrj.GetTasksByAction(taskHeader.ActionID, taskHeader.IsTask);
							else
								tasks = objLib.GetTasksByAction(taskHeader.ActionID, taskHeader.IsTask);
							if (tasks != null)
							{
								for (i = 0; i < tasks.Length; i++)
									LoadActionTask(nodeParent, taskHeader, tasks[i]);
								return;
							}
						}
						break;

					// Events that use an action, each added as a leaf through LoadActionEvent.
					case enumPageDlgSelect.ActionEvents:
						eventHeader = data as ActionEventListHeader;
						if (eventHeader != null)
						{
							ActionEventHeader[]	events = null;

							if (objLib == null)
								events = frmMain.objMainForm.objPrj.GetEventsByAction(eventHeader.ActionID, eventHeader.IsTask);
							else
								events = objLib.GetEventsByAction(eventHeader.ActionID, eventHeader.IsTask);
							if (events != null)
							{
								for (i = 0; i < events.Length; i++)
									LoadActionEvent(nodeParent, eventHeader, events[i]);
								return;
							}
						}
						break;

					// Actions recorded for one method of one control on one page, each added with
					// its own used-in lists via LoadAction.
					case enumPageDlgSelect.Action:
						methodHeader = data as MethodHeader;
						if (methodHeader != null)
						{
							clsControlHeader	controlHeader1 = methodHeader.objControl;
							clsAction[]			acts = null;

							if (objLib == null)
								acts = frmMain.objMainForm.objPrj.GetActions(
									methodHeader.objControl.objPageHeader.pageID,
									methodHeader.objControl.ControlID,
									methodHeader.methodIndex);
							else
								acts = objLib.GetActions(
									methodHeader.objControl.objPageHeader.pageID,
									methodHeader.objControl.ControlID,
									methodHeader.methodIndex);
							if (acts != null)
							{
								for (i = 0; i < acts.Length; i++)
									LoadAction(nodeParent, methodHeader, acts[i]);
								return;
							}
						}
						break;

					// Event and method lists share the lookup of the performer that owns them,
					// team, from the list's control header. The IDs choose the source: the
					// application, a page form, or, for any other header, the control already
					// stored as the header's owner.
					case enumPageDlgSelect.Event:
					case enumPageDlgSelect.Method:
						controlHeader = data as clsControlHeader;
						if (controlHeader != null)
						{
							// Page 0 with control 0 means the application object itself, taken
							// from the library item when the item has one.
							if (controlHeader.objPageHeader.pageID == 0 && controlHeader.ControlID == 0)
							{
								team = frmMain.objApp;
								if (objLib != null && objLib.objApp != null)
									team = objLib.objApp;
							}
							else if (controlHeader.objPageHeader.pageID != 0 && controlHeader.ControlID == 0)
							{
								// Page-level list. The page form is looked up in this order: the
								// header's owner, the design copy of its template, the template's
								// cached page, and finally a fresh read from the project. A
								// freshly read page has its event handlers loaded and is then
								// cached on the template, so later lookups reuse it.
								p = controlHeader.objPageHeader.OwnerPerformer as EPForm;
								if (p == null)
									p = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(controlHeader.objPageHeader.objTemplate.pageTemplateID);
								if (p == null)
								{
									if (controlHeader.objPageHeader.objTemplate.page != null)
										p = controlHeader.objPageHeader.objTemplate.page;
									else
									{
										p = frmMain.objMainForm.objPrj.readPageObj(controlHeader.objPageHeader.pageID);
										if (p != null)
										{
											frmMain.objMainForm.objPrj.LoadPageEventHandlers(p);
											controlHeader.objPageHeader.objTemplate.page = p;
										}
									}
								}
								else
									controlHeader.objPageHeader.objTemplate.page = p;
								team = p;
							}
							else
								team = controlHeader.owner;
						}
						// The resolved owner is stored on the header, so the event and method
						// headers built below reach it through objControl. Each event or method is
						// added with its index in the owner's list.
						if (team != null)
						{
							if (dlgUsage == enumPageDlgSelect.Event)
							{
								int					count = team.getEventCount();

								controlHeader.owner = team;
								for (i = 0; i < count; i++)
								{
									IEvent	e = team.getEventByIndex(i);

									LoadEvent(
										nodeParent,
										tp,
										controlHeader,
										team,
										i,
										e);
								}
							}
							else if (dlgUsage == enumPageDlgSelect.Method)
							{
								int							count = team.getMethodCount();

								controlHeader.owner = team;
								for (i = 0; i < count; i++)
								{
									clsMethod			e = team.getMethod(i);

									LoadMethod(
										nodeParent,
										tp,
										controlHeader,
										team,
										i,
										e);
								}
							}
						}
						break;

					// Control tree without properties. A page or the application lists its
					// controls via loadControls; a control lists the items of an IPerformerParent
					// owner, created with this tag's creationType.
					case enumPageDlgSelect.Control:
						switch (type)
						{
							case enumObjNodeTypes.PAGE:
								pageHeader = (clsPageHeader) data;
								pageHeader.imgMan = imgMan;
								loadControls(
									nodeParent,
									pageHeader,
									false,
									bIncludeEvent,
									tp);
								break;

							case enumObjNodeTypes.CONTROL:
								controlHeader = data as clsControlHeader;
								if (controlHeader != null && controlHeader.owner != null)
								{
									IPerformerParent		parent = controlHeader.owner as IPerformerParent;

									if (parent != null)
									{
										int	n = parent.ItemCount;

										for (int z = 0; z < n; z++)
										{
											IPerformer	child = parent.Items(z, creationType);
											if (child != null)
												loadSubPerformer(
													nodeParent,
													controlHeader.objPageHeader,
													child,
													false,
													bIncludeEvent,
													null);
										}
									}
								}
								break;

							// The application is shown as a synthetic page with ID 0. loadControls
							// then finds no page form for it and lists the application's own
							// controls.
							case enumObjNodeTypes.APP:
								pageHeader = new clsPageHeader();
								pageHeader.pageID = 0;
								pageHeader.pageName = "Application";
								pageHeader.imgMan = imgMan;
								loadControls(
									nodeParent,
									pageHeader,
									false,
									bIncludeEvent,
									tp);
								break;
						}
						break;

					// Property tree. Project and template nodes have nothing to load here; pages,
					// controls and the application list their controls with property lists, and
					// property lists and properties load their values.
					case enumPageDlgSelect.Property:
						switch (type)
						{
							case enumObjNodeTypes.PRJ:
							case enumObjNodeTypes.PAGETEMPLATELIST:
							case enumObjNodeTypes.PAGETEMPLATE:
								break;

							case enumObjNodeTypes.PAGE:
								pageHeader = (clsPageHeader) data;
								pageHeader.imgMan = imgMan;
								loadControls(
									nodeParent,
									pageHeader,
									true,
									bIncludeEvent,
									tp);
								break;

							case enumObjNodeTypes.CONTROL:
								controlHeader = data as clsControlHeader;
								if (controlHeader != null && controlHeader.owner != null)
								{
									IPerformerParent		parent = controlHeader.owner as IPerformerParent;

									if (parent != null)
									{
										int	n = parent.ItemCount;

										for (int z = 0; z < n; z++)
										{
											// Items are created with creation type 0 here rather
											// than this tag's creationType, and each child keeps
											// the parent's property header as its objPropHeader.
											IPerformer	child = parent.Items(z, 0);
											if (child != null)
												loadSubPerformer(
													nodeParent,
													controlHeader.objPageHeader,
													child,
													true,
													controlHeader.objPageHeader.includeEvent,
													controlHeader.objPropHeader);
										}
									}
								}
								break;

							case enumObjNodeTypes.APP:
								pageHeader = new clsPageHeader();
								pageHeader.pageID = 0;
								pageHeader.imgMan = imgMan;
								pageHeader.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, (ushort) 30); // Application
								loadControls(
									nodeParent,
									pageHeader,
									true,
									bIncludeEvent,
									tp);
								break;

							// Works out whose properties to list from the header's IDs. Page 0
							// means the application (control 0) or a control inside it; a nonzero
							// page with control 0 means the page form; anything else means a
							// control on that page. Each case stops without adding nodes when the
							// object cannot be found.
							case enumObjNodeTypes.PROPERTYLIST:
								controlHeader = (clsControlHeader) data;
								if (controlHeader.objPageHeader.pageID == 0)
								{
									clsApp	a = frmMain.objApp;

									if (objLib != null && objLib.objApp != null)
										a = (clsApp) objLib.objApp;
									if (controlHeader.ControlID == 0)
									{
										// Builds a fresh header for the application itself. Only
										// the local variable is replaced; the node's data keeps
										// the original header.
										pageHeader = new clsPageHeader();
										pageHeader.pageID = 0;
										pageHeader.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, (ushort) 30);  // Application
										pageHeader.imgMan = controlHeader.objPageHeader.imgMan;

										controlHeader = new clsControlHeader();
										controlHeader.ControlID = 0;
										controlHeader.objPageHeader = pageHeader;
										controlHeader.sName = clsAppGlobals.objUIText.GetText(ep.objButtons, (ushort) 30);
										controlHeader.sType = clsAppGlobals.objUIText.GetText(ep.objButtons, (ushort) 30);
										controlHeader.owner = a;
										loadProperties(
											nodeParent,
											a,
											controlHeader);
									}
									else
									{
										// Controls of the application are looked up by ID; an
										// unknown ID leaves the list empty.
										IPerformer	ctrl = a.GetChildByID(controlHeader.ControlID);

										if (ctrl == null)
											break;
										pageHeader = new clsPageHeader();
										pageHeader.pageID = 0;
										pageHeader.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, (ushort) 30);  // Application
										pageHeader.imgMan = controlHeader.objPageHeader.imgMan;

										clsControlHeader ctrlHeader = new clsControlHeader();
										ctrlHeader.ControlID = controlHeader.ControlID;
										ctrlHeader.objPageHeader = pageHeader;
										ctrlHeader.sName = ctrl.InstanceName;
										ctrlHeader.sType = ctrl.StaticTypeName;
										ctrlHeader.owner = ctrl;
										loadProperties(
											nodeParent,
											ctrl,
											ctrlHeader);
									}
								}
								else if (controlHeader.ControlID == 0)
								{
									// With a library item only its design copy of the template is
									// searched; otherwise the page ring's design copy is tried
									// before reading the page from the project.
									if (objLib != null)
										p = objLib.FindPageTemplateInDesign(controlHeader.objPageHeader.objTemplate.pageTemplateID);
									else
									{
										p = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(controlHeader.objPageHeader.objTemplate.pageTemplateID);
										if (p == null)
											p = frmMain.objMainForm.objPrj.readPageObj(controlHeader.objPageHeader.pageID);
									}
									if (p == null)
										break;
									controlHeader.owner = p;
									loadProperties(
										nodeParent,
										p,
										controlHeader);
								}
								else
								{
									// The page is taken first from the template's cached page,
									// then from the design copy, then read from the project; the
									// control is then found on that page by ID.
									p = controlHeader.objPageHeader.objTemplate.page;
									if (p == null)
									{
										p = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(controlHeader.objPageHeader.objTemplate.pageTemplateID);
										if (p == null)
											p = frmMain.objMainForm.objPrj.readPageObj(controlHeader.objPageHeader.pageID);
									}
									if (p == null)
										break;
									team = p.FindComponentByID(controlHeader.ControlID);
									if (team == null)
										break;
									controlHeader.owner = team;
									loadProperties(
										nodeParent,
										team,
										controlHeader);
								}
								break;

							// Lists the entries of a multi-valued property. owner.OnLoad runs
							// first so that ValueCollection is filled, and entries appear in
							// Hashtable enumeration order, which is not defined. Each entry shown
							// gets a cloned property header whose AdditionalID is a
							// PropertyIndexer chaining the entry key to the parent's AdditionalID,
							// so nested entries keep their full path.
							case enumObjNodeTypes.PROPERTY:
								propHeader = (clsPropheader) data;
								if (propHeader.owner == null)
									break;
								propHeader.owner.OnLoad();
								Hashtable	props = propHeader.owner.ValueCollection;
								if (props != null && props.Count > 0)
								{
									IDictionaryEnumerator		de = props.GetEnumerator();

									while (de.MoveNext())
									{
										string				sText = "";
										int					iconType = 11;
										// An entry is writable only if the property is not
										// read-only and, for a ValueAttr, CanWrite is true. A
										// plain value is shown with ToString and the owner's icon
										// type and keeps the property's writability; a null value
										// keeps empty text and icon type 11.
										bool				bUserPropWrite = !propHeader.ReadOnly;

										v = null;
										if (de.Value != null)
										{
											ValueAttr			propValue = de.Value as ValueAttr;

											if (propValue == null)
											{
												sText = de.Value.ToString();
												iconType = propHeader.owner.IconType;
												v = de.Value;
											}
											else
											{
												sText = propValue.Text;
												iconType = propValue.IconType;
												v = propValue.Value;
												if (bUserPropWrite)
													bUserPropWrite = propValue.CanWrite;
											}
										}
										// When the global runtime read-only mode is on, only
										// writable entries are shown; otherwise every entry is.
										if (!clsAppGlobals.bRuntimeReadOnlyProperty
											|| bUserPropWrite)
										{
											clsPropheader		propHeader1 = (clsPropheader) propHeader.Clone();
											PropertyIndexer		propIndexer = new PropertyIndexer();

											propIndexer.AdditionalID = de.Key;
											propIndexer.Parent = propHeader1.AdditionalID;
											propHeader1.parent = propHeader;
											propHeader1.AdditionalID = propIndexer;

											propHeader1.ReadOnly = !bUserPropWrite;
											// A performer value is shown as its own control node,
											// with the cloned header marking it as a property
											// entry.
											if (v is IPerformer)
											{
												loadSubPerformer(
													nodeParent,
													propHeader1.objControl.objPageHeader,
													(IPerformer) v,
													true,
													propHeader1.objControl.objPageHeader.includeEvent,
													propHeader1);
											}
											else
											{
												// An ActionReturn whose owner is a MethodReturn of a
												// performer type is also shown as a performer. The
												// performer is cached in RawData. When it is absent,
												// it is created as a child of the performer found by
												// the return's page and control IDs, named after the
												// action, cached and initialised, so later loads
												// reuse the same object. If the owning performer
												// cannot be found, nothing is added for that entry.
												MethodReturn	ret = v is ActionReturn ? ((ActionReturn) v).GetValueOwner() as MethodReturn : null;

												if (ret != null && Performer.IsPerformerType(ret.ObjType))
												{
													Performer	pr = ((ActionReturn) v).RawData as Performer;

													if (pr == null)
													{
														// found what it is
														Performer	tm = null;

														if (objLib != null)
															tm = objLib.findPerformer(
																ret.PageID,
																ret.ControlID,
																true,
																false) as Performer;
														else
															tm = frmMain.objMainForm.findPerformer(
																ret.PageID,
																ret.ControlID,
																true,
																false) as Performer;
														if (tm != null)
														{
															pr = tm.CreateChildPerformer(
																ret.ObjType, 
																0, 
																((ActionReturn) v).ActionID,
																enumChildType.ForRuntime | enumChildType.ForProperty, 
																true);
															pr.SetFixedName(((ActionReturn) v).ActionName);
															((ActionReturn) v).RawData = pr;
															pr.initType();
														}
													}
													if (pr != null)
														loadSubPerformer(
															nodeParent,
															propHeader1.objControl.objPageHeader,
															pr,
															true,
															propHeader1.objControl.objPageHeader.includeEvent,
															propHeader1);
												}
												else
												{
													// Any other value becomes a plain node whose tag is
													// a copy of this one, with the new header as data. A
													// value that is an IPropertyIndexer with entries
													// becomes the header's owner and gets a placeholder,
													// so expanding it runs this same branch one level
													// deeper.
													clsObjNodeType		type = (clsObjNodeType) this.Clone();

													type.data = propHeader1;
													TreeNode			node;

													node = new TreeNode(sText);
													node.Tag = type;
													// With default -1, GetIconIndex returns
													// StandardImage whenever imgMan is set and returns
													// -1 when it is not.
													node.ImageIndex = type.GetIconIndex((enumProjectIcons) iconType, -1);
													node.SelectedImageIndex = node.ImageIndex;
													nodeParent.Add(node);
													if (v != null)
													{
														IPropertyIndexer ndx = v as IPropertyIndexer;
														if (ndx != null)
														{
															propHeader1.IsProp = ndx.AsProperty;
															propHeader1.owner = ndx;
															Hashtable	ch = ndx.ValueCollection;
															if (ch != null && ch.Count > 0)
																AddNodeToBeLoaded(node.Nodes, type);
														}
													}
												}
											}
										}
									}
								}
								break;

							default:
								break;
						}
						break;

					// Database connections come from the main form or from the library item, each
					// added as a leaf by AddDBNode.
					case enumPageDlgSelect.Databases:
						EPConnectionString[]	dbs = null;

						if (objLib == null)
							dbs = frmMain.objMainForm.GetDBConnections();
						else
							dbs = objLib.DBConnects;
						if (dbs != null)
						{
							for (i = 0; i < dbs.Length; i++)
								AddDBNode(nodeParent, imgMan, dbs[i]);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Adds a leaf for one connection string, captioned with its name, with icon fallback 22,
		/// and returns the new node.
		/// </summary>
		public static TreeNode AddDBNode(
				TreeNodeCollection	nodeParent,
				IImageListMan		imgMan,
				EPConnectionString	cn)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.imgMan = imgMan;
			objType.data = cn;
			objType.type = enumObjNodeTypes.DATABASE;
				
			TreeNode			node = new TreeNode(cn.Name);
			node.Tag = objType;
			node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Database, 22);
			node.SelectedImageIndex = node.ImageIndex;
			nodeParent.Add(node);
			
			return node;
		}

		/// <summary>
		/// Searches only top-level nodes and returns the first project node, or null. Every
		/// top-level tag is cast directly, so each must be a clsObjNodeType.
		/// </summary>
		public static TreeNode getBasePrjNode(
			TreeView			treeView1)
		{
			clsObjNodeType		nt;

			for (int	i = 0;i < treeView1.Nodes.Count;i ++)
			{
				nt = (clsObjNodeType) treeView1.Nodes[i].Tag;
				if (nt.type == enumObjNodeTypes.PRJ)
					return treeView1.Nodes[i];
			}
			return null;
		}

		/// <summary>
		/// Removes and returns the first placeholder child, or returns null when there is none.
		/// Only one placeholder is removed even if several exist.
		/// </summary>
		public static TreeNode RemoveNodeToBeLoaded(
			TreeNodeCollection	nodeParent)
		{
			TreeNode			newNode = null;
			clsObjNodeType		objType;

			for (int i=0;i<nodeParent.Count;i++)
			{
				objType = nodeParent[i].Tag as clsObjNodeType;
				if (objType != null && objType.type == enumObjNodeTypes.TOBELOADED)
				{
					newNode = nodeParent[i];
					nodeParent.RemoveAt(i);
					break;
				}
			}
			return newNode;
		}

		/// <summary>
		/// Adds a placeholder captioned loading whose tag carries the parent's data, usage, image
		/// manager, creation type and event flag, so it holds the same context as the node that
		/// owns it.
		/// </summary>
		public static void AddNodeToBeLoaded(
			TreeNodeCollection	nodeParent,
			clsObjNodeType		parentType)
		{
			clsObjNodeType	objType = new clsObjNodeType();

			objType.creationType = parentType.creationType;
			objType.imgMan = parentType.imgMan;
			objType.type = enumObjNodeTypes.TOBELOADED;
			objType.data = parentType.data;
			objType.dlgUsage = parentType.dlgUsage;
			objType.bIncludeEvent = parentType.bIncludeEvent;
			TreeNode			 node = new TreeNode("loading");
			node.Tag = objType;
			nodeParent.Add(node);
		}

		/// <summary>
		/// Adds a property list node for a control, a page or the application, with Property usage,
		/// PROPERTYLIST type, the control header as data, and a placeholder. The PROPERTYLIST
		/// branch of LoadNextLevel resolves the owner from that header's IDs. The icon falls back
		/// to the numeric PROPERTYLIST value.
		/// </summary>
		private static void AddNodePropertyList(
			TreeNodeCollection	nodeParent,
			clsControlHeader	objCtrlHeader)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.PROPERTYLIST;
			objType.data = objCtrlHeader;
			objType.dlgUsage = enumPageDlgSelect.Property;
			if (objCtrlHeader.objPageHeader != null)
			{
				objType.imgMan = objCtrlHeader.objPageHeader.imgMan;
				objType.creationType = objCtrlHeader.objPageHeader.creationType;
				if (objType.imgMan != null)
					objType.creationType = objType.imgMan.CreationType;
			}
				
			TreeNode			node = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objMsg, 31)); // Properties
			node.Tag = objType;
			node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Properties, (int) objType.type);
			node.SelectedImageIndex = node.ImageIndex;
			nodeParent.Add(node);

			AddNodeToBeLoaded(node.Nodes, objType);
		}

		/// <summary>
		/// Adds an event list node whose Event usage and control header data route its expansion to
		/// the Event branch of LoadNextLevel. It always includes events, and its icon falls back to
		/// the numeric EVENTLIST value.
		/// </summary>
		public static void AddNodeEventList(
			TreeNodeCollection	nodeParent,
			clsControlHeader	objCtrlHeader)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.EVENTLIST;
			objType.data = objCtrlHeader;
			if (objCtrlHeader.objPageHeader != null)
			{
				objType.imgMan = objCtrlHeader.objPageHeader.imgMan;
				objType.creationType = objCtrlHeader.objPageHeader.creationType;
				if (objType.imgMan != null)
					objType.creationType = objType.imgMan.CreationType;
			}
			objType.dlgUsage = enumPageDlgSelect.Event;
			objType.bIncludeEvent = true;

			TreeNode			node = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objUIForms, 61)); // Events
			node.Tag = objType;
			node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Events, (int) objType.type);
			node.SelectedImageIndex = node.ImageIndex;
			nodeParent.Add(node);

			AddNodeToBeLoaded(node.Nodes, objType);
		}

		/// <summary>
		/// Same as AddNodeEventList, but with Method usage, so expansion lists the owner's methods;
		/// the icon falls back to the numeric METHODLIST value.
		/// </summary>
		public static void AddNodeMethodList(
			TreeNodeCollection	nodeParent,
			clsControlHeader	objCtrlHeader)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.METHODLIST;
			objType.data = objCtrlHeader;
			if (objCtrlHeader.objPageHeader != null)
			{
				objType.imgMan = objCtrlHeader.objPageHeader.imgMan;
				objType.creationType = objCtrlHeader.objPageHeader.creationType;
				if (objType.imgMan != null)
					objType.creationType = objType.imgMan.CreationType;
			}
			objType.dlgUsage = enumPageDlgSelect.Method;
			objType.bIncludeEvent = true;

			TreeNode			node = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objUIForms, 60)); // Methods
			node.Tag = objType;
			node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Methods, (int) objType.type);
			node.SelectedImageIndex = node.ImageIndex;
			nodeParent.Add(node);
			AddNodeToBeLoaded(node.Nodes, objType);
		}

		/// <summary>
		/// Adds the application node and, as the flags request, its property list, event list,
		/// method list and a placeholder for its controls. All child headers share one page header
		/// with ID 0 and use control ID 0, which the LoadNextLevel branches read as the application
		/// itself.
		/// </summary>
		public static void AddAppNode(
			IImageListMan		im,
			TreeNodeCollection	ndParent,
			clsApp				objApp,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.APP;
			objType.data = objApp;
			objType.bIncludeEvent = bEvent;
			objType.objType = objApp.GetType();
			objType.imgMan = im;
			if (im != null)
				objType.creationType = im.CreationType;

			TreeNode			node = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objButtons, 31));
			node.Tag = objType;
			// Without an image manager, the icon index is the numeric APP value.
			if (im != null)
				node.ImageIndex = im.GetImageIndex(objApp);
			else
				node.ImageIndex = (int) objType.type;
			node.SelectedImageIndex = node.ImageIndex;

			clsPageHeader		pg = new clsPageHeader();

			pg.pageID = 0;
			pg.objTemplate = new clsPageTemplateHeader();
			pg.imgMan = objType.imgMan;
			pg.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, 30); // Application
			pg.includeEvent = bEvent;

			ndParent.Add(node);

			if (bProp)
			{
				objType.dlgUsage = enumPageDlgSelect.Property;
				clsControlHeader	ctrlHeader = new clsControlHeader();
				ctrlHeader.ControlID = 0;
				ctrlHeader.owner = objApp;
				ctrlHeader.sName = clsAppGlobals.objUIText.GetText(ep.objButtons, 30); // Application
				ctrlHeader.objPageHeader = pg;
				AddNodePropertyList(node.Nodes, ctrlHeader);
			}
			if (bEvent)
			{
				clsControlHeader	ctrlHeader = new clsControlHeader();
				ctrlHeader.ControlID = 0;
				ctrlHeader.owner = objApp;
				ctrlHeader.sName = clsAppGlobals.objUIText.GetText(ep.objUIForms, 61); // Events
				ctrlHeader.objPageHeader = pg;
				AddNodeEventList(node.Nodes, ctrlHeader);
				ctrlHeader = new clsControlHeader();
				ctrlHeader.ControlID = 0;
				ctrlHeader.owner = objApp;
				ctrlHeader.sName = clsAppGlobals.objUIText.GetText(ep.objUIForms, 60); // Methods
				ctrlHeader.objPageHeader = pg;
				AddNodeMethodList(node.Nodes, ctrlHeader);
			}
			if (bIncludeControls)
				AddNodeToBeLoaded(node.Nodes, objType);
			// The final usage decides what LoadNextLevel does on expansion: Property when
			// properties are shown, else Control when controls are included, else Page, which
			// loads nothing.
			if (bProp)
				objType.dlgUsage = enumPageDlgSelect.Property;
			else
			{
				if (bIncludeControls)
					objType.dlgUsage = enumPageDlgSelect.Control;
				else
					objType.dlgUsage = enumPageDlgSelect.Page;
			}
		}

		/// <summary>
		/// Rebuilds a tree view from scratch. With no restriction it shows the application and all
		/// projects. Restricted to the application, it shows only the application node, without
		/// controls. Restricted to a page, it shows that page; restricted to a control, it shows
		/// that control, either under a synthetic application page when it has no parent page or
		/// under its own page. The flags choose whether controls, property lists and event and
		/// method lists appear.
		/// </summary>
		public static void LoadPerformers(
			TreeView			treeView1,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent,
			IPerformer			restrictToOwner)
		{
			Control				c1, c2;

			// Walks up to the top-level control. If that control implements IImageListMan, it
			// supplies the icons and, through GetLibItem, the library item that switches every
			// loader to library data.
			c1 = treeView1.Parent;
			while (c1 != null)
			{
				c2 = c1.Parent;
				if (c2 == null)
					break;
				c1 = c2;
			}

			IImageListMan 		im = c1 as IImageListMan;
			LibItemData			objLib = null;

			if (im != null)
				objLib = im.GetLibItem();

			// BeginUpdate is paired with EndUpdate at the end of the method, so the tree redraws
			// once.
			treeView1.BeginUpdate();

			treeView1.Nodes.Clear();
			// The application node appears only with no restriction or when the restriction is the
			// application; its controls placeholder is added only when there is no restriction.
			if (restrictToOwner == null || restrictToOwner is clsApp)
			{
				if (objLib == null)
				{
					if (restrictToOwner == null)
						AddAppNode(im, treeView1.Nodes, frmMain.objApp, bIncludeControls, bProp, bEvent);
					else
						AddAppNode(im, treeView1.Nodes, frmMain.objApp, false, bProp, bEvent);
				}
				else
				{
					if (restrictToOwner == null)
						AddAppNode(im, treeView1.Nodes, (clsApp) objLib.objApp, bIncludeControls, bProp, bEvent);
					else
						AddAppNode(im, treeView1.Nodes, (clsApp) objLib.objApp, false, bProp, bEvent);
				}
			}

			if (restrictToOwner == null)
			{
				loadAllProjects(
					im,
					treeView1.Nodes,
					true,
					true,
					bIncludeControls,
					bProp,
					bEvent);
			}
			else if (!(restrictToOwner is clsApp))
			{
				EPForm			p = null;

				if (restrictToOwner is EPForm)
					p = (EPForm) restrictToOwner;
				else if (restrictToOwner.ParentID == 0)
				{
					// A performer with ParentID 0 that is not a page is shown directly as a
					// control node under a synthetic application page header. It gets property,
					// event and method lists as the flags ask, but no placeholder for its own
					// children.
					clsPageHeader	pg = new clsPageHeader();

					pg.pageID = 0;
					pg.imgMan = im;
					pg.includeEvent = bEvent;
					pg.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, 30); // Application
					clsControlHeader	ctrlHeader = new clsControlHeader();
					ctrlHeader.objPageHeader = pg;
					ctrlHeader.ControlID = restrictToOwner.ID;
					ctrlHeader.owner = restrictToOwner;
					ctrlHeader.sName = restrictToOwner.InstanceName;
					ctrlHeader.sType = restrictToOwner.StaticTypeName;
					ctrlHeader.sClassName = restrictToOwner.GetType().FullName;

					clsObjNodeType	objType = new clsObjNodeType();
					objType.type = enumObjNodeTypes.CONTROL;
					objType.data = ctrlHeader;
					objType.imgMan = pg.imgMan;
					if (objType.imgMan != null)
						objType.creationType = objType.imgMan.CreationType;
					objType.objType = restrictToOwner.GetType();

					int				ndx = 0;
					TreeNode		node = new TreeNode(
						ctrlHeader.sName + " - " + ctrlHeader.sType);
		
					node.Tag = objType;
					if (pg.imgMan != null)
						ndx = pg.imgMan.GetImageIndex(restrictToOwner);
					node.ImageIndex = ndx;
					node.SelectedImageIndex = ndx;
					AddSubNodeSorted(treeView1.Nodes, node);

					if (bProp)
					{
						objType.dlgUsage = enumPageDlgSelect.Property;
						AddNodePropertyList(node.Nodes, ctrlHeader);
					}
					else
						objType.dlgUsage = enumPageDlgSelect.Control;
					objType.bIncludeEvent = bEvent;

					if (bEvent)
					{
						AddNodeEventList(node.Nodes, ctrlHeader);
						AddNodeMethodList(node.Nodes, ctrlHeader);
					}
				}
				else
				{
					// Otherwise the owning page is found by the performer's ParentID; if it cannot
					// be found, an exception is thrown.
					p = frmMain.objMainForm.findPerformer(restrictToOwner.ParentID, 0, true, false) as EPForm;
					if (p == null)
						throw new Exception("page not found for object " + restrictToOwner.InstanceName);
				}
				// Builds a page header from the page form, taking the project ID and template name
				// from the project by template ID. It then shows either the page itself or just
				// the restricting control under that page header.
				if (restrictToOwner.ParentID != 0 || restrictToOwner is EPForm)
				{
					clsPageTemplateHeader	pageTemplate = new clsPageTemplateHeader();
					pageTemplate.pageTemplateID = p.PageTemplateID;
					pageTemplate.PrjID = frmMain.objMainForm.objPrj.GetPrjIDByPageTemplateID(
						pageTemplate.pageTemplateID,
						out pageTemplate.pageName);

					clsPageHeader		pageHeader = new clsPageHeader();

					pageHeader.objTemplate = pageTemplate;
					pageHeader.pageID = p.ID;
					pageHeader.pageName = p.InstanceName;
					pageHeader.imgMan = im;
					pageHeader.includeEvent = bEvent;
					if (restrictToOwner is EPForm)
						AddNodePage(treeView1.Nodes, pageHeader, false, bProp, bEvent);
					else
						loadSubPerformer(
							treeView1.Nodes,
							pageHeader,
							restrictToOwner,
							bProp,
							bEvent,
							null);
				}
			}
			treeView1.EndUpdate();
		}

		/// <summary>
		/// Visits nodes depth first in pre-order: fn sees each node before its children.
		/// </summary>
		public static void ProcessAllNodes(
			TreeNodeCollection	nodeParent,
			fnProcessNode		fn)
		{
			for (int	i = 0; i < nodeParent.Count; i++)
			{
				fn(nodeParent[i]);
				if (nodeParent[i].Nodes.Count > 0)
					ProcessAllNodes(nodeParent[i].Nodes, fn);
			}
		}

		/// <summary>
		/// With a library item, the single project is synthesized from the item's ID and name;
		/// otherwise the project with ID 1 is read from the project database. A null project adds
		/// nothing.
		/// </summary>
		public static void loadAllProjects(
			IImageListMan		im,
			TreeNodeCollection	nodeParent,
			bool				bIncludePageTemplate,
			bool				bIncludePageInstance,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent)
		{
			clsPrj				prj = null;
			LibItemData			objLib = null;
	
			if (im != null)
				objLib = im.GetLibItem();
			if (objLib != null)
			{
				prj = new clsPrj();
				prj.nPrjID = objLib.ItemID;
				prj.sPrjName = objLib.ItemName;
			}
			else
				prj = frmMain.objMainForm.objPrj.readPrj(1);
			if (prj != null)
				loadPrj(
					im,
					nodeParent,
					prj,
					bIncludePageTemplate,
					bIncludePageInstance,
					bIncludeControls,
					bProp,
					bEvent);
		}

		/// <summary>
		/// Adds a project node captioned with the localized project text, a dash and the project
		/// name. Its icon falls back to the numeric PRJ value when no image manager is given.
		/// </summary>
		public static TreeNode AddPrjNode(
			IImageListMan		im,
			TreeNodeCollection	nodeParent,
			clsPrj				objPrj,
			bool				bEvent)
		{
			TreeNode			node;
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.PRJ;
			objType.data = objPrj;
			objType.imgMan = im;
			if (im != null)
				objType.creationType = im.CreationType;
			objType.objType = objPrj.GetType();
			objType.bIncludeEvent = bEvent;

			node = new TreeNode(
				clsAppGlobals.objUIText.GetText(frmMain.objUIMenu, 16) // Project
				+ " - " + objPrj.sPrjName);
			node.Tag = objType;
			node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Project, (int) objType.type);
			node.SelectedImageIndex = node.ImageIndex;
			nodeParent.Add(node);
			return	node;
		}

		/// <summary>
		/// Adds a project node and, recursively, its sub-projects. Usage is taken from the first
		/// flag set, in the order properties, controls, page instances, page templates, otherwise
		/// project.
		/// </summary>
		public static void loadPrj(
			IImageListMan		im,
			TreeNodeCollection	nodeParent,
			clsPrj				objPrj,
			bool				bIncludePageTemplates,
			bool				bIncludePageInstance,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent)
		{
			clsObjNodeType		objType;
			TreeNode			nodePrj = AddPrjNode(
				im,
				nodeParent,
				objPrj,
				bEvent);

			objType = (clsObjNodeType) nodePrj.Tag;
			objType.imgMan = im;
			LibItemData			objLib = null;
	
			if (im != null)
				objLib = im.GetLibItem();
			if (bProp)
				objType.dlgUsage = enumPageDlgSelect.Property;
			else if (bIncludeControls)
				objType.dlgUsage = enumPageDlgSelect.Control;
			else if (bIncludePageInstance)
				objType.dlgUsage = enumPageDlgSelect.Page;
			else if (bIncludePageTemplates)
				objType.dlgUsage = enumPageDlgSelect.PageTemplate;
			else
				objType.dlgUsage = enumPageDlgSelect.Project;
			objType.bIncludeEvent = bEvent;

			// Page templates are built eagerly, so the project tag is marked as loaded. From here
			// on, objType refers to the new template-list tag, whose usage stays at its default.
			if (bIncludePageTemplates)
			{
				objType.nextLevelLoaded = true;

				// page templates
				TreeNode	nodePageTemplates = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objMsg, 97));

				objType = new clsObjNodeType();
				objType.imgMan = im;
				if (im != null)
					objType.creationType = im.CreationType;
				objType.type = enumObjNodeTypes.PAGETEMPLATELIST;
				objType.data = objPrj;
				objType.objType = objPrj.GetType();
				objType.bIncludeEvent = bEvent;

				nodePageTemplates.Tag = objType;
				nodePageTemplates.ImageIndex = objType.GetIconIndex(enumProjectIcons.PageTemplates, (int) objType.type);
				nodePageTemplates.SelectedImageIndex = nodePageTemplates.ImageIndex;
				nodePrj.Nodes.Add(nodePageTemplates);
				loadPageTemplates(
					im,
					nodePageTemplates.Nodes,
					objPrj,
					bIncludePageInstance,
					bIncludeControls,
					bProp,
					bEvent);
			}
			
			// Sub-projects exist only in project data, so with a library item the recursion stops
			// here. Each child project repeats the same flags, and the reader is closed after the
			// loop.
			if (objLib == null)
			{
				// sub project
				clsRec				rec = frmMain.objMainForm.objPrj.readSubPrjs(objPrj.nPrjID);
				clsPrj				childPRJ;

				while (rec.dr.Read())
				{
					childPRJ = clsPrjDB.readPrj(rec);
					loadPrj(
						im,
						nodePrj.Nodes,
						childPRJ,
						bIncludePageTemplates,
						bIncludePageInstance,
						bIncludeControls,
						bProp,
						bEvent);
				}
				rec.Close();
			}
		}

		/// <summary>
		/// Adds page-template nodes from one of three sources: the project's rows for the project,
		/// the library item's single control holder when its ItemType is 0, or each EPForm among
		/// the library's performers. An empty or missing name becomes localized text 32 followed by
		/// the template ID; for example, ID 7 gives that text plus " 7".
		/// </summary>
		public static void loadPageTemplates(
			IImageListMan		im,
			TreeNodeCollection	nodeParent,
			clsPrj				objPrj,
			bool				bIncludePageInstance,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent)
		{
			clsPageTemplateHeader	pageTemplate;
			LibItemData				objLib = null;
	
			if (im != null)
				objLib = im.GetLibItem();

			// page template
			if (objLib == null)
			{
				clsRec				rec = frmMain.objMainForm.objPrj.readPageTemplatesForPrj(objPrj.nPrjID);

				while (rec.dr.Read())
				{
					// A bad name alone is swallowed by the inner catch and replaced by the
					// fallback name; any other exception while handling a row skips just that row.
					try
					{
						pageTemplate = new clsPageTemplateHeader();
						pageTemplate.pageName = "";
						pageTemplate.pageTemplateID = (int) rec.dr[0];
						pageTemplate.PrjID = objPrj.nPrjID;
						try
						{
							pageTemplate.pageName = (string) rec.dr[1];
						}
						catch (Exception)
						{
						}
						if (pageTemplate.pageName == null)
							pageTemplate.pageName = "";
						if (pageTemplate.pageName.Length == 0)
							pageTemplate.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, 32) // Stencil
								+ " " + pageTemplate.pageTemplateID.ToString();
						AddNodePageTemplate(
							im,
							nodeParent,
							pageTemplate,
							bIncludePageInstance,
							bIncludeControls,
							bProp,
							bEvent);
					}
					catch {}
				}
				rec.Close();
			}
			else if (objLib.ItemType == 0)
			{
				pageTemplate = new clsPageTemplateHeader();
				pageTemplate.pageTemplateID = objLib.ControlHolder.PageTemplateID;
				pageTemplate.PrjID = objPrj.nPrjID;
				pageTemplate.page = objLib.ControlHolder;
				pageTemplate.pageName = objLib.ControlHolder.PageTemplateName;
				if (pageTemplate.pageName == null)
					pageTemplate.pageName = "";
				if (pageTemplate.pageName.Length == 0)
					pageTemplate.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, 32) // Stencil
						+ " " + pageTemplate.pageTemplateID.ToString();
				AddNodePageTemplate(
					im,
					nodeParent,
					pageTemplate,
					bIncludePageInstance,
					bIncludeControls,
					bProp,
					bEvent);
			}
			else if (objLib.Performers != null)
			{
				// designer performers
				for (int	i = 0; i < objLib.Performers.Length; i++)
					if (objLib.Performers[i] is EPForm)
					{
						EPForm	p = (EPForm) objLib.Performers[i];

						pageTemplate = new clsPageTemplateHeader();
						pageTemplate.pageTemplateID = p.PageTemplateID;
						pageTemplate.PrjID = objPrj.nPrjID;
						pageTemplate.pageName = p.PageTemplateName;
						pageTemplate.page = p;
						if (pageTemplate.pageName == null)
							pageTemplate.pageName = "";
						if (pageTemplate.pageName.Length == 0)
							pageTemplate.pageName = clsAppGlobals.objUIText.GetText(ep.objButtons, 32) // Stencil
								+ " " + pageTemplate.pageTemplateID.ToString();
						AddNodePageTemplate(
							im,
							nodeParent,
							pageTemplate,
							bIncludePageInstance,
							bIncludeControls,
							bProp,
							bEvent);
					}
			}
		}

		/// <summary>
		/// Adds one page-template node, refreshing its name from the open design copy of the
		/// template when there is one. Usage follows the flags in the order properties, controls,
		/// page instances, otherwise page template. When page instances are requested, they are
		/// loaded at once and the tag is marked as loaded.
		/// </summary>
		public static void AddNodePageTemplate(
			IImageListMan			im,
			TreeNodeCollection		nodeParent,
			clsPageTemplateHeader	objPageTemplate,
			bool					bIncludePageInstance,
			bool					bIncludeControls,
			bool					bProp,
			bool					bEvent)
		{
			clsObjNodeType			objType = new clsObjNodeType();

			objType.imgMan = im;
			if (im != null)
				objType.creationType = im.CreationType;

			objType.type = enumObjNodeTypes.PAGETEMPLATE;
			objType.data = objPageTemplate;
			objType.objType = objPageTemplate.GetType();
			objType.bIncludeEvent = bEvent;

			TreeNode				node;
			LibItemData				objLib = null;
			EPForm					p = null;
	
			if (im != null)
				objLib = im.GetLibItem();
			if (objLib == null)
				p = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(objPageTemplate.pageTemplateID);
			else
				p = objLib.FindPageTemplateInDesign(objPageTemplate.pageTemplateID);
			if (p != null)
				objPageTemplate.pageName = p.PageTemplateName;
			
			node = new TreeNode(
				clsAppGlobals.objUIText.GetText(ep.objMsg, 38)
				+ " - " + objPageTemplate.pageName);
			node.Tag = objType;
			node.ImageIndex = objType.GetIconIndex(enumProjectIcons.PageTemplate, (int) objType.type);
			node.SelectedImageIndex = node.ImageIndex;
			nodeParent.Add(node);
			if (bProp)
				objType.dlgUsage = enumPageDlgSelect.Property;
			else if (bIncludeControls)
				objType.dlgUsage = enumPageDlgSelect.Control;
			else if (bIncludePageInstance)
				objType.dlgUsage = enumPageDlgSelect.Page;
			else
				objType.dlgUsage = enumPageDlgSelect.PageTemplate;

			if (bIncludePageInstance)
			{
				objType.nextLevelLoaded = true;
				loadPages(
					im,
					node.Nodes,
					objPageTemplate,
					bIncludeControls,
					bProp,
					bEvent);
			}
		}

		/// <summary>
		/// Adds page nodes for one template: every page row for the template from the project, the
		/// control holder alone when the library's ItemType is 0, or the first library EPForm with
		/// a matching template ID. The library paths also cache that form on the shared template
		/// header, which AddNodePage uses for the icon and loadControls uses for the control list.
		/// </summary>
		public static void loadPages(
			IImageListMan		im,
			TreeNodeCollection	nodeParent,
			clsPageTemplateHeader	pageTemplate,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent)
		{
			clsPageHeader		totblPage;
			LibItemData			objLib = null;
	
			if (im != null)
				objLib = im.GetLibItem();
			if (objLib == null)
			{
				clsRec				rec = frmMain.objMainForm.objPrj.readPageInstances(
					pageTemplate.pageTemplateID);
				clsPageHeader		page;

				while (rec.dr.Read())
				{
					page = new clsPageHeader();
					page.objTemplate = pageTemplate;
					page.pageID = (int) rec.dr[0];
					page.pageName = (string) rec.dr[1];
					page.imgMan = im;
					page.includeEvent = bEvent;
					AddNodePage(
						nodeParent,
						page,
						bIncludeControls,
						bProp,
						bEvent);
				}
				rec.Close();
			}
			else if (objLib.ItemType == 0)
			{
				totblPage = new clsPageHeader();
				totblPage.objTemplate = pageTemplate;
				totblPage.pageID = objLib.ControlHolder.ID;
				totblPage.pageName = objLib.ControlHolder.InstanceName;
				totblPage.imgMan = im;
				totblPage.objTemplate.page = objLib.ControlHolder;
				AddNodePage(
					nodeParent,
					totblPage,
					bIncludeControls,
					bProp,
					bEvent);
			}
			else if (objLib.Performers != null)
			{
				for (int	i = 0; i < objLib.Performers.Length; i++)
					if (objLib.Performers[i] is EPForm)
					{
						EPForm		p = (EPForm) objLib.Performers[i];

						if (p.PageTemplateID == pageTemplate.pageTemplateID)
						{
							totblPage = new clsPageHeader();
							totblPage.objTemplate = pageTemplate;
							totblPage.pageID = p.ID;
							totblPage.pageName = p.InstanceName;
							totblPage.imgMan = im;
							totblPage.objTemplate.page = p;
							AddNodePage(
								nodeParent,
								totblPage,
								bIncludeControls,
								bProp,
								bEvent);
							break;
						}
					}
			}
		}

		/// <summary>
		/// Adds one page node with the requested property, event and method lists and a placeholder
		/// for its controls. The child headers use control ID 0, which the PROPERTYLIST, Event and
		/// Method branches read as the page itself.
		/// </summary>
		public static void AddNodePage(
			TreeNodeCollection	nodeParent,
			clsPageHeader		objPageHeader,
			bool				bIncludeControls,
			bool				bProp,
			bool				bEvent)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.imgMan = objPageHeader.imgMan;
			objType.creationType = objPageHeader.creationType;
			if (objType.imgMan != null)
				objType.creationType = objType.imgMan.CreationType;

			objType.type = enumObjNodeTypes.PAGE;
			objType.data = objPageHeader;
			objType.objType = typeof(EPForm);
			objType.bIncludeEvent = bEvent;
			TreeNode			node = new TreeNode(
				clsAppGlobals.objUIText.GetText(ep.objButtons, 32) // Stencil
				+ " - " + objPageHeader.pageName);
			node.Tag = objType;
			// Index 0 doubles as "not yet set". It is replaced by the page form's image only when
			// the image manager allows custom icons and the template's page is cached. An index
			// still 0 afterwards, including a real 0 from GetImageIndex, falls back to the numeric
			// PAGE value.
			node.ImageIndex = 0;
			if (objPageHeader.imgMan != null && !objPageHeader.imgMan.UseDefaultIcon)
				if (objPageHeader.objTemplate != null)
					if (objPageHeader.objTemplate.page != null)
					{
						node.ImageIndex = objPageHeader.imgMan.GetImageIndex(
							objPageHeader.objTemplate.page);
						node.SelectedImageIndex = node.ImageIndex;
					}
			if (node.ImageIndex == 0)
			{
				node.ImageIndex = ((int) objType.type);
				node.SelectedImageIndex = ((int) objType.type);
			}
			nodeParent.Add(node);

			// Property usage takes precedence over Control. With both flags on, expansion runs the
			// PAGE case of the Property branch, which lists controls with property lists.
			if (bProp)
			{
				objType.dlgUsage = enumPageDlgSelect.Property;
				clsControlHeader	ctrlHeader = new clsControlHeader();
				ctrlHeader.ControlID = 0;
				ctrlHeader.objPageHeader = objPageHeader;
				AddNodePropertyList(node.Nodes, ctrlHeader);
			}
			else if (bIncludeControls)
				objType.dlgUsage = enumPageDlgSelect.Control;
			else
				objType.dlgUsage = enumPageDlgSelect.Page;
			if (bEvent)
			{
				clsControlHeader	ctrlHeader = new clsControlHeader();
				ctrlHeader.ControlID = 0;
				ctrlHeader.objPageHeader = objPageHeader;
				AddNodeEventList(node.Nodes, ctrlHeader);
				ctrlHeader = new clsControlHeader();
				ctrlHeader.ControlID = 0;
				ctrlHeader.objPageHeader = objPageHeader;
				AddNodeMethodList(node.Nodes, ctrlHeader);
			}
			if (bIncludeControls)
				AddNodeToBeLoaded(node.Nodes, objType);
		}


		/// <summary>
		/// Adds one node for a performer, sorted among its siblings, with property, event and
		/// method lists as requested, and returns it; a null performer adds nothing and returns
		/// null. objPropHeader is set when the performer is the value of a property, which switches
		/// the icon to the property-performer image, read-only or writable.
		/// </summary>
		public static TreeNode loadSubPerformer(
			TreeNodeCollection	nodeParent,
			clsPageHeader		PageHeader,
			IPerformer			p,
			bool				bProp,
			bool				bEvent,
			clsPropheader		objPropHeader)
		{
			if (p == null)
				return null;
			int					ndx = 0;

			clsControlHeader	ctrlHeader = new clsControlHeader();
			ctrlHeader.objPageHeader = PageHeader;
			ctrlHeader.owner = p;
			ctrlHeader.objPropHeader = objPropHeader;
			// Pages and the application get control ID 0, so the PROPERTYLIST, Event and Method
			// branches treat them at page or application level; other performers use their own ID.
			if (p is EPForm || p is clsApp)
				ctrlHeader.ControlID = 0;
			else
				ctrlHeader.ControlID = p.ID;
			ctrlHeader.sName = p.InstanceName;
			ctrlHeader.sType = p.StaticTypeName;
			ctrlHeader.sClassName = p.GetType().FullName;

			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.CONTROL;
			objType.data = ctrlHeader;
			objType.imgMan = PageHeader.imgMan;
			objType.creationType = PageHeader.creationType;
			if (objType.imgMan != null)
				objType.creationType = objType.imgMan.CreationType;
			objType.objType = p.GetType();
			objType.creationType = PageHeader.creationType;

			TreeNode			node = new TreeNode(
				ctrlHeader.sName + " - " + ctrlHeader.sType);

			node.Tag = objType;
			if (ctrlHeader.objPropHeader != null)
			{
				if (PageHeader.imgMan != null)
				{
					if (ctrlHeader.objPropHeader.ReadOnly)
						ndx = PageHeader.imgMan.StandardImage(enumProjectIcons.Property_performer_readOnly);
					else
						ndx = PageHeader.imgMan.StandardImage(enumProjectIcons.Property_performer);
				}
			}
			else if (PageHeader.imgMan != null)
				ndx = PageHeader.imgMan.GetImageIndex(p);
			node.ImageIndex = ndx;
			node.SelectedImageIndex = ndx;
			AddSubNodeSorted(nodeParent, node);

			if (bProp)
			{
				objType.dlgUsage = enumPageDlgSelect.Property;
				AddNodePropertyList(node.Nodes, ctrlHeader);
			}
			else
				objType.dlgUsage = enumPageDlgSelect.Control;
			objType.bIncludeEvent = bEvent;

			if (bEvent)
			{
				AddNodeEventList(node.Nodes, ctrlHeader);
				AddNodeMethodList(node.Nodes, ctrlHeader);
			}
			// Only an IPerformerParent that is not a Performer gets a placeholder; its items are
			// what the CONTROL cases of LoadNextLevel list.
			IPerformerParent	parent = p as IPerformerParent;

			if (parent != null
				&& !(parent is Performer))
			{
				clsObjNodeType	type = new clsObjNodeType();

				type.type = enumObjNodeTypes.TOBELOADED;
				type.bIncludeEvent = bEvent;
				type.data = ctrlHeader;
				type.dlgUsage = objType.dlgUsage;
				type.imgMan = PageHeader.imgMan;
				type.creationType = PageHeader.creationType;
				if (type.imgMan != null)
					type.creationType = type.imgMan.CreationType;
				type.objType = objType.objType;
				AddNodeToBeLoaded(node.Nodes, type);
			}

			return	node;
		}

		/// <summary>
		/// Adds a node for a WinForms control that is a performer, then recurses into its child
		/// controls that are performers. With a type filter tp, a control is kept if it has child
		/// controls, so matching descendants stay reachable, or if its type implements the
		/// interface tp or equals or derives from the class tp. Example: with a filter, a childless
		/// control of another type is skipped, while a container holding it is still shown.
		/// </summary>
		public static void loadControls(
			TreeNodeCollection	nodeParent,
			clsPageHeader		PageHeader,
			Control				ctrl,
			bool				bProp,
			bool				bEvent,
			Type				tp)
		{
			TreeNode			node;
			IPerformer			p = ctrl as IPerformer;

			if (p == null)
				return;

			bool				include = (tp == null);
			int					n = ctrl.Controls.Count;

			if (n > 0)
				include = true;
			if (tp != null && !include)
			{
				System.Type tp1 = p.GetType();

				if (tp.IsInterface)
				{
					// GetInterface is given tp's full name, as returned by ToString.
					if (tp1.GetInterface(tp.ToString()) != null)
						include = true;
				}
				else if (tp.Equals(tp1) || tp1.IsSubclassOf(tp))
					include = true;
			}
			if (include)
			{
				node = loadSubPerformer(
					nodeParent,
					PageHeader,
					p,
					bProp,
					bEvent,
					null);
				for (int	i = 0; i < n; i++)
					if (ctrl.Controls[i] != null)
						if (ctrl.Controls[i] is IPerformer)
							loadControls(
								node.Nodes,
								PageHeader,
								ctrl.Controls[i],
								bProp,
								bEvent,
								tp);
			}
		}

		/// <summary>
		/// Lists a page's performers from three collections: its WinForms controls, its Children
		/// array and its drawing list, all filtered by tp in the same way. When no page form is
		/// available, as for the application with page ID 0, the application's own controls are
		/// listed instead, taken from the library item's application when there is one.
		/// </summary>
		public static void loadControls(
			TreeNodeCollection	nodeParent,
			clsPageHeader		PageHeader,
			bool				bProp,
			bool				bEvent,
			Type				tp)
		{
			TreeNode			node;
			IPerformer			d = null;
			EPForm				p = null;

			if (PageHeader.objTemplate != null)
				p = PageHeader.objTemplate.page;
			// Without a cached page, a nonzero page ID is resolved from the design copy of the
			// template or, failing that, through OpenShowPage on the main form.
			if (p == null)
			{
				if (PageHeader.pageID != 0)
				{
					p = frmMain.objMainForm.objPageRing.FindPageTemplateInDesign(
						PageHeader.objTemplate.pageTemplateID);
					if (p == null)
						p = frmMain.objMainForm.OpenShowPage(PageHeader.pageID, false);
				}
			}
			if (p != null)
			{
				int		i;

				for (i = 0; i < p.Controls.Count; i++)
				{
					// A failure in one control is reported with NotifyException, and the loop
					// continues with the next control.
					try
					{
						loadControls(
							nodeParent,
							PageHeader,
							p.Controls[i],
							bProp,
							bEvent,
							tp);
					}
					catch (Exception e)
					{
						clsAppGlobals.NotifyException(p, e);
					}
				}

				if (p.Children != null)
				{
					for (i = 0; i < p.Children.Length; i++)
					{
						// A failure in a child or a drawing is swallowed silently, skipping just
						// that entry.
						try
						{
							d = p.Children[i];
							bool	include = true;

							if (tp != null)
							{
								System.Type tp1 = d.GetType();

								if (tp.IsInterface)
								{
									if (tp1.GetInterface(tp.ToString()) == null)
										include = false;
								}
								else if (!tp.Equals(tp1) && !tp1.IsSubclassOf(tp))
									include = false;
							}
							if (include)
							{
								loadSubPerformer(
									nodeParent,
									PageHeader,
									d,
									bProp,
									bEvent,
									null);
							}
						}
						catch
						{
						}
					}
				}

				clsDrawingList		drawings = p.GetDrawings();

				if (drawings != null)
				{
					// Drawings are walked through First and Next until null. A shape that is not a
					// performer gives null, which loadSubPerformer ignores when there is no filter
					// and which the catch skips when there is one.
					object		shape = drawings.First;

					while (shape != null)
					{
						try
						{
							d = shape as IPerformer;
							bool			include = true;

							if (tp != null)
							{
								System.Type tp1 = d.GetType();

								if (tp.IsInterface)
								{
									if (tp1.GetInterface(tp.ToString()) == null)
										include = false;
								}
								else if (!tp.Equals(tp1) && !tp1.IsSubclassOf(tp))
									include = false;
							}
							if (include)
							{
								loadSubPerformer(
									nodeParent,
									PageHeader,
									d,
									bProp,
									bEvent,
									null);
							}
						}
						catch
						{
						}
						shape = drawings.Next;
					}
				}
			}
			else
			{
				// at runtime, load all controls from app object
				clsApp	objApp = frmMain.objApp;

				if (PageHeader.imgMan != null)
				{
					LibItemData			lib = PageHeader.imgMan.GetLibItem();

					if (lib != null && lib.objApp != null)
						objApp = (clsApp) lib.objApp;
				}
				// Application controls are added here directly, without the type filter and
				// without placeholders for their children; a control that fails is skipped.
				for (int i = 0; i < objApp.ControlCount; i++)
				{
					try
					{
						int		ndx = 0;

						d = objApp.GetChild(i);
						clsControlHeader	ctrlHeader = new clsControlHeader();
						ctrlHeader.objPageHeader = PageHeader;
						ctrlHeader.ControlID = d.ID;
						ctrlHeader.owner = d;
						ctrlHeader.sName = d.InstanceName;
						ctrlHeader.sType = d.StaticTypeName;
						ctrlHeader.sClassName = d.GetType().FullName;

						clsObjNodeType	objType = new clsObjNodeType();

						objType.type = enumObjNodeTypes.CONTROL;
						objType.data = ctrlHeader;
						objType.imgMan = PageHeader.imgMan;
						objType.creationType = PageHeader.creationType;
						if (objType.imgMan != null)
							objType.creationType = objType.imgMan.CreationType;
						objType.objType = d.GetType();

						node = new TreeNode(
							ctrlHeader.sName + " - " + ctrlHeader.sType);
		
						node.Tag = objType;
						if (PageHeader.imgMan != null)
							ndx = PageHeader.imgMan.GetImageIndex(d);
						node.ImageIndex = ndx;
						node.SelectedImageIndex = ndx;
						AddSubNodeSorted(nodeParent, node);

						if (bProp)
						{
							objType.dlgUsage = enumPageDlgSelect.Property;
							AddNodePropertyList(node.Nodes, ctrlHeader);
						}
						else
							objType.dlgUsage = enumPageDlgSelect.Control;
						objType.bIncludeEvent = bEvent;

						if (bEvent)
						{
							AddNodeEventList(node.Nodes, ctrlHeader);
							AddNodeMethodList(node.Nodes, ctrlHeader);
						}
					}
					catch {}
				}
			}
			p = null;
		}

		/// <summary>
		/// Adds one node per property of p under nodeParent. When runtime read-only mode is on,
		/// runtime read-only properties are skipped. Child-performer properties become control
		/// nodes marked with the property header; other properties get an icon by kind, and
		/// multi-valued ones get a NodeProperties placeholder. The whole loop sits in one try, so
		/// an exception stops the remaining properties and is reported.
		/// </summary>
		public static void loadProperties(
			TreeNodeCollection	nodeParent,
			IProperties			p,
			clsControlHeader	objHeader)
		{
			try
			{
				for (int iC1 = 0;iC1 < p.Count;iC1 ++)
				{
					clsPropertyDesc		desc = p.GetDescObject(iC1);

					if (clsAppGlobals.bRuntimeReadOnlyProperty && desc.bRuntimeReadOnly)
						continue;

					clsObjNodeType		objType = new clsObjNodeType();
					clsPropheader		propHeader = new clsPropheader();

					propHeader.objControl = objHeader;
					propHeader.propIndex = iC1;
					propHeader.sName = p.GetPropertyName(iC1);
					propHeader.sDesc = p.GetPropertyDesc(iC1);
					// ReadOnly mirrors the runtime read-only flag whatever the mode, and owner is
					// set only when the property object is an IPropertyIndexer.
					propHeader.ReadOnly = p.GetDescObject(iC1).bRuntimeReadOnly;
					propHeader.owner = p.GetDescObject(iC1).objProperty as IPropertyIndexer;

					objType.type = enumObjNodeTypes.PROPERTY;
					objType.data = propHeader;
					if (objHeader.objPageHeader != null)
					{
						objType.imgMan = objHeader.objPageHeader.imgMan;
						objType.creationType = objHeader.objPageHeader.creationType;
						if (objType.imgMan != null)
							objType.creationType = objType.imgMan.CreationType;
					}
					objType.objType = desc.GetType();
					objType.dlgUsage = enumPageDlgSelect.Property;

					TreeNode		node = new TreeNode(
						propHeader.sName + " - " + propHeader.sDesc);
		
					node.Tag = objType;

					// The node built above is not added in this case. Instead, the child performer
					// is refreshed and shown by loadSubPerformer, with the property header passed
					// on.
					if (desc is PropChildPerformerDesc)
					{
						clsPageHeader	pageHeader = objHeader.objPageHeader;
						IPerformer		c = desc.objProperty.getCoreValue() as IPerformer;

						if (c is Performer)
						{
							Performer	cc = (Performer) c;

							cc.RefreshObject(false);
						}
						loadSubPerformer(
							nodeParent,
							pageHeader,
							c,
							true,
							objHeader.objPageHeader.includeEvent,
							propHeader);
					}
					else
					{
						nodeParent.Add(node);
						if (desc is PropMethodReturnsDesc)
						{
							node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Property_method, -1);
							node.SelectedImageIndex = node.ImageIndex;
						}
						else if (desc is PropEventParamsDesc)
						{
							node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Property_event, -1);
							node.SelectedImageIndex = node.ImageIndex;
						}
						else
						{
							// The read-only icon depends on the mode: bRuntimeReadOnly decides
							// when runtime read-only mode is on, and bReadOnly otherwise.
							if (clsAppGlobals.bRuntimeReadOnlyProperty && desc.bRuntimeReadOnly
								|| !clsAppGlobals.bRuntimeReadOnlyProperty && desc.bReadOnly)
								node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Property_Readonly, -1);
							else if (desc.objProperty.IsMultipleValued())
								node.ImageIndex = objType.GetIconIndex(enumProjectIcons.MultiPropList, -1);
							else
								node.ImageIndex = objType.GetIconIndex(enumProjectIcons.Property, -1);
							node.SelectedImageIndex = node.ImageIndex;
						}

						// Multi-valued properties get a NodeProperties placeholder seeded by Copy
						// from this property tag. LoadType keeps the original PROPERTY type, type
						// is switched to TOBELOADED, and nextLevelLoaded is false.
						if (desc.objProperty.IsMultipleValued())
						{
							IPropertyIndexer		ndx = desc.objProperty as IPropertyIndexer;
							NodeProperties			type = 
								new NodeProperties(
									ndx,
									propHeader,
									node);
							objType.Copy(type);
							TreeNode	newNode = new TreeNode("");
							newNode.Tag = type;
							type.nextLevelLoaded = false;
							type.LoadType = type.type;
							type.type = enumObjNodeTypes.TOBELOADED;
							node.Nodes.Add(newNode);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				clsAppGlobals.NotifyException(null, e);
			}
		}

		/// <summary>
		/// Removes the subtree bottom-up: children are deleted first, always taking index 0 until
		/// none remain, and then the node leaves its parent. A root node without a parent is
		/// emptied but stays in the view.
		/// </summary>
		public static void deleteNode(
			TreeNode	nd)
		{
			while (nd.Nodes.Count > 0)
				deleteNode(nd.Nodes[0]);
			if (nd.Parent != null)
				nd.Parent.Nodes.Remove(nd);
		}

		/// <summary>
		/// Adds a task-list or action-list root for a group. The caption is localized button text
		/// 33 for TASKLIST and menu text 36 otherwise, and the icon index is the numeric node type.
		/// </summary>
		public static void AddActNode(
			TreeNodeCollection	nodeParent,
			clsActionNode		objActNode,
			enumObjNodeTypes	tp)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = tp;
			objType.data = objActNode;
			TreeNode			node;

			if (tp == enumObjNodeTypes.TASKLIST)
				node = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objButtons, 33));
			else
				node = new TreeNode(clsAppGlobals.objUIText.GetText(frmMain.objUIMenu, 36));
			node.Tag = objType;
			node.ImageIndex = (int) objType.type;
			node.SelectedImageIndex = (int) objType.type;
			nodeParent.Add(node);
		}

		/// <summary>
		/// Adds an action-group node captioned with localized text 34, a dash and the group name,
		/// sorted among its sibling groups, and returns it.
		/// </summary>
		public static TreeNode AddGroupNode(
			TreeNodeCollection	nodeParent,
			clsActGroup			objActGroup)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.ACTIONGROUP;
			objType.data = objActGroup;
			TreeNode			node;

			node = new TreeNode(
				clsAppGlobals.objUIText.GetText(ep.objButtons, 34)
				+ " - " + objActGroup.GroupName);
			node.Tag = objType;
			node.ImageIndex = (int) objType.type;
			node.SelectedImageIndex = (int) objType.type;
			AddSubNodeSorted(nodeParent, node);
			return node;
		}

		/// <summary>
		/// Adds the roots for a group according to the selection: ACTIONLIST alone, TASKLIST alone,
		/// or TASKLIST followed by ACTIONLIST. Both roots share one clsActionNode holding the
		/// project and group IDs.
		/// </summary>
		public static void AddGroupTaskRoots(
			TreeNodeCollection	nodeParent,
			int					PrjID,
			int					GroupID,
			enumTaskSelect		dlgUsage)
		{
			clsActionNode		objActNode = new clsActionNode();

			objActNode.PrjID = PrjID;
			objActNode.GroupID = GroupID;
			if (dlgUsage == enumTaskSelect.onlyAction)
				AddActNode(nodeParent, objActNode, enumObjNodeTypes.ACTIONLIST);
			else if (dlgUsage == enumTaskSelect.onlyTask)
				AddActNode(nodeParent, objActNode, enumObjNodeTypes.TASKLIST);
			else
			{
				AddActNode(nodeParent, objActNode, enumObjNodeTypes.TASKLIST);
				AddActNode(nodeParent, objActNode, enumObjNodeTypes.ACTIONLIST);
			}
		}

		/// <summary>
		/// Group roots are added only while the list has fewer nodes than the roots added, so repeated calls do
		/// not add them twice; each sub-group recurses with the same project.
		/// </summary>
		public static void loadTasks(
			TreeNodeCollection	nodeParent,
			int					PrjID,
			int					GroupID,
			enumTaskSelect		dlgUsage)
		{
			// Example: AddRootActGroup adds both roots and then calls this method; with two nodes
			// already present the check fails, so no second pair is added.
			if (nodeParent.Count < (dlgUsage == enumTaskSelect.onlyAction || dlgUsage == enumTaskSelect.onlyTask ? 1 : 2))
				AddGroupTaskRoots(nodeParent, PrjID, GroupID, dlgUsage);

			clsActGroup			objGroup;
			TreeNode			nodeGroup;

			// Sub-groups are read by group ID only; PrjID just travels down to the roots of each
			// nested group.
			clsRec				rec = frmMain.objMainForm.objPrj.readSubGroups(GroupID);

			while (rec.dr.Read())
			{
				objGroup = new clsActGroup();
				objGroup.ParentID = clsADODB.safeRecInt32(rec.dr , 0);
				objGroup.GroupID = clsADODB.safeRecInt32(rec.dr , 1);
				objGroup.GroupName = clsADODB.safeRecString(rec.dr , 2);
				nodeGroup = AddGroupNode(nodeParent, objGroup);
				loadTasks(nodeGroup.Nodes, PrjID, objGroup.GroupID, dlgUsage);
			}
			rec.Close();
		}
	
		/// <summary>
		/// Fills the task explorer with a base project of ID 0 and its groups, then with the base
		/// project from the database, or the library item as a project, along with its groups and
		/// sub-projects. If the database has no base project row, only the ID 0 project is shown.
		/// </summary>
		public static void loadTaskExplorer(
			LibItemData			objLib,
			TreeNodeCollection	nodeParent,
			enumTaskSelect		dlgUsage)
		{
			TreeNode			nodePrj;
			clsPrj				prj;

			// base project

			prj = new clsPrj();
			prj.nPrjID = 0;
			prj.sPrjName = clsAppGlobals.objUIText.GetText(ep.objButtons, 35);
			nodePrj = AddPrjNode(null, nodeParent, prj, false);
			loadTasks(
				nodePrj.Nodes,
				0,
				0,
				dlgUsage);

			prj = null;
			if (objLib == null)
			{
				clsRec	rec = frmMain.objMainForm.objPrj.readBasePrj();
				if (rec.dr.Read())
				{
					prj = clsPrjDB.readPrj(rec);
					rec.Close();
				}
				else
				{
					rec.Close();
					return;
				}
			}
			else
			{
				prj = new clsPrj();
				prj.nPrjID = objLib.ItemID;
				prj.sPrjName = objLib.ItemName;
			}

			// sub projects

			if (prj != null)
			{
				nodePrj = AddPrjNode(
					null,
					nodeParent,
					prj,
					false);
				loadTasks(
					nodePrj.Nodes,
					prj.nPrjID,
					0,
					dlgUsage);

				loadPrjTask(nodePrj.Nodes, prj, dlgUsage);
			}
		}

		/// <summary>
		/// Adds a project node with its task groups and recurses into its sub-projects through
		/// loadPrjTask; the two methods call each other until a project has no sub-projects.
		/// </summary>
		public static void loadPrjTaskNodes(
			TreeNodeCollection	nodeParent,
			clsPrj				objCildPrj,
			enumTaskSelect		dlgUsage)
		{
			TreeNode			nodePrj;

			nodePrj = AddPrjNode(
				null,
				nodeParent,
				objCildPrj
				, false);
			loadTasks(
				nodePrj.Nodes,
				objCildPrj.nPrjID,
				0,
				dlgUsage);

			loadPrjTask(nodePrj.Nodes, objCildPrj, dlgUsage);
		}

		/// <summary>
		/// Reads the sub-projects of objPrj and adds each with loadPrjTaskNodes; the reader stays
		/// open while nested projects are read and is closed after the loop.
		/// </summary>
		public static void loadPrjTask(
			TreeNodeCollection	nodeParent,
			clsPrj				objPrj,
			enumTaskSelect		dlgUsage)
		{
			clsPrj				childPRJ;

			// sub projects
			clsRec				rec = frmMain.objMainForm.objPrj.readSubPrjs(objPrj.nPrjID);

			while (rec.dr.Read())
			{
				childPRJ = clsPrjDB.readPrj(rec);
				loadPrjTaskNodes(
					nodeParent,
					childPRJ,
					dlgUsage);
			}
			rec.Close();
		}

		/// <summary>
		/// Adds a new group to every project node at this level and, by recursing into each
		/// project's children, to every nested project. Each copy gets its task roots and the
		/// group's sub-groups for that project. Every tag at each visited level is cast directly,
		/// so all must be clsObjNodeType.
		/// </summary>
		public static void AddRootActGroup(
			TreeNodeCollection	nodeParent,
			clsActGroup			objGroup,
			enumTaskSelect		dlgUsage)
		{
			TreeNode			nodeAdd;
			clsObjNodeType		objType;
			clsPrj				objPrj;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					objPrj = (clsPrj) objType.data;
					nodeAdd = AddGroupNode(nodeParent[i].Nodes, objGroup);
					AddGroupTaskRoots(
						nodeAdd.Nodes,
						objPrj.nPrjID,
						objGroup.GroupID,
						dlgUsage);
					loadTasks(
						nodeAdd.Nodes,
						objPrj.nPrjID,
						objGroup.GroupID,
						dlgUsage);
					AddRootActGroup(nodeParent[i].Nodes, objGroup, dlgUsage);
				}
			}
		}

		/// <summary>
		/// Inserts a new group under its parent group in every project. Project nodes are always
		/// searched recursively with their own ID. Among group nodes at one level, the search stops
		/// after the first parent match, and groups that do not match are searched recursively.
		/// </summary>
		public static void AddSubActGroup(
			TreeNodeCollection	nodeParent,
			clsActGroup			objGroup,
			int					PrjID,
			enumTaskSelect		dlgUsage)
		{
			clsObjNodeType		objType;
			TreeNode			node, nodeAdd;
			clsPrj				objPrj;
			clsActGroup			grp;
			bool				bFound;

			bFound = false;
			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					objPrj = (clsPrj) objType.data;
					AddSubActGroup(nodeParent[i].Nodes, objGroup, objPrj.nPrjID, dlgUsage);
				}
				else if (!bFound)
				{
					if (objType.type == enumObjNodeTypes.ACTIONGROUP)
					{
						grp = (clsActGroup) objType.data;
						if (grp.GroupID == objGroup.ParentID)
						{
							nodeAdd = AddGroupNode(nodeParent[i].Nodes, objGroup);
							AddGroupTaskRoots(
								nodeAdd.Nodes,
								PrjID,
								objGroup.GroupID,
								dlgUsage);
							// The project whose tasks are loaded is the nearest ancestor project
							// node, while the roots above use the PrjID passed down the recursion.
							objPrj = null;
							for (node = nodeParent[i].Parent; node != null; node = node.Parent)
							{
								objType = (clsObjNodeType) node.Tag;
								if (objType.type == enumObjNodeTypes.PRJ)
								{
									objPrj = (clsPrj) objType.data;
									break;
								}
							}
							loadTasks(
								nodeAdd.Nodes,
								objPrj.nPrjID,
								objGroup.GroupID,
								dlgUsage);
							bFound = true;
						}
						else
							AddSubActGroup(nodeParent[i].Nodes, objGroup, PrjID, dlgUsage);
					}
				}
			}
		}

		/// <summary>
		/// Renames the matching group node in every project, recursing as AddSubActGroup does; the
		/// caption is rebuilt from localized text 34 and the new name.
		/// </summary>
		public static void ChangeGroupName(
			TreeNodeCollection	nodeParent,
			clsActGroup			objGroup,
			int					PrjID)
		{
			clsObjNodeType		objType;
			clsPrj				objPrj;
			clsActGroup			grp;
			bool				bFound = false;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					objPrj = (clsPrj) objType.data;
					ChangeGroupName(nodeParent[i].Nodes, objGroup, objPrj.nPrjID);
				}
				else if (!bFound)
				{
					if (objType.type == enumObjNodeTypes.ACTIONGROUP)
					{
						grp = (clsActGroup) objType.data;
						if (grp.GroupID == objGroup.GroupID)
						{
							nodeParent[i].Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 34)
								+ " - " + objGroup.GroupName;
							bFound = true;
						}
						else
							ChangeGroupName(nodeParent[i].Nodes, objGroup, PrjID);
					}
				}
			}
		}

		/// <summary>
		/// Removes the group node with GroupID from every project, searching projects and groups
		/// recursively; at one level, group handling stops after the first removal.
		/// </summary>
		public static void DeleteGroup(
			TreeNodeCollection	nodeParent,
			int					GroupID,
			int					PrjID)
		{
			clsObjNodeType		objType;
			clsPrj				objPrj;
			clsActGroup			grp;
			bool				bFound = false;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					objPrj = (clsPrj) objType.data;
					DeleteGroup(nodeParent[i].Nodes, GroupID, objPrj.nPrjID);
				}
				else if (!bFound)
				{
					if (objType.type == enumObjNodeTypes.ACTIONGROUP)
					{
						grp = (clsActGroup) objType.data;
						if (grp.GroupID == GroupID)
						{
							nodeParent[i].Remove();
							bFound = true;
						}
						else
							DeleteGroup(nodeParent[i].Nodes, GroupID, PrjID);
					}
				}
			}
		}

		/// <summary>
		/// Returns the previous sibling, or the parent when the node is first among its siblings;
		/// it returns null only for the first top-level node.
		/// </summary>
		public static TreeNode FindInvisibleNodeUp(
			TreeNode	nd0)
		{
			if (nd0.PrevNode != null)
				return nd0.PrevNode;
			return	nd0.Parent;
		}

		/// <summary>
		/// Searches depth first for the first child that is not visible, descending only into
		/// visible children; returns null when every node below nd0 is visible.
		/// </summary>
		public static TreeNode FindNextInvisibleNode(
			TreeNode	nd0)
		{
			TreeNode		nd = null;

			for (int i = 0; i < nd0.Nodes.Count; i++)
			{
				if (nd0.Nodes[i].IsVisible)
				{
					nd = FindNextInvisibleNode(nd0.Nodes[i]);
					if (nd != null)
						break;
				}
				else
				{
					nd = nd0.Nodes[i];
					break;
				}
			}
			return	nd;
		}

		/// <summary>
		/// Returns the node after nd0 in pre-order, after first expanding nd0: its first child,
		/// else its next sibling, else the next sibling of the nearest ancestor that has one.
		/// Returns null when nd0 is null or is the last node.
		/// </summary>
		public static TreeNode FindInvisibleNodeDn(
			TreeNode	nd0)
		{
			if (nd0 != null)
			{
				nd0.Expand();
				TreeNode		nd1 = nd0.FirstNode;

				if (nd1 != null)
					return nd1;
				nd1 = nd0.NextNode;
				if (nd1 != null)
					return nd1;
				while (nd0 != null)
				{
					nd0 = nd0.Parent;
					if (nd0 != null)
					{
						nd1 = nd0.NextNode;
						if (nd1 != null)
							return nd1;
					}
				}
			}
			return	null;
		}

		/// <summary>
		/// Finds a project by ID, searching recursively only through project nodes, and updates
		/// both the project's name and the node caption; returns whether the project was found.
		/// </summary>
		public static bool changePrjname(
			TreeNodeCollection	nodeParent,
			int					PrjID,
			string				newName)
		{
			bool				bFound = false;
			clsObjNodeType		objType;
			clsPrj		prj;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					prj = (clsPrj) objType.data;
					if (prj.nPrjID == PrjID)
					{
						prj.sPrjName = newName;
						nodeParent[i].Text = clsAppGlobals.objUIText.GetText(frmMain.objUIMenu, 16) // Project
							+ " - " + newName;
						bFound = true;
						break;
					}
					else
					{
						bFound = changePrjname(
							nodeParent[i].Nodes,
							PrjID,
							newName);
						if (bFound)
							break;
					}
				}
			}
			return bFound;
		}

		/// <summary>
		/// Removes the first project node with the ID, searching only through project nodes, and
		/// returns whether one was removed.
		/// </summary>
		public static bool DeletePrjNodes(
			TreeNodeCollection	nodeParent,
			int					PrjID)
		{
			bool				bFound = false;
			clsObjNodeType		objType;
			clsPrj				prj;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					prj = (clsPrj) objType.data;
					if (prj.nPrjID == PrjID)
					{
						nodeParent[i].Remove();
						bFound = true;
						break;
					}
					else
					{
						bFound = DeletePrjNodes(
							nodeParent[i].Nodes,
							PrjID);
						if (bFound)
							break;
					}
				}
			}
			return bFound;
		}

		/// <summary>
		/// Returns the first project node with the ID from a recursive search through project
		/// nodes, or null.
		/// </summary>
		public static TreeNode FindPrjNode(
			TreeNodeCollection	nodeParent,
			int					ParentID)
		{
			TreeNode			node = null;
			clsObjNodeType		objType;
			clsPrj				prj;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				if (objType.type == enumObjNodeTypes.PRJ)
				{
					prj = (clsPrj) objType.data;
					if (prj.nPrjID == ParentID)
					{
						node = nodeParent[i];
						break;
					}
					else
					{
						node = FindPrjNode(
							nodeParent[i].Nodes,
							ParentID);
						if (node != null)
							break;
					}
				}
			}
			return node;
		}

		/// <summary>
		/// Drops the project's subtree and returns its parent project node, into which it can be
		/// loaded again; returns null when the parent is not in the tree.
		/// </summary>
		public static TreeNode ReloadPrj(
			TreeView			tv,
			int					ParentID,
			int					PrjID)
		{
			DeletePrjNodes(tv.Nodes, PrjID);
			return FindPrjNode(tv.Nodes, ParentID);
		}

		/// <summary>
		/// Decides edit rights from the nearest project at or above nd. An unsecured application
		/// allows everything, a logged-out user gets nothing, and an unsecured project allows
		/// everything. Otherwise needAdmin asks for project admin rights, and its absence asks for
		/// designer rights. With no project ancestor, the answer is true.
		/// </summary>
		public static bool hasPrjNodeRight(TreeNode nd, bool needAdmin)
		{
			if (frmMain.objApp.security == enumSecurityTypes.notSecured)
				return true;
			if (!frmMain.objMainForm.Loggedin())
				return false;
			bool	bHasRight = true;

			while (nd != null)
			{
				clsObjNodeType		objType = (clsObjNodeType) nd.Tag;

				if (objType.type == enumObjNodeTypes.PRJ)
				{
					clsPrj	prj = (clsPrj) objType.data;

					if (prj.security == enumSecurityTypes.notSecured)
						break;
					if (needAdmin)
						bHasRight = frmMain.objMainForm.IsPrjAdmin(prj.nPrjID, false);
					else
						bHasRight = frmMain.objMainForm.isPrjDesiner(prj.nPrjID);
					break;
				}
				nd = nd.Parent;
			}
			return bHasRight;
		}

		/// <summary>
		/// Adds a user group node with fixed icon 11 and a USERLIST child with icon 12 that shares
		/// the same group object, and returns the group node.
		/// </summary>
		public static TreeNode AddUserGroup(
			TreeNodeCollection	nodeParent,
			clsUserGroup		obj)
		{
			clsObjNodeType		objType = new clsObjNodeType();

			objType.type = enumObjNodeTypes.USERGROUP;
			objType.data = obj;
			TreeNode			node;

			node = new TreeNode(obj.GroupName);
			node.Tag = objType;
			node.ImageIndex = 11;
			node.SelectedImageIndex = 11;
			nodeParent.Add(node);

			TreeNode			node1;
			
			node1 = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objButtons, 36));
			objType = new clsObjNodeType();
			objType.type = enumObjNodeTypes.USERLIST;
			objType.data = obj;
			node1.Tag = objType;
			node1.ImageIndex = 12;
			node1.SelectedImageIndex = 12;
			node.Nodes.Add(node1);
			return node;
		}

		/// <summary>
		/// Adds the sub-groups of ParentID read from the project, recursing depth first into each;
		/// the reader stays open while the recursion reads nested groups.
		/// </summary>
		public static void LoadUserGroup(
			TreeNodeCollection	nodeParent,
			int					ParentID)
		{
			clsUserGroup		obj;
			TreeNode			node;

			clsRec				rec = frmMain.objMainForm.objPrj.readSubUserGroup(ParentID);

			while (rec.dr.Read())
			{
				obj = clsPrjDB.readUserGroup(rec);
				node = AddUserGroup(nodeParent, obj);
				LoadUserGroup(node.Nodes, obj.GroupID);
			}
			rec.Close();
		}

		/// <summary>
		/// Adds a synthetic top-level group captioned with localized text 37, with its own USERLIST
		/// child, and loads the groups whose parent ID is 0 beneath it.
		/// </summary>
		public static void LoadAllUserGroup(
			TreeNodeCollection	nodeParent)
		{
			clsUserGroup		obj = new clsUserGroup();
			clsObjNodeType		objType = new clsObjNodeType();
			TreeNode			node;
			TreeNode			node1;

			obj.GroupName = clsAppGlobals.objUIText.GetText(ep.objButtons, 37); // Top Level
			objType.type = enumObjNodeTypes.USERGROUP;
			objType.data = obj;

			node = new TreeNode(obj.GroupName);
			node.Tag = objType;
			node.ImageIndex = 11;
			node.SelectedImageIndex = 11;
			nodeParent.Add(node);
			
			node1 = new TreeNode(clsAppGlobals.objUIText.GetText(ep.objButtons, 36));
			objType = new clsObjNodeType();
			objType.type = enumObjNodeTypes.USERLIST;
			objType.data = obj;
			node1.Tag = objType;
			node1.ImageIndex = 12;
			node1.SelectedImageIndex = 12;
			node.Nodes.Add(node1);
			LoadUserGroup(node.Nodes, 0);
		}

		/// <summary>
		/// Removes the first node whose group has GroupID. A user list shares its group's object
		/// but sits below the group node, which is tested first and so is the one removed.
		/// </summary>
		public static bool RemoveUserGroup(
			TreeNodeCollection	nodeParent,
			int					GroupID)
		{
			bool				bFound = false;
			clsObjNodeType		objType;
			clsUserGroup		group;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				group = (clsUserGroup) objType.data;
				if (group.GroupID == GroupID)
				{
					nodeParent[i].Remove();
					bFound = true;
					break;
				}
				else
				{
					bFound = RemoveUserGroup(nodeParent[i].Nodes, GroupID);
					if (bFound)
						break;
				}
			}
			return bFound;
		}

		/// <summary>
		/// Finds a group node by ID across the whole subtree, in the same order as RemoveUserGroup,
		/// so a group node is returned before its user list. Every tag's data must be a
		/// clsUserGroup.
		/// </summary>
		public static TreeNode FindUserGroupNode(
			TreeNodeCollection	nodeParent,
			int					GroupID)
		{
			TreeNode			node = null;
			clsObjNodeType		objType;
			clsUserGroup		group;

			for (int i = 0; i < nodeParent.Count; i++)
			{
				objType = (clsObjNodeType) nodeParent[i].Tag;
				group = (clsUserGroup) objType.data;
				if (group.GroupID == GroupID)
				{
					node = nodeParent[i];
					break;
				}
				else
				{
					node = FindUserGroupNode(nodeParent[i].Nodes, GroupID);
					if (node != null)
						break;
				}
			}
			return node;
		}

		/// <summary>
		/// Moves a group by removing its node, re-adding it under the new parent's node and
		/// reloading its sub-groups from the project. If the new parent is not in the tree, the
		/// group is only removed.
		/// </summary>
		public static void ChangeUserGroupParent(
			TreeNodeCollection	nodeParent,
			clsUserGroup		objGroup,
			int					ParentID)
		{
			RemoveUserGroup(nodeParent, objGroup.GroupID);
			TreeNode			node = FindUserGroupNode(nodeParent, ParentID);

			if (node != null)
			{
				node = AddUserGroup(node.Nodes, objGroup);
				LoadUserGroup(node.Nodes, objGroup.GroupID);
			}
		}

		/// <summary>
		/// Adds one node per performer assembly and, under it, one node per performer type created
		/// through the factory. An entry without an assembly gets icon 1. An assembly with no
		/// types, or whose types all fail, also ends with icon 1; otherwise it keeps icon 0. Types
		/// without an image use icon 2.
		/// </summary>
		public static void LoadPerformerTypes(
			System.Windows.Forms.TreeNodeCollection	nodeParent,
			System.Windows.Forms.ImageList			imgs)
		{
			TreeNode		node, node1;
			clsObjNodeType	objType;
			IPerformer		p;
			int				i, j;
			// Each type image is appended to imgs and k tracks its index starting at 3, so the
			// indexes match only if imgs holds exactly three images on entry.
			int				k = 3;
			Image			img;

			for (i = 0; i < clsAppGlobals.PerformerFactory.Count; i++)
			{
				objType = new clsObjNodeType();
				objType.type = enumObjNodeTypes.ASSEMBLY;
				objType.data = clsAppGlobals.PerformerFactory[i];
				node = new TreeNode(clsAppGlobals.PerformerFactory[i].ToString());
				node.Tag = objType;
				nodeParent.Add(node);
				if (clsAppGlobals.PerformerFactory[i].theAssembly == null)
				{
					node.ImageIndex = 1;
					node.SelectedImageIndex = 1;
				}
				else
				{
					node.ImageIndex = 0;
					node.SelectedImageIndex = 0;
					for (j = 0; j < clsAppGlobals.PerformerFactory[i].Count; j++)
					{
						// A type that cannot be created or described is skipped, and the loop
						// moves to the next one.
						try
						{
							p = (IPerformer) clsAppGlobals.PerformerFactory.MakeObject(i, j);
							objType = new clsObjNodeType();
							objType.type = enumObjNodeTypes.PERFORMERTYPE;
							objType.data = p;
							node1 = new TreeNode(p.StaticTypeName);
							node1.Tag = objType;

							img = p.ImageIcon;
							if (img != null)
							{
								imgs.Images.Add(img);
								node1.ImageIndex = k;
								node1.SelectedImageIndex = k;
								k ++;
							}
							else
							{
								node1.ImageIndex = 2;
								node1.SelectedImageIndex = 2;
							}
							node.Nodes.Add(node1);
						}
						catch {}
					}
					if (node.Nodes.Count == 0)
					{
						node.ImageIndex = 1;
						node.SelectedImageIndex = 1;
					}
				}
			}
		}
	}
}
