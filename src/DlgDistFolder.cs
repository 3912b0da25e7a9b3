/*
 * Collects the folder that will receive the distribution files, checks it, and then writes it and
 * the run-from-CD choice into a clsDistribution supplied by the caller. LoadData must be called
 * before the dialog is shown, because btOK_Click writes through objDist and the constructor leaves
 * it null. Next runs a chain of checks and closes with OK only when all of them pass. Cancel and
 * Back close through their preset DialogResult values without changing objDist. The IUIText
 * members and SetUIText let the shared text service supply the form's captions.
 */
namespace EP {
    using EPControl;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;

    internal class dlgDistFolder : Form, IUIText {
        /// <summary>
        /// Matches the literal that SubsetID returns, so text IDs for this form start at 3030.
        /// </summary>
        private const ushort nSubsetID = 3030;
        private Label label1;
        private PictureBox pictureBox1;
        private TextBox txtFolder;
        private Button btBrowse;
        private Label label2;
        private Button btCancel;
        private Button btOK;
        private Button btBack;
        private CheckBox chkCD;
        private IContainer components;

        private clsDistribution objDist;
        private clsUIMessages objMsg;
        /// <summary>
        /// Passed by ref to SetupMultiUI in the constructor, and read afterwards by DefaultText,
        /// Count and SubsetName.
        /// </summary>
        private string[] txtUI;

        public dlgDistFolder() {
            objDist = null;
            components = null;
            txtUI = null;
            // Holds the dialog's six messages, whose defaults are set below at indexes 0 to 5; the
            // click handlers fetch them by those indexes.
            objMsg = new clsUIMessages(6, 0, "System", 0xbe5, "Distribution folder");
            InitializeComponent();
            objMsg.SetDefault(0, "You have not selected a distribution folder.");
            objMsg.SetDefault(1, "The distribution folder does not exist. Do you want to create it now?");
            objMsg.SetDefault(2, "Could not create folder");
            objMsg.SetDefault(3, "Cannot use this folder to hold the distribution files. Please choose another folder.");
            objMsg.SetDefault(4, "Do not use single quote in the folder name. Please choose another folder.");
            objMsg.SetDefault(5, "Choose the folder to hold distribution files.");
            // Called last, once the controls and the message defaults are in place.
            clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
        }

