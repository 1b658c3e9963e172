/*
 * Builds OBEX commands, responses and headers, marshals them to bytes and parses them back through
 * OBEXFactory, checking that opcodes, response codes, packet sizes and typed header values come
 * back unchanged. Other cases check that the factory gives null for null packets and for truncated
 * headers, that SplitForSending keeps each PUT packet within its size limit and makes only the
 * last one final, and that the MIME helper maps file extensions, with a fallback for unknown ones.
 */
using System;
using System.Text;
using DraraVex;
using DraraVex.OBEX;
using DraraVex.OBEX.BIP;
using DraraVex.OBEX.Headers;
using Xunit;

namespace TinySyncXL.Tests
{
	public class ObexPacketTests
	{
		[Fact]
		public void ConnectCommandAndResponseRoundTrip()
		{
			OBEXConnectCmd cmd = new OBEXConnectCmd();
			cmd.MaxOBEXPack = 0x300;
			cmd.AddHeader(new OBEXTarget("IRMC-SYNC"));
			OBEXConnectCmd parsed = (OBEXConnectCmd)OBEXFactory.GetCommand(cmd.Marshal());
			Assert.Equal(OBEXOpCode.OBEX_CONNECT, parsed.CmdCode);
			// The version is never set here, so this checks the value the connect command writes
			// by default.
			Assert.Equal(0x10, parsed.OBEXVersion);
			Assert.Equal(0x300, parsed.MaxOBEXPack);
			Assert.Equal("IRMC-SYNC", Encoding.ASCII.GetString(((OBEXTarget)parsed.GetHeader(OBEXHeaderType.OBEX_TARGET)).Data));
			// A service UUID target goes out in network order.
			Assert.Equal(new byte[] {0xF9, 0xEC, 0x7B, 0xC4, 0x95, 0x3C, 0x11, 0xD2, 0x98, 0x4E, 0x52, 0x54, 0x00, 0xDC, 0x9E, 0x09},
				new OBEXTarget(new Guid("F9EC7BC4-953C-11D2-984E-525400DC9E09")).Data);

			OBEXConnectCmd peer = new OBEXConnectCmd();
			peer.MaxOBEXPack = 0x200;
			// The response is built from the peer's command; the assertion below expects that
			// command's MaxOBEXPack of 0x200 back after parsing.
			OBEXConnectResponse resp = new OBEXConnectResponse(peer);
			resp.AddHeader(new OBEXConnectionID(7));
			// GetResponse needs the request's opcode because a connect response carries extra
			// fixed fields that a plain response does not, and the bytes alone do not tell which
			// kind they are.
			OBEXConnectResponse back = (OBEXConnectResponse)OBEXFactory.GetResponse(OBEXOpCode.OBEX_CONNECT, resp.Marshal());
			Assert.Equal(OBEXRespCode.OBEX_OK, back.ResponseCode);
			Assert.Equal(0x200, back.MaxOBEXPack);
			Assert.Equal(7, ((OBEXConnectionID)back.GetHeader(OBEXHeaderType.OBEX_CONNECTION_ID)).ConnectionID);
		}

