/*
 * Second page of a distribution wizard: it collects a working folder and stores it in a
 * SetupWizard object. LoadData supplies the wizard state. Back, Next and a successful Customize
 * write the folder back and close the form with Retry, OK or Cancel, so the caller can tell which
 * button ended the page. Next validates or creates the folder through verifyDir, then refuses a
 * non-empty folder or offers to wipe it before accepting. For Package setups, Customize is enabled
 * only while Install.exe exists in the typed folder, and the form implements IUIText so its
 * captions and eight messages can be localized.
 */
using System;
using System.Windows.Forms;
using System.IO;
using EPControl;
using System.Media;
using System.ComponentModel;
using System.Net.Mail;
using System.Data.SqlClient;

using System.Drawing;


namespace EP
{
public class dlgSetupWizard2 : System.Windows.Forms.Form, EPControl.IUIText
{
	const ushort nSubsetID = 5560;

	private System.Windows.Forms.Button btBack;
	private System.Windows.Forms.Button btCancel;
	private System.Windows.Forms.Button btNext;
	private System.Windows.Forms.Label lblWhite;
	private System.Windows.Forms.Label lblBlack;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.PictureBox pictureBox1;
	private System.Windows.Forms.TextBox txtFolder;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Button btFolder;
	private System.Windows.Forms.Button btCustomize;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;
	/// <summary>
	/// Filled by SetupMultiUI in the constructor; SubsetName, Count and DefaultText all read it, so
	/// they fail if that call leaves it null.
	/// </summary>
	private string[] txtUI = null;
	private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(8, 0, "System", 5568, "Setup Wizard");

	/// <summary>
	/// Wizard state; stays null until LoadData runs, and every handler except btFolder's selection
	/// path dereferences it.
	/// </summary>
	private SetupWizard obj = null;

