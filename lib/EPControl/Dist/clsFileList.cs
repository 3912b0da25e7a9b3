// clsFileList, IFileDistribute: a list of file properties (the value of a file-list property),
// and an object holding files of its own that distribution copies and renames.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace EPControl
{
	/// <summary>A list of file values; each entry is a clsProperty naming one file.</summary>
	[Serializable]
	public class clsFileList : ICloneable
	{
		protected ArrayList files = new ArrayList();

		public clsFileList()
		{
		}

		public int Count
		{
			get { return files.Count; }
		}
		/// <summary>Entry x; null out of range.</summary>
		public clsProperty this[int x]
		{
			get { return (x >= 0 && x < files.Count) ? (clsProperty)files[x] : null; }
		}
		public void Add(clsProperty file)
		{
			files.Add(file);
		}
		public void RemoveAt(int x)
		{
			if (x >= 0 && x < files.Count) files.RemoveAt(x);
		}

		/// <summary>A copy whose entries are copies.</summary>
		public object Clone()
		{
			clsFileList l = new clsFileList();
			foreach (clsProperty p in files)
				l.files.Add(p == null ? null : p.Clone2());
			return l;
		}

		public override string ToString()
		{
			return files.Count.ToString() + " file(s)";
		}
	}

	/// <summary>An object whose values name files that distribution copies with the application.</summary>
	public interface IFileDistribute
	{
		/// <summary>The files: key as the owner knows it, value the file name; null when there are none.</summary>
		ListDictionary GetFiles();
		/// <summary>Stores the new file name (entry.Value) of the entry with key entry.Key.</summary>
		void SetFile(DictionaryEntry entry, string sFolder1);
		/// <summary>The object the files belong to (shown when the user is asked about them).</summary>
		object FileOwner();
	}
}
