using System;

namespace TinySyncXL
{
	/// <summary>
	/// The TinySyncXL wizard: Welcome, Scanner, Device, Connect and Actions steps.
	/// </summary>
	public class WizardForm : TSWizards.BaseWizard
	{
		public WizardForm()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AddStep("WelcomeStep", new WelcomeStep());
			this.AddStep("ScannerStep", new ScannerStep());
			this.AddStep("DeviceStep", new DeviceStep());
			this.AddStep("ConnectStep", new ConnectStep());
			this.AddStep("ActionsStep", new ActionsStep());
			this.FirstStep = "WelcomeStep";
			this.Name = "WizardForm";
			this.Text = "TinySyncXL";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
