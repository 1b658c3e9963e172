/*
 * Image format description: encoding and pixel strings plus a maximum size.
 */
namespace DraraVex.OBEX.BIP
{
	public struct ImgFormat
	{
		public string Encoding;
		public string Pixel;
		public uint MaxSize;
	}
}
