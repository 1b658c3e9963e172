/*
 * Gives each standard OBEX header a class that fixes its header type and reads or writes the
 * payload through an OBEXHeader encoding: UTF-16 text, null-terminated ASCII, a 4-byte signed or
 * unsigned number, or raw bytes. OBEXTarget turns a Guid into network byte order, OBEXAppParams
 * splits its payload into tag-length-value entries read by TLVData, and the two time headers
 * convert DateTime values to seconds since 1970 or to compact ISO text.
 */
using System;
using System.Collections;
namespace DraraVex.OBEX.Headers
{
	/// <summary>
	/// OBEX Name
	/// </summary>
	public class OBEXName:OBEXHeader
	{
		public OBEXName():base(OBEXHeaderType.OBEX_NAME)
		{}
		public OBEXName(string NameValue):base(OBEXHeaderType.OBEX_NAME)
		{
			Name = NameValue;
		}
		public string Name{
			get{return base.Utf16Text;}
			set{base.Utf16Text = value;}
		}
	}

	/// <summary>
	/// OBEX Target
	/// </summary>
	public class OBEXTarget:OBEXHeader
	{
		public OBEXTarget():base(OBEXHeaderType.OBEX_TARGET)
		{}
		public OBEXTarget(Guid aServiceID):base(OBEXHeaderType.OBEX_TARGET)
		{
			// The target is held in network order, as it goes on the wire; ServiceID reads it
			// back the same way.
			ServiceID = aServiceID;
		}
		public OBEXTarget(string TargetName):base(OBEXHeaderType.OBEX_TARGET)
		{
			fData = BTUtils.StrToByteArray(TargetName);
		}
		public Guid ServiceID{
			// The clone keeps the in-place swap from changing the stored payload; the Guid
			// constructor throws unless the payload is exactly 16 bytes.
			get{return new Guid(NetworkOrder((byte[])fData.Clone()));}
			// For the serial-port UUID 00001101-..., ToByteArray begins 01 11 00 00; after the
			// swap it begins 00 00 11 01, as the text form reads.
			set{fData = NetworkOrder(value.ToByteArray());}
		}
		/// <summary>
		/// Turns round the first three fields of a UUID's 16 bytes, which Guid keeps
		/// least significant byte first, so they go from one order to the other.
		/// </summary>
		private static byte[] NetworkOrder(byte[] Uuid)
		{
			// Reversing the same three ranges again restores them, so one method serves both
			// directions.
			Array.Reverse(Uuid, 0, 4);
			Array.Reverse(Uuid, 4, 2);
			Array.Reverse(Uuid, 6, 2);
			return Uuid;
		}
	}
	/// <summary>
	/// OBEX Type
	/// </summary>
	public class OBEXType:OBEXHeader
	{
		public OBEXType():base(OBEXHeaderType.OBEX_TYPE)
		{}
		public OBEXType(string Mime):base(OBEXHeaderType.OBEX_TYPE)
		{
			MimeType = Mime;
		}
		public string MimeType{
			get{return base.NullTerminatedAsciiText;}
			set{base.NullTerminatedAsciiText = value;}
		}
	}
	/// <summary>
	/// OBEX Body Header
	/// </summary>
	public class OBEXBody:OBEXHeader
	{
		public OBEXBody():base(OBEXHeaderType.OBEX_BODY)
		{}
		public OBEXBody(byte[] data):base(OBEXHeaderType.OBEX_BODY)
		{
			// Stores the caller's array itself, so later changes to it show in the header's
			// payload.
			fData = data;
		}
		public OBEXBody(byte[] data,UInt32 Offset,UInt32 Len):base(OBEXHeaderType.OBEX_BODY)
		{
			// Array.Copy throws if Offset plus Len runs past the end of data.
			fData = new byte[Len];
			Array.Copy(data,Offset,fData,0,Len);
		}
		/// <summary>
		/// IsEnd is not read; this constructor always makes an end-of-body header with no payload
		/// set.
		/// </summary>
		public OBEXBody(bool IsEnd):base(OBEXHeaderType.OBEX_END_OF_BODY)
		{
		}
		public string GetAsText()
		{
			return BTUtils.ByteArrayToStringUTF8(fData);
		}
	}
	/// <summary>
	/// OBEX End Body Header
	/// </summary>
	public class OBEXEndBody:OBEXBody
	{
		public OBEXEndBody(byte[] data,UInt32 Offset,UInt32 Len):base(data,Offset,Len)
		{
			// The base constructor set the body type; the type byte is overwritten after the copy
			// so the header goes out as end-of-body.
			fOBEXType = (byte)OBEXHeaderType.OBEX_END_OF_BODY;
		}
		public OBEXEndBody():base(true)
		{}
	}
	/// <summary>
	/// OBEX Connection ID
	/// </summary>
	public class OBEXConnectionID:OBEXHeader
	{
		public OBEXConnectionID():base(OBEXHeaderType.OBEX_CONNECTION_ID)
		{}
		public OBEXConnectionID(Int32 theID):base(OBEXHeaderType.OBEX_CONNECTION_ID)
		{
			ConnectionID = theID;
		}
		public Int32 ConnectionID{
			get{return base.IntValue;}
			set{base.IntValue = value;}
		}
	}
	/// <summary>
	/// OBEX Length
	/// </summary>
	public class OBEXLength:OBEXHeader
	{
		public OBEXLength():base(OBEXHeaderType.OBEX_LENGTH)
		{}
		public OBEXLength(Int32 nVal):base(OBEXHeaderType.OBEX_LENGTH)
		{
			this.IntValue = nVal;
		}
		public Int32 Len{
			get{return base.IntValue;}
			set{base.IntValue = value;}
		}
	}
	/// <summary>
	/// OBEX Application Parameters
	/// </summary>
	public class OBEXAppParams:OBEXHeader
	{
		internal OBEXAppParams(OBEXHeaderType type):base(type){
		}
		public OBEXAppParams():base(OBEXHeaderType.OBEX_APP_PARAMS){
		}
		public TLVData[] Paramters{
			get{
				// An empty or missing payload gives null, not an empty array.
				if (fData == null || fData.Length == 0)
					return null;
				ArrayList res = new ArrayList();
				int offset = 0;
				TLVData theTlv;
				// Each entry moves offset forward by its two-byte prefix plus its data, and
				// UpdateFromBytes clamps short entries, so the loop always ends.
				while (offset < fData.Length){
					theTlv = new TLVData();
					offset += theTlv.UpdateFromBytes(fData,offset);
					res.Add(theTlv);
				}
				return (TLVData[])res.ToArray(typeof(TLVData));
			}
			set{
				byte[] buf;
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				// A null value throws here, since foreach needs an array.
				foreach(TLVData theTlv in value){
					buf = theTlv.Marshal();
					stream.Write(buf,0,buf.Length);
				}
				fData = stream.ToArray();
			}
		}
	}

