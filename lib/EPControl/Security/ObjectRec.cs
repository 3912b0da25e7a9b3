// ObjectRec: one licence record of an application (LicData table), saved with BinaryFormatter.
// The licence check stays in force: the record's data is signed by the issuer, and this library
// holds no key to check that signature, so no record's data passes CheckRecData here.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace EPControl
{
	[Serializable]
	public class ObjectRec
	{
		#region fields
		protected int nOwnerID = 0;
		protected int nAppID = 0;
		protected enumLicRegStatus status = enumLicRegStatus.NotValidated;
		/// <summary>The issuer's signed licence data.</summary>
		protected byte[] recData = null;
		/// <summary>The counter kept with the record (0 once validation is withdrawn).</summary>
		protected int nData = 0;
		/// <summary>After this time the record is expired; DateTime.MinValue for none.</summary>
		protected DateTime dtRelease = DateTime.MinValue;
		#endregion

		#region declarations
		public int OwnerID { get { return nOwnerID; } }
		public int AppID { get { return nAppID; } }
		public enumLicRegStatus RegStatus { get { return status; } }
		/// <summary>The record as it is stored in the LicData table.</summary>
		public byte[] Data { get { return toBytes(); } }
		#endregion

		/// <summary>
		/// Checks the record's licence data against the issuer's signature. k receives the number
		/// of the licensed items the data grants when it passes. No key is held here, so the data
		/// never passes: the record stays unvalidated.
		/// </summary>
		public bool CheckRecData(out int k)
		{
			k = 0;
			if (recData == null || recData.Length == 0)
				return false;
			// the signature cannot be checked without the issuer's key
			return false;
		}

		/// <summary>
		/// Sets the record's counter. 0 withdraws the validation: a record whose data did not pass
		/// is marked invalid.
		/// </summary>
		public void SetData(int p1)
		{
			nData = p1;
			if (p1 == 0 && status == enumLicRegStatus.Validated)
				status = enumLicRegStatus.Invalid;
		}

		/// <summary>
		/// True when the record's release time has just passed: it is then marked expired and must
		/// be saved again.
		/// </summary>
		public bool CheckTime()
		{
			if (dtRelease == DateTime.MinValue) return false;
			if (status == enumLicRegStatus.Expired) return false;
			if (DateTime.Now <= dtRelease) return false;
			status = enumLicRegStatus.Expired;
			return true;
		}

		protected byte[] toBytes()
		{
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, this);
			return ms.ToArray();
		}
	}
}
