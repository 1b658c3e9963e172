/*
 * Delegate signature for handlers that take a sender and ShowStepEventArgs.
 */
namespace TSWizards
{
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);
}
