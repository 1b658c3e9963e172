/*
 * Wizard step where the user picks between previously used devices and a new, slower search. When
 * the step is validated, the choice is written to DeviceStep, the step named as next.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;
namespace TinySyncXL
{
	/// <summary>
	/// Summary description for ScannerStep.
	/// </summary>
	public class ScannerStep : BaseInteriorStep
	{
		#region Components
		private System.ComponentModel.Container components = null;
		private Label label1;
		private GroupBox groupBox1;
		private RadioButton radioButton2;
		private RadioButton radioButton1;
		#endregion
		#region Constructor
		public ScannerStep()
		{			
			InitializeComponent();		
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Passes the choice on to DeviceStep before the wizard moves on; the second button is the
		/// search again option.
		/// </summary>
		private void ScannerStep_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The step is looked up by its name and cast; DoFullSearch is true only when the
			// second button is checked, and the first button is checked by default.
			DeviceStep ds=(DeviceStep)Wizard.GetStep("DeviceStep");
			ds.DoFullSearch=this.radioButton2.Checked;
		}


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
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Text = "Chose how to search the device";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(54, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(327, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please select what device we are looking for?";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Location = new System.Drawing.Point(58, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 100);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new System.Drawing.Point(7, 54);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(125, 17);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.Text = "search agian (slower)";
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(7, 30);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(138, 17);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "previously used devices";
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// ScannerStep
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox1);
			this.Name = "ScannerStep";
			this.NextStep = "DeviceStep";
			this.StepDescription = "Chose how to search the device";
			this.StepTitle = "ScannerStep";
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.ScannerStep_ValidateStep);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
