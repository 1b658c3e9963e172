/*
 * OBEX response codes, each with final bit 0x80 set; for example, OK is 0xA0.
 */
namespace DraraVex.OBEX
{
	public enum OBEXRespCode : byte
	{
		OBEX_CONTINUE = 0x90,
		OBEX_OK = 160,
		OBEX_BAD_REQUEST = 0xc0,
		OBEX_FORBIDDEN = 0xc3,
		OBEX_NOT_FOUND = 0xc4,
		OBEX_SERVER_ERROR = 0xd0,
		OBEX_SEVICE_UA = 0xd3
	}
}
