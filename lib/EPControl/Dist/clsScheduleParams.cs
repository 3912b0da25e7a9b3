// clsScheduleParams, enumSchedule, clsFTPParams, clsPOPParams: when delta releases are fetched,
// and the FTP server or POP3 mailbox they are fetched from.
using System;

namespace EPControl
{
	/// <summary>How often delta releases are looked for.</summary>
	public enum enumSchedule
	{
		/// <summary>Every five minutes (the dialog's "by hour" choice).</summary>
		every5Minites = 0,
		BYHOUR = 0,
		/// <summary>Once a day at byHour:byMinute.</summary>
		everyDay = 1,
		BYDAY = 1
	}

	[Serializable]
	public class clsScheduleParams
	{
		public enumSchedule nSchedule = enumSchedule.everyDay;
		/// <summary>Hour of the daily look (0-23).</summary>
		public byte byHour = 0;
		/// <summary>Minute of the daily look (0-59).</summary>
		public byte byMinute = 0;
		/// <summary>Whether the receiver starts with the program.</summary>
		public bool bStart = false;
	}

	[Serializable]
	public class clsFTPParams
	{
		public string Host = "";
		public string User = "";
		public string Pass = "";
		/// <summary>Timeout in seconds.</summary>
		public int Timeout = 60;

		/// <summary>Whether enough is given to connect: a host and a user.</summary>
		public bool DataOK
		{
			get { return Host != null && Host.Trim().Length > 0 && User != null && User.Trim().Length > 0 && Timeout > 0; }
		}
	}

	[Serializable]
	public class clsPOPParams
	{
		/// <summary>The POP3 server (host, or host:port).</summary>
		public string POP = "";
		public string Account = "";
		public string Pass = "";
		/// <summary>Timeout in seconds.</summary>
		public int Timeout = 60;

		/// <summary>Whether enough is given to connect: a server and an account.</summary>
		public bool DataOK
		{
			get { return POP != null && POP.Trim().Length > 0 && Account != null && Account.Trim().Length > 0 && Timeout > 0; }
		}
	}
}
