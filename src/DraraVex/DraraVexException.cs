using System;
using DraraVex.OBEX;

namespace DraraVex
{
	/// <summary>
	/// Base of the exceptions the library throws.
	/// </summary>
	public class DraraVexException : Exception
	{
		public DraraVexException(string message) : base(message)
		{
		}

		/// <summary>
		/// A raw address record whose address family is not the one expected.
		/// </summary>
		public class UnexpectedHeaderException : DraraVexException
		{
			public UnexpectedHeaderException(ushort HeaderId)
				: base("Unexpected header id " + HeaderId)
			{
			}
		}

		/// <summary>
		/// A data element tag that has no meaning where it was found.
		/// </summary>
		public class UnknownTagException : DraraVexException
		{
			public UnknownTagException(byte Tag)
				: base("Unknown data element tag 0x" + Tag.ToString("X2"))
			{
			}
		}

		/// <summary>
		/// The remote OBEX peer answered with a response code other than the one expected.
		/// </summary>
		public class OBEXException : DraraVexException
		{
			private OBEXRespCode m_ResponseCode;

			public OBEXException(OBEXRespCode ResponseCode)
				: base("OBEX request failed: " + ResponseCode)
			{
				m_ResponseCode = ResponseCode;
			}

			public OBEXRespCode ResponseCode
			{
				get { return m_ResponseCode; }
			}
		}
	}
}
