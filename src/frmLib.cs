/*
 * Shows each library database as a root node in a tree on the left and the items of the selected
 * node in a read-only grid on the right, with a draggable bar between them. The constructor reads
 * the library names from Library, skips case-insensitive duplicates and names whose file is
 * absent, and adds one root per library; category nodes are read from the database only when a
 * node first expands. Selecting a node re-queries the grid. The toolbar changes libraries, items
 * and categories, and dragging a grid row onto another category of the same library adds a CatLib
 * link. The form also serves as its own IUIText entry so its captions can be edited.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using EPControl;
using Loader1;

namespace EP
{
	public class frmLib : System.Windows.Forms.Form,IUIText
	{
		/// <summary>
		/// Base for the text IDs made by TextID; index 3, for example, becomes 0 + 3 + 5410 = 5413.
		/// </summary>
		private const ushort nSubsetID = 5410;

		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton btInst;
		private System.Windows.Forms.ToolBarButton btNew;
		private System.Windows.Forms.ToolBarButton btAddLib;
		private System.Windows.Forms.ToolBarButton btDel;
		private System.Windows.Forms.ToolBarButton btAdd;
		private System.Windows.Forms.ToolBarButton btDelObj;
		private System.Windows.Forms.ToolBarButton inDist;
		private System.Windows.Forms.Label lblV;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton btDelCat;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.ToolBarButton btAddCat;
		private System.Windows.Forms.ToolBarButton btDelink;
		private System.Windows.Forms.ToolBarButton sep1;
		private System.Windows.Forms.ToolBarButton sep2;
		private System.Windows.Forms.ToolBarButton btEditObj;

		/// <summary>
		/// Shared by two gestures: the splitter drag stores its grab point here, and
		/// treeView1_DragOver reuses x0 and y0 as the pointer position at the last auto-scroll
		/// step.
		/// </summary>
		private int x0=0;
		private int y0=0;
		/// <summary>
		/// Library folder, set once from LibDir in the constructor and used by libFile and by the
		/// file search of the Load Lib button.
		/// </summary>
		private string sDir="";
		private string [] txtUI = null;
		/// <summary>
		/// Message texts are read by index through GetText(objMsg, n); the constructor sets
		/// defaults for indices 0 to 6.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages( 7, 0, "Library", 
																										5425, "Library");
		/// <summary>
		/// Data behind the grid, rebuilt by every refreshItems and set to null when a library is
		/// removed; the item buttons check it before reading a row.
		/// </summary>
		private DataSet ds=null;
		/// <summary>
		/// Set when a drag starts from the grid, read by DragOver and DragDrop, and cleared by
		/// clearDrag after a drop.
		/// </summary>
		private DragLibItem DragItem=null;
		/// <summary>
		/// Tree node currently painted as the drop target; it is painted white again whenever the
		/// target changes or the drag leaves or ends.
		/// </summary>
		private TreeNode ndDrop=null;
		/// <summary>
		/// Pixels the pointer must move (the larger of the X and Y distance) before edge
		/// auto-scroll takes another step.
		/// </summary>
		private int nDeltaDragMove=3;


	
		/// <summary>
		/// InitializeComponent must run first, because the message setup, UI text and layout below
		/// all use the created controls; libraries are added last.
		/// </summary>
		public frmLib()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			//Setup messages
			objMsg.SetDefault( 0, "Library Name");
			objMsg.SetDefault( 1, "File not found. ");
			objMsg.SetDefault( 2, "No library to load.");
			objMsg.SetDefault( 3, "Add Category");
			objMsg.SetDefault( 4, "Are you sure you want to delete this category and all its sub-categories?");
			objMsg.SetDefault( 5, "Use 'Edit|Copy' menu to specify library item.");
			objMsg.SetDefault( 6, "Are you sure you want to delete the following library item?");

			//[UITEXT] frmLib
			clsAppGlobals.objUIText.SetupMultiUI (this, ref this.txtUI);
			//[UITEXT]

			this.frmLib_Resize(null, null);
			//load all libraries
			string sName, sLib;
			bool bLoad;
			string sFile;
			// Source of the stored library names; the same list is written back by save.
			Library objLibs = new Library();
			sDir = LibDir();
			int nC = objLibs.Count;
			for( int ii=0; ii<nC; ii++)
			{
				sName = objLibs.GetLib(ii);
				if( sName.Length > 0)
				{
					bLoad = true;
					sLib = sName.ToUpper();
					// Compares against every earlier entry in upper case, so "Parts" followed by
					// "parts" loads only the first.
					for( int jj=0; jj<ii; jj++)
					{
						if( sLib == objLibs.GetLib(jj).ToUpper())
						{
							bLoad = false;
							break;
						}
					}
					if( bLoad)
					{
						sFile = libFile(sName);
						// Names whose database file is missing are skipped without a message.
						if( File.Exists( sFile))
							this.loadLib(sName);
					}
				}
			}
			// Selecting the first root raises AfterSelect, which fills the grid through
			// refreshItems.
			if( treeView1.Nodes.Count > 0)
				treeView1.SelectedNode = treeView1.Nodes[0];
			// The tree, not the grid, takes the focus first: Mono's DataGrid fails on leaving
			// while it is bound to nothing.
			this.ActiveControl = this.treeView1;
		}


		/// <summary>
		/// Builds the single grid style for the "Library" table that refreshItems fills. ItemID
		/// gets width 0, so it is hidden yet still bound; the item buttons read the ID, name and
		/// description from row columns 0, 1 and 2.
		/// </summary>
		private void setStyle()
		{
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "Library";

			// Clearing first leaves exactly one style after repeated refreshes.
			this.dataGrid1.TableStyles.Clear();

			DataGridColumnStyle col = new DataGridTextBoxColumn();
			col.MappingName = "ItemID";
			col.HeaderText = "ItemID";
			col.Width=0;
			tableStyle.GridColumnStyles.Add(col);

			col = new DataGridTextBoxColumn();
			col.MappingName = "ItemName";
			col.HeaderText = "Item Name";
			col.Width = 160;
			tableStyle.GridColumnStyles.Add(col);

			col = new DataGridTextBoxColumn();
			col.MappingName = "ItemDescription";
			col.HeaderText = "Description";
			col.Width = 380;
			tableStyle.GridColumnStyles.Add(col);

			this.dataGrid1.TableStyles.Add(tableStyle);
		}


		/// <summary>
		/// Returns the "Lib" subfolder of the folder that holds the running executable.
		/// </summary>
		public static string LibDir()
		{
			string sName = Path.GetDirectoryName( System.Windows.Forms.Application.ExecutablePath);
			return Path.Combine( sName, "Lib");
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// The button order set here matters: toolBar1_ButtonClick switches on each button's
		/// position in Buttons, not on its Tag. The separators take positions 5 and 9, so adding or
		/// moving a button shifts every case number after it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmLib));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.inDist = new System.Windows.Forms.ToolBarButton();
			this.btInst = new System.Windows.Forms.ToolBarButton();
			this.btNew = new System.Windows.Forms.ToolBarButton();
			this.btAddLib = new System.Windows.Forms.ToolBarButton();
			this.btDel = new System.Windows.Forms.ToolBarButton();
			this.sep1 = new System.Windows.Forms.ToolBarButton();
			this.btAdd = new System.Windows.Forms.ToolBarButton();
			this.btEditObj = new System.Windows.Forms.ToolBarButton();
			this.btDelObj = new System.Windows.Forms.ToolBarButton();
			this.sep2 = new System.Windows.Forms.ToolBarButton();
			this.btAddCat = new System.Windows.Forms.ToolBarButton();
			this.btDelCat = new System.Windows.Forms.ToolBarButton();
			this.btDelink = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.lblV = new System.Windows.Forms.Label();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.treeView1 = new System.Windows.Forms.TreeView();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.inDist,
            this.btInst,
            this.btNew,
            this.btAddLib,
            this.btDel,
            this.sep1,
            this.btAdd,
            this.btEditObj,
            this.btDelObj,
            this.sep2,
            this.btAddCat,
            this.btDelCat,
            this.btDelink});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(584, 58);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.Wrappable = false;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			this.toolBar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolBar1_MouseDown);
			// 
			// inDist
			// 
			this.inDist.ImageIndex = 0;
			this.inDist.Tag = "1";
			this.inDist.Text = "Pack Lib";
			// 
			// btInst
			// 
			this.btInst.ImageIndex = 4;
			this.btInst.Tag = "2";
			this.btInst.Text = "Install Lib";
			// 
			// btNew
			// 
			this.btNew.ImageIndex = 1;
			this.btNew.Tag = "3";
			this.btNew.Text = "New Lib";
			// 
			// btAddLib
			// 
			this.btAddLib.ImageIndex = 10;
			this.btAddLib.Tag = "4";
			this.btAddLib.Text = "Load Lib";
			// 
			// btDel
			// 
			this.btDel.ImageIndex = 3;
			this.btDel.Tag = "5";
			this.btDel.Text = "Del Lib";
			// 
			// sep1
			// 
			this.sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btAdd
			// 
			this.btAdd.ImageIndex = 5;
			this.btAdd.Tag = "6";
			this.btAdd.Text = "Add Obj";
			// 
			// btEditObj
			// 
			this.btEditObj.ImageIndex = 14;
			this.btEditObj.Text = "EditObj";
			// 
			// btDelObj
			// 
			this.btDelObj.ImageIndex = 6;
			this.btDelObj.Tag = "7";
			this.btDelObj.Text = "Del Obj";
			// 
			// sep2
			// 
			this.sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btAddCat
			// 
			this.btAddCat.ImageIndex = 8;
			this.btAddCat.Tag = "8";
			this.btAddCat.Text = "Add";
			// 
			// btDelCat
			// 
			this.btDelCat.ImageIndex = 9;
			this.btDelCat.Tag = "9";
			this.btDelCat.Text = "Delete";
			// 
			// btDelink
			// 
			this.btDelink.ImageIndex = 13;
			this.btDelink.Tag = "10";
			this.btDelink.Text = "DeLink";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lblV
			// 
			this.lblV.BackColor = System.Drawing.SystemColors.Desktop;
			this.lblV.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.lblV.Location = new System.Drawing.Point(128, 58);
			this.lblV.Name = "lblV";
			this.lblV.Size = new System.Drawing.Size(6, 72);
			this.lblV.TabIndex = 2;
			this.lblV.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblV_MouseMove);
			this.lblV.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblV_MouseDown);
			// 
			// dataGrid1
			// 
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Enabled = false;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(144, 58);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.TabIndex = 3;
			this.dataGrid1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseMove);
			// 
			// treeView1
			// 
			this.treeView1.AllowDrop = true;
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.Location = new System.Drawing.Point(0, 58);
			this.treeView1.Name = "treeView1";
			this.treeView1.TabIndex = 4;
			this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			this.treeView1.DragLeave += new System.EventHandler(this.treeView1_DragLeave);
			this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
			// 
			// frmLib
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 294);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.lblV);
			this.Controls.Add(this.toolBar1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLib";
			this.ShowInTaskbar = false;
			this.Text = "Performer Libraries";
			this.Resize += new System.EventHandler(this.frmLib_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmLib_Closing);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Adds a root node for a library. The one child with empty text and a null Tag is a
		/// placeholder that shows the expand glyph; treeView1_BeforeExpand replaces it with the
		/// real categories.
		/// </summary>
		private void loadLib(string sName)
		{
			LibItem item = new LibItem();
			item.Name = sName;
			TreeNode nd = treeView1.Nodes.Add(sName);
			nd.Tag = (object)item;
			nd.Nodes.Add( "");
			nd.SelectedImageIndex=11;
			nd.ImageIndex=11;
		}

		/// <summary>
		/// The split bar's Left is the only stored layout value: the tree takes its width and the
		/// grid starts right after the bar. Nothing changes while the client area is no taller than
		/// the toolbar.
		/// </summary>
		private void frmLib_Resize(object sender, System.EventArgs e)
		{
			if( this.ClientSize.Height > this.toolBar1.Height)
			{
				this.treeView1.Height = this.ClientSize.Height - this.toolBar1.Height;
				this.lblV.Height = this.treeView1.Height;
				this.dataGrid1.Height = this.treeView1.Height;
				// A bar pushed to 0 or less is put back at 10 so the tree stays visible.
				if( this.lblV.Left<=0)
					this.lblV.Left=10;
				this.treeView1.Width = this.lblV.Left;
				this.dataGrid1.Left	= this.lblV.Left+this.lblV.Width;
				if( this.ClientSize.Width > dataGrid1.Left)
					this.dataGrid1.Width = this.ClientSize.Width - this.dataGrid1.Left;
			}
		}

		/// <summary>
		/// Stores where inside the bar the mouse was pressed, in the bar's own coordinates.
		/// </summary>
		private void lblV_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			x0=e.X;
			y0=e.Y;
		}

		private void lblV_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left)
			{
				// e.X is relative to the bar, so the movement since the press is e.X - x0; with
				// Left 128, x0 3 and e.X 10 the bar moves to 135.
				int nL = lblV.Left + e.X - x0;
				// Keeps the bar between 1 and 11 pixels short of the right edge before it is moved
				// and the layout is redone.
				if( nL > 0)
				{
					if( nL < this.ClientSize.Width - 10)
					{
						lblV.Left = nL;
						this.frmLib_Resize(null, null);
					}
				}
			}
		}

		/// <summary>
		/// A right click opens the caption-editing menu for this form, but only outside run mode
		/// and only when UI text is editable.
		/// </summary>
		private void toolBar1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//[UITEXT] frmLib
			if(! clsAppGlobals.RunMode)
			{
				if( clsAppGlobals.objUIText.ReadOnly == false)
				{
					if( e.Button == MouseButtons.Right)
					{
						IUIText[] objList = new IUIText[1];
						objList[0] = this;
						ContextMenu mnu = clsAppGlobals.objUIText.CreateUIMenu( objList, this);
						mnu.Show( this, new System.Drawing.Point( e.X, e.Y));
					}
				}
			}
			//[UITEXT]
		}
		//Need the following part for each user interface.
#region "[UITEXT] Intialize multi UI, setup main text, call to listing"		
		public IUIText[] GetAllUI()
		{
			// The form is its only UI text subset.
			IUIText[] objUIList = new IUIText[1];
			objUIList[0] = (IUIText)this;
			return objUIList;
		}

		public void SetUIText( object sender, System.EventArgs e)
		{
			this.Text = clsAppGlobals.objUIText.GetText( this, 0);
			clsAppGlobals.objUIText.SetUIText( this);
		}

		public string SubsetName
		{
			// txtUI is filled by SetupMultiUI in the constructor; before that this property and
			// the two below would fail on null.
			get{ return txtUI[0];}
		}

		public string CategoryName
		{
			get{ return "System";}
		}

		public ushort Count
		{
			get{ return (ushort)txtUI.Length;}
		}

		public ushort CategoryID
		{
			get{ return 0;}
		}

		public ushort SubsetID
		{
			get{ return frmLib.nSubsetID;}
		}

		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}

		public ushort TextID(ushort index)
		{
			// For example, index 2 gives 0 + 2 + 5410 = 5412.
			return (ushort)(CategoryID + index + SubsetID);
		}
#endregion

#region "File access"

		/// <summary>
		/// Full path of a library's database file inside the library folder.
		/// </summary>
		private string libFile( string name)
		{
			return LibItem.FileIn( sDir, name);
		}

		/// <summary>
		/// Rebuilds the stored library list from the root node texts in tree order, setting Count
		/// before filling each slot.
		/// </summary>
		private void save()
		{
			int nC = this.treeView1.Nodes.Count;
			Library libs = new Library();
			libs.Count = nC;
			for( int ii=0; ii<nC; ii++)
				libs.SetLib( ii, this.treeView1.Nodes[ii].Text);
		}

#endregion

#region "Toolbar"

		/// <summary>
		/// Climbs from the selected node to the library root. The exact-type test makes a LibCat
		/// tag fail, so category nodes lead up to their root; the result is null when nothing is
		/// selected.
		/// </summary>
		private TreeNode getLibNodeSelected()
		{
			TreeNode nd = this.treeView1.SelectedNode;
			if( nd != null)
			{
				while( !nd.Tag.GetType().Equals( typeof(LibItem)))
				{
					nd=nd.Parent;
					if( nd == null)
						break;
				}
			}
			return nd;
		}

		/// <summary>
		/// Goes through the CurrencyManager list, so the row follows the grid's current view order
		/// (for example after a column sort) and not the table's row order.
		/// </summary>
		private DataRow GetCurrentRow()
		{
			CurrencyManager manager = (CurrencyManager)this.BindingContext[this.ds, "Library"];
			return ((DataRowView)manager.List[this.dataGrid1.CurrentRowIndex]).Row;
		}
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				int ii;
				string sFile, sDir, sLib;
				// Positions 5 and 9 are separators, and position 7 is the EditObj button, the one
				// button without a Tag.
				switch( this.toolBar1.Buttons.IndexOf( e.Button))
				{
					case 0: //Export library file
					{
							// Works from any node, because the root library is found from the
							// selection.
							TreeNode nd = this.getLibNodeSelected();
							if( nd != null)
							{
								LibItem item = nd.Tag as LibItem;
								if( item != null)
								{
									try
									{
										dlgLibDist objDist = new dlgLibDist();
										objDist.LoadData( item.DBFile);
										clsAppGlobals.ShowModule( objDist, this);
									}
									catch( Exception ex)
									{
										clsAppGlobals.NotifyException( this, ex);
									}
								}
							}
							break;
					}
					case 1:	//Install library file.
					{
							// The dialog returns the installed library name in sRet; it becomes a
							// new root and the list is saved.
							dlgInstLib objDlg = new dlgInstLib();
							if( clsAppGlobals.ShowModule( objDlg, this) == DialogResult.OK)
							{
								this.loadLib( objDlg.sRet);
								this.save();
							}
							break;
					}
					case 2: //Create a new library
					{
						sDir = Path.GetDirectoryName( System.Windows.Forms.Application.ExecutablePath);
						// A new library is a copy of the epLib.mdb template beside the executable;
						// without the template, message 1 and the path are shown.
						sFile = Path.Combine( sDir, "epLib.mdb");
						if( File.Exists( sFile)==false)
							clsAppGlobals.MsgBox( this, clsAppGlobals.objUIText.GetText( this.objMsg, 1) + sFile);
						else
						{
							dlgInputBox objDlg = new dlgInputBox();
							string sTitle = clsAppGlobals.objUIText.GetText( this.objMsg, 0);
							string sName = "";
							if( objDlg.Start( this, sTitle, null, true, false, ref sName))
							{
								string sMsg="";
								string sF;
								// Makes sure the library folder exists; on failure the reason in
								// sMsg is shown.
								if( UtilFiles.CheckMakeFolder( this.sDir, ref sMsg))
								{
									sF = this.libFile(sName);
									// An existing file of that name is kept and not overwritten;
									// the node is still added below if it is not yet in the tree.
									if( File.Exists(sF) == false)
									{
										//copy file
										try
										{
											File.Copy( sFile, sF, false);
										}
										catch( Exception ee)
										{
											clsAppGlobals.MsgBox( this,ee.Message);
										}
									}
									if(  File.Exists(sF))
									{
										ii=0;
										sLib = sName.ToUpper();
										// Case-insensitive search of the roots; ii ends equal to
										// Nodes.Count only when no root matches, and only then is
										// the library added.
										for( ii=0; ii<this.treeView1.Nodes.Count; ii++)
										{
											if( sLib == this.treeView1.Nodes[ii].Text.ToUpper())
											{
												break;
											}
										}
										if( ii==this.treeView1.Nodes.Count || this.treeView1.Nodes.Count==0)
										{
											this.loadLib( sName);
											this.save();
										}
									}
								}
								else
									clsAppGlobals.MsgBox( this, sMsg);
							}
						}
						break;
					}
					case 3: //load library
					{
						dlgSelectString objDlg = new dlgSelectString();
						// Offers each .eplib file in the library folder whose name, in upper case,
						// is not already a root. If none is left, message 2 is shown and no dialog
						// opens.
						string [] libs = Directory.GetFiles( this.sDir, "*.eplib");
						if( libs != null)
						{
							for( ii=0; ii<libs.Length;ii++)
							{
								sFile = Path.GetFileNameWithoutExtension( libs[ii]);
								sLib = sFile.ToUpper();
								//does this already exist.
								bool bFound = false;
								for( int jj=0; jj<treeView1.Nodes.Count; jj++)
								{
									if( treeView1.Nodes[jj].Text.ToUpper() == sLib){
										bFound = true;
										break;
									}
								}
								if( !bFound)
								{
									objDlg.LoadData( sLib);
								}
							}
						}
						if( objDlg.ItemCount == 0)
							clsAppGlobals.MsgBox( this,  clsAppGlobals.objUIText.GetText( objMsg, 2)); 
						else if( clsAppGlobals.ShowModule( objDlg, this) == DialogResult.OK)
						{
							this.loadLib( objDlg.sRet);
							this.save();
						}
						break;
					}
					case 4: //Delete a library
					{
						// Removes the whole library root from the tree and the saved list, then
						// unbinds the grid, because the grid may still show that library's items.
						TreeNode nd = this.getLibNodeSelected();
						if( nd != null)
						{
							this.treeView1.Nodes.Remove( nd);
							this.save();
							//empty the list.
							this.ds=null;
							this.dataGrid1.Enabled=false;
							this.dataGrid1.DataSource=null;
							this.dataGrid1.DataBindings.Clear();
							this.dataGrid1.Refresh();
						}
						break;
					}
					case 6: //add object to library -- replace
					{
						// Adds the object that frmMain.GetClipboardData returns. When a category
						// is selected the item is filed under its CatID; at the library root the
						// ID stays 0.
						TreeNode nd = this.treeView1.SelectedNode;
						if( nd !=null)
						{
							LibItem item = nd.Tag as LibItem;
							if( item != null)
							{
								PerformerSaver objMod = frmMain.GetClipboardData();
								int nCatID=0;
								dlgAddLibItem dlg = new dlgAddLibItem();
								//check for current category item
								if( item is LibCat)
									nCatID = ((LibCat)item).CatID;
								dlg.LoadData( objMod, nCatID, item.DBFile);
								if( clsAppGlobals.ShowModule( dlg, this) == DialogResult.OK)
								{
									this.refreshItems( nd);
								}
							}
						}
						break;
					}
					case 7: //edit library object
					{
						TreeNode nd = this.treeView1.SelectedNode;
						if( nd !=null)
						{
							LibItem item = nd.Tag as LibItem;
							if( item != null)
							{
								// The three checks make sure the grid's current row exists in the
								// loaded table before GetCurrentRow is read.
								if( this.dataGrid1.CurrentCell.RowNumber >= 0)
								{
									if( ds != null && ds.Tables.Count>0)
									{
										if( ds.Tables[0].Rows.Count > this.dataGrid1.CurrentCell.RowNumber)
										{
											int nID = Convert.ToInt32(this.GetCurrentRow()[0]);
											LibItemData libData = LibDist.GetLibItemData( nID, item.DBFile);
											// The item is published on the main form for as long
											// as the edit dialog runs; the finally block clears it
											// again, even on error.
											frmMain.objMainForm.objLibItem = libData;
											if( libData.objApp != null)
											{
												IPerformer [] nArray = ((clsApp)libData.objApp).GetChildren();
												libData.Enablers = nArray;
											}
											try
											{
												dlgEditLibItem dlg = new dlgEditLibItem();
												dlg.LoadData( libData);
												if( clsAppGlobals.ShowModule( dlg, this) == DialogResult.OK)
												{
													// After saving, only the name and description of the
													// visible row are updated in place; the grid is not
													// re-queried.
													LibDist.Save( dlg.objRet);
													DataRow rw = this.GetCurrentRow();
													rw.BeginEdit();
													rw[1] = dlg.objRet.ItemName;
													rw[2] = dlg.objRet.ItemDesc;
													rw.EndEdit();
												}
											}
											catch(Exception ee){
												clsAppGlobals.NotifyException( this, ee);
											}
											finally
											{
												frmMain.objMainForm.objLibItem =null;
											}
										}
									}
								}
							}
						}
						break;
					}
					case 8: //delete library item
					{
						TreeNode nd = this.treeView1.SelectedNode;
						if( nd !=null)
						{
							LibItem item = nd.Tag as LibItem;
							if( item != null)
							{
								if( this.dataGrid1.CurrentCell.RowNumber >= 0)
								{
									if( ds != null && ds.Tables.Count>0)
									{
										if( ds.Tables[0].Rows.Count > this.dataGrid1.CurrentCell.RowNumber)
										{
											// Asks for confirmation with message 6 followed by the
											// item's name, then deletes the Library row by ID and
											// re-queries the grid.
											string sText = clsAppGlobals.objUIText.GetText( this.objMsg, 6) + "\r\n " + this.GetCurrentRow()[1].ToString();
											if( clsAppGlobals.MsgBox( this,sText, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
											{
												ADODB objDB = new ADODB( item.DBFile);
												sText = "DELETE FROM Library WHERE ItemID=" + Convert.ToInt32( this.GetCurrentRow()[0]).ToString();
												objDB.ExecuteSQL( sText);
												this.refreshItems( nd);
											}
										}
									}
								}
							}
						}
						break;
					}
					case 10: //add library category
					{
						TreeNode nd = this.treeView1.SelectedNode;
						if( nd !=null)
						{
							// The new category goes under the selected node, whether that is a
							// library root or a category.
							LibItem itemLib = nd.Tag as LibItem;
							if( itemLib != null)
							{
								dlgInputBox objDlg = new dlgInputBox();
								string sTitle = clsAppGlobals.objUIText.GetText( this.objMsg, 3);
								string sName = "";
								if( objDlg.Start( this, sTitle, null, true, false, ref sName))
								{
									ADODB objDB = new ADODB(this.libFile(itemLib.Filename));
									// A name that CatCheck finds already present is skipped
									// silently.
									if( !objDB.RecExists( itemLib.CatCheck( sName)))
									{
										objDB.ExecuteSQL( itemLib.AddCat( sName));
										//reset everything because library orders alphabetically.
										nd.Nodes.Clear();
										this.loadChildren( nd);
									}
								}
							}
						}
						break;
					}
					case 11: //delete library category
					{
						TreeNode nd = this.treeView1.SelectedNode;
						if( nd != null)
						{
							// Only category nodes can be deleted. Their parent is always a library
							// or a category, so it is never null when it is reloaded below.
							LibCat item = nd.Tag as LibCat;
							if( item != null)
							{
								if( clsAppGlobals.MsgBox( this, clsAppGlobals.objUIText.GetText( this.objMsg, 4), this.Text,
									MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
								{
									//delete all children.
									deleteChildNodes( nd);
									//Parent will need to be refreshed
									nd = nd.Parent;
									nd.Nodes.Clear();
									this.loadChildren( nd);
								}
							}
						}
						break;
					}
					case 12: //delink library item
					{
						TreeNode nd = this.treeView1.SelectedNode;
						if( nd !=null)
						{
							// Removes only the CatLib link between the current item and this
							// category, then re-runs the selection handler to re-query the grid.
							LibCat item = nd.Tag as LibCat;
							if( item != null)
							{
								if( this.dataGrid1.CurrentCell.RowNumber >= 0)
								{
									if( ds != null && ds.Tables.Count>0)
									{
										if( ds.Tables[0].Rows.Count > this.dataGrid1.CurrentCell.RowNumber)
										{
											ADODB objDB = new ADODB(item.DBFile);
											string sQry = "DELETE FROM CatLib WHERE ItemID=" + Convert.ToInt32( this.GetCurrentRow()[0]).ToString()
												+ " AND CatID=" + item.CatID.ToString();
											objDB.ExecuteSQL( sQry);
											treeView1_AfterSelect(this, new System.Windows.Forms.TreeViewEventArgs( nd));
										}
									}
								}
							}
						}
						break;
					}
				}
			}
			catch( Exception ex)
			{
				clsAppGlobals.NotifyException( this, ex);
			}
		}

		/// <summary>
		/// Depth first: descendants are handled before the node's own Delete. Only child nodes
		/// already in the tree are visited; placeholder children have null tags and are skipped, so
		/// deeper records rely on DeleteChildren.
		/// </summary>
		private void deleteChildNodes( TreeNode nd)
		{
			LibCat item = nd.Tag as LibCat;
			if( item != null)
			{
				for( int ii=0; ii<nd.Nodes.Count; ii++)
					deleteChildNodes( nd.Nodes[ii]);
				item.DeleteChildren();
				item.Delete();
				nd.Nodes.Clear();
			}
		}

		#endregion

	#region "Tree View loading with events"
	
		private void frmLib_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			
		}

		/// <summary>
		/// A node holding a single child with a null Tag still has only its placeholder; it is
		/// swapped for the real categories on first expand. Loaded nodes have LibCat tags, so they
		/// are not loaded again.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			try
			{
				TreeNode nd = e.Node;
				if( nd != null)
				{
					if( nd.Nodes.Count == 1)
					{
						if( nd.Nodes[0].Tag == null)
						{
							//load children and remove.
							nd.Nodes.Clear();
							this.loadChildren( nd);
						}
					}
				}
			}
			catch( Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);				
			}
		}

		/// <summary>
		/// CatQuery rows supply the category ID in column 0 and the name in column 1. Each new
		/// category gets its own placeholder, so every category shows an expand glyph until it is
		/// opened, even if it turns out to be empty.
		/// </summary>
		private void loadChildren(TreeNode nd)
		{
			LibItem item = nd.Tag as LibItem;
			
			ADODB objDB = new ADODB( libFile( item.Filename));
			clsRec rst = objDB.GetRecords( item.CatQuery());
			TreeNode ndNew;
			LibCat iNew;
			while( rst.dr.Read())
			{
				iNew = new LibCat( item);
				iNew.CatID = clsADODB.safeRecInt32( rst.dr, 0);
				iNew.Name =  clsADODB.safeRecString( rst.dr, 1);
				ndNew = nd.Nodes.Add(iNew.Name);
				ndNew.Tag=iNew;
				ndNew.SelectedImageIndex=12;
				ndNew.ImageIndex=12;
				ndNew.Nodes.Add("");
			}
			rst.Close();
		}


		/// <summary>
		/// Appends, depth first, the IDs of all loaded descendant categories, not the node's own
		/// ID; children 4 (holding 9) and 7 give "4,9,7". Unexpanded branches add nothing.
		/// </summary>
		private void findCatIDs( TreeNode nd, ref string sCatIDs)
		{
			LibCat item;
			for( int ii=0; ii<nd.Nodes.Count; ii++)
			{
				item = nd.Nodes[ii].Tag as LibCat;
				if( item != null)
				{
					if( sCatIDs.Length > 0)
						sCatIDs = sCatIDs + ",";
					sCatIDs = sCatIDs + item.CatID.ToString();
					this.findCatIDs( nd.Nodes[ii], ref sCatIDs);
				}
			}
		}


		/// <summary>
		/// Re-queries the grid for the node's library or category. A category passes the IDs of its
		/// loaded descendants to ItemQuery, so it can also list their items.
		/// </summary>
		private void refreshItems(TreeNode nd)
		{
			try
			{
				if( nd != null)
				{
					//Get text database
					LibItem item = nd.Tag as LibItem;
					if( item != null)
					{
						// Opens the library's Jet database read-only through OLE DB.
						string sCon = "Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source="; 
						sCon += item.DBFile;
						sCon += ";Mode=Read";
						sCon += ";Jet OLEDB:Create System Database=False;Jet OLEDB:Don't Copy Locale on Compact=True;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False";
						System.Data.OleDb.OleDbConnection objCon = new System.Data.OleDb.OleDbConnection(sCon);
						string sCatIDs="";
						if( item is LibCat)
						{
							this.findCatIDs( nd, ref sCatIDs);
						}
						string sQry = item.ItemQuery(sCatIDs);
						System.Data.OleDb.OleDbDataAdapter objDA = new System.Data.OleDb.OleDbDataAdapter( sQry, objCon);
						// The old binding is dropped before the style is replaced and a new
						// DataSet is bound.
						this.dataGrid1.Enabled=false;
						this.dataGrid1.DataSource=null;
						this.dataGrid1.DataBindings.Clear();
						this.dataGrid1.Refresh();
	
						this.setStyle();
						ds = new DataSet("Lib");
						// The table name "Library" must match the style's MappingName and the
						// binding member used by GetCurrentRow.
						objDA.Fill(ds, "Library");
						dataGrid1.SetDataBinding( ds, "Library");
						// Mono's DataGrid fails on a click while it is bound to nothing or to no
						// rows, so it takes no focus until it has rows.
						dataGrid1.Enabled=ds.Tables["Library"].Rows.Count>0;
					}
				}
			}
			catch( Exception ex)
			{
				clsAppGlobals.NotifyException( this, ex);
			}
		}


		/// <summary>
		/// Also called directly by the DeLink button to re-query after a link is removed.
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if( e != null)
				this.refreshItems( e.Node);
		}

		#endregion

	#region "Drag to link items"		
		/// <summary>
		/// Any left-button move over the grid starts a drag when it has a valid current row and the
		/// selected tree node is a library or category. DoDragDrop does not return until the drag
		/// ends.
		/// </summary>
		private void dataGrid1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left)
			{
				if( dataGrid1.CurrentRowIndex >= 0)
				{
					if( treeView1.SelectedNode != null)
					{
						LibItem item = treeView1.SelectedNode.Tag as LibItem;
						if( ds != null && item != null) 
						{
							if( ds.Tables.Count>0)
							{
								if( ds.Tables[0].Rows.Count> this.dataGrid1.CurrentRowIndex)
								{
									DragItem = new DragLibItem();
									DragItem.ItemID = Convert.ToInt32( this.GetCurrentRow()[0]);
									DragItem.Cat = item;
									if( item is LibCat)
										DragItem.CatID=((LibCat)item).CatID;
									this.dataGrid1.DoDragDrop( DragItem, DragDropEffects.All);	
								}
							}
						}
					}
				}
			}
		}

		private void treeView1_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			bool bCanDrop=false;
			System.Drawing.Point pt = new System.Drawing.Point( e.X, e.Y);
			// Drag events give screen coordinates, so they are converted before the hit test.
			pt = this.treeView1.PointToClient( pt);
			TreeNode nd = this.treeView1.GetNodeAt(pt);
			if( nd != null)
			{
				if( DragItem != null)
				{
					LibCat item = nd.Tag as LibCat;
					if(item != null)
						if( item.Filename == DragItem.Cat.Filename && item.CatID != DragItem.CatID)
							bCanDrop=true;
					if( bCanDrop){
						e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
						if( ndDrop != nd && ndDrop != null)
						{
							ndDrop.BackColor = Color.White;
						}
						ndDrop = nd;
						ndDrop.BackColor =Color.GreenYellow;
					}
				}
			}
			if( !bCanDrop)
			{
				if( ndDrop != null)
				{
					ndDrop.BackColor = Color.White;
					ndDrop = null;
				}
			}
			//draw the tree scroll when off end.
			int nM, dX;
			// Auto-scroll acts within one item height of the top or bottom edge, and only after
			// the pointer has moved more than nDeltaDragMove since the last step. From (50,5) to
			// (52,9) the distance is max(2,4) = 4 > 3, so it scrolls.
			if( pt.Y < this.treeView1.ItemHeight)
			{
				nM = pt.Y - y0; if( nM < 0) nM = -nM;
				dX = pt.X - x0; if( dX<0) dX = -dX;
				if( dX<nM) dX=nM;
				if( dX>this.nDeltaDragMove)
				{
					y0 = pt.Y;
					x0 = pt.X;
					// Starts at the top visible node and walks up through its parents until
					// FindInvisibleNodeUp finds a hidden node to bring into view.
					nd = this.treeView1.TopNode;
					while( nd != null)
					{
						TreeNode nd2 = clsObjNodeType.FindInvisibleNodeUp( nd);
						if( nd2 != null) 
						{
							nd2.EnsureVisible();
							return;
						}
						nd = nd.Parent;
					}
				}
			}
			else if( pt.Y > this.treeView1.ClientSize.Height - this.treeView1.ItemHeight)
			{
				nM = pt.Y - y0; if( nM < 0) nM = -nM;
				dX = pt.X - x0; if( dX<0) dX = -dX;
				if( dX<nM) dX=nM;
				if( dX>this.nDeltaDragMove)
				{
					y0 = pt.Y;
					x0 = pt.X;
					// At the bottom edge the search starts from the node under the pointer.
					nd = this.treeView1.GetNodeAt( pt);
					if( nd != null)
						nd = clsObjNodeType.FindInvisibleNodeDn( nd);
					if( nd != null)
						nd.EnsureVisible();
				}
			}
		}

		private void clearDrag(){
			if( ndDrop != null)
			{
				ndDrop.BackColor=Color.White;
				ndDrop = null;
			}
			this.DragItem = null;
		}

		private void treeView1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{

			System.Drawing.Point pt = new System.Drawing.Point( e.X, e.Y);
			pt = this.treeView1.PointToClient( pt);
			TreeNode nd = this.treeView1.GetNodeAt(pt);
			if( nd != null)
			{
				{
					LibCat item = nd.Tag as LibCat;
					if( item != null)
					{
						// Same test as in DragOver. The link is inserted only if RecExists finds
						// no CatLib row for this pair, so a repeated drop adds no duplicate. The
						// grid is not refreshed.
						if( item.Filename == DragItem.Cat.Filename && item.CatID != DragItem.CatID)
						{
							string sQuery = "SELECT ItemID FROM CatLib WHERE ItemID=" + DragItem.ItemID.ToString()
								+ " AND CatID=" + item.CatID.ToString();
							ADODB objDB = new ADODB( item.DBFile);
 
							if( !objDB.RecExists( sQuery))
							{
								sQuery = "INSERT INTO CatLib (CatID,ItemID) VALUES (";
								sQuery += item.CatID.ToString();
								sQuery += ",";
								sQuery += DragItem.ItemID.ToString();
								sQuery += ")";
								objDB.ExecuteSQL( sQuery);
							}
						}
					}
				}
			}
			// Runs for every drop, including rejected ones, so the highlight and DragItem never
			// outlive the gesture.
			this.clearDrag();
		}

		private void treeView1_DragLeave(object sender, System.EventArgs e)
		{
			// Removes only the highlight; DragItem is kept so the drag still works if the pointer
			// comes back into the tree.
			if( ndDrop != null)
			{
				ndDrop.BackColor = Color.White;
				ndDrop = null;
			}
		}
		#endregion
	}
}
