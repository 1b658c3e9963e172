namespace DraraVex.OBEX.BIP
{
	/// <summary>
	/// Byte-sized image transformations; IMG_STRETCH is zero, so it is the default value.
	/// </summary>
	public enum ImgTransformations : byte
	{
		IMG_FILL = 2,
		IMG_STRETCH = 0,
		IMT_CROP = 1
	}
}
