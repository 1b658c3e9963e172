using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TSWizards
{
	/// <summary>
	/// A page of the wizard. The wizard moves to the step named by NextStep or PreviousStep.
	/// </summary>
	public class BaseStep : UserControl
	{
		/// <summary>
		/// NextStep value that makes Next finish and close the wizard.
		/// </summary>
		public const string FinishStep = "FinishStep";

		protected Label Description;
		private string m_StepTitle = "";
		private string m_StepDescription = "";
		private string m_NextStep = "";
		private string m_PreviousStep = "";
		private bool m_IsFinished;
		private PageLayout m_PageLayout;
		private BaseWizard m_Wizard;

		/// <summary>
		/// Raised each time the wizard shows the step.
		/// </summary>
		public event ShowStepEventHandler ShowStep;
		/// <summary>
		/// Raised on Next before the wizard leaves the step; setting Cancel keeps the step.
		/// </summary>
		public event CancelEventHandler ValidateStep;

		public BaseStep()
		{
			this.Description = new Label();
			this.Description.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
			this.Description.Name = "Description";
			this.Description.TabIndex = 0;
		}

		#region Properties
		public string StepTitle
		{
			get { return m_StepTitle; }
			set { m_StepTitle = value; }
		}

		public string StepDescription
		{
			get { return m_StepDescription; }
			set { m_StepDescription = value; }
		}

		/// <summary>
		/// Name of the step Next shows, FinishStep to finish; empty disables Next.
		/// </summary>
		public string NextStep
		{
			get { return m_NextStep; }
			set
			{
				m_NextStep = value;
				if (m_Wizard != null)
					m_Wizard.UpdateButtons();
			}
		}

		/// <summary>
		/// Name of the step Back shows; empty disables Back.
		/// </summary>
		public string PreviousStep
		{
			get { return m_PreviousStep; }
			set
			{
				m_PreviousStep = value;
				if (m_Wizard != null)
					m_Wizard.UpdateButtons();
			}
		}

		/// <summary>
		/// The wizard's work is done once this step is shown, so closing it does not ask.
		/// </summary>
		public bool IsFinished
		{
			get { return m_IsFinished; }
			set { m_IsFinished = value; }
		}

		public PageLayout PageLayout
		{
			get { return m_PageLayout; }
			set { m_PageLayout = value; }
		}

		/// <summary>
		/// The wizard the step is registered in.
		/// </summary>
		public BaseWizard Wizard
		{
			get { return m_Wizard; }
		}
		#endregion

		#region Wizard calls
		internal void Attach(BaseWizard wizard)
		{
			m_Wizard = wizard;
		}

		internal void RaiseShowStep()
		{
			if (ShowStep != null)
				ShowStep(this, new ShowStepEventArgs());
		}

		internal bool RaiseValidateStep()
		{
			CancelEventArgs e = new CancelEventArgs();
			if (ValidateStep != null)
				ValidateStep(this, e);
			return !e.Cancel;
		}

		internal void Back()
		{
			OnBack();
		}

		/// <summary>
		/// Called on Back before the wizard shows PreviousStep.
		/// </summary>
		protected virtual void OnBack()
		{
		}
		#endregion
	}
}
