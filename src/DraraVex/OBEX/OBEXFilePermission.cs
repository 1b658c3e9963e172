/*
 * Combinable byte flags; for example Read|Write|Delete gives 7.
 */
namespace DraraVex.OBEX
{
	using System;

	[Flags]
	public enum OBEXFilePermission : byte
	{
		Delete = 4,
		Read = 1,
		Write = 2
	}
}
