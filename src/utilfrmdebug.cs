/*
 * Provides a debug window whose Actions menu either dumps the current page's performer tree to a
 * text file or lists facts about the current page in the list box. The dump starts from each child
 * performer of the page and calls writePerformer, which recurses into child-performer properties,
 * event parameters and method return values. Each level of nesting adds four spaces of indent.
 * Both menu actions read the current page through frmMain.objMainForm.objPageRing, so the main
 * form object must already exist. A small event-args class carries a pair of integer offsets, dx
 * and dy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using EPControl;
using Performer;


namespace EP
{
	public class EventArgsReSizing: EventArgs
	{
		public EventArgsReSizing(int dx0, int dy0)
		{
			dx = dx0;
			dy = dy0;
		}
		public int dx, dy;
	}


	/// <summary>
	/// Summary description for frmDebug.
	/// </summary>
	public class frmDebug : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmDebug()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(8, 8);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(480, 251);
			this.listBox1.TabIndex = 0;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
												  {
													  this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
												  {
													  this.menuItem2,
													  this.menuItem3});
			this.menuItem1.Text = "Actions";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Show Current Page";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "Show Page relation";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// frmDebug
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 262);
			this.Controls.Add(this.listBox1);
			this.Menu = this.mainMenu1;
			this.Name = "frmDebug";
			this.ShowInTaskbar = false;
			this.Text = "Debug";
			this.Resize += new System.EventHandler(this.frmDebug_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeps the list box anchored at the origin and filling the whole client area, so the
		/// fixed designer size only holds until the first resize.
		/// </summary>
		private void frmDebug_Resize(object sender, System.EventArgs e)
		{
			listBox1.Left = 0;
			listBox1.Top = 0;
			listBox1.Width = this.ClientSize.Width;
			listBox1.Height = this.ClientSize.Height;
		}


		/// <summary>
		/// Writes a header line for p at the given indent. A null p produces the single word "null"
		/// and nothing else. Unless p's status is ShellingOnly, it walks p's property descriptors
		/// and recurses with indent plus four into every nested performer it finds. Each non-null
		/// performer ends with an "===end of" line.
		/// </summary>
		private void writePerformer(System.IO.StreamWriter sw, int indent, Performer.Performer p)
		{
			string spaces=new string(' ', indent);
			string sLine;
			if(p==null)
				sLine=spaces+"null";
			else
				sLine = string.Format("{0}{1} - ID={2} parent={3} {4} {5} ReadOnly:{6}========",
									spaces,
									p.InstanceName,
									p.ID,
									p.ParentPerformer.ID,
									p.Status,
									p.ObjType,
									p.ReadOnly
									);

			sw.WriteLine(sLine);
			if(p==null)
				return;


			if(p.Status!=enumPerformerStatus.ShellingOnly)
			{
				int cp=p.Count;
				sLine = spaces+"Properties "+ cp.ToString();
				sw.WriteLine(sLine);
				// The loop starts at index 1, so descriptor 0 is never examined, although the
				// printed count includes it: a Count of 5 visits indexes 1 through 4.
				for(int i=1; i<cp; i++)
				{
					// Each descriptor is tested against three descriptor types in turn; a
					// descriptor matching none of them adds no output.
					PropChildPerformerDesc pCPD=p.GetDescObject(i) as PropChildPerformerDesc;
					if(pCPD!=null)
					{
						this.writePerformer(sw, indent+4, pCPD.objProperty.getCoreValue() as Performer.Performer);
					}

					PropEventParamsDesc pEPD=p.GetDescObject(i) as PropEventParamsDesc;
					if(pEPD!=null)
					{
						EventParamsList epl = pEPD.objProperty.getCoreValue() as EventParamsList;
						if(epl!=null)
						{
							int events=epl.EventCount;
							sLine=spaces+"Events "+	events.ToString();
							sw.WriteLine(sLine);

							for(int j=0; j<events; j++)
							{
								EventParams ep=epl.GetParameters(j);
								if(ep!=null)
								{
									sLine=spaces+"Event "+ j.ToString() +" "+ep.EventName;
									sw.WriteLine(sLine);

									int paramCount=ep.ParameterCount;
									for(int k=0; k<paramCount;k++)
									{
										EventParam eParam=ep[k];
										// Only parameters whose data type is a performer type are
										// dumped, so other parameters leave no trace in the file.
										if(Performer.Performer.IsPerformerType(eParam.EventParamDataType))
										{
											this.writePerformer(sw, indent+4, eParam.RawData as Performer.Performer);
										}
									}
								}
							}
							sLine = spaces+"===events===============";
							sw.WriteLine(sLine);
						}
					}
					PropMethodReturnsDesc pMPD=p.GetDescObject(i) as PropMethodReturnsDesc;
					if(pMPD!=null)
					{
						Performer.MethodReturnList mrl=pMPD.objProperty.getCoreValue() as Performer.MethodReturnList;
						int methodCount = mrl.MethodCount;
						sLine = spaces+"Methods "+ methodCount.ToString();
						sw.WriteLine(sLine);

						for(int j=0; j<methodCount; j++)
						{
							Performer.MethodReturn mr=mrl[j];
							// Methods whose return type is not a performer type get no "Method"
							// line, yet they are still included in the "Methods" count printed
							// above.
							if(Performer.Performer.IsPerformerType(mr.ObjType))
							{
								int actionCount = mr.ActionCount;
								sLine = spaces+"Method "+ mr.MethodName +" -- actions "+actionCount.ToString();
								sw.WriteLine(sLine);

								for(int k=0; k<actionCount; k++)
								{
									this.writePerformer(sw, indent+4, mr.GetReturnValue(k).RawData as Performer.Performer);
								}
							}
						}
						sLine = spaces+"===methods===============";
						sw.WriteLine(sLine);
					}
				}
			}
			sw.WriteLine(string.Format("===end of {0}=====================================", p.InstanceName));
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Opens the file for overwrite rather than append, in ASCII, so each click replaces
			// the previous dump.
			System.IO.StreamWriter sw=new StreamWriter(@"d:\ppp.txt", false, System.Text.Encoding.ASCII);
			
			EPForm page = frmMain.objMainForm.objPageRing.GetCurPage();
			if(page!=null)
			{
				IPerformer[] chs =page.Children;
				if(chs!=null)
				{
					int indent=0;
					for(int i=0; i<chs.Length; i++)
					{
						Performer.Performer child= chs[i] as Performer.Performer;
						if(child!=null)
						{
							this.writePerformer(sw, indent, child);
						}
					}
				}
			}

			// Closing the writer flushes the buffered text to the file.
			sw.Close();
		}

		/// <summary>
		/// Appends lines to the list box without clearing it, so repeated clicks accumulate output.
		/// </summary>
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			EPForm page = frmMain.objMainForm.objPageRing.GetCurPage();
			// This line is added before the page check, so it appears even when no current page
			// exists.
			listBox1.Items.Add(string.Format("objMainForm.Visible={0}", frmMain.objMainForm.Visible));
			if(page!=null)
			{
				if(page.Owner==null)
					listBox1.Items.Add("No page owner");
				else
					listBox1.Items.Add(string.Format("Page owner: {0}", page.Owner.Text));

				if(page.Parent==null)
					listBox1.Items.Add("No page Parent");
				else
					listBox1.Items.Add(string.Format("Page Parent: {0}", page.Parent.Text));
			}
			else
				listBox1.Items.Add("No current page found");

		}


	}




}
