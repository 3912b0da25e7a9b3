/*
 * Models one folder of a distribution as a tree node that holds arrays of file entries and child
 * folders, with a null array standing for an empty one. Every add or remove builds a new array and
 * copies the kept entries across, so references to the old array keep their old contents.
 * FillApplicationFiles rebuilds the whole subtree from the disk directory in Folder. AddOptionFile
 * adds entries from the executable's directory tagged with option flags, and DeleteFiles removes
 * entries by those flags.
 */
using System.IO;
using System.Windows.Forms;

namespace EP
{
	public class DistFolder
	{
		/// <summary>
		/// Category set here overrides the field default of Application; Name still starts as
		/// "Application".
		/// </summary>
		public DistFolder(DistFolder ParentFolder, enumFolderCategory category)
		{
			Parent = ParentFolder;
			Category = category;
		}
		public enumFolderCategory Category = enumFolderCategory.Application;
		public DistFolder Parent = null;
		public DistFolder[] subFolders = null;
		public DistFile[] files = null;
		public string Name = "Application";
		public string Folder = "";
        /// <summary>
        /// Appends an included, optional, non-COM entry whose Filename is stored exactly as given,
        /// so DelFile must later be passed that same string.
        /// </summary>
        public DistFile AddCustomerFile(string filename)
		{
			DistFile newItem = new DistFile();
			newItem.ComReg = false;
			newItem.Filename = filename;
			newItem.Folder = this;
			newItem.Include = true;
			newItem.Optional = true;
			int cnt;
			// Grows the array by one each call, copying all existing entries: adding n files one
			// at a time copies about n²/2 references.
			if(files==null)
			{
				cnt = 0;
				files = new DistFile[1];
			}
			else
			{
				cnt = files.Length;
				DistFile[] list = new DistFile[cnt+1];
				for(int i=0;i<cnt;i++)
				{
					list[i] = files[i];
				}
				files = list;
			}
			files[cnt] = newItem;
            return newItem;
		}
		public void AddInternetFiles()
		{
			AddOptionFile("CSFTPL32.DLL", enumOptionalFile.Internet);
			AddOptionFile("CSMSGL32.DLL", enumOptionalFile.Internet);
			AddOptionFile("CSMTPL32.DLL", enumOptionalFile.Internet);
			AddOptionFile("CSPOPL32.DLL", enumOptionalFile.Internet);
            AddOptionFile("UtilFTP.DLL", enumOptionalFile.Internet);
            AddOptionFile("UtilPOP.DLL", enumOptionalFile.Internet);
		}
		public void AddDeltaFiles()
		{
			AddOptionFile("update.exe", enumOptionalFile.Delta);
			AddOptionFile("monitor.exe", enumOptionalFile.Delta);
		}
		/// <summary>
		/// Filename here is the full path under the executable's directory, unlike the bare names
		/// FillApplicationFiles stores. The flag is OR-ed in and Optional is cleared, so these
		/// entries are required.
		/// </summary>
		public void AddOptionFile(string file, enumOptionalFile ft)
		{
			DistFile f = AddCustomerFile(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),file));
			f.OptionalFile |= ft;
			f.Optional = false;
		}
		/// <summary>
		/// Keeps only entries whose CheckFileType is false for ft. If none match, the array is left
		/// untouched; if all match, files becomes an empty array, not null.
		/// </summary>
		public void DeleteFiles(enumOptionalFile ft)
		{
			if(files != null)
			{
				int tc = files.Length;
				int cnt = 0;
				int i;
				// First pass counts survivors so the new array is sized exactly; e.g. 5 entries
				// with 2 matching gives an array of 3.
				for(i=0;i<tc;i++)
				{
					if(!files[i].CheckFileType(ft))
					cnt++;
				}
				if(cnt<tc)
				{
					int n = 0;
					DistFile[] list = new DistFile[cnt];
					for(i=0;i<tc;i++)
					{
						if(!files[i].CheckFileType(ft))
						{
							list[n] = files[i];
							n++;
						}
					}
					files = list;
				}
			}
		}
		/// <summary>
		/// Removes only the first entry whose Filename equals sName exactly (case-sensitive).
		/// Removing the last remaining entry sets files to null.
		/// </summary>
		public void DelFile(string sName)
		{
			if(files!=null)
			{
				int tc = files.Length;
				for(int i=0; i < tc; i++) 
				{
					if(files[i].Filename == sName) 
					{
						if(tc==1) 
						{
							files = null;
							return;
						}
						DistFile[] List = new DistFile[tc - 1];
						// Entries before i keep their index and entries after it shift down one;
						// e.g. tc=4, i=1 copies indexes 0, 2, 3 into 0, 1, 2.
						for(int nn=0;nn<tc;nn++) 
						{
							if(nn < i) 
							{
								List[nn] = files[nn];
							}
							else if(nn > i) 
							{
								List[nn - 1] = files[nn];
							}
						}
						files = List;
						return;
					}
				}
			}
		}
		/// <summary>
		/// Same removal scheme as DelFile, matching child folders by Name.
		/// </summary>
		public void DelFolder(string sName)
		{
			int tc;
			int i;
			if(subFolders != null) 
			{
				tc = subFolders.Length;
				for(i=0; i<tc; i++) 
				{
					if(subFolders[i].Name == sName) 
					{
						if(tc == 1) 
						{
							subFolders = null;
							return;
						}
						DistFolder[] List = new DistFolder[tc - 1];
						for(int nn=0;nn<tc;nn++) 
						{
							if(nn<i) 
							{
								List[nn] = subFolders[nn];
							}
							else if(nn>i) 
							{
								List[nn-1] = subFolders[nn];
							}
						}
						subFolders = List;
						return;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Microsoft and Customer folders get fixed names; any other category keeps "Application".
		/// The new child points back to this folder as Parent.
		/// </summary>
		public DistFolder AddFolder(enumFolderCategory category)
        {
			int cnt;
			DistFolder newItem = new DistFolder(this, category);
			if(category == enumFolderCategory.Microsoft)
			{
				newItem.Name = "MicrosoftFiles";
			}
			else if(category == enumFolderCategory.Customer)
			{
				newItem.Name = "CustomerFiles";
			}
			if(subFolders==null)
			{
				cnt = 0;
				subFolders = new DistFolder[1];
			}
			else
			{
				cnt = subFolders.Length;
				DistFolder[] list = new DistFolder[cnt+1];
				for(int i=0;i<cnt;i++)
				{
					list[i] = subFolders[i];
				}
				subFolders = list;
			}
			subFolders[cnt] = newItem;
            return newItem;
		}
		/// <summary>
		/// Discards any existing entries and children before scanning, so manual additions are
		/// lost. Files get bare names and are required; each subdirectory becomes a child with this
		/// folder's Category and is filled recursively, depth first.
		/// </summary>
		public void FillApplicationFiles()
		{
			string[] pf = Directory.GetFiles(Folder);
			files = null;
			subFolders = null;
			if(pf!=null)
			{
				files = new DistFile[pf.Length];
				for(int i=0;i<pf.Length;i++)
				{
					files[i] = new DistFile();
					files[i].Folder = this;
					files[i].Filename = Path.GetFileName(pf[i]);
					files[i].Include = true;
					files[i].Optional = false;
					files[i].ComReg = false;
				}
			}
			string[] sf = Directory.GetDirectories(Folder);
			if(sf!=null)
			{
				subFolders = new DistFolder[sf.Length];
				for(int i=0;i<sf.Length;i++)
				{
					subFolders[i] = new DistFolder(this, Category);
					subFolders[i].Folder = sf[i];
					subFolders[i].Name = Path.GetFileName(sf[i]);
					subFolders[i].FillApplicationFiles();
				}
			}
		}
		/// <summary>
		/// When this folder has no files, the passed array itself becomes the storage, so later
		/// changes to that array show up here; otherwise both arrays are copied into a new one,
		/// existing entries first.
		/// </summary>
		public void AddFiles(DistFile[] fs)
		{
			if(fs!=null && fs.Length>0)
			{
				if(files == null)
					files = fs;
				else if(files.Length==0)
					files = fs;
				else
				{
					DistFile[] newList = new DistFile[files.Length + fs.Length];
					for(int i=0; i<files.Length; i++)
					{
						newList[i] = files[i];
					}
					for(int i=0; i<fs.Length; i++)
					{
						newList[i+files.Length] = fs[i];
					}
					files = newList;
				}
			}
		}
    }
}