		[Fact]
		public void GetAndSetPathCommandsKeepTypedHeaders()
		{
			OBEXCommand get = new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL);
			get.AddHeader(new OBEXConnectionID(3));
			get.AddHeader(new OBEXName("telecom/pb.vcf"));
			get.AddHeader(new OBEXType("x-obex/folder-listing"));
			get.AddHeader(new OBEXTimeISO(new DateTime(2024, 1, 2, 3, 4, 5), true));
			OBEXCommand back = OBEXFactory.GetCommand(get.Marshal());
			Assert.Equal(OBEXOpCode.OBEX_GET_FINAL, back.CmdCode);
			Assert.Equal(3, ((OBEXConnectionID)back.GetHeader(OBEXHeaderType.OBEX_CONNECTION_ID)).ConnectionID);
			Assert.Equal("telecom/pb.vcf", ((OBEXName)back.GetHeader(OBEXHeaderType.OBEX_NAME)).Name);
			Assert.Equal("x-obex/folder-listing", ((OBEXType)back.GetHeader(OBEXHeaderType.OBEX_TYPE)).MimeType);
			Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), ((OBEXTimeISO)back.GetHeader(OBEXHeaderType.OBEX_TIME_ISO)).GetDateTime(false));

			OBEXSetPathCmd setPath = new OBEXSetPathCmd();
			// Flags travel in the SETPATH packet's own field rather than as a header and must come
			// back unchanged.
			setPath.Flags = 3;
			setPath.AddHeader(new OBEXName("sub"));
			OBEXSetPathCmd path = (OBEXSetPathCmd)OBEXFactory.GetCommand(setPath.Marshal());
			Assert.Equal(3, path.Flags);
			Assert.Equal("sub", ((OBEXName)path.GetHeader(OBEXHeaderType.OBEX_NAME)).Name);
		}

		[Fact]
		public void ContinueResponseCarriesBody()
		{
			OBEXResponse resp = new OBEXContinueResponse();
			resp.AddHeader(new OBEXBody(Encoding.ASCII.GetBytes("BEGIN:VCARD")));
			// An empty end-of-body header follows the body; GetBodyHeaders still returns just
			// "BEGIN:VCARD", so the empty end body adds no bytes.
			resp.AddHeader(new OBEXEndBody());
			OBEXResponse back = OBEXFactory.GetResponse(OBEXOpCode.OBEX_GET_FINAL, resp.Marshal());
			Assert.Equal(OBEXRespCode.OBEX_CONTINUE, back.ResponseCode);
			Assert.Equal("BEGIN:VCARD", Encoding.ASCII.GetString(back.GetBodyHeaders()));
		}

		[Fact]
		public void UnreadablePacketsAndHeadersGiveNull()
		{
			Assert.Null(OBEXFactory.GetCommand(null));
			Assert.Null(OBEXFactory.GetResponse(OBEXOpCode.OBEX_GET, null));
			// Both reads share pos. The first header declares a total length of 2, shorter than
			// its own 3-byte id and length prefix; the second declares 9 bytes in a 4-byte buffer.
			// Both give null and leave pos at 0, so a failed read consumes nothing.
			uint pos = 0;
			Assert.Null(OBEXFactory.GetHeader(new byte[] {0x01, 0x00, 0x02}, ref pos));
			Assert.Null(OBEXFactory.GetHeader(new byte[] {0x01, 0x00, 0x09, 0x00}, ref pos));
			Assert.Equal(0u, pos);
		}

		[Fact]
		public void PutIsSplitWithinThePacketSizeAndJoinedBack()
		{
			byte[] data = new byte[1000];
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)i;
			OBEXFileObject file = new OBEXFileObject(97);
			file.Name = "photo.jpg";
			file.AddHeader(new OBEXTimeISO(new DateTime(2024, 1, 2, 3, 4, 5), true));
			file.Bytes = data;
			// With 100-byte packets, a 3-byte packet prefix and a 3-byte body header prefix leave
			// at most 94 body bytes per packet, so 1000 bytes need at least 11 packets, well over
			// the 5 asserted.
			OBEXCommand[] cmds = OBEXProtocolUtils.SplitForSending(file.OBEXHeaders, (byte)OBEXOpCode.OBEX_PUT, 100);
			Assert.True(cmds.Length > 5);
			OBEXFileObject received = new OBEXFileObject(97);
			for (int c = 0; c < cmds.Length; c++)
			{
				byte[] wire = cmds[c].Marshal();
				Assert.True(wire.Length <= 100);
				OBEXCommand back = OBEXFactory.GetCommand(wire);
				// Only the last packet may be PUT_FINAL; every earlier one must be a plain PUT.
				Assert.Equal(c == cmds.Length - 1 ? OBEXOpCode.OBEX_PUT_FINAL : OBEXOpCode.OBEX_PUT, back.CmdCode);
				// AddHeaders adds to what the object already holds, so one receiving object has to
				// be fed every packet in order.
				received.AddHeaders(back);
			}
			Assert.Equal("photo.jpg", received.Name);
			// Only Bytes was set on the sender, so a length of 1000 here shows the split headers
			// carried the byte count across.
			Assert.Equal(1000, received.GetLengthHeader());
			Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), ((OBEXTimeISO)received.GetHeader(OBEXHeaderType.OBEX_TIME_ISO)).GetDateTime(false));
			Assert.Equal(data, received.Bytes);

			ImageObject image = new ImageObject(97);
			image.AddHeader(new OBEXLength(data.Length));
			image.ImageBytes = data;
			OBEXHeader[] imageHeaders = image.OBEXHeaders;
			// The explicitly added length header must sit second in the image's header list, with
			// no null entries anywhere in it.
			Assert.Equal(OBEXHeaderType.OBEX_LENGTH, imageHeaders[1].Type);
			Assert.DoesNotContain(null, imageHeaders);
		}

		[Fact]
		public void MimeTypeComesFromTheExtension()
		{
			OBEXMimeHelper mime = new OBEXMimeHelper();
			Assert.Equal("image/jpeg", mime.GetMimeString("jpeg"));
			// "jpg" maps to a different type than "jpeg", and an unknown extension falls back to
			// application/plain.
			Assert.Equal("image/pjpeg", mime.GetMimeString("jpg"));
			Assert.Equal("application/plain", mime.GetMimeString("nosuchext"));
		}
	}
}