	public dlgSetupWizard2()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		// Indexes 0 to 7 here are the ones verifyDir and btNext pass to GetText.
		objMsg.SetDefault(0, "You need to specify a working folder.");
		objMsg.SetDefault(1, "The working folder does not exist. Do you want to create it?");
		objMsg.SetDefault(2, "Cannot create this folder");
		objMsg.SetDefault(3, "Error accessing the working folder.");
		objMsg.SetDefault(4, "It is highly recommended that you use an empty working folder. This working folder is not empty.");
		objMsg.SetDefault(5, "This working folder is not empty. All contents in the folder will be deleted. Do you want to contine?");
		objMsg.SetDefault(6, "Cannot remove files. It is possible that some files are being used. Please close all applications, including this application, and try again. You may manually remove the files.");
		objMsg.SetDefault(7, "Do not use spaces in the name of working folder.");
		clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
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

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgSetupWizard2));
			this.btBack = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btNext = new System.Windows.Forms.Button();
			this.lblWhite = new System.Windows.Forms.Label();
			this.lblBlack = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btFolder = new System.Windows.Forms.Button();
			this.btCustomize = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btBack
			// 
			this.btBack.Location = new System.Drawing.Point(136, 256);
			this.btBack.Name = "btBack";
			this.btBack.TabIndex = 17;
			this.btBack.Text = "&Back";
			this.btBack.Click += new System.EventHandler(this.btBack_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(216, 256);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 16;
			this.btCancel.Text = "&Cancel";
			// 
			// btNext
			// 
			this.btNext.Location = new System.Drawing.Point(296, 256);
			this.btNext.Name = "btNext";
			this.btNext.TabIndex = 15;
			this.btNext.Text = "&Next";
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			// 
			// lblWhite
			// 
			this.lblWhite.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblWhite.Location = new System.Drawing.Point(0, 242);
			this.lblWhite.Name = "lblWhite";
			this.lblWhite.Size = new System.Drawing.Size(432, 1);
			this.lblWhite.TabIndex = 14;
			// 
			// lblBlack
			// 
			this.lblBlack.BackColor = System.Drawing.SystemColors.ControlText;
			this.lblBlack.Location = new System.Drawing.Point(0, 240);
			this.lblBlack.Name = "lblBlack";
			this.lblBlack.Size = new System.Drawing.Size(440, 2);
			this.lblBlack.TabIndex = 13;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Navy;
			this.label1.Location = new System.Drawing.Point(120, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 40);
			this.label1.TabIndex = 10;
			this.label1.Tag = "1";
			this.label1.Text = "Working Folder";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(80, 64);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 9;
			this.pictureBox1.TabStop = false;
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(128, 152);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(256, 20);
			this.txtFolder.TabIndex = 18;
			this.txtFolder.Text = "";
			this.txtFolder.TextChanged += new System.EventHandler(this.txtFolder_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(128, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(256, 32);
			this.label3.TabIndex = 20;
			this.label3.Tag = "2";
			this.label3.Text = "Distribution files will be created in this folder";
			// 
			// btFolder
			// 
			this.btFolder.Location = new System.Drawing.Point(384, 152);
			this.btFolder.Name = "btFolder";
			this.btFolder.Size = new System.Drawing.Size(24, 23);
			this.btFolder.TabIndex = 21;
			this.btFolder.Text = "...";
			this.btFolder.Click += new System.EventHandler(this.btFolder_Click);
			// 
			// btCustomize
			// 
			this.btCustomize.Enabled = false;
			this.btCustomize.Location = new System.Drawing.Point(8, 256);
			this.btCustomize.Name = "btCustomize";
			this.btCustomize.Size = new System.Drawing.Size(120, 23);
			this.btCustomize.TabIndex = 22;
			this.btCustomize.Text = "Customize Installer";
			this.btCustomize.Click += new System.EventHandler(this.btCustomize_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(128, 176);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 16);
			this.label2.TabIndex = 23;
			this.label2.Text = "Do not use spaces in the folder name.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 152);
			this.label4.Name = "label4";
			this.label4.TabIndex = 24;
			this.label4.Text = "Working folder:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(128, 200);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(256, 24);
			this.label5.TabIndex = 25;
			this.label5.Text = "Do not use special characters";
			// 
			// dlgSetupWizard2
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(418, 295);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btCustomize);
			this.Controls.Add(this.btFolder);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.lblWhite);
			this.Controls.Add(this.lblBlack);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSetupWizard2";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Distribution Wizard";
			this.ResumeLayout(false);

	}
	#endregion

	public void LoadData(SetupWizard v)
	{
		// Must be assigned before txtFolder.Text, because setting the text raises
		// txtFolder_TextChanged, which reads obj.SetupType.
		obj = v;
		txtFolder.Text = obj.WorkFolder;
		if (obj.SetupType == enumSetupType.Package && obj.WorkFolder.Length>0 && File.Exists(obj.WorkFolder))
		{
			btCustomize.Enabled = true;
		}
	}

	private void btBack_Click(object sender, System.EventArgs e)
	{
		// Back keeps the typed folder without validating it; the Retry result tells the caller to
		// go to the previous page.
		obj.WorkFolder = txtFolder.Text;
		this.DialogResult = DialogResult.Retry;
		this.Close();
	}

	private void btFolder_Click(object sender, System.EventArgs e)
	{
        FolderBrowserDialog f = new FolderBrowserDialog();
		try
		{
			// An unusable path in the box must not stop the browser from opening, so any failure
			// here is ignored and the dialog starts at its default location.
			f.SelectedPath = txtFolder.Text;
		}
		catch
		{
		}

		if (f.ShowDialog(this) == DialogResult.OK)
		{
			txtFolder.Text = f.SelectedPath;
			if (obj.SetupType == enumSetupType.Package)
			{
				if (File.Exists(Path.Combine(txtFolder.Text, "Install.exe")))
				{
					btCustomize.Enabled = true;
				}
				else
				{
					btCustomize.Enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Checks run in order: empty, contains a space, missing. A missing folder is created only
	/// after the user answers Yes. Returns false on the first failure, after showing its message;
	/// sDir is always the trimmed text.
	/// </summary>
	private bool verifyDir(out string sDir)
	{
		sDir = txtFolder.Text.Trim();
		if (sDir.Length == 0)
		{
			btCustomize.Enabled = false;
			MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 0), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}

		if (sDir.IndexOf(' ') >= 0)
		{
			btCustomize.Enabled = false;
			MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 7), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}

		if (!Directory.Exists(sDir))
		{
			btCustomize.Enabled = false;
			if (MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 1), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return false;

			try
			{
				Directory.CreateDirectory(sDir);
				// The existence check is repeated after CreateDirectory so a silent failure still
				// reports message 2 instead of passing.
				if (!Directory.Exists(sDir))
				{
					MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 2), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}
			}
			catch (Exception exz)
			{
				MessageBox.Show(this, exz.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}
		}
		else
		{
			if (obj.SetupType == enumSetupType.Package)
			{
				// Only an existing folder can re-enable Customize; every failure path above
				// disables it.
				btCustomize.Enabled = File.Exists(Path.Combine(sDir, "Install.exe"));
			}
		}
		return true;
	}

	private void btNext_Click(object sender, System.EventArgs e)
	{
		string sDir;
		if (!verifyDir(out sDir)) return;
		obj.WorkFolder = sDir;

		// check wheter or not the folder is empty		
		bool useOldDir = true;
		int nFiles = 0;
		try
		{
			string []f;
			// Only the top level is counted. Subdirectories are checked only when there are no
			// files, so nFiles counts files alone.
			f = Directory.GetFiles(sDir);
			if (f != null)
			{
				nFiles = f.Length;
				if (f.Length > 0) 
				{
					useOldDir = false;
				}
			}
			if (useOldDir)
			{
				f = Directory.GetDirectories(sDir);
				if (f != null)
				{
					if (f.Length > 0) 
					{
						useOldDir = false;
					}
				}
			}
		}
		catch (Exception ex)
		{
			MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 3) + "\r\n " + ex.Message, 
				this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			return;
		}

		if (!useOldDir)
		{
			// A non-empty folder is offered for wiping when it holds fewer than 8 files, or when
			// epcontrol.dll or install.exe is present. For example, a folder with only subfolders
			// has nFiles 0 and gets the delete prompt, while one with 20 unrelated files gets
			// message 4 and the page stays open.
			if (nFiles < 8 || File.Exists(Path.Combine(obj.WorkFolder, "epcontrol.dll")) || File.Exists(Path.Combine(obj.WorkFolder, "install.exe")))
			{
				if (MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text, 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					try
					{
						// If deletion throws, the page stays open; declining the prompt also
						// returns without closing.
						clsFileUtil.DeleteSub(obj.WorkFolder);
					}
					catch (Exception exx)
					{
						MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 6) + "\r\n" + exx.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				MessageBox.Show(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
		}
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown (e);
		// The text-editing menu appears only on a right click outside run mode and when the UI
		// text store is not read-only.
		if (!clsAppGlobals.RunMode && e.Button == MouseButtons.Right && !clsAppGlobals.objUIText.ReadOnly)
		{
			ContextMenu m = clsAppGlobals.objUIText.CreateUIMenu(new IUIText[]{this}, this);
			m.Show(this, new Point(e.X, e.Y));
		}
	}

	public IUIText[] GetAllUI()
	{
		// Exposes both the form's own captions and the message set, so both appear in the editing
		// menu.
		IUIText[] objs = new IUIText[] {(IUIText) this, objMsg};
		return objs;
	}

	public void SetUIText(object sender, System.EventArgs e)
	{
		this.Text = clsAppGlobals.objUIText.GetText((IUIText)this, 0);

		clsAppGlobals.objUIText.SetUIText(this);
		// The heading label repeats the localized window title.
		label1.Text = this.Text;
		btNext.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 6);
		btBack.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 4);
		btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
	}
	
	public string SubsetName
	{
		get
		{
			return txtUI[0];
		}
	}
		
	public string CategoryName
	{
		get
		{
			return "System";
		}
	}
		
	public ushort Count
	{
		get
		{
			return (ushort)txtUI.Length;
		}
	}

	public ushort CategoryID
	{
		get
		{
			return 0;
		}
	}

	public ushort SubsetID
	{
		get
		{
			return nSubsetID;
		}
	}
		
	public string DefaultText(ushort index)
	{
		return txtUI[index];
	}
		
	public ushort TextID(ushort index)
	{
		// Example: with CategoryID 0 and SubsetID 5560, index 3 gives 5563; the cast to ushort
		// wraps sums above 65535.
		return (ushort)(((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID);
	}

	private void btCustomize_Click(object sender, System.EventArgs e)
	{
		string sDir;
		if (!verifyDir(out sDir)) return;

		obj.WorkFolder = sDir;
		if (File.Exists(Path.Combine(obj.WorkFolder, "Install.exe")))
		{
			// A successful customization ends the page with Cancel rather than OK, so the caller
			// does not treat it as a normal Next.
			if (obj.CustomizeSetup(this))
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}
		else
		{
			btCustomize.Enabled = false;
		}
	}

	private void txtFolder_TextChanged(object sender, System.EventArgs e)
	{
		if (obj.SetupType == enumSetupType.Package)
		{
			// Path.Combine can throw on characters that are invalid in a path; the catch then
			// disables Customize instead of letting the keystroke raise an error.
			try
			{
				if (txtFolder.Text.Length > 0)
				{
					if (File.Exists(Path.Combine(txtFolder.Text, "Install.exe")))
					{
						btCustomize.Enabled = true;
					}
					else
					{
					      btCustomize.Enabled = false;
					}
				}
				else
				{
					btCustomize.Enabled = false;
				}
			}
			catch
			{
				btCustomize.Enabled = false;
			}
		}
	}
}
}
