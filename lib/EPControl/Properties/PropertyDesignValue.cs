// PropertyDesignValue: the default property values the designer gives new performers of one type:
// a properties object of that type holding the values, and for each property whether its value is
// used (UseDefaults). Kept in the registry with BinaryFormatter (PerformerDefaults).
using System;
using System.Runtime.Serialization;

namespace EPControl
{
	[Serializable]
	public class PropertyDesignValue : ISerializable
	{
		protected IProperties objProperties;
		protected bool[] bUse;

		/// <summary>Defaults taken from p (none used yet: every flag is off).</summary>
		public PropertyDesignValue(IProperties p)
		{
			objProperties = p;
			bUse = new bool[p == null ? 0 : p.Count];
		}
		public IProperties Properties
		{
			get { return objProperties; }
		}
		/// <summary>Flag i: property i of new performers takes the value of Properties.</summary>
		public bool[] UseDefaults
		{
			get { return bUse; }
		}

		#region saving
		/// <summary>
		/// A performer that is a control cannot be serialized whole: its type and its property values
		/// are kept instead, and a new object of the type is given the values when it is read back.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("bUse", bUse);
			Type t = objProperties == null ? null : objProperties.GetType();
			if(t == null || wholeSerializable(objProperties))
			{
				info.AddValue("obj", objProperties, typeof(object));
				return;
			}
			info.AddValue("type", t.FullName);
			info.AddValue("assembly", t.Assembly.FullName);
			string sFile = "";
			try
			{
				sFile = t.Assembly.Location;
			}
			catch(Exception)
			{
			}
			info.AddValue("file", sFile);
			object[] values = new object[objProperties.Count];
			for(int i = 0; i < values.Length; i++)
			{
				try
				{
					object v = objProperties.getProperty(i, null);
					if(v != null && wholeSerializable(v))
						values[i] = v;
				}
				catch(Exception)
				{
				}
			}
			info.AddValue("values", values);
		}
		private static bool wholeSerializable(object o)
		{
			if(o is System.ComponentModel.Component)
				return false;
			try
			{
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(System.IO.Stream.Null, o);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		protected PropertyDesignValue(SerializationInfo info, StreamingContext context)
		{
			bUse = (bool[])info.GetValue("bUse", typeof(bool[]));
			string sType = null;
			foreach(SerializationEntry e in info)
			{
				if(e.Name == "obj")
					objProperties = e.Value as IProperties;
				else if(e.Name == "type")
					sType = e.Value as string;
			}
			if(sType == null)
				return;
			Type t = PerformerSaver.FindType(sType, info.GetString("assembly"), info.GetString("file"));
			if(t == null)
				return;
			objProperties = Activator.CreateInstance(t) as IProperties;
			object[] values = (object[])info.GetValue("values", typeof(object[]));
			for(int i = 0; objProperties != null && i < values.Length && i < objProperties.Count; i++)
			{
				if(values[i] == null)
					continue;
				try
				{
					objProperties.setProperty(i, null, values[i]);
				}
				catch(Exception)
				{
				}
			}
		}
		#endregion
	}
}
