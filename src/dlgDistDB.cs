/*
 * Lists database distributors with every item checked and, on Start, copies each checked database
 * file through dlgCopy and saves the distributor's updated connection. When that copy sets its
 * change flag, the dialog reads the configured columns from the source database and copies each
 * file they name. It then rewrites the matching values in the copied database. Closing is refused
 * until this run finishes, and captions come through IUIText from txtUI.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using EPControl;

namespace EP
{
	/// <summary>
	/// a dialog form to copy all used files
	/// </summary>
	internal class dlgDistDB : System.Windows.Forms.Form, IUIText
	{
        /// <summary>
        /// Added to CategoryID and the index in TextID to form each text ID.
        /// </summary>
        const ushort nSubsetID = 5135;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.Label lblDB;
        private System.Windows.Forms.Button btStart;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		private Databaseistributors				dbs = null;
		private dlgCopyDistFiles				dlgCopy = null;
		private clsPrjDB						objPrj = null;
        /// <summary>
        /// Set true only at the end of btStart_Click; until then dlgDistDB_Closing cancels every
        /// close, and ControlBox is false.
        /// </summary>
        private bool bCanClose = false;

        /// <summary>
        /// Filled by SetupMultiUI through ref; Count and DefaultText read it.
        /// </summary>
        private string[] txtUI = null;

		public dlgDistDB()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgDistDB));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.lblDB = new System.Windows.Forms.Label();
            this.btStart = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(32, 24);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(33, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(80, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(232, 32);
            this.label1.TabIndex = 1;
            this.label1.Tag = "1";
            this.label1.Text = "Distribute databases";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.Location = new System.Drawing.Point(48, 72);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(264, 109);
            this.checkedListBox1.TabIndex = 2;
            // 
            // lblDB
            // 
            this.lblDB.Location = new System.Drawing.Point(48, 192);
            this.lblDB.Name = "lblDB";
            this.lblDB.Size = new System.Drawing.Size(264, 32);
            this.lblDB.TabIndex = 3;
            // 
            // btStart
            // 
            this.btStart.Location = new System.Drawing.Point(112, 240);
            this.btStart.Name = "btStart";
            this.btStart.Size = new System.Drawing.Size(112, 23);
            this.btStart.TabIndex = 4;
            this.btStart.Tag = "2";
            this.btStart.Text = "Start";
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // dlgDistDB
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(346, 296);
            this.ControlBox = false;
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.lblDB);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDistDB";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Database distribution";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgDistDB_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.dlgDistDB_Closing);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Must run before Start, because btStart_Click uses dlgCopy and objPrj without null
		/// checks.
		/// </summary>
		public void LoadData(Databaseistributors d,dlgCopyDistFiles dc, clsPrjDB prj)
		{
			dbs = d;
			dlgCopy = dc;
			objPrj = prj;

			checkedListBox1.Items.Clear();
			for(int i=0;i<dbs.Count;i++)
			{
				checkedListBox1.Items.Add(dbs[i],true);
			}
        }
        private void dlgDistDB_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !bCanClose;
        }
        private void btStart_Click(object sender, System.EventArgs e)
        {
            // Disabling list and button stops a second run or a selection change while the loop
            // works.
            checkedListBox1.Enabled = false;
            btStart.Enabled = false;
             for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                if (checkedListBox1.GetItemChecked(i))
                {
					DBDistributor ds = (DBDistributor)checkedListBox1.Items[i];

					string sNewFile = "";
					string sOldFile = ds.Filename;
					bool bChange;
					// CopyFile returns the new name through ref; on false this distributor is
					// skipped entirely.
					if(dlgCopy.CopyFile(sOldFile, ref sNewFile, out bChange))
					{
						ds.Filename = sNewFile;
						// The connection is saved with the new filename before any column
						// rewriting starts.
						objPrj.SaveConnectionStrings(ds.Connection);
						if(bChange)
						{
							// Plain concatenation, no separator is added between sFolder1 and the
							// new name.
							string sFileAfter = dlgCopy.sFolder1 + sNewFile;
							try
							{
								// Filename is switched to derive each connection string: old file
								// for the source, copied path for the target, which it keeps
								// afterwards.
								ds.Filename = sOldFile;
								OleDbConnection dbModel = new OleDbConnection(ds.Connection.ConnectionString);
								dbModel.Open();
								ds.Filename = sFileAfter;
								OleDbConnection dbNew = new OleDbConnection(ds.Connection.ConnectionString);
								dbNew.Open();

								for(int j=0;j<ds.Count;++j)
								{
									TableDistributor td = ds[j];
									if(td.Count>0)
									{
										// Columns A and B of table T give "SELECT  [A],[B] FROM
										// [T]"; tables with no columns are skipped.
										string sCom = "SELECT  [" + td[0].Name+ "]";
										for(int l=1;l<td.Count;++l)
										{
											sCom += ",[" + td[l].Name + "]";
										}
										sCom += " FROM [" + td.TableName + "]";
										OleDbCommand cmd = dbModel.CreateCommand();
										cmd.CommandText = sCom; 
										OleDbDataReader dr = cmd.ExecuteReader();

										while(dr.Read())
										{
											for(int l=0;l<dr.FieldCount;++l)
											{
												if(dr[l]!=DBNull.Value
													&&
													dr[l]!=null)
												{
													// Every non-null value is treated as a file name,
													// whatever the column type.
													string sFile = dr[l].ToString();
													if(sFile.Length>0)
													{
														// Only files that exist after path resolution and
														// copy successfully lead to an update; sNewFile and
														// bChange are overwritten here.
														string sEPFile = clsPropFile.GetFilePath(sFile);
														if(System.IO.File.Exists(sEPFile)
															&&
															dlgCopy.CopyFile(sEPFile, ref sNewFile, out bChange))
														{
															// Updates every row in the copy whose column holds
															// the old value. OleDb parameters are positional, so
															// new must be added before old.
															sCom = "UPDATE [" + td.TableName + "] SET [" + dr.GetName(l) + "]=? WHERE [" + dr.GetName(l) + "]=?";
															try
															{
																cmd = dbNew.CreateCommand();
																cmd.CommandText = sCom;
																cmd.Parameters.AddWithValue("@newFile", sNewFile);
																cmd.Parameters.AddWithValue("@oldFile", sFile);
																cmd.ExecuteNonQuery();
															}
															catch(Exception exUpdate)
															{
																// One failed update is logged and the scan
																// continues.
																dlgCopy.AddMessage(sEPFile, exUpdate.Message);
															}
														}
													}
												}
											}
										}
										dr.Close();
									}
								}
								dbNew.Close();
								dbModel.Close();
							}
							catch(Exception ex)
							{
								// A failure opening, reading or closing ends this distributor's
								// rewriting, logged against the copied path.
								dlgCopy.AddMessage(sFileAfter, ex.Message);
							}
						}
					}
					
                }
            }
            // Must be set before Close, or the Closing handler would cancel it.
            bCanClose = true;
            DialogResult = DialogResult.OK;
            Close();
        }
        private void dlgDistDB_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The text-editing menu appears only on right-click when RunMode is false and the UI
            // text is not read-only.
            if(!clsAppGlobals.RunMode && e.Button == MouseButtons.Right && !   clsAppGlobals.objUIText.ReadOnly)
            {
                IUIText[] iText = new IUIText[1];
                iText[0] = (IUIText)this;
                ContextMenu mnuPopUp = clsAppGlobals.objUIText.CreateUIMenu(iText, this);
                mnuPopUp.Show(this,new Point(e.X,e.Y));
            }
        }
        //IUIText
        public IUIText[] GetAllUI()
        {
            IUIText[] iText = new IUIText[1];
            iText[0] = (IUIText)this;
            return iText;
        }
        public void SetUIText(object sender, System.EventArgs e)
        {
            // Guards against text refresh arriving after the form is disposed.
            if (!IsDisposed)
            {
                Text = clsAppGlobals.objUIText.GetText(this, 0);
                clsAppGlobals.objUIText.SetUIText(this);
            }
        }
        public string SubsetName			{	get	{return((IUIText)this).DefaultText(0);}}
        public string CategoryName			{	get	{return("System");} }
        public ushort Count			{				get	{return((ushort) txtUI.Length);}}
        public ushort CategoryID				{	get	{return(0);	}}
        public ushort SubsetID				{	get	{return(nSubsetID);}}
        public string DefaultText(ushort index)	{	return(txtUI[index]);}
        /// <summary>
        /// CategoryID is 0, so index 2 gives 0 + 2 + 5135 = 5137.
        /// </summary>
        public ushort TextID(ushort index)	{		return((ushort)(((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID));		}
    }
}
