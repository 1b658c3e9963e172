/*
 * A wizard page offering actions on a connected phone. The caller supplies the device info,
 * phone-book info and OBEX sync client through properties. Only the export button has a click
 * handler: it asks for an .xls file name and passes that name and the three objects to an
 * ExportingForm. When ValidateStep fires, an open sync client is disconnected.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using DraraVex;
using DraraVex.vFormats;
using DraraVex.OBEX.Client;
using DraraVex.Comm;


namespace TinySyncXL
{
	public class ActionsStep : TSWizards.BaseInteriorStep
	{
		private IContainer components;
        private Button exportBtn;
		private Button importBtn;
		private Button clearBtn;
		private Button reloadBtn;
		private Button syncBtn;
		private ImageList imageList1;
        private Label statusTxt;
        private Label label1;
        private Label label2;
		private Button button1;


        private SyncDeviceInfo devInfo;
		public SyncDeviceInfo DevInfo
		{
			get{ return devInfo;}
			set{devInfo = value;}
		}

        private PhoneBookInfo pbInfo;
		public PhoneBookInfo PBInfo
		{
			get{ return pbInfo;}
			set{pbInfo = value;}
		}

        private OBEXSyncClient syncClient;

		public ActionsStep()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionsStep));
            this.importBtn = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.clearBtn = new System.Windows.Forms.Button();
            this.reloadBtn = new System.Windows.Forms.Button();
            this.syncBtn = new System.Windows.Forms.Button();
            this.exportBtn = new System.Windows.Forms.Button();
            this.statusTxt = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Text = "Please select action";

            // 
            // importBtn
            // 
            this.importBtn.Enabled = false;
            this.importBtn.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.importBtn.ImageIndex = 3;
            this.importBtn.ImageList = this.imageList1;
            this.importBtn.Location = new System.Drawing.Point(3, 92);
            this.importBtn.Name = "importBtn";
            this.importBtn.Size = new System.Drawing.Size(125, 26);
            this.importBtn.TabIndex = 2;
            this.importBtn.Text = "import from file";
            this.importBtn.UseVisualStyleBackColor = true;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "sync.ico");
            this.imageList1.Images.SetKeyName(1, "clear.ico");
            this.imageList1.Images.SetKeyName(2, "export.ico");
            this.imageList1.Images.SetKeyName(3, "import.ico");
            this.imageList1.Images.SetKeyName(4, "override.ico");
            // 
            // clearBtn
            // 
            this.clearBtn.Enabled = false;
            this.clearBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.clearBtn.ForeColor = System.Drawing.Color.Red;
            this.clearBtn.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.clearBtn.ImageIndex = 4;
            this.clearBtn.ImageList = this.imageList1;
            this.clearBtn.Location = new System.Drawing.Point(3, 150);
            this.clearBtn.Name = "clearBtn";
            this.clearBtn.Size = new System.Drawing.Size(125, 26);
            this.clearBtn.TabIndex = 4;
            this.clearBtn.Text = "clear device";
            this.clearBtn.UseVisualStyleBackColor = true;
            // 
            // reloadBtn
            // 
            this.reloadBtn.Enabled = false;
            this.reloadBtn.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.reloadBtn.ImageIndex = 1;
            this.reloadBtn.ImageList = this.imageList1;
            this.reloadBtn.Location = new System.Drawing.Point(3, 121);
            this.reloadBtn.Name = "reloadBtn";
            this.reloadBtn.Size = new System.Drawing.Size(125, 26);
            this.reloadBtn.TabIndex = 3;
            this.reloadBtn.Text = "override device";
            this.reloadBtn.UseVisualStyleBackColor = true;
            // 
            // syncBtn
            // 
            this.syncBtn.Enabled = false;
            this.syncBtn.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.syncBtn.ImageIndex = 0;
            this.syncBtn.ImageList = this.imageList1;
            this.syncBtn.Location = new System.Drawing.Point(3, 179);
            this.syncBtn.Name = "syncBtn";
            this.syncBtn.Size = new System.Drawing.Size(125, 26);
            this.syncBtn.TabIndex = 5;
            this.syncBtn.Text = "sync device";
            this.syncBtn.UseVisualStyleBackColor = true;
            // 
            // exportBtn
            // 
            this.exportBtn.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.exportBtn.ImageIndex = 2;
            this.exportBtn.ImageList = this.imageList1;
            this.exportBtn.Location = new System.Drawing.Point(3, 65);
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.Size = new System.Drawing.Size(125, 26);
            this.exportBtn.TabIndex = 1;
            this.exportBtn.Text = "export to file ...";
            this.exportBtn.UseVisualStyleBackColor = true;
            this.exportBtn.Click += new System.EventHandler(this.OnExport);
            // 
            // statusTxt
            // 
            this.statusTxt.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.statusTxt.Location = new System.Drawing.Point(8, 6);
            this.statusTxt.Name = "statusTxt";
            this.statusTxt.Size = new System.Drawing.Size(423, 56);
            this.statusTxt.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(134, 65);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(297, 26);
            this.label1.TabIndex = 7;
            this.label1.Text = "Press this to export all your contacts into Microsoft Excel file";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(134, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(297, 113);
            this.label2.TabIndex = 8;
            this.label2.Text = "These require full version of the prdouct. Please visit www.rallara.info for mor" +
                "e details";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.button1.ImageIndex = 0;
            this.button1.ImageList = this.imageList1;
            this.button1.Location = new System.Drawing.Point(3, 207);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(125, 26);
            this.button1.TabIndex = 9;
            this.button1.Text = "manage contacts";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // ActionsStep
            // 
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.statusTxt);
            this.Controls.Add(this.syncBtn);
            this.Controls.Add(this.clearBtn);
            this.Controls.Add(this.reloadBtn);
            this.Controls.Add(this.importBtn);
            this.Controls.Add(this.exportBtn);
            this.IsFinished = true;
            this.Name = "ActionsStep";
            this.NextStep = FinishStep;
            this.PreviousStep = "ConnectStep";
            this.StepDescription = "Please select action";
            this.StepTitle = "ActionsStep";
            this.ShowStep += new TSWizards.ShowStepEventHandler(this.ActionsStep_ShowStep);
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.ActionsStep_ValidateStep);
            this.Controls.SetChildIndex(this.exportBtn, 0);
            this.Controls.SetChildIndex(this.importBtn, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.reloadBtn, 0);
            this.Controls.SetChildIndex(this.clearBtn, 0);	
            this.Controls.SetChildIndex(this.syncBtn, 0);	
            this.Controls.SetChildIndex(this.statusTxt, 0);	
            this.Controls.SetChildIndex(this.label1, 0);	
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.button1, 0);
            this.ResumeLayout(false);

		}
        #endregion
        protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose(disposing);
		}

        public OBEXSyncClient SyncClient
        {
            get { return syncClient; }
            set { syncClient = value; }
        }


        #region Event Handlers/implementers

		/// <summary>
		/// Wired to ShowStep, this handler does nothing when the step is shown.
		/// </summary>
		private void ActionsStep_ShowStep(object sender, TSWizards.ShowStepEventArgs e)
		{
		}

        private void OnExport(object sender, EventArgs e)
        {
            SaveFileDialog fDlg = new SaveFileDialog();
            fDlg.DefaultExt = "xls";
            fDlg.Filter = "Microsoft Excel File (*.xls)|*.xls";
            fDlg.AddExtension = true;
            fDlg.OverwritePrompt = true;
            fDlg.CheckPathExists = true;
            fDlg.Title = "Please select name and location for the expport file";
            fDlg.ValidateNames = true;
            // Any result other than Cancel goes on to export with the chosen file name.
            if (DialogResult.Cancel == fDlg.ShowDialog(this))
            {
                return;
            }
            ExportingForm exportingForm = new ExportingForm();
            exportingForm.FileName = fDlg.FileName;
            exportingForm.DevInfo = this.DevInfo;
            exportingForm.PBInfo = this.PBInfo;
            exportingForm.SyncClient = this.SyncClient;
            exportingForm.ExportAll();

        }

        private void ActionsStep_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
		{            
            // Errors from disconnecting are swallowed and e.Cancel is never set, so validation
            // never holds the wizard on this step.
            try
            {
				// The connection is fetched before Disconnect so that the OBEX session ends first
				// and the underlying link is closed afterwards.
				if (syncClient != null && syncClient.IsConected)
				{
					ClientConnection conn = syncClient.GetClientConnection();
					syncClient.Disconnect();
					conn.disconnect();
				}
            }
            catch
            {
            }
		}
		#endregion
	}
}
