/*
 * Modal progress dialog that exports the phone's contacts to an xls file. The caller sets
 * FileName, PBInfo and SyncClient before ExportAll shows it. On load, RunExport starts on a worker
 * thread through the delegate's BeginInvoke. RunExport creates the file, downloads every vCard
 * through the sync client, parses the cards and writes them to the file. While the download runs,
 * a response handler counts END:VCARD markers to drive the progress bar. Every control update is
 * marshalled to the UI thread, and the dialog has no control box, so it can only be left through
 * Close once that button is enabled.
 */
using System;
using System.Windows.Forms;
using DraraVex.OBEX.Client;
using DraraVex.OBEX;
using DraraVex.OBEX.Headers;
using DraraVex.vFormats;
using DraraVex;
namespace TinySyncXL
{
	/// <summary>
	/// Summary description for ExportingForm.
	/// </summary>
	public class ExportingForm : System.Windows.Forms.Form
	{
		#region Data Members
		int num_records=0;
		string output_file;
		SyncDeviceInfo devInfo;
		PhoneBookInfo pbInfo;
		OBEXSyncClient syncClient;
		/// <summary>
		/// Text left after the last END:VCARD in one received chunk, joined to the front of the
		/// next chunk.
		/// </summary>
		string carryOver;
		#endregion
		#region Components
		delegate void StatusCallback(string str);
		delegate void UiAction();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lStatusBar;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label lNumRecords;
		private System.Windows.Forms.Button bClose;
		#endregion
		#region Properties
		public string FileName
		{
			get{ return output_file;}
			set{output_file=value;}
		}

		public SyncDeviceInfo DevInfo
		{
			get{ return devInfo;}
			set{devInfo=value;}
		}

		public PhoneBookInfo PBInfo
		{
			get{ return pbInfo;}
			set{pbInfo=value;}
		}

		public OBEXSyncClient SyncClient
		{
			get{return syncClient;}
			set{ syncClient=value;}
		}
		#endregion
		public ExportingForm()
		{
			
			InitializeComponent();
		}
		#region Methods
		public void ExportAll()
		{
			ShowDialog();
		}


		#endregion

		#region Private Methods

		/// <summary>
		/// Runs off the UI thread, so every control update goes through the marshalling helpers.
		/// A failure is shown in the status bar; the finally block still enables Close.
		/// </summary>
		private void RunExport()
		{
			try
			{
				SetStatusBar("generating xls file");
				XLHelper.CreateStructuredFile(output_file);
				SetStatusBar(output_file + " created\nreading contacts...");
				ContactsManager cMgr = syncClient.ManageContacts();
				// The handler is attached for the contact download so progress counts records as
				// they arrive; the finally block takes it off, even when the download fails.
				syncClient.OnRecvResponse+=new OBEXClient.OnReceivingResponse(syncClient_OnRecvResponse);
				num_records=0;
				// Both counters are reset before the download starts.
				carryOver="";
				byte[] records = cMgr.GetAllContacts();
				SetStatusBar("parsing contacts...");
				VCard[] contacts = vCardParser.GetCards(records);
				SetStatusBar(contacts.Length + " contacts parsed\nexporting to file");
				int num_exp = XLHelper.ExportContacts(output_file,contacts);
				SetStatusBar(num_exp + " records added.\nDone!");
			}
			catch(Exception ex)
			{
				// The failure message replaces the status text; the records already counted stay
				// on the progress bar.
				SetStatusBar("export failed:\n" + ex.Message);
			}
			finally
			{
				syncClient.OnRecvResponse-=new OBEXClient.OnReceivingResponse(syncClient_OnRecvResponse);
				EnableCloseButton();
				
			}
		}

