/*
 * Builds the OBEX SetPath request packet, which carries a flags byte and a constants byte, both
 * zero by default, between the length field and the headers.
 */
using System;
using System.IO;


namespace DraraVex.OBEX
{
	public class OBEXSetPathCmd : OBEXCommand
	{
		byte m_Constants;
		byte m_Flags;

		public OBEXSetPathCmd()
			: base(OBEXOpCode.OBEX_SET_PATH)
		{
			this.m_Constants = 0;
			this.m_Flags = 0;
		}
		
		public byte Constants
		{
			get {return this.m_Constants;}
			set {this.m_Constants = value;}
		}

		public byte Flags
		{
			get {return this.m_Flags;}
			set {this.m_Flags = value;}
		}

		public override byte[] Marshal()
		{
			MemoryStream packet = new MemoryStream();

			// calculate the total packet length
			uint TotalLen = GetMarshaledLen();
			// The two fixed bytes are added to the total from GetMarshaledLen, and the sum is
			// written as a big-endian 16-bit length.
			TotalLen += 2; // to add the Flags and Constants

			packet.WriteByte(this.OpCode);
			packet.WriteByte( (byte)(TotalLen >> 8) ); // Hi Byte Length
			packet.WriteByte( (byte)(TotalLen) ); // Lo Byte Length

			// Flags must come before Constants in the packet.
			packet.WriteByte(this.Flags);
			packet.WriteByte(this.Constants);

			foreach (OBEXHeader aHeader in this.OBEXHeaders)
			{
				byte[] Header = aHeader.Marshal();
				packet.Write(Header, 0, Header.Length);
			}

			return packet.ToArray();
		}
	}
}
