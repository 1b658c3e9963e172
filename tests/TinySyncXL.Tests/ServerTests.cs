/*
 * Starts each DraraVex OBEX server on the local address of a radio file that holds only a local
 * line. It connects a library client through the scanner and checks how each server answers:
 * object push, folder browsing with file transfer, imaging, and a generic callback server. Each
 * test sets m_Server right after creating its server so Dispose can stop it and then delete the
 * temp folder, whose root subfolder is what the FTP server serves. FolderClient and FtpClient add
 * the target on connect and put the connection id on their commands, which the FTP server
 * requires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DraraVex;
using DraraVex.BlueTooth;
using DraraVex.Comm;
using DraraVex.OBEX;
using DraraVex.OBEX.BIP;
using DraraVex.OBEX.Client;
using DraraVex.OBEX.Headers;
using DraraVex.OBEX.Server;
using Xunit;

namespace TinySyncXL.Tests
{
	/// <summary>
	/// DraraVex's OBEX servers started on the radio stand-in and reached through the library's
	/// own client side.
	/// </summary>
	[Collection("Radio")]
	public class ServerTests : IDisposable
	{
		const string Local = "00:1A:7D:DA:71:13";
		readonly string m_Dir = Path.Combine(Path.GetTempPath(), "servers-" + Guid.NewGuid().ToString("N"));
		readonly string m_Radio;
		/// <summary>
		/// Set by each test before start so Dispose can stop it; it stays null if a test fails
		/// earlier.
		/// </summary>
		OBEXServer m_Server;
		/// <summary>
		/// Filled by OnFile in the order the push server delivers objects.
		/// </summary>
		readonly List<OBEXFileObject> m_Received = new List<OBEXFileObject>();
		ImageObject m_Image;

		public ServerTests()
		{
			Directory.CreateDirectory(Path.Combine(m_Dir, "root"));
			m_Radio = Path.Combine(m_Dir, "radio.txt");
			// Only the local adapter is listed. A started server must add its own service line,
			// which Connect checks.
			File.WriteAllText(m_Radio, "local " + Local + "\n");
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", m_Radio);
		}

		public void Dispose()
		{
			// stop returns false while the server cannot stop yet. It is retried up to 50 times,
			// 100 ms apart, for about five seconds in all.
			for (int i = 0; m_Server != null && i < 50 && !m_Server.stop(); i++)
				Thread.Sleep(100);
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", null);
			Directory.Delete(m_Dir, true);
		}

		string Root(string name)
		{
			return Path.Combine(Path.Combine(m_Dir, "root"), name);
		}

		T Connect<T>(Guid service, T client) where T : OBEXClient
		{
			// Fails early if the server never registered its service under the local address.
			Assert.Contains("service " + Local + " " + service.ToString().ToUpper(), File.ReadAllText(m_Radio));
			// The local address is converted to the decimal string the scanner uses, so the client
			// reaches the server on this machine.
			ClientConnection conn = new BtScanner(true).GetDeviceByAddress(Convert.ToUInt64(Local.Replace(":", ""), 16).ToString()).ConnectToService(service);
			conn.SetRecvTimeout(5000);
			client.Connect(conn);
			return client;
		}

		static OBEXCommand[] Put(OBEXObject obj, OBEXClient client)
		{
			// Splits the object's headers into PUT commands, each within the client's maximum
			// packet length.
			return OBEXProtocolUtils.SplitForSending(obj.OBEXHeaders, (byte)OBEXOpCode.OBEX_PUT, client.MaxOBEXPacketLen);
		}

		static byte[] Data(int len)
		{
			// Byte i is i*7 truncated to a byte; for example, index 37 gives 259, stored as 3. The
			// pattern repeats only every 256 bytes, so most shifted or dropped chunks change the
			// data.
			byte[] data = new byte[len];
			for (int i = 0; i < len; i++)
				data[i] = (byte)(i * 7);
			return data;
		}

		static OBEXRespCode Fails(OBEXClient client, OBEXCommand cmd, OBEXObject result)
		{
			try
			{
				// An error response surfaces as an OBEXException and its code is returned; OK
				// means the GET went through.
				client.SendCommandGet(cmd, result);
			}
			catch (DraraVexException.OBEXException e)
			{
				return e.ResponseCode;
			}
			return OBEXRespCode.OBEX_OK;
		}

		int OnFile(object sender, OBEXFileObject file)
		{
			m_Received.Add(file);
			return 0;
		}

		int OnImage(object sender, ImageObject image)
		{
			m_Image = image;
			return -1;
		}

		[Fact]
		public void ObjectPushDeliversEachObjectOfASessionWhole()
		{
			OBEXObjectPushServer push = new OBEXObjectPushServer();
			push.OnFileReceived += new OBEXObjectPushServer.OBEXFileHandler(OnFile);
			m_Server = push;
			push.start();
			OBEXClient client = Connect(ServiceUUID.OBEXObjectPushServiceClass_UUID, new OBEXClient());
			// Three bytes are left for the opcode and two-byte length that start each OBEX packet.
			OBEXFileObject file = new OBEXFileObject((ushort)(client.MaxOBEXPacketLen - 3));
			file.Name = "note.txt";
			file.Bytes = Data(3000);
			OBEXCommand[] cmds = Put(file, client);
			// 3000 bytes must take more than two packets, so the server has to join the pieces.
			Assert.True(cmds.Length > 2);
			client.SendCommandPut(cmds);
			OBEXFileObject second = new OBEXFileObject((ushort)(client.MaxOBEXPacketLen - 3));
			second.Name = "b.bin";
			second.Bytes = Data(18);
			client.SendCommandPut(Put(second, client));
			// Both objects of the one session arrive whole and in order.
			Assert.Equal(2, m_Received.Count);
			Assert.Equal("note.txt", m_Received[0].Name);
			Assert.Equal(Data(3000), m_Received[0].Bytes);
			Assert.Equal("b.bin", m_Received[1].Name);
			Assert.Equal(Data(18), m_Received[1].Bytes);
			// The push server rejects SETPATH with bad request.
			Assert.Equal(OBEXRespCode.OBEX_BAD_REQUEST, client.SendCommand(new OBEXSetPathCmd()).ResponseCode);
			client.Disconnect();
		}

		[Fact]
		public void FileTransferBrowsesReadsWritesAndStaysInsideTheRoot()
		{
			File.WriteAllText(Root("a.txt"), "hello");
			Directory.CreateDirectory(Root("sub"));
			OBEXFtpServer ftp = new OBEXFtpServer();
			m_Server = ftp;
			ftp.start(new DirectoryInfo(Path.Combine(m_Dir, "root")));
			Guid service = ServiceUUID.OBEXFileTransferServiceClass_UUID;
			// A plain client connects without the folder-browsing target, which the server
			// refuses.
			Assert.Throws<Exception>(delegate { Connect(service, new OBEXClient()); });
			FtpClient client = Connect(service, new FtpClient());

			OBEXListing listing = new OBEXListing(0xFFFC);
			client.SendCommandGet(client.Get("x-obex/folder-listing", null), listing);
			Assert.Contains("<folder name=\"sub\"", listing.XMLListing);
			Assert.Contains("<file name=\"a.txt\" size=\"5\"", listing.XMLListing);
			OBEXFileObject got = new OBEXFileObject(0xFFFC);
			client.SendCommandGet(client.Get(null, "a.txt"), got);
			Assert.Equal("hello", Encoding.ASCII.GetString(got.Bytes));
			// A missing file gives not found, while a name climbing out of the root gives bad
			// request. Files beside the root, such as radio.txt, therefore stay unreachable.
			Assert.Equal(OBEXRespCode.OBEX_NOT_FOUND, Fails(client, client.Get(null, "none.txt"), got));
			Assert.Equal(OBEXRespCode.OBEX_BAD_REQUEST, Fails(client, client.Get(null, "../radio.txt"), got));
			OBEXCommand noId = new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL);
			noId.AddHeader(new OBEXName("a.txt"));
			// A GET without the connection id is refused as service unavailable.
			Assert.Equal(OBEXRespCode.OBEX_SEVICE_UA, client.SendCommand(noId).ResponseCode);

			// Flags 0 with a name enters that folder and creates it, so the following PUT lands in
			// new/b.bin.
			Assert.Equal(OBEXRespCode.OBEX_OK, client.SetPath(0, "new"));
			OBEXFileObject file = new OBEXFileObject((ushort)(client.MaxOBEXPacketLen - 3));
			file.Name = "b.bin";
			file.Bytes = Data(2000);
			client.SendCommandPut(client.WithId(Put(file, client)));
			Assert.Equal(Data(2000), File.ReadAllBytes(Root(Path.Combine("new", "b.bin"))));
			// Flag 1 goes to the parent: from new it succeeds, and from the root it gives not
			// found.
			Assert.Equal(OBEXRespCode.OBEX_OK, client.SetPath(1, null));
			Assert.Equal(OBEXRespCode.OBEX_NOT_FOUND, client.SetPath(1, null));
			// Flag 2 forbids creating the folder, so missing is not found and not made. ".." as a
			// name is refused as well.
			Assert.Equal(OBEXRespCode.OBEX_NOT_FOUND, client.SetPath(2, "missing"));
			Assert.Equal(OBEXRespCode.OBEX_NOT_FOUND, client.SetPath(0, ".."));
			Assert.False(Directory.Exists(Root("missing")));

			OBEXFileObject delete = new OBEXFileObject(0xFFFC);
			delete.Name = "a.txt";
			// A single final PUT carrying the name but no file bytes deletes a.txt.
			client.SendCommandPut(client.WithId(new OBEXCommand[] {new OBEXCommand((byte)OBEXOpCode.OBEX_PUT_FINAL, delete.OBEXHeaders)}));
			Assert.False(File.Exists(Root("a.txt")));
			client.Disconnect();
		}

		[Fact]
		public void ImagingAnswersCapabilitiesAndStoresPushedImages()
		{
			OBEXBIPServer bip = new OBEXBIPServer();
			bip.OnNewImage += new BIPClientHanlder.NewImageHandler(OnImage);
			m_Server = bip;
			bip.start(new ImgXMLCapabilities());
			OBEXClient client = Connect(ServiceUUID.ImagingResponderServiceClass_UUID, new OBEXClient());
			OBEXCommand caps = new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL);
			caps.AddHeader(new OBEXType("x-bt/img-capabilities"));
			ImgCapabilitiesObject capsObj = new ImgCapabilitiesObject(0xFFFC);
			client.SendCommandGet(caps, capsObj);
			// The capabilities GET is asked twice on the same connection, and the result must
			// still hold exactly six image-formats entries.
			client.SendCommandGet(caps, capsObj);
			Assert.Equal(6, capsObj.XMLCapablities.Split(new string[] {"<image-formats "}, StringSplitOptions.None).Length - 1);
			Assert.Contains("<image-formats encoding=\"JPEG\"", capsObj.XMLCapablities);
			// A GET with no type header is a bad request.
			Assert.Equal(OBEXRespCode.OBEX_BAD_REQUEST, Fails(client, new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL), capsObj));

			ImageObject image = new ImageObject((ushort)(client.MaxOBEXPacketLen - 3));
			image.Name = "p.jpg";
			ImgDescriptor descriptor = new ImgDescriptor();
			descriptor.Encoding = "JPEG";
			descriptor.Pixel = "640*480";
			image.Descriptor = descriptor;
			image.ImageBytes = Data(1500);
			OBEXResponse resp = null;
			// Commands are sent one by one so that the last response, with its image handle, can
			// be inspected.
			foreach (OBEXCommand cmd in Put(image, client))
				resp = client.SendCommand(cmd);
			Assert.Equal(OBEXRespCode.OBEX_OK, resp.ResponseCode);
			// The first stored image gets handle 1, and OnImage has received its name, descriptor
			// and bytes.
			Assert.Equal(1, ((OBEXImgHandle)resp.GetHeader(OBEXHeaderType.BIP_IMG_HANDLE)).HandleValue);
			Assert.Equal("p.jpg", m_Image.Name);
			Assert.Equal("640*480", m_Image.Descriptor.Pixel);
			Assert.Equal(Data(1500), m_Image.ImageBytes);
			OBEXCommand other = new OBEXCommand(OBEXOpCode.OBEX_PUT_FINAL);
			other.AddHeader(new OBEXType("text/plain"));
			// A PUT with a non-image type is rejected.
			Assert.Equal(OBEXRespCode.OBEX_BAD_REQUEST, client.SendCommand(other).ResponseCode);
			client.Disconnect();
		}

		[Fact]
		public void GenericServerHandsCommandsToItsCallback()
		{
			m_Server = new OBEXServer();
			m_Server.OnNewCommand += new OBEXServer.OBEXCOmmandHandler(Answer);
			m_Server.start();
			// The channel is built by hand from the local address and the server's port, bypassing
			// service lookup, which is why Guid.Empty serves as the service id.
			ObexIdentity channel = new ObexIdentity(Convert.ToUInt64(Local.Replace(":", ""), 16), Guid.Empty);
			channel.Port = m_Server.LocalAddress.Port;
			BTClientConnection conn = new BTClientConnection(channel);
			((ClientConnection)conn).connect();
			conn.SetRecvTimeout(5000);
			OBEXClient client = new OBEXClient();
			client.Connect(conn);
			Assert.Equal(OBEXRespCode.OBEX_OK, client.SendCommand(new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL)).ResponseCode);
			// Answer returns null for anything but a final GET, and the server then replies bad
			// request.
			Assert.Equal(OBEXRespCode.OBEX_BAD_REQUEST, client.SendCommand(new OBEXCommand(OBEXOpCode.OBEX_PUT_FINAL)).ResponseCode);
			client.GetClientConnection().Dispose();
		}

		static OBEXResponse Answer(object sender, OBEXCommand cmd, long clientID)
		{
			if (cmd.CmdCode == OBEXOpCode.OBEX_GET_FINAL)
				return new OBEXSuccessResponse();
			return null;
		}
	}

	/// <summary>
	/// Connects with the folder-browsing target and leaves with the connection id, as an OBEX FTP
	/// server requires.
	/// </summary>
	class FolderClient : OBEXClient
	{
		protected override OBEXConnectCmd MakeOBEXConnectCmd()
		{
			OBEXConnectCmd cmd = base.MakeOBEXConnectCmd();
			// The FTP server requires this target header on connect.
			cmd.AddHeader(new OBEXTarget(new Guid("F9EC7BC4-953C-11D2-984E-525400DC9E09")));
			return cmd;
		}

		public override void Disconnect()
		{
			OBEXCommand bye = new OBEXCommand(OBEXOpCode.OBEX_DISCONNECT);
			// The session's connection id goes on the disconnect, and any reply other than OK
			// fails the test.
			bye.AddHeader(ConIDHeader);
			Assert.Equal(OBEXRespCode.OBEX_OK, SendCommand(bye).ResponseCode);
		}
	}

	/// <summary>
	/// The folder-browsing client with commands that carry its connection id.
	/// </summary>
	class FtpClient : FolderClient
	{
		public OBEXCommand Get(string type, string name)
		{
			OBEXCommand cmd = new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL);
			// The connection id comes first; type and name are added only when they are not null.
			cmd.AddHeader(ConIDHeader);
			if (type != null)
				cmd.AddHeader(new OBEXType(type));
			if (name != null)
				cmd.AddHeader(new OBEXName(name));
			return cmd;
		}

		public OBEXRespCode SetPath(byte flags, string name)
		{
			OBEXSetPathCmd cmd = new OBEXSetPathCmd();
			cmd.Flags = flags;
			cmd.AddHeader(ConIDHeader);
			if (name != null)
				cmd.AddHeader(new OBEXName(name));
			return SendCommand(cmd).ResponseCode;
		}

		public OBEXCommand[] WithId(OBEXCommand[] cmds)
		{
			// Adds the id to every command of a split PUT, in place, and returns the same array.
			foreach (OBEXCommand cmd in cmds)
				cmd.AddHeader(ConIDHeader);
			return cmds;
		}
	}
}
