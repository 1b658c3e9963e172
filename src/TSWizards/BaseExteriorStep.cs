/*
 * A white wizard step laid out as an exterior page. The constructor runs the designer setup, which
 * colours and sizes the inherited Description control. Dispose releases the designer components
 * and then the base step.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TSWizards
{
    public class BaseExteriorStep : BaseStep
	{
		private IContainer components;
		public BaseExteriorStep()
		{            
			InitializeComponent();
		}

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
            this.Description.BackColor = Color.White;
            this.Description.Size = new Size(308, 48);
            // 
            // BaseExteriorStep
            // 
            this.BackColor = Color.White;
            this.Controls.AddRange(new Control[] { this.Description });
            this.Name = "BaseExteriorStep";
            this.PageLayout = TSWizards.PageLayout.ExteriorPage;
            this.Size = new Size(324, 313);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
