/*
 * Page layout kinds; InteriorPage is zero, so it is the default.
 */
namespace TSWizards
{
	public enum PageLayout
	{
		ExteriorPage = 1,
		InteriorPage = 0,
		None = 2
	}
}
