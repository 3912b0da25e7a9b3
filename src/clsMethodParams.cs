/*
 * Presents the parameters of one method call stored in an action as an editable property list.
 * setMethod must be called before HookAction, which sizes the action's parameter array, clones the
 * method's parameter descriptors and links each descriptor to the action's value. Nearly every
 * later member dereferences objMethod or objAction, so it needs that order. Edits flow back into
 * act.methodParams through setProperty, ReplaceProperty and OnPropertyChange, and the method is
 * notified through OnHookAction, OnParameterSet and OnInitParameter.
 */
using System;
using EPControl;
using System.Windows.Forms;
using System.Drawing;

namespace EP
{
    public class clsMethodParams : IPerformer, Iepid, IProperties
    {
        private int nParentID = 0;
        //
        protected clsAction objAction = null;
        /// <summary>
        /// Descriptors cloned in HookAction; entry i pairs with objAction.methodParams[i].
        /// </summary>
        protected clsPropertyDesc[] paramDescs = null;
        private clsMethod objMethod = null;
        private IEPUIDesigner grpOwner = null;
        public clsMethodParams()
        {
        }
        public void setMethod(clsMethod objMethod0)
        {
            objMethod = objMethod0;
        }
        public void HookAction(clsAction act)
        {
            act.nMethodID = objMethod.Index;
            // If the stored array is missing or sized differently, a new array is filled from the
            // descriptors' own properties; otherwise the saved values are kept and pushed into the
            // new descriptors.
            bool bMatchCount = false;
            if (act.methodParams == null)
            {
                act.methodParams = new clsProperty[objMethod.ParamCount];
                bMatchCount = true;
            }
            else if (act.methodParams.Length != objMethod.ParamCount)
            {
                act.methodParams = new clsProperty[objMethod.ParamCount];
                bMatchCount = true;
            }
            paramDescs = new clsPropertyDesc[objMethod.ParamCount];
            for (int i = 0; i < objMethod.ParamCount; i++)
            {
                clsPropertyDesc d = objMethod.getParameterType(i);
                // Tries ICloneable.Clone first and falls back to Clone2, so later edits work on a
                // copy rather than the object getParameterType returned.
                ICloneable c = d as ICloneable;
                if (c != null)
                {
                    paramDescs[i] = (clsPropertyDesc)c.Clone();
                }
                else if (d != null)
                {
                    paramDescs[i] = d.Clone2();
                }
                else
                {
                    // A null descriptor for any index below ParamCount aborts the hookup before
                    // objAction is set.
                    throw new Exception("Invalid parameter count for method " + objMethod.MethodName);
                }
                if (bMatchCount)
                {
                    act.methodParams[i] = paramDescs[i].objProperty;
                }
                else
                {
                    paramDescs[i].objProperty = act.methodParams[i];
                }
                // Every parameter, including one kept from an earlier hookup, is given the
                // action's performer as owner.
                act.methodParams[i].owner = act.Performer;
            }
            objAction = act;
            // Called only after both arrays are complete, so the method sees the final
            // descriptors.
            objMethod.OnHookAction(act, paramDescs);
        }
        public clsAction getAction()
        {
            return objAction;
        }

        /// <summary>
        /// Swaps one parameter in both the action and its descriptor so the two stay in step; with
        /// no array or an index out of range, nothing changes.
        /// </summary>
        public void ReplaceProperty(int index, clsProperty p)
        {
            if (objAction.methodParams != null)
            {
                if (index >= 0 && index < objAction.methodParams.Length)
                {
                    objAction.methodParams[index] = p;
                    paramDescs[index].objProperty = p;
                }
            }
        }

        #region IPerformer Members
        /// <summary>
        /// Of the IPerformer members, only GroupOwner and ParentID store a value; the rest do
        /// nothing or return fixed results.
        /// </summary>
        short IPerformer.Version
        {
            get { return 1; }
        }

        IEPUIDesigner IPerformer.GroupOwner
        {
            get
            {
                return grpOwner;
            }
            set
            {
                grpOwner = value;
            }
        }

        int IPerformer.ParentID
        {
            get
            {
                return nParentID;
            }
            set
            {
                nParentID = value;
            }
        }

        void IPerformer.OnClosing()
        {
        }

        void IPerformer.OnRebindData()
        {
        }

        void IPerformer.OnLanguageChange()
        { }

        void IPerformer.setDefault()
        { }

        void IPerformer.OnModeChange(bool bRun)
        { }

        void IPerformer.OnDeserialize()
        {
        }

        void IPerformer.setRunData(string dataName, object data)
        {
        }

        object IPerformer.getRunData(string dataName)
        {
            return null;
        }
        #endregion
        #region IProperties Members

        /// <summary>
        /// Always reports no change and ignores assignments.
        /// </summary>
        bool IProperties.Changed { get { return false; } set { } }

        void IProperties.setProperty(int index, object key, object oValue)
        {
            // Changes the value in place on the existing parameter object, whereas
            // OnPropertyChange may replace that object; out-of-range indexes are ignored.
            if (objAction.methodParams != null)
            {
                if (index >= 0 && index < objAction.methodParams.Length)
                {
                    objAction.methodParams[index].setTypeAndValue(oValue);
                }
            }
        }

        object IProperties.getProperty(int index, object key)
        {
            if (objAction.methodParams != null)
            {
                if (index >= 0 && index < objAction.methodParams.Length)
                {
                    // Returns the action's clsProperty itself rather than its descriptor; null
                    // when out of range.
                    return objAction.methodParams[index];
                }
            }
            return null;
        }

