/*
 * Exposes fields of parsed device-information text as properties. The constructors hand text,
 * bytes or a stream to SyncInfoParser, and each getter looks up one fixed key, returning null when
 * that key was absent.
 */
using System;
using System.IO;

namespace DraraVex.vFormats
{
	public class SyncDeviceInfo : SyncInfoParser
	{

		public SyncDeviceInfo(string logInfo) : base(logInfo)
		{
		}

		public SyncDeviceInfo(byte[] data) : base(data)
		{
		}
		
		public SyncDeviceInfo(Stream sIn) : base(sIn)
		{
		}
		/// <summary>
		/// Values come back exactly as stored, that is, everything after the first colon on the
		/// line, including any leading spaces.
		/// </summary>
		public string Manufacturer
		{
			get { return GetStringProperty("MANU");  }
		}

		public string Model
		{
			get { return GetStringProperty("MOD"); }
		}

		public string SoftwareVersion
		{
			get { return GetStringProperty("SW-VERSION"); }
		}
		public string SerialNumber
		{
			get { return GetStringProperty("SN"); }
		}
		public string PhoneBookTxType
		{
			get { return GetStringProperty("PB-TYPE-TX"); }
		}
		public string PhoneBookRxType
		{
			get { return GetStringProperty("PB-TYPE-RX"); }
		}
		public string CalendarTxType
		{
			get { return GetStringProperty("CAL-TYPE-TX"); }
		}
		public string CalendarRxType
		{
			get { return GetStringProperty("CAL-TYPE-RX"); }
		}
		public string MessagesTxType
		{
			get { return GetStringProperty("MSG-TYPE-TX"); }
		}
		public string MessagesRxType
		{
			get { return GetStringProperty("MSG-TYPE-RX"); }
		}
		public string NotesTxType
		{
			get { return GetStringProperty("NOTE-TYPE-TX"); }
		}
		public string NotesRxType
		{
			get { return GetStringProperty("NOTE-TYPE-RX"); }
		}
		public string MelodyTxType
		{
			get { return GetStringProperty("X-ERI-MELODY-TYPE-TX"); }
		}
		public string MelodyRxType
		{
			get { return GetStringProperty("X-ERI-MELODY-TYPE-RX"); }
		}
		public string GetIRMCVersion
		{
			get { return GetStringProperty("IRMC-VERSION"); }
		}

		/// <summary>
		/// This is false when the key is missing or its value is exactly "NONE", compared
		/// case-sensitively. Any other value, even an empty one, counts as access.
		/// </summary>
		public bool HasPhoneBookReadAccess
		{
			get {	
				string type = PhoneBookTxType;
				if (type == null || (type.CompareTo("NONE") == 0))
					return false;
				else
					return true;
			}
			
		}
		/// <summary>
		/// The same rule as read access, applied to the receive-type field.
		/// </summary>
		public bool HasPhoneBookWriteAccess
		{
			get
			{
				string type = PhoneBookRxType;
				if (type == null || (type.CompareTo("NONE") == 0))
					return false;
				else
					return true;
			}
		}

	}
}
