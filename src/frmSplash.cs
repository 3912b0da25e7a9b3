using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EP
{
    /// <summary>
    /// The start-up picture: the application's own &lt;name&gt;.jpg/.bmp beside its file, or ep.jpg
    /// beside the program (Main picks it). It is shown by EPApp while the main window starts,
    /// closes itself a few seconds after start-up has finished or when clicked, and is closed by
    /// the main window when that closes first. bClosing marks a close already under way so the
    /// two sides do not close it twice. sUpdateFile holds the name of a pending update file, empty
    /// when there is none; StartEPApp opens a command-line file for design while it is set.
    /// </summary>
    public class frmSplash : System.Windows.Forms.Form
    {
        /// <summary>
        /// How long the picture stays after start-up has finished.
        /// </summary>
        private const int SHOW_MILLISECONDS = 3000;

        private System.Windows.Forms.PictureBox picSplash;
        private System.Windows.Forms.Timer tmClose;
        private System.ComponentModel.IContainer components = null;

        public bool bClosing = false;
        public string sUpdateFile = "";

        public frmSplash()
        {
            InitializeComponent();
        }

        public frmSplash(string sImageFile) : this()
        {
            LoadImage(sImageFile);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (picSplash != null && picSplash.Image != null)
                {
                    picSplash.Image.Dispose();
                    picSplash.Image = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picSplash = new System.Windows.Forms.PictureBox();
            this.tmClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // picSplash
            //
            this.picSplash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picSplash.Name = "picSplash";
            this.picSplash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picSplash.TabIndex = 0;
            this.picSplash.TabStop = false;
            this.picSplash.Click += new System.EventHandler(this.picSplash_Click);
            //
            // tmClose
            //
            this.tmClose.Interval = SHOW_MILLISECONDS;
            this.tmClose.Tick += new System.EventHandler(this.tmClose_Tick);
            //
            // frmSplash
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.ControlBox = false;
            this.Controls.Add(this.picSplash);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSplash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Loads the picture and sizes the window to it (at most the working area). A missing or
        /// unreadable file leaves the window blank; returns whether a picture was loaded.
        /// </summary>
        public bool LoadImage(string sImageFile)
        {
            if (sImageFile == null || sImageFile.Length == 0 || !File.Exists(sImageFile))
                return false;
            try
            {
                // Read through a copy so the file is not kept locked while the splash is open.
                Image img;
                using (FileStream fs = new FileStream(sImageFile, FileMode.Open, FileAccess.Read))
                {
                    using (Image tmp = Image.FromStream(fs))
                    {
                        img = new Bitmap(tmp);
                    }
                }
                picSplash.Image = img;
                Rectangle rc = Screen.PrimaryScreen.WorkingArea;
                this.ClientSize = new Size(Math.Min(img.Width, rc.Width), Math.Min(img.Height, rc.Height));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Called when start-up has finished: the picture closes after a short while.
        /// </summary>
        public void CloseLater()
        {
            if (!this.IsDisposed && !bClosing)
            {
                tmClose.Enabled = true;
            }
        }

        private void tmClose_Tick(object sender, EventArgs e)
        {
            tmClose.Enabled = false;
            this.Close();
        }

        private void picSplash_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A close started here (timer or click) detaches the splash from the main window, so the
        /// main window does not try to close it again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            tmClose.Enabled = false;
            if (!bClosing)
            {
                bClosing = true;
                if (frmMain.objMainForm != null && frmMain.objMainForm.objSplash == this)
                {
                    frmMain.objMainForm.objSplash = null;
                }
            }
            base.OnClosing(e);
        }
    }
}
