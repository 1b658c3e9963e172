/*
 * Runs one end-to-end IrMC sync session. The constructor writes a radio file naming a single
 * device, points DRARAVEX_RADIO at it and launches stubs/phone.py. The test then finds that device
 * by name, connects with the PIN, and reads the device info, the phone book info, every vCard and
 * the change logs. Files under stubs/phone/telecom are read directly to give the bytes the session
 * must return. Dispose kills the script and removes the file and the variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DraraVex;
using DraraVex.BlueTooth;
using DraraVex.Comm;
using DraraVex.OBEX;
using DraraVex.OBEX.Client;
using DraraVex.vFormats;
using Xunit;

namespace TinySyncXL.Tests
{
	/// <summary>
	/// The IrMC sync client reading the phone stand-in's book, reached over the radio stand-in.
	/// </summary>
	[Collection("Radio")]
	public class PhoneTests : IDisposable
	{
		/// <summary>
		/// A fresh empty temp file per instance; StartPhone overwrites it and Dispose deletes it.
		/// </summary>
		readonly string m_Radio = Path.GetTempFileName();
		readonly Process m_Phone;
		/// <summary>
		/// Counts responses seen by Counted, which is subscribed only around GetAllContacts.
		/// </summary>
		int m_Responses;

		/// <summary>
		/// The checkout's folder, found above the test assembly.
		/// </summary>
		public static string Repo(string path)
		{
			// Climbs one folder at a time from the assembly folder until stubs/phone.py is below
			// it. TrimEnd drops a trailing slash so that GetDirectoryName removes a real level and
			// not just the slash.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs/phone.py")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, path);
		}

		/// <summary>
		/// Writes a radio file with the devices (radio file device lines without "device "), each
		/// offering IrMC sync on a free port, names it in DRARAVEX_RADIO and starts the phone
		/// stand-in on that port.
		/// </summary>
		public static Process StartPhone(string radio, params string[] devices)
		{
			// Binding port 0 makes the OS pick an unused port. The listener is stopped at once so
			// the script can bind that same port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			string lines = "local 00:1A:7D:DA:71:13\n";
			foreach (string device in devices)
				lines += "device " + device + "\nservice " + device.Substring(0, 17) + " 00001104-0000-1000-8000-00805F9B34FB " + port + " IrMC Sync\n";
			File.WriteAllText(radio, lines);
			// The variable is process-wide, which is why tests that set it belong to the Radio
			// collection.
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", radio);
			// -u keeps Python's stdout unbuffered, so the ready line arrives without waiting for a
			// buffer to fill.
			ProcessStartInfo info = new ProcessStartInfo("python3", "-u " + Repo("stubs/phone.py"));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process phone = Process.Start(info);
			// Startup counts as done only once the script prints a line with its loopback address
			// and port. No line within 10 seconds fails the test.
			System.Threading.Tasks.Task<string> ready = phone.StandardOutput.ReadLineAsync();
			Assert.True(ready.Wait(10000), "the phone stand-in did not start");
			Assert.Contains("127.0.0.1:" + port, ready.Result);
			return phone;
		}

		public PhoneTests()
		{
			m_Phone = StartPhone(m_Radio, "00:12:EE:0A:1B:2C 5a0204 1234 - Phone");
		}

		public void Dispose()
		{
			// Kill is called only if the script is still running, and the wait bounds cleanup at 5
			// seconds.
			if (!m_Phone.HasExited)
				m_Phone.Kill();
			m_Phone.WaitForExit(5000);
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", null);
			File.Delete(m_Radio);
		}

		static string Pin(DeviceInfo info)
		{
			// Matches the PIN field 1234 in the constructor's device line.
			return "1234";
		}

		void Counted(OBEXResponse resp)
		{
			m_Responses++;
		}

		static byte[] Data(string name)
		{
			return File.ReadAllBytes(Repo("stubs/phone/telecom/" + name));
		}

		[Fact]
		public void SyncClientReadsThePhoneBookEndToEnd()
		{
			// BtScanner(false) runs an inquiry over the radio file, so the device is found without
			// having been paired first.
			RemoteDevice phone = new BtScanner(false).GetDeviceByName("Phone")[0];
			phone.OnDeviceAuthRequest = new RemoteDevice.DevicePassword(Pin);
			ClientConnection conn = phone.ConnectToService(ServiceUUID.IrMCSyncServiceClass_UUID);
			conn.SetRecvTimeout(5000);
			OBEXSyncClient client = new OBEXSyncClient();
			client.Connect(conn);
			Assert.True(client.IsConected);

			SyncDeviceInfo dev = client.GetDeviceInfo();
			// Model, version and serial are checked against devinfo.txt parsed locally, while the
			// manufacturer is compared as a literal.
			SyncDeviceInfo expected = new SyncDeviceInfo(Data("devinfo.txt"));
			Assert.Equal("Ambertide", dev.Manufacturer);
			Assert.Equal(expected.Model, dev.Model);
			Assert.Equal(expected.SoftwareVersion, dev.SoftwareVersion);
			Assert.Equal(expected.SerialNumber, dev.SerialNumber);
			PhoneBookInfo pb = client.GetPhoneBookInfo();
			Assert.Equal(8, pb.TotalRecord);

			ContactsManager contacts = client.ManageContacts();
			// Subscribing only around the download means m_Responses counts just the book's
			// packets. Removing a new delegate for the same method unsubscribes the first one.
			client.OnRecvResponse += new OBEXClient.OnReceivingResponse(Counted);
			byte[] book = contacts.GetAllContacts();
			client.OnRecvResponse -= new OBEXClient.OnReceivingResponse(Counted);
			Assert.True(m_Responses > 2, "the book should span several packets");
			Assert.Equal(Data("pb.vcf"), book);
			VCard[] cards = vCardParser.GetCards(book);
			Assert.Equal(pb.TotalRecord, cards.Length);
			Assert.Equal("Alma Fenwick", cards[0].GetProperties("FN")[0].Value);
			Assert.Equal("CELL", cards[0].GetProperties("TEL")[0].Paramters);
			Assert.Equal("000001", cards[0].GetLUID());

			// Without an argument, GetChangeLogData returns the same log as for 42, the value
			// GetCCValue reports. For 7 the phone answers not found, and the client turns that
			// into an OBEXException.
			Assert.Equal(42, contacts.GetCCValue());
			Assert.Equal(Data("pb/luid/42.log"), contacts.GetChangeLogData());
			Assert.Equal(Data("pb/luid/42.log"), contacts.GetChangeLogData(42));
			DraraVexException.OBEXException missing = Assert.Throws<DraraVexException.OBEXException>(delegate { contacts.GetChangeLogData(7); });
			Assert.Equal(OBEXRespCode.OBEX_NOT_FOUND, missing.ResponseCode);

			// Disconnect ends the OBEX session; conn.disconnect then closes the transport
			// separately.
			client.Disconnect();
			Assert.False(client.IsConected);
			conn.disconnect();
		}
	}
}
