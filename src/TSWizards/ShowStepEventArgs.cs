using System;

namespace TSWizards
{
	/// <summary>
	/// Arguments of the ShowStep event a step gets each time the wizard shows it.
	/// </summary>
	public class ShowStepEventArgs : EventArgs
	{
	}
}