        int IPerformer.getMethodCount()
        {
            return 0;
        }

        clsMethod IPerformer.getMethod(int index)
        {
            return null;
        }

        void IPerformer.OnSetMethodParameter(clsMethod Method)
        {
        }

        DialogResult IPerformer.SetActionParameters(clsMethod Method, clsAction objAct)
        {
            // Always answers Retry without showing any dialog.
            return DialogResult.Retry;
        }

        void IPerformer.DO(clsAction objAction, object sender, EPSTDEventArgs e)
        { }


        int IPerformer.getEventCount()
        {
            return 0;
        }
        IEvent IPerformer.getEventByIndex(int Index)
        {
            return null;
        }
        IEvent IPerformer.getEventByID(int eventID)
        {
            return null;
        }
        string IPerformer.getEventNameByID(int eventID)
        {
            return null;
        }
        string IPerformer.getEventDescByID(int eventID)
        {
            return null;
        }
        #endregion

        #region Iepid Members

        /// <summary>
        /// Fixed identity texts; every setter discards its value.
        /// </summary>
        string Iepid.StaticTypeName { get { return "Parameters"; } set { } }
        string Iepid.StaticParentCategory
        {
            get
            {
                return "";
            }
        }
        string Iepid.StaticCategory { get { return clsAppGlobals.objUIText.GetText(ep.objCtrlTypes, 0); } }

        string Iepid.StaticDescription { get { return "Method parameters"; } set { } }

        Image Iepid.ImageIcon { get { return null; } set { } }

        string Iepid.InstanceName { get { return "parameter"; } set { } }

        /// <summary>
        /// Uses the method's index, the same number HookAction stores in act.nMethodID.
        /// </summary>
        int Iepid.ID { get { return objMethod.Index; } set { } }

        #endregion

        #region IProperties Members

        public int Count
        {
            // Reads the method's declared parameter count, which matches paramDescs only after
            // HookAction.
            get { return objMethod.ParamCount; }
        }

        string IProperties.GetPropertyName(int index)
        {
            return objMethod.GetParameterName(index);
        }

        public string GetPropertyDesc(int index)
        {
            return objMethod.GetParameterDesc(index);
        }

        public clsPropertyDesc GetDescObject(int index)
        {
            // Goes through the indexer, so the descriptor comes back re-linked to the action's
            // current value.
            return ((IProperties)this)[index];
        }

        public clsPropertyDesc this[int index]
        {
            get
            {
                if (paramDescs != null)
                {
                    if (index >= 0 && index < paramDescs.Length)
                    {
                        // Re-linking before the return means the caller always gets whatever
                        // parameter object the action holds now.
                        paramDescs[index].objProperty = objAction.methodParams[index];
                        return paramDescs[index];
                    }
                }
                return null;
            }
        }

        void IProperties.OnPropertyChange(int index, object rawData, ref bool bReload)
        {
            if (paramDescs != null)
            {
                if (index >= 0 && index < paramDescs.Length)
                {
                    clsMethod method = objAction.Method;
                    if (method != null)
                    {
                        // A null rawData skips the type checks, yet the descriptor's property is
                        // still written back and the method is still notified.
                        if (rawData != null)
                        {
                            Type t = rawData.GetType();
                            if (paramDescs[index].objProperty.IsCompatible(t))
                            {
                                // A compatible string for a clsPropPerformerProp parameter
                                // replaces the whole descriptor with one built from the raw text,
                                // keeping the same index and owner.
                                if (t == typeof(string) && paramDescs[index].objProperty is clsPropPerformerProp)
                                {
                                    clsPropertyDesc desc = new clsPropertyDesc(paramDescs[index].Index, false, rawData);
                                    desc.SetOwner(paramDescs[index].objProperty.owner);
                                    paramDescs[index] = desc;
                                }
                            }
                            else
                            {
                                // For an incompatible value, the target type is the type of the
                                // method's declared default value, or string when that default is
                                // null. Only if the current property cannot take that type is it
                                // replaced by a clone of the declared property set to rawData.
                                object v = method.getParameterType(index).objProperty.getCoreValue();
                                if (v == null)
                                {
                                    t = typeof(string);
                                }
                                else
                                {
                                    t = v.GetType();
                                }
                                if (!paramDescs[index].objProperty.IsCompatible(t))
                                {
                                    paramDescs[index].objProperty = method.getParameterType(index).objProperty.Clone2();
                                    paramDescs[index].objProperty.setProperty(rawData);
                                }
                            }
                        }
                        // Whichever branch ran, the action ends up holding the descriptor's
                        // property, and then the method gets OnParameterSet with the updated
                        // descriptors.
                        objAction.methodParams[index] = paramDescs[index].objProperty;
                        objMethod.OnParameterSet(objAction, index, paramDescs);
                    }
                }
            }
        }
        #endregion
        public void OnInit()
        {
            // Before HookAction paramDescs is null, so no parameter is initialised.
            if (paramDescs != null)
            {
                for (int i = 0; i < paramDescs.Length; i++)
                {
                    objMethod.OnInitParameter(objAction, i, paramDescs);
                }
            }
        }

        /// <summary>
        /// No extra files; always an empty string.
        /// </summary>
        public string DistributionFiles()
        {
            return "";
        }
    }
}
