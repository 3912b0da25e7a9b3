/*
 * Runs a modal picker that lets the user choose a project, page template, page, control, performer
 * or property from a tree whose levels load only when they are first needed. A caller sets the
 * public fields it needs (objLib, permission, requestType), calls one LoadData overload to fill
 * the tree and fix which node kind is accepted, optionally preselects a node with SetSelection or
 * SelectProperty, and then calls Start. On OK, makeSelection climbs from the chosen node through
 * its parents' tags to fill the objPrj, objPageTemplate, objPageHeader, objControl and objProp
 * result fields, and checks permissions. Start returns that outcome, or rethrows an exception that
 * makeSelection stored. In multiple-selection mode the picks are collected as page/control pairs
 * in a list box. A static cache of recently used properties is listed in property mode, and
 * clicking an entry reselects that property in the tree.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EPControl;
using Performer;
using EP;

namespace EP
{
	/// <summary>
	/// Implements IImageListMan so the tree-loading code can ask this dialog for icon indexes, the
	/// library item and the child creation mode. Each load path sets imgMan = this on the node
	/// object before calling LoadNextLevel.
	/// </summary>
	public class DLGselPage : System.Windows.Forms.Form, IImageListMan
	
	{
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Result fields, filled by makeSelection from the chosen node and its ancestors. Callers
		/// read them after Start returns true.
		/// </summary>
		public clsPageTemplateHeader objPageTemplate=null;
		public clsPrj objPrj=null;
		public clsPageHeader		objPageHeader=null;
		public clsControlHeader		objControl=null;
		public clsPropheader			objProp=null;
		/// <summary>
		/// Outcome that Start returns. makeSelection, Cancel and multi-select OK set it, and
		/// btSelect_Click resets it after each pick.
		/// </summary>
		private bool					bRet = false;
		/// <summary>
		/// Holds the wrapped exception caught in makeSelection, so that Start can throw it once the
		/// modal loop has ended.
		/// </summary>
		private System.Exception		excp=null;
		ImageListMan imgMan = new ImageListMan();
		/// <summary>
		/// When set, permission checks are skipped, LoadData(tp, PrjID) builds the project from
		/// this item, and page lookups search this library.
		/// </summary>
		public EPControl.LibItemData objLib=null;
		/// <summary>
		/// Access level passed to hasPermissions. The value No, compared through a cast from the
		/// EPControl enum, turns every permission check off.
		/// </summary>
		public EP.enumPermission permission = enumPermission.Admin;
		/// <summary>
		/// Node kind the OK button accepts. It is set by LoadData and read by isGoodSelection,
		/// SetSelection(int) and the MRU click handler.
		/// </summary>
		private enumObjNodeTypes selectType=enumObjNodeTypes.PAGETEMPLATE;
		/// <summary>
		/// Kind of the node last accepted by makeSelection. btSelect_Click uses it to choose which
		/// IDs to record.
		/// </summary>
		public enumObjNodeTypes retType = enumObjNodeTypes.ALL;
		/// <summary>
		/// Static, so recently used properties are shared by every instance of the dialog for the
		/// life of the process.
		/// </summary>
		public static PropertyCacheList mruProperties;
		/// <summary>
		/// Optional type filter. It narrows the nodes isGoodSelection accepts and is handed to
		/// every LoadNextLevel call.
		/// </summary>
		public Type requestType=null;

		private System.Windows.Forms.ImageList imageListTreeview;
		private System.Windows.Forms.Button btSelect;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button btDel;
		private System.Windows.Forms.ListBox listBox2;
		private System.Windows.Forms.Label lblMRU;

		private bool bMultipleSelect=false;		// true, if the dialog is set for multiple selection
		/// <summary>
		/// Filled only in multiple-selection mode, when OK is pressed with at least one collected
		/// entry.
		/// </summary>
		public clsPerformer[] SelectedPerformers;

		/// <summary>
		/// OK and Select start disabled, and treeView1_AfterSelect enables them only for a node
		/// that passes isGoodSelection. The designer captions are then replaced by localized texts.
		/// </summary>
		public DLGselPage()
		{
			InitializeComponent();
			btOK.Enabled = false;
			btSelect.Enabled = false;
			this.Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)70);			//PAGE_DLG_2
			btOK.Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)2);			//OK
			btCancel.Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)3);		//CANCEL
			btSelect.Text = frmMain.objUIText.GetText(ep.objButtons,(ushort)9);		//SELECT
			btDel.Text = frmMain.objUIText.GetText(ep.objButtons,(ushort)2);			//DELETE
			// The manager shares the tree's image list, so the indexes it returns point at the
			// same images the tree shows.
			imgMan.ImgList = imageListTreeview;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. The horizontal positions and the heights set here are recomputed by
		/// DLGselPage_Resize, which also runs on every activation.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DLGselPage));
			this.components = new System.ComponentModel.Container();
			btOK = new System.Windows.Forms.Button();
			btCancel = new System.Windows.Forms.Button();
			treeView1 = new System.Windows.Forms.TreeView();
			imageListTreeview = new System.Windows.Forms.ImageList(components);
			btSelect = new System.Windows.Forms.Button();
			listBox1 = new System.Windows.Forms.ListBox();
			btDel = new System.Windows.Forms.Button();
			listBox2 = new System.Windows.Forms.ListBox();
			lblMRU = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// btOK
			// 
			btOK.Location = new System.Drawing.Point(328, 16);
			btOK.Name = "btOK";
			btOK.Size = new System.Drawing.Size(64, 24);
			btOK.TabIndex = 1;
			btOK.Text = "&OK";
			btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			btCancel.Location = new System.Drawing.Point(328, 56);
			btCancel.Name = "btCancel";
			btCancel.Size = new System.Drawing.Size(64, 24);
			btCancel.TabIndex = 1;
			btCancel.Text = "&Cancel";
			btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// treeView1
			// 
			treeView1.HideSelection = false;
			treeView1.ImageList = imageListTreeview;
			treeView1.Location = new System.Drawing.Point(0, 0);
			treeView1.Name = "treeView1";
			treeView1.Size = new System.Drawing.Size(320, 296);
			treeView1.TabIndex = 0;
			treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
			treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			// 
			// imageListTreeview
			// 
			imageListTreeview.ImageSize = new System.Drawing.Size(16, 16);
			imageListTreeview.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeview.ImageStream")));
			imageListTreeview.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btSelect
			// 
			btSelect.Location = new System.Drawing.Point(328, 128);
			btSelect.Name = "btSelect";
			btSelect.Size = new System.Drawing.Size(64, 23);
			btSelect.TabIndex = 2;
			btSelect.Text = "Select";
			btSelect.Visible = false;
			btSelect.Click += new System.EventHandler(this.btSelect_Click);
			// 
			// listBox1
			// 
			listBox1.Location = new System.Drawing.Point(328, 160);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(192, 134);
			listBox1.TabIndex = 3;
			listBox1.Visible = false;
			// 
			// btDel
			// 
			btDel.Location = new System.Drawing.Point(328, 104);
			btDel.Name = "btDel";
			btDel.Size = new System.Drawing.Size(64, 23);
			btDel.TabIndex = 4;
			btDel.Text = "Delete";
			btDel.Visible = false;
			btDel.Click += new System.EventHandler(this.btDel_Click);
			// 
			// listBox2
			// 
			listBox2.IntegralHeight = false;
			listBox2.Location = new System.Drawing.Point(328, 120);
			listBox2.Name = "listBox2";
			listBox2.Size = new System.Drawing.Size(192, 176);
			listBox2.TabIndex = 5;
			listBox2.SelectedIndexChanged += new System.EventHandler(this.listBox2_SelectedIndexChanged);
			// 
			// lblMRU
			// 
			lblMRU.Location = new System.Drawing.Point(328, 96);
			lblMRU.Name = "lblMRU";
			lblMRU.Size = new System.Drawing.Size(192, 23);
			lblMRU.TabIndex = 6;
			lblMRU.Text = "Recent selections";
			// 
			// DLGselPage
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(528, 308);
			Controls.Add(lblMRU);
			Controls.Add(listBox2);
			Controls.Add(btDel);
			Controls.Add(listBox1);
			Controls.Add(btSelect);
			Controls.Add(btCancel);
			Controls.Add(btOK);
			Controls.Add(treeView1);
			Name = "DLGselPage";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Select page";
			Resize += new System.EventHandler(this.DLGselPage_Resize);
			Activated += new System.EventHandler(this.DLGselPage_Activated);
			ResumeLayout(false);

		}
		/// <summary>
		/// Must be called before Start. It shows the Select/Delete buttons and the collected list,
		/// and hides the recent-properties list and its label, which share the same right-hand
		/// column.
		/// </summary>
		public void SetMultipleSelection()
		{
			bMultipleSelect=true;
			btSelect.Visible = true;
			btDel.Visible = true;
			listBox1.Visible = true;
			listBox2.Visible = false;
			lblMRU.Visible=false;
		}

		/// <summary>
		/// Keeps a 192-pixel right column 6 pixels from the edge and gives the tree the rest. For
		/// example, a client width of 528 puts the column at 330 and makes the tree 327 wide.
		/// </summary>
		private void DLGselPage_Resize(object sender, System.EventArgs e)
		{
			listBox1.Left = this.ClientSize.Width - listBox1.Width - 6;
			btOK.Left=listBox1.Left;
			listBox2.Left=listBox1.Left;
			btCancel.Left=btOK.Left;
			treeView1.Left=0;
			treeView1.Top=0;
			treeView1.Height=this.ClientSize.Height;
			// Guards against a zero or negative tree width when the form is narrower than the
			// column.
			if (btOK.Left>3)
			{
				treeView1.Width=btOK.Left-3;
			}
			btSelect.Left = btOK.Left;
			btDel.Left = btOK.Left;

			// The lists stretch to the bottom edge, but only when the form is taller than their
			// top. Otherwise a negative height would be assigned.
			if (ClientSize.Height > listBox1.Top)
			{
				listBox1.Height = ClientSize.Height - (listBox1.Top);
			}
			if (ClientSize.Height > listBox2.Top)
			{
				listBox2.Height = ClientSize.Height - (listBox2.Top);
			}
		}

		/// <summary>
		/// Creates the shared cache on first use. New entries appear in listBox2 the next time a
		/// dialog is loaded in property mode.
		/// </summary>
		public static void AddPropertyCache(clsPerformerProp prop, string text)
		{
			if (mruProperties==null)
			{
				mruProperties = new PropertyCacheList();
			}
			mruProperties.AddProperty(prop, text);
		}

		/// <summary>
		/// Re-validates the selected node, then fills the result fields by climbing a fixed number
		/// of parent levels that depends on the node kind. A page template's project is two levels
		/// up, a page's template is its parent and its project three levels up, and a control's
		/// page, template and project are one, two and four levels up. The permission result
		/// replaces bRet. A null or invalid selection leaves bRet as it was. Any exception is
		/// caught, stored for Start, and makes the result false.
		/// </summary>
		private bool makeSelection() 
		{
			try
			{
				if (treeView1.SelectedNode != null)
				{
					clsObjNodeType tp = (clsObjNodeType)treeView1.SelectedNode.Tag;
					if (tp!=null) 
					{
						// make sure it will be a valid selection
						bool isOK = isGoodSelection(tp);
						if (isOK) 
						{
							// Owner performer of the chosen control or property. After a
							// successful selection it is refreshed if its ID is 0.
							IPerformer pActive= null;
							retType = tp.type;
							bRet = true;
							if (tp.type == enumObjNodeTypes.PAGETEMPLATE)
							{
								objPageTemplate = (clsPageTemplateHeader)tp.data;
								tp = (clsObjNodeType)this.treeView1.SelectedNode.Parent.Parent.Tag;
								objPrj = (clsPrj)tp.data;
								// Checks are skipped when the permission is No or when browsing a
								// library item. In those cases bRet stays true.
								if (permission != (EP.enumPermission)EPControl.enumPermission.No && objLib==null)
									bRet = frmMain.objMainForm.hasPermissions(objPageTemplate.PrjID, objPageTemplate.pageTemplateID, permission);
							} 
							else if (tp.type == enumObjNodeTypes.PRJ)
							{
								objPrj = (clsPrj)tp.data;
								if (permission != (EP.enumPermission)EPControl.enumPermission.No && objLib==null)
									bRet = frmMain.objMainForm.hasPermissions(objPrj.nPrjID, 0, permission);
							}
							else if (tp.type == enumObjNodeTypes.PAGE)
							{
								objPageHeader = (clsPageHeader)tp.data;
								tp = (clsObjNodeType)this.treeView1.SelectedNode.Parent.Tag;
								objPageTemplate = (clsPageTemplateHeader)tp.data;
								tp = (clsObjNodeType)this.treeView1.SelectedNode.Parent.Parent.Parent.Tag;
								objPrj = (clsPrj)tp.data;
								if (permission != (EP.enumPermission)EPControl.enumPermission.No && objLib==null)
									bRet = frmMain.objMainForm.hasPermissions(objPageTemplate.PrjID, objPageTemplate.pageTemplateID, permission);
							}
							else if (tp.type==enumObjNodeTypes.CONTROL)
							{
								objControl = (clsControlHeader)tp.data;
								objProp = objControl.objPropHeader;
								// Control headers carrying a property header are property nodes
								// shown as controls. For those, objProp is the only result set
								// here.
								if (objProp==null)
								{
									tp = (clsObjNodeType)treeView1.SelectedNode.Parent.Tag;
									objPageHeader = (tp.data as clsPageHeader);
									pActive = objControl.owner;
									if (objPageHeader != null)
									{
										tp = (clsObjNodeType)this.treeView1.SelectedNode.Parent.Parent.Tag;
										objPageTemplate = (clsPageTemplateHeader)tp.data;
										tp = (clsObjNodeType)this.treeView1.SelectedNode.Parent.Parent.Parent.Parent.Tag;
										objPrj = (clsPrj)tp.data;
										if (permission != (EP.enumPermission)EPControl.enumPermission.No && objLib==null)
											bRet = frmMain.objMainForm.hasPermissions(objPageTemplate.PrjID, objPageTemplate.pageTemplateID, permission);
									}
									else
									{
										// A control directly under an application node is not tied
										// to a project. It needs the admin permission check
										// instead.
										clsApp obj=tp.data as clsApp;
										if (obj!=null)
										{
											if (permission != (EP.enumPermission)EPControl.enumPermission.No && objLib==null)
												bRet = frmMain.objMainForm.HasAdminPermission(1, false, this);
											else
												bRet = true;
										}
									}
								}
							}
							else if (tp.type==enumObjNodeTypes.PROPERTY)
							{
								// A property node's data may be the property header itself or a
								// control header that carries one.
								objProp = tp.data as clsPropheader;
								if (objProp == null)
								{
									objControl = tp.data as clsControlHeader;
									if (objControl!=null)
										objProp = objControl.objPropHeader;
								}
								if (objProp==null)
									throw new Exception("property header not found: " + treeView1.SelectedNode.Text);
								pActive = objProp.objControl.owner;

								clsPropertyDesc desc=objProp.objControl.owner[objProp.propIndex];
								// A multiple-valued property that is not final asks for its index
								// in a modal dialog, and the chosen index is stored in
								// AdditionalID. Otherwise a descriptor with extra attributes is
								// primed with the current AdditionalID and reads its value back
								// only if SelectIndex reports a choice.
								if (desc.objProperty.IsMultipleValued() && !objProp.IsFinal)
								{
									dlgPropIndexer dlg=new dlgPropIndexer();
									dlg.LoadData(objProp.objControl.owner.GetPropertyName(objProp.propIndex), objProp.AdditionalID);

									IPropertyIndexer indexer=objProp.objControl.owner[objProp.propIndex].objProperty as IPropertyIndexer;
									if (indexer!=null)
										dlg.SetSelector(indexer);

									clsAppGlobals.ShowModule(dlg, this);
									objProp.AdditionalID=dlg.propIndex;
								}
								else
								{
									IExtraPropertyAttr p=desc as IExtraPropertyAttr;
									if (p!=null)
									{
										desc.objProperty.setProperty(objProp.AdditionalID);

										if(p.SelectIndex(this))
											objProp.AdditionalID = desc.objProperty.getValue();
									}
								}

								// check permissions
								TreeNode parent=treeView1.SelectedNode.Parent;
								tp = (clsObjNodeType)parent.Tag;
								objControl = objProp.objControl;
								objPageHeader = objControl.objPageHeader;
								// A page ID of 0 walks up to the nearest application node and
								// leaves objPrj null. Any other page walks up to the nearest
								// project node.
								if (objPageHeader.pageID==0)
								{
									while (parent!=null)
									{
										tp = (clsObjNodeType)parent.Tag;
										clsApp obj=tp.data as clsApp;
										if (obj!=null)
											break;
										parent=parent.Parent;
									}
									objPrj = null;
								}
								else while (parent!=null)
								{
									tp = (clsObjNodeType)parent.Tag;
									objPrj = tp.data as clsPrj;
									if (objPrj != null)
										break;

									parent = parent.Parent;
								}

								// The template comes from the page header rather than from the
								// tree, because property nodes sit at varying depths.
								objPageTemplate = objPageHeader.objTemplate;
								if (permission != (EP.enumPermission)EPControl.enumPermission.No && objLib==null)
									bRet = frmMain.objMainForm.hasPermissions(objPageTemplate.PrjID, objPageTemplate.pageTemplateID, permission);
							}
							// On refusal, a localized message is shown and the dialog stays open,
							// because the callers close only on true.
							if (!bRet) 
							{
								clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(ep.objMsg,(ushort)34), frmMain.objUIText.GetText(ep.objMsg,(ushort)35)); 
							}
							else
							{
								//check performer with id 0
								if (pActive!=null)
								{
									Performer.Performer pl=pActive as Performer.Performer;
									if (pl!=null && pl.ID==0)
									{
										pl.RefreshObject(false);
									}
								}
							}
						}
					}
				}
			} 
			catch (System.Exception excp) 
			{
				string sMsg = "\r\n***********************************\r\n";
				sMsg += excp.Message+"\r\n"+excp.StackTrace;
				this.excp = new Exception(sMsg);
				bRet = false;
			}
			return bRet;
		}

		/// <summary>
		/// In multiple-selection mode, the current tree selection is added first and the whole list
		/// is then copied out. With an empty list nothing happens and the dialog stays open. In
		/// single mode the dialog closes only when makeSelection succeeds.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			if (bMultipleSelect)
			{
				btSelect_Click(sender,e);
				int n=listBox1.Items.Count;
				if (n>0)
				{
					SelectedPerformers = new clsPerformer[n];
					for (int i = 0; i < n; i++)
					{
						SelectedPerformers[i]=listBox1.Items[i] as clsPerformer;
					}
					DialogResult = DialogResult.OK;
					this.bRet=true;
					this.Close();
				}
				return;
			}
			if (makeSelection()) 
			{
				DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bRet = false;
			this.Close();
		}

		/// <summary>
		/// PERFORMER mode accepts application, page and control nodes. PROPERTY mode accepts a
		/// property node, or a control node whose property header says IsProp, but only when that
		/// header is a real property. Every other mode needs an exact kind match. A set requestType
		/// then narrows the result. Nodes with no objType pass that filter.
		/// </summary>
		private bool isGoodSelection(clsObjNodeType tp) 
		{
			bool isOK = false;
			if (selectType == enumObjNodeTypes.PERFORMER) 
			{
				isOK = tp.type==enumObjNodeTypes.APP || tp.type==enumObjNodeTypes.PAGE || tp.type==enumObjNodeTypes.CONTROL;
			}
			else if (selectType == enumObjNodeTypes.PROPERTY) 
			{
				// cascade selection in the property list
				isOK = tp.type == selectType;
				if (!isOK) 
				{
					if (tp.type==enumObjNodeTypes.CONTROL) 
					{
						clsControlHeader cHeader = (clsControlHeader)tp.data;
						if (cHeader.objPropHeader!=null) 
						{
							isOK = cHeader.objPropHeader.IsProp;
						}
					}
				}
				else 
				{
					clsPropheader pHeader = tp.data as clsPropheader;
					if (pHeader!=null)
					{
						isOK = pHeader.IsProp;
					}
				}
			}
			else 
			{
				isOK = tp.type==selectType;
			}
			if (isOK && requestType!=null && tp.objType!=null)
			{
				// Interfaces are matched by looking up the full type name among the node type's
				// interfaces. Classes match themselves or any subclass, so a base-class filter
				// accepts derived performers.
				if (requestType.IsInterface)
					isOK=tp.objType.GetInterface(requestType.ToString())!=null;
				else
					isOK = requestType.Equals(tp.objType) || tp.objType.IsSubclassOf(requestType);
			}

			return isOK;
		}

		/// <summary>
		/// Runs on every selection change, so the buttons always reflect whether the current node
		/// could be accepted.
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			clsObjNodeType tp = (clsObjNodeType)e.Node.Tag;
			// set the enabling condition for the button
			btOK.Enabled = isGoodSelection(tp);
			btSelect.Enabled = btOK.Enabled;
		}

		/// <summary>
		/// Preselects the owner performer, then clears the selection and searches the first
		/// property-list child for the wanted property. For a sub-property it matches on the
		/// sub-property index. Otherwise it matches on the property ID, and for an indexed value it
		/// also loads that property's children and picks the one whose AdditionalID compares equal.
		/// If nothing is selected in the end, the owner node is selected again.
		/// </summary>
		public void SelectProperty(clsPropPerformerProp prop)
		{
			clsPerformerProp pProp=prop.getValue() as clsPerformerProp;
			if (pProp!=null)
			{
				SetSelection(pProp.PageID, pProp.PerformerID);
				if (treeView1.SelectedNode!=null)
				{
					TreeNode oldSelection = treeView1.SelectedNode;
					TreeNode nodes = treeView1.SelectedNode;
					treeView1.SelectedNode=null;
					for (int i=0;i<nodes.Nodes.Count;i++)
					{
						clsObjNodeType type = nodes.Nodes[i].Tag as clsObjNodeType;
						if (type.type == enumObjNodeTypes.PROPERTYLIST)
						{
							nodes = nodes.Nodes[i];
							
							// A non-null result means this level still holds its not-yet-loaded
							// marker, so the list's own node object loads the real children before
							// they are scanned.
							TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(nodes.Nodes);
							if (n!=null) 
							{
								type.LoadNextLevel(nodes.Nodes, requestType);
							}

							for (int j=0;j<nodes.Nodes.Count;j++)
							{
								type = nodes.Nodes[j].Tag as clsObjNodeType;
								clsPropheader pHeader = type.data as clsPropheader;
								if (pHeader==null)
								{
									clsControlHeader cnt = type.data as clsControlHeader;
									if (cnt!=null)
										pHeader=cnt.objPropHeader;
								}
								if (pHeader==null)
									throw new Exception("property not found:"+nodes.Nodes[j].Text);

								if (pProp.subProp!=null)
								{
									if (pHeader.propIndex!=pProp.subProp.nPropIndex)
										continue;
									// The stored index is copied onto the header so that
									// makeSelection starts from the remembered value.
									pHeader.AdditionalID = pProp.AdditionalID;
									treeView1.SelectedNode = nodes.Nodes[j];
									break;
								}

								if (pHeader.propIndex==pProp.PropertyID)
								{
									pHeader.AdditionalID = pProp.AdditionalID;
									treeView1.SelectedNode = nodes.Nodes[j];

									if(pProp.AdditionalID!=null)
									{
										// The same lazy-load step as in treeView1_BeforeExpand,
										// applied to the chosen property's children so the indexed
										// entry can be found.
										TreeNode child=clsObjNodeType.RemoveNodeToBeLoaded(nodes.Nodes[j].Nodes);
										if (child!=null)
										{
											if (child.Tag is NodeProperties)
											{
												type = child.Tag as NodeProperties;
												type.type=((NodeProperties)type).LoadType;
											}
											else
												type = (clsObjNodeType)nodes.Nodes[j].Tag;

											type.imgMan = this;
											type.LoadNextLevel(nodes.Nodes[j].Nodes, requestType);
											for (int k=0;k<nodes.Nodes[j].Nodes.Count;k++)
											{
												type = nodes.Nodes[j].Nodes[k].Tag as clsObjNodeType;
												if (type!=null)
												{
													clsPropheader hdr = type.data as clsPropheader;
													if (hdr!=null && LogicExp.Compare(hdr.AdditionalID, enumLogicType2.eEQ, pProp.AdditionalID))
													{
														treeView1.SelectedNode = nodes.Nodes[j].Nodes[k];
														break;
													}
												}
											}
										}
									}
									break;
								}
							}
							break;
						}
					}
					if (treeView1.SelectedNode==null)
						treeView1.SelectedNode=oldSelection;
				}
			}
		}

		/// <summary>
		/// Follows a ChildIndex path whose links run from the innermost step (idx) towards the root
		/// through ParentIndex. The loop finds the root step cc and the step just below it,
		/// nextIndex. After cc matches, nextIndex.ParentIndex is cut and the same idx is searched
		/// under the matched node. For a chain idx→B→A, the first call matches A, the second
		/// matches B and the third matches idx itself. The chain passed in is changed in place.
		/// </summary>
		private void SetSelection(TreeNodeCollection nodes, ChildIndex idx)
		{
			if (idx==null)
				return;

			PropEventParams par;
			clsControlHeader cHeader;
			clsPropheader pHeader;

			ChildIndex nextIndex=null;
			ChildIndex cc=idx;
			while (cc.ParentIndex!=null)
			{
				nextIndex=cc;
				cc = cc.ParentIndex;
			}
			// A lone node with unloaded children is treated as a wrapper. Its children are loaded
			// and the search restarts one level down with the same path.
			if (nodes.Count==1)
			{
				TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(nodes[0].Nodes);
				if (n!=null) 
				{
					clsObjNodeType type;
					if (n.Tag is NodeProperties)
					{
						type = n.Tag as NodeProperties;
						type.type=((NodeProperties)type).LoadType;
					}
					else
						type = (clsObjNodeType)nodes[0].Tag;
					type.imgMan = this;
					type.LoadNextLevel(nodes[0].Nodes, requestType);
					SetSelection(nodes[0].Nodes, idx);
					return;
				}
			}
			for (int i=0;i<nodes.Count;i++)
			{
				clsObjNodeType type = nodes[i].Tag as clsObjNodeType;
				if (type!=null)
				{
					switch (cc.ChildType)
					{
						// Selects the control whose ID equals the step's index and descends if the
						// path goes deeper.
						case enumChildType.Control:
						{
							cHeader = type.data as clsControlHeader;
							if (cHeader!=null && cHeader.ControlID==cc.Index)
							{
								treeView1.SelectedNode = nodes[i];
								if (nextIndex!=null)
								{
									nextIndex.ParentIndex=null;
									SetSelection(nodes[i].Nodes, idx);
									return;
								}
							}
						}break;
						// Matches the property index, either on a plain property header or on a
						// control header that carries one.
						case enumChildType.Property:
						{
							pHeader = type.data as clsPropheader;
							if (pHeader!=null)
							{
								if (pHeader.propIndex==cc.Index)
								{
									treeView1.SelectedNode = nodes[i];
									if (nextIndex!=null)
									{
										nextIndex.ParentIndex=null;
										SetSelection(nodes[i].Nodes, idx);
										return;
									}
								}
							}
							else
							{
								cHeader = type.data as clsControlHeader;
								if (cHeader!=null && cHeader.objPropHeader!=null && cHeader.objPropHeader.propIndex==cc.Index)
								{
									treeView1.SelectedNode = nodes[i];
									if (nextIndex!=null)
									{
										nextIndex.ParentIndex=null;
										SetSelection(nodes[i].Nodes, idx);
										return;
									}
								}
							}
						}break;
						// Applies to a property holding a list of method returns. It loads the
						// property's children and finds the child whose MethodReturn has the
						// step's method ID. That child's children are cleared and reloaded, and
						// the one whose indexer AdditionalID equals Index2 is selected. The search
						// returns after the first such property, whether or not a deeper match was
						// found.
						case enumChildType.MethodReturn:
						{
							pHeader = type.data as clsPropheader;
							if (pHeader==null)
							{
								cHeader = type.data as clsControlHeader;
								if (cHeader!=null)
									pHeader=cHeader.objPropHeader;
							}
							if (pHeader!=null)
							{
								IProperties owner = pHeader.OwnerPerformer;
								if (owner!=null)
								{
									PropMethodReturnsDesc desc = owner.GetDescObject(pHeader.propIndex) as PropMethodReturnsDesc;
									if (desc!=null)
									{
										MethodReturnList list = desc.objProperty.getCoreValue() as MethodReturnList;
										if (list!=null)
										{
											treeView1.SelectedNode = nodes[i];
											TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(nodes[i].Nodes);
											if (n!=null) 
											{
												clsObjNodeType type2;
												if (n.Tag is NodeProperties)
												{
													type2 = n.Tag as NodeProperties;
													type2.type=((NodeProperties)type2).LoadType;
												}
												else
													type2 = (clsObjNodeType)nodes[i].Tag;

												type2.imgMan = this;
												type2.LoadNextLevel(nodes[i].Nodes, requestType);
												TreeNode mNode = null;
												for (int j=0;j<nodes[i].Nodes.Count;j++)
												{
													type2 = nodes[i].Nodes[j].Tag as clsObjNodeType;
													pHeader = type2.data as clsPropheader;
													if (pHeader!=null)
													{
														MethodReturn mr = pHeader.owner as MethodReturn;
														if (mr!=null && mr.MethodID==cc.Index)
														{
															treeView1.SelectedNode = nodes[i].Nodes[j];
															// Clearing first keeps stale or duplicate children
															// from remaining when LoadNextLevel runs again.
															nodes[i].Nodes[j].Nodes.Clear();
															type2.imgMan = this;
															type2.LoadNextLevel(nodes[i].Nodes[j].Nodes, requestType);
															for (int k=0;k<nodes[i].Nodes[j].Nodes.Count;k++)
															{
																type2 = nodes[i].Nodes[j].Nodes[k].Tag as clsObjNodeType;
																cHeader = type2.data as clsControlHeader;
																if (cHeader!=null)
																	if (cHeader.objPropHeader!=null)
																	{
																		PropertyIndexer indObj = cHeader.objPropHeader.AdditionalID as PropertyIndexer;
																		if (indObj!=null)
																			if (indObj.AdditionalID is int)
																				if ((int)indObj.AdditionalID==cc.Index2)
																				{
																					mNode = nodes[i].Nodes[j].Nodes[k];
																					treeView1.SelectedNode=mNode;
																					break;
																				}
																	}
															}
															break;
														}
													}
												}
												if (nextIndex!=null && mNode!=null)
												{
													nextIndex.ParentIndex=null;
													SetSelection(mNode.Nodes, idx);
												}
											}
										}
										return;
									}
								}
							}
						}break;
						// Applies to a property owned by an event parameter list. The child whose
						// text equals the step's key is the event, and its loaded children are
						// chosen by position Index2, with a bounds check. Like the method-return
						// case, it returns after the first such property.
						case enumChildType.EventParams:
						{
							pHeader = type.data as clsPropheader;
							if (pHeader==null)
							{
								cHeader = type.data as clsControlHeader;
								if (cHeader!=null)
									pHeader=cHeader.objPropHeader;
							}
							if (pHeader!=null)
							{
								par = pHeader.owner as PropEventParams;
								if (par!=null)
								{
									treeView1.SelectedNode = nodes[i];
									EventParamsList list = par.getCoreValue() as EventParamsList;
									if (list!=null)
									{
										TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(nodes[i].Nodes);
										if (n!=null) 
										{
											clsObjNodeType type2;
											if (n.Tag is NodeProperties)
											{
												type2 = n.Tag as NodeProperties;
												type2.type=((NodeProperties)type2).LoadType;
											}
											else
												type2 = (clsObjNodeType)nodes[i].Tag;
											nodes[i].Nodes.Clear();
											type2.imgMan = this;
											type2.LoadNextLevel(nodes[i].Nodes, requestType);
										
											// find subnode with event name
											TreeNode nEvent=null;
											for (int nn=0;nn<nodes[i].Nodes.Count;nn++)
											{
												if (nodes[i].Nodes[nn].Text==cc.Key)
												{
													nEvent = nodes[i].Nodes[nn];
													treeView1.SelectedNode=nEvent;
													break;
												}
											}
											if (nEvent!=null)
											{
												n = clsObjNodeType.RemoveNodeToBeLoaded(nEvent.Nodes);
												if (n!=null) 
												{
													if (n.Tag is NodeProperties)
													{
														type2 = n.Tag as NodeProperties;
														type2.type=((NodeProperties)type2).LoadType;
													}
													else
														type2 = (clsObjNodeType)nEvent.Tag;
													nEvent.Nodes.Clear();
													type2.imgMan = this;
													type2.LoadNextLevel(nEvent.Nodes, requestType);
													if (cc.Index2>=0 && cc.Index2<nEvent.Nodes.Count)
													{
														treeView1.SelectedNode=nEvent.Nodes[cc.Index2];	// here is the action
														if (nextIndex!=null)
														{
															nextIndex.ParentIndex=null;
															SetSelection(nEvent.Nodes[cc.Index2].Nodes, idx);
														}
													}
												}
											}
										}
									}
									return;
								}
							}
						}break;
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search for a page/control pair. Each container level is loaded before it is
		/// descended into, and the loop stops as soon as any call has set a tree selection. Callers
		/// therefore must clear the selection first. A direct hit on an application, page or
		/// control sets bFound, and the loop then selects that node.
		/// </summary>
		private bool SetSelection(TreeNodeCollection nodes, int nPageID, int ControlID)
		{
			bool bFound = false;
			for (int i=0;i<nodes.Count;i++)
			{
				clsObjNodeType tp = (clsObjNodeType)nodes[i].Tag;
				tp.imgMan = this;
				if (tp.type == enumObjNodeTypes.APP)
				{
					// Page 0 with control 0 means the application itself. Page 0 with a control ID
					// means a control that lives under the application.
					if (ControlID==0 && nPageID==0)
					{
						bFound = true;
					}
					else if (ControlID!=0 && nPageID==0)
					{
						tp.LoadNextLevel(nodes[i].Nodes, requestType);
						SetSelection(nodes[i].Nodes, nPageID, ControlID);
						if (treeView1.SelectedNode!=null)
							break;
					}
				}
				else if (tp.type == enumObjNodeTypes.PRJ)
				{
					tp.LoadNextLevel(nodes[i].Nodes, requestType);
					SetSelection(nodes[i].Nodes, nPageID, ControlID);
					if (treeView1.SelectedNode!=null)
						break;
				}
				else if (tp.type == enumObjNodeTypes.PAGETEMPLATELIST)
				{
					tp.LoadNextLevel(nodes[i].Nodes, requestType);
					SetSelection(nodes[i].Nodes, nPageID, ControlID);
					if (treeView1.SelectedNode!=null)
						break;
				}
				else if (tp.type == enumObjNodeTypes.PAGETEMPLATE)
				{
					tp.LoadNextLevel(nodes[i].Nodes, requestType);
					SetSelection(nodes[i].Nodes, nPageID, ControlID);
					if (treeView1.SelectedNode!=null)
						break;
				}
				else if (tp.type == enumObjNodeTypes.CONTROL)
				{
					clsControlHeader cHeader = (clsControlHeader)tp.data;
					if (ControlID==cHeader.ControlID)
					{
						bFound = true;
					}
					else
					{
						// Only designer controls that are containers, or performers that can have
						// children, are descended into. Leaf controls are skipped without loading.
						IEPUIDesigner page = cHeader.owner as IEPUIDesigner;
						if (page!=null)
						{
							if (!page.IsContainer)
								continue;
							tp.LoadNextLevel(nodes[i].Nodes, requestType);
							SetSelection(nodes[i].Nodes, nPageID, ControlID);
							if (treeView1.SelectedNode!=null)
								break;
						}
						else
						{
							IPerformerParent pp=cHeader.owner as IPerformerParent;
							if (pp==null)
								continue;
							tp.LoadNextLevel(nodes[i].Nodes, requestType);
							SetSelection(nodes[i].Nodes, nPageID, ControlID);
							if (treeView1.SelectedNode!=null)
								break;
						}
					}
				}
				else if (tp.type == enumObjNodeTypes.PAGE)
				{
					clsPageHeader pHeader = (clsPageHeader)tp.data;
					if (nPageID != pHeader.pageID)
						continue;

					// With no control ID the page itself is the answer. Otherwise the page's form
					// is located, from the header or by searching the library or the main form, to
					// decide how to reach the control.
					if (ControlID == 0)
					{
						bFound = true;
					}
					else
					{
						tp.LoadNextLevel(nodes[i].Nodes, requestType);
						bool flg = true;
						EPForm obj = pHeader.OwnerPerformer as EPForm;
						if (obj==null)
						{
							if (this.objLib!=null)
								obj = objLib.findPerformer(nPageID, 0, true, false) as EPForm;
							else
								obj = frmMain.objMainForm.findPerformer(nPageID, 0, true, false) as EPForm;
						}
						if (obj==null)
							break;
					
						// find the active control
						for (int j=0;j<obj.Controls.Count;j++) 
						{
							IPerformer control = obj.OnFindControlByID(obj.Controls[j], ControlID);
							if (control!=null) 
							{
								flg=false;
								break;
							}
						}
						// A control that is neither found through the form's controls nor among
						// its direct children is looked for inside each child's own subtree. The
						// resulting ChildIndex path drives the path-following overload.
						if (flg)
						{
							IPerformer[] pfs = obj.Children;
							if (pfs!=null)
							{
								for (int j=0;j<pfs.Length;j++) 
								{
									if (pfs[j].ID == ControlID) 
									{
										flg=false;
										break;
									}
								}
							}
						}
						if (flg)
						{
							IPerformer[] pfs = obj.Children;
							if (pfs!=null)
							{
								ChildIndex cIdx=null;
								for (int j=0;j<pfs.Length;j++) 
								{
									Performer.Performer pfm = pfs[j] as Performer.Performer;
									if (pfm!=null)
									{
										ChildIndex idx = new ChildIndex(enumChildType.Control, pfm.ID);
										cIdx = pfm.FindChild(idx, ControlID);
										if (cIdx!=null)
										{
											SetSelection(nodes[i].Nodes, cIdx);
											break;
										}
									}
								}
							}
						}
						else SetSelection(nodes[i].Nodes, nPageID, ControlID);
					
						// If the control could not be selected, a direct child matching
						// requestType is tried next. Failing that, the page itself is selected so
						// the user lands near the target.
						if (treeView1.SelectedNode!=null || FindByType(nodes[i].Nodes)) 
						{
							break;
						}
						else 
						{
							treeView1.SelectedNode = nodes[i];
							break;
						}
					}
				}
				else if (tp.type == enumObjNodeTypes.PROPERTYLIST) 
				{
					tp.LoadNextLevel(nodes[i].Nodes, requestType);
					SetSelection(nodes[i].Nodes, nPageID, ControlID);
					// return if the control has been found
					if (treeView1.SelectedNode!=null)
						break;
				}
				else if (tp.type == enumObjNodeTypes.PROPERTY)
				{
					clsPropheader hdr = (clsPropheader)tp.data;
					IPerformer owner=hdr.OwnerPerformer;
					if (owner!=null)
					{
						// A property holding a performer selects that node when it names the
						// wanted pair. Any other non-zero performer is searched through.
						Performer.Performer pf = owner.GetDescObject(hdr.propIndex).objProperty.getValue() as Performer.Performer;
						if (pf!=null)
						{
							if (pf.ParentID==nPageID && pf.ID==ControlID)
							{
								treeView1.SelectedNode = nodes[i];
								break;
							}
							else if (pf.ID!=0)
							{
								tp.LoadNextLevel(nodes[i].Nodes, requestType);
								SetSelection(nodes[i].Nodes, nPageID, ControlID);
								if (treeView1.SelectedNode!=null)
									break;
							}
						}
					}
				}
			
				if (bFound)
				{
					treeView1.SelectedNode = nodes[i];
					break;
				}
			}
			return bFound;
		}

		/// <summary>
		/// Selects the first direct child whose node type is exactly requestType. Subclasses do not
		/// count here, unlike in isGoodSelection.
		/// </summary>
		public bool FindByType(TreeNodeCollection nodes) 
		{
			if (requestType!=null) 
			{
				for (int i=0;i<nodes.Count;i++)
				{
					clsObjNodeType tp = (clsObjNodeType)nodes[i].Tag;
					if (requestType.Equals(tp.objType)) 
					{
						treeView1.SelectedNode = nodes[i];
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Public entry for preselecting a page/control pair. It clears the selection so the
		/// recursive search's stop test starts fresh. For a page 0 and control pair it searches the
		/// application node and returns whatever the result. Otherwise project roots are searched
		/// in turn.
		/// </summary>
		public void SetSelection(int nPageID, int ControlID)
		{
			bool bFound = false;
			treeView1.SelectedNode = null;
			for (int i=0;i<treeView1.Nodes.Count;i++)
			{
				clsObjNodeType tp = (clsObjNodeType)treeView1.Nodes[i].Tag;
				if (tp.type == enumObjNodeTypes.APP)
				{
					if (ControlID==0 && nPageID==0)
					{
						bFound = true;
					}
					else if (ControlID!=0 && nPageID==0)
					{
						tp.LoadNextLevel(treeView1.Nodes[i].Nodes, requestType);
						SetSelection(treeView1.Nodes[i].Nodes, nPageID, ControlID);
						return;
					}
				}
				else if (tp.type == enumObjNodeTypes.PRJ)
				{
					tp.LoadNextLevel(treeView1.Nodes[i].Nodes, requestType);
					SetSelection(treeView1.Nodes[i].Nodes, nPageID, ControlID);
					if (treeView1.SelectedNode!=null)
						return;
				}

				if (bFound)
				{
					treeView1.SelectedNode = treeView1.Nodes[i];
					return;
				}
			}
		}

		/// <summary>
		/// Compares only the root nodes, against the kind set by selectType. The PRJ/CONTROL branch
		/// covers every other mode. That branch writes the objControl field, whereas the other
		/// branches use locals.
		/// </summary>
		public void SetSelection(int nID) 
		{
			clsPageTemplateHeader objPageTemplate = null;
			clsPageHeader objPageHeader=null;
			clsPrj objPrj=null;
			clsObjNodeType tp;
			for (int i=0;i<treeView1.Nodes.Count;i++)
			{
				tp = (clsObjNodeType)treeView1.Nodes[i].Tag;
				if (selectType == enumObjNodeTypes.PAGETEMPLATE) 
				{
					if (tp.type == enumObjNodeTypes.PAGETEMPLATE)
					{
						objPageTemplate = (clsPageTemplateHeader)tp.data;
						if (nID == objPageTemplate.pageTemplateID) 
						{
							treeView1.SelectedNode = treeView1.Nodes[i];
							return;
						}
					}
				} 
				else if (selectType == enumObjNodeTypes.PAGE) 
				{
					if (tp.type == enumObjNodeTypes.PAGE)
					{
						objPageHeader = (clsPageHeader)tp.data;
						if (nID == objPageHeader.pageID) 
						{
							treeView1.SelectedNode = treeView1.Nodes[i];
							return;
						}
					}
				}
				else 
				{
					if (tp.type == enumObjNodeTypes.PRJ)
					{
						objPrj = (clsPrj)tp.data;
						if (nID == objPrj.nPrjID) 
						{
							treeView1.SelectedNode = treeView1.Nodes[i];
							return;
						}
					}
					else if (tp.type == enumObjNodeTypes.CONTROL)
					{
						objControl = (clsControlHeader)tp.data;
						if (nID == objControl.ControlID) 
						{
							treeView1.SelectedNode = treeView1.Nodes[i];
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the tree from all projects, or from the performer list for the Performer and
		/// Property kinds, and records the kind to accept. In the loadAllProjects calls, each
		/// deeper kind passes one more true flag. Property mode also copies the recent-properties
		/// cache into listBox2.
		/// </summary>
		public void LoadData(enumPageDlgSelect tp, Type objTp, EPControl.IPerformer pOwner) 
		{
			requestType = objTp;
			if (tp == enumPageDlgSelect.Project) 
			{
				this.Text = "Select project";
				selectType = enumObjNodeTypes.PRJ;
				clsObjNodeType.loadAllProjects(this, treeView1.Nodes, false, false, false, false, false);
			} 
			else if (tp == enumPageDlgSelect.PageTemplate) 
			{
				this.Text = "Select page template";
				selectType = enumObjNodeTypes.PAGETEMPLATE;
				clsObjNodeType.loadAllProjects(this, treeView1.Nodes, true, false, false, false, false);
			} 
			else if (tp == enumPageDlgSelect.Page) 
			{
				this.Text = "Select page";
				clsObjNodeType.loadAllProjects(this, treeView1.Nodes, true, true, false, false, false);
				selectType = enumObjNodeTypes.PAGE;
			} 
			else if (tp == enumPageDlgSelect.Control) 
			{
				this.Text = "Select control";
				clsObjNodeType.loadAllProjects(this, treeView1.Nodes, true, true, true, false, false);
				selectType = enumObjNodeTypes.CONTROL;
			} 
			else if (tp == enumPageDlgSelect.Performer)
			{
				this.Text = "Select performer";
				clsObjNodeType.LoadPerformers(treeView1, true, false, false, null);
				selectType = enumObjNodeTypes.PERFORMER;
			} 
			else if (tp == enumPageDlgSelect.Property)
			{
				this.Text = "Select property";
				clsObjNodeType.LoadPerformers(treeView1, true, true, false, pOwner);
				selectType = enumObjNodeTypes.PROPERTY;
				if (mruProperties!=null) 
				{
					for (int i=0;i<mruProperties.Count;i++) 
					{
						listBox2.Items.Add(mruProperties[i]);
					}
				}
			} 
			else 
			{
				this.Text = "Select performer";
				clsObjNodeType.loadAllProjects(this, treeView1.Nodes, true, true, true, true, false);
				selectType = enumObjNodeTypes.ALL;
			}
		}

		/// <summary>
		/// With a library item, the project is built from that item's ID and name, and PrjID is
		/// ignored. Otherwise the project is read by ID.
		/// </summary>
		public void LoadData(enumPageDlgSelect tp, int PrjID) 
		{
			clsPrj objPrj = null;
			if (this.objLib!=null)
			{
				objPrj = new clsPrj();
				objPrj.nPrjID = objLib.ItemID;
				objPrj.sPrjName = objLib.ItemName;
			}
			else
				objPrj = frmMain.objMainForm.objPrj.readPrj(PrjID);
			LoadData(tp, objPrj);
		}

		/// <summary>
		/// Loads a single project. In this overload the Property kind loads down to controls and
		/// accepts control nodes, not property nodes.
		/// </summary>
		public void LoadData(enumPageDlgSelect tp, clsPrj objPrj) 
		{
			if (tp == enumPageDlgSelect.Project) 
			{
				this.Text = "Select project";
				selectType = enumObjNodeTypes.PRJ;
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, false, false, false, false, false);
			} 
			else if (tp == enumPageDlgSelect.PageTemplate) 
			{
				this.Text = "Select page template";
				selectType = enumObjNodeTypes.PAGETEMPLATE;
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, true, false, false, false, false);
			} 
			else if (tp == enumPageDlgSelect.Page) 
			{
				this.Text = "Select page";
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, true, true, false, false, false);
				selectType = enumObjNodeTypes.PAGE;
			} 
			else if (tp == enumPageDlgSelect.Control) 
			{
				this.Text = "Select performer";
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, true, true, true, false, false);
				selectType = enumObjNodeTypes.CONTROL;
			} 
			else if (tp == enumPageDlgSelect.Property)
			{
				this.Text = "Select property";
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, true, true, true, false, false);
				selectType = enumObjNodeTypes.CONTROL;
			} 
			else if (tp == enumPageDlgSelect.Performer)
			{
				this.Text = "Select performer";
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, true, true, true, false, false);
				selectType = enumObjNodeTypes.PERFORMER;
			} 
			else 
			{
				this.Text = "Select object";
				clsObjNodeType.loadPrj(this, treeView1.Nodes, objPrj, true, true, true, true, false);
				selectType = enumObjNodeTypes.ALL;
			}
		}

		/// <summary>
		/// Blocks until the dialog closes. A stored exception is rethrown only when the outcome is
		/// false, so a later successful pick hides an earlier failure.
		/// </summary>
		public bool Start(Form owner) 
		{
			clsAppGlobals.ShowModule(this, owner);
			if (!bRet && excp!=null)
				throw excp;
			return bRet;
		}

		/// <summary>
		/// Loads children on first expansion. If the not-yet-loaded marker's tag is a
		/// NodeProperties, it does the loading with its LoadType copied into type. Otherwise the
		/// expanding node's own tag loads the level.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			TreeNode treeNode = e.Node;
			if (treeNode!=null) 
			{
				TreeNode n = clsObjNodeType.RemoveNodeToBeLoaded(treeNode.Nodes);
				if (n!=null) 
				{
					clsObjNodeType tp;
					if (n.Tag is NodeProperties)
					{
						tp = n.Tag as NodeProperties;
						tp.type=((NodeProperties)tp).LoadType;
					}
					else
						tp = (clsObjNodeType)treeNode.Tag;
					tp.imgMan = this;
					tp.LoadNextLevel(treeNode.Nodes, requestType);
				}
			}
		}

		/// <summary>
		/// Reapplies the layout each time the form is activated, so the designer positions never
		/// remain on screen.
		/// </summary>
		private void DLGselPage_Activated(object sender, System.EventArgs e)
		{
			DLGselPage_Resize(null, null);
		}

		#region IImageListMan Members

		/// <summary>
		/// Delegates to the manager that shares the tree's image list.
		/// </summary>
		public int GetImageIndex(EPControl.IPerformer p)
		{
			return imgMan.GetImageIndex(p);
		}

		public bool UseDefaultIcon
		{
			get	{	return true;	}
		}

		/// <summary>
		/// Returns positions in imageListTreeview for the standard icon kinds. Method and Action
		/// share the same image, and any unlisted kind falls back to index 0.
		/// </summary>
		public int StandardImage(enumProjectIcons ico)
		{
			switch (ico) 
			{
				case enumProjectIcons.Event		:	return 16;
				case enumProjectIcons.Events		:	return 15;
				case enumProjectIcons.Method		:	return 10;
				case enumProjectIcons.Methods		:	return 9;
				case enumProjectIcons.Action		:	return 10;
				case enumProjectIcons.Properties	:	return 6;
				case enumProjectIcons.Property	:	return 7;
				case enumProjectIcons.MultiPropDialog:		return 13;
				case enumProjectIcons.MultiPropList:		return 14;
				case enumProjectIcons.Property_Readonly:	return 17;
				case enumProjectIcons.Property_event:		return 18;
				case enumProjectIcons.Property_method:		return 19;
				case enumProjectIcons.Property_performer:	return 20;
				case enumProjectIcons.Property_performer_readOnly:	return 21;
				default:							return 0;
			}
		}

		#endregion

		#region IImageListMan Members

		public EPControl.LibItemData GetLibItem()
		{
			return objLib;
		}

		#endregion

		#region IImageListMan Members

		/// <summary>
		/// Always reports indexed child creation to the tree-loading code.
		/// </summary>
		public EPControl.enumChildCreation CreationType
		{
			get
			{
				return enumChildCreation.Indexed;
			}
		}

		#endregion

		/// <summary>
		/// Converts the accepted node into a page/control pair. An application gives 0/0, a page
		/// gives its ID with control 0, and a control gives its page's ID and its own ID. Any other
		/// kind is not added. bRet is reset so that closing the form does not count a pick as a
		/// confirmed result. A pair already in the list is skipped, so choosing page 5 twice adds
		/// (5, 0) once.
		/// </summary>
		private void btSelect_Click(object sender, System.EventArgs e)
		{
			if (makeSelection()) 
			{
				// Add what was selected into the list of performers
				bool add=true;
				clsPerformer pf=new clsPerformer();
				bRet=false;
				switch (this.retType)
				{
					case enumObjNodeTypes.APP:
						pf.ControlID=0;
						pf.PageID=0;
						break;
					case enumObjNodeTypes.CONTROL:
						pf.ControlID=this.objControl.ControlID;
						pf.PageID=this.objControl.objPageHeader.pageID;
						break;
					case enumObjNodeTypes.PAGE:
						pf.ControlID=0;
						pf.PageID=this.objPageHeader.pageID;
						break;
					default:
						add=false;
						break;
				}
				if (add)
				{
					// make sure that we do not have this item yet
					for (int i=0;i<listBox1.Items.Count;i++)
					{
						clsPerformer p=listBox1.Items[i] as clsPerformer;
						if (p.ControlID==pf.ControlID && p.PageID==pf.PageID)
							return;
					}
					listBox1.Items.Add(pf);
				}
			}
		}

		/// <summary>
		/// Removes the highlighted entry. It does nothing when no entry is selected.
		/// </summary>
		private void btDel_Click(object sender, System.EventArgs e)
		{
			int index=listBox1.SelectedIndex;
			if (index>=0)
				listBox1.Items.RemoveAt(index);
		}

		/// <summary>
		/// Double-click adds to the collection only in multiple-selection mode. In single mode it
		/// does nothing.
		/// </summary>
		private void treeView1_DoubleClick(object sender, System.EventArgs e)
		{
			if (bMultipleSelect)
			{
				btSelect_Click(sender,e);
			}
		}

		/// <summary>
		/// Rebuilds a property reference from the cached entry and selects it in the tree. This
		/// happens only when selectType is PROPERTY, which only the performer-based LoadData
		/// overload sets.
		/// </summary>
		private void listBox2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index=listBox2.SelectedIndex;
			if (index>=0) 
			{
				PropertyCache objCache = listBox2.Items[index] as PropertyCache;
				if (objCache!=null) 
				{
					clsPropPerformerProp p=new clsPropPerformerProp(objCache.Property);
					switch (selectType) 
					{
						case enumObjNodeTypes.PROPERTY:
							SelectProperty(p);
							break;
					}
				}
			}
		}
	}
}
