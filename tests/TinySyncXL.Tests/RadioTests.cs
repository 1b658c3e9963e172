/*
 * Exercises DraraVex's Bluetooth discovery, service lookup and connection against radio files
 * written per test. Each instance gets a unique temp folder whose radio.txt is named in
 * DRARAVEX_RADIO. Write fills that file, and scanners and remote devices then read it. Helpers
 * convert colon addresses to the decimal strings the library uses, build service lines, and check
 * pairing state through a fresh inquiry.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DraraVex;
using DraraVex.BlueTooth;
using DraraVex.Comm;
using Xunit;

namespace TinySyncXL.Tests
{
	/// <summary>
	/// DraraVex's Bluetooth layer on the radio stand-in: each test writes its own radio file and
	/// names it in DRARAVEX_RADIO, so tests that set it share the "Radio" collection.
	/// </summary>
	[Collection("Radio")]
	public class RadioTests : IDisposable
	{
		const string Local = "00:1A:7D:DA:71:13", Phone = "00:12:EE:0A:1B:2C", Laptop = "00:16:DB:5C:3E:01", Other = "00:1E:45:9F:22:7A";
		/// <summary>
		/// Only the Phone line carries RA in place of -, and Phone is the only device the cached
		/// scanner returns, already authenticated. Other phone's PIN 0000 differs from the 1234
		/// that Answer gives.
		/// </summary>
		const string Devices = "local " + Local + "\n# comment\n"
			+ "device " + Phone + " 5a0204 1234 RA Phone\n"
			+ "device " + Laptop + " 3e0100 1234 - Laptop\n"
			+ "device " + Other + " 5a0204 0000 - Other phone\n";
		static readonly Guid IrMC = ServiceUUID.IrMCSyncServiceClass_UUID, Push = ServiceUUID.OBEXObjectPushServiceClass_UUID;

		/// <summary>
		/// A GUID in the folder name keeps instances from sharing a file; Dispose deletes the whole
		/// folder.
		/// </summary>
		readonly string m_Dir = Path.Combine(Path.GetTempPath(), "radio-" + Guid.NewGuid().ToString("N"));
		readonly string m_File;

		public RadioTests()
		{
			Directory.CreateDirectory(m_Dir);
			m_File = Path.Combine(m_Dir, "radio.txt");
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", m_File);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", null);
			Directory.Delete(m_Dir, true);
		}

		void Write(string text)
		{
			File.WriteAllText(m_File, text);
		}

		static string Dec(string addr)
		{
			// Example: 00:00:00:00:00:99 becomes 0x99, returned as "153".
			return Convert.ToUInt64(addr.Replace(":", ""), 16).ToString();
		}

		static string Svc(string addr, Guid id, int port, string name)
		{
			// The GUID is uppercased to the form that the service lines in the file use.
			return "service " + addr + " " + id.ToString().ToUpper() + " " + port + " " + name + "\n";
		}

		static bool Paired(string addr)
		{
			// A new inquiry scanner reads the file again, so the result reflects pairing done
			// through any earlier scanner.
			return ((BtDeviceInfo)new BtScanner(false).GetDeviceByAddress(Dec(addr)).DeviceInfo).IsAuthenticated;
		}

		static Exception Connecting(RemoteDevice dev, Guid service)
		{
			try
			{
				// A connection that did open is disposed at once. The caller gets null on success,
				// or the exception that was thrown.
				dev.ConnectToService(service).Dispose();
				return null;
			}
			catch (Exception e)
			{
				return e;
			}
		}

		/// <summary>
		/// Counts PIN requests across all devices in one test; Answer returns m_Pin each time.
		/// </summary>
		int m_Asked;
		string m_Pin = "1234";

		string Answer(DeviceInfo info)
		{
			m_Asked++;
			return m_Pin;
		}

		[Fact]
		public void ScannerListsCacheOrInquiryFindsDevicesAndForgetsThem()
		{
			Write(Devices);
			RemoteDevice[] cached = new BtScanner(true).GetDeviceList();
			Assert.Single(cached);
			Assert.Equal("Phone", cached[0].Name);
			Assert.Equal(Dec(Phone), cached[0].DeviceInfo.Address);
			Assert.True(((BtDeviceInfo)cached[0].DeviceInfo).IsAuthenticated);

			BtScanner scanner = new BtScanner(false);
			RemoteDevice[] all = scanner.GetDeviceList();
			Assert.Equal(3, all.Length);
			Assert.Equal("Other phone", all[2].Name);
			Assert.Equal(Dec(Laptop), all[1].DeviceInfo.Address);
			Assert.False(((BtDeviceInfo)all[1].DeviceInfo).IsAuthenticated);
			Assert.Equal(Dec(Laptop), scanner.GetDeviceByName("Laptop")[0].DeviceInfo.Address);
			// Name lookup is case sensitive, so "laptop" finds nothing.
			Assert.Empty(scanner.GetDeviceByName("laptop"));
			Assert.Equal("Other phone", scanner.GetDeviceByAddress(Dec(Other)).Name);
			// An address absent from the file yields null rather than an exception.
			Assert.Null(scanner.GetDeviceByAddress(Dec("00:00:00:00:00:99")));

			// Clearing the cache sets the cached list to null and also unpairs Phone, while
			// inquiry results stay unchanged.
			scanner.ClearCachedDevices();
			Assert.Null(new BtScanner(true).GetDeviceList());
			Assert.Equal(3, scanner.GetDeviceList().Length);
			Assert.False(Paired(Phone));
		}

		[Fact]
		public void ServicesOfADeviceAreListed()
		{
			Write(Devices + Svc(Phone, IrMC, 46501, "IrMC Sync") + Svc(Laptop, Push, 46502, "Push") + Svc(Phone, Push, 46503, "OBEX Object Push"));
			RemoteDevice phone = new BtScanner(true).GetDeviceByAddress(Dec(Phone));
			ServiceInfo[] list = phone.GetServiceList();
			// Only the phone's two service lines count, in file order; the laptop's line between
			// them is skipped.
			Assert.Equal(2, list.Length);
			Assert.Equal("IrMC Sync", list[0].Name);
			Assert.Equal(IrMC, list[0].ServiceID);
			Assert.Equal("OBEX Object Push", list[1].Name);
			Assert.Equal(Push, list[1].ServiceID);
			Assert.Equal(new Guid[] { IrMC, Push }, phone.GetServices());

			RemoteDevice other = new BtScanner(false).GetDeviceByAddress(Dec(Other));
			// A device with no service lines gives null, not an empty array.
			Assert.Null(other.GetServiceList());
			Assert.Null(other.GetServices());
		}

		[Fact]
		public void ConnectingAsksForThePinAndPairsOnlyOnTheRightOne()
		{
			// A real loopback listener acts as the remote service, and both service lines point at
			// its port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				int port = ((IPEndPoint)listener.LocalEndpoint).Port;
				Write(Devices + Svc(Laptop, IrMC, port, "Sync") + Svc(Other, IrMC, port, "Sync"));
				BtScanner scanner = new BtScanner(false);

				RemoteDevice other = scanner.GetDeviceByAddress(Dec(Other));
				other.OnDeviceAuthRequest = new RemoteDevice.DevicePassword(Answer);
				// Other phone's PIN is 0000, so the 1234 answer fails. The PIN is requested once,
				// nothing is paired, and no TCP connection reaches the listener.
				Assert.IsType<SocketException>(Connecting(other, IrMC));
				Assert.Equal(1, m_Asked);
				Assert.False(Paired(Other));
				Assert.False(listener.Pending());

				RemoteDevice laptop = scanner.GetDeviceByAddress(Dec(Laptop));
				laptop.OnDeviceAuthRequest = new RemoteDevice.DevicePassword(Answer);
				// The laptop has no Push line, so this attempt fails. Together with the IrMC
				// connect that follows, the PIN is requested only once more, bringing the count to
				// 2.
				Assert.IsType<SocketException>(Connecting(laptop, Push));
				ClientConnection conn = laptop.ConnectToService(IrMC);
				Assert.Equal(2, m_Asked);
				Assert.True(Paired(Laptop));
				using (TcpClient peer = listener.AcceptTcpClient())
				using (conn)
				{
					NetworkStream stream = peer.GetStream();
					stream.ReadTimeout = 5000;
					conn.Send(new byte[] { 1, 2, 3 });
					byte[] got = new byte[3];
					Assert.Equal(3, stream.Read(got, 0, 3));
					Assert.Equal(new byte[] { 1, 2, 3 }, got);

					// With a 200 ms timeout and nothing sent, Recv(2) returns null. Once four
					// bytes arrive, Recv(4) returns them.
					conn.SetRecvTimeout(200);
					Assert.Null(conn.Recv(2));
					stream.Write(new byte[] { 9, 8, 7, 6 }, 0, 4);
					Assert.Equal(new byte[] { 9, 8, 7, 6 }, conn.Recv(4));
				}
				// Once the laptop is paired, reconnecting succeeds without asking for the PIN
				// again.
				Assert.Null(Connecting(laptop, IrMC));
				Assert.Equal(2, m_Asked);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