	public class TLVData
	{
		byte[] mData;
		public byte Tag{
			get{return tag;}
			set{tag  = value;}
		}
		public byte[] Data{
			get{return mData;}
			set{mData = value;}
		}
		byte tag;
		public virtual byte[] Marshal()
		{
			int nLen=2;//len + code
			if (mData != null)
				nLen += mData.Length;
			byte[] buff = new byte[nLen];
			buff[0] = tag;
			// The length byte counts only the data, not the tag or itself: three data bytes give
			// tag, 3, then the data; over 255 data bytes only the low 8 bits of the count are
			// kept.
			buff[1] = (byte)(nLen-2);
			if (mData != null)
				Array.Copy(mData,0,buff,2,mData.Length);
			return buff;
		}

		public virtual int UpdateFromBytes(byte[] data, int offset)
		{
			tag = data[offset];
			int available = data.Length - offset - 2;
			// The declared length is clamped to the bytes left: with a 6-byte array, offset 2 and
			// a declared length of 10, two bytes remain, so len is 2 and 4 is returned; a lone
			// trailing tag byte gives len 0 and returns 2.
			int len = available > 0 ? Math.Min((int)data[offset+1], available) : 0;
			mData = null;
			if (len > 0){
				mData = new byte[len];
				Array.Copy(data,offset+2,mData,0,len);
			}
			return 2 + len ;
		}
	}

