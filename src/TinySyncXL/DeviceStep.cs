/*
 * Fills the device list each time the page is shown, passing BtScanner the inverse of
 * DoFullSearch, and puts either the exception text or an empty-result notice in lMessage. On Next,
 * ValidateStep refuses to leave without a selection and otherwise casts the chosen item to
 * BtDevice and hands it to the step registered as "ConnectStep".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DraraVex.Comm;
using DraraVex.BlueTooth;

namespace TinySyncXL
{
	/// <summary>
	/// Wizard page that lists the found devices and passes the chosen one to ConnectStep.
	/// </summary>
	public class DeviceStep : TSWizards.BaseInteriorStep
	{
		#region Components
		private Label label1;
		private ListBox deviceList;
		private Label lMessage;
		#endregion
		private bool m_DoFullSearch;

		public DeviceStep()
		{
			InitializeComponent();
		}

		/// <summary>
		/// True runs an inquiry; false lists the remembered devices without one (BtScanner's useCache).
		/// </summary>
		public bool DoFullSearch
		{
			get { return m_DoFullSearch; }
			set { m_DoFullSearch = value; }
		}

		#region Event Handlers
		private void DeviceStep_ShowStep(object sender, TSWizards.ShowStepEventArgs e)
		{
			lMessage.Text = "";
			// Cleared first so coming back from ConnectStep with Back lists a fresh search, not
			// the old entries added again.
			deviceList.Items.Clear();
			this.Cursor = Cursors.WaitCursor;
			try
			{
				RemoteDevice[] devices = new BtScanner(!m_DoFullSearch).GetDeviceList();
				if (devices != null)
					deviceList.Items.AddRange(devices);
				if (deviceList.Items.Count == 0)
					lMessage.Text = "No device was found.";
			}
			catch (Exception ex)
			{
				lMessage.Text = ex.Message;
			}
			// Reset after the try/catch, so the cursor returns to normal whether the scan
			// succeeded or threw.
			this.Cursor = Cursors.Default;
		}

		private void DeviceStep_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (deviceList.SelectedItem == null)
			{
				lMessage.Text = "Please select your device from the list.";
				e.Cancel = true;
				return;
			}
			// GetStep looks the step up by name, so ConnectStep must be registered under exactly
			// this name.
			ConnectStep cs = (ConnectStep)Wizard.GetStep("ConnectStep");
			cs.SelectedDevice = (BtDevice)deviceList.SelectedItem;
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.deviceList = new ListBox();
			this.lMessage = new Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Text = "Select your device";
			// 
			// label1
			// 
			this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
			this.label1.Location = new Point(44, 10);
			this.label1.Name = "label1";
			this.label1.Size = new Size(360, 24);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please select your device:";
			// 
			// deviceList
			// 
			this.deviceList.DisplayMember = "Name";
			this.deviceList.Location = new Point(48, 40);
			this.deviceList.Name = "deviceList";
			this.deviceList.Size = new Size(360, 134);
			this.deviceList.TabIndex = 2;
			// 
			// lMessage
			// 
			this.lMessage.ForeColor = Color.Red;
			this.lMessage.Location = new Point(48, 184);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new Size(360, 40);
			this.lMessage.TabIndex = 3;
			// 
			// DeviceStep
			// 
			this.Controls.Add(this.lMessage);
			this.Controls.Add(this.deviceList);
			this.Controls.Add(this.label1);
			this.Name = "DeviceStep";
			this.NextStep = "ConnectStep";
			this.PreviousStep = "ScannerStep";
			this.StepDescription = "Select your device";
			this.StepTitle = "DeviceStep";
			this.ShowStep += new TSWizards.ShowStepEventHandler(this.DeviceStep_ShowStep);
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.DeviceStep_ValidateStep);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
