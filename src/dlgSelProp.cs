/*
 * A modal dialog lets the user pick one property of a performer and can step down through child
 * properties, one dialog level at a time. The top-level LoadData clones the caller's
 * clsPerformerProp into objRet and looks up the owner performer. Each Next on a property that has
 * children opens a nested dlgSelProp, which shares that same objRet and extends its SubProperty
 * chain by one node. A nested dialog closed with Back returns Retry, which keeps the parent open;
 * any other result is passed up and closes the parent too. The form also takes part in run-time UI
 * language switching through IUIText.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using EPControl;

namespace EP
{
	public class dlgSelProp : System.Windows.Forms.Form, EPControl.IUIText
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblOwner;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.TextBox txtDesc;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btNext;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

    /// <summary>
    /// The result the caller reads after OK. At top level it is a clone, so Cancel leaves the
    /// caller's object untouched; nested levels write into their parent's instance.
    /// </summary>
    public clsPerformerProp objRet = null;
    /// <summary>
    /// The SubProperty node for this dialog's level in objRet's chain, or null when no child
    /// property has been chosen.
    /// </summary>
    private SubProperty subProp = null;
    private IPerformer objOwner = null;
    /// <summary>
    /// True only in a dialog filled by the single-argument LoadData. It decides whether a final
    /// choice clears all of objRet.subProp or only the chain below subProp.
    /// </summary>
    private bool bTopLevel = false;

    /// <summary>
    /// Default UI strings filled by SetupMultiUI; the IUIText members read from this array.
    /// </summary>
    private string[] txtUI = null;
    /// <summary>
    /// When set, the owner performer is looked up in this library instead of the main form, and
    /// nested dialogs inherit it.
    /// </summary>
    public LibItemData objLib = null;

    public dlgSelProp()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);

      // Lets SetUIText relabel the form whenever the UI language changes at run time.
      frmMain.objUIText.OnUILanguageChange += new EventHandler(this.SetUIText);

    }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgSelProp));
      this.label1 = new System.Windows.Forms.Label();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.lblTitle = new System.Windows.Forms.Label();
      this.lblOwner = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.txtDesc = new System.Windows.Forms.TextBox();
      this.btOK = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.btBack = new System.Windows.Forms.Button();
      this.btNext = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(32, 56);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(84, 16);
      this.label1.TabIndex = 0;
      this.label1.Tag = "2";
      this.label1.Text = "Property owner:";
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(48, 16);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(32, 24);
      this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pictureBox1.TabIndex = 1;
      this.pictureBox1.TabStop = false;
      // 
      // lblTitle
      // 
      this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.lblTitle.Location = new System.Drawing.Point(120, 16);
      this.lblTitle.Name = "lblTitle";
      this.lblTitle.Size = new System.Drawing.Size(288, 24);
      this.lblTitle.TabIndex = 2;
      this.lblTitle.Tag = "1";
      this.lblTitle.Text = "Select property";
      // 
      // lblOwner
      // 
      this.lblOwner.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblOwner.Location = new System.Drawing.Point(128, 56);
      this.lblOwner.Name = "lblOwner";
      this.lblOwner.Size = new System.Drawing.Size(264, 24);
      this.lblOwner.TabIndex = 3;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(32, 88);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(128, 16);
      this.label2.TabIndex = 4;
      this.label2.Tag = "3";
      this.label2.Text = "Available properties:";
      // 
      // listBox1
      // 
      this.listBox1.Location = new System.Drawing.Point(32, 112);
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size(256, 108);
      this.listBox1.TabIndex = 5;
      this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
      // 
      // txtDesc
      // 
      this.txtDesc.Location = new System.Drawing.Point(304, 112);
      this.txtDesc.Multiline = true;
      this.txtDesc.Name = "txtDesc";
      this.txtDesc.ReadOnly = true;
      this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtDesc.Size = new System.Drawing.Size(168, 112);
      this.txtDesc.TabIndex = 6;
      this.txtDesc.Text = "";
      // 
      // btOK
      // 
      this.btOK.Location = new System.Drawing.Point(320, 232);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(72, 24);
      this.btOK.TabIndex = 7;
      this.btOK.Text = "OK";
      this.btOK.Click += new System.EventHandler(this.btOK_Click);
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(400, 232);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(72, 24);
      this.btCancel.TabIndex = 8;
      this.btCancel.Text = "Cancel";
      this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      // 
      // btBack
      // 
      this.btBack.Location = new System.Drawing.Point(96, 232);
      this.btBack.Name = "btBack";
      this.btBack.TabIndex = 9;
      this.btBack.Text = "Back";
      this.btBack.Click += new System.EventHandler(this.btBack_Click);
      // 
      // btNext
      // 
      this.btNext.Location = new System.Drawing.Point(176, 232);
      this.btNext.Name = "btNext";
      this.btNext.TabIndex = 10;
      this.btNext.Text = "Next";
      this.btNext.Click += new System.EventHandler(this.btNext_Click);
      // 
      // dlgSelProp
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(480, 262);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                  this.btNext,
                                                                  this.btBack,
                                                                  this.btCancel,
                                                                  this.btOK,
                                                                  this.txtDesc,
                                                                  this.label1,
                                                                  this.listBox1,
                                                                  this.label2,
                                                                  this.lblOwner,
                                                                  this.lblTitle,
                                                                  this.pictureBox1});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "dlgSelProp";
      this.ShowInTaskbar = false;
      this.Text = "Select property";
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgSelProp_MouseDown);
      this.ResumeLayout(false);

    }
		#endregion

    /// <summary>
    /// Fills the top-level dialog. The owner is found by PageID and PerformerID, its properties are
    /// listed, and the stored choice is preselected.
    /// </summary>
    public void LoadData(clsPerformerProp p)
    {
      this.objRet = (clsPerformerProp)p.Clone();
      bTopLevel = true;
      if (objLib == null)
        objOwner = frmMain.objMainForm.findPerformer(objRet.PageID, objRet.PerformerID, 
          true, false);
      else
        objOwner = objLib.findPerformer(objRet.PageID, objRet.PerformerID, 
        true, false);

      // When no performer matches, a message is shown and the list stays empty.
      if (objOwner == null)
      {
        clsAppGlobals.MsgBox("Performer not found:"+objRet.PageID+","+objRet.PerformerID);
        return;
      }
      // Store properties into Listbox according to Desc specified in Data Dictionary

      int nLB = -1;
      lblOwner.Text = objOwner.InstanceName + " - " + objOwner.StaticTypeName;

      for (int i=0; i < objOwner.Count; i++)
      {
        // When the global flag is set, properties marked runtime read-only are left out of the
        // list.
        if (clsAppGlobals.bRuntimeReadOnlyProperty &&
          objOwner.GetDescObject(i).bRuntimeReadOnly)
          continue;
        // Add returns the list position, which differs from the property index once a property is
        // skipped. For example, with property 1 skipped, property 2 lands at position 1, so
        // selection uses nLB and not i.
        nLB = listBox1.Items.Add(new clsItemProp(objOwner[i], 
          objOwner.GetPropertyName(i) + " - " + objOwner.GetPropertyDesc(i)));

        // With a stored chain, the first node's nPropIndex is preselected; otherwise the stored
        // PropertyID is.
        if (objRet.subProp != null)
        {
          if (i == objRet.subProp.nPropIndex)
            listBox1.SelectedIndex = nLB;
        }
        else if (i == objRet.PropertyID)
          listBox1.SelectedIndex = nLB;
      } // end for

      if (listBox1.Items.Count > 0)
      {
        // Keeping the stored chain lets Next extend it instead of starting a new one.
        if (objRet.subProp != null)
          subProp = objRet.subProp;
        else
          subProp = null;
        if (listBox1.SelectedIndex < 0)
          listBox1.SelectedIndex = 0;
      }
      else
      {
        // The placeholder is a plain string, not a clsItemProp. The description handler and Next
        // skip it, and OK is disabled because btOK_Click casts the selected item directly.
        listBox1.Items.Add("No property available");
        btOK.Enabled = false;
      }
    } // LoadData

    /// <summary>
    /// Fills a nested level. p is the parent's objRet, shared and not cloned. sp is the node for
    /// the property chosen in the parent, and po is the parent's owner, from which
    /// GetCurrentPropertyOwner resolves the child owner. If that returns null, po's own properties
    /// are listed as if there were no chain.
    /// </summary>
    public void LoadData(clsPerformerProp p, SubProperty sp, IPerformer po)
    {
      objRet = p;
      subProp = sp;
      if (subProp == null)
        objOwner = po;
      else
      {
        objOwner = subProp.GetCurrentPropertyOwner(po);
        if (objOwner == null)
        {
          objOwner = po;
          subProp = null;
        }
      }
      // Store properties into Listbox according to Desc specified in Data Dictionary
     
      lblOwner.Text = objOwner.InstanceName + " - " + objOwner.StaticTypeName;

      for (int i=0; i < objOwner.Count; i++)
      {
        if (clsAppGlobals.bRuntimeReadOnlyProperty &&
          objOwner.GetDescObject(i).bRuntimeReadOnly)
          continue;
        listBox1.Items.Add(new clsItemProp(objOwner[i], objOwner.GetPropertyName(i)+
          " - "+objOwner.GetPropertyDesc(i)));
      } // end for

      if (listBox1.Items.Count > 0)
      {
        bool bChild = false;
        // A node already below subProp means this level was chosen before, so its nPropIndex is
        // preselected; otherwise PropertyID is used. Either value is taken directly as a list
        // position and falls back to 0 when out of range.
        if ((subProp != null) && (subProp.subProp != null))
          bChild = true;

        if (bChild)
        {
          if ((subProp.subProp.nPropIndex >= 0) && 
            (subProp.subProp.nPropIndex < listBox1.Items.Count))
            listBox1.SelectedIndex = subProp.subProp.nPropIndex;
          else
            listBox1.SelectedIndex = 0;
        }
        else
        {
          if ((objRet.PropertyID >= 0) && (objRet.PropertyID < listBox1.Items.Count))
            listBox1.SelectedIndex = objRet.PropertyID;
          else
            listBox1.SelectedIndex = 0;
        }
      }
      else
      {
        listBox1.Items.Add("No property available");
        btOK.Enabled = false;
      }
    }

    /// <summary>
    /// Out-of-range indexes are ignored and leave the selection unchanged.
    /// </summary>
    public void SetSelection(int Index)
    {
      if ((Index < 0) || (Index >= listBox1.Items.Count))
        return;
      listBox1.SelectedIndex = Index;
    }

    private void btCancel_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    private void btOK_Click(object sender, System.EventArgs e)
    {
      if (listBox1.SelectedIndex >= 0)
      {
        clsItemProp ci = (clsItemProp)listBox1.Items[listBox1.SelectedIndex];
        // Item.Index is the property's index in the owner, not its list position.
        int nProp = ci.Item.Index;

        objRet.PropertyID = nProp;
        objRet.AdditionalID = null;

        // A choice here ends the chain at this level. The top level drops all of objRet.subProp,
        // while a nested level cuts off only the nodes below its own.
        if (bTopLevel)
          objRet.subProp = null;
        else if (subProp != null)
          subProp.subProp = null;

        // For a property that implements IExtraPropertyAttr, the value is first set to the cleared
        // AdditionalID and SelectIndex is then called with this form. Only when that returns true
        // does the property's resulting value become AdditionalID.
        IExtraPropertyAttr i = objOwner[nProp] as IExtraPropertyAttr;
        if (i != null)
        {
          objOwner[nProp].objProperty.setProperty(objRet.AdditionalID);
          if (i.SelectIndex(this))
          {
            objRet.AdditionalID = objOwner[nProp].objProperty.getValue();
          }
        }

        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (listBox1.SelectedIndex >= 0)
      {
        // The as-cast skips the placeholder string item.
        clsItemProp ci = listBox1.Items[listBox1.SelectedIndex] as clsItemProp;
        if (ci != null)
          txtDesc.Text = ci.ToString();
      }
    }

    private void dlgSelProp_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // A right-click outside run mode, while UI text is editable, opens the UI text menu for this
      // form's strings.
      if (!clsAppGlobals.RunMode && (e.Button == System.Windows.Forms.MouseButtons.Right) &&
        !frmMain.objUIText.ReadOnly)
      {
        IUIText[] aText = new IUIText[1];
        aText[0] = this;
        ContextMenu objMenu = frmMain.objUIText.CreateUIMenu(aText, this);
        objMenu.Show (this, new System.Drawing.Point(e.X, e.Y));
      }
    }

    public void SetUIText(object sender, System.EventArgs e)
    {
      // Only perform this step if window hasn't closed
      if (!IsDisposed)
      {
        // Set text for UI components
        clsAppGlobals.objUIText.SetUIText(this as Control);
        // The buttons take their text from ep.objUIForms entries 2 and 3, not from this form's
        // txtUI.
        btOK.Text = frmMain.objUIText.GetText(ep.objUIForms, 2);
        btCancel.Text = frmMain.objUIText.GetText(ep.objUIForms, 3);
        
        
        this.Refresh();
      }
    }

    #region IUIText Members

    // These methods are added for IUIText support;
    // they are not necessary for the functioning of the form.
    // This provisions UI text manager class framework for
    // run-time multilanguage support for the form.
    
    public string SubsetName
    {
      get
      {
        // SubsetName is the first default string.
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
        return ((ushort)txtUI.Length);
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
        return 910;
      }
    }

    /// <summary>
    /// Return text corresponding to this item
    /// index = 0 to (Count - 1)
    /// </summary>
    public string DefaultText(ushort index)
    {
      return this.txtUI[index];
    }

    public ushort TextID(ushort index)
    {
      // IDs run consecutively from CategoryID plus SubsetID; for example, index 2 gives 0 + 910 +
      // 2 = 912.
      return (ushort)(this.CategoryID + this.SubsetID + index);
    }

    public IUIText[] GetAllUI()
    {
      IUIText[] aText = new IUIText[1];
      aText[0] = this;
      return aText;
    }

    #endregion

    /// <summary>
    /// Retry tells a parent waiting in btNext_Click to stay open, so the user can choose again at
    /// that level.
    /// </summary>
    private void btBack_Click(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.Retry;
      this.Close();
    }

    /// <summary>
    /// Descends, finishes, or asks for an index, depending on the chosen property. A property with
    /// children opens a nested dialog. A multiple-valued property asks for an index through
    /// dlgPropIndexer. Any other property is assigned as OK would assign it.
    /// </summary>
    private void btNext_Click(object sender, System.EventArgs e)
    {
      if (listBox1.SelectedIndex >= 0)
      {
        clsItemProp ci = listBox1.Items[listBox1.SelectedIndex] as clsItemProp;
        if (ci == null)
          return;
        int nProp = ci.Item.Index;
        
        IChildProperty i = objOwner[nProp].objProperty as IChildProperty;
        if (i != null)
        { // if has child property
          SubProperty sb;
          // When this dialog has no chain yet, a new first node replaces objRet's chain. Otherwise
          // the node below subProp is created or reused, one level deeper.
          if ((subProp == null) || (objRet.subProp == null))
          {
            objRet.subProp = new SubProperty();
            subProp = objRet.subProp;
            subProp.nPropIndex = nProp;
            sb = subProp;
          }
          else
          {
            if (subProp.subProp == null)
              subProp.subProp = new SubProperty();
            subProp.subProp.nPropIndex = nProp;
            sb = subProp.subProp;
          }

          // The nested dialog shares objRet, so its choices land directly in this dialog's result.
          dlgSelProp dlg = new dlgSelProp();
          dlg.objLib = objLib;
          dlg.LoadData(objRet, sb, objOwner);
          DialogResult dr = dlg.ShowDialog(this);
          // OK or Cancel from the nested dialog is passed up, and this dialog closes as well.
          if (dr != DialogResult.Retry)
          {
            this.DialogResult = dr;
            this.Close();
          }
        }
        else
        {
          if (objOwner.GetDescObject(nProp).objProperty.IsMultipleValued())
          {	// if is multiple valued
            dlgPropIndexer dlg = new dlgPropIndexer();
            dlg.LoadData(objOwner.GetPropertyName(nProp), objRet.AdditionalID);

            IPropertyIndexer pi = objOwner.GetDescObject(nProp).objProperty as IPropertyIndexer;
            if (pi != null)
              dlg.SetSelector(pi);

            // The index dialog's propIndex becomes the new AdditionalID, the chain is cut at this
            // level, and this dialog closes with OK.
            clsAppGlobals.ShowModule(dlg, this);
            objRet.AdditionalID = dlg.propIndex;
            objRet.PropertyID = nProp;
            dlg.Dispose();
            if (bTopLevel)
              objRet.subProp = null;
            else if (subProp != null)
              subProp.subProp = null;
            this.DialogResult = DialogResult.OK;
            this.Close();
          }
          else
          { // else if this is the last property
            // assign and return
            objRet.PropertyID = nProp;
            objRet.AdditionalID = null;

            if (bTopLevel)
              objRet.subProp = null;
            else if (subProp != null)
              subProp.subProp = null;

            // Same extra-attribute step as in btOK_Click.
            IExtraPropertyAttr i2 = objOwner[nProp] as IExtraPropertyAttr;
            if (i2 != null)
            {
              objOwner[nProp].objProperty.setProperty(objRet.AdditionalID);
              if (i2.SelectIndex(this))
              {
                objRet.AdditionalID = objOwner[nProp].objProperty.getValue();
              }
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
          }
        }
      }
    }
    public void HideNext()
    { // hide next button for prop. indexer
      btNext.Visible = false;
    }
  }

	// Container for list box item to store property and
	// facilitate adding of PropertyDesc info
	public class clsItemProp
	{
		/// <summary>
		/// The property descriptor, plus the display text built as name and description.
		/// </summary>
		clsPropertyDesc objItem;
		string sDisp; //String to display
	
		public clsItemProp (clsPropertyDesc obj, string sName) 
		{
			objItem = obj;
			sDisp = sName;
		}
		public clsPropertyDesc Item
		{
			get
			{
				return objItem;
			}
		}
		/// <summary>
		/// The ListBox shows each item through ToString, and the description box shows the same
		/// text.
		/// </summary>
		public override string ToString()
		{
			return sDisp;
		}
	} // End class

}
