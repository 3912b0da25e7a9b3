// EventParam, EventParams, EventParamsList, PropEventParams, PropEventParamsDesc: the parameters of
// the events of a wrapped .NET object. Each event's parameters are the public properties of its
// EventArgs type; their values are those of the last time the event fired.
using System;
using System.Collections;
using System.Reflection;
using EPControl;

namespace Performer
{
	/// <summary>
	/// One parameter of an event: its name, declared type and the value it had when the event last fired.
	/// </summary>
	[Serializable]
	public class EventParam
	{
		private string sName;
		private Type tpData;
		[NonSerialized]
		private object objRawData = null;

		public EventParam(string name, Type dataType)
		{
			sName = name;
			tpData = dataType;
		}
		public string ParamName
		{
			get { return sName; }
		}
		public Type EventParamDataType
		{
			get { return tpData; }
		}
		/// <summary>The value (for a performer type, the Performer wrapping it).</summary>
		public object RawData
		{
			get { return objRawData; }
			set { objRawData = value; }
		}
		public override string ToString()
		{
			return sName;
		}
	}

	/// <summary>
	/// The parameters of one event. As an IPropertyIndexer its values are the parameter values keyed
	/// by parameter position.
	/// </summary>
	[Serializable]
	public class EventParams : IPropertyIndexer
	{
		private string sEventName;
		private EventParam[] parameters;
		[NonSerialized]
		private PropertyInfo[] props;

		public EventParams(string eventName, Type argsType)
		{
			sEventName = eventName;
			ArrayList a = new ArrayList();
			ArrayList pi = new ArrayList();
			if (argsType != null)
			{
				foreach (PropertyInfo p in argsType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (p.CanRead && p.GetIndexParameters().Length == 0)
					{
						a.Add(new EventParam(p.Name, p.PropertyType));
						pi.Add(p);
					}
				}
			}
			parameters = (EventParam[])a.ToArray(typeof(EventParam));
			props = (PropertyInfo[])pi.ToArray(typeof(PropertyInfo));
		}
		public string EventName
		{
			get { return sEventName; }
		}
		public int ParameterCount
		{
			get { return parameters.Length; }
		}
		public EventParam this[int k]
		{
			get { return (k >= 0 && k < parameters.Length) ? parameters[k] : null; }
		}
		/// <summary>
		/// Takes the parameter values from the arguments of a firing of the event; values of a
		/// performer type are wrapped in child performers of owner.
		/// </summary>
		public void SetValues(EventArgs e, Performer owner, int eventIndex)
		{
			if (e == null || props == null)
				return;
			for (int k = 0; k < parameters.Length && k < props.Length; k++)
			{
				object v = null;
				try
				{
					if (props[k].DeclaringType.IsInstanceOfType(e))
						v = props[k].GetValue(e, null);
				}
				catch
				{
				}
				if (v != null && owner != null && Performer.IsPerformerType(parameters[k].EventParamDataType))
				{
					Performer old = parameters[k].RawData as Performer;
					if (old != null && object.ReferenceEquals(old.GetObject(), v))
						continue;
					Performer child = owner.CreateChildPerformer(v.GetType(), 0, 0, enumChildType.EventParams | enumChildType.ForRuntime, false);
					child.SetObject(v);
					child.SetFixedName(sEventName + "." + parameters[k].ParamName);
					parameters[k].RawData = child;
				}
				else
					parameters[k].RawData = v;
			}
		}

		#region IPropertyIndexer
		public void OnLoad()
		{
		}
		public Hashtable ValueCollection
		{
			get
			{
				Hashtable h = new Hashtable();
				for (int k = 0; k < parameters.Length; k++)
					h[k] = new ValueAttr(parameters[k].RawData, parameters[k].ParamName, 0, false);
				return h;
			}
		}
		public bool AsProperty
		{
			get { return false; }
		}
		public int IconType
		{
			get { return 0; }
		}
		#endregion

		public override string ToString()
		{
			return sEventName;
		}
	}

	/// <summary>
	/// The EventParams of every event of a performer, in event order.
	/// </summary>
	[Serializable]
	public class EventParamsList
	{
		private ArrayList list = new ArrayList();

		public void Add(EventParams ep)
		{
			list.Add(ep);
		}
		public int EventCount
		{
			get { return list.Count; }
		}
		public EventParams GetParameters(int j)
		{
			return (j >= 0 && j < list.Count) ? (EventParams)list[j] : null;
		}
	}

	/// <summary>
	/// The property holding a performer's EventParamsList (getCoreValue); as an IPropertyIndexer its
	/// values are the events' parameter sets keyed by event name.
	/// </summary>
	[Serializable]
	public class PropEventParams : clsProperty, IPropertyIndexer
	{
		public PropEventParams(EventParamsList list) : base(list)
		{
		}
		public EventParamsList List
		{
			get { return getCoreValue() as EventParamsList; }
		}

		#region IPropertyIndexer
		public void OnLoad()
		{
		}
		public Hashtable ValueCollection
		{
			get
			{
				Hashtable h = new Hashtable();
				EventParamsList l = List;
				if (l != null)
				{
					for (int i = 0; i < l.EventCount; i++)
						h[l.GetParameters(i).EventName] = l.GetParameters(i);
				}
				return h;
			}
		}
		public bool AsProperty
		{
			get { return false; }
		}
		public int IconType
		{
			get { return 0; }
		}
		#endregion
	}

	/// <summary>
	/// The descriptor of the "event parameters" property of a performer (its property is a PropEventParams).
	/// </summary>
	[Serializable]
	public class PropEventParamsDesc : clsPropertyDesc
	{
		public PropEventParamsDesc(int index, EventParamsList list)
			: base(index, true, new PropEventParams(list))
		{
			bRunRO = true;
		}
	}
}
