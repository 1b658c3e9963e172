/*
 * Reads phone-book information through the property lookups of SyncInfoParser and exposes record
 * counts, database id, exchange level, sync anchor type and call-list support as typed values.
 */
using System;
using System.IO;

namespace DraraVex.vFormats
{

	public class PhoneBookInfo : SyncInfoParser
	{

		public PhoneBookInfo(string logInfo):base(logInfo)
		{}

		public PhoneBookInfo(byte[] data)
			:base(data)
		{}

		public PhoneBookInfo(Stream sIn):base(sIn)
		{}

		public int TotalRecord
		{
			get { return GetIntProperty("Total-Records"); }
		}

		public int MaxRecords
		{
			get {return GetIntProperty("Maximum-Records");}
		}

		public int LastUsedIndex
		{
			get {return GetIntProperty("Last-Used-Index");}
		}

		public int FreeRecords
		{
			get {return GetIntProperty("Free-Records");}
		}

		public string DatabaseID
		{
			get {return GetStringProperty("DID");}
		}

		public int InfoExchangeLevel
		{
			get {return GetIntProperty("IEL");}
		}

		/// <summary>
		/// Level 1 and any level outside 1 to 4 return true. Level 2 needs an IEL above 1, level 3
		/// needs IEL 4 or 16, and level 4 needs an IEL above 4. For IEL 4, levels 2 and 3 are true
		/// and level 4 is false; for IEL 16, all four are true.
		/// </summary>
		public bool hasInfoExchangeLevel(int level)
		{
			int myLevel = this.InfoExchangeLevel;
			// An IEL of -1 returns false for every requested level.
			if (myLevel == -1)
			{
				return false;
			}

			switch (level)
			{
				case 1:
					return true;
				case 2:
					if (myLevel > 1)
						return true;
					else
						return false;
				case 3:
					if ( (myLevel == 4) || (myLevel == 16))
						return true;
					else
						return false;
				case 4:
					if (myLevel > 4)
						return true;
					else
						return false;
				default:
					return true;
			}
		}

		public bool hasHardDelete
		{
			get {return GetBoolProperty("HD"); }
		}

		public SYNC_ANCHOR_TYPE  SyncAnchorType
		{
			get
			{
				// The SAT value must match CC, TS or CT exactly; a missing or unmatched value
				// gives SAT_NONE.
				string s = GetStringProperty("SAT");
				if (s == null)
					return SYNC_ANCHOR_TYPE.SAT_NONE;

				if (s.CompareTo("CC") == 0)
					return SYNC_ANCHOR_TYPE.SAT_COUNTER;
				if (s.CompareTo("TS") == 0)
					return SYNC_ANCHOR_TYPE.SAT_TIMESTAMP;
				if (s.CompareTo("CT") == 0)
					return SYNC_ANCHOR_TYPE.SAT_BOTH;

				return SYNC_ANCHOR_TYPE.SAT_NONE;
			}
		}

		public bool hasMissedCallsList
		{
			get {return GetBoolProperty("MCL");}
		}

		public bool hasIncomingCallList
		{
			get {return GetBoolProperty("ICL");}
		}

		public bool hasOutgoingCallList
		{
			get {return GetBoolProperty("OCL");}
		}

	}
}
