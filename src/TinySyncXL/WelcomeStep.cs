/*
 * First wizard page: it shows the welcome text, leads on to ScannerStep, and opens a web page when
 * the credit link is clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TinySyncXL
{
	/// <summary>
	/// First wizard page with the welcome text.
	/// </summary>
	public class WelcomeStep : TSWizards.BaseExteriorStep
	{
		private System.ComponentModel.IContainer components;
		private Label label1;
		private LinkLabel linkLabel1;
		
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
			this.linkLabel1 = new LinkLabel();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new Point(3,0);
			this.Description.Text = "TinySyncXL";
			
			// 
			// label1
			// 
			this.label1.Font = new Font("Microsoft Sans Serif",12f, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
			this.label1.Location = new Point(7, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(277, 208);
			this.label1.TabIndex = 1;
			this.label1.Text = "Welcome to TinySyncXL wizard demo that helps you to export contacts from your mobile into Microsoft Excel File";
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new Point(229, 256);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(66, 13);
			this.linkLabel1.TabIndex = 2;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "by SollaVel";
			this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// WelcomeStep
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.linkLabel1);
			this.Name = "WelcomeStep";
			this.NextStep = "ScannerStep";
			this.StepDescription = "TinySyncXL";
			this.StepTitle = "WelcomeStep";
			this.Controls.SetChildIndex(this.linkLabel1, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public WelcomeStep()
		{
			InitializeComponent();

			
			
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Process.Start passes the string to the shell, which opens it with the default
			// handler for that kind of address.
			System.Diagnostics.Process.Start("www.rallara.example");
		}
	}
}
