using System;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Defines a standard OBEX Header
	/// </summary>
	public class OBEXHeader
	{
		protected internal byte[] fData;
		protected internal byte fOBEXType; 
		internal OBEXHeader()
		{	
		}
		
		/// <summary>
		/// Initializes the OBEX Header with a type
		/// </summary>
		/// <param name="HeaderType">Defines the OBEX Header type <seealso cref="OBEXHeaderType" /></param>
		public OBEXHeader(OBEXHeaderType HeaderType)
		{
			this.fOBEXType = (byte)HeaderType;
			this.fData = null;		
		}

		/// <summary>
		/// Initializes the OBEX Header with data from another header
		/// </summary>
		/// <param name="Header"></param>
		public OBEXHeader(OBEXHeader Header)
		{
			this.fData = Header.fData;
			this.fOBEXType = Header.fOBEXType;
		}

		/// <summary>
		/// Returns the header data length
		/// </summary>
		public int DataLen 
		{
			get{ return fData==null ? 0 : fData.Length ;}
		}

		/// <summary>
		/// Returns the header data
		/// </summary>
		public virtual byte[] Data
		{
			get{ return fData;}
			set{fData = value;}
		}

		/// <summary>
		/// Returns the header type
		/// </summary>
		public virtual OBEXHeaderType	Type
		{
			get{return (OBEXHeaderType) fOBEXType;}
		}

		/// <summary>
		/// Unmarshalls the header data from raw data bytes
		/// </summary>
		/// <param name="DataBytes">Byte array from which header will be read</param>
		/// <param name="Offset">Offset in the data byte array from which the header starts</param>
		/// <returns>Number of bytes read from input bytes</returns>
		internal virtual int Parse(byte[] DataBytes,uint Offset)
		{
			byte HeaderBytesCount;
			if ((long)Offset >= DataBytes.Length)
				return -1;
			long Available = (long)DataBytes.Length - Offset;
			byte HeaderEncoding = (byte)(DataBytes[Offset] >> 6);
			ushort Length;
			switch(HeaderEncoding)
			{
				case 0x00:
				case 0x01:
				{
					if (Available<3)
						return -1;
					Length = BTUtils.MakeWord(DataBytes[Offset+1],DataBytes[Offset+2]);
					if (Length<3 || Available<Length)
						return -1;
					Length-=3;
					HeaderBytesCount = 3;
					break;
				}	
				case 0x02:
				{
					
					if (Available<2)
						return -1;
					Length = 1;
					HeaderBytesCount=1;
					break;					
				}
				default:
				{
					if (Available < 5)
						return -1;
					Length = 4;
					HeaderBytesCount=1;
					break;						
				}
			}
			fData = new byte[Length];
			fOBEXType = DataBytes[Offset];
			Array.Copy(DataBytes,Offset+HeaderBytesCount,fData,0,(int)Length);
			return HeaderBytesCount+Length;
		}

		/// <summary>
		/// Returns the size in bytes of the marshalled header 
		/// </summary>
		public virtual int	MarchalledSize
		{
			get
			{
				int FinalSize = 1;
				byte HeaderEncoding = (byte)(fOBEXType >> 6);
				if (HeaderEncoding == 0x00 | HeaderEncoding == 0x01)				
					FinalSize+=2;
				FinalSize += this.DataLen;
				return FinalSize;
			}
		}

		/// <summary>
		/// Marshall this instanse of OBEX Header into a sequence of bytes
		/// </summary>
		/// <returns>Marshalled data</returns>
		public virtual byte[] Marshal()
		{
			System.IO.MemoryStream Stream = new System.IO.MemoryStream();
			byte HeaderEncoding = (byte)(fOBEXType >> 6);
			Stream.WriteByte(fOBEXType);
			if (HeaderEncoding == 0x00 | HeaderEncoding == 0x01)
			{
				Stream.WriteByte((byte)((this.DataLen+3)>> 8));
				Stream.WriteByte((byte)((this.DataLen+3)));				
			}
			if (fData != null)
				Stream.Write(fData,0,this.DataLen);
			return Stream.ToArray();
		}
		
		/// <summary>
		/// Unmarshalls a string data UTF16 encoded 
		/// </summary>
		protected virtual string Utf16Text
		{
			get
			{
				if (fData == null)
				{
					return null;
				}
				string sRet = BTUtils.ByteArrayToStringUTF16(fData);
				if (sRet.EndsWith("\0", StringComparison.Ordinal))
				{
					return sRet.Substring(0,sRet.Length-1);
				}
				else
					return sRet;
			}
			set
			{
				byte [] strBytes = BTUtils.StrToByteArrayUTF16(value);
				fData = new byte[strBytes.Length+2];
				strBytes.CopyTo(fData,0);
			}
		}

		/// <summary>
		/// Unmarshalls unsigned 4 byte integer headers 
		/// </summary>
		protected virtual uint UnsignedValue
		{
			get
			{
				return ((uint)(IntValue));
			}

			set
			{
				IntValue = (int)value;
			}
		}

		/// <summary>
		/// Unmarshalls signed 4 byte integer headers 
		/// </summary>
		protected virtual int IntValue
		{
			get
			{
				if (fData == null)
				{
					return 0;
				}
				else
					return BTUtils.UnmarshalInt(fData);
			}
			set
			{
				fData = new byte[4];
				BTUtils.MarshalInt(fData,0,value,4);     
			}
		}

		/// <summary>
		/// Unmarshalls an ASCII header, with no terminating zero
		/// </summary>
		protected virtual string AsciiText
		{
			
			get
			{
				if (fData == null)
				{
					return null;
				}
				return BTUtils.ByteArrayToString(fData);
			}  
			set
			{     
				fData = BTUtils.StrToByteArray(value);
			}
		}

		/// <summary>
		/// Unmarshalls an ASCIIZ header
		/// </summary>
		protected virtual string NullTerminatedAsciiText
		{
			get
			{
				if (fData == null)
				{
					return null;
				}
				string sRet = BTUtils.ByteArrayToString(fData);
				if (sRet.EndsWith("\0", StringComparison.Ordinal))
				{
					return sRet.Substring(0,sRet.Length-1);
				}
				return sRet;
			}
			set
			{
				byte[] strBytes = BTUtils.StrToByteArray(value);
				fData = new byte[strBytes.Length+1];
				strBytes.CopyTo(fData,0);
			}
		}
	}
}
