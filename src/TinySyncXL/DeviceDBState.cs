/*
 * Device database states, with UNKNOWN_DEV as the zero default value.
 */
namespace TinySyncXL
{
	public enum DeviceDBState
	{
		FILE_FOUND = 4,
		FILE_MISSING = 3,
		NO_ANCHOR = 2,
		UNKNOWN_DEV = 0,
		UNKNOWN_PB = 1
	}
}
