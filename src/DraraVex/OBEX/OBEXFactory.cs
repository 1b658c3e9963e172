using System;
using DraraVex.OBEX.BIP;
using DraraVex.OBEX.Headers;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Builds commands, responses and headers from the bytes read off the wire.
	/// </summary>
	public class OBEXFactory
	{
		/// <summary>
		/// Reads a request packet.
		/// </summary>
		/// <param name="packet">The whole packet, opcode and length included</param>
		/// <returns>An OBEXConnectCmd, an OBEXSetPathCmd or an OBEXCommand with its headers;
		/// null for no packet</returns>
		public static OBEXCommand GetCommand(byte[] packet)
		{
			if (packet == null)
				return null;
			OBEXCommand cmd;
			uint offset = 3;
			switch ((OBEXOpCode)packet[0])
			{
				case OBEXOpCode.OBEX_CONNECT:
					cmd = MakeConnectCmd(packet);
					offset = 7;
					break;
				case OBEXOpCode.OBEX_SET_PATH:
					OBEXSetPathCmd setPath = new OBEXSetPathCmd();
					setPath.Flags = packet[3];
					setPath.Constants = packet[4];
					cmd = setPath;
					offset = 5;
					break;
				default:
					cmd = new OBEXCommand(packet[0]);
					break;
			}
			cmd.ReadHeaders(packet, offset);
			return cmd;
		}

		/// <summary>
		/// Reads a response packet.
		/// </summary>
		/// <param name="sent">The command the response answers; a CONNECT is answered with the
		/// peer's version, flags and maximum packet size before the headers</param>
		/// <param name="packet">The whole packet</param>
		/// <returns>An OBEXConnectResponse or an OBEXResponse; null when the packet can not be read</returns>
		public static OBEXResponse GetResponse(OBEXOpCode sent, byte[] packet)
		{
			if (!IsWholePacket(packet))
				return null;
			OBEXResponse resp;
			uint offset = 3;
			if (sent == OBEXOpCode.OBEX_CONNECT && packet.Length >= 7)
			{
				resp = new OBEXConnectResponse(MakeConnectCmd(packet));
				resp.OpCode = packet[0];
				offset = 7;
			}
			else
			{
				resp = new OBEXResponse(packet[0]);
			}
			resp.ReadHeaders(packet, offset);
			return resp;
		}

		/// <summary>
		/// Reads the header that starts at pos and moves pos past it.
		/// </summary>
		/// <returns>The typed header for its id, or null at the end of the buffer or on a
		/// malformed header</returns>
		public static OBEXHeader GetHeader(byte[] buffer, ref uint pos)
		{
			if (buffer == null || pos >= buffer.Length)
				return null;
			OBEXHeader header = CreateHeader((OBEXHeaderType)buffer[pos]);
			int read = header.Parse(buffer, pos);
			if (read < 0)
				return null;
			pos += (uint)read;
			return header;
		}

		private static OBEXHeader CreateHeader(OBEXHeaderType type)
		{
			switch (type)
			{
				case OBEXHeaderType.OBEX_NAME: return new OBEXName();
				case OBEXHeaderType.OBEX_TYPE: return new OBEXType();
				case OBEXHeaderType.OBEX_BODY: return new OBEXBody();
				case OBEXHeaderType.OBEX_END_OF_BODY: return new OBEXEndBody();
				case OBEXHeaderType.OBEX_CONNECTION_ID: return new OBEXConnectionID();
				case OBEXHeaderType.OBEX_LENGTH: return new OBEXLength();
				case OBEXHeaderType.OBEX_TARGET: return new OBEXTarget();
				case OBEXHeaderType.OBEX_TIME: return new OBEXTime();
				case OBEXHeaderType.OBEX_TIME_ISO: return new OBEXTimeISO();
				case OBEXHeaderType.OBEX_DESCRIPTION: return new OBEXDescription();
				case OBEXHeaderType.OBEX_APP_PARAMS: return new OBEXAppParams();
				case OBEXHeaderType.OBEX_AUTH_CHALANGE: return new OBEXAuthChalange();
				case OBEXHeaderType.BIP_IMG_HANDLE: return new OBEXImgHandle();
				case OBEXHeaderType.BIP_IMG_DESCRIPTOR: return new OBEXImgDescriptior();
				default: return new OBEXHeader();
			}
		}

		/// <summary>
		/// A packet is readable when it holds the opcode and length and the length matches.
		/// </summary>
		private static bool IsWholePacket(byte[] packet)
		{
			return packet != null && packet.Length >= 3
				&& BTUtils.MakeWord(packet[1], packet[2]) == packet.Length;
		}

		private static OBEXConnectCmd MakeConnectCmd(byte[] packet)
		{
			OBEXConnectCmd cmd = new OBEXConnectCmd();
			cmd.OBEXVersion = packet[3];
			cmd.OBEXFlags = packet[4];
			cmd.MaxOBEXPack = BTUtils.MakeWord(packet[5], packet[6]);
			return cmd;
		}
	}
}
