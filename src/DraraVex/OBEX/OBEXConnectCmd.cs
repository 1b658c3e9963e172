/*
 * Builds the OBEX Connect request packet: opcode, two-byte length, then version, flags and maximum
 * packet length, followed by each header's marshaled bytes.
 */
using System;
using System.IO;

namespace DraraVex.OBEX
{

	public class OBEXConnectCmd : OBEXCommand
	{
		public const int OBEX_VERSION = 0x10;
		public const int OBEX_CONNECT_FLAGS = 0x00;
		public const int OBEX_PACK_LEN = 0x800; // 2048

		byte m_OBEXVersion;
		byte m_OBEXFlags;
		UInt16 m_MaxPackLen;
		
		public OBEXConnectCmd()
			: base(OBEXOpCode.OBEX_CONNECT)
		{
			this.m_OBEXVersion = OBEX_VERSION;
			this.m_OBEXFlags = OBEX_CONNECT_FLAGS;
			this.m_MaxPackLen = OBEX_PACK_LEN;
		}
		
		public byte OBEXVersion
		{
			get { return this.m_OBEXVersion; }
			set {this.m_OBEXVersion = value;}
		}

		public byte OBEXFlags
		{
			get { return this.m_OBEXFlags; }
			set {this.m_OBEXFlags = value;}
		}

		public UInt16 MaxOBEXPack
		{
			get { return this.m_MaxPackLen; }
			set {this.m_MaxPackLen = value;}
		}

		public override byte[] Marshal()
		{
			MemoryStream packet = new MemoryStream();

			// calculate the total packet length
			uint TotalLen = GetMarshaledLen();
			// The four fixed Connect fields are added to the length from GetMarshaledLen. Only the
			// low 16 bits of the sum are written, high byte first.
			TotalLen += 4; // to add the version, flags, and pack len

			packet.WriteByte(this.OpCode);
			packet.WriteByte( (byte)(TotalLen >> 8) ); // Hi Byte Length
			packet.WriteByte( (byte)(TotalLen) ); // Lo Byte Length

			packet.WriteByte( OBEXVersion);
			packet.WriteByte( OBEXFlags);
			// The maximum packet length is written big-endian: the default 0x800 goes out as 0x08,
			// then 0x00.
			packet.WriteByte( (byte)( MaxOBEXPack >> 8 ) ); // Hi Byte Maximum Pack
			packet.WriteByte( (byte) MaxOBEXPack ); // Lo Byte Maximum Pack

			foreach (OBEXHeader aHeader in this.OBEXHeaders)
			{
				byte[] Header = aHeader.Marshal();
				packet.Write(Header, 0, Header.Length);
			}

			return packet.ToArray();
		}
	}

}
