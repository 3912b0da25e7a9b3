/*
 * Wraps several performers so they can be edited as one. The first performer added supplies the
 * starting property and event lists, and each later addPerformer call narrows those lists to the
 * common properties and same-named events that the new member also has. Property writes through
 * IProperties go out to every member by matching property name. Event reads, names and task
 * assignments work on the merged event list built here. Most IPerformer and Iepid members are
 * empty or return fixed values. addPerformer must run before the property setters, which loop over
 * the performers array.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EP
{
	public class clsPerformerCollect:  EPControl.IPerformer, EPControl.Iepid, EPControl.IProperties, EPControl.IInternal
	{

		private int nParentID			= 0;
		private const int	nCurrent	= 0;

		/// <summary>
		/// Members in the order added; index 0 is the first performer, whose lists seed the merged
		/// ones.
		/// </summary>
		private EPControl.IPerformer[]				performers		= null ;
		/// <summary>
		/// Merged property descs, kept parallel by index with PROPNames and PROPDescs; every
		/// removal in addPerformer rebuilds all three together.
		/// </summary>
		private EPControl.clsPropertyDesc[]			properties		= null ;
		/// <summary>
		/// Merged events are created here rather than taken from members, and are kept parallel
		/// with EventNames and EventDescs.
		/// </summary>
		private EPControl.IEvent[]					events			= null ;

		private string[]			PROPNames		= null ; 
		private string[]			PROPDescs		= null ; 
		private string[]			EventNames		= null ; 
		private string[]			EventDescs		= null ; 

		private EPControl.IEPUIDesigner			grpOwner			= null;


		public clsPerformerCollect()
		{
		}
		/// <summary>
		/// Number of member performers, not the number of merged properties or events.
		/// </summary>
		public int Count
		{
			get
			{
				if(performers != null)
				{
					return performers.Length;
				}
				return 0;
			}
		}
		/// <summary>
		/// Sets the task on the merged event at position nEvent; an out-of-range position, or
		/// having no events, is ignored.
		/// </summary>
		public void SetEventTaskName( int nEvent, EPControl.clsTask objTask)
		{
			if(events != null)
				if ( nEvent >=0 && nEvent < events.Length )
				{
					events [nEvent].getBaseEvent().setTask ( objTask );
				}
		}
		public EPControl.IPerformer this[int Index] 
		{ 
			get 
			{ 
				if ( Index >=0 && Index < Count)
				{
					return performers [ Index ];
				}
				return null ;
			} 
		}
		void EPControl.IPerformer.OnLanguageChange()
		{
		}
		short EPControl.IPerformer.Version
		{
			get
			{
				return 1;
			}
		}

		EPControl.IEPUIDesigner EPControl.IPerformer.GroupOwner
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

		int EPControl.IPerformer.ParentID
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
		void EPControl.IPerformer.OnClosing()
		{
		}
		void EPControl.IPerformer.OnRebindData()
		{
		}
		/// <summary>
		/// The name and description arrays keep their values here; the next addPerformer sees
		/// performers as null and replaces them.
		/// </summary>
		public void clear()
		{
			performers	= null ;
			properties	= null ;
			events		= null ;
		}
		public void addPerformer( EPControl.IPerformer p)
		{
			int i,j;
			// This local stays 0 on the first add, which skips the narrowing below; on later adds
			// it holds the old member count.
			int nCurrent	= 0 ;
			if ( performers == null )
			{
				// First member: its properties and events become the starting merged lists, copied
				// by position.
				performers = new EPControl.IPerformer [1];
				performers [0] = p;
				PROPNames	= new string[((EPControl.IProperties) p).Count] ;
				PROPDescs	= new string[((EPControl.IProperties) p).Count] ;
				properties  = new EPControl.clsPropertyDesc[((EPControl.IProperties) p).Count] ;
				for ( i=0 ; i< ((EPControl.IProperties) p).Count; i++)
				{
					properties [i]	= ((EPControl.IProperties) p) [ i ];
					PROPNames [i]	= ((EPControl.IProperties) p).GetPropertyName (i);
					PROPDescs [i]	= ((EPControl.IProperties) p).GetPropertyDesc (i);
				}
				events = new EPControl.IEvent[ p.getEventCount ()];
				EventNames	= new string[events.Length];
				EventDescs	= new string[events.Length];
				for ( i=0 ; i < events.Length; i++)
				{
					// Each merged event is a new clsEPEvent numbered by its position, and it
					// starts with the member event's task.
					EPControl.clsEPEvent objEvent = new EPControl.clsEPEvent (i);
					((EPControl.IEvent) objEvent).getBaseEvent().setTask( p.getEventByIndex ( i ).getBaseEvent().getTask());
					events  [ i ] = objEvent;
					EventNames	[ i ] = p.getEventNameByID( p.getEventByIndex( i ).ID );
					EventDescs	[ i ] = p.getEventDescByID( p.getEventByIndex( i ).ID );
				}
			}
			else 
			{
				nCurrent = performers.Length;
				EPControl.IPerformer[] newP = new EPControl.IPerformer[ nCurrent + 1];
				for( i=0; i < nCurrent; i++)
				{
					newP [i] = performers [i];
				}
				newP [nCurrent] = p;
				performers = newP;
			}
			// Narrow the lists to what the new member shares. Example: merged [A common, B common,
			// C not common] and a new member with only A common. A hits and i moves on. B is
			// removed, so C slides to index 1 and is tested without advancing i. C is not common,
			// so it is removed too, leaving [A].
			if (nCurrent >0 )
			{
				if(properties != null)
				{
					i = 0;
					while ( i < properties.Length)
					{
						// A property survives only if it is common here and the new member has a
						// common property whose name compares equal.
						bool bHit	= false ;
						if ( properties [i] != null)
							if ( properties[i].CommonProperty )
							{
								for ( j=0 ; j<((EPControl.IProperties) p).Count; j++)
								{
									if ( ((EPControl.IProperties) p) [j].CommonProperty)
										if ( PROPNames [i].CompareTo( ((EPControl.IProperties) p).GetPropertyName (j)) == 0)
										{
											bHit = true ;
											break;
										}
								}
							}
						if ( bHit )
						{
							i++;
							continue;
						}
						else
						{
							// Remove entry i from all three parallel arrays; i is not advanced
							// because the next entry now sits at i.
							if ( properties.Length > 1)
							{
								EPControl.clsPropertyDesc [] _p	= new EPControl.clsPropertyDesc[properties.Length -1 ]; 
								string[] _sname					= new string [ properties.Length - 1 ];
								string[] _desc					= new string [ properties.Length - 1 ];
								for( j=0 ; j<properties.Length; j++)
								{
									if ( j < i )
									{
										_p		[j] = properties [j];
										_sname	[j]	= PROPNames[j];
										_desc	[j]	= PROPDescs[j];
									}
									else if ( j > i)
									{
										_p		[j-1] = properties [j];
										_sname	[j-1]	= PROPNames[j];
										_desc	[j-1]	= PROPDescs[j];
									}
									else
										continue;
								}
								properties  = _p;
								PROPNames		= _sname;
								PROPDescs		= _desc;
							}
							else
							{
								// Last property removed: the lists become null and the loop stops,
								// so IProperties.Count reports 0.
								properties = null;
								PROPNames = null ;
								PROPDescs = null ;
								break;
							}
						}
					}
				}
				if ( events != null)
				{
					i = 0;
					while ( i < events.Length)
					{
						// Events are matched by name, not by position, since members order their
						// events differently.
						EPControl.IEvent objEvent = this.findEventByName( EventNames[i], p);

						if ( objEvent != null)
						{
							EPControl.clsTask tNew;
							// A shared task is kept only when the new member's event has a task
							// with the same nTaskID; otherwise it is cleared, so a single
							// differing member empties it. A null task stays null.
							EPControl.clsTask tEx = events [i].getBaseEvent().getTask ();
							if ( tEx != null)
							{
								tNew=objEvent.getBaseEvent().getTask();
								if ( tNew == null)
								{
									events [i].getBaseEvent().setTask( null);
								}
								else if( tNew.nTaskID != tEx.nTaskID)
								{
									events [i].getBaseEvent().setTask( null);
								}
							}
							
							i++;
							continue;
						}
						else
						{
							// Removing an event shifts the later ones down, then ChangeID is
							// called with each new position. Example: names [E0, E1, E2] and a
							// member lacking E1 leave [E0, E2], with E2 given 1.
							if ( events.Length > 1)
							{
								EPControl.IEvent [] newEvents = new EPControl.IEvent[ events.Length -1 ]; 
								string[] _eName				  = new string [ events.Length - 1 ];
								string[] _eDesc				  = new string [ events.Length - 1 ];
								for( j=0 ; j< events.Length; j++)
								{
									if ( j < i )
									{
										newEvents	[j] = events [j];
										_eName		[j]	= EventNames[j];
										_eDesc		[j]	= EventDescs[j];
									}
									else if ( j > i)
									{
										newEvents	[j-1] = events [j];
										_eName		[j-1]	= EventNames[j];
										_eDesc		[j-1]	= EventDescs[j];
									}
								}
								events  = newEvents;
								EventNames = _eName ;
								EventDescs = _eDesc ;
								// change order.
								for ( j = 0 ; j < events.Length; j ++)
								{
									events [j].getBaseEvent().ChangeID( j);
								}
							}
							else
							{
								// Last event removed: the event lists become null and the method
								// returns, as no work follows.
								events = null;
								EventNames = null ;
								EventDescs = null ;
								return;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns the first position in p whose property name equals sName, or -1; merged entries
		/// reach members this way because positions differ between members.
		/// </summary>
		private int findPropertyIndexByName( string sName, EPControl.IPerformer p)
		{
			int nIndex = -1 ;
			for ( int i=0 ; i<((EPControl.IProperties) p).Count; i++)
			{
				if ( sName.CompareTo(((EPControl.IProperties) p).GetPropertyName (i)) == 0)
				{
					nIndex = i;
					break;
				}
			}
			return nIndex;
		}
		/// <summary>
		/// Find an event in the Collection based on nPerformer-nEvent
		/// </summary>
		/// <param name="nPerformer">Index of the performer</param>
		/// <param name="nEvent">the index of the event in the Performer</param>
		/// <returns>returns the Initial Event ID when running, it returns -1 if not found</returns>
		public int findEventID( int nPerformer, int nEvent)
		{
			// Turns a merged event position into the member's own event ID. It takes the merged
			// name at nEvent and searches member nPerformer's events for that name; an empty or
			// unmatched name yields -1.
			EPControl.IEvent Ev = null;
			int	nID = -1;
			EPControl.IPerformer p = this[ nPerformer];
			if ( p!= null)
			{
				string sEventName = "" ;
				if(EventNames != null)
					if ( nEvent >= 0 && nEvent < EventNames.Length)
					{
						sEventName = EventNames[nEvent];
					}
	
				if ( sEventName.Length > 0 )
				{
					EPControl.IEvent e1;
					for ( int i=0 ; i< p.getEventCount(); i++)
					{
						e1 = p.getEventByIndex( i );
						if ( e1 != null)
							if ( sEventName.CompareTo( p.getEventNameByID( e1.ID) ) == 0)
							{
								Ev = p.getEventByIndex ( i );
								if ( Ev == null)
									break;
								nID = Ev.ID;
								break;
							}
					}
				}
			}
			return nID;
		}
		private EPControl.IEvent findEventByName( string sName, EPControl.IPerformer p)
		{
			// Same name search as findEventID but returns the event object, or null when p has no
			// event of that name.
			EPControl.IEvent ev = null; 
			EPControl.IEvent e1;
			for ( int i=0; i<p.getEventCount(); i++)
			{
				e1 = p.getEventByIndex( i );
				if ( e1 != null)
					if ( sName.CompareTo( p.getEventNameByID( e1.ID) ) == 0)
					{
						ev = p.getEventByIndex( i );
						break;
					}
			}
			return ev;
		}
		/// <summary>
		/// The lifecycle and run hooks below do nothing and return fixed values.
		/// </summary>
		void EPControl.IPerformer.setDefault()
		{
			return;
		}
		void EPControl.IPerformer.setRunData( string dataName, object data)
		{
			return ;
		}
		void EPControl.IPerformer.OnModeChange( bool bRun)
		{
			return ;
		}
		void EPControl.IPerformer.OnDeserialize()
		{
			return;
		}
		object EPControl.IPerformer.getRunData( string dataName)
		{
			return null;
		}
		bool EPControl.IProperties.Changed  
		{
			get 
			{
				return false;
			}
			set 
			{
			}
		}
		int EPControl.IProperties.Count  
		{ 
			get 
			{ 
				// Counts merged properties; this is 0 before any member is added or after all were
				// filtered out.
				if ( properties == null)
					return 0;
				return properties.Length;
			} 
		}
		EPControl.clsPropertyDesc EPControl.IProperties.GetDescObject( int index)
		{
			// Shares the bounds-checked indexer, so an invalid index gives null.
			return ((EPControl.IProperties) this) [index];
		}
		EPControl.clsPropertyDesc EPControl.IProperties.this[int index] 
		{ 
			get 
			{ 
				if ( properties != null )
					if ( index >= 0 && index < properties.Length)
				{
					return properties [ index ];
				}
				return null;
			} 
		}
		void EPControl.IProperties.OnPropertyChange( int index, object rawData, ref bool bReload)
		{
			// For every member with a property of the same name, sets the value on that member's
			// property object, then calls the member's own OnPropertyChange with its local index.
			// bReload is passed by reference, so any member can set it. A selection refresh is
			// requested afterwards.
			for ( int i=0 ; i < performers.Length ; i ++)
			{
				int nEIndex = findPropertyIndexByName( PROPNames [index], performers[i]);
				if ( nEIndex >=0)
				{
					((EPControl.IProperties) performers[ i ]) [ nEIndex ].objProperty.setProperty( rawData);
					((EPControl.IProperties) performers[ i ]).OnPropertyChange( nEIndex ,rawData , ref bReload);
				}
			}
			clsEPDesignTools.requestRefreshSelection();
		}
		string EPControl.IProperties.GetPropertyName( int index)
		{
			if ( PROPNames!= null )
				if( index >=0 && index < PROPNames.Length)
			{
				return PROPNames [index ];
			}
			return "";
		}
		string EPControl.IProperties.GetPropertyDesc( int index)
		{
			if ( PROPDescs != null)
				if( index >=0 && index < PROPDescs.Length)
				{
					return PROPDescs [index ];
				}
			return "";
		}
		void EPControl.IProperties.setProperty( int nIndex ,object key,object oValue)
		{
			// Like OnPropertyChange but only sets the value; key is unused, and no member
			// notification or refresh follows.
			if ( nIndex >= 0)
			{
				for ( int i =0 ; i < performers.Length; i++)
				{
					int index = findPropertyIndexByName( PROPNames [nIndex] , performers [i]);
					if ( index >= 0)
					{
						((EPControl.IProperties) performers[i]) [index ].objProperty.setProperty( oValue);
					}
				}
			}
		}
		object EPControl.IProperties.getProperty( int index, object key)
		{
			// Reads the value from the desc taken from the first member when it was added; other
			// members are not queried.
			if ( properties != null )
				if( index >= 0 && index < properties.Length)
			{
				return properties[index ].objProperty.getValue();
			}
			return null;
		}
        int EPControl.IPerformer.getMethodCount()
        {
            return 0 ;
        }
        EPControl.clsMethod EPControl.IPerformer.getMethod( int index)
        {
            return null;
        }
		void EPControl.IPerformer.OnSetMethodParameter( EPControl.clsMethod Method)
		{
		}
		System.Windows.Forms.DialogResult EPControl.IPerformer.SetActionParameters( EPControl.clsMethod Method, EPControl.clsAction objAct)
		{
			// Returns Retry; the group reports no methods through getMethodCount.
			return System.Windows.Forms.DialogResult.Retry;
		}
		void EPControl.IPerformer.DO( EPControl.clsAction objAction, object sender, EPControl.EPSTDEventArgs e)
		{
		}
		int EPControl.IPerformer.getEventCount()
		{
			if (events == null )
				return 0;
			return events.Length;
		}

		/// <summary>
		/// return the event based on the order of output events.
		/// </summary>
		/// <param name="Index">Index of the Event</param>
		/// <returns>return the IEvent object</returns>
		private EPControl.IEvent getEvent( int Index)
		{
			// Returns null until a member has been added, or once every event was filtered out.
			if ( performers == null)
				return null;

			if ( events == null)
				return null;

			if ( Index >= 0 && Index < events.Length)
			{
				return events [ Index ];
			}
			return null;
		}

		EPControl.IEvent EPControl.IPerformer.getEventByIndex( int Index)
		{
			return getEvent( Index);
		}
		EPControl.IEvent  EPControl.IPerformer.getEventByID( int eventID)
		{
			// IDs are treated as positions in the merged list, the same lookup as getEventByIndex.
			return getEvent( eventID);
		}
		string EPControl.IPerformer.getEventNameByID( int eventID)
		{
			// Names and descriptions are also indexed by position, giving an empty string when out
			// of range.
			if ( EventNames == null )
				return "";

			if ( eventID >=0 && eventID < EventNames.Length)
			{
				return EventNames [eventID];
			}
			return "";
		}
		string EPControl.IPerformer.getEventDescByID( int eventID)
		{
			if ( EventDescs == null)
				return "";

			if ( eventID >=0 && eventID < EventDescs.Length)
			{
				return EventDescs [eventID];
			}
			return "";
		}
		int EPControl.Iepid.ID
		{
			get
			{
				// Identity members return fixed empty values and ignore writes; StaticCategory is
				// the only one with text.
				return 0 ;
			}
			set 
			{
			}
		}

		string EPControl.Iepid.InstanceName
		{
			get
			{
				return "" ;
			}
			set
			{
			}
		}
		System.Drawing.Image EPControl.Iepid.ImageIcon
		{
			get
			{
				return null ;
			}
			set
			{
			}
		}
		string EPControl.Iepid.StaticDescription
		{
			get
			{
				return "" ;
			}
			set
			{
			}
		}
		string EPControl.Iepid.StaticTypeName
		{
			get
			{
				return "";
			}
			set
			{
			}
		}
		string EPControl.Iepid.StaticParentCategory
		{
			get
			{
				return "";
			}
		}
		string EPControl.Iepid.StaticCategory
		{
			get
			{
				// The category text comes from the global UI text lookup.
				return EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objCtrlTypes ,0);
			}
		}
		public string DistributionFiles()
		{
			return "";
		}
	}
}
