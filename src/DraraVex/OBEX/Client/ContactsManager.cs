using System;
using DraraVex.vFormats;
namespace DraraVex.OBEX.Client
{
	/// <summary>
	/// Retrieves contacts and change logs from a phone.
	/// </summary>
	public class ContactsManager
	{
		private PhoneBookInfo phbinfo;
		private OBEXSyncClient sclient;

		internal ContactsManager(PhoneBookInfo pbInfo, OBEXSyncClient syncChannel)
		{
			phbinfo=pbInfo;
			sclient=syncChannel;
		}

		/// <summary>
		/// Gets the CC Value of the contacts db
		/// </summary>
		public int GetCCValue()
		{
			// The log content is parsed as a decimal integer after trimming; int.Parse throws on
			// empty or non-numeric content.
			byte [] ccVal=sclient.GetObject("telecom/pb/luid/cc.log");
			string s=BTUtils.ByteArrayToString(ccVal);
			s =s.Trim();
			return int.Parse(s);
		}

		/// <summary>
		/// Gets the change log
		/// </summary>
		public byte [] GetChangeLogData()
		{
			string ChangeLogName=CalculateChangeLogName();
			return sclient.GetObject(ChangeLogName);
		}

		/// <summary>
		/// Gets the name of the change log
		/// </summary>
		private string CalculateChangeLogName()
		{
			SYNC_ANCHOR_TYPE at = phbinfo.SyncAnchorType;
			switch(at)
			{
				case SYNC_ANCHOR_TYPE.SAT_COUNTER:
				case SYNC_ANCHOR_TYPE.SAT_BOTH:
					return GetChangeLogNameForCCValue();
				case SYNC_ANCHOR_TYPE.SAT_TIMESTAMP:
					return GetChangeLogTimeStampName();
			}
			// An anchor type not handled above gives an empty name, which is still passed on to
			// GetObject.
			return "";
		}

		private string GetChangeLogNameForCCValue()
		{
			byte [] ccVal=sclient.GetObject("telecom/pb/luid/cc.log");
			string s=BTUtils.ByteArrayToString(ccVal);
			s =s.Trim();
			s +=".log";
			// With a log that reads " 42 " the name becomes "telecom/pb/luid/42.log".
			return "telecom/pb/luid/"+s;
		}

		private string GetChangeLogTimeStampName()
		{
			string ret="telecom/pb/luid/";
			// Uses the local clock at call time, so the name depends on when it is called.
			DateTime curdate=DateTime.Now;
			ret+=BTUtils.GetUTC(curdate);
			ret+=".log";
			return ret;
		}

		/// <summary>
		/// Retrieves all the contacts from the phone
		/// </summary>
		public byte [] GetAllContacts()
		{
			return sclient.GetObject("telecom/pb.vcf");
		}

		/// <summary>
		/// Gets a change log named &lt;ccValue&gt;.log 
		/// </summary>
		public byte [] GetChangeLogData(int ccValue)
		{
			string ChangeLogName="telecom/pb/luid/"+ccValue+".log";
			return sclient.GetObject(ChangeLogName);
		}
	}
}
