/*
 * OBEX operation codes in which bit 0x80 is the final flag, so GET_FINAL 0x83 is GET 3 | 0x80.
 */
namespace DraraVex.OBEX
{
	public enum OBEXOpCode : byte
	{
		OBEX_CONNECT = 0x80,
		OBEX_DISCONNECT = 0x81,
		OBEX_GET = 3,
		OBEX_GET_FINAL = 0x83,
		OBEX_PUT = 2,
		OBEX_PUT_FINAL = 130,
		OBEX_SET_PATH = 0x85,
		OBEX_ABORT = 0xff
	}
}
