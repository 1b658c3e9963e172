/*
 * SDP data element header bytes: the high five bits give the type and the low three bits the size
 * index. So 0x35 is a sequence (type 6) followed by a one-byte length, and 0x19 is a two-byte
 * UUID.
 */
namespace DraraVex.SDP
{
	public enum DataElemtTag : byte
	{
		BOOL_VALUE = 40,
		DATALT1_VALUE = 0x3d,
		DATALT2_VALUE = 0x3e,
		DATALT4_VALUE = 0x3f,
		DATSEQ1_VALUE = 0x35,
		DATSEQ2_VALUE = 0x36,
		DATSEQ4_VALUE = 0x37,
		INT1_VALUE = 0x10,
		INT16_VALUE = 20,
		INT2_VALUE = 0x11,
		INT4_VALUE = 0x12,
		INT8_VALUE = 0x13,
		NULL_VALUE = 0,
		STRING1_VALUE = 0x25,
		STRING2_VALUE = 0x26,
		STRING4_VALUE = 0x27,
		UINT1_VALUE = 8,
		UINT16_VALUE = 12,
		UINT2_VALUE = 9,
		UINT4_VALUE = 10,
		UINT8_VALUE = 11,
		URL1_VALUE = 0x45,
		URL2_VALUE = 70,
		URL4_VALUE = 0x47,
		UUID_VALUE = 0x1c,
		UUID16_VALUE = 0x19
	}
}
