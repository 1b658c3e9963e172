using System;

namespace DraraVex.OBEX.BIP
{
	/// <summary>
	/// OBEX image handle header.
	/// </summary>
	public class OBEXImgHandle:OBEXHeader
	{
		private string GenHandForRef(int RefNumber)
		{
			string Hand = RefNumber.ToString();
			while (Hand.Length < 7)
				Hand = "0" + Hand;
			return Hand;
		}

		public OBEXImgHandle():base(OBEXHeaderType.BIP_IMG_HANDLE)
		{
		}
		/// <summary>
		/// Generate a 7 alphanumeric String for a RefNumber
		/// </summary>
		/// <param name="RefNumber"></param>
		public OBEXImgHandle(int RefNumber):base(OBEXHeaderType.BIP_IMG_HANDLE)
		{
			Utf16Text = GenHandForRef(RefNumber);
		}

		/// <summary>
		/// Returns Handle in Unicode UTF-16 BigEndian encoding 
		/// </summary>
		public string HandleString
		{
			get
			{
				return Utf16Text;
			}
			set
			{
				Utf16Text = value;
			}
		}

		/// <summary>
		/// Returns the numeric value of a handle
		/// </summary>
		public int HandleValue
		{
			get
			{
				return int.Parse(Utf16Text);
			}

			set
			{
				Utf16Text = GenHandForRef(value);
			}
		}
	}

	public class OBEXImgDescriptior:OBEXHeader
	{
		public OBEXImgDescriptior():base(OBEXHeaderType.BIP_IMG_DESCRIPTOR)
		{
		}

        public OBEXImgDescriptior(string xml_descrition): base(OBEXHeaderType.BIP_IMG_DESCRIPTOR)
        {
            this.XMLDescrption = xml_descrition;
        }

		public string XMLDescrption
		{
			get
			{
				return BTUtils.ByteArrayToString(fData);
			}
			set
			{
				fData = BTUtils.StrToByteArray(value);
			}
		}
    }
}
