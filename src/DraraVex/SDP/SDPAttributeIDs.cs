/*
 * Two-byte identifiers naming fields of an SDP service record, for example SERVICE_NAME 0x100.
 */
namespace DraraVex.SDP
{
	public enum SDPAttributeIDs : ushort
	{
		BT_PROFILES = 9,
		PROTOCOL_STACK_LIST = 4,
		RECORD_HANDLE = 0,
		SERVICE_CLASS_ID_LIST = 1,
		SERVICE_NAME = 0x100,
		SUPPORTED_CAPS = 0x310,
		SUPPORTED_FEATURES = 0x311,
		SUPPORTED_FORMATS = 0x303,
		SUPPORTED_FUNCS = 0x312,
		SUPPORTED_SIZE = 0x313
	}
}
