/*
 * OBEX header identifiers, whose top two bits set the encoding: 0x00 Unicode text, 0x40 byte
 * sequence, 0x80 one byte, 0xC0 four-byte value. For example, OBEX_LENGTH 0xc3 is a four-byte
 * value.
 */
namespace DraraVex.OBEX
{
	public enum OBEXHeaderType : byte
	{
		BIP_IMG_DESCRIPTOR = 0x71,
		BIP_IMG_HANDLE = 0x30,
		OBEX_APP_PARAMS = 0x4c,
		OBEX_AUTH_CHALANGE = 0x4d,
		OBEX_AUTH_RESPONSE = 0x4e,
		OBEX_BODY = 0x48,
		OBEX_CONNECTION_ID = 0xcb,
		OBEX_COUNT = 0xc0,
		OBEX_DESCRIPTION = 5,
		OBEX_END_OF_BODY = 0x49,
		OBEX_HTTP = 0x47,
		OBEX_LENGTH = 0xc3,
		OBEX_NAME = 1,
		OBEX_OBJECT_CLASS = 0x4f,
		OBEX_PALM_CREATOR_ID = 0xcf,
		OBEX_TARGET = 70,
		OBEX_TIME = 0xc4,
		OBEX_TIME_ISO = 0x44,
		OBEX_TYPE = 0x42,
		OBEX_WHO = 0x4a
	}
}
