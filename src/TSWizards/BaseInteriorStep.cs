using System.Drawing;
using System.Windows.Forms;

namespace TSWizards
{
	/// <summary>
	/// A page shown under the wizard's header; the header shows StepTitle and StepDescription,
	/// so the Description label stays hidden.
	/// </summary>
	public class BaseInteriorStep : BaseStep
	{
		public BaseInteriorStep()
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
			// 
			// Description
			// 
			this.Description.Visible = false;
			// 
			// BaseInteriorStep
			// 
			this.Controls.AddRange(new Control[] { this.Description });
			this.Name = "BaseInteriorStep";
			this.PageLayout = TSWizards.PageLayout.InteriorPage;
			this.Size = new Size(460, 252);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
