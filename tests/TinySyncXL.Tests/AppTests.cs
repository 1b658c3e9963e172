using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DraraVex.Comm;
using ExcelDataReader;
using Xunit;

namespace TinySyncXL.Tests
{
	/// <summary>
	/// The TinySyncXL wizard driven through its own buttons, on the radio and phone stand-ins
	/// (needs an X display).
	/// </summary>
	[Collection("Radio")]
	public class AppTests : IDisposable
	{
		const string Phone = "00:12:EE:0A:1B:2C", Other = "00:1E:45:9F:22:7A";
		readonly string m_Dir = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"));
		readonly string m_Radio, m_Xls;
		readonly Process m_Phone;
		readonly WizardForm m_Wizard = new WizardForm();
		DateTime m_Deadline;
		string m_Exported;

		/// <summary>
		/// Writes a radio file with the phone remembered but not paired (PIN 1234) and an unknown
		/// phone whose PIN is 0000, both offering IrMC sync, and starts the phone stand-in.
		/// </summary>
		public AppTests()
		{
			Directory.CreateDirectory(m_Dir);
			m_Radio = Path.Combine(m_Dir, "radio.txt");
			m_Xls = Path.Combine(m_Dir, "contacts.xls");
			m_Phone = PhoneTests.StartPhone(m_Radio, Phone + " 5a0204 1234 R Phone", Other + " 5a0204 0000 - Other phone");
			m_Wizard.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			m_Wizard.AllowClose = TSWizards.AllowClose.AlwaysAllow;
			m_Wizard.Dispose();
			StopPhone();
			Environment.SetEnvironmentVariable("DRARAVEX_RADIO", null);
			Directory.Delete(m_Dir, true);
		}

		/// <summary>
		/// Stops the phone stand-in and returns what it printed after its first line.
		/// </summary>
		string StopPhone()
		{
			if (!m_Phone.HasExited)
				m_Phone.Kill();
			m_Phone.WaitForExit(5000);
			return m_Phone.StandardOutput.ReadToEnd();
		}

		Control Find(string step, string name)
		{
			return m_Wizard.GetStep(step).Controls.Find(name, true)[0];
		}

		void Click(string button)
		{
			Button b = (Button)m_Wizard.Controls.Find(button, true)[0];
			Assert.True(b.Enabled, button + " disabled");
			b.PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Pumps messages until the control's text holds the part, at most 20 seconds.
		/// </summary>
		static void WaitFor(Control c, string part)
		{
			DateTime deadline = DateTime.Now.AddSeconds(20);
			while (c.Text.IndexOf(part) < 0)
			{
				Assert.True(DateTime.Now < deadline, "still '" + c.Text + "', waiting for '" + part + "'");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Goes to the device list by the scanner's choice and picks the named device.
		/// </summary>
		ListBox ToDevice(string scanner, string device)
		{
			Click("nextButton");
			((RadioButton)Find("ScannerStep", scanner)).Checked = true;
			Click("nextButton");
			ListBox list = (ListBox)Find("DeviceStep", "deviceList");
			Click("nextButton");
			Assert.True(list.Visible);
			Assert.Equal("Please select your device from the list.", Find("DeviceStep", "lMessage").Text);
			foreach (RemoteDevice d in list.Items)
				if (d.Name == device)
					list.SelectedItem = d;
			Click("nextButton");
			return list;
		}

		/// <summary>
		/// Timer tick while the export runs: answers the save dialog with the file name, then
		/// notes what the progress form says and closes it once Close is enabled; past the
		/// deadline it closes whatever dialog is open so the test fails instead of hanging.
		/// </summary>
		void Answer(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms)
			{
				if (f == m_Wizard)
					continue;
				if (f is ExportingForm)
				{
					Button close = (Button)f.Controls.Find("button1", true)[0];
					if (close.Enabled)
					{
						m_Exported = f.Controls.Find("lStatusBar", true)[0].Text + " / " + f.Controls.Find("label1", true)[0].Text;
						close.PerformClick();
					}
				}
				else
				{
					Button save = null;
					foreach (Control c in f.Controls)
					{
						if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
							c.Text = m_Xls;
						if (c is Button && c.Text == "Save")
							save = (Button)c;
					}
					if (save != null)
						save.PerformClick();
				}
				if (DateTime.Now > m_Deadline)
					f.Close();
				return;
			}
		}

		/// <summary>
		/// Presses "export to file ..." with Answer on a timer, until the progress form is closed.
		/// </summary>
		void Export()
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += new EventHandler(Answer);
			m_Deadline = DateTime.Now.AddSeconds(30);
			timer.Start();
			try
			{
				((Button)Find("ActionsStep", "exportBtn")).PerformClick();
			}
			finally
			{
				timer.Dispose();
			}
		}

		[Fact]
		public void ExportsThePhonesContactsToAnXlsFileAndFinishes()
		{
			ListBox list = ToDevice("radioButton1", "Phone");
			Assert.Equal(1, list.Items.Count);
			WaitFor(Find("ConnectStep", "label1"), "Your Phone device is now connected!");
			Assert.Contains("1234 RA Phone", File.ReadAllText(m_Radio));
			Assert.Equal("Ambertide", Find("ConnectStep", "lManu").Text);
			Assert.Equal("AT-560 Slide", Find("ConnectStep", "lDev").Text);
			Assert.Equal("R2C014", Find("ConnectStep", "lSWVer").Text);
			Assert.Equal("350000112233445", Find("ConnectStep", "lDevSerial").Text);
			Click("nextButton");
			Export();
			Assert.Equal("8 records added.\nDone! / 8 of 8", m_Exported);
			Click("nextButton");
			Assert.False(m_Wizard.Visible);
			Assert.Contains("DISCONNECT -> 0xA0 OK", StopPhone());

			using (FileStream fs = File.OpenRead(m_Xls))
			using (IExcelDataReader xls = ExcelReaderFactory.CreateBinaryReader(fs))
			{
				Assert.Equal("Contacts", xls.Name);
				Assert.Equal(9, xls.RowCount);
				Assert.True(xls.Read());
				Assert.Equal("Name", xls.GetString(0));
				Assert.Equal("Mobile phone", xls.GetString(1));
				Assert.True(xls.Read());
				Assert.Equal("Alma Fenwick", xls.GetString(0));
				Assert.Equal("+447700900101", xls.GetString(1));
			}
		}

		[Fact]
		public void ExportShowsWhyItFailed()
		{
			ToDevice("radioButton1", "Phone");
			WaitFor(Find("ConnectStep", "label1"), "Your Phone device is now connected!");
			Click("nextButton");
			StopPhone();
			Export();
			Assert.StartsWith("export failed:\n", m_Exported);
		}

		[Fact]
		public void WrongPinShowsTheErrorKeepsNextOffAndBackReturns()
		{
			Assert.Equal(2, ToDevice("radioButton2", "Other phone").Items.Count);
			WaitFor(Find("ConnectStep", "label1"), "There was an error connecting the device");
			Assert.False(m_Wizard.Controls.Find("nextButton", true)[0].Enabled);
			Click("backButton");
			Assert.True(Find("DeviceStep", "deviceList").Visible);
		}
	}
}
