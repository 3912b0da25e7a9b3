using System;
using System.Windows.Forms;
using EPControl;
using Performer;

namespace EP
{
	/// <summary>
	/// TreeNode.Tag payload for a property branch. Its children are built on first expansion from
	/// pi's ValueCollection and attached under ndParent.
	/// </summary>
	public class NodeProperties : clsObjNodeType, ICloneable
	{
		public IPropertyIndexer	pi = null;					// The PropIndexer for the exact property branch
		public clsPropheader	objProp	= null;				// The clsPropheader for the next node layer generation
		public TreeNode			ndParent = null;			// The parent node for the depending nodes
		public enumObjNodeTypes	LoadType = enumObjNodeTypes.PROPERTY;
	
		public NodeProperties ()
		{
		}

		public NodeProperties ( IPropertyIndexer p, clsPropheader h, TreeNode parentNode )
		{
			pi = p;
			objProp = h;
			ndParent = parentNode;
		}

		/// <summary>
		/// Implements the interface for the next upper layer value container initialization.
		/// </summary>
		/// <param name="nodeParent">
		/// reference to the invocator node's children
		/// </param>
		public override void LoadNextLevel(TreeNodeCollection nodeParent, Type tp)
		{
			if (nextLevelLoaded == false)
			{
				int count = 0;
				System.Collections.Hashtable names = null;

				// The flag is set before loading, so later calls do nothing, even when pi is null
				// or the collection is empty.
				nextLevelLoaded = true;

				if (pi != null)
				{
					pi.OnLoad ();
					names = pi.ValueCollection;

					if (names != null)
						count = names.Count;

					// objProp is dereferenced whenever pi is set, so a NodeProperties with pi must
					// also have objProp.
					objProp.IsProp = pi.AsProperty;
				}

				if (count > 0)
				{
					System.Collections.IDictionaryEnumerator en = names.GetEnumerator ();
					while (en.MoveNext())
					{
						clsObjNodeType objNT = new clsObjNodeType ();
						// The target is a plain clsObjNodeType, so the cast inside Copy fails and
						// only the base fields carry over.
						Copy ( objNT ); // this is the solution to the bug "true/false - select or type change will not always stick"
						objNT.nextLevelLoaded = false;
						objNT.type = enumObjNodeTypes.PROPERTY;
						clsPropheader objPH = (clsPropheader)objProp.Clone ();

						string nodeStr = "";
						if (en.Value != null)
							nodeStr = en.Value.ToString();
						TreeNode ndVal = new TreeNode(nodeStr);

						objPH.AdditionalID = en.Key;
						objPH.IsFinal = true; //notify the next level that they don't have to investigate anymore
						
						objNT.data = objPH;
						ndVal.Tag = objNT;
						ndVal.ImageIndex = GetIconIndex ( (enumProjectIcons) pi.IconType, -1 );
						ndVal.SelectedImageIndex = ndVal.ImageIndex;
						// Children go into ndParent.Nodes; the nodeParent argument is not used.
						ndParent.Nodes.Add ( ndVal );

						// Generate the sub-nodes here, but do not make them expendable until their own test
						// has been performed. We need to test them here since at upper level we have the 
						// access to Value which is indexed as an object ( not as a IPropertyIndexer ).
						if (en.Value != null)
						{
							IPropertyIndexer val = en.Value as IPropertyIndexer;
							if ( val != null )
							{
								val.OnLoad();
								objPH.IsProp = val.AsProperty;
								objPH.owner = val;

								// A method return becomes expandable only when actions exist for
								// its page, control and method. The count comes from the page's
								// library item when the image manager supplies one, otherwise from
								// the open project.
								if ( val is MethodReturn )
								{
									MethodReturn mr = (MethodReturn)val;
									int nActions = 0;
									LibItemData libItem = null;
									if(objPH.objControl.objPageHeader.imgMan != null)
										libItem = objPH.objControl.objPageHeader.imgMan.GetLibItem ();
									if(libItem != null)
										nActions = libItem.GetActionCount( mr.PageID, mr.ControlID, mr.MethodID);
									else
										nActions = frmMain.objMainForm.objPrj.GetActionCount(mr.PageID, mr.ControlID, mr.MethodID);
									
									if ( nActions > 0 )
										clsObjNodeType.AddNodeToBeLoaded ( ndVal.Nodes, objNT );
								}
								else
								{
									// Other indexers get a to-be-loaded child only when they have
									// sub-values, so empty ones show no expand sign.
									System.Collections.Hashtable subEl = val.ValueCollection;
									if ( subEl != null && subEl.Count > 0 )
										clsObjNodeType.AddNodeToBeLoaded ( ndVal.Nodes, objNT );
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Virtual copying function. Use interface.
		/// </summary>
		/// <param name="obj">Copy target.</param>
		public override void Copy (clsObjNodeType obj)
		{
			base.Copy ( obj );

			NodeProperties info = obj as NodeProperties;
			if ( info != null )
			{
				info.pi = pi;
				if ( objProp != null )
					info.objProp = (clsPropheader) objProp.Clone ();
			}
		}

		/// <summary>
		/// Virtual cloning.
		/// </summary>
		/// <returns>Copy of "this" object</returns>
		public override object Clone()
		{
			// Clone goes through Copy, so pi is shared and objProp is cloned.
			Object ret = new NodeProperties();

			this.Copy ( ret as clsObjNodeType );

			return ret;
		}
	}
}