        private void btBrowse_Click(object sender, EventArgs e) {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = frmMain.objUIText.GetText(objMsg, 5);
            dialog.ShowNewFolderButton = true;
            // The browser opens at whatever is typed, and the text box changes only if the user
            // confirms with OK.
            dialog.SelectedPath = txtFolder.Text;
            if (clsAppGlobals.ShowModule(dialog, this) == DialogResult.OK) {
                txtFolder.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Each failed check shows one message and leaves the dialog open. The order is: empty
        /// after trimming (message 0), a single quote (message 4), a missing folder that is
        /// declined or cannot be created, and finally a match with the project or program folder
        /// (message 3).
        /// </summary>
        private void btOK_Click(object sender, EventArgs e) {
            string sFolder = txtFolder.Text.Trim();
            if (sFolder.Length <= 0) {
                clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 0), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (sFolder.IndexOf("'") >= 0) {
                clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 4), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else {
                bool bExists = Directory.Exists(sFolder);
                // Answering No leaves bExists false, so the dialog stays open with no further
                // message.
                if (!bExists && (clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 1), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)) {
                    try {
                        Directory.CreateDirectory(sFolder);
                        // The folder is checked again rather than assumed, so bExists is true only if
                        // it really exists. If CreateDirectory throws, bExists stays false.
                        bExists = Directory.Exists(sFolder);
                    }
                    catch (Exception exception) {
                        // Message 2, the folder and the exception text each go on their own line;
                        // for example, a failed create of D:\Dist shows three lines.
                        string sMsg = clsAppGlobals.objUIText.GetText(objMsg, 2);
                        sMsg = sMsg + "\r\n";
                        sMsg = sMsg + sFolder;
                        sMsg = sMsg + "\r\n";
                        sMsg = sMsg + exception.Message;
                        clsAppGlobals.MsgBox(sMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                if (bExists) {
                    // Both sides are lowered so the comparison ignores case; for example,
                    // C:\Projects and c:\projects are treated as the same folder.
                    string sFolderLower = sFolder.ToLower();
                    // Rejects the folder that holds the open project file.
                    string sRefused = Path.GetDirectoryName(frmMain.sPrjFile);
                    sRefused = sRefused.ToLower();
                    if (sFolderLower == sRefused) {
                        clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 3), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else {
                        // Rejects the folder that holds the running program.
                        sRefused = Path.GetDirectoryName(Application.ExecutablePath);
                        sRefused = sRefused.ToLower();
                        if (sFolderLower == sRefused) {
                            clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 3), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else {
                            // This is the only place the dialog writes to objDist, so Back and
                            // Cancel leave the caller's settings unchanged.
                            objDist.DistributeFolder = sFolder;
                            objDist.RunFromCD = chkCD.Checked;
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void dlgDistFolder_MouseDown(object sender, MouseEventArgs e) {
            // The text-editing menu appears only on a right click, outside run mode, and when the
            // text service is not read-only.
            if (!clsAppGlobals.RunMode && ((e.Button == MouseButtons.Right) && !clsAppGlobals.objUIText.ReadOnly)) {
                IUIText[] texts = new IUIText[1];
                texts[0] = this;
                ContextMenu rightClickMenu = clsAppGlobals.objUIText.CreateUIMenu(texts, this);
                rightClickMenu.Show(this, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Returns both text sources this form owns: its own captions and its message set.
        /// </summary>
        public IUIText[] GetAllUI() {
            IUIText[] textArray = new IUIText[2];
            textArray[0] = this;
            textArray[1] = objMsg;
            return textArray;
        }

        /// <summary>
        /// As an event handler it may be raised after the form is closed, and the IsDisposed check
        /// skips it in that case.
        /// </summary>
        public void SetUIText(object sender, EventArgs e) {
            if (!IsDisposed) {
                Text = clsAppGlobals.objUIText.GetText(this, 0);
                // The button captions come from the shared button and form text sets by index, not
                // from this form's own texts.
                btOK.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 6);
                btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
                btBack.Text = clsAppGlobals.objUIText.GetText(ep.objButtons, 4);
                clsAppGlobals.objUIText.SetUIText(this);
            }
        }

        /// <summary>
        /// Cancel returns DialogResult.Cancel and Back returns Retry without any handler, while
        /// Next has no preset result and closes only through btOK_Click.
        /// </summary>
        private void InitializeComponent() {
            ResourceManager manager = new ResourceManager(typeof(dlgDistFolder));
            label1 = new Label();
            pictureBox1 = new PictureBox();
            txtFolder = new TextBox();
            btBrowse = new Button();
            label2 = new Label();
            btCancel = new Button();
            btOK = new Button();
            btBack = new Button();
            chkCD = new CheckBox();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(0x98, 0x20);
            label1.Name = "label1";
            label1.Size = new Size(0x9a, 0x16);
            label1.TabIndex = 3;
            label1.Tag = "1";
            label1.Text = "Distribution folder   ";
            pictureBox1.Image = (Image) manager.GetObject("pictureBox1.Image");
            pictureBox1.Location = new Point(0x38, 0x18);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(0x21, 0x20);
            pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 2;
            pictureBox1.TabStop = false;
            txtFolder.Location = new Point(0x38, 0x58);
            txtFolder.Name = "txtFolder";
            txtFolder.Size = new Size(0x180, 20);
            txtFolder.TabIndex = 4;
            txtFolder.Text = "";
            btBrowse.Location = new Point(0x170, 120);
            btBrowse.Name = "btBrowse";
            btBrowse.TabIndex = 5;
            btBrowse.Tag = "2";
            btBrowse.Text = "Browse";
            btBrowse.Click += new EventHandler(btBrowse_Click);
            label2.Location = new Point(0x38, 120);
            label2.Name = "label2";
            label2.Size = new Size(0x120, 40);
            label2.TabIndex = 6;
            label2.Tag = "3";
            label2.Text = "This folder will hold all the distribution files. You may cut a CD from this folder.";
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new Point(0x170, 0xd8);
            btCancel.Name = "btCancel";
            btCancel.TabIndex = 11;
            btCancel.Text = "Cancel";
            btOK.Location = new Point(280, 0xd8);
            btOK.Name = "btOK";
            btOK.TabIndex = 10;
            btOK.Text = "Next";
            btOK.Click += new EventHandler(btOK_Click);
            btBack.DialogResult = DialogResult.Retry;
            btBack.Location = new Point(0xc0, 0xd8);
            btBack.Name = "btBack";
            btBack.TabIndex = 12;
            btBack.Text = "Back";
            chkCD.Location = new Point(0x38, 0xa8);
            chkCD.Name = "chkCD";
            chkCD.Size = new Size(280, 0x18);
            chkCD.TabIndex = 13;
            chkCD.Tag = "4";
            chkCD.Text = "Run from CD";
            AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(0x1e2, 0x10a);
            base.ControlBox = false;
            base.Controls.Add(chkCD);
            base.Controls.Add(btBack);
            base.Controls.Add(btCancel);
            base.Controls.Add(btOK);
            base.Controls.Add(label2);
            base.Controls.Add(btBrowse);
            base.Controls.Add(txtFolder);
            base.Controls.Add(label1);
            base.Controls.Add(pictureBox1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "dlgDistFolder";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            Text = "Distribution folder";
            base.MouseDown += new MouseEventHandler(dlgDistFolder_MouseDown);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Binds the settings object that btOK_Click writes to, and shows its current folder and CD
        /// choice.
        /// </summary>
        public void LoadData(clsDistribution v) {
            objDist = v;
            txtFolder.Text = objDist.DistributeFolder;
            chkCD.Checked = objDist.RunFromCD;
        }

        public string DefaultText(ushort index) {
            return this.txtUI[index];
        }

        /// <summary>
        /// For example, index 2 gives 0 + 2 + 3030 = 3032.
        /// </summary>
        public ushort TextID(ushort index) {
            return (ushort) ((((IUIText) this).CategoryID + index) + ((IUIText) this).SubsetID);
        }

        public string CategoryName {
            get {
                return "System";
            }
        }

        /// <summary>
        /// Counts the captions that SetupMultiUI placed in txtUI.
        /// </summary>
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
                return 3030;
            }
        }

        public string SubsetName {
            get {
                return txtUI[0];
            }
        }
    }
}
