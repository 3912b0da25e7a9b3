/*
 * Copies the files that a library item refers to into folders beside its registry database and
 * rewrites the stored paths as relative ones; on install, it turns those relative paths back into
 * full ones by prefixing a library folder. It also loads, saves and upgrades the schema of library
 * items in that database. DistLibFiles and InstLibFiles set the shared fields (message list,
 * database path, base folder and error flag) and then pass the item's performers, actions,
 * enablers and connections through the CopyFiles or InstFiles overloads. Those overloads work down
 * from property descriptions to single properties and end in CopyFile or InstFile. CopyFile keeps
 * an origin-to-copy map in the tmpFiles table, so a source file that is met twice is copied once.
 * The static members take their own database path and need no earlier call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EPControl;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace EP
{
	/// <summary>
	/// Summary description for LibDist.
	/// </summary>
	public class LibDist
	{
		/// <summary>
		/// Set by each entry point along with the fields below. The instance overloads read these
		/// fields, so they depend on DistLibFiles or InstLibFiles having run first.
		/// </summary>
		private LibItemData libItem = null;
		/// <summary>
		/// Receives every "subject:detail" line from AddMessage. It must be set before any helper
		/// can report a failure.
		/// </summary>
		private ListBox lstMsg = null;
		private string dbFile = "";
		/// <summary>
		/// Base folder, always ending in a directory separator. Relative paths are appended to it,
		/// for example "C:\Lib\" + "img\a.png".
		/// </summary>
		private string sFolder1 = "";
		/// <summary>
		/// Cleared at the start of each entry point and set by AddMessage. The entry points return
		/// its negation, so a single caught error makes the whole run report failure.
		/// </summary>
		private bool bHasError = false;
		
		public LibDist()
		{
		}

		// Distribute files found in item, and update records to the registry's file.
		// Parameters:
		//		item: an item to handle.
		//		lst: a list control for displaying messages.
		//		file: a path to the registry file.
		public bool DistLibFiles ( int itemID, 
										LibItemData item, 
										ListBox lst, 
										string file
										)
		{
			// bRet is reused for each section. It only decides whether the section's serialized
			// data is written back; it is not what the method returns.
			bool bRet = false;
			bHasError = false;
			libItem = item;
			lstMsg = lst;
			dbFile = file;
			// The distribution folder is the registry file's own folder. For example,
			// "C:\Lib\reg.mdb" gives "C:\Lib\" once the separator is appended.
			sFolder1 = Path.GetDirectoryName(file);
			sFolder1 += Path.DirectorySeparatorChar;
			
			// Copy files of item
			string s;
			ADODB db = new ADODB ( dbFile );			
			if ( item.Performers != null )
			{
				for ( int i=0;i<item.Performers.Length;i++ )
				{
					if ( item.Performers[ i ] == null )
						continue;
					// True only when at least one property of the performer needed an actual copy.
					// Rewriting a path to an existing copy does not count.
					if ( this.CopyFiles ( item.Performers[ i ] ) )
						bRet = true;
				}
				if ( bRet )
				{
					PerformerSaver saver = null;
					// The item type is derived again from the current performers. If the first
					// performer is an EPForm, the type is 2 when there are several performers and
					// 1 when there is one. Otherwise it is 0. For example, three forms give 2, and
					// one non-form performer gives 0.
					if ( item.Performers.Length > 0 )
					{
						if ( item.Performers[ 0 ] is EPForm )
						{
							if ( item.Performers.Length > 1 )
								item.ItemType = 2;
							else
								item.ItemType = 1;
						}
						else
						{
							item.ItemType = 0;
						}
					}
					else
					{
						item.ItemType = 0;
					}
				
					// The item type chooses the serializer whose Data blob replaces the stored
					// ItemData. This must match the type that GetLibItemData uses to read the blob
					// back.
					switch ( item.ItemType )
					{
						case 0 :
							saver = new PerformerSaver ( item.Performers, item.ItemID );
							break;
						case 1 :
							saver = new PageData ( item.Performers[ 0 ] as EPForm );
							break;
						case 2 :
							saver = new PageCollection ( );
							saver.SetData ( item.Performers );
							break;
					}
					if ( saver != null )
					{
						s = "UPDATE Library SET ItemData=? WHERE ItemID=" + itemID.ToString ( );
						db.ExecuteSQL ( s, "ItemData", saver.Data );
					}
				}			
			}
			
			// Copy files of actions
			if ( item.Actions != null )
			{
				for ( int i=0;i<item.Actions.Length;i++ )
				{
					// An action's Parameters blob is rewritten only when one of its file
					// parameters was actually copied.
					if ( CopyFiles ( item.Actions[i] ) )
					{
						s = "UPDATE Actions SET [Parameters]=? WHERE ActionID=" + item.Actions[i].nID.ToString();
						db.ExecuteSQL( s, "Parameters", item.Actions[i].WriteParameters() );
					}
				}
			}
			
			if ( item.objApp != null )
			{
				// Resets the flag so the enabler pass is judged on its own, independent of the
				// performer result.
				bRet = false;							
				// Enablers are taken again from the application object, so the files that get
				// copied belong to its current children.
				item.Enablers = ((clsApp)item.objApp).GetChildren ( );
				
				if ( item.Enablers != null )
				{
					for ( int i=0;i<item.Enablers.Length;i++ )
					{
						if ( item.Enablers[ i ] == null )
							continue;
						if ( CopyFiles ( item.Enablers[ i ] ) )
							bRet = true;
					}
					if ( bRet )
					{
						byte[] data = ((clsApp)item.objApp).CopyToMem ( );
						s = "UPDATE Library SET ItemEnablers=? WHERE ItemID=" + itemID.ToString ( );
						db.ExecuteSQL ( s, "ItemData", data );
					}
				}
			}
			if ( item.DBConnects != null )
			{
				bRet = false;
				// Collects the database distributors from the connections, the application object
				// and the performers, and then handles each distinct database file.
				Databaseistributors dists = new Databaseistributors ( );
				dists.LoadConnection = false;
				for ( int i=0;i<item.DBConnects.Length;i++ )
				{
					if ( item.DBConnects[ i ] == null )
						continue;
					dists.addConnect ( item.DBConnects[ i ] );
				}
				if ( item.objApp != null )
				{
					dists.AddApp ( (clsApp)item.objApp );
				}
				if ( item.Performers != null )
				{
					for ( int i=0;i<item.Performers.Length;i++ )
					{
						if ( item.Performers[ i ] == null )
							continue;
						dists.addPerformer ( item.Performers[ i ] );
					}
				}
				for ( int k=0;k<dists.Count;k++ )
				{
					DBDistributor dist = dists[ k ];
					string sNewConn = "";
					string sOrgFile = dist.Filename;
					bool bNew = false;
					// First copies the database file itself. When that copy fails, the distributor
					// is skipped, and its connection keeps its old file.
					if ( !CopyFile ( sOrgFile, ref sNewConn, out bNew ) )
					{
						continue;
					}
					// sNewConn is relative to the distribution folder, and sNewFile is the
					// absolute path of the copy.
					string sNewFile = this.sFolder1 + sNewConn;
					try
					{
						// Filename is switched before each connection string is read, so one
						// connection opens the original database and the other opens the copy.
						// Filename is then left as the relative path.
						dist.Filename = sOrgFile;
						OleDbConnection dbConn = new OleDbConnection ( dist.Connection.ConnectionString );
						dbConn.Open ( );
						dist.Filename = sNewFile;
						OleDbConnection dbConnNew = new OleDbConnection ( dist.Connection.ConnectionString );
						dbConnNew.Open ( );
						dist.Filename = sNewConn;
                        for (int j = 0; j < dist.Count; j++)
                        {
                            TableDistributor tableDist = dist[j];
                            if (tableDist.Count <= 0)
                            {
                                continue;
                            }
                            // Builds a query over the columns listed for the table. For example,
                            // columns A and B of table T give "SELECT  [A],[B] FROM [T]". A table
                            // with no listed columns is skipped.
                            s = "SELECT  [" + tableDist[0].Name + "]";
                            for (int k2 = 1; k2 < tableDist.Count; k2++)
                            {
                                s = s + ",[" + tableDist[k2].Name + "]";
                            }
                            s = s + " FROM [" + tableDist.TableName + "]";
                            OleDbCommand cmdSelect = dbConn.CreateCommand();
                            cmdSelect.CommandText = s;
                            OleDbDataReader rdr = cmdSelect.ExecuteReader();
                            while (rdr.Read())
                            {
                                for (int k2 = 0; k2 < rdr.FieldCount; k2++)
                                {
                                    // Each non-empty cell is treated as a possible file path. When
                                    // that file exists and its copy succeeds, every row of the
                                    // copied database that holds the same value gets the relative
                                    // path. The original database is only read.
                                    if (rdr[k2] != DBNull.Value && rdr[k2] != null)
                                    {
                                        string name = rdr[k2].ToString();
                                        if (name.Length > 0)
                                        {
                                            string name2 = clsPropFile.GetFilePath(name);
                                            string sCellFile = "";
                                            if (System.IO.File.Exists(name2) && CopyFile(name2, ref sCellFile, out bNew))
                                            {
                                                // The column name comes from the reader, and both
                                                // values have single quotes doubled before they are
                                                // placed in the literal.
                                                s = "UPDATE [" + tableDist.TableName + "] SET [" + rdr.GetName(k2) + "]='" + sCellFile.Replace("'", "''") + "' WHERE [" + rdr.GetName(k2) + "]='" + name.Replace("'", "''") + "'";
                                                try
                                                {
                                                    OleDbCommand cmd = dbConnNew.CreateCommand();
                                                    cmd.CommandText = s;
                                                    cmd.ExecuteNonQuery();
                                                }
                                                catch (Exception ex)
                                                {
                                                    // An update that fails is reported, and the
                                                    // remaining cells are still processed.
                                                    AddMessage(name2, ex.Message);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        dbConnNew.Close();
						dbConn.Close ( );
					}
					catch ( Exception e )
					{
						// A failure to open or read either database ends this distributor's table
						// pass. The error is reported, and the connection is still re-pointed
						// below.
						this.AddMessage ( sNewFile, e.Message );
					}
					// Points the connection at the relative path of the copied database file.
					item.SetDBFile ( dist.ConnectionID, sNewConn );
				}
				// The connection set is written back even when no database was copied.
				byte[] data2 = item.SaveDBConnections ( );
				s = "UPDATE Library SET Connections=?";
				s = s+" WHERE ItemID = "+itemID.ToString();
				db.ExecuteSQL ( s, "@Connections", data2 );
			}
			return !bHasError;
		}

		// Distribute files found in a performer, and modify path of file performers.
		// Parameters:
		//		p: a performer
		public bool CopyFiles ( IProperties p )
		{
			// Asks every property description of the performer. The result is true if any of them
			// caused a real copy.
			if ( p == null )
				return false;
			bool bRet = false;
			{
				int n = p.Count;
				bool bTmp;
				for ( int i=0;i<n;i++ )
				{
					if ( this.CopyFiles ( p.GetDescObject ( i ), out bTmp ) )
					{
						if ( bTmp )						
							bRet = true;
					}
				}
			}
			return bRet;
		}

		// Distribute files found in one property description.
		// Parameters:
		//		p: a property description.
		//		bCopied: out, true if files are copied/moved by the method.
		//		return: true, if any files are copied/moved.
		public bool CopyFiles ( clsPropertyDesc p, out bool bCopied )
		{
			// Three kinds of description are handled: a single file, a file list, or an object
			// with its own file collection. Any other description returns false and leaves bCopied
			// false.
			bCopied = false;
			if ( p == null )
				return false;
			if ( p is clsPropFileDesc )
			{
				// A single-file property is treated as a file even when the property is not a
				// clsPropFile.
				return CopyFiles ( p.objProperty, true, out bCopied );
			}
			else if ( p is clsPropFileListDesc )
			{
				clsFileList list = clsPropFileList.ToFileList ( p.objProperty.getCoreValue ( ) );

				int num = list.Count;
				if ( num > 0 )
				{
					bool bTmp;
					for ( int x=0;x<num;x++ )
					{
						// Each entry of the list is rewritten in place, and the call returns true
						// only when at least one entry needed a real copy.
						if ( this.CopyFiles ( (clsProperty) list[ x ], true, out bTmp ) )
						{
							if ( bTmp )							
								bCopied = true;
						}
					}
				}
				if ( bCopied )
					return true;
			}
			else if ( p is IFileDistribute )
			{
				// After its files are rewritten, a client-settings description has Preserve called
				// with its owner and index.
				if ( this.CopyFiles ( (IFileDistribute) p ) )
				{
					PropClientSettingsDesc desc = p as PropClientSettingsDesc;
					if ( desc != null )
					{						
						desc.Preserve ( p.objProperty.owner, p.Index );
					}
					bCopied = true;
					return true;
				}
			}
			return false;
		}

		// Distribute files found in one object which has file collection.
		// Parameters:
		//		p: an object with file collections.
		public bool CopyFiles ( IFileDistribute files )
		{
			string s;
			string sRetFile = "";
			bool bNeedCopy;
			bool bRet = false;
			System.Collections.Specialized.ListDictionary list = files.GetFiles();
			if ( list != null )
			{
				// The dialog is shown only when LoadData accepts the file list. Copying follows in
				// either case.
				dlgAskDistFiles dlg = new dlgAskDistFiles ( );
				if ( dlg.LoadData ( list, files.FileOwner ( ) ) )
					clsAppGlobals.ShowModule ( dlg, null );
				foreach ( DictionaryEntry ob in list )
				{
					s = ob.Value.ToString ( );
					if ( s.Length > 0 ) 
					{
						// Every non-empty value is resolved to a full path and then distributed.
						s = EPControl.clsPropFile.GetFilePath ( s );
						if ( this.CopyFile ( s, ref sRetFile, out bNeedCopy ) )
						{
							// DictionaryEntry is a value type, so the copy gets the relative path
							// and is passed to SetFile together with the base folder.
							DictionaryEntry entry = ob;
							entry.Value = sRetFile;
							files.SetFile ( entry, sFolder1 );
							// bRet becomes true only when some entry was actually copied, not
							// merely re-pointed at an existing copy.
							if ( bNeedCopy )
								bRet = bNeedCopy;
						}
					}
				}
			}
			return bRet;
		}

		// Distribute files found in one object.
		// Parameters:
		//		p: an object to handle.
		//		bKnownAsFile: if true, the object can be treated as a file even the description does not tell.
		//		bCopyFile: return value, true if files are copied.
		public bool CopyFiles ( clsProperty p,
														bool bKnownAsFile,
														out bool bNeedCopy
														)
		{
			// bNeedCopy reports real copies, while the return value reports whether any path was
			// rewritten.
			bNeedCopy = false;
			if ( p == null )
				return false;
			bool bRet = false;
			string s;
			string sRetFile = "";
			
			if ( p is clsPropFile )
			{
				// files of MultiDataString
				clsPropFile propFile = (clsPropFile) p;
				MultiLangString strings = propFile.GetFiles();
				System.Collections.Specialized.ListDictionary or2 = strings.Strings;
				System.Collections.Specialized.ListDictionary list2 = new System.Collections.Specialized.ListDictionary();
				bool bTmp;
				// Each language entry of the file property is distributed. An entry that fails
				// keeps its old value, and an empty entry is left out of the rebuilt dictionary.
				foreach ( DictionaryEntry ob in or2 )
				{
					s = ob.Value.ToString ( );
					if ( s.Length > 0 ) 
					{
						s = EPControl.clsPropFile.GetFilePath ( s );
						if ( this.CopyFile ( s, ref sRetFile, out bTmp ) )
						{
							if ( bTmp )
								bNeedCopy = true;
							list2.Add ( ob.Key, sRetFile );
							bRet = true;
						}
						else
							list2.Add ( ob.Key, ob.Value );
					}
				}
				// The new set of strings replaces the old one only when at least one path changed.
				if ( bRet )
				{
					MultiLangString strs = new MultiLangString ( list2 );
					propFile.SetFiles( strs );
				}
			}
			else 
			{
				// Only applies when the caller vouches that this property is a file. Actions pass
				// false, so their non-clsPropFile parameters are left unchanged.
				if ( bKnownAsFile )
				{
					try
					{
						// If reading the value throws, the value is treated as empty and nothing
						// is done.
						s = p.getCoreValue().ToString();
					}
					catch
					{
						s = "";
					}
					if ( s.Length > 0 ) 
					{
						s = EPControl.clsPropFile.GetFilePath ( s );
						bool bCopyDone = this.CopyFile ( s, ref sRetFile, out bNeedCopy );
						// The property is rewritten only when the copy succeeded and produced a
						// relative path.
						if ( bCopyDone && sRetFile.Length > 0 )
						{
							p.setProperty ( sRetFile );
							bRet = true;
						}
					}
				}
			}
			return bRet;
		}

		// Distribute a file.
		// Parameters:
		//			s: origial path name.
		//			sRetFile: returned path name after cut off sFolder1.
		//			bNeedCopy: true if original file is not in the distribution folder.
		public bool CopyFile ( string s, ref string sRetFile, out bool bNeedCopy )
		{
			// Returns true when the file is already in the distribution folder or has just been
			// copied there. A null, empty or missing source, a folder that cannot be made, or a
			// failed copy returns false.
			bool bRet = false;
			clsFileCopy copy = null;
			bNeedCopy = false;
			if ( s != null )
			{
				if ( s.Length > 0 )
				{
					s = clsPropFile.GetFilePath ( s );
					if ( File.Exists( s ) )
					{
						string folderNew, e;
						// t starts as the source file name, and the target name may change below.
						string t = Path.GetFileName ( s ); // file name only
						string folder = UtilFiles.GetFolderName ( s ); // folder name only				
						string folderOld = sFolder1 + folder; // folder to copy
						// CheckFile sets nFileID to -1 when tmpFiles already maps this source to a
						// copy, and to 0 when it does not.
						CheckFile ( s, out copy );
						// For an earlier copy, the name it was given is reused, so a file that was
						// renamed on a clash keeps that name.
						if ( copy.nFileID < 0 )
						{
							// file already distributed									
							t = Path.GetFileName ( copy.sDistFile );
						}
						// Only an unmapped source needs copying. A mapped one returns true with
						// its relative path and no file access.
						bNeedCopy = ( copy.nFileID == 0 );
						if ( copy.nFileID > 0 ) // file perhaps distributed
						{
							if ( copy.sDistFile.Length == 0 )
								bNeedCopy = true; // just to be safe
							else
							{
								if ( !File.Exists ( copy.sDistFile ) )
									// file not exist
									bNeedCopy = true;
								else
								{
									// in same location
									bNeedCopy = !copy.Copied;
								}
								t = Path.GetFileName ( copy.sDistFile );
							}
						}
						// sn is the absolute target, and sRetFile is the same file relative to the
						// base folder.
						string sn = Path.Combine ( folderOld, t ); // folder + file to copy
						sRetFile = Path.Combine ( folder, t ); // returned file
						
						// Make new folder, and check files
						if ( bNeedCopy )
						{						
							// Creates the target folder if needed. On failure, folderNew carries
							// the error text.
							if ( clsDistribution.CheckMakeDir ( folderOld, out folderNew ) )
							{
								// A name clash is handled here, because the target exists but
								// holds a different file.
								if ( ( System.IO.File.Exists ( sn ) ) ) // just to be safe
								{
									if ( !copy.Copied )
									{
										// Looks for the first free numbered name. For example, if
										// "logo.png" exists, then "logo2.png" is tried, then
										// "logo3.png", and so on until one is absent.
										t = Path.GetFileNameWithoutExtension ( s );
										e = Path.GetExtension ( s );
										for ( int n=2; ; n++ )
										{
											sn = Path.Combine ( folderOld, t + n.ToString() + e );
											if ( !System.IO.File.Exists ( sn ) ) 
												break;
										}
										sRetFile = Path.Combine ( folder, Path.GetFileName ( sn ) );
									}
									else
									{
										// When copy.Copied is set, the existing target is accepted
										// as it is.
										bNeedCopy = false;
									}
								}
								if ( bNeedCopy )
								{
									try
									{
										// Overwrites the target and records the mapping from the
										// source to the absolute target. Later calls for the same
										// source then skip the copy.
										System.IO.File.Copy ( s, sn, true );
										this.UpdateFileRec ( s, sn );
										bRet = true;
									}
									catch ( Exception x )
									{
										this.AddMessage ( s, x.Message );
									}
								}
								else
									bRet = true;
							}
							else
							{
								this.AddMessage ( s, folderNew );	// is an error message
							}
						}
						else
							bRet = true;
					}
				}
			}
			return bRet;
		}

		// Distribute file in an action.
		public bool CopyFiles ( clsAction objAct )
		{
			// Only the action's method parameters are examined.
			if ( objAct == null )
				return false;
			bool bRet = false;
			if ( objAct.methodParams != null )
			{
				if ( objAct.methodParams.Length > 0 )
				{
					for ( int i=0;i<objAct.methodParams.Length;i++ )
					{
						try
						{
							bool bTmp;
							// bKnownAsFile is false, so only clsPropFile parameters are
							// distributed.
							if ( this.CopyFiles ( objAct.methodParams[ i ], false, out bTmp ) )
								if ( bTmp )
									bRet = true;
						}
						catch ( Exception e )
						{
							// An exception on one parameter is reported under the action name, and
							// the remaining parameters are still handled.
							AddMessage ( objAct.sName+" error", e.Message );
						}
					}
				}
			}
			return bRet;
		}

		// Save relations of a file to registry file.
		// Parameters:
		//		sOld: file of original path name.
		//		sNew: file of new path name.
		private void UpdateFileRec ( string sOld, string sNewFile )
		{
			string s;
			// Inserts or updates the tmpFiles row keyed by the original path, so each source has
			// at most one recorded copy from this method. Single quotes are doubled for the SQL
			// literals.
			ADODB db = new ADODB ( dbFile );
			string sOldSql = sOld.Replace ( "'", "''" );
			string sNewSql = sNewFile.Replace ( "'", "''" );

			s = "SELECT filePathNew FROM tmpFiles WHERE filePathOrigin='"+sOldSql+"'";
			if ( db.RecExists ( s ) )
				s = "UPDATE tmpFiles SET filePathNew='" + sNewSql + "' WHERE filePathOrigin='" + sOldSql + "'";
			else
				s = "INSERT INTO tmpFiles (filePathOrigin,filePathNew) VALUES ('" + sOldSql + "','" + sNewSql + "')";
			db.ExecuteSQL ( s );			
		}
		
		// Add to message list.
		// Parameters: 
		//		s: the subject of message.
		//		msg: the detail of message.
		private void AddMessage ( string s, string msg )
		{
			// Any message counts as an error, so the entry points return false after it.
			bHasError = true;
			lstMsg.Items.Add ( s + ":" + msg );
		}

		// Check distribution table if given file is distributed already.
		// Parameters:
		//		sFile: file of original path name to check for.
		//		objFile: returned records.
		private void CheckFile ( string sFile, out clsFileCopy objFile )
		{
			// The lookup is by exact original path text. An empty result means the file has not
			// been distributed yet.
			objFile = new clsFileCopy ( );
			objFile.sFile = sFile;
			ADODB db = new ADODB ( dbFile );
			objFile.sDistFile = db.Get1String ( "SELECT filePathNew FROM tmpFiles WHERE filePathOrigin='" + sFile.Replace ( "'", "''" ) + "'" );
			if ( objFile.sDistFile.Length == 0 )
			{
				objFile.nFileID = 0;
				return;
			}
			else
			{
				// -1 marks a file that was distributed earlier, and sDistFile holds the absolute
				// path of its copy.
				objFile.nFileID = -1;				
				return;
			}
		}
		
		// Install files located in item, and update records to the registry's file.
		// Parameters:
		//		item: an item to handle.
		//		lst: a list control for displaying messages.
		//		file: a path to the registry file.
		//		sLibDir: a library folder location.
		public bool InstLibFiles ( int itemID, 
										LibItemData item, 
										ListBox lst,
										string file,
										string sLibDir
										)
		{
			// Mirrors DistLibFiles, but no files are copied. Each stored relative path is joined
			// onto sLibDir and written back.
			bool bRet = false;
			bHasError = false;
			libItem = item;
			lstMsg = lst;
			dbFile = file;			
			sFolder1 = sLibDir;
			// sLibDir must be non-empty, because its last character is read here. A separator is
			// appended only when it is missing.
			if ( sLibDir[ sLibDir.Length-1 ] != Path.DirectorySeparatorChar )
				sFolder1 += Path.DirectorySeparatorChar;
			
			// Copy files of item
			string s;
			ADODB db = new ADODB ( dbFile );			
			if ( item.Performers != null )
			{
				for ( int i=0;i<item.Performers.Length;i++ )
				{
					if ( item.Performers[ i ] == null )
						continue;
					if ( this.InstFiles ( item.Performers[ i ] ) )
						bRet = true;
				}
				if ( bRet )
				{
					if ( item.Performers != null )
					{
						if ( item.Performers.Length > 0 )
						{
							if ( item.Performers[ 0 ] is EPForm )
							{
								if ( item.Performers.Length > 1 )
									item.ItemType = 2;
								else
									item.ItemType = 1;
							}
							else
							{
								item.ItemType = 0;
							}
						}
						else
						{
							item.ItemType = 0;
						}
					}
					else
					{
						item.ItemType = 0;
					}
					PerformerSaver saver = null;
					switch ( item.ItemType )
					{
						case 0 :
							// Here the serializer is given the itemID argument, not item.ItemID.
							saver = new PerformerSaver ( item.Performers, itemID );
							break;
						case 1 :
							saver = new PageData ( item.Performers[ 0 ] as EPForm );
							break;
						case 2 :
							saver = new PageCollection ( );
							saver.SetData ( item.Performers );
							break;
					}
					if ( saver != null )
					{
						s = "UPDATE Library SET ItemData=? WHERE ItemID=" + itemID.ToString ( );
						db.ExecuteSQL ( s, "ItemData", saver.Data );
					}
				}			
			}
			
			// Copy files of actions
			if ( item.Actions != null )
			{
				for ( int i=0;i<item.Actions.Length;i++ )
				{
					if ( this.InstFiles ( item.Actions[i] ) )
					{
						s = "UPDATE Actions SET [Parameters]=? WHERE ActionID=" + item.Actions[i].nID.ToString();
						db.ExecuteSQL( s, "Parameters", item.Actions[i].WriteParameters() );
					}
				}
			}
			
			if ( item.objApp != null )
			{
				clsApp app = item.objApp as clsApp;
				if ( app != null )
				{
					item.Enablers = app.GetChildren ( );
				
					if ( item.Enablers != null )
					{
						bRet = false;
						for ( int i=0;i<item.Enablers.Length;i++ )
						{
							if ( item.Enablers[ i ] == null )
								continue;
							// An enabler counts as changed when any of its file values is
							// non-empty, because InstFile succeeds for any non-empty value.
							if ( this.InstFiles ( item.Enablers[ i ] ) )
								bRet = true;
						}
						if ( bRet )
						{
							byte[] data = app.CopyToMem ( );
							s = "UPDATE Library SET ItemEnablers=?";
							// The WHERE clause uses item.ItemID rather than the itemID argument.
							s = s + " WHERE ItemID = "+item.ItemID.ToString();
							db.ExecuteSQL ( s, "@ItemEnablers", data );
						}
					}
				}
			}
			if ( item.DBConnects != null )
			{
				for ( int i=0;i<item.DBConnects.Length;i++ )
				{
					// Each connection must be an EPConnectionString. Its stored relative database
					// file gets the library folder as a prefix, for example "data\x.mdb" becomes
					// "D:\Lib\data\x.mdb".
					string sConn = ((EPConnectionString)item.DBConnects[i]).GetDBFile ( );
					sConn = sFolder1 + sConn;
					((EPConnectionString)item.DBConnects[i]).SetDBFile ( sConn );
				}
				byte[] data2 = item.SaveDBConnections ( );
				s = "UPDATE Library SET Connections=?";
				s = s+" WHERE ItemID = "+itemID.ToString();
				db.ExecuteSQL ( s, "@Connections", data2 );
			}
			return !bHasError;
		}

		// Distribute files found in a performer, and modify path of file performers.
		// Parameters:
		//		p: a performer
		public bool InstFiles ( IProperties p )
		{
			// Same walk as the CopyFiles overload for performers, but it uses InstFiles at each
			// level.
			if ( p == null )
				return false;
			bool bRet = false;
			{
				int n = p.Count;
				bool bTmp;
				for ( int i=0;i<n;i++ )
				{
					if ( this.InstFiles ( p.GetDescObject ( i ), out bTmp ) )
					{
						if ( bTmp )						
							bRet = true;
					}
				}
			}
			return bRet;
		}

		// Distribute files found in one property description.
		// Parameters:
		//		p: a property description.
		//		bCopied: out, true if files are copied/moved by the method.
		//		return: true, if any files are copied/moved.
		public bool InstFiles ( clsPropertyDesc p, out bool bCopied )
		{
			// The case split matches CopyFiles for a property description.
			bCopied = false;
			if ( p == null )
				return false;
			if ( p is clsPropFileDesc )
			{
				return InstFiles ( p.objProperty, true, out bCopied );
			}
			else if ( p is clsPropFileListDesc )
			{
				clsFileList list = clsPropFileList.ToFileList ( p.objProperty.getCoreValue ( ) );

				int num = list.Count;
				if ( num > 0 )
				{
					bool bTmp;
					for ( int x=0;x<num;x++ )
					{
						if ( this.InstFiles ( (clsProperty) list[ x ], true, out bTmp ) )
						{
							if ( bTmp )							
								bCopied = true;
						}
					}
				}
				if ( bCopied )
					return true;
			}
			else if ( p is IFileDistribute )
			{
				if ( this.InstFiles ( (IFileDistribute) p ) )
				{
					PropClientSettingsDesc desc = p as PropClientSettingsDesc;
					if ( desc != null )
					{						
						desc.Preserve ( p.objProperty.owner, p.Index );
					}
					bCopied = true;
					return true;
				}
			}
			return false;
		}

		// Distribute files found in one object which has file collection.
		// Parameters:
		//		p: an object with file collections.
		public bool InstFiles ( IFileDistribute files )
		{
			string s;
			string sRetFile = "";
			bool bNeedCopy;
			bool bRet = false;
			System.Collections.Specialized.ListDictionary list = files.GetFiles();
			if ( list != null )
			{
				// Unlike CopyFiles, there is no dialog and no path resolution. Each non-empty
				// value is joined to the base folder as it stands.
				foreach ( DictionaryEntry ob in list )
				{
					s = ob.Value.ToString ( );
					if ( s.Length > 0 ) 
					{
						if ( this.InstFile ( s, ref sRetFile, out bNeedCopy ) )
						{
							DictionaryEntry entry = ob;
							entry.Value = sRetFile;
							files.SetFile ( entry, this.sFolder1 );
							// Because InstFile always reports a needed copy on success, this
							// returns true whenever any entry is non-empty.
							if ( bNeedCopy )
								bRet = bNeedCopy;
						}
					}
				}
			}
			return bRet;
		}

		// Distribute files found in one object.
		// Parameters:
		//		p: an object to handle.
		//		bKnownAsFile: if true, the object can be treated as a file even the description does not tell.
		//		bCopyFile: return value, true if files are copied.
		public bool InstFiles ( clsProperty p,
														bool bKnownAsFile,
														out bool bNeedCopy
														)
		{
			// In the clsPropFile branch, bNeedCopy ends up with the result of the last entry
			// processed.
			bNeedCopy = false;
			if ( p == null )
				return false;
			bool bRet = false;
			string s;
			string sRetFile = "";
			
			if ( p is clsPropFile )
			{
				// files of MultiDataString
				clsPropFile propFile = (clsPropFile) p;
				MultiLangString strings = propFile.GetFiles();
				System.Collections.Specialized.ListDictionary orig = strings.Strings;
				System.Collections.Specialized.ListDictionary list = new System.Collections.Specialized.ListDictionary();
				// Empty entries are left out of the rebuilt dictionary, as in CopyFiles.
				foreach ( DictionaryEntry ob in orig )
				{
					s = ob.Value.ToString ( );
					if ( s.Length > 0 ) 
					{
						if ( this.InstFile ( s, ref sRetFile, out bNeedCopy ) )
						{
							list.Add ( ob.Key, sRetFile );
							bRet = true;
						}
						else
							list.Add ( ob.Key, ob.Value );
					}
				}
				if ( bRet )
				{
					MultiLangString strs = new MultiLangString ( list );
					propFile.SetFiles( strs );
				}
			}
			else 
			{
				if ( bKnownAsFile )
				{
					try
					{
						s = p.getCoreValue().ToString();
					}
					catch
					{
						s = "";
					}
					if ( s.Length > 0 ) 
					{
						// The result is not checked. The non-empty value guarantees that sRetFile
						// is set.
						this.InstFile ( s, ref sRetFile, out bNeedCopy );
						if ( sRetFile.Length > 0 )
						{
							p.setProperty ( sRetFile );
							bRet = true;
						}
					}
				}
			}
			return bRet;
		}

		// Distribute a file.
		// Parameters:
		//			s: original path name.
		//			sRetFile: returned path name after cut off sFolder1.
		//			bNeedCopy: true if original file is not in the distribution folder.
		public bool InstFile ( string s, ref string sRetFile, out bool bNeedCopy )
		{
			// Pure path arithmetic with no file access. For example, "img\a.png" under "D:\Lib\"
			// gives "D:\Lib\img\a.png". By Path.Combine's rules, an already rooted s is returned
			// unchanged.
			bool bRet = false;
			bNeedCopy = false;
			if ( s != null )
			{
				if ( s.Length > 0 )
				{					
					sRetFile = Path.Combine ( this.sFolder1, s );
					bRet = true;
					bNeedCopy = true;
				}
			}
			return bRet;
		}

		// Distribute file in an action.
		public bool InstFiles ( clsAction objAct )
		{
			if ( objAct == null )
				return false;
			bool bRet = false;
			if ( objAct.methodParams != null )
			{
				if ( objAct.methodParams.Length > 0 )
				{
					for ( int i=0;i<objAct.methodParams.Length;i++ )
					{
						try
						{
							bool bTmp;
							// As in CopyFiles, only clsPropFile parameters are rewritten.
							if ( this.InstFiles ( objAct.methodParams[ i ], false, out bTmp ) )
								if ( bTmp )
									bRet = true;
						}
						catch ( Exception e )
						{
							AddMessage ( objAct.sName+" error", e.Message );
						}
					}
				}
			}
			return bRet;
		}
		
		/// <summary>
		/// Pack Lib and Install Lib: each item of a library file is listed in lst (sMsg and its name)
		/// and handed to fn, which does its files. False when fn failed for an item.
		/// </summary>
		public static bool ForEachItem ( string dbFile, ListBox lst, string sMsg, Func<int, LibItemData, bool> fn )
		{
			// All IDs are read and the reader is closed before any item is loaded. This way, no
			// reader on the file stays open while GetLibItemData and fn work on it.
			ArrayList ids = new ArrayList ( );
			clsRec rec = new ADODB ( dbFile ).GetRecords ( "SELECT ItemID FROM Library" );
			while ( rec.dr.Read ( ) )
			{
				ids.Add ( clsADODB.safeRecInt32 ( rec.dr, 0 ) );
			}
			rec.Close ( );
			bool bOK = true;
			foreach ( int nID in ids )
			{
				LibItemData item = GetLibItemData ( nID, dbFile );
				// An ID whose row cannot be loaded is skipped without a message.
				if ( item == null )
					continue;
				lst.Items.Add ( sMsg + item.ItemName );
				// Refresh shows the item's line before its possibly slow handling starts.
				lst.Refresh ( );
				// One failure marks the whole run as failed, but the remaining items are still
				// processed.
				if ( !fn ( nID, item ) )
					bOK = false;
			}
			return bOK;
		}

		// Check structure of registry file; upgrade it if needed.
		//		dbFile: a registry db file.
		public static void UpgradeDB ( string dbFile )
		{
			// Check library table.
			bool bUpdate = true;
			ADODB db = new ADODB ( dbFile );
			// The column is probed with a query. If the query throws, the column is taken as
			// missing and is added.
			string s = "SELECT TOP 1 Connections FROM Library";
			try
			{
				db.Get1String ( s );
				bUpdate = false;
			}
			catch
			{
			}
			if ( bUpdate )
			{
				try
				{
					s = "ALTER TABLE [Library] ADD [Connections] TEXT NULL";
					db.ExecuteSQL2 ( s );
				}
				catch ( Exception e )
				{
					// A failed ALTER is only reported, so later reads of Connections may still
					// fail. GetLibItemData wraps that read in a try block.
					clsAppGlobals.NotifyException ( null, e );
				}
			}
		}
		
		// Check structure of project file; upgrade it if needed.
		// Parameters:
		//		src: file location.
		//		features: will be filled with support features of the file.
		protected static void UpgradeDB(string src, UpgradeFeatures features)
		{
			FileInfo fleProject = new FileInfo(src);
			// Missing tables or columns are created only when the file is not read-only.
			bool bWritable = (fleProject.Attributes & FileAttributes.ReadOnly) == 0;

			// Each feature flag ends true when the table or column exists or was just created. It
			// stays false when the probe and the creation both fail.
			bool bExists = true;
			ADODB db = new ADODB(src);
			string sql = "SELECT top 1 TaskID FROM TaskActions2";
			try
			{
				db.Get1Int32(sql);
			}
			catch (Exception)
			{
				bExists = false;
			}
			features.bTaskAction2 = bExists;
			if (!bExists)
			{
				if (bWritable)
				{
					try
					{
						// TaskActions2 has the same columns as TaskActions. It holds the rows that
						// GetLibItemData marks as IsElse.
						sql = "Create Table TaskActions2 (PrjID INTEGER, TaskID INTEGER, ActionID INTEGER,ActionOrder INTEGER)";
						db.ExecuteSQL(sql);
						sql = "Create Index TAMainIndex2 ON TaskActions2(TaskID,ActionID,ActionOrder)";
						db.ExecuteSQL(sql);
						features.bTaskAction2 = true;
					}
					catch
					{
					}
				}
			}
			sql = "SELECT top 1 Description FROM Tasks";
			try
			{
				db.Get1String(sql);
				bExists = true;
			}
			catch
			{
				bExists = false;

			}
			features.bSupportTaskDesc = bExists;
			if (!bExists)
			{
				if (bWritable)
				{
					try
					{
						sql = "Alter Table Tasks Add Description Memo NULL";
						db.ExecuteSQL(sql);						
						features.bSupportTaskDesc = true;
					}
					catch
					{
					}
				}
			}
			sql = "SELECT top 1 Description FROM Actions";
			try
			{
				db.Get1String(sql);
				bExists = true;
			}
			catch
			{
				bExists = false;

			}
			features.bSupportActionDesc = bExists;
			if (!bExists)
			{
				if (bWritable)
				{
					try
					{
						sql = "Alter Table Actions Add Description Memo NULL";
						db.ExecuteSQL(sql);
						features.bSupportActionDesc = true;
					}
					catch
					{
					}
				}
			}

		}
		
		// Get library data.
		// Parameters:
		//		ItemID: item id.
		//		dbfile: registry file.
		// Return: object performing item data; otherwise, return null.
		public static LibItemData GetLibItemData ( int ItemID, string dbfile )
		{
			LibItemData item = null;
			UpgradeFeatures upgradeFeatures = new UpgradeFeatures();
			// The schema check runs first, so the flags show which optional tables and columns can
			// be read. On a writable file it may also add them.
			LibDist.UpgradeDB(dbfile, upgradeFeatures);

			ADODB db = new ADODB ( dbfile );
			string s = "SELECT ItemData,ItemEnablers,ItemType,ItemName,ItemDescription FROM Library WHERE ItemID=" + ItemID.ToString();
			clsRec rec = db.GetRecords ( s );
			// An unknown ItemID returns null.
			if ( rec.dr.Read() )
			{
				item = new LibItemData();
				item.ItemID = ItemID;
				item.dbFile = dbfile;
				item.ItemName = clsADODB.safeRecString ( rec.dr, 3 );
				item.ItemDesc = clsADODB.safeRecString ( rec.dr, 4 );

				byte[] buf = clsADODB.GetBytes ( rec.dr, 0 );
				byte[] bufApp = clsADODB.GetBytes ( rec.dr, 1 );
				item.ItemType = clsADODB.safeRecInt32 ( rec.dr, 2 );
				// The reader is closed once the blobs are copied out, before the next query opens
				// a new one.
				rec.Close ( );
				PerformerSaver saver = null;
				// The stored type chooses the deserializer. An unknown type is reported, and the
				// item is then returned without performers, enablers, actions, tasks or events.
				switch ( item.ItemType )
				{
					case 0 :
						saver = new PerformerSaver ( );
						break;
					case 1 :
						saver = new PageData ( );
						break;
					case 2 :
						saver = new PageCollection ( );
						break;
					default :
						clsAppGlobals.NotifyException ( null, new Exception ( "Invalid item type" ) );
						break;
				}
				if ( saver != null )
				{
					saver.Data = buf;
					item.Performers = saver.GetPerformers ( );
					try
					{
						// An application blob that cannot be read is replaced by an empty clsApp,
						// so objApp is never null after this point.
						item.objApp = clsApp.GetFromMem ( bufApp );
 					}
					catch
					{
					}
					if ( item.objApp == null )
						item.objApp = new clsApp ( );
					item.Enablers = ((clsApp)item.objApp).GetChildren ( );
				
					// Actions		
					s = "SELECT ActionID,ActionName,PageID,ComponentID,MethodID,Parameters FROM Actions WHERE PrjID=" + ItemID;
					rec = db.GetRecords ( s );
					while ( rec.dr.Read ( ) )
					{
						clsAction action = new clsAction();
						action.nID = clsADODB.safeRecInt32 ( rec.dr, 0 );
						action.sName = clsADODB.safeRecString ( rec.dr, 1 );
						action.nPageID = clsADODB.safeRecInt32 ( rec.dr, 2 );
						action.nPerformerID = clsADODB.safeRecInt32 ( rec.dr, 3 );
						action.nMethodID = clsADODB.safeRecInt32 ( rec.dr, 4 );
						buf = clsADODB.GetBytes ( rec.dr, 5 ); // Parameters
						action.ReadParameters ( buf );
						item.AddAction ( action );
					}
					rec.Close ( );
					if (upgradeFeatures.bSupportActionDesc)
					{
						// Descriptions are read in a second query only when the Description column
						// exists.
						s = "SELECT ActionID,Description FROM Actions WHERE PrjID=" + ItemID;
						rec = db.GetRecords ( s );
						while ( rec.dr.Read ( ) )
						{
							item.ActionDescriptions.Add ( clsADODB.safeRecInt32(rec.dr, 0), 
								clsADODB.safeRecString(rec.dr, 1));
						}
						rec.Close ( );
					}
					// Tasks		
					s = "SELECT TaskID,TaskName,Enabled FROM Tasks WHERE PrjID=" + ItemID;
					rec = db.GetRecords ( s );
					while ( rec.dr.Read ( ) )
					{
						TaskRec trec = new TaskRec();
						trec.TaskID = clsADODB.safeRecInt32 ( rec.dr, 0 );
						trec.TaskName = clsADODB.safeRecString ( rec.dr, 1 );
						buf = clsADODB.GetBytes ( rec.dr, 2 ); // Enabled
						trec.ReadController ( buf );
						item.AddTaskRec ( trec );
					}
					rec.Close ( );
					if (upgradeFeatures.bSupportTaskDesc)
					{
						s = "SELECT TaskID,Description FROM Tasks WHERE PrjID=" + ItemID;
						rec = db.GetRecords ( s );
						while ( rec.dr.Read ( ) )
						{
							item.TaskDescriptions.Add ( clsADODB.safeRecInt32(rec.dr, 0), 
								clsADODB.safeRecString(rec.dr, 1));
						}
						rec.Close ( );
					}

					// TaskActions		
					s = "SELECT TaskID,ActionID,ActionOrder FROM TaskActions WHERE PrjID=" + ItemID + " ORDER BY TaskID,ActionOrder";
					rec = db.GetRecords ( s );
					while ( rec.dr.Read ( ) )
					{
						TaskActionRec taRec = new TaskActionRec();
						taRec.TaskID = clsADODB.safeRecInt32 ( rec.dr, 0 );
						taRec.ActionID = clsADODB.safeRecInt32 ( rec.dr, 1 );
						taRec.Order = clsADODB.safeRecInt32 ( rec.dr, 2 );
						item.AddTaskActionRec ( taRec );
					}
					rec.Close ( );
					if ( upgradeFeatures.bTaskAction2 )
					{
						// Rows from TaskActions2 are added with IsElse set. Save later splits the
						// rows back into the two tables on this flag.
						s = "SELECT TaskID,ActionID,ActionOrder FROM TaskActions2 WHERE PrjID=" + ItemID + " ORDER BY TaskID,ActionOrder";
						rec = db.GetRecords ( s );
						while ( rec.dr.Read ( ) )
						{
							TaskActionRec taRec = new TaskActionRec();
							taRec.TaskID = clsADODB.safeRecInt32 ( rec.dr, 0 );
							taRec.ActionID = clsADODB.safeRecInt32 ( rec.dr, 1 );
							taRec.Order = clsADODB.safeRecInt32 ( rec.dr, 2 );
							taRec.IsElse = true;
							item.AddTaskActionRec ( taRec );
						}
						rec.Close ( );
					}
					// Events		
					s = "SELECT PageID,ControlID,EventID,TaskID,IsAction FROM Events WHERE PrjID=" + ItemID;
					rec = db.GetRecords ( s );
					while ( rec.dr.Read ( ) )
					{
						EventMap emap = new EventMap();
						emap.PageID = clsADODB.safeRecInt32 ( rec.dr, 0 );
						emap.ControlID = clsADODB.safeRecInt32 ( rec.dr, 1 );
						emap.EventID = clsADODB.safeRecInt32 ( rec.dr, 2 );
						emap.TaskID = clsADODB.safeRecInt32 ( rec.dr, 3 );
						emap.IsAction = clsADODB.safeRecBool ( rec.dr, 4 );						

						item.AddEventRec ( emap );
					}
					rec.Close ( );
				}
			}
			else
			{
				rec.Close ( );
			}
			if ( item != null )
			{
				if ( item.Performers != null && item.Performers.Length > 0 )
				{
					// When the first performer is a form, each form's template name is taken from
					// the value of its property 0 and copied into InstanceName. Its template ID is
					// set from its own ID. Save writes the name back the other way.
					if ( item.Performers[ 0 ] is EPForm )
					{
						for ( int i=0;i<item.Performers.Length;i++ )
						{
							EPForm form = item.Performers[ i ] as EPForm;
							if ( form != null )
							{
								form.PageTemplateName = clsProperty.ToString ( form.GetDescObject ( 0 ).objProperty.getCoreValue ( ) );
								((Iepid)item.Performers[ i ]).InstanceName = form.PageTemplateName;
								form.PageTemplateID = ((Iepid)item.Performers[ i ]).ID;
								EPForm.SetControlParentID ( form );
							}
						}
					}
				}
				// Any failure while reading or parsing Connections is ignored, and the item keeps
				// its default connections.
				try
				{				
					s = "SELECT Connections FROM Library WHERE ItemID="+ItemID.ToString();
					rec = db.GetRecords ( s );
					if ( rec.dr.Read() )
					{						
						byte[] conns = clsADODB.GetBytes ( rec.dr, 0 );
						rec.Close ();
						item.LoadDBConnections ( conns );
					}
					else
						rec.Close ();
				}
				catch
				{
				}
				
				item.LoadEventHandlers ( );
			}
			if ( item != null )
			{
				if ( item.objApp != null )
				{
					// Enablers are refreshed from the application object after all loading is
					// done.
					item.Enablers = ((clsApp)item.objApp).GetChildren ( );
				}
				item.AdjustPageIDForType0();
			}
			return item;
		}

		// Find a usable new action id based on existing actions in registry file.
		public static int GetNewActionID ( string sFile )
		{
			// The next free ID is one above the largest ID in the table. For example, a maximum of
			// 7 gives 8. Any result of zero or below becomes 1.
			ADODB db = new ADODB ( sFile );
			string query = "SELECT Max(ActionID)+1 FROM Actions";
			int ID = db.Get1Int32 ( query );
			if ( ID <= 0 ) ID = 1;
			return ID;
		}

		// Find a usable new task id based on existing tasks in registry file.
		public static int GetNewTaskID ( string sFile )
		{
			ADODB db = new ADODB ( sFile );
			string query = "SELECT Max(TaskID)+1 FROM Tasks";
			int ID = db.Get1Int32 ( query );
			if ( ID <= 0 ) ID = 1;
			return ID;
		}
		
		// Check if library item name duplicates with other names in registry file.
		public static bool NameDuplicate ( LibItemData item )
		{
			string sFile = item.dbFile;
			int itemID = item.ItemID;
			ADODB db = new ADODB ( sFile );
			// Only other items count, so an item whose name is unchanged does not match itself.
			string s = "SELECT TOP 1 ItemID FROM Library WHERE ItemID<>";
			s += item.ItemID.ToString();
			s += " AND ItemName='";
			s += item.ItemName.Replace ( "'", "''" );
			s += "'";
			return db.RecExists ( s );
		}

		// save data to library file
		public static void Save ( LibItemData item )
		{
			string sFile = item.dbFile;
			int itemID = item.ItemID;
			UpgradeFeatures upgradeFeatures = new UpgradeFeatures();
			// Runs the schema check first, so the feature flags decide which optional tables and
			// columns are written below.
			LibDist.UpgradeDB(sFile, upgradeFeatures);
			ADODB db = new ADODB ( sFile );
			if ( item.Performers != null )
			{
				if ( item.Performers.Length > 0 )
				{
					// The item type is derived exactly as in DistLibFiles and overrides any stored
					// value.
					if ( item.Performers[ 0 ] is EPForm )
					{
						if ( item.Performers.Length > 1 )
							item.ItemType = 2;
						else
							item.ItemType = 1;
					}
					else
					{
						item.ItemType = 0;
					}
				}
				else
				{
					item.ItemType = 0;
				}
			}
			else
			{
				item.ItemType = 0;
			}
			
			byte[] data = null, dataApp = null, dataConn = null;
			PerformerSaver saver = null;
			if ( item.ItemType != 0 ) // page
			{
				// Fill page name
				for ( int i=0;i<item.Performers.Length;i++ )
				{
					// For page types, the template name is written into InstanceName and into
					// property 0. GetLibItemData reads it back from property 0.
					EPForm form = item.Performers[ i ] as EPForm;
					if ( form != null )
					{
						((Iepid)form).InstanceName = form.PageTemplateName;
						((IProperties)form).setProperty ( 0, null, form.PageTemplateName );
					}
				}
			}
			switch ( item.ItemType )
			{
				case 0 :
					saver = new PerformerSaver ( item.Performers, itemID );
					break;
				case 1 :
					saver = new PageData ( item.Performers[ 0 ] as EPForm );
					break;
				case 2 :
					saver = new PageCollection ( );
					saver.SetData ( item.Performers );
					break;
				default :
					clsAppGlobals.NotifyException ( null, new Exception ( "Invalid item type" ) );
					break;
			}
			string s;
			s = "UPDATE Library SET ItemName='";
			s += item.ItemName.Replace ( "'", "''" );
			s += "',ItemDescription='";
			s += item.ItemDesc.Replace ( "'", "''" );
			s += "',";
			// The three blobs are bound as parameters, while the name, description and type are
			// inlined. Single quotes are doubled in the text values.
			s += "ItemData=?,ItemEnablers=?,Connections=?,ItemType=";
			s += item.ItemType.ToString ( );
			s = s + " WHERE ItemID = " + itemID.ToString ( );
			data = saver.Data;
			clsApp app = item.objApp as clsApp;
			if ( app != null )
			{
				// With no clsApp, a null blob is stored for the enablers.
				dataApp = app.CopyToMem ( );
			}
			else
				dataApp = null;
			dataConn = item.SaveDBConnections ( );
			db.ExecuteSQL ( s, "@ItemData", data, "@ItemEnablers", dataApp, "@Connections", dataConn );
			// Actions, tasks, task actions and events are replaced by deleting all rows of this
			// item and inserting the current ones.
			s = "DELETE FROM Actions WHERE PrjID=" + itemID.ToString ( );
			db.ExecuteSQL ( s );			
			if ( (item.Actions != null) )
			{
				for ( int i=0;i<item.Actions.Length;i++ )
				{
					data = item.Actions[i].WriteParameters();
					// A null name is stored as an empty string.
					if ( item.Actions[ i ].sName == null )
						item.Actions[ i ].sName = "";
					s = "INSERT INTO Actions (PrjID, ActionID,ActionName,PageID,ComponentID,MethodID,[Parameters]) VALUES (" + itemID.ToString();
					s += ",";
					s += item.Actions[i].nID.ToString();
					s += ",'";
					s += item.Actions[i].sName.Replace ( "'", "''" );
					s += "',";
					s += item.Actions[i].nPageID.ToString();
					s += ",";
					s += item.Actions[i].nPerformerID.ToString();
					s += ",";
					s += item.Actions[i].nMethodID.ToString();
					s += ",?)";
					db.ExecuteSQL ( s, "@Parameters", data );					
				}
			}
			s = "DELETE FROM Tasks WHERE PrjID=" + itemID.ToString ( );
			db.ExecuteSQL ( s );			
			if ( (item.Tasks != null) )
			{
				for ( int i=0;i<item.Tasks.Length;i++ )
				{
					data = item.Tasks[i].WriteController();
					if ( item.Tasks[ i ].TaskName == null )
						item.Tasks[ i ].TaskName = "";
					s = "INSERT INTO Tasks (PrjID, TaskID,TaskName,[Enabled]) VALUES (" + itemID.ToString();
					s += ",";
					s += item.Tasks[i].TaskID.ToString();
					s += ",'";
					s += item.Tasks[i].TaskName.Replace ( "'", "''" );
					s += "',?)";
					db.ExecuteSQL ( s, "@Enabled", data );					
				}
			}
			s = "DELETE FROM TaskActions WHERE PrjID=" + itemID.ToString ( );
			db.ExecuteSQL ( s );			
			if ( (item.TaskActions != null) )
			{
				for ( int i=0;i<item.TaskActions.Length;i++ )
				{
					// Non-else rows go to TaskActions. Else rows go to TaskActions2 below, and
					// only when that table exists; otherwise they are not stored.
					if ( item.TaskActions[ i ].IsElse == false )
					{
						s = "INSERT INTO TaskActions (PrjID, TaskID,ActionID,ActionOrder) VALUES (" + itemID.ToString() + ",";
						s += item.TaskActions[i].TaskID.ToString();
						s += ",";
						s += item.TaskActions[i].ActionID.ToString();
						s += ",";
						s += item.TaskActions[i].Order.ToString();
						s += ")";
						db.ExecuteSQL ( s );					
					}
				}
			}
			if (upgradeFeatures.bTaskAction2)
			{
				s = "DELETE FROM TaskActions2 WHERE PrjID=" + itemID.ToString ( );
				db.ExecuteSQL ( s );			
				if ( (item.TaskActions != null) )
				{
					for ( int i=0;i<item.TaskActions.Length;i++ )
					{
						if ( item.TaskActions[ i ].IsElse == true )
						{
							s = "INSERT INTO TaskActions2 (PrjID, TaskID,ActionID,ActionOrder) VALUES (" + itemID.ToString() + ",";
							s += item.TaskActions[i].TaskID.ToString();
							s += ",";
							s += item.TaskActions[i].ActionID.ToString();
							s += ",";
							s += item.TaskActions[i].Order.ToString();
							s += ")";
							db.ExecuteSQL ( s );					
						}
					}
				}
			}

			s = "DELETE FROM [Events] WHERE PrjID=" + itemID.ToString ( );
			db.ExecuteSQL ( s );			
			if ( (item.Events != null) )
			{
				for ( int i=0;i<item.Events.Length;i++ )
				{
					s = "INSERT INTO [Events] (PrjID, PageID,ControlID,EventID,TaskID,IsAction) VALUES (" + itemID.ToString();
					s += ",";
					s += item.Events[i].PageID.ToString();
					s += ",";
					s += item.Events[i].ControlID.ToString();
					s += ",";
					s += item.Events[i].EventID.ToString();
					s += ",";
					s += item.Events[i].TaskID.ToString();
					s += ",";
					if ( item.Events[ i ].IsAction )
					{
						// IsAction is stored as 1 or 0.
						s += "1)";
					}
					else
					{
						s += "0)";
					}
					db.ExecuteSQL ( s );					
				}
			}
			// Descriptions are applied as updates after the rows have been reinserted above,
			// because an update needs the new rows to be present. Keys with no matching row change
			// nothing.
			if ( upgradeFeatures.bSupportActionDesc )
			{
				System.Collections.IDictionary descriptions = item.ActionDescriptions;
				System.Collections.ICollection keyCol = descriptions.Keys;
				foreach(object key in keyCol)
				{
					string desc = (string)item.ActionDescriptions[key];
					desc = desc.Replace("'", "''");
					s = "UPDATE Actions Set Description='" + desc + "' WHERE PrjID=" + itemID.ToString() + " AND ActionID=" + key.ToString();
					db.ExecuteSQL ( s );					
				}
			}
			// Task descriptions follow the same rule and are written only when the Tasks table has
			// the Description column.
			if ( upgradeFeatures.bSupportTaskDesc )
			{
				System.Collections.IDictionary descriptions = item.TaskDescriptions;
				System.Collections.ICollection keyCol = descriptions.Keys;
				foreach(object key in keyCol)
				{
					string desc = (string)item.TaskDescriptions[key];
					desc = desc.Replace("'", "''");
					s = "UPDATE Tasks Set Description='" + desc + "' WHERE PrjID=" + itemID.ToString() + " AND TaskID=" + key.ToString();
					db.ExecuteSQL ( s );					
				}
			}
		}
	}
}
