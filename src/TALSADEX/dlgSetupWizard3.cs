/*
 * Third page of a distribution wizard. It shows the distribution folders as a tree on the left and
 * the selected folder's files in a checked list on the right, where the user includes, adds or
 * removes folders and files. LoadData must be called with a SetupWizard before the form is used,
 * because every handler reads or changes that shared object. Selecting a tree node refills the
 * file list, and bLoading stops the list's check events from being handled while it fills. Next
 * asks the wizard to save settings and collect files, and closes with OK only when no message
 * comes back; Back closes with Retry.
 */
namespace TALSADEX
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
    using System.IO;
    using EPControl;
    using EP;

    /// <summary>
    /// Implements IUIText so the UI text system can list and translate this form's strings through
    /// GetAllUI and the members after it.
    /// </summary>
    public class dlgSetupWizard3 : System.Windows.Forms.Form, IUIText
	{
        /// <summary>
        /// Filled by reference in the constructor through SetupMultiUI; SubsetName, Count and
        /// DefaultText index it, so they only work after construction.
        /// </summary>
        private string[] txtUI = null;
        /// <summary>
        /// Message texts for this dialog; slot 0 gets its default in the constructor and is read by
        /// btDelFolder_Click for the delete confirmation.
        /// </summary>
        private clsUIMessages objMsg = new clsUIMessages(1, 0, "System", 
            5600, "Setup wizard");
        /// <summary>
        /// Base value that TextID adds each text index to.
        /// </summary>
        private const ushort nSubsetID = 5580;

        /// <summary>
        /// Wizard state handed over by LoadData; it stays null until then.
        /// </summary>
        private SetupWizard obj = null;
        /// <summary>
        /// Mouse X inside the splitter label when the button went down, so a drag keeps the grab
        /// point under the cursor.
        /// </summary>
        private int x0 = 0;
        /// <summary>
        /// True while treeView1_AfterSelect fills the list, so check events raised by
        /// SetItemCheckState are ignored and do not change DistFile.Include or open file dialogs.
        /// </summary>
        private bool bLoading = false;

		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Label lblWhite;
		private System.Windows.Forms.Label lblBlack;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Label lblSep;
		private System.Windows.Forms.ImageList imgTree;
		private System.Windows.Forms.ImageList imgFile;
		private System.Windows.Forms.Button btAddFolder;
		private System.Windows.Forms.CheckedListBox listBox1;
		private System.Windows.Forms.Button btDelFolder;
		private System.Windows.Forms.Button btAddFile;
		private System.Windows.Forms.Button btDelFile;
		private System.Windows.Forms.CheckBox chkInternet;
		private System.Windows.Forms.CheckBox chkUpdates;
		
		public dlgSetupWizard3()
		{
			InitializeComponent();

            objMsg.SetDefault(0, "Do you want to delete this folder?");
			clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgSetupWizard3));
            this.btBack = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btNext = new System.Windows.Forms.Button();
            this.lblWhite = new System.Windows.Forms.Label();
            this.lblBlack = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imgTree = new System.Windows.Forms.ImageList(this.components);
            this.lblSep = new System.Windows.Forms.Label();
            this.btAddFolder = new System.Windows.Forms.Button();
            this.btDelFolder = new System.Windows.Forms.Button();
            this.imgFile = new System.Windows.Forms.ImageList(this.components);
            this.listBox1 = new System.Windows.Forms.CheckedListBox();
            this.btAddFile = new System.Windows.Forms.Button();
            this.btDelFile = new System.Windows.Forms.Button();
            this.chkInternet = new System.Windows.Forms.CheckBox();
            this.chkUpdates = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btBack
            // 
            this.btBack.Enabled = false;
            this.btBack.Location = new System.Drawing.Point(272, 384);
            this.btBack.Name = "btBack";
            this.btBack.TabIndex = 27;
            this.btBack.Text = "&Back";
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(352, 384);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 26;
            this.btCancel.Text = "&Cancel";
            // 
            // btNext
            // 
            this.btNext.Location = new System.Drawing.Point(432, 384);
            this.btNext.Name = "btNext";
            this.btNext.TabIndex = 25;
            this.btNext.Text = "&Next";
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            // 
            // lblWhite
            // 
            this.lblWhite.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblWhite.Location = new System.Drawing.Point(0, 352);
            this.lblWhite.Name = "lblWhite";
            this.lblWhite.Size = new System.Drawing.Size(528, 1);
            this.lblWhite.TabIndex = 24;
            // 
            // lblBlack
            // 
            this.lblBlack.BackColor = System.Drawing.SystemColors.ControlText;
            this.lblBlack.Location = new System.Drawing.Point(0, 350);
            this.lblBlack.Name = "lblBlack";
            this.lblBlack.Size = new System.Drawing.Size(528, 2);
            this.lblBlack.TabIndex = 23;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Navy;
            this.label1.Location = new System.Drawing.Point(136, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(376, 40);
            this.label1.TabIndex = 22;
            this.label1.Tag = "1";
            this.label1.Text = "Distribution Files";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 32);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(80, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            // 
            // treeView1
            // 
            this.treeView1.FullRowSelect = true;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageList = this.imgTree;
            this.treeView1.Location = new System.Drawing.Point(8, 112);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(168, 232);
            this.treeView1.TabIndex = 28;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // imgTree
            // 
            this.imgTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imgTree.ImageSize = new System.Drawing.Size(16, 16);
            this.imgTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTree.ImageStream")));
            this.imgTree.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lblSep
            // 
            this.lblSep.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblSep.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.lblSep.Location = new System.Drawing.Point(176, 112);
            this.lblSep.Name = "lblSep";
            this.lblSep.Size = new System.Drawing.Size(3, 232);
            this.lblSep.TabIndex = 29;
            this.lblSep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseMove);
            this.lblSep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseDown);
            // 
            // btAddFolder
            // 
            this.btAddFolder.Enabled = false;
            this.btAddFolder.Image = ((System.Drawing.Image)(resources.GetObject("btAddFolder.Image")));
            this.btAddFolder.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btAddFolder.Location = new System.Drawing.Point(136, 80);
            this.btAddFolder.Name = "btAddFolder";
            this.btAddFolder.TabIndex = 31;
            this.btAddFolder.Text = "Add";
            this.btAddFolder.Click += new System.EventHandler(this.btAddFolder_Click);
            // 
            // btDelFolder
            // 
            this.btDelFolder.Enabled = false;
            this.btDelFolder.Image = ((System.Drawing.Image)(resources.GetObject("btDelFolder.Image")));
            this.btDelFolder.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btDelFolder.Location = new System.Drawing.Point(216, 80);
            this.btDelFolder.Name = "btDelFolder";
            this.btDelFolder.TabIndex = 32;
            this.btDelFolder.Text = "Delete";
            this.btDelFolder.Click += new System.EventHandler(this.btDelFolder_Click);
            // 
            // imgFile
            // 
            this.imgFile.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imgFile.ImageSize = new System.Drawing.Size(16, 16);
            this.imgFile.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgFile.ImageStream")));
            this.imgFile.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // listBox1
            // 
            this.listBox1.IntegralHeight = false;
            this.listBox1.Location = new System.Drawing.Point(179, 112);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(333, 232);
            this.listBox1.TabIndex = 33;
            this.listBox1.ThreeDCheckBoxes = true;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listBox1_ItemCheck);
            // 
            // btAddFile
            // 
            this.btAddFile.Enabled = false;
            this.btAddFile.Image = ((System.Drawing.Image)(resources.GetObject("btAddFile.Image")));
            this.btAddFile.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btAddFile.Location = new System.Drawing.Point(296, 80);
            this.btAddFile.Name = "btAddFile";
            this.btAddFile.TabIndex = 34;
            this.btAddFile.Text = "Add";
            this.btAddFile.Click += new System.EventHandler(this.btAddFile_Click);
            // 
            // btDelFile
            // 
            this.btDelFile.Enabled = false;
            this.btDelFile.Image = ((System.Drawing.Image)(resources.GetObject("btDelFile.Image")));
            this.btDelFile.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btDelFile.Location = new System.Drawing.Point(376, 80);
            this.btDelFile.Name = "btDelFile";
            this.btDelFile.TabIndex = 35;
            this.btDelFile.Text = "Delete";
            this.btDelFile.Click += new System.EventHandler(this.btDelFile_Click);
            // 
            // chkInternet
            // 
            this.chkInternet.Checked = true;
            this.chkInternet.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInternet.Location = new System.Drawing.Point(8, 368);
            this.chkInternet.Name = "chkInternet";
            this.chkInternet.Size = new System.Drawing.Size(144, 24);
            this.chkInternet.TabIndex = 36;
            this.chkInternet.Text = "Include Internet Files";
            this.chkInternet.CheckedChanged += new System.EventHandler(this.chkInternet_CheckedChanged);
            // 
            // chkUpdates
            // 
            this.chkUpdates.Location = new System.Drawing.Point(8, 392);
            this.chkUpdates.Name = "chkUpdates";
            this.chkUpdates.Size = new System.Drawing.Size(144, 24);
            this.chkUpdates.TabIndex = 37;
            this.chkUpdates.Text = "Auto-update files";
            this.chkUpdates.CheckedChanged += new System.EventHandler(this.chkUpdates_CheckedChanged);
            // 
            // dlgSetupWizard3
            // 
            this.AutoScale = false; // Mono's auto-scaling would scale the Resize layout once more
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(522, 421);
            this.Controls.Add(this.chkUpdates);
            this.Controls.Add(this.chkInternet);
            this.Controls.Add(this.btDelFile);
            this.Controls.Add(this.btAddFile);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.btDelFolder);
            this.Controls.Add(this.btAddFolder);
            this.Controls.Add(this.lblSep);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.btBack);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btNext);
            this.Controls.Add(this.lblWhite);
            this.Controls.Add(this.lblBlack);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgSetupWizard3";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Distribution Wizard";
            this.Resize += new System.EventHandler(this.dlgSetupWizard3_Resize);
            this.ResumeLayout(false);

        }
		
		private TreeNode findNode(TreeNode ndParaent, string sFolder)
		{			
			return null;
		}
		
		/// <summary>
		/// Builds the tree depth first: each child node is tagged with its DistFolder and recursed
		/// into, using image 0 normally and 1 when selected. ndParent.Tag must hold a DistFolder.
		/// </summary>
		private void loadTreeView(TreeNode ndParent)
		{
			DistFolder obj = ndParent.Tag as DistFolder;
			
			if (obj.subFolders != null)
			{
				for (int i = 0; i < obj.subFolders.Length; ++i)
				{
					TreeNode newNode = ndParent.Nodes.Add(obj.subFolders[i].Name);
					newNode.Tag = obj.subFolders[i];
					newNode.ImageIndex = 0;
					newNode.SelectedImageIndex = 1;
					loadTreeView(newNode);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds from scratch under a single root tagged with obj.Root; any previous selection
		/// is lost, which is why includeOptionalFiles reselects the root.
		/// </summary>
		private void loadTreeView()
		{
			treeView1.Nodes.Clear();
			TreeNode newNode = treeView1.Nodes.Add("Application");
			newNode.Tag = obj.Root;
			newNode.ImageIndex = 0;
			newNode.SelectedImageIndex = 1;
			loadTreeView(newNode);
		}

        /// <summary>
        /// Setting Checked fires CheckedChanged only when the value changes; that path writes the
        /// same flag back and rebuilds the tree. The final loadTreeView covers the case where
        /// neither checkbox changed.
        /// </summary>
        public void LoadData(SetupWizard v)
		{
			obj = v;
			obj.SetOptionalFiles();
			chkInternet.Checked = obj.UseInternetFiles;
			chkUpdates.Checked = obj.UseDeltaFiles;
			loadTreeView();
		}

		private void btBack_Click(object sender, System.EventArgs e)
		{
			// Retry tells the caller to go back a page rather than finish or cancel.
			DialogResult = DialogResult.Retry;
			Close();		
		}

		/// <summary>
		/// The three buttons are disabled while files are collected so the user cannot act twice.
		/// An empty result from CollectFiles means success; otherwise the text is shown and the
		/// dialog stays open with the buttons restored.
		/// </summary>
		private void btNext_Click(object sender, System.EventArgs e)
		{
			btNext.Enabled = false;
			btBack.Enabled = false;
			btCancel.Enabled = false;
			obj.SaveOptionalFileSettings();
			string sMsg = obj.CollectFiles();
			if (sMsg.Length > 0)
			{
				clsAppGlobals.MsgBox(this, sMsg);
				btNext.Enabled = true;
				btBack.Enabled = true;
				btCancel.Enabled = true;
			}
			else
			{
				DialogResult = DialogResult.OK;
			    Close();
			}
		}

		public IUIText[] GetAllUI()
		{
			// Returns the form itself and its message set, so both are offered for translation.
			IUIText[] all = new IUIText[2];
			all[0] = this;
			all[1] = objMsg;
			return all;
		}
		
		public void SetUIText(object sender, System.EventArgs e)
		{
			this.Text = clsAppGlobals.objUIText.GetText(this, 0);
			clsAppGlobals.objUIText.SetUIText(this);
			// Both Add buttons share button text 7 and both Delete buttons share text 2.
			btNext.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 6);
			btBack.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 4);
			btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
            btAddFolder.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 7);
            btDelFolder.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 2);
            btAddFile.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 7);
            btDelFile.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 2);
        }

        public string SubsetName
        {
            get { return txtUI[0]; }
        }

        public string CategoryName
        {
            get { return "System"; }
        }

        public ushort Count
        {
            get { return (ushort)txtUI.Length; }
        }

        public ushort CategoryID
        {
            get { return 0; }
        }

        public ushort SubsetID
        {
            get { return nSubsetID; }
        }

        public string DefaultText(ushort index)
        {
            return txtUI[index];
        }

        /// <summary>
        /// CategoryID is 0, so the ID is 5580 plus the index; index 3 gives 5583.
        /// </summary>
        public ushort TextID(ushort index)
        {
            return (ushort)(((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID);
        }
		
		/// <summary>
		/// Keeps the list's right margin equal to the tree's left margin: at width 522, iw = 522 -
		/// 179 - 8 = 335. Buttons are right-aligned with a 15-pixel margin and 5-pixel gaps. The
		/// vertical layout applies only when the height exceeds listBox1.Top + 80. At height 421
		/// this puts chkInternet at 376, the buttons at 392 and lblBlack at 361, so the list height
		/// becomes 361 - 112 - 5 = 244.
		/// </summary>
		private void dlgSetupWizard3_Resize(object sender, System.EventArgs e)
		{
			int iw = ClientSize.Width - listBox1.Left - treeView1.Left;
			if (iw > 10)
			{
				listBox1.Width = iw;
			}
			lblBlack.Width = ClientSize.Width;
			lblWhite.Width = ClientSize.Width;
			btNext.Left = ClientSize.Width - btNext.Width - 15;
			btCancel.Left = btNext.Left - btCancel.Width - 5;
			btBack.Left = btCancel.Left - btBack.Width - 5;
			iw = ClientSize.Width - label1.Left - 25;
			if (iw > 180)
			{
				label1.Width = iw;
			}
			if (ClientSize.Height > listBox1.Top + 80)
			{
				chkInternet.Top = ClientSize.Height - 45;
				chkUpdates.Top = chkInternet.Top + 24;
				btNext.Top = chkInternet.Top + 16;
				btCancel.Top = btNext.Top;
				btBack.Top = btNext.Top;
				lblBlack.Top = chkInternet.Top - 15;
				lblWhite.Top = chkInternet.Top - 13;
				listBox1.Height = lblBlack.Top - listBox1.Top - 5;
				lblSep.Height = listBox1.Height;
				treeView1.Height = listBox1.Height;
			}
		}

		/// <summary>
		/// e.X is relative to the splitter, so the new left is the current left plus the movement
		/// since x0. With Left 176, x0 1 and e.X 11, the result is ix 186, tree width 178 and list
		/// left 189. The splitter stays right of the tree's left edge and 20 pixels inside the
		/// form.
		/// </summary>
		private void lblSep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				int ix = lblSep.Left + e.X - x0;
				if ((ix > treeView1.Left) && (ix < ClientSize.Width - 20))
				{
					lblSep.Left = ix;
					treeView1.Width = ix - treeView1.Left;
					listBox1.Left = ix + lblSep.Width;
					listBox1.Width = ClientSize.Width - listBox1.Left - treeView1.Left;
				}
			}
		}

		private void lblSep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			x0 = e.X;
		}

		/// <summary>
		/// Files in Mandatory folders are shown Indeterminate so they read as fixed. Deleting a
		/// folder is allowed only for Customer folders, and adding is blocked only in the Microsoft
		/// category. Errors while listing are reported, but the button states are still updated.
		/// </summary>
		private void treeView1_AfterSelect(
			object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			bLoading = true;
			listBox1.Items.Clear();
			btDelFile.Enabled = false;
			if (e.Node != null)
			{
				DistFolder f = e.Node.Tag as DistFolder;
				try
				{
					if (f.files != null)
					{
						for (int i = 0; i < f.files.Length; ++i)
						{
							int ix = listBox1.Items.Add(f.files[i], f.files[i].Include);
							if (f.files[i].Folder.Category == enumFolderCategory.Mandatory)
							{
								listBox1.SetItemCheckState(ix, CheckState.Indeterminate);
							}
						}
					}
				}
				catch (Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
				btDelFolder.Enabled = (f.Category == enumFolderCategory.Customer);
				btAddFolder.Enabled = (f.Category != enumFolderCategory.Microsoft);
				btAddFile.Enabled = (f.Category != enumFolderCategory.Microsoft);
			}
			bLoading = false;
		}

		/// <summary>
		/// Files that are not optional are forced back to Indeterminate. For optional files in the
		/// Microsoft category, checking requires the file to exist; if it is missing, the user may
		/// locate it, and cancelling leaves it unchecked. Other categories simply follow the new
		/// check state.
		/// </summary>
		private void listBox1_ItemCheck(
			object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if (!bLoading)
			{
				DistFile f = listBox1.Items[e.Index] as DistFile;
				if (f != null)
				{
					if (f.Optional)
					{
						if (f.Folder.Category == enumFolderCategory.Microsoft)
						{
							if (e.NewValue == CheckState.Checked)
							{
								if (File.Exists(f.Filename))
								{
									f.Include = true;
								}
								else
								{
									// Allow user to find the file
									string fn = Path.GetFileName(f.Filename);
									OpenFileDialog dlg = new OpenFileDialog();
									dlg.Title = "Find " + fn;
									// Filter of the form name|name, which lists only files with
									// exactly that name.
									dlg.Filter = fn + "|" + fn;
									if (dlg.ShowDialog(this) == DialogResult.OK)
									{
										f.Filename = dlg.FileName;
										f.Include = true;
									}
									else
									{
										e.NewValue = CheckState.Unchecked;
									}
								}
							}
							else
							{
								f.Include = false;
							}
						}
						else if (f.Folder.Category == enumFolderCategory.Customer)
						{
							f.Include = (e.NewValue == CheckState.Checked);
						}
						else // Optional file
						{
							f.Include = (e.NewValue == CheckState.Checked);
						}
					}
					else
					{
						e.NewValue = CheckState.Indeterminate;
					}
				}
			}
		}

		/// <summary>
		/// Asks for a name, then adds a Customer subfolder to the selected folder and selects its
		/// new node, which refills the file list. When AddFolder returns null, no node is added and
		/// an existing child with the entered name is selected instead.
		/// </summary>
		private void btAddFolder_Click(object sender, System.EventArgs e)
		{
			TreeNode ndParent = treeView1.SelectedNode;
			if (ndParent != null)
			{
				DistFolder f = ndParent.Tag as DistFolder;
				if (f != null)
				{
					string sFolder = "";
					if (dlgInputBox.GetUserInput(this, "Add folder",
						btAddFolder.Image, true, false, ref sFolder, false))
					{
						// The folder is created first and named afterwards, only when creation
						// succeeds.
						DistFolder subFolder = f.AddFolder(enumFolderCategory.Customer);
						if (subFolder != null)
						{
							subFolder.Name = sFolder;
							TreeNode ndChild = ndParent.Nodes.Add(sFolder);
							ndChild.Tag = subFolder;
							ndChild.ImageIndex = 0;
							ndChild.SelectedImageIndex = 1;
							treeView1.SelectedNode = ndChild;
						}
						else
						{
							for (int i = 0; i < ndParent.Nodes.Count; ++i)
							{
								if (ndParent.Nodes[i].Text == sFolder)
								{
									treeView1.SelectedNode = ndParent.Nodes[i];
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only Customer folders can be deleted, after a yes/no confirmation; the folder is removed
		/// from its parent's model by name and then from the tree.
		/// </summary>
		private void btDelFolder_Click(object sender, System.EventArgs e)
		{
			TreeNode ndChild = treeView1.SelectedNode;
			if (ndChild != null)
			{
				DistFolder subFolder = ndChild.Tag as DistFolder;
				if (subFolder != null)
				{
					if (subFolder.Category == enumFolderCategory.Customer)
					{
						if (MessageBox.Show(this,
							clsAppGlobals.objUIText.GetText(objMsg, 0),
							this.Text, MessageBoxButtons.YesNo,
							MessageBoxIcon.Question) == DialogResult.Yes)
						{
							TreeNode ndParent = ndChild.Parent;
							DistFolder f = ndParent.Tag as DistFolder;
							f.DelFolder(subFolder.Name);
							ndParent.Nodes.Remove(ndChild);
						}
					}
				}
			}
		}

		/// <summary>
		/// Delete-file is enabled only for an optional file in a folder outside the Microsoft
		/// category; in every other case it is disabled.
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TreeNode ndChild = treeView1.SelectedNode;
			int ix = listBox1.SelectedIndex;
			if (ix >= 0)
			{
				DistFile f = listBox1.Items[ix] as DistFile;
				if (f != null)
				{
					DistFolder subFolder = ndChild.Tag as DistFolder;
					if (subFolder.Category != enumFolderCategory.Microsoft)
					{
						btDelFile.Enabled = f.Optional;
					}
					else
					{
						btDelFile.Enabled = false;
					}
				}
				else
				{
					btDelFile.Enabled = false;
				}
			}
			else
			{
				btDelFile.Enabled = false;
			}
		}

		/// <summary>
		/// After removal the index is clamped to the new last item. With 3 items, deleting index 2
		/// leaves 2 items and selects index 1; deleting the only item gives -1, which clears the
		/// selection.
		/// </summary>
		private void btDelFile_Click(object sender, System.EventArgs e)
		{
			int ix = listBox1.SelectedIndex;
			if (ix >= 0)
			{
				DistFile f = listBox1.Items[ix] as DistFile;
				if (f != null)
				{
					if (f.Optional)
					{
						DistFolder folder = f.Folder;
						folder.DelFile(f.Filename);
						listBox1.Items.RemoveAt(ix);
						if (ix >= listBox1.Items.Count - 1)
						{
							ix = listBox1.Items.Count - 1;
						}
						listBox1.SelectedIndex = ix;
					}
					else
					{
						btDelFile.Enabled = false;
					}
				}
				else
				{
					btDelFile.Enabled = false;
				}
			}
			else
			{
				btDelFile.Enabled = false;
			}
		}

		/// <summary>
		/// The chosen file joins the selected folder as a customer file, is added checked and
		/// selected, and selecting it updates the delete button.
		/// </summary>
		private void btAddFile_Click(object sender, System.EventArgs e)
		{
			TreeNode ndParent = treeView1.SelectedNode;
			if (ndParent != null)
			{
				DistFolder f = ndParent.Tag as DistFolder;
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.Title = "Add distribution file";
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Add new distribution file to folder
					DistFile newFile = f.AddCustomerFile(dlg.FileName);
					listBox1.SelectedIndex = listBox1.Items.Add(newFile, true);
				}
			}
		}

		private void chkInternet_CheckedChanged(object sender, System.EventArgs e)
		{
			includeOptionalFiles(enumOptionalFile.Internet, chkInternet.Checked);
		}
		
		/// <summary>
		/// Stores the flag for the given kind, has the wizard recompute its optional files, then
		/// rebuilds the tree and selects the root so the file list shows the new contents.
		/// </summary>
		private void includeOptionalFiles(enumOptionalFile ft, bool bInclude)
		{
			if (ft == enumOptionalFile.Internet)
			{
				obj.UseInternetFiles = bInclude;
			}
			if (ft == enumOptionalFile.Delta)
			{
				obj.UseDeltaFiles = bInclude;
			}
			obj.SetOptionalFiles();
			loadTreeView();
			if (treeView1.Nodes.Count > 0)
			{
				treeView1.SelectedNode = treeView1.Nodes[0];
			}
		}

		private void chkUpdates_CheckedChanged(object sender, System.EventArgs e)
		{
			includeOptionalFiles(enumOptionalFile.Delta, chkUpdates.Checked);
		}
	}
}
