// FormDesigner: the "Edit Performer" window. It edits a copy of the object a wrapper performer holds
// in a property grid, beside a preview of the copy when it is a control; OK hands the edited copy
// back (objRet), Cancel leaves the original untouched.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace Loader1
{
	public class FormDesigner : Form
	{
		private object objOriginal = null;
		private object objCopy = null;
		/// <summary>The edited copy; set when the window closes with OK.</summary>
		public object objRet = null;

		private PropertyGrid propertyGrid1;
		private Panel panelPreview;
		private Splitter splitter1;
		private Panel panelButtons;
		private Button btOK;
		private Button btCancel;

		public FormDesigner()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.propertyGrid1 = new PropertyGrid();
			this.panelPreview = new Panel();
			this.splitter1 = new Splitter();
			this.panelButtons = new Panel();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.SuspendLayout();
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Height = 40;
			this.btOK.Text = "OK";
			this.btOK.DialogResult = DialogResult.OK;
			this.btOK.Size = new Size(80, 26);
			this.btOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btOK.Click += new EventHandler(btOK_Click);
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Size = new Size(80, 26);
			this.btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.panelButtons.Controls.Add(this.btOK);
			this.panelButtons.Controls.Add(this.btCancel);
			this.panelPreview.Dock = DockStyle.Left;
			this.panelPreview.Width = 260;
			this.panelPreview.AutoScroll = true;
			this.panelPreview.BorderStyle = BorderStyle.Fixed3D;
			this.splitter1.Dock = DockStyle.Left;
			this.propertyGrid1.Dock = DockStyle.Fill;
			this.propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
			this.ClientSize = new Size(620, 440);
			this.Controls.Add(this.propertyGrid1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelPreview);
			this.Controls.Add(this.panelButtons);
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Edit Performer";
			this.Resize += new EventHandler(FormDesigner_Resize);
			this.ResumeLayout(false);
			FormDesigner_Resize(this, EventArgs.Empty);
		}

		private void FormDesigner_Resize(object sender, EventArgs e)
		{
			btCancel.Location = new Point(panelButtons.ClientSize.Width - btCancel.Width - 8, 7);
			btOK.Location = new Point(btCancel.Left - btOK.Width - 8, 7);
		}

		/// <summary>
		/// Takes the object to edit: a copy of it is made and shown; the original is not changed.
		/// </summary>
		public void LoadObject(object o)
		{
			objOriginal = o;
			objRet = null;
			objCopy = CopyObject(o);
			if (o != null)
				this.Text = "Edit Performer - " + o.GetType().Name;
			Control c = objCopy as Control;
			panelPreview.Controls.Clear();
			if (c != null)
			{
				c.Location = new Point(4, 4);
				c.Enabled = false;
				panelPreview.Controls.Add(c);
				panelPreview.Visible = true;
				splitter1.Visible = true;
			}
			else
			{
				panelPreview.Visible = false;
				splitter1.Visible = false;
			}
			propertyGrid1.SelectedObject = objCopy;
		}

		private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			Control c = objCopy as Control;
			if (c != null)
				c.Invalidate();
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			Control c = objCopy as Control;
			if (c != null)
			{
				// the copy leaves the preview at the original's place, enabled as the original was,
				// and takes over the original's child controls
				panelPreview.Controls.Remove(c);
				Control org = objOriginal as Control;
				if (org != null)
				{
					c.Location = org.Location;
					c.Enabled = org.Enabled;
					Control[] children = new Control[org.Controls.Count];
					org.Controls.CopyTo(children, 0);
					for (int i = 0; i < children.Length; i++)
					{
						org.Controls.Remove(children[i]);
						c.Controls.Add(children[i]);
					}
				}
				else
					c.Enabled = true;
			}
			objRet = objCopy;
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// A copy of an object: a clone when it can clone itself, a serialized copy when it is
		/// serializable (and not a control), else a new object of its type with the readable and
		/// writable properties copied.
		/// </summary>
		public static object CopyObject(object o)
		{
			if (o == null)
				return null;
			Type t = o.GetType();
			if (!(o is Control))
			{
				ICloneable cl = o as ICloneable;
				if (cl != null)
				{
					try
					{
						return cl.Clone();
					}
					catch (Exception)
					{
					}
				}
				if (t.IsSerializable)
				{
					try
					{
						BinaryFormatter f = new BinaryFormatter();
						MemoryStream ms = new MemoryStream();
						f.Serialize(ms, o);
						ms.Position = 0;
						return f.Deserialize(ms);
					}
					catch (Exception)
					{
					}
				}
			}
			object copy;
			try
			{
				copy = Activator.CreateInstance(t);
			}
			catch (Exception)
			{
				return o;
			}
			PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(o);
			foreach (PropertyDescriptor pd in pds)
			{
				if (pd.IsReadOnly || !pd.IsBrowsable)
					continue;
				if (pd.Name == "Parent" || pd.Name == "Visible" || pd.Name == "Site")
					continue;
				if (pd.SerializationVisibility == DesignerSerializationVisibility.Hidden)
					continue;
				try
				{
					pd.SetValue(copy, pd.GetValue(o));
				}
				catch (Exception)
				{
				}
			}
			return copy;
		}
	}
}
