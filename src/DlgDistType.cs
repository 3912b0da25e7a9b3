/*
 * Lets the user choose which file groups go into a distribution and, when setup files are wanted,
 * where the Lorvaza installer is. LoadData binds a clsDistribution and fills the check boxes and
 * the folder box. Next copies the three choices into that object and, if setup files are ticked,
 * accepts the folder only when it holds Lorvaza.msi. On success the dialog closes with OK;
 * otherwise it shows message 0 and stays open, with the three choices already written. Application
 * files are always included: the box is created checked and disabled, and LoadData checks it
 * again.
 */
namespace EP {
    using EPControl;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;

    internal class dlgDistType : Form, IUIText {
        private const ushort nSubsetID = 3000;
        private PictureBox pictureBox1;
        private Label label1;
        private CheckBox chkApp;
        private Label label2;
        private CheckBox chkLorvaza;
        private Label label3;
        private Label label4;
        private Button btOK;
        private Button btCancel;
        private CheckBox chkExtra;
        private TextBox txtFolder;
        private Button btBrowse;
        private Button btHelp;
        private IContainer components;

        private clsDistribution objDist;
        private clsUIMessages objMsg;
        private string[] txtUI;

        public dlgDistType() {
            objDist = null;
            components = null;
            txtUI = null;
            // Holds two messages: index 0 is the invalid-folder error and index 1 is the browse
            // prompt.
            objMsg = new clsUIMessages(2, 0, "System", 0xbc7, "Distribution files");
            InitializeComponent();
            objMsg.SetDefault(0, "Invalid Lorvaza installation source folder.");
            objMsg.SetDefault(1, "Specify Lorvaza installation source location");
            clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
        }

        private void btBrowse_Click(object sender, EventArgs e) {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = frmMain.objUIText.GetText(objMsg, 1);
            // There is no new-folder button, since the folder is accepted only if it already
            // contains Lorvaza.msi.
            dialog.ShowNewFolderButton = false;
            dialog.SelectedPath = txtFolder.Text;
            if (clsAppGlobals.ShowModule(dialog, this) == DialogResult.OK) {
                txtFolder.Text = dialog.SelectedPath;
            }
        }

        private void btHelp_Click(object sender, EventArgs e) {
            // Shows setupfiles.jpg from the program's startup folder in a modal help dialog.
            string path = Path.Combine(Application.StartupPath, "setupfiles.jpg");
            dlgHelp help = new dlgHelp();
            help.Text = "Help - Setup Folder";
            help.LoadPicture(path);
            clsAppGlobals.ShowModule(help, this);
        }

