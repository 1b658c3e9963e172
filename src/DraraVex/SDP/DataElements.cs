using System;
using System.Collections;
using System.IO;

namespace DraraVex.SDP
{
	/// <summary>
	/// An SDP data element. The plain element is the nil element, a lone NULL_VALUE tag.
	/// </summary>
	public class DataElement
	{
		/// <summary>
		/// Marshalls the data element: its type-and-size tag, then its length and data.
		/// </summary>
		/// <returns>byte array containg the marshalled data.</returns>
		public virtual byte[] Marshall()
		{
			return new byte[] {(byte)DataElemtTag.NULL_VALUE};
		}

		/// <summary>
		/// Writes a tag of variable size, choosing the 1, 2 or 4 byte length that fits the data.
		/// </summary>
		internal static byte[] MarshallVariable(DataElemtTag Tag1, byte[] Data)
		{
			int lenSize = Data.Length < 0x100 ? 1 : (Data.Length < 0x10000 ? 2 : 4);
			byte[] ret = new byte[1 + lenSize + Data.Length];
			// The 2 and 4 byte tags follow the 1 byte tag of the same type.
			ret[0] = (byte)((byte)Tag1 + (lenSize == 4 ? 2 : lenSize - 1));
			BTUtils.MarshalInt(ret, 1, (ulong)Data.Length, lenSize);
			Array.Copy(Data, 0, ret, 1 + lenSize, Data.Length);
			return ret;
		}
	}

	/// <summary>
	/// A text string element, UTF-8 encoded.
	/// </summary>
	public class StringDataElement : DataElement
	{
		private string m_Value;

		public StringDataElement(string Value)
		{
			m_Value = Value;
		}

		public override byte[] Marshall()
		{
			return MarshallVariable(DataElemtTag.STRING1_VALUE, System.Text.Encoding.UTF8.GetBytes(m_Value));
		}
	}

	/// <summary>
	/// An unsigned integer element; the overload of the constructor sets its width.
	/// </summary>
	public class UINTDataElement : DataElement
	{
		private ulong m_Value;
		private DataElemtTag m_Tag;
		private int m_Size;

		public UINTDataElement(byte Value) : this(Value, DataElemtTag.UINT1_VALUE, 1) {}
		public UINTDataElement(ushort Value) : this(Value, DataElemtTag.UINT2_VALUE, 2) {}
		public UINTDataElement(uint Value) : this(Value, DataElemtTag.UINT4_VALUE, 4) {}
		public UINTDataElement(ulong Value) : this(Value, DataElemtTag.UINT8_VALUE, 8) {}

		private UINTDataElement(ulong Value, DataElemtTag Tag, int Size)
		{
			m_Value = Value;
			m_Tag = Tag;
			m_Size = Size;
		}

		public override byte[] Marshall()
		{
			byte[] ret = new byte[1 + m_Size];
			ret[0] = (byte)m_Tag;
			BTUtils.MarshalInt(ret, 1, m_Value, m_Size);
			return ret;
		}
	}

	/// <summary>
	/// A 16-bit UUID element: the short form of a UUID built on the Bluetooth base UUID.
	/// </summary>
	public class UUID16DataElement : DataElement
	{
		private ushort m_Value;

		public UUID16DataElement(Guid Value)
		{
			// The first field of the Guid holds the short value, least significant byte first.
			byte[] bytes = Value.ToByteArray();
			m_Value = BTUtils.MakeWord(bytes[1], bytes[0]);
		}

		public override byte[] Marshall()
		{
			return new byte[] {(byte)DataElemtTag.UUID16_VALUE, (byte)(m_Value >> 8), (byte)m_Value};
		}
	}

	/// <summary>
	/// A sequence of data elements.
	/// </summary>
	public class DataSeqElement : DataElement
	{
		private ArrayList m_Elements = new ArrayList();

		public void AddElement(DataElement Element)
		{
			m_Elements.Add(Element);
		}

		public void Clear()
		{
			m_Elements.Clear();
		}

		public override byte[] Marshall()
		{
			MemoryStream data = new MemoryStream();
			foreach (DataElement element in m_Elements)
			{
				byte[] buf = element.Marshall();
				data.Write(buf, 0, buf.Length);
			}
			return MarshallVariable(DataElemtTag.DATSEQ1_VALUE, data.ToArray());
		}
	}
}
