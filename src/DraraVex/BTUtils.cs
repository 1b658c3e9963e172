using System;
using System.Text;

namespace DraraVex
{
	/// <summary>
	/// Summary description for BTUtils.
	/// </summary>
	public class BTUtils
	{
		/// <summary>
		/// Converts a string to a byte array using ASCII encoding
		/// </summary>
		/// <param name="str">The string to convert</param>
		/// <returns>An ASCII encoded byte array</returns>
		public static byte[] StrToByteArray(string str)
		{
			ASCIIEncoding encoding=new System.Text.ASCIIEncoding();
			return encoding.GetBytes(str);
		}

        /// <summary>
        /// Converts a string to a byte array using UTF16 encoding
        /// </summary>
        /// <param name="str">The string to convert</param>
        /// <returns>An UTF16 encoded byte array</returns>
        public static byte[] StrToByteArrayUTF16(string str)
        {
            // The bytes are big-endian UTF-16, two per character, most significant byte first,
            // with no byte order mark.
            return System.Text.Encoding.BigEndianUnicode.GetBytes(str);
        }


        /// <summary>
        /// Converts a string to a byte array using UTF8 encoding
        /// </summary>
        /// <param name="str">The string to convert</param>
        /// <returns>An UTF8 encoded byte array</returns>
        public static byte[] StrToByteArrayUTF8(string str)
        {
            UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Converts a byte baray to a sting using ASCII encoding
        /// </summary>
        /// <param name="dBytes">The byte array to convert to a string</param>
        /// <returns>The decoded ASCII string</returns>
		public static string ByteArrayToString(byte[] dBytes)
		{
			ASCIIEncoding encoding=new System.Text.ASCIIEncoding();
			return encoding.GetString(dBytes);
		}

        /// <summary>
        /// Converts a byte baray to a sting using UTF16 encoding
        /// </summary>
        /// <param name="dBytes">The byte array to convert to a string</param>
        /// <returns>The decoded UTF16 string</returns>
        public static string ByteArrayToStringUTF16(byte[] dBytes)
        {
            // Reads big-endian UTF-16, so the input must have an even length to decode cleanly.
            return System.Text.Encoding.BigEndianUnicode.GetString(dBytes);
        }


        /// <summary>
        /// Converts a byte baray to a sting using UTF8 encoding
        /// </summary>
        /// <param name="dBytes">The byte array to convert to a string</param>
        /// <returns>The decoded UTF8 string</returns>
        public static string ByteArrayToStringUTF8(byte[] dBytes)
        {
            UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(dBytes);
        }

        /// <summary>
        /// Strips the CRLF from the string
        /// </summary>
        /// <param name="str">input string</param>
        /// <returns>processed string</returns>
		public static string Strip(string str)
		{
			char[] trimmers = {'\r','\n'};
			string ret;
			// Trim already removes CR and LF from both ends, so the TrimEnd that follows changes
			// nothing.
			ret=str.Trim(trimmers);
			ret=ret.TrimEnd(trimmers);
			return ret;
		}

        /// <summary>
        /// Makes a word out of two bytes
        /// </summary>
        /// <param name="hi">msb</param>
        /// <param name="lo">lsb</param>
        /// <returns>output word</returns>
		public static ushort MakeWord(byte hi, byte lo)
		{
			// For example hi 0x12 and lo 0x34 give 0x1234.
			return (ushort)((hi << 8) | lo);
		}

        /// <summary>
        /// Converts a long int to an array of bytes.
        /// </summary>
        /// <param name="Bytes">Array of bytes to serialize and store the long in</param>
        /// <param name="offset">Offset to start serializing in the array</param>
        /// <param name="Value">The value to serialize</param>
        /// <param name="Len">The length to serialize in bytes</param>
		public static void MarshalInt(byte[] Bytes,int offset,ulong Value,int Len)
		{
			// Writes the low Len bytes of Value most significant first; Value 0x0102 with Len 2
			// stores 01 02.
			for (int i=0;i < Len; i++) 
			{
				// The shift is constant and Value moves left each pass, so each byte comes out in
				// turn from the top of the Len-byte window.
				Bytes[i+offset]= (byte)(Value >> ((Len-1) << 3));
				Value <<= 8;
			}
		}

        /// <summary>
        /// Converts an int to an array of bytes.
        /// </summary>
        /// <param name="Bytes">Array of bytes to serialize and store the int in</param>
        /// <param name="offset">Offset to start serializing in the array</param>
        /// <param name="Value">The value to serialize</param>
        /// <param name="Len">The length to serialize in bytes</param>
		public static void MarshalInt(byte[] Bytes,int offset,int Value,int Len)
		{
			for (int i=0;i < Len; i++) 
			{
				// An int shift count is masked to five bits, so Len above 4 shifts the wrong
				// amount.
				Bytes[i+offset]= (byte)(Value >> ((Len-1) << 3));
				Value <<= 8;
			}
		}



		/// <summary>
		/// Converts an array of bytes to an int.
		/// </summary>
		/// <param name="Bytes">Array of at most 4 bytes holding the int</param>
		/// <returns>The int value, or -1 if the array is too long</returns>
        public static int UnmarshalInt(byte[] Bytes)
        {
            // Up to four bytes fit in an int; longer input returns -1, a value that can also come
            // from four 0xFF bytes.
            if (Bytes.Length > 4)
            {
                return -1;
            }
            return (int)UnmarshalLong(Bytes, 0, Bytes.Length);
        }


        /// <summary>
        /// Converts an array of bytes to a long.
        /// </summary>
        /// <param name="Bytes">Array of bytes holding the long</param>
        /// <param name="offset">Offset to start reading in the array</param>
        /// <param name="Len">The length to read in bytes</param>
		public static ulong UnmarshalLong(byte[] Bytes,int offset,int Len)
		{
			ulong ret = 0;
			// Reads Len bytes big-endian: 01 02 gives 0x0102. Only the last eight bytes survive
			// when Len is above 8.
			for (int i=0;i < Len; i++) 
			{
				ret |=Bytes[i+offset];
				// The shift is skipped after the last byte so the final byte lands in the low
				// eight bits.
				if ((i+1) < Len)
				{
					ret <<= 8;

				}
			}
			return ret;
		}


        /// <summary>
        /// Converts an array of byes to a hex dump
        /// </summary>
        /// <param name="data">array of bytes</param>
        /// <returns>string of the hex dump of the bytes of the array</returns>
		public static string HexDump(byte[] data)
		{
			char[] hexmap = new char[] {'0','1','2','3','4','5','6','7','8',
                                       '9','A','B','C','D','E','F' };

			// Two hex digits per byte, upper case and with no separators: 0x1F gives "1F".
			char[] retc = new char[data.Length*2];

			for(int i=0; i < data.Length;i++)
			{
				retc[i*2]=hexmap[(data[i] >> 4) & 0x0f  ];
				retc[(i*2)+1]=hexmap[(data[i] & 0x0f )  ];
			}

			return new string(retc);
		}

        /// <summary>
        /// Returns a date+time to UTC format
        /// </summary>
        /// <param name="dts">The date + time to convert to the UTC format</param>
        /// <returns>the reslting UTC format string</returns>
		public static string GetUTC(DateTime dts)
		{
			// A local (or unspecified) time is converted to UTC before the Z is appended.
			dts=dts.ToUniversalTime();
			string fmt=dts.ToString("yyyyMMdd");
			fmt+="T";
			fmt+=dts.ToString("HHmmss");
			fmt+="Z";
			return fmt;
		}

        /// <summary>
        /// Returns a date from a UTC format string
        /// </summary>
        /// <param name="TimeString">The UTC time string</param>
        /// <returns>The resulting date structure</returns>
		public static DateTime GetDate(string TimeString)
		{
			// Drops the trailing Z, so the input must be yyyyMMddTHHmmssZ; a string without the T
			// fails at tmparr[1].
			TimeString = TimeString.Remove(TimeString.Length-1,  1);
			string[] tmparr = TimeString.Split(new char[]{'T'});
			ushort year = Convert.ToUInt16(tmparr[0].Substring(0,4));
			byte month = Convert.ToByte(tmparr[0].Substring(4,2));
			byte day = Convert.ToByte(tmparr[0].Substring(6,2));

			byte hora = Convert.ToByte(tmparr[1].Substring(0,2));
			byte minutos = Convert.ToByte(tmparr[1].Substring(2,2));
			byte segundo = Convert.ToByte(tmparr[1].Substring(4,2));
			DateTime d;
			d = new DateTime(year,month,day,hora,minutos,segundo);
			// The parsed value has kind Unspecified, so ToLocalTime treats it as UTC and shifts it
			// to the local zone.
			return d.ToLocalTime();

		}
	}
}
