/*
 * Browses performer types in a tree and lists the selected type's properties, methods and events
 * in three tabs, with the selected member's description in a read-only notes box. The tree holds a
 * fixed "Built-in types" group plus whatever clsObjNodeType.LoadPerformerTypes adds. Two thin
 * picture boxes act as splitters: their drag handlers store a requested tree width or tab height
 * in nTVsize or nTBsize, and dlgPerformers_Resize lays out every control from those values.
 * Callers open the form through Start, which supplies the clsIPerformerTypes object the New and
 * Delete buttons use and rethrows any exception the toolbar handler recorded.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;

using Performer;
using EPControl;

namespace EP
{
	public class dlgPerformers : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.PictureBox picSplit;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageProperty;
		private System.Windows.Forms.TabPage tabPageEvent;
		private System.Windows.Forms.ImageList imageListTab;
		private System.Windows.Forms.ImageList imageListTools;
		private System.Windows.Forms.ToolBarButton btNew;
		private System.Windows.Forms.ToolBarButton btDel;
		private System.Windows.Forms.PictureBox picSplitH;
		private System.Windows.Forms.ListBox lstEvent;
		private System.Windows.Forms.ListBox lstProperty;
		/// <summary>
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Drag start state: x0 and y0 hold the pointer position in form coordinates at mouse down,
		/// and width0 and height0 hold the tree width and tab height at that moment.
		/// </summary>
		private int y0, width0, height0, x0 = 0;
		/// <summary>
		/// Both splitters share this flag, so mouse capture is taken only on the first accepted
		/// move of a drag.
		/// </summary>
		private bool bSizing = false;
		/// <summary>
		/// These are the requested tree width and tab control height; dlgPerformers_Resize may
		/// shrink them to fit the client area.
		/// </summary>
		private int nTVsize = 228, nTBsize = 188;
		private System.Windows.Forms.TextBox txtNotes;
		private System.Windows.Forms.ImageList imageListTreeView;
		private System.Windows.Forms.TabPage tabPageMethod;
		private System.Windows.Forms.ListBox lstMethod;
		/// <summary>
		/// Set by toolBar1_ButtonClick when it fails, and thrown by Start.
		/// </summary>
		private Exception excp = null;
		private clsIPerformerTypes objTypes = null;


		public dlgPerformers()
		{
			//
			// Windows Form 디자이너 지원에 필요합니다.
			//
			InitializeComponent();

			// Splitters are made 3 px thick, replacing the designer's 8 px, to match the 3 px gap
			// dlgPerformers_Resize leaves after the tree.
			picSplit.Width = 3;
			picSplit.Top = toolBar1.Height;
			picSplitH.Height = 3;

			// The group node has no data, so selecting it shows empty lists and keeps Delete
			// hidden.
			clsObjNodeType objNode = new clsObjNodeType();
			objNode.type = enumObjNodeTypes.ASSEMBLY;
			System.Windows.Forms.TreeNode node = new TreeNode("Built-in types");
			node.Tag = objNode;
			treeView1.Nodes.Add(node);
			objNode = new clsObjNodeType();
			objNode.data = frmMain.objApp;
			objNode.type = enumObjNodeTypes.PERFORMERTYPE;
			TreeNode node1 = new TreeNode("Application");
			node1.Tag = objNode;
			node.Nodes.Add(node1);
			objNode = new clsObjNodeType();
			// A new EPForm instance is stored so its members can be listed like any other
			// IPerformer.
			objNode.data = new EPForm();
			objNode.type = enumObjNodeTypes.PERFORMERTYPE;
			node1 = new TreeNode("EPForm");
			node1.Tag = objNode;
			node.Nodes.Add(node1);

			// Loaded nodes are added at root level, beside the built-in group.
			clsObjNodeType.LoadPerformerTypes(treeView1.Nodes, this.imageListTreeView);
			dlgPerformers_Resize(null, null);
			Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)58);
			// Tab pages are indexed in the order they were added to tabControl1: 0 Property, 1
			// Method, 2 Event.
			tabControl1.TabPages[0].Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)59);
			tabControl1.TabPages[1].Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)60);
			tabControl1.TabPages[2].Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)61);
			toolBar1.Buttons[0].Text = frmMain.objUIText.GetText(ep.objUIForms,(ushort)62);
		}

		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form 디자이너에서 생성한 코드
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgPerformers));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btNew = new System.Windows.Forms.ToolBarButton();
			this.btDel = new System.Windows.Forms.ToolBarButton();
			this.imageListTools = new System.Windows.Forms.ImageList(this.components);
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
			this.picSplit = new System.Windows.Forms.PictureBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageProperty = new System.Windows.Forms.TabPage();
			this.lstProperty = new System.Windows.Forms.ListBox();
			this.tabPageEvent = new System.Windows.Forms.TabPage();
			this.lstEvent = new System.Windows.Forms.ListBox();
			this.tabPageMethod = new System.Windows.Forms.TabPage();
			this.lstMethod = new System.Windows.Forms.ListBox();
			this.imageListTab = new System.Windows.Forms.ImageList(this.components);
			this.txtNotes = new System.Windows.Forms.TextBox();
			this.picSplitH = new System.Windows.Forms.PictureBox();
			this.tabControl1.SuspendLayout();
			this.tabPageProperty.SuspendLayout();
			this.tabPageEvent.SuspendLayout();
			this.tabPageMethod.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.btNew,
																						this.btDel});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageListTools;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(520, 42);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btNew
			// 
			this.btNew.ImageIndex = 0;
			this.btNew.Text = "New";
			// 
			// btDel
			// 
			this.btDel.ImageIndex = 1;
			this.btDel.Text = "Delete";
			this.btDel.Visible = false;
			// 
			// imageListTools
			// 
			this.imageListTools.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListTools.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTools.ImageStream")));
			this.imageListTools.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// treeView1
			// 
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageListTreeView;
			this.treeView1.Location = new System.Drawing.Point(0, 40);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(228, 136);
			this.treeView1.TabIndex = 1;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			// 
			// imageListTreeView
			// 
			this.imageListTreeView.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
			this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// picSplit
			// 
			this.picSplit.BackColor = System.Drawing.SystemColors.ControlDark;
			this.picSplit.Cursor = System.Windows.Forms.Cursors.VSplit;
			this.picSplit.Location = new System.Drawing.Point(240, 40);
			this.picSplit.Name = "picSplit";
			this.picSplit.Size = new System.Drawing.Size(8, 96);
			this.picSplit.TabIndex = 6;
			this.picSplit.TabStop = false;
			this.picSplit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picSplit_MouseUp);
			this.picSplit.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picSplit_MouseMove);
			this.picSplit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSplit_MouseDown);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageProperty);
			this.tabControl1.Controls.Add(this.tabPageMethod);
			this.tabControl1.Controls.Add(this.tabPageEvent);
			this.tabControl1.ImageList = this.imageListTab;
			this.tabControl1.Location = new System.Drawing.Point(272, 40);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(200, 184);
			this.tabControl1.TabIndex = 7;
			this.tabControl1.TabIndexChanged += new System.EventHandler(this.tabControl1_TabIndexChanged);
			// 
			// tabPageProperty
			// 
			this.tabPageProperty.Controls.Add(this.lstProperty);
			this.tabPageProperty.ImageIndex = 0;
			this.tabPageProperty.ImeMode = System.Windows.Forms.ImeMode.AlphaFull;
			this.tabPageProperty.Location = new System.Drawing.Point(4, 23);
			this.tabPageProperty.Name = "tabPageProperty";
			this.tabPageProperty.Size = new System.Drawing.Size(192, 157);
			this.tabPageProperty.TabIndex = 0;
			this.tabPageProperty.Text = "Properties";
			this.tabPageProperty.ToolTipText = "Show all properties";
			// 
			// lstProperty
			// 
			this.lstProperty.Location = new System.Drawing.Point(0, 0);
			this.lstProperty.Name = "lstProperty";
			this.lstProperty.Size = new System.Drawing.Size(160, 160);
			this.lstProperty.TabIndex = 0;
			this.lstProperty.SelectedIndexChanged += new System.EventHandler(this.lstProperty_SelectedIndexChanged);
			// 
			// tabPageEvent
			// 
			this.tabPageEvent.Controls.Add(this.lstEvent);
			this.tabPageEvent.ImageIndex = 1;
			this.tabPageEvent.Location = new System.Drawing.Point(4, 23);
			this.tabPageEvent.Name = "tabPageEvent";
			this.tabPageEvent.Size = new System.Drawing.Size(192, 157);
			this.tabPageEvent.TabIndex = 1;
			this.tabPageEvent.Text = "Events";
			this.tabPageEvent.ToolTipText = "Show all events";
			// 
			// lstEvent
			// 
			this.lstEvent.Location = new System.Drawing.Point(0, 0);
			this.lstEvent.Name = "lstEvent";
			this.lstEvent.Size = new System.Drawing.Size(160, 160);
			this.lstEvent.TabIndex = 0;
			this.lstEvent.SelectedIndexChanged += new System.EventHandler(this.lstEvent_SelectedIndexChanged);
			// 
			// tabPageMethod
			// 
			this.tabPageMethod.Controls.Add(this.lstMethod);
			this.tabPageMethod.ImageIndex = 2;
			this.tabPageMethod.Location = new System.Drawing.Point(4, 23);
			this.tabPageMethod.Name = "tabPageMethod";
			this.tabPageMethod.Size = new System.Drawing.Size(192, 157);
			this.tabPageMethod.TabIndex = 2;
			this.tabPageMethod.Text = "Methods";
			this.tabPageMethod.ToolTipText = "Show all methods";
			// 
			// lstMethod
			// 
			this.lstMethod.Location = new System.Drawing.Point(0, 0);
			this.lstMethod.Name = "lstMethod";
			this.lstMethod.Size = new System.Drawing.Size(160, 160);
			this.lstMethod.TabIndex = 1;
			this.lstMethod.SelectedIndexChanged += new System.EventHandler(this.lstMethod_SelectedIndexChanged);
			// 
			// imageListTab
			// 
			this.imageListTab.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListTab.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTab.ImageStream")));
			this.imageListTab.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// txtNotes
			// 
			this.txtNotes.Location = new System.Drawing.Point(184, 240);
			this.txtNotes.Multiline = true;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.ReadOnly = true;
			this.txtNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtNotes.Size = new System.Drawing.Size(136, 48);
			this.txtNotes.TabIndex = 8;
			this.txtNotes.Text = "";
			// 
			// picSplitH
			// 
			this.picSplitH.BackColor = System.Drawing.SystemColors.ControlDark;
			this.picSplitH.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.picSplitH.Location = new System.Drawing.Point(304, 224);
			this.picSplitH.Name = "picSplitH";
			this.picSplitH.Size = new System.Drawing.Size(135, 8);
			this.picSplitH.TabIndex = 9;
			this.picSplitH.TabStop = false;
			this.picSplitH.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picSplitH_MouseUp);
			this.picSplitH.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picSplitH_MouseMove);
			this.picSplitH.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSplitH_MouseDown);
			// 
			// dlgPerformers
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 280);
			this.Controls.Add(this.picSplitH);
			this.Controls.Add(this.txtNotes);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.picSplit);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.toolBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgPerformers";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Performer types";
			this.Resize += new System.EventHandler(this.dlgPerformers_Resize);
			this.tabControl1.ResumeLayout(false);
			this.tabPageProperty.ResumeLayout(false);
			this.tabPageEvent.ResumeLayout(false);
			this.tabPageMethod.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void dlgPerformers_Resize(object sender, System.EventArgs e)
		{
			// The tree sits under the toolbar and fills the remaining height.
			treeView1.Left = 0;
			treeView1.Top = toolBar1.Height;
			if (ClientSize.Height > toolBar1.Height)
				treeView1.Height = ClientSize.Height - toolBar1.Height;
			// The requested width is used while it leaves at least 18 px on the right. Example:
			// with client width 520, a request of 228 gives 228; with client width 200, the width
			// becomes 182.
			if (this.nTVsize < this.ClientSize.Width - 18)
				treeView1.Width = this.nTVsize;
			else
			{
				if (ClientSize.Width > 18)
					treeView1.Width = ClientSize.Width - 18;
			}
			tabControl1.Top = toolBar1.Height;
			tabControl1.Left = treeView1.Width + 3;

			// Same rule vertically: with client height 280 and a 42 px toolbar, the limit is 280 -
			// 42 - 18 = 220, so the default of 188 is kept.
			if (this.nTBsize < ClientSize.Height - tabControl1.Top - 18)
				tabControl1.Height = this.nTBsize;
			else
			{
				if (ClientSize.Height > 18 + tabControl1.Top)
					tabControl1.Height = ClientSize.Height - 18 - tabControl1.Top;
			}
			if (ClientSize.Width > tabControl1.Left+1)
				tabControl1.Width = ClientSize.Width - tabControl1.Left - 1;
			// The vertical splitter fills the 3 px gap; the horizontal splitter and the notes box
			// stack directly under the tabs at the same left edge and width.
			picSplit.Left = treeView1.Width;
			picSplit.Height = treeView1.Height;
			picSplitH.Left = tabControl1.Left;
			picSplitH.Top = tabControl1.Top + tabControl1.Height;
			picSplitH.Width = tabControl1.Width;
			txtNotes.Left = tabControl1.Left;
			txtNotes.Top = picSplitH.Top + picSplitH.Height + 1;
			txtNotes.Width = tabControl1.Width;
			if (ClientSize.Height > txtNotes.Top)
				txtNotes.Height = ClientSize.Height - txtNotes.Top;

			// The three lists share one size derived from the tab control's client area, keeping
			// lstProperty's designer Top of 0.
			lstProperty.Left = 0;
			lstProperty.Width = tabControl1.ClientSize.Width-3;
			if (tabControl1.ClientSize.Height - lstProperty.Top - 16 > 0)
				lstProperty.Height = tabControl1.ClientSize.Height - lstProperty.Top - 16;
			lstEvent.Left = 0;
			lstEvent.Top = lstProperty.Top;
			lstEvent.Width = tabControl1.ClientSize.Width-3;
			lstEvent.Height = lstProperty.Height;
			lstMethod.Left = 0;
			lstMethod.Top = lstProperty.Top;
			lstMethod.Width = tabControl1.ClientSize.Width-3;
			lstMethod.Height = lstProperty.Height;
		}

		private void picSplit_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// e.X is relative to the splitter, so adding its Left converts it to form coordinates.
			x0 = e.X + picSplit.Left;
			width0 = treeView1.Width;
		}

		private void picSplit_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
                // New tree width = start width + pointer travel. Example: x0 = 229 and width0 =
                // 228; a later move at e.X = 21 with Left = 228 gives 21 - 229 + 228 + 228 = 248.
                int x = e.X - x0 + width0 + this.picSplit.Left;
                // Positions outside 3 to ClientSize.Width - 6 are ignored, leaving the last
                // accepted width.
                if (x > 3)
                    if (x < this.ClientSize.Width - 6)
                    {
                        if (bSizing == false)
                        {
                            bSizing = true;
                            // Capture keeps mouse moves arriving when the pointer leaves the thin
                            // bar.
                            picSplit.Capture = true;
                        }
                        nTVsize = x;
                        dlgPerformers_Resize(this, null);
                    }
			}
		}

		private void picSplit_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Stores the width actually applied, which may have been clamped, then ends the drag.
			nTVsize = treeView1.Width;
			picSplit.Capture = false;
			bSizing = false;
		}

		private void picSplitH_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Computes the new tab control height in the same way as the vertical splitter; it
				// is accepted only between 8 and ClientSize.Height - 18.
				int y = e.Y - y0 + height0 + picSplitH.Top;
				if (y > 8)
					if (y < ClientSize.Height - 18)
					{
						if (bSizing == false)
						{
							bSizing = true;
							picSplitH.Capture = true;
						}
						nTBsize = y;
                        dlgPerformers_Resize(this, null);
					}
			}
		}

		private void picSplitH_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			y0 = e.Y + picSplitH.Top;
			height0 = tabControl1.Height;
		}

		private void picSplitH_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Stores the height actually applied and ends the drag.
			nTBsize = tabControl1.Height;
			picSplitH.Capture = false;
			bSizing = false;
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The notes box is not cleared here.
			lstProperty.Items.Clear();
			lstEvent.Items.Clear();
			lstMethod.Items.Clear();
			// Delete is offered for an added DLL of performer types (or a type of it), not for the
			// built-in types.
			TreeNode nodeDll = treeView1.SelectedNode == null ? null : (treeView1.SelectedNode.Parent ?? treeView1.SelectedNode);
			btDel.Visible = nodeDll != null && nodeDll.Tag is clsObjNodeType && ((clsObjNodeType)nodeDll.Tag).data is clsTypeAssembly;
			if (treeView1.SelectedNode != null)
			{
				// Each node's Tag is cast directly to clsObjNodeType.
				clsObjNodeType objNode = (clsObjNodeType) treeView1.SelectedNode.Tag;
				switch (objNode.type)
				{
					case enumObjNodeTypes.ASSEMBLY:
						break;
					case enumObjNodeTypes.PERFORMERTYPE:
						IPerformer objPer = objNode.data as IPerformer;
						if (objPer != null)
						{
							// Members are listed only for IPerformer data that is not a
							// Performer.Performer; other nodes leave the lists empty.
							if (!(objPer is Performer.Performer))
							{
								for(int i=0;i<objPer.Count;i++)
								{
									clsListItem objItem = new clsListItem();
									objItem.index = i;
									objItem.name = objPer.GetPropertyName(i);
									objItem.description = objPer.GetPropertyDesc(i);
									objItem.data = objPer;
									lstProperty.Items.Add(objItem);
								}
								for (int i=0;i<objPer.getEventCount();i++)
								{
									clsListItem objItem = new clsListItem();
									objItem.index = i;
									// Events are read by position, and each name and description
									// is looked up through that event's ID.
									objItem.name = objPer.getEventNameByID(objPer.getEventByIndex(i).ID);
									objItem.description = objPer.getEventDescByID(objPer.getEventByIndex(i).ID);
									objItem.data = objPer;
									lstEvent.Items.Add(objItem);
								}
								for (int i=0;i<objPer.getMethodCount();i++)
								{
									clsListItem objItem = new clsListItem();
									objItem.index = i;
									clsMethod objMeth=objPer.getMethod(i);
									// Null methods are skipped while i keeps counting, so an
									// item's index is its getMethod index, not its row in the
									// list.
									if (objMeth!=null)
									{
										objItem.name = objMeth.MethodName;
										objItem.description = objMeth.MethodDesc;
										objItem.data = objPer;
										lstMethod.Items.Add(objItem);
									}
								}
							}
						}
						break;
				}
			}		
		}

		private void lstProperty_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A selected row shows its description; no selection clears the notes.
			if (lstProperty.SelectedIndex >= 0)
			{
				clsListItem objItem = (clsListItem) lstProperty.Items[lstProperty.SelectedIndex];
				txtNotes.Text = objItem.description;
			}
			else txtNotes.Text = "";
		}

		private void lstEvent_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstEvent.SelectedIndex >= 0)
			{
				clsListItem objItem = (clsListItem) lstEvent.Items[lstEvent.SelectedIndex];
				txtNotes.Text = objItem.description;
			}
			else txtNotes.Text = "";
		}

		private void tabControl1_TabIndexChanged(object sender, System.EventArgs e)
		{
			switch (tabControl1.SelectedIndex)
			{
				case 0:
					lstEvent_SelectedIndexChanged(null, null);
					break;
				case 1:
					lstEvent_SelectedIndexChanged(null, null);
					break;
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				// The button's position decides the action: 0 is New and 1 is Delete.
				switch (toolBar1.Buttons.IndexOf(e.Button))
				{
					case 0:		// New
						System.Windows.Forms.DialogResult intr = objTypes.ShowAddDialog(this);
						if (intr == System.Windows.Forms.DialogResult.OK)
						{
							// On OK the whole tree is cleared and refilled only by
							// LoadPerformerTypes, so the built-in group from the constructor is
							// not re-added. The toolbox is then closed and clsToolList.AddTypes is
							// called.
							treeView1.Nodes.Clear();
							ClearContents();
							clsObjNodeType.LoadPerformerTypes(treeView1.Nodes, this.imageListTreeView);
							frmMain.CloseToolbox();
							clsToolList.AddTypes();
						}
						else if (intr == System.Windows.Forms.DialogResult.Abort)
						{
							// Abort is passed on as this form's result before closing.
							DialogResult = intr;
							Close();
						}
						break;
					case 1:		// Delete
					{
						if (treeView1.SelectedNode != null)
						{
							System.Windows.Forms.TreeNode objNode = treeView1.SelectedNode;
							clsObjNodeType objObj = treeView1.SelectedNode.Tag as clsObjNodeType;
							// When a type node is selected, its parent assembly node is used, so
							// the whole assembly is offered for deletion.
							if (objObj.type == enumObjNodeTypes.PERFORMERTYPE)
							{
								objNode = treeView1.SelectedNode.Parent;
								objObj = objNode.Tag as clsObjNodeType;
							}
							clsTypeAssembly objTA = objObj.data as clsTypeAssembly;
							if ( objTypes.ShowDelDialog(this, objTA) )
							{
								// The node is removed only when ShowDelDialog returns true.
								objNode.Remove();
								ClearContents();
								frmMain.CloseToolbox();
								clsToolList.AddTypes();
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
	            // The message and stack trace are wrapped into a new exception, kept in excp, and
	            // the form closes so that Start can rethrow it.
	            String str = "\r\n***********************************\r\n";
	            str += ex.Message + "\r\n" + ex.StackTrace;
	            excp = new Exception(str);
	            Close();
			}
		}
		private void ClearContents()
		{
			lstProperty.Items.Clear();
			lstEvent.Items.Clear();
			lstMethod.Items.Clear();
			txtNotes.Text = "";
		}
		public void Start(clsIPerformerTypes objTypes0, System.Windows.Forms.Form frmOwner)
		{
			objTypes = objTypes0;
			// The exception is checked only after clsAppGlobals.ShowModule returns.
			clsAppGlobals.ShowModule(this, frmOwner);
            if (excp != null)
            	throw excp;
		}


		private void lstMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Unlike the property and event lists, an empty selection leaves the notes unchanged.
			if (lstMethod.SelectedIndex >= 0)
			{
				clsListItem objItem = lstMethod.Items[lstMethod.SelectedIndex] as clsListItem;
				txtNotes.Text = objItem.description;
			}
		}
		/// <summary>
		/// Returns the live tree control, not a copy.
		/// </summary>
		public System.Windows.Forms.TreeView GetTreeView()
		{
			return treeView1;
		}
	}
}
