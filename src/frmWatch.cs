/*
 * A tool window that shows the application, its pages and their controls as a tree on the left,
 * and a read-only grid of the selected object's properties on the right. A label between them
 * works as a draggable splitter. Tree levels load lazily: BeforeExpand removes a marker child and
 * loads the next level, but puts the marker back for a page the page ring cannot find. Selecting a
 * node resolves its tag data to an IPerformer and rebuilds a DataSet of its properties, shown
 * through the "Properties" table style set up in the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace EP
{
	public class frmWatch : System.Windows.Forms.Form, IImageListMan
	{
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Label lblSep;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListTreeview;
		private System.Windows.Forms.Label lblInfo;
		
		/// <summary>
		/// Mouse X inside lblSep at mouse down; MouseMove subtracts it so the splitter moves by the
		/// drag distance rather than jumping to the cursor.
		/// </summary>
		int x0 = 0;
		System.Data.DataSet ds;
		ImageListMan imgMan = new ImageListMan();

        public frmWatch()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// GetImageIndex delegates to imgMan, so imgMan shares the image list that the tree
			// displays.
			imgMan.ImgList = imageListTreeview;
			clsObjNodeType.LoadPerformers(treeView1, true, false, false, null);
			// The style's mapping name must match the table name built in showProperties, or the
			// grid falls back to default columns and widths.
			DataGridTableStyle dgcs = new DataGridTableStyle();
			DataGridColumnStyle statColStyle;

			// Property table styles
			dgcs.MappingName = "Properties"; 
			statColStyle = new DataGridTextBoxColumn();
			statColStyle.MappingName = "PropertyName";
			statColStyle.HeaderText = "PropertyName"; 
			statColStyle.Width = 80;
			dgcs.GridColumnStyles.Add(statColStyle);
			statColStyle = new DataGridTextBoxColumn();
			statColStyle.MappingName = "Item";
			statColStyle.HeaderText = "Item";
			statColStyle.Width = 30;
			dgcs.GridColumnStyles.Add(statColStyle);
			statColStyle = new DataGridTextBoxColumn();
			statColStyle.MappingName = "PropertyValue";
			statColStyle.HeaderText = "PropertyValue";
			statColStyle.Width = 160;
			dgcs.GridColumnStyles.Add(statColStyle);
			this.dataGrid1.TableStyles.Add(dgcs);
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmWatch));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.lblSep = new System.Windows.Forms.Label();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.imageListTreeview = new System.Windows.Forms.ImageList(this.components);
			this.lblInfo = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageListTreeview;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(192, 264);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			// 
			// lblSep
			// 
			this.lblSep.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.lblSep.Cursor = System.Windows.Forms.Cursors.VSplit;
			this.lblSep.Location = new System.Drawing.Point(192, 0);
			this.lblSep.Name = "lblSep";
			this.lblSep.Size = new System.Drawing.Size(6, 264);
			this.lblSep.TabIndex = 1;
			this.lblSep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseMove);
			this.lblSep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseDown);
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(200, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.Size = new System.Drawing.Size(192, 264);
			this.dataGrid1.TabIndex = 2;
			// 
			// imageListTreeview
			// 
			this.imageListTreeview.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListTreeview.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeview.ImageStream")));
			this.imageListTreeview.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lblInfo
			// 
			this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblInfo.Location = new System.Drawing.Point(224, 264);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.TabIndex = 3;
			this.lblInfo.Text = "This page is not in memory";
			this.lblInfo.Visible = false;
			// 
			// frmWatch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 266);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.lblSep);
			this.Controls.Add(this.treeView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
			this.Name = "frmWatch";
			this.Text = "Property Inspector"; 
			this.TopMost = true;
            this.Resize += new System.EventHandler(this.frmWatch_Resize);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void frmWatch_Resize(object sender, System.EventArgs e)
		{
			// Leaves a 2-pixel right margin: a client width of 392 with the grid at 200 gives 190.
			// Widths of 10 or less are skipped so the grid never collapses.
			int w = this.ClientSize.Width - dataGrid1.Left - 2;
			if (w > 10) 
			{
				dataGrid1.Width = w;
			}
			treeView1.Height = this.ClientSize.Height;
			lblSep.Height = this.ClientSize.Height;
			dataGrid1.Height = this.ClientSize.Height;
			// lblInfo sits exactly over the grid, so when the grid is hidden for a page not in
			// memory the message takes its place.
			lblInfo.Location = dataGrid1.Location;
			lblInfo.Size = dataGrid1.Size;
		}

		private void lblSep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			x0 = e.X;
		}

		private void lblSep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left) 
			{
				// e.X is relative to the label, so a label at 192, pressed at x0 = 3 and dragged
				// to e.X = 13, gives left = 202.
				int left = lblSep.Left + e.X - x0;
				// left boundary detection
				if (left > 10) 
				{
					// right boundary dectection
					if (left < this.ClientSize.Width - 10) 
					{
						// The tree, splitter and grid move together only while left stays more
						// than 10 pixels from either client edge.
						lblSep.Left = left;
						treeView1.Width = left - treeView1.Left;
						dataGrid1.Left = left + lblSep.Width; 
						int w = this.ClientSize.Width - dataGrid1.Left - 2;
						if (w > 5) 
						{
							dataGrid1.Width = w;
						}
					}
				}
			}
		}

		private void showProperties(EPControl.IPerformer p)
		{
			// page name as caption
			dataGrid1.CaptionText = p.InstanceName + " - " + p.StaticTypeName;
			lblInfo.Visible = false;
			dataGrid1.Visible = true;

			// A fresh DataSet is built on each selection, and the binding at the end replaces the
			// previous one.
			ds = new System.Data.DataSet("Properties");
			// add tables
			ds.Tables.Add("Properties");
			// add columns
			ds.Tables["Properties"].Columns.Add("PropertyName");
			ds.Tables["Properties"].Columns.Add("Item");
			ds.Tables["Properties"].Columns.Add("PropertyValue");
			int count = p.Count;
			for (int i = 0; i < count; i++)
			{
				EPControl.clsPropertyDesc dsc = p[i];
				object[] row = new object[3];
				row[0] = p.GetPropertyName(i);
				// A multi-valued property gives one row per item, with the name only on the first.
				// If it has no items, it gives a single row holding just the name.
				if (dsc.objProperty.IsMultipleValued()) 
				{
					object index = null;
					object val = null;
					if (dsc.objProperty.GetFirstItem(ref index, ref val)) 
					{
						row[1] = index;
						row[2] = val;
						ds.Tables["Properties"].Rows.Add(row);
						// The row array is reused; Rows.Add copies its values, so clearing the
						// name affects only later rows.
						row[0] = "";
						// GetNextItem takes the current index and returns the following index and
						// value, ending the loop when it returns false.
						while (dsc.objProperty.GetNextItem(index, out index, out val)) 
						{
							row[1] = index;
							row[2] = val;
							ds.Tables["Properties"].Rows.Add(row);
						}
					} 
					else 
					{
						ds.Tables["Properties"].Rows.Add(row);
					}
				}
				else
				{
					row[1] = "";
					row[2] = dsc.objProperty.getCoreValue();
					ds.Tables["Properties"].Rows.Add(row);
				}
			}
			this.dataGrid1.SetDataBinding(ds, "Properties"); 
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			System.Windows.Forms.TreeNode node = treeView1.SelectedNode;
			if (node != null) 
			{
				EPControl.IPerformer performer = null;
				// Only app, page header and control header data yield a performer. Any other tag
				// leaves the grid showing the previous object.
				clsObjNodeType tag = node.Tag as clsObjNodeType;
				if (tag != null) 
				{
					clsApp app = tag.data as clsApp;
					if (app != null) 
					{
						performer = app;
					} 
					else 
					{
						clsPageHeader ph = tag.data as clsPageHeader;
						if (ph != null) 
						{
							// A disposed cached page is dropped and looked up again by ID. If the
							// lookup fails, the "not in memory" label replaces the grid.
							if (ph.objTemplate.page != null && ph.objTemplate.page.IsDisposed) 
							{
								ph.objTemplate.page = null;
							}
							if (ph.objTemplate.page == null) 
							{
								ph.objTemplate.page = frmMain.objMainForm.objPageRing.FindPageByID(ph.pageID);
							}
							if (ph.objTemplate.page != null)
							{
								performer = ph.objTemplate.page;
							}
							if (performer == null)
							{
								lblInfo.Visible = true;
								dataGrid1.Visible = false;
							}
						} 
						else 
						{
							clsControlHeader ch = tag.data as clsControlHeader;
							if (ch != null)
							{
								performer = ch.OwnerPerformer;
							}
						}
					}
				}
				if (performer != null) 
				{
					showProperties(performer);
				}
			}
		}

		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			System.Windows.Forms.TreeNode node = e.Node;
			if (node != null)
			{
				// get the mark node which indicates to load next level nodes in the tree								   
				System.Windows.Forms.TreeNode markNode = clsObjNodeType.RemoveNodeToBeLoaded(node.Nodes);
				if (markNode != null)  // load sub-nodes
				{
					clsObjNodeType parent = (clsObjNodeType)node.Tag;
					if (parent.type == enumObjNodeTypes.APP) 
					{
						// Application-level controls load through a page header with pageID 0 that
						// names this form as its image manager.
						clsPageHeader objectData = new clsPageHeader();
						objectData.pageID = 0;
						objectData.imgMan = this;
						objectData.pageName = "Application";
						clsObjNodeType.loadControls(node.Nodes, objectData, false, false, null);
					} 
					else 
					{
						bool loadPage = true;
						if (parent.dlgUsage == enumPageDlgSelect.Control && parent.type == enumObjNodeTypes.PAGE) 
						{
							clsPageHeader header = (clsPageHeader)parent.data;
							if (header.objTemplate.page != null && header.objTemplate.page.IsDisposed) 
							{
								header.objTemplate.page = null;
							}
							if (header.objTemplate.page == null) 
							{
								header.objTemplate.page = frmMain.objMainForm.objPageRing.FindPageByID(header.pageID);
								if (header.objTemplate.page == null) 
								{
									// free page, controls are not loaded!
									loadPage = false;
									// The marker goes back so a later expand retries once the page
									// is in memory.
									node.Nodes.Add(markNode);
								}
							}
						}
						if (loadPage) 
						{
							parent.LoadNextLevel(node.Nodes, null);
						}
					}
				}
			}
		}

		#region IImageListMan Members

		public int GetImageIndex(EPControl.IPerformer p)
		{
			return imgMan.GetImageIndex(p);
		}

		public bool UseDefaultIcon
		{
			get
			{
				return true;
			}
		}
		#endregion

		/// <summary>
		/// The Database icon maps to image index 22; every other icon maps to index 0.
		/// </summary>
		public int StandardImage(enumProjectIcons ico)
		{
			switch (ico)
			{
				case enumProjectIcons.Database:
					// databasename
					return 22;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public EPControl.LibItemData GetLibItem()
		{
			return null;
		}

		/// <summary>
		/// Always reports recursive child creation.
		/// </summary>
		public EPControl.enumChildCreation CreationType {
			get {
				return EPControl.enumChildCreation.Recursively;
			}
		}
	}
}
