/*
 * Hosts named step controls in one form and moves between them. AddStep registers and hides each
 * step, OnLoad shows FirstStep, and Next and Back look up the shown step's NextStep or
 * PreviousStep name and pass it to ShowPage. ShowPage hides the old step, places the new one below
 * the header or over the whole page area according to its PageLayout, raises ShowStep and then
 * refreshes the buttons. Steps call UpdateButtons themselves when their NextStep or PreviousStep
 * changes, so the buttons always follow m_Current. Closing asks first unless Next finished the
 * wizard, the shown step has IsFinished set, or AllowClose is AlwaysAllow.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TSWizards
{
	/// <summary>
	/// The wizard form: holds the steps by name and moves between them with Back, Next and Cancel.
	/// </summary>
	public class BaseWizard : Form
	{
		#region Data Members
		private WizardStepDictionary m_Steps = new WizardStepDictionary();
		private string m_FirstStep = "";
		/// <summary>
		/// The visible step; it stays null until OnLoad's first ShowPage, which is why
		/// UpdateButtons and OnFormClosing check it.
		/// </summary>
		private BaseStep m_Current;
		private AllowClose m_AllowClose = AllowClose.Ask;
		/// <summary>
		/// Set only when Next is pressed on a step whose NextStep is FinishStep, so the Close that
		/// follows skips the question.
		/// </summary>
		private bool m_Finished;
		#endregion

		#region Components
		private Panel header;
		private Label titleLabel;
		private Label descriptionLabel;
		private Button backButton;
		private Button nextButton;
		private Button cancelButton;
		#endregion

		public BaseWizard()
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// Name of the step shown when the wizard opens.
		/// </summary>
		public string FirstStep
		{
			get { return m_FirstStep; }
			set { m_FirstStep = value; }
		}

		/// <summary>
		/// Ask: closing before the wizard is finished asks first; AlwaysAllow: closes at once.
		/// </summary>
		public AllowClose AllowClose
		{
			get { return m_AllowClose; }
			set { m_AllowClose = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Registers a step under the name NextStep, PreviousStep and GetStep use.
		/// </summary>
		public void AddStep(string name, BaseStep step)
		{
			m_Steps.Add(name, step);
			// Attach lets the step's NextStep and PreviousStep setters reach UpdateButtons; the
			// step stays hidden as a child control until ShowPage positions and shows it.
			step.Attach(this);
			step.Visible = false;
			this.Controls.Add(step);
		}

		public BaseStep GetStep(string name)
		{
			return m_Steps[name];
		}

		/// <summary>
		/// Sets Back and Next from the shown step's PreviousStep and NextStep.
		/// </summary>
		internal void UpdateButtons()
		{
			if (m_Current == null)
				return;
			// A null or empty name disables the button: NextStep "" greys out Next while
			// PreviousStep "ScannerStep" keeps Back enabled.
			backButton.Enabled = m_Current.PreviousStep != null && m_Current.PreviousStep.Length > 0;
			nextButton.Enabled = m_Current.NextStep != null && m_Current.NextStep.Length > 0;
			// Only the exact FinishStep string relabels Next as Finish, and OnNext then closes the
			// form instead of showing a page.
			nextButton.Text = m_Current.NextStep == BaseStep.FinishStep ? "Finish" : "Next >";
		}
		#endregion

		#region Private Methods
		private void ShowPage(string name)
		{
			BaseStep step = m_Steps[name];
			if (m_Current != null)
				m_Current.Visible = false;
			m_Current = step;
			if (step.PageLayout == PageLayout.InteriorPage)
			{
				titleLabel.Text = step.StepTitle;
				descriptionLabel.Text = step.StepDescription;
				header.Visible = true;
				// The step fills the gap from the header's bottom to 12 pixels above the buttons:
				// with the 60-pixel header and buttons at 326, it is 460 by 254 at y 60.
				step.Bounds = new Rectangle(0, header.Bottom, header.Width, backButton.Top - 12 - header.Bottom);
			}
			else
			{
				header.Visible = false;
				// Without the header the step starts at the top, so it is 460 by 314.
				step.Bounds = new Rectangle(0, 0, header.Width, backButton.Top - 12);
			}
			step.Visible = true;
			// ShowStep handlers run before the buttons are set, so any NextStep or PreviousStep
			// they change is what the buttons end up showing.
			step.RaiseShowStep();
			UpdateButtons();
		}

		private void OnNext(object sender, EventArgs e)
		{
			BaseStep step = m_Current;
			// A ValidateStep handler that sets Cancel keeps this step shown and the wizard open.
			if (!step.RaiseValidateStep())
				return;
			if (step.NextStep == BaseStep.FinishStep)
			{
				m_Finished = true;
				Close();
				return;
			}
			ShowPage(step.NextStep);
		}

		private void OnBack(object sender, EventArgs e)
		{
			BaseStep step = m_Current;
			// OnBack runs before PreviousStep is read, so an override can change PreviousStep to
			// pick the page Back shows.
			step.Back();
			ShowPage(step.PreviousStep);
		}

		private void OnCancel(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region Protected Methods
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The first page is shown on load rather than in the constructor, so steps added and
			// FirstStep set in a derived constructor are already in place.
			ShowPage(m_FirstStep);
		}

		/// <summary>
		/// Asks before an unfinished wizard closes unless AllowClose is AlwaysAllow.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			bool finished = m_Finished || (m_Current != null && m_Current.IsFinished);
			if (!finished && m_AllowClose != AllowClose.AlwaysAllow)
			{
				// Any answer other than Yes cancels the close.
				if (MessageBox.Show(this, "Do you want to close the wizard?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					e.Cancel = true;
			}
			base.OnFormClosing(e);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.header = new Panel();
			this.titleLabel = new Label();
			this.descriptionLabel = new Label();
			this.backButton = new Button();
			this.nextButton = new Button();
			this.cancelButton = new Button();
			this.header.SuspendLayout();
			this.SuspendLayout();
			// 
			// header
			// 
			this.header.BackColor = Color.White;
			this.header.Controls.Add(this.titleLabel);
			this.header.Controls.Add(this.descriptionLabel);
			this.header.Location = new Point(0, 0);
			this.header.Name = "header";
			this.header.Size = new Size(460, 60);
			this.header.Visible = false;
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
			this.titleLabel.Location = new Point(10, 8);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new Size(440, 20);
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Location = new Point(20, 30);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new Size(430, 26);
			// 
			// backButton
			// 
			this.backButton.Enabled = false;
			this.backButton.Location = new Point(200, 326);
			this.backButton.Name = "backButton";
			this.backButton.Size = new Size(75, 23);
			this.backButton.TabIndex = 1;
			this.backButton.Text = "< Back";
			this.backButton.Click += new EventHandler(this.OnBack);
			// 
			// nextButton
			// 
			this.nextButton.Enabled = false;
			this.nextButton.Location = new Point(280, 326);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new Size(75, 23);
			this.nextButton.TabIndex = 0;
			this.nextButton.Text = "Next >";
			this.nextButton.Click += new EventHandler(this.OnNext);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new Point(372, 326);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new EventHandler(this.OnCancel);
			// 
			// BaseWizard
			// 
			this.ClientSize = new Size(460, 360);
			this.Controls.Add(this.header);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "BaseWizard";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.header.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
