/*
 * Anchor kinds in which SAT_BOTH 3 equals SAT_COUNTER 1 plus SAT_TIMESTAMP 2.
 */
namespace DraraVex.vFormats
{
	public enum SYNC_ANCHOR_TYPE
	{
		SAT_BOTH = 3,
		SAT_COUNTER = 1,
		SAT_NONE = 0,
		SAT_TIMESTAMP = 2
	}
}