        private void btOK_Click(object sender, EventArgs e) {
            objDist.NeedAppFiles = chkApp.Checked;
            objDist.NeedExtraFiles = chkExtra.Checked;
            objDist.NeedLorvazaFiles = chkLorvaza.Checked;
            bool bOK = false;
            // The source folder is checked only when setup files are wanted. Otherwise
            // LorvazaSource keeps its previous value.
            if (objDist.NeedLorvazaFiles) {
                string sFolder = txtFolder.Text;
                // Entries of zero or one character leave bOK false, so they get the error message;
                // for example, "D" is rejected.
                if (sFolder.Length > 1) {
                    if (sFolder[sFolder.Length - 1] == '\\') {
                        // One trailing backslash is dropped before the file name is joined. For
                        // example, "D:\Setup\" becomes "D:\Setup" and is checked as
                        // "D:\Setup\Lorvaza.msi".
                        sFolder = sFolder.Substring(0, sFolder.Length - 1);
                    }
                    // LorvazaSource is set only when the folder holds Lorvaza.msi.
                    if (Directory.Exists(sFolder) && File.Exists(Path.Combine(sFolder, "Lorvaza.msi"))) {
                        objDist.LorvazaSource = sFolder;
                        bOK = true;
                    }
                }
            }
            else {
                bOK = true;
            }
            // The error and the close are separate checks on the same flag, so exactly one of them
            // runs.
            if (!bOK) {
                clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 0), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            if (bOK) {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void dlgDistType_MouseDown(object sender, MouseEventArgs e) {
            // The text-editing menu appears only on a right click, outside run mode, and when the
            // text service is not read-only.
            if (!clsAppGlobals.RunMode && ((e.Button == MouseButtons.Right) && !clsAppGlobals.objUIText.ReadOnly)) {
                IUIText[] texts = new IUIText[1];
                texts[0] = this;
                ContextMenu rightClickMenu = clsAppGlobals.objUIText.CreateUIMenu(texts, this);
                rightClickMenu.Show(this, new Point(e.X, e.Y));
            }
        }

        public IUIText[] GetAllUI() {
            IUIText[] textArray = new IUIText[2];
            textArray[0] = this;
            textArray[1] = objMsg;
            return textArray;
        }

        /// <summary>
        /// Unlike the folder dialog, this form has no Back button, so only the title, Next and
        /// Cancel are re-captioned here.
        /// </summary>
        public void SetUIText(object sender, EventArgs e) {
            if (!IsDisposed) {
                Text = clsAppGlobals.objUIText.GetText(this, 0);
                btOK.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 6);
                btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
                clsAppGlobals.objUIText.SetUIText(this);
            }
        }

        /// <summary>
        /// Cancel carries DialogResult.Cancel, while Next has no preset result and closes only when
        /// btOK_Click accepts the input.
        /// </summary>
        private void InitializeComponent() {
            ResourceManager manager = new ResourceManager(typeof(dlgDistType));
            pictureBox1 = new PictureBox();
            label1 = new Label();
            chkApp = new CheckBox();
            label2 = new Label();
            chkLorvaza = new CheckBox();
            label3 = new Label();
            label4 = new Label();
            btOK = new Button();
            btCancel = new Button();
            txtFolder = new TextBox();
            btBrowse = new Button();
            btHelp = new Button();
            chkExtra = new CheckBox();
            SuspendLayout();
            pictureBox1.Image = (Image) manager.GetObject("pictureBox1.Image");
            pictureBox1.Location = new Point(40, 0x10);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(0x21, 0x20);
            pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(0x68, 0x18);
            label1.Name = "label1";
            label1.Size = new Size(0x8a, 0x16);
            label1.TabIndex = 1;
            label1.Tag = "1";
            label1.Text = "Distribution files  ";
            chkApp.Checked = true;
            chkApp.CheckState = CheckState.Checked;
            chkApp.Enabled = false;
            chkApp.Location = new Point(40, 80);
            chkApp.Name = "chkApp";
            chkApp.Size = new Size(208, 0x18);
            chkApp.TabIndex = 2;
            chkApp.Tag = "2";
            chkApp.Text = "Application files";
            label2.Location = new Point(0x48, 0x68);
            label2.Name = "label2";
            label2.Size = new Size(240, 0x17);
            label2.TabIndex = 3;
            label2.Tag = "3";
            label2.Text = "Files used in this application";
            chkLorvaza.Location = new Point(40, 200);
            chkLorvaza.Name = "chkLorvaza";
            chkLorvaza.Size = new Size(0xc0, 0x18);
            chkLorvaza.TabIndex = 4;
            chkLorvaza.Tag = "6";
            chkLorvaza.Text = "Lorvaza setup files";
            label3.Location = new Point(0x48, 0xe0);
            label3.Name = "label3";
            label3.Size = new Size(0x188, 40);
            label3.TabIndex = 5;
            label3.Tag = "7";
            label3.Text = "If the destination computers do not have Lorvaza installed, you need to include Lorvaza setup files with your application files. Specify below the CD-ROM drive or path containing Lorvaza setup files.";
            chkExtra.Location = new Point(40, 0x80);
            chkExtra.Name = "chkExtra";
            chkExtra.Size = new Size(0x128, 0x18);
            chkExtra.TabIndex = 6;
            chkExtra.Tag = "4";
            chkExtra.Text = "Additional performers";
            label4.Location = new Point(0x48, 0x98);
            label4.Name = "label4";
            label4.Size = new Size(0x188, 0x30);
            label4.TabIndex = 7;
            label4.Tag = "5";
            label4.Text = "If your application used third party performers, and the destination computers do not have those performers, then you need to include them to this distribution";
            btOK.Location = new Point(0xd0, 0x130);
            btOK.Name = "btOK";
            btOK.TabIndex = 8;
            btOK.Text = "Next";
            btOK.Click += new EventHandler(btOK_Click);
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new Point(0x128, 0x130);
            btCancel.Name = "btCancel";
            btCancel.TabIndex = 9;
            btCancel.Text = "Cancel";
            txtFolder.Location = new Point(0x48, 0x110);
            txtFolder.Name = "txtFolder";
            txtFolder.Size = new Size(0x150, 20);
            txtFolder.TabIndex = 10;
            txtFolder.Text = "";
            btBrowse.Location = new Point(408, 0x110);
            btBrowse.Name = "btBrowse";
            btBrowse.Size = new Size(0x18, 0x17);
            btBrowse.TabIndex = 11;
            btBrowse.Text = "...";
            btBrowse.Click += new EventHandler(btBrowse_Click);
            btHelp.Image = (Image) manager.GetObject("btHelp.Image");
            btHelp.Location = new Point(0x1b0, 0x110);
            btHelp.Name = "btHelp";
            btHelp.Size = new Size(0x18, 0x17);
            btHelp.TabIndex = 12;
            btHelp.Click += new EventHandler(btHelp_Click);
            AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(490, 0x150);
            base.ControlBox = false;
            base.Controls.Add(btHelp);
            base.Controls.Add(btBrowse);
            base.Controls.Add(txtFolder);
            base.Controls.Add(label1);
            base.Controls.Add(btCancel);
            base.Controls.Add(btOK);
            base.Controls.Add(label4);
            base.Controls.Add(chkExtra);
            base.Controls.Add(label3);
            base.Controls.Add(chkLorvaza);
            base.Controls.Add(label2);
            base.Controls.Add(chkApp);
            base.Controls.Add(pictureBox1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "dlgDistType";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            Text = "Distribution files";
            base.MouseDown += new MouseEventHandler(dlgDistType_MouseDown);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Must run before the dialog is shown, because btOK_Click writes through objDist; the
        /// folder box shows the saved source even when setup files are not ticked.
        /// </summary>
        public void LoadData(clsDistribution v) {
            objDist = v;
            chkApp.Checked = true;
            chkExtra.Checked = objDist.NeedExtraFiles;
            chkLorvaza.Checked = objDist.NeedLorvazaFiles;
            txtFolder.Text = objDist.LorvazaSource;
        }

        public string DefaultText(ushort index) {
            return this.txtUI[index];
        }

        /// <summary>
        /// For example, index 5 gives 0 + 5 + 3000 = 3005.
        /// </summary>
        public ushort TextID(ushort index) {
            return (ushort) ((((IUIText) this).CategoryID + index) + ((IUIText) this).SubsetID);
        }

        public string CategoryName {
            get {
                return "System";
            }
        }

        public ushort Count {
            get {
                return (ushort)this.txtUI.Length;
            }
        }

        public ushort CategoryID {
            get {
                return 0;
            }
        }

        public ushort SubsetID {
            get {
                return 3000;
            }
        }

        /// <summary>
        /// Uses the first loaded caption as the subset's name.
        /// </summary>
        public string SubsetName {
            get {
                return txtUI[0];
            }
        }
    }
}
