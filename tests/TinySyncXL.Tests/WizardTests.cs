/*
 * Drives TSWizards' BaseWizard through its named buttons. Steps are PlainStep instances that count
 * shows and back moves and can refuse validation. Click presses a button and pumps the message
 * loop so the wizard reacts before the next assert. One test walks next, back and finish over
 * three steps; the other checks that cancelling asks a question unless closing is always allowed,
 * using a timer to close that question.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;
using Xunit;

// libgdiplus looks fonts up through fontconfig, which is not safe from two threads: forms are built one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TinySyncXL.Tests
{
	/// <summary>
	/// TSWizards navigation driven through the wizard form's own buttons (needs an X display).
	/// </summary>
	public class WizardTests
	{
		private class PlainStep : BaseInteriorStep
		{
			/// <summary>
			/// Backs and Shows are counted by OnBack and Shown, and Refuse is read by Validate, so
			/// a test can see which hooks the wizard ran.
			/// </summary>
			public int Backs;
			public int Shows;
			public bool Refuse;

			public PlainStep(string previous, string next)
			{
				PreviousStep = previous;
				NextStep = next;
				ShowStep += new ShowStepEventHandler(Shown);
				ValidateStep += new CancelEventHandler(Validate);
			}

			private void Shown(object sender, ShowStepEventArgs e)
			{
				Shows++;
			}

			private void Validate(object sender, CancelEventArgs e)
			{
				e.Cancel = Refuse;
			}

			protected override void OnBack()
			{
				Backs++;
			}
		}

		private static void Click(Form form, string button)
		{
			// Searches child controls by name recursively and requires the button to be enabled.
			// DoEvents then lets the resulting step change run.
			Button b = (Button)form.Controls.Find(button, true)[0];
			Assert.True(b.Enabled, button + " disabled");
			b.PerformClick();
			Application.DoEvents();
		}

		private static bool Enabled(Form form, string button)
		{
			return form.Controls.Find(button, true)[0].Enabled;
		}

		[Fact]
		public void NextBackAndFinishFollowTheSteps()
		{
			PlainStep one = new PlainStep("", "two");
			PlainStep two = new PlainStep("one", "");
			PlainStep three = new PlainStep("two", BaseStep.FinishStep);
			BaseWizard wizard = new BaseWizard();
			wizard.AllowClose = AllowClose.AlwaysAllow;
			wizard.AddStep("one", one);
			wizard.AddStep("two", two);
			wizard.AddStep("three", three);
			wizard.FirstStep = "one";
			try
			{
				wizard.Show();
				Application.DoEvents();
				Assert.True(one.Visible);
				Assert.Equal(1, one.Shows);
				// The first step has an empty previous step, so Back is disabled.
				Assert.False(Enabled(wizard, "backButton"));

				// Validation is cancelled, so Next stays on one and two is never shown.
				one.Refuse = true;
				Click(wizard, "nextButton");
				Assert.True(one.Visible);
				Assert.Equal(0, two.Shows);

				one.Refuse = false;
				Click(wizard, "nextButton");
				Assert.True(two.Visible && !one.Visible);
				Assert.Equal(1, two.Shows);
				// Two's next step is empty, so Next is disabled until NextStep is set, which
				// re-enables it at once.
				Assert.False(Enabled(wizard, "nextButton"));
				two.NextStep = "three";
				Assert.True(Enabled(wizard, "nextButton"));

				// Back calls two's OnBack and shows one again, so one has now been shown twice.
				Click(wizard, "backButton");
				Assert.Equal(1, two.Backs);
				Assert.True(one.Visible && !two.Visible);
				Assert.Equal(2, one.Shows);

				Click(wizard, "nextButton");
				Click(wizard, "nextButton");
				Assert.True(three.Visible);
				// The last step's next step is FinishStep, which turns Next into Finish and closes
				// the wizard when clicked.
				Assert.Equal("Finish", wizard.Controls.Find("nextButton", true)[0].Text);
				Click(wizard, "nextButton");
				Assert.False(wizard.Visible);
			}
			finally
			{
				wizard.Dispose();
			}
		}

		private int m_Asked;

		/// <summary>
		/// Dismisses the question box without "Yes", which keeps the wizard open.
		/// </summary>
		private void DismissQuestion(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms)
			{
				// The first open form that is not the wizard is taken to be the question box.
				if (!(f is BaseWizard))
				{
					m_Asked++;
					f.Close();
					return;
				}
			}
		}

		[Fact]
		public void CancelAsksUnlessAlwaysAllow()
		{
			BaseWizard wizard = new BaseWizard();
			wizard.AddStep("one", new PlainStep("", "one"));
			wizard.FirstStep = "one";
			Timer timer = new Timer();
			timer.Interval = 50;
			// A Windows Forms timer ticks on the UI thread even while the question box runs its
			// modal loop, so DismissQuestion can close it.
			timer.Tick += new EventHandler(DismissQuestion);
			try
			{
				wizard.Show();
				Application.DoEvents();
				timer.Start();
				Click(wizard, "cancelButton");
				// With the default close setting, Cancel asks once and, without a Yes, the wizard
				// stays open.
				Assert.Equal(1, m_Asked);
				Assert.True(wizard.Visible);
				wizard.AllowClose = AllowClose.AlwaysAllow;
				// With AlwaysAllow, Cancel closes without a question, so the count stays at 1.
				Click(wizard, "cancelButton");
				Assert.Equal(1, m_Asked);
				Assert.False(wizard.Visible);
			}
			finally
			{
				timer.Dispose();
				wizard.Dispose();
			}
		}
	}
}
