/*
 * A modal step of the action builder shows one action's name, performer and method and lists its
 * parameters. The user can rebind each parameter to a page control or a control property, and can
 * edit the logic expression that enables the action. Start loads everything from a
 * clsMethodParams, shows the form through ShowModule and returns dlgRet, which Back, Cancel and
 * Finish set before closing. btProperty_Click runs DLGselPage, plus dlgSelProp for child
 * properties, and writes the chosen value back with ReplaceProperty. The constructor gathers
 * default texts from control Tags into txtUI, which the IUIText members expose for translation.
 */
namespace EP
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using EPControl;

	/// <summary>
	/// Summary description for frmActData.
	/// </summary>
	public class frmActData : System.Windows.Forms.Form,IUIText
	{
		/// <summary>
		/// Feeds SubsetID and TextID, so this form's text IDs are 980 plus the text index, because
		/// CategoryID is 0.
		/// </summary>
		private const ushort nSubsetID = 980;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtMethod;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btProperty;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Label lblSep1;
		private System.Windows.Forms.Label lblSep1a;
		private System.Windows.Forms.Label lblSep2;
		private System.Windows.Forms.Label lblSep2a;
		private EPControl.clsPropertyWnd lstActData;
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btHelp;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtActName;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// Its Action object
		public EPControl.clsAction objAct = null;

		// Its parent performer
		private clsMethodParams objPerformer = null;

		// User defined exception
		private System.Exception excp = null;

		// return code of Dialog
		private System.Windows.Forms.DialogResult dlgRet = System.Windows.Forms.DialogResult.Abort;

		private EPControl.EPSTDEventArgs er = null;

		private System.Windows.Forms.TextBox txtDesc;
		private EPControl.LogicExpCtrl ctrlLogic;

		// Multi-language support
		private string[] txtUI = null;

		/// <summary>
		/// When set, performer lookups in btProperty_Click go through this library instead of the
		/// main form. It is also handed to both selection dialogs.
		/// </summary>
		public EPControl.LibItemData objLib = null;

		public frmActData()
		{
			InitializeComponent();
			// Multi-language support
			int i=0;
			// The first pass finds the highest numeric Tag so the array can hold every index. Tags
			// here run from "1" to "7", so nMax becomes 7 and the array gets 8 slots, with slot 0
			// keeping the form caption. A Tag that Convert cannot parse throws and is skipped by
			// the empty catch.
			ushort nMax=(ushort)0;
			for(i=0;i<this.Controls.Count;i++)
			{
				try
				{
					if(this.Controls[i].Tag!=null)
					{
						ushort us=System.Convert.ToUInt16(this.Controls[i].Tag);
						if(us>nMax) nMax=us;
					}
				}				
				catch{}
			}
			nMax+=(ushort)1;
			txtUI=new string[nMax];
			txtUI[0]=this.Text;
			for(i=0;i<this.Controls.Count;i++)
			{
				try
				{
					if(this.Controls[i].Tag!=null)
					{
						ushort us=System.Convert.ToUInt16(this.Controls[i].Tag);
						txtUI[us]=this.Controls[i].Text;
					}
				}				
				catch{}
			}
			// Applies the current language at once, then follows later language changes through
			// the shared event.
			this.SetUIText(null,null);
			frmMain.objUIText.OnUILanguageChange+=new EventHandler(this.SetUIText);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmActData));
			this.label8 = new System.Windows.Forms.Label();
			this.btBack = new System.Windows.Forms.Button();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.lblSep1a = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtMethod = new System.Windows.Forms.TextBox();
			this.lblSep2a = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.btProperty = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblSep2 = new System.Windows.Forms.Label();
			this.lblSep1 = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.lstActData = new EPControl.clsPropertyWnd();
			this.btHelp = new System.Windows.Forms.Button();
			this.txtActName = new System.Windows.Forms.TextBox();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.ctrlLogic = new EPControl.LogicExpCtrl();
			this.SuspendLayout();
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(88, 56);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 16);
			this.label8.TabIndex = 17;
			this.label8.Tag = "2";
			this.label8.Text = "Action name:";
			// 
			// btBack
			// 
			this.btBack.Location = new System.Drawing.Point(344, 384);
			this.btBack.Name = "btBack";
			this.btBack.Size = new System.Drawing.Size(72, 24);
			this.btBack.TabIndex = 7;
			this.btBack.Text = "Back";
			this.btBack.Click += new System.EventHandler(this.btBack_Click);
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(32, 168);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(32, 32);
			this.pictureBox3.TabIndex = 6;
			this.pictureBox3.TabStop = false;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(88, 176);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(136, 16);
			this.label4.TabIndex = 7;
			this.label4.Tag = "5";
			this.label4.Text = "Action parameters";
			// 
			// lblSep1a
			// 
			this.lblSep1a.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblSep1a.Location = new System.Drawing.Point(3, 161);
			this.lblSep1a.Name = "lblSep1a";
			this.lblSep1a.Size = new System.Drawing.Size(600, 1);
			this.lblSep1a.TabIndex = 14;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(72, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 1;
			this.label1.Tag = "3";
			this.label1.Text = "Action performer:";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(0, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(608, 24);
			this.label2.TabIndex = 2;
			this.label2.Tag = "1";
			this.label2.Text = "Action builder - Choose data";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(80, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.TabIndex = 4;
			this.label3.Tag = "4";
			this.label3.Text = "Action method:";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(424, 384);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.TabIndex = 7;
			this.btOK.Text = "Finish";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(184, 88);
			this.txtName.Name = "txtName";
			this.txtName.ReadOnly = true;
			this.txtName.Size = new System.Drawing.Size(384, 20);
			this.txtName.TabIndex = 5;
			this.txtName.Text = "";
			// 
			// txtMethod
			// 
			this.txtMethod.Location = new System.Drawing.Point(184, 112);
			this.txtMethod.Name = "txtMethod";
			this.txtMethod.ReadOnly = true;
			this.txtMethod.Size = new System.Drawing.Size(384, 20);
			this.txtMethod.TabIndex = 5;
			this.txtMethod.Text = "";
			// 
			// lblSep2a
			// 
			this.lblSep2a.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblSep2a.Location = new System.Drawing.Point(0, 377);
			this.lblSep2a.Name = "lblSep2a";
			this.lblSep2a.Size = new System.Drawing.Size(592, 1);
			this.lblSep2a.TabIndex = 16;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(24, 112);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 3;
			this.pictureBox2.TabStop = false;
			// 
			// btProperty
			// 
			this.btProperty.Location = new System.Drawing.Point(168, 344);
			this.btProperty.Name = "btProperty";
			this.btProperty.Size = new System.Drawing.Size(128, 24);
			this.btProperty.TabIndex = 13;
			this.btProperty.Tag = "7";
			this.btProperty.Text = "Select property";
			this.btProperty.Click += new System.EventHandler(this.btProperty_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(24, 72);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// lblSep2
			// 
			this.lblSep2.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.lblSep2.Location = new System.Drawing.Point(3, 376);
			this.lblSep2.Name = "lblSep2";
			this.lblSep2.Size = new System.Drawing.Size(592, 1);
			this.lblSep2.TabIndex = 16;
			// 
			// lblSep1
			// 
			this.lblSep1.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.lblSep1.Location = new System.Drawing.Point(0, 160);
			this.lblSep1.Name = "lblSep1";
			this.lblSep1.Size = new System.Drawing.Size(600, 1);
			this.lblSep1.TabIndex = 14;
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(504, 384);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// lstActData
			// 
			this.lstActData.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lstActData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstActData.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lstActData.IntegralHeight = false;
			this.lstActData.ItemHeight = 15;
			this.lstActData.Location = new System.Drawing.Point(8, 208);
			this.lstActData.Name = "lstActData";
			this.lstActData.Size = new System.Drawing.Size(296, 88);
			this.lstActData.TabIndex = 8;
			this.lstActData.SelectedIndexChanged += new System.EventHandler(this.lstActData_SelectedIndexChanged);
			// 
			// btHelp
			// 
			this.btHelp.Location = new System.Drawing.Point(256, 384);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(72, 24);
			this.btHelp.TabIndex = 7;
			this.btHelp.Text = "Help";
			this.btHelp.Visible = false;
			// 
			// txtActName
			// 
			this.txtActName.Location = new System.Drawing.Point(184, 56);
			this.txtActName.Name = "txtActName";
			this.txtActName.ReadOnly = true;
			this.txtActName.Size = new System.Drawing.Size(384, 20);
			this.txtActName.TabIndex = 18;
			this.txtActName.Text = "";
			// 
			// txtDesc
			// 
			this.txtDesc.Location = new System.Drawing.Point(8, 296);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ReadOnly = true;
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.Size = new System.Drawing.Size(296, 40);
			this.txtDesc.TabIndex = 19;
			this.txtDesc.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(304, 176);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(280, 23);
			this.label5.TabIndex = 20;
			this.label5.Tag = "6";
			this.label5.Text = "This action will be enabled by the following conditions";
			// 
			// ctrlLogic
			// 
			this.ctrlLogic.Location = new System.Drawing.Point(312, 208);
			this.ctrlLogic.LogicExp = ((EPControl.BoolValue)(resources.GetObject("ctrlLogic.LogicExp")));
			this.ctrlLogic.Name = "ctrlLogic";
			this.ctrlLogic.Size = new System.Drawing.Size(280, 160);
			this.ctrlLogic.TabIndex = 33;
			// 
			// frmActData
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(608, 430);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.txtActName);
			this.Controls.Add(this.txtMethod);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.btHelp);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.lblSep2a);
			this.Controls.Add(this.lblSep2);
			this.Controls.Add(this.lblSep1a);
			this.Controls.Add(this.lblSep1);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btProperty);
			this.Controls.Add(this.lstActData);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.ctrlLogic);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmActData";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Action Data";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmActData_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		///<summary>Start. This function will run after you create the instance,
		/// it's middle layer between constructor and ShowDialog.
		///</summary>
		public System.Windows.Forms.DialogResult Start(EP.clsMethodParams obj,
			EPControl.EPSTDEventArgs er0,
			string sPerformer,
			string sMethod,
			System.Windows.Forms.Form owner)
		{
			objPerformer=obj;
			objAct=obj.getAction();
			er=er0;

			// The logic control edits the action's controller. It is written back to the action
			// only in btOK_Click.
			this.ctrlLogic.LogicExp=objAct.GetController();

			// User info
			this.txtActName.Text=objAct.sName;
			this.txtName.Text=sPerformer;
			this.txtMethod.Text=sMethod;

			// Load action data
			this.lstActData.setPerformer(objPerformer);
			// Selecting the first row raises lstActData_SelectedIndexChanged, which fills txtDesc
			// and sets whether btProperty is enabled.
			if(this.lstActData.Items.Count>0)
			{
				this.lstActData.SelectedIndex=0;
			}
			
			obj.OnInit();
			// Decide buttons here
			this.btBack.Enabled=(owner as EP.frmActPerformer!=null);

			// Show it
			System.Windows.Forms.DialogResult ret=EPControl.clsAppGlobals.ShowModule(this,owner);
			// Back leaves dlgRet at None, so Start returns None and the caller can step back. In
			// every other case the result from ShowModule replaces dlgRet.
			if(dlgRet!=System.Windows.Forms.DialogResult.None)
			{
				dlgRet=ret;
			}
			
			return dlgRet;
		}

		// Go back
		private void btBack_Click(object sender, System.EventArgs e)
		{
			// None is the signal Start checks so it does not overwrite the result with the one
			// from ShowModule.
			dlgRet=System.Windows.Forms.DialogResult.None;           
			this.Close();
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			dlgRet=System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		// OK
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// If SetController throws, the message and stack trace go into excp and the form still
			// closes, returning Cancel instead of OK.
			try
			{
				// 1. Apply logic expression
				objAct.SetController(this.ctrlLogic.LogicExp);

				// 2. Action step is finished.	
				dlgRet=DialogResult.OK;
				this.DialogResult=dlgRet;
				this.Close();
			}
			catch(System.Exception exc)
			{
				// 1. assemble error message
				string sMessage="\r\n***********************************\r\n";
				sMessage+=exc.Message+"\r\n"+exc.StackTrace;
				excp=new Exception(sMessage);
				
				dlgRet=System.Windows.Forms.DialogResult.Cancel;
				this.DialogResult=dlgRet;
				this.Close();
			}
		}

		private void lstEventParams_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void btEventData_Click(object sender, System.EventArgs e)
		{
		}

		private void btProperty_Click(object sender, EventArgs e)
		{		
			int nIndex=this.lstActData.SelectedIndex;
			// The index must be valid for the list and for the parameter collection. Otherwise
			// objMsg text 1 is shown and nothing changes.
			if(nIndex>=0 && nIndex<this.objPerformer.Count)
			{				
				DLGselPage dlg=new DLGselPage();
				dlg.objLib=this.objLib;
				clsPropPerformerDesc desc=null;
				// A clsPropPerformerDesc parameter expects a whole performer, so the page dialog
				// opens in performer mode for its type. Any other parameter opens in property
				// mode.
				if(this.objPerformer[nIndex] as clsPropPerformerDesc!=null)
				{
					desc=this.objPerformer[nIndex] as clsPropPerformerDesc;
					dlg.LoadData(enumPageDlgSelect.Performer,desc.tpPerformer,null);
				}
				else
				{
					dlg.LoadData(enumPageDlgSelect.Property,null,null);
				}
				dlg.permission=enumPermission.None;
				// A parameter with no property yet starts from a new clsPropPerformerProp. If its
				// value has no Owner, it defaults to the action's own page and performer, so the
				// dialog opens on that control.
				clsPropPerformerProp prop=(this.objPerformer[nIndex].objProperty) as clsPropPerformerProp;
				if(prop==null)
				{
					prop=new clsPropPerformerProp();
				}

				clsPerformerProp p0=clsPropPerformerProp.ToPropPerformerProp(prop.getValue());
				if(p0.Owner==null && this.objAct!=null)
				{
					p0.PageID=this.objAct.nPageID;
					p0.PerformerID=this.objAct.nPerformerID;
					prop.setTypeAndValue(p0);

				}

				if(prop!=null)
				{
					dlg.SelectProperty(prop);
				}

				// Start the dialog to select page
				if(dlg.Start(this))
				{
					if(desc!=null)  // performer
					{
						// construct the property (Performer) and set the property.

						clsPerformer p=new clsPerformer();
						// For a performer parameter, only the picked page and control IDs are
						// stored.
						p.PageID=dlg.objControl.objPageHeader.pageID;
						p.ControlID=dlg.objControl.ControlID;
						clsPropPerformer propRet=new clsPropPerformer(p);
						this.objPerformer.ReplaceProperty(this.lstActData.SelectedIndex,propRet);
					}
					else  // property
					{
						// construct the property (PerformerProp) and set the property.
						
						clsPerformerProp p=new clsPerformerProp();
						p.PageID=dlg.objProp.objControl.objPageHeader.pageID;
						p.PerformerID=dlg.objProp.objControl.ControlID;
		
						// The performer object is needed to inspect the chosen property and to
						// seed dlgSelProp.
						IPerformer performer=null;
						if(objLib==null)
						{
							performer=frmMain.objMainForm.findPerformer(p.PageID, p.PerformerID,true,false);
						}
						else
						{
							performer=objLib.findPerformer(p.PageID, p.PerformerID,true,false);
						}

                        IChildProperty childProp = null;
						if(performer!=null)
						{
                            // If the chosen property is an IChildProperty, a second dialog is
                            // needed to choose the sub-property.
                            childProp = ((IProperties)performer)[dlg.objProp.propIndex].objProperty as IChildProperty;
						}

						// For children properties, we need to step by step setting up
						if(childProp!=null)
						{
							// The previous subProp and PropertyID are reused so that dlgSelProp
							// opens on the earlier choice.
							if(prop!=null)
							{
								clsPerformerProp getProp0=prop.getValue() as clsPerformerProp;
								if(getProp0!=null)
								{
									p.subProp=getProp0.subProp;
									p.PropertyID=getProp0.PropertyID;
								}
							}
							if(p.subProp==null)
							{
								p.subProp=new SubProperty();
							}
							p.subProp.nPropIndex=dlg.objProp.propIndex;

							// 2. Start Data Selection dialog
							dlgSelProp dlg0=new dlgSelProp();
							dlg0.objLib=this.objLib;
							dlg0.LoadData(p,p.subProp,performer);
							if(dlg0.ShowDialog(this)==DialogResult.Cancel)
							{
								// Cancelling the sub-property dialog leaves the parameter as it
								// was.
								return;
							}						
						}
						else // for non-children property
						{
							// A plain property needs no sub-property. The property index and
							// AdditionalID come straight from the page dialog.
							p.subProp=null;
							p.PropertyID=dlg.objProp.propIndex;
							p.AdditionalID=dlg.objProp.AdditionalID;
						}

						// Add in cache
						DLGselPage.AddPropertyCache(p,p.ToString());

						clsPropPerformerProp propRet=new clsPropPerformerProp(p);
						this.objPerformer.ReplaceProperty(this.lstActData.SelectedIndex,propRet);

					}

					// Clearing the selection and setting it again makes SelectedIndexChanged fire
					// again, so the description and btProperty state follow the new value after
					// the redraw.
					this.lstActData.SelectedIndex=-1;
					this.lstActData.ForceRefresh();
					this.lstActData.SelectedIndex=nIndex;
				}
			}
			else
			{
				EPControl.clsAppGlobals.MsgBox(this,frmMain.objUIText.GetText(objMsg,(ushort)1),this.Text);
			}			
		}

		///<summary>Control contents update.</summary>
		private void lstActData_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.lstActData.SelectedIndex>=0 && this.lstActData.SelectedIndex<this.objPerformer.Count)
			{
				this.txtDesc.Text=this.objPerformer.GetPropertyDesc(this.lstActData.SelectedIndex);
				clsPropertyDesc desc=this.objPerformer.GetDescObject(this.lstActData.SelectedIndex);
				// Selecting is blocked for parameters whose description has the
				// EnumPropAttribNotAllowSubProp bit set.
				this.btProperty.Enabled=((desc.nAttributes & (uint)enumPropAttributes.EnumPropAttribNotAllowSubProp)==0);
			}
		}

		#region UITEXT
		// Multi-language support
		private void frmActData_MouseDown(object sender, MouseEventArgs e)
		{
			// The text-editing menu appears only outside run mode, on a right click, and only when
			// UI texts are editable. It covers both this form's texts and the shared message
			// subset.
			if(!EPControl.clsAppGlobals.RunMode)
			{
				if(e.Button==System.Windows.Forms.MouseButtons.Right && frmMain.objUIText.ReadOnly==false)
				{
					IUIText[] objs=new IUIText[2]{this,objMsg};
					ContextMenu menu=frmMain.objUIText.CreateUIMenu(objs,this);
					menu.Show(this,new Point(e.X,e.Y));
				}
			}
		}

		public IUIText[] GetAllUI()
		{
			IUIText[] obj=new IUIText[2]{this,objMsg};
			return obj;
		}

		/// <summary>
		/// This handler stays attached to the global language-change event, so it checks IsDisposed
		/// before touching controls.
		/// </summary>
		public void SetUIText(object sender, EventArgs e)
		{
			if(!this.IsDisposed)
			{
				this.Text=frmMain.objUIText.GetText(this,(ushort)0);
				for(int i=0;i<this.Controls.Count;i++)
				{
					try
					{
						if(this.Controls[i].Tag!=null)
						{
							int n=System.Convert.ToInt32(this.Controls[i].Tag);
							// Tags outside txtUI are ignored, so a control never reads a text slot
							// that the constructor did not size for.
							if(n>=0 && n<this.txtUI.Length)
							{
								this.Controls[i].Text=frmMain.objUIText.GetText(this,(ushort)n);
							}
						}
					}				
					catch{}
				}
				// The buttons carry no Tag and take their captions from shared button and form
				// subsets.
				this.btHelp.Text=frmMain.objUIText.GetText(EPControl.ep.objButtons,(ushort)5);
				this.btBack.Text=frmMain.objUIText.GetText(EPControl.ep.objButtons,(ushort)4);
				this.btOK.Text=frmMain.objUIText.GetText(EPControl.ep.objButtons,(ushort)3);
				this.btCancel.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,(ushort)3);
				this.Refresh();
			}
		}
		public string SubsetName
		{
			get{return txtUI[0];}
		}
		public string CategoryName
		{
			get{return "System";}
		}
		public ushort Count
		{
			get{return (ushort)txtUI.Length;}
		}
		public ushort CategoryID
		{
			get{return (ushort)0;}
		}
		public ushort SubsetID
		{
			get{return (ushort)nSubsetID;}
		}
		public string DefaultText(ushort index)
		{
			return txtUI[(ushort)index];
		}

		public ushort TextID(ushort index)
		{
			// For example, index 3 gives 0 + 3 + 980 = 983.
			return (ushort)((ushort)CategoryID+(ushort)index+(ushort)SubsetID);
		}
		private static clsUIMessages objMsg;
		
		/// <summary>
		/// A single static message subset, ID 996, is shared by every instance and used for the
		/// warnings on this form.
		/// </summary>
		static frmActData()
		{
			objMsg=new clsUIMessages(
				(ushort)enumUITextSubCategory.catE40,
				(ushort)enumUISubsetErrors.SubsetErrors,
				"System",(ushort)996,"Action Data Messages");
			objMsg.SetDefault((ushort)enumSubsetErrorsIndex.errNeedEventData,"Please select the event data first");
			objMsg.SetDefault((ushort)enumSubsetErrorsIndex.errNeedActionName,"Please select the name of the action data first");
			objMsg.SetDefault((ushort)enumSubsetErrorsIndex.errNeedNumber,"Please use a 0 or positive integer to represent the event data you want to use");
		}
		#endregion

		private void btSelectEvent_Click(object sender, System.EventArgs e)
		{
		}
	}

}