		private void SetStatusBar(string str)
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks the worker until the label has been updated on the UI thread.
				this.Invoke(new StatusCallback(SetStatusBar),new object[]{str});
			} 
			else 
			{
				lStatusBar.Text = str;
			}

		}


		/// <summary>
		/// Counts END:VCARD markers as body chunks arrive; text after the last marker is kept in
		/// carryOver in case a marker is split across packets.
		/// </summary>
		private void syncClient_OnRecvResponse(OBEXResponse resp)
		{
			try
			{
				byte[] data = resp.GetBodyHeaders();
				string s;
				
				if (carryOver.Length >0) 
				{
					s=carryOver + BTUtils.ByteArrayToString(data);
				} 
				else
				{
					s=BTUtils.ByteArrayToString(data);
				}
				carryOver="";
				while(s.Length> 0)
				{
					// A marker split across packets is still counted: a chunk ending "END:VC" is
					// kept whole in carryOver, and the next chunk starting "ARD" completes the
					// marker.
					int ends = s.IndexOf("END:VCARD");
					if (ends ==-1)
					{
						if (s.Length > 0)
							carryOver+=s;

						break;
					}
					s=s.Substring(ends + "END:VCARD".Length);
					num_records++;
					UpdateProgress();
				}
			}
			catch{}
		}

	
		/// <summary>
		/// Enables the close button once the export has finished
		/// </summary>
		private void EnableCloseButton()
		{
			if (this.InvokeRequired)
			{
				// EndInvoke right after BeginInvoke makes the worker wait until the UI thread has
				// enabled the button.
				IAsyncResult result= this.BeginInvoke(new UiAction(EnableCloseButton),null);
				this.EndInvoke(result);
			} 
			else 
			{
				bClose.Enabled=true;
			}
		}

		/// <summary>
		/// Completion callback for the BeginInvoke in ExportingForm_Load; it enables Close as well.
		/// </summary>
		private void ExportDone(IAsyncResult ar)
		{
			EnableCloseButton();
		}
		

		private void UpdateProgress()
		{
			if (this.InvokeRequired)
			{
				IAsyncResult result= this.BeginInvoke(new UiAction(UpdateProgress),null);
				this.EndInvoke(result);
			} 
			else 
			{
				// Shows the count against the phone book's TotalRecord, which is also the progress
				// bar maximum.
				lNumRecords.Text=num_records + " of " + pbInfo.TotalRecord;
				progressBar1.PerformStep();
			}
		}
		#endregion
		#region Protected Methods
		private void ExportingForm_Load(object sender, System.EventArgs e)
		{
			// The maximum is set before the worker starts; each counted record then moves the bar
			// by its step of 1.
			progressBar1.Maximum=pbInfo.TotalRecord;
			MethodInvoker mi = new MethodInvoker(RunExport);
			// ExportDone runs on the worker after RunExport returns and enables Close again,
			// though RunExport's finally block has already enabled it.
			mi.BeginInvoke(new AsyncCallback(ExportDone),null);
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lStatusBar = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lNumRecords = new System.Windows.Forms.Label();
			this.bClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lStatusBar
			// 
			this.lStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lStatusBar.Location = new System.Drawing.Point(0, 9);
			this.lStatusBar.Name = "lStatusBar";
			this.lStatusBar.Size = new System.Drawing.Size(494, 54);
			this.lStatusBar.TabIndex = 0;
			this.lStatusBar.Text = "label1";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(4, 66);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(476, 23);
			this.progressBar1.Step = 1;
			this.progressBar1.TabIndex = 1;
			// 
			// lNumRecords
			// 
			this.lNumRecords.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lNumRecords.Location = new System.Drawing.Point(194, 92);
			this.lNumRecords.Name = "label1";
			this.lNumRecords.Size = new System.Drawing.Size(100, 23);
			this.lNumRecords.TabIndex = 2;
			this.lNumRecords.Text = "label1";
			// 
			// bClose
			// 
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bClose.Enabled = false;
			this.bClose.Location = new System.Drawing.Point(405, 127);
			this.bClose.Name = "button1";
			this.bClose.Size = new System.Drawing.Size(75, 23);
			this.bClose.TabIndex = 3;
			this.bClose.Text = "Close";
			this.bClose.UseVisualStyleBackColor = true;
			// 
			// ExportingForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(492, 162);
			this.ControlBox = false;
			this.Controls.Add(this.bClose);
			this.Controls.Add(this.lNumRecords);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.lStatusBar);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(500, 200);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 200);
			this.Name = "ExportingForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Export in progess ...";
			this.Load += new System.EventHandler(this.ExportingForm_Load);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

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
	}
}