		/// <summary>
		/// OBEX Time - 4 bytes
		/// </summary>
	public class OBEXTime:OBEXHeader
	{
		public OBEXTime():base(OBEXHeaderType.OBEX_TIME){
		}
		public OBEXTime(DateTime TimeStamp):base(OBEXHeaderType.OBEX_TIME)
		{
			DateTimeValue = TimeStamp;
		}
		public OBEXTime(UInt32 TimeStamp):base(OBEXHeaderType.OBEX_TIME)
		{
			IntegerValue = TimeStamp;
		}
		public DateTime DateTimeValue{
			get{UInt32 nSeconds;
				Int64 nTicks;
				// Seconds since 1970-01-01, with no time zone conversion.
				DateTime Epoch = new DateTime(1970,1,1);
				nSeconds = base.UnsignedValue;
                // The multiplication is done in 64 bits; 86400 seconds gives midnight one day
                // after the epoch.
                nTicks = (Int64)nSeconds * TimeSpan.TicksPerSecond;				
                Epoch = Epoch.Add(new TimeSpan(nTicks));
				return Epoch;
			}
			set{
				UInt32 nSeconds;
				DateTime Epoch = new DateTime(1970,1,1);
				// The cast drops fractions of a second, so 90.7 seconds after the epoch is stored
				// as 90.
				nSeconds =(UInt32)(value.Subtract(Epoch).TotalSeconds);
				base.UnsignedValue = nSeconds;
			}
		}
		public	UInt32 IntegerValue{
			get{return base.UnsignedValue;}
			set{base.UnsignedValue = value;}
		}
	}
	
	/// <summary>
	/// OBEX ISO8601 Time
	/// </summary>
	public class OBEXTimeISO: OBEXHeader
	{
		public OBEXTimeISO():base(OBEXHeaderType.OBEX_TIME_ISO)
		{}
		public OBEXTimeISO(DateTime TimeStamp,bool UseUTC):base(OBEXHeaderType.OBEX_TIME_ISO)
		{
			SetDateTime(TimeStamp,UseUTC);
		}
		public DateTime GetDateTime(bool UseUTC)
		{
			string s = NullTerminatedAsciiText;
			DateTime res = OBEXFileUtils.OBEXTimeStringToDateTime(s);
			// ToUniversalTime shifts the parsed value according to the Kind that OBEXFileUtils
			// gives it.
			if (!UseUTC)
				return res;
			else
				return res.ToUniversalTime();
		}
		public void SetDateTime(DateTime TimeStamp, bool UseUTC)
		{
			// The text is yyyyMMddHHmmss. With UseUTC a T goes in after the eight date digits and
			// Z is appended, giving yyyyMMddTHHmmssZ. TimeStamp itself is not converted, so the
			// digits are whatever clock it holds.
			string s = TimeStamp.ToString("yyyyMMddHHmmss");
			if (UseUTC){
				s = s.Insert(8,"T");
				s += "Z";
			}
			AsciiText = s;
		}
	}
	
	/// <summary>
	/// OBEX Description
	/// </summary>
	public class OBEXDescription:OBEXHeader
	{
		public OBEXDescription():base(OBEXHeaderType.OBEX_DESCRIPTION)
		{
		}
		public OBEXDescription(string Text):base(OBEXHeaderType.OBEX_DESCRIPTION)
		{
			Description = Text;
		}
		public string Description{
			get{return Utf16Text;}
			set{Utf16Text = value;}
		}
	}
	/// <summary>
	/// OBEX Auth Chalange
	/// </summary>
	public class OBEXAuthChalange:OBEXAppParams
	{
		/// <summary>
		/// Reuses the tag-length-value handling of OBEXAppParams under the authentication challenge
		/// header type.
		/// </summary>
		public OBEXAuthChalange():base(OBEXHeaderType.OBEX_AUTH_CHALANGE)
		{
		}
	}
}
