/*
 * Shows tutorial pages in an embedded web browser control and turns some links into commands for
 * the main form. Before each navigation, the URL is split into its last path segment, the command,
 * and the segment before it, the source. The commands "Tool", "Inst" and "Tutorial" cancel the
 * navigation and call the matching lookup on frmMain.objMainForm with the source; any other URL
 * loads normally. LoadData starts navigation, and Resize keeps the browser filling the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using EPControl;

namespace EP
{
	/// <summary>
	/// Summary description for frmTutorial.
	/// </summary>
    
    public class frmTutorial : System.Windows.Forms.Form
    {
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.ComponentModel.Container components = null;

        
        public frmTutorial()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();


            // The navigation hook is attached here, after InitializeComponent has created the
            // browser.
            this.axWebBrowser1.BeforeNavigate2+=new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(axWebBrowser1_BeforeNavigate2);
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTutorial));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(300, 150);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // frmTutorial
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(392, 294);
            this.Controls.Add(this.axWebBrowser1);
            this.Name = "frmTutorial";
            this.ShowInTaskbar = false;
            this.Text = "Tutorial";
            this.Resize += new System.EventHandler(this.frmTutorial_Resize);
            this.Activated += new System.EventHandler(this.frmTutorial_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void frmTutorial_Resize(object sender, System.EventArgs e)
        {
            this.axWebBrowser1.ClientSize = new System.Drawing.Size(this.ClientSize.Width,this.ClientSize.Height);
        }
        public void LoadData( string url)
        {
            // Navigate2 takes every argument by reference, and Missing.Value stands in for each
            // optional argument that is left out.
            object	oMissing = System.Reflection.Missing.Value;
            object Empty = System.Reflection.Missing.Value;//At empty parameter
            object	refURLFlags = null;
            int dwFlags = 0;
            dwFlags |= 2;
            refURLFlags = dwFlags;

            object refURL = url;
            this.axWebBrowser1.Navigate2(ref refURL,ref refURLFlags,ref Empty,ref oMissing,ref Empty);	

        }

        private void frmTutorial_Activated(object sender, System.EventArgs e)
        {
        
        }

        private void axWebBrowser1_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            if (e.uRL != null)
            {
                string s = e.uRL.ToString();
                string source ="";
                string cmd ="";
                // Splits on '/' and falls back to '\' only when the URL has no '/' at all. For
                // example, ".../lessons/Calc/Tool" gives cmd "Tool" and source "Calc"; a URL with
                // no separator leaves both empty.
                int l = s.LastIndexOf('/');
                if (l < 0)
                    l = s.LastIndexOf('\\');
                if (l >= 0)
                {
                    cmd = s.Substring(l+1);
                    s = s.Substring(0,l);
                    l = s.LastIndexOf('/');
                    if (l < 0)
                        l = s.LastIndexOf('\\');
                    if (l >= 0)
                    {
                        source = s.Substring(l+1);
                    }
                }
                if (cmd == "Tool")
                {
                    // Cancelling stops the browser from loading the command link itself.
                    e.cancel = true;
                    frmMain.objMainForm.LocatePerformerInToolbox(source);
                }
                else if (cmd == "Inst")
                {
                    e.cancel = true;
                    frmMain.objMainForm.LocatePerformerInstance(source);
                }
                else if (cmd == "Tutorial")
                {
                    e.cancel = true;
                    // Any '!' in the source becomes '#' before it is passed to LocateTutorial.
                    source = source.Replace("!","#");
                    frmMain.objMainForm.LocateTutorial(source);
                }
            }
        }
    }
}
