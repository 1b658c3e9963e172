/*
 * Wizard page that opens an IrMC sync session with the chosen Bluetooth device and shows its
 * details. When the page is shown, ConnectClient runs on a thread-pool thread through
 * MethodInvoker.BeginInvoke, and its completion callback calls InformUser, which marshals back to
 * the UI thread. Both sides share connectionFailed, m_DevInfo and m_PBInfo, and on success the
 * open client and the device data are handed to ActionsStep. SelectedDevice must be set before the
 * page is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DraraVex;
using DraraVex.Comm;
using DraraVex.OBEX.Client;
using DraraVex.vFormats;
using DraraVex.BlueTooth;

namespace TinySyncXL
{
	/// <summary>
	/// Wizard page that connects to the selected device.
	/// </summary>
	public class ConnectStep : TSWizards.BaseInteriorStep
	{
		private System.ComponentModel.IContainer components;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label lDevSerial;
		private Label lSWVer;
		private Label lDev;
		private Label lManu;
		private BtDevice m_Device;
		private SyncDeviceInfo m_DevInfo;
		private PhoneBookInfo m_PBInfo;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.lDevSerial = new Label();
			this.lSWVer = new Label();
			this.lDev = new Label();
			this.lManu = new Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new Point(513,155);
			this.Description.Size = new Size(10,10);
			this.Description.Text = "Please wait while the Wizard connects to your device";
			// 
			// label1
			// 
			this.label1.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
			this.label1.ForeColor = Color.Red;
			this.label1.Location = new Point(43, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(387, 50);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please enter \"1234\" if the device ask for authorization code!";
			// 
			// label2
			// 
			this.label2.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.label2.Location = new System.Drawing.Point(44, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(181, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Device manufacturer";
			// 
			// label3
			// 
			this.label3.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.label3.Location = new System.Drawing.Point(44, 75);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(181, 23);
			this.label3.TabIndex = 3;
			this.label3.Text = "Device model";
			// 
			// label4
			// 
			this.label4.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.label4.Location = new System.Drawing.Point(44, 100);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(181, 23);
			this.label4.TabIndex = 4;
			this.label4.Text = "Software version";
			// 
			// label5
			// 
			this.label5.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.label5.Location = new System.Drawing.Point(44, 125);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(181, 23);
			this.label5.TabIndex = 5;
			this.label5.Text = "Device serial number";
			// 
			// lDevSerial
			// 
			this.lDevSerial.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.lDevSerial.Location = new Point(221, 125);
			this.lDevSerial.Name = "lDevSerial";
			this.lDevSerial.Size = new System.Drawing.Size(181, 23);
			this.lDevSerial.TabIndex = 9;
			// 
			// lSWVer
			// 
			this.lSWVer.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.lSWVer.Location = new Point(221, 100);
			this.lSWVer.Name = "lSWVer";
			this.lSWVer.Size = new System.Drawing.Size(181, 23);
			this.lSWVer.TabIndex = 8;
			// 
			// lDev
			// 
			this.lDev.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.lDev.Location = new Point(221, 75);
			this.lDev.Name = "lDev";
			this.lDev.Size = new System.Drawing.Size(181, 23);
			this.lDev.TabIndex = 7;
			// 
			// lManu
			// 
			this.lManu.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Italic, GraphicsUnit.Point, ((Byte)(204)));
			this.lManu.Location = new Point(221, 50);
			this.lManu.Name = "lManu";
			this.lManu.Size = new System.Drawing.Size(181, 23);
			this.lManu.TabIndex = 6;
			// 
			// ConnectStep
			// 
			this.Controls.Add(this.lDevSerial);
			this.Controls.Add(this.lSWVer);
			this.Controls.Add(this.lDev);
			this.Controls.Add(this.lManu);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "ConnectStep";
			this.PreviousStep = "DeviceStep";
			this.StepDescription = "Please wait while the Wizard connects to your device";
			this.ShowStep += new TSWizards.ShowStepEventHandler(this.ConnectStep_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.lManu, 0);
			this.Controls.SetChildIndex(this.lDev, 0);
			this.Controls.SetChildIndex(this.lSWVer, 0);
			this.Controls.SetChildIndex(this.lDevSerial, 0);
			this.ResumeLayout(false);

		}
		#endregion
		public string GetPass(DeviceInfo DevInfo)
		{
			// Answers every authentication request from the device with the same code that label1
			// tells the user to enter.
			return "1234";
		}

		public BtDevice SelectedDevice
		{
			set
			{
				m_Device = value;
			}
		}
		private bool  connectionFailed = true;
		private  OBEXSyncClient client = new OBEXSyncClient();
		public ConnectStep()
		{
			InitializeComponent();

		}
		
		private void CloseConnection()
		{
			// The connection is fetched before Disconnect so it can still be disposed afterwards.
			if (client != null && client.IsConected)
			{
				ClientConnection con = client.GetClientConnection();
				client.Disconnect();
				con.Dispose();
			}
		}
	
		private void ConnectClient()
		{
			// An already open session is reused, and connectionFailed keeps the value from the
			// call that opened it.
			if (client != null && client.IsConected)
			{
				return;
			}
			ClientConnection con = null;
			// The flag is reset before trying, so any exception below leaves failure set for
			// InformUser.
			connectionFailed = true;
			try
			{
				con = m_Device.ConnectToService(ServiceUUID.IrMCSyncServiceClass_UUID);
				client.Connect(con);
				m_DevInfo = client.GetDeviceInfo();
				m_PBInfo  = client.GetPhoneBookInfo();
				connectionFailed = false;
			}
			catch 
			{
				// Cleanup errors are swallowed so that a failed connect only shows the error text.
				try
				{
					CloseConnection();
					if (con != null)
						con.Dispose();
				}
				catch 
				{
				}
				
			}
		}

		private delegate void UiUpdateDelegate();
		MethodInvoker m_ConnectTask;
		private void ConnectAsyncCallBack(IAsyncResult ar)
		{
			
			InformUser();
			
		}
		private void InformUser()
		{
			// The completion callback runs off the UI thread, so the method re-invokes itself on
			// the control's thread before touching any label.
			if (this.InvokeRequired)
			{
				this.Invoke(new UiUpdateDelegate(InformUser));
				return;
			}
			if (connectionFailed)
			{
				label1.Text = "There was an error connecting the device, please check that the device is switched!";
			}
			else
			{
				label1.Text = "Your " +m_Device.Name+ " device is now connected!";
				NextStep = "ActionsStep";
				ActionsStep nextStep = (ActionsStep)Wizard.GetStep("ActionsStep");
				nextStep.DevInfo  = m_DevInfo;
				nextStep.PBInfo   =	m_PBInfo;
				nextStep.SyncClient = client;
				UpdateDeviceInfoControls();
				
			}
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}
		private void ClearDeviceInfoControls()
		{
			lManu.Text = "";
			lDev.Text  = "";
			lSWVer.Text = "";
			lDevSerial.Text = "";
		}
		private void UpdateDeviceInfoControls()
		{
			lManu.Text = m_DevInfo.Manufacturer;
			lDev.Text  = m_DevInfo.Model;
			lSWVer.Text = m_DevInfo.SoftwareVersion;
			lDevSerial.Text = m_DevInfo.SerialNumber;
			
		}

		private void ConnectStep_ShowStep(object sender, TSWizards.ShowStepEventArgs e)
		{
			NextStep = "";
			ClearDeviceInfoControls();
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			// The password callback is installed before connecting, so a pairing request raised
			// during ConnectToService can be answered.
			m_Device.OnDeviceAuthRequest = new DraraVex.Comm.RemoteDevice.DevicePassword(GetPass);
			m_ConnectTask = new MethodInvoker(ConnectClient);
			m_ConnectTask.BeginInvoke(new AsyncCallback(ConnectAsyncCallBack),null);

		}

		protected override void OnBack()
		{
			CloseConnection();
			base.OnBack ();
		}
		
	}
}
