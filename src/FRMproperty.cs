/*
 * A tool-window panel that shows the properties and events of one performer at a time. Performers
 * are listed in a combo, and choosing one routes it into the property list and the event list. For
 * Performer.Performer items it also goes into a PropertyGrid holding the wrapped object, and
 * showlist then decides whether the grid or the list is visible. The selected row's description
 * appears in the box below, and a child form dragged as a splitter sets how the height is shared.
 * bDisablePerformerChange silences the combo's selection handler during bulk changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP {
	/// <summary>
	/// Summary description for FRMproperty.
	/// </summary>
	public class FRMproperty : System.Windows.Forms.Form {
		private System.Windows.Forms.TextBox txtDesc;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public clsPropertyWnd lstProperty;
		private clsPerformerCombo cbxPerformers;
		private System.Windows.Forms.PictureBox picEvent;
		private System.Windows.Forms.PictureBox picProperty;
		private System.Windows.Forms.PictureBox picEvent_Active;
		private System.Windows.Forms.PictureBox picProperty_active;

		/// <summary>
		/// The handler last attached by setOwner, kept so it can be detached before the next one;
		/// repeated calls leave at most one subscriber from this path.
		/// </summary>
		private System.EventHandler curHDref=null;
		/// <summary>
		/// Non-top-level child form used as a 5-pixel horizontal splitter between the list area and
		/// the description box.
		/// </summary>
		private FRMVerticalTransparent frmHSplit=null;
		/// <summary>
		/// True from the first left-button move over the splitter until mouse-up; y0 holds the grab
		/// offset within the splitter.
		/// </summary>
		private bool bSpliting = false;
		private int x0 = 0,y0 = 0;

		public event EventHandler OnRequestRefreshSelections;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private clsEventWnd lstEvent;

		/// <summary>
		/// While true, combo selection changes are ignored; it is set during bulk additions and
		/// item removal.
		/// </summary>
		public bool bDisablePerformerChange = false;
		
		public FRMproperty() {
			
			InitializeComponent();
			ShowInTaskbar = false;

			frmHSplit = new FRMVerticalTransparent();
			frmHSplit.TopLevel = false;
			frmHSplit.Parent = this;
			frmHSplit.BackColor = BackColor;
			frmHSplit.Show();
			frmHSplit.Left = 0;
			frmHSplit.Height = 5;
			frmHSplit.MouseMove += new MouseEventHandler(HSplitMouseMove);
			frmHSplit.MouseUp += new MouseEventHandler(HSplitMouseUp);

			if(clsAppGlobals.OnSetFormBounds != null) {
				object ojbkey = "SProperties";
				clsAppGlobals.OnSetFormBounds(this,ref ojbkey);
			}			
			FRMproperty_Resize(null,null);

			Text = clsAppGlobals.objUIText.GetText(ep.objMsg,31);//properties
			propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
		}

		protected override void Dispose( bool disposing ) {
			try {
				if( disposing ) {
					if(components != null) {
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}catch {}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FRMproperty));
			this.lstProperty = new EPControl.clsPropertyWnd();
			this.picEvent = new System.Windows.Forms.PictureBox();
			this.picProperty = new System.Windows.Forms.PictureBox();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.cbxPerformers = new EP.clsPerformerCombo();
			this.picEvent_Active = new System.Windows.Forms.PictureBox();
			this.picProperty_active = new System.Windows.Forms.PictureBox();
			this.lstEvent = new EPControl.clsEventWnd();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// lstProperty
			// 
			this.lstProperty.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lstProperty.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstProperty.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.lstProperty.IntegralHeight = false;
			this.lstProperty.ItemHeight = 15;
			this.lstProperty.Location = new System.Drawing.Point(0, 48);
			this.lstProperty.Name = "lstProperty";
			this.lstProperty.Size = new System.Drawing.Size(296, 152);
			this.lstProperty.TabIndex = 7;
			this.lstProperty.SelectedIndexChanged += new System.EventHandler(this.lstProperty_SelectedIndexChanged);
			this.lstProperty.OnReloadPerformer += new System.EventHandler(this.lstProperty_OnReloadPerformer);
			// 
			// picEvent
			// 
			this.picEvent.Image = ((System.Drawing.Image)(resources.GetObject("picEvent.Image")));
			this.picEvent.Location = new System.Drawing.Point(40, 24);
			this.picEvent.Name = "picEvent";
			this.picEvent.Size = new System.Drawing.Size(24, 24);
			this.picEvent.TabIndex = 2;
			this.picEvent.TabStop = false;
			this.picEvent.Click += new System.EventHandler(this.picEvent_Click);
			// 
			// picProperty
			// 
			this.picProperty.Image = ((System.Drawing.Image)(resources.GetObject("picProperty.Image")));
			this.picProperty.Location = new System.Drawing.Point(8, 24);
			this.picProperty.Name = "picProperty";
			this.picProperty.Size = new System.Drawing.Size(24, 24);
			this.picProperty.TabIndex = 1;
			this.picProperty.TabStop = false;
			this.picProperty.Visible = false;
			this.picProperty.Click += new System.EventHandler(this.picProperty_Click);
			// 
			// txtDesc
			// 
			this.txtDesc.AutoSize = false;
			this.txtDesc.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.txtDesc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtDesc.CausesValidation = false;
			this.txtDesc.Location = new System.Drawing.Point(0, 208);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ReadOnly = true;
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.Size = new System.Drawing.Size(296, 80);
			this.txtDesc.TabIndex = 6;
			this.txtDesc.Text = "";
			// 
			// cbxPerformers
			// 
			this.cbxPerformers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxPerformers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxPerformers.DropDownWidth = 296;
			this.cbxPerformers.ItemHeight = 15;
			this.cbxPerformers.Location = new System.Drawing.Point(0, 0);
			this.cbxPerformers.Name = "cbxPerformers";
			this.cbxPerformers.Size = new System.Drawing.Size(296, 21);
			this.cbxPerformers.TabIndex = 0;
			this.cbxPerformers.SelectedIndexChanged += new System.EventHandler(this.cbxPerformers_SelectedIndexChanged);
			// 
			// picEvent_Active
			// 
			this.picEvent_Active.Image = ((System.Drawing.Image)(resources.GetObject("picEvent_Active.Image")));
			this.picEvent_Active.Location = new System.Drawing.Point(40, 24);
			this.picEvent_Active.Name = "picEvent_Active";
			this.picEvent_Active.Size = new System.Drawing.Size(17, 18);
			this.picEvent_Active.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picEvent_Active.TabIndex = 8;
			this.picEvent_Active.TabStop = false;
			this.picEvent_Active.Visible = false;
			// 
			// picProperty_active
			// 
			this.picProperty_active.Image = ((System.Drawing.Image)(resources.GetObject("picProperty_active.Image")));
			this.picProperty_active.Location = new System.Drawing.Point(8, 24);
			this.picProperty_active.Name = "picProperty_active";
			this.picProperty_active.Size = new System.Drawing.Size(19, 18);
			this.picProperty_active.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picProperty_active.TabIndex = 9;
			this.picProperty_active.TabStop = false;
			// 
			// lstEvent
			// 
			this.lstEvent.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.lstEvent.Font = new System.Drawing.Font("Times New Roman", 8F);
			this.lstEvent.IntegralHeight = false;
			this.lstEvent.ItemHeight = 18;
			this.lstEvent.Location = new System.Drawing.Point(64, 104);
			this.lstEvent.Name = "lstEvent";
			this.lstEvent.Size = new System.Drawing.Size(184, 95);
			this.lstEvent.TabIndex = 10;
			this.lstEvent.Visible = false;
			this.lstEvent.SelectedIndexChanged += new System.EventHandler(this.lstEvent_SelectedIndexChanged);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.LargeButtons = false;
			this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid1.Location = new System.Drawing.Point(104, 40);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.TabIndex = 11;
			this.propertyGrid1.Text = "propertyGrid1";
			this.propertyGrid1.ToolbarVisible = false;
			this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.propertyGrid1.Visible = false;
			// 
			// FRMproperty
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 313);
			this.Controls.Add(this.propertyGrid1);
			this.Controls.Add(this.lstEvent);
			this.Controls.Add(this.picProperty_active);
			this.Controls.Add(this.picEvent_Active);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.cbxPerformers);
			this.Controls.Add(this.lstProperty);
			this.Controls.Add(this.picEvent);
			this.Controls.Add(this.picProperty);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FRMproperty";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Properties";
			this.Resize += new System.EventHandler(this.FRMproperty_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FRMproperty_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		
		#region   for  editor
		public void resetAll(){			
			// Clears the designer control selection on the first EPForm in the combo that has a
			// page designer, then empties both lists, the combo and the grid.
			if(cbxPerformers != null){
				for(int i=0;i<cbxPerformers.Items.Count;i++){
					try{
						EPForm fm = (EPForm)cbxPerformers.Items[i];
						if(fm != null){
							clsEPFormDesigner pg = clsEPDesigner.Designer.GetPageDesigner(fm);
							if(pg != null){
								pg.clearControlSelection();
								break;
							}
						}
					}catch{
					}
				}
			}
			if(lstProperty!=null)
				lstProperty.removePerformer();
			if(lstEvent!=null)
				lstEvent.RemovePerformer();
			if(cbxPerformers!=null)
				cbxPerformers.removeAllPerformers();
			propertyGrid1.SelectedObject = null;
		}
		public void setOwner(EPSelectChangeEvent eh,EventHandler eh2){
			// Swaps the refresh subscriber: the previous eh2 is removed before the new one is
			// added.
			if(curHDref!=null)
				OnRequestRefreshSelections-=curHDref;
			curHDref = eh2;
			OnRequestRefreshSelections+=curHDref;
		}
		public void requestSelectionRefresh(){
			if(OnRequestRefreshSelections!=null)
				OnRequestRefreshSelections(this,null);
		}
		public void addPerformer(IPerformer p){
			cbxPerformers.addPerformer(p,true);
			setCurPerformer(p);
		}
		public void removePerformer(IPerformer p){
			// Each view is cleared only if it is currently showing p, so other selections survive.
			cbxPerformers.Items.Remove(p);
			if(lstProperty.objPerformer == p){
				lstProperty.removePerformer();
			}
			if(lstEvent.objPerformer == p){
				lstEvent.RemovePerformer();
			}
			if(propertyGrid1.SelectedObject == p)
				propertyGrid1.SelectedObject = null;
		}
		private void OnAddControls(Control ctrl){
			// Adds every IPerformer control without selecting it, recursing only into
			// IEPUIDesigner controls that report IsContainer.
			IPerformer p = ctrl as IPerformer;
			if(p != null){
				cbxPerformers.addPerformer(p,false);
			}
			
			IEPUIDesigner ep = ctrl as IEPUIDesigner;
			if(ep != null &&  ep.IsContainer){
				for(int i=0;i<ctrl.Controls.Count;i++){
					OnAddControls(ctrl.Controls[i]);
				}
			}
		}
		public void addPerformers(EPForm frm){
			// The previous flag value is restored at the end, so a caller that already suppressed
			// changes keeps them suppressed. The form is made current directly because the handler
			// is off.
			bool bOld = bDisablePerformerChange;
			bDisablePerformerChange = true;
			cbxPerformers.addPerformer(frm,false);
			int i;

			for(i=0;i<frm.Controls.Count;i++){
				try{
					// A control that throws is skipped so the rest still load.
					OnAddControls(frm.Controls[i]);
				}catch{
				}
			}
			IPerformer[] Children = frm.Children;
			if(Children != null){
				for(int j=0;j<Children.Length;j++){
					try{
						cbxPerformers.addPerformer(Children[j],false);
					}catch{
					}
				}
			}			
			setCurPerformer(frm);
			bDisablePerformerChange = bOld;
		}
		public bool showPerformer(IPerformer p){
			// When CheckShowPerformer returns false, p is shown as an extra entry with no combo
			// selection and the method returns false; true means the combo accepted it.
			if(!cbxPerformers.CheckShowPerformer(p)){
				cbxPerformers.SelectedIndex = -1;
				lstProperty.setPerformer(p);
				lstEvent.setPerformer(p);
				Application.DoEvents();
				cbxPerformers.ExtraPerformer = p;
				cbxPerformers.Refresh();
				if(p is Performer.Performer)
					propertyGrid1.SelectedObject = ((Performer.Performer)p).GetObject();
				else
					propertyGrid1.SelectedObject = null;
				showlist();


				return false;
			}
			return true;
		}
		public void RefreshEvents(){
				lstEvent.LoadItems();
		}
		public void RedrawEvents(){	
			lstEvent.Invalidate();
		}

		public void showPerformer(int index){
			// Out-of-range indexes are ignored; a changed SelectedIndex raises the selection
			// handler, which does the display work.
			if(index>=0 && index < cbxPerformers.Items.Count){
				cbxPerformers.SelectedIndex = index;
			}
		}

		public void ForceRefresh(){
			if(cbxPerformers.Items.Count > 0 ){
				cbxPerformers_SelectedIndexChanged(null,null);
			}
		}

		private void cbxPerformers_SelectedIndexChanged(object sender, System.EventArgs e) {
			if(bDisablePerformerChange)
				return;
			// A clsPerformerCollect item is shown directly. For any other item, the first EPForm
			// with a page designer has its selection cleared. When such a form exists, the item is
			// then selected either as a control on that page or in its non-UI components window.
			if(cbxPerformers.SelectedIndex >=0){
				clsPerformerCollect p = cbxPerformers.Items[cbxPerformers.SelectedIndex] as clsPerformerCollect;
				if(p != null){
					setCurPerformer(p);
				}else{
					//for every page
					int i;
					EPForm fm = null;
					for(i =0 ;i<cbxPerformers.Items.Count;i++){
						fm = cbxPerformers.Items[i] as EPForm;
						if(fm != null){
							clsEPFormDesigner pg = clsEPDesigner.Designer.GetPageDesigner(fm);
							if(pg != null){
								pg.clearControlSelection();
								break;
							}
						}
					}
					if(cbxPerformers.SelectedIndex >= 0){
						IPerformer selP = (IPerformer)cbxPerformers.Items[cbxPerformers.SelectedIndex];
						
						setCurPerformer(selP);
						
						Control ctrl = selP as Control;
						if(ctrl == null){
							Performer.Performer f = selP as Performer.Performer;
							if(f != null){
								ctrl = f.GetObject() as Control;
							}
						}
						if(ctrl != null){
							if(fm != null){
								clsEPFormDesigner pg = clsEPDesigner.Designer.GetPageDesigner(fm);
								if(pg != null){
									// Other windows are hidden through the global callback before
									// the control is selected on the page.
									if(clsAppGlobals.OnHideAllNonUIWindow != null)
										clsAppGlobals.OnHideAllNonUIWindow(fm);
									pg.setControlSelection(selP);
								}
							}
						}else if (fm != null){
							clsEPFormDesigner pg = clsEPDesigner.Designer.GetPageDesigner(fm);
							if(pg != null){
								pg.frmNonUIComponents.SetSelection(selP);
								pg.ShowNonUI();
								this.BringToFront();
							}
						}
					}

					//remove temp perf
					for(i=0;i<cbxPerformers.Items.Count;i++){
						p = cbxPerformers.Items[i] as clsPerformerCollect;				
						if(p != null){
							bDisablePerformerChange = true;
							cbxPerformers.Items.RemoveAt(i);
							clsEPDesignTools.removeCollection();;
							bDisablePerformerChange = false;
							break;
						}
					}
				}
			}		

		}

		private void setCurPerformer(IPerformer p){
			lstProperty.setPerformer(p);
			lstEvent.setPerformer(p);
			// The grid edits the object a Performer.Performer wraps. For any other performer the
			// grid is emptied and showlist falls back to the owner-drawn list.
			if(p is Performer.Performer)
				propertyGrid1.SelectedObject = ((Performer.Performer)p).GetObject();
			else
				propertyGrid1.SelectedObject = null;
			showlist();
		}
		public bool IsPerformerIn(IPerformer p){
			bool ret = false;
			for(int i=0;i<cbxPerformers.Items.Count;i++){
				if(p == (IPerformer)cbxPerformers.Items[i]){
					ret = true;
					break;
				}
			}
			return ret;
		}

		public void ForceResize(){
			// Grows the height by one pixel on every call, then lays out explicitly.
			Height++;//change size tricky
			FRMproperty_Resize(null,null);
		}

		private void FRMproperty_Resize(object sender, System.EventArgs e) {
			lstProperty.NoReDraw = true;
			frmHSplit.Width = ClientSize.Width;
			cbxPerformers.Width = ClientSize.Width;
			lstProperty.Width = cbxPerformers.Width;
			txtDesc.Width = cbxPerformers.Width;
			// Example at client height 313: 313-48-10-80 = 175 > 3, so the list gets height 175
			// and the description moves to 48+175+5 = 228. Below the 3-pixel margin the heights
			// are left alone.
			if(ClientSize.Height - lstProperty.Top - 10 - txtDesc.Height > 3){
				lstProperty.Height = ClientSize.Height - lstProperty.Top - 10 - txtDesc.Height;
				txtDesc.Top = lstProperty.Top + lstProperty.Height + 5;
			}
			// The splitter sits in the 5-pixel gap. The event list and grid then take the property
			// list's bounds, so switching tabs needs no relayout.
			frmHSplit.Top =lstProperty.Top+lstProperty.Height;
			
			lstEvent.Left = lstProperty.Left;
			lstEvent.Top = lstProperty.Top;
			lstEvent.Width = lstProperty.Width;
			lstEvent.Height = lstProperty.Height;

			lstProperty.NoReDraw = false;
			propertyGrid1.Location = lstProperty.Location;
			propertyGrid1.Size = lstProperty.Size;
		}

		private void HSplitMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(e.Button == MouseButtons.Left){
				if(bSpliting){
					// resize
					int t = frmHSplit.Top+e.Y-y0;
						
					if(t > lstProperty.Top && t<ClientSize.Height-15){
						frmHSplit.Top = t;
					}
				}else{
					// The first left-button move only starts the drag and highlights the splitter.
					bSpliting = true;
					x0 = e.X;
					y0 = e.Y;
					frmHSplit.BringToFront();
					frmHSplit.BackColor = Color.Black;
				}
			}
		}

		private void HSplitMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			bSpliting = false;
			frmHSplit.BackColor = BackColor;

			// Example: a splitter at 150 with list top 48 gives list height 102, description top
			// 155 and description height 313-150-10 = 153.
			lstProperty.Height = frmHSplit.Top - lstProperty.Top;
			lstEvent.Height = lstProperty.Height;
			
			txtDesc.Top = frmHSplit.Top + frmHSplit.Height;
			txtDesc.Height = ClientSize.Height - frmHSplit.Top - 10;
		}
		/// <summary>
		/// bEvent true shows the event list, and the grid replaces the property list whenever it
		/// holds an object. The icons swap so that picProperty is visible exactly while the event
		/// tab is active.
		/// </summary>
		public void ShowList(bool bEvent){
			lstEvent.Visible = bEvent;
			if(propertyGrid1.SelectedObject != null){
				propertyGrid1.Visible = !bEvent;	
				lstProperty.Visible = false;
			}else{
				lstProperty.Visible = !bEvent;		
				propertyGrid1.Visible = false;
			}
			picProperty.Visible = bEvent;			
			picProperty_active.Visible = !bEvent;
			picEvent.Visible = !bEvent;
			picEvent_Active.Visible = bEvent;
		}
		private void showlist(){
			// Reads the active tab from picProperty.Visible, so it only chooses between the grid
			// and the property list without changing tabs.
			if(propertyGrid1.SelectedObject != null){
				propertyGrid1.Visible = !picProperty.Visible;	
				lstProperty.Visible = false;
			}else{
				lstProperty.Visible = !picProperty.Visible;		
				propertyGrid1.Visible = false;
			}
		}


		private void picEvent_Click(object sender, System.EventArgs e) {
			ShowList(true);
		}

		private void picProperty_Click(object sender, System.EventArgs e) {
			ShowList(false);
		}

		private void lstProperty_SelectedIndexChanged(object sender, System.EventArgs e) {
			try{
				string str="";
				// An index past the performer's Count yields an empty description; exceptions are
				// reported through NotifyException.
				if(lstProperty.SelectedIndex >=0 && lstProperty.SelectedIndex<lstProperty.objPerformer.Count){
					str = lstProperty.objPerformer.GetPropertyDesc(lstProperty.SelectedIndex);
				}
				txtDesc.Text = str;
			}catch(Exception ex) {
				clsAppGlobals.NotifyException(this,ex);
			}
		}

		private void lstEvent_SelectedIndexChanged(object sender, System.EventArgs e) {
			string str="";
			if(lstEvent.SelectedIndex >=0){
				IEvent obj = lstEvent.Items[lstEvent.SelectedIndex] as IEvent;
				if(obj != null){
					str = lstEvent.objPerformer.getEventDescByID(obj.ID);
				}
			}
			txtDesc.Text = str;		
		}
		
		private void lstProperty_OnReloadPerformer(object sender, System.EventArgs e) {
			// Senders that are not IPerformer are ignored, and any failure while reloading is
			// swallowed.
			if(sender is IPerformer){
				try{
					if(sender is Performer.Performer)
						propertyGrid1.SelectedObject = ((Performer.Performer)sender).GetObject();
					else
						propertyGrid1.SelectedObject = null;
					lstProperty.setPerformer((IPerformer)sender);
					lstEvent.setPerformer((IPerformer)sender);
					showlist();
				}catch{}
			}
		}

		#endregion

		private void FRMproperty_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Hands the form to the global bounds callback under the key EProperties when one is
			// registered.
			if(clsAppGlobals.OnSetFormBounds != null) {
				object ojbkey = "EProperties";
				clsAppGlobals.OnSetFormBounds(this,ref ojbkey);
			}		
		}

		private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
			// The grid edits the object an application performer wraps: the application is changed.
			if(frmMain.objApp != null && Array.IndexOf(frmMain.objApp.GetChildren(), lstProperty.objPerformer) >= 0)
				((IProperties)frmMain.objApp).Changed = true;
			// If the grid's object is itself a Performer it is flagged; otherwise the first
			// IPerformer in the combo is flagged.
			Performer.Performer pf = propertyGrid1.SelectedObject as Performer.Performer;
			if(pf != null){
				pf.Changed = true;
			}else{
				//possible  property of performer collection
				for(int i=0;i<this.cbxPerformers.Items.Count;i++){
					IPerformer cur = cbxPerformers.Items[i] as IPerformer;
					if(cur != null){
						cur.Changed = true;
						break;
					}
				}
			}
		}			
	}
}
