/*
 * Carries an image as an OBEX object. Name and ImageBytes map straight onto the name and body
 * headers, and Descriptor converts between an ImgDescriptor and the XML descriptor header through
 * ImgXMLDescriptor. When headers are sent, GetSortedHeaders puts the image type first, then name
 * and descriptor, then any other headers, and body data last.
 */
using System;
using DraraVex.OBEX.Headers;

namespace DraraVex.OBEX.BIP
{
	/// <summary>
	/// OBEX object carrying an image.
	/// </summary>
	public class ImageObject:OBEXObject
	{
		public ImageObject(ushort MaxHeaderLen):base(MaxHeaderLen)
		{
		}
		public string Name
		{
			get
			{
				return this.GetNameHeader();
			}
			set
			{
				this.SetNameHeader(value);
			}
		}
		public ImgDescriptor Descriptor
		{
			get
			{
				OBEXImgDescriptior HeaderDescriptor = (OBEXImgDescriptior)GetHeader(OBEXHeaderType.BIP_IMG_DESCRIPTOR);
				// With no descriptor header set, a default ImgDescriptor comes back instead of
				// null, so callers can read its fields without a check.
				if (HeaderDescriptor == null)
				{
					return new ImgDescriptor();
				}
				return ImgXMLDescriptor.GetDescriptor(HeaderDescriptor.XMLDescrption);
			}
			set
			{
				ImgXMLDescriptor imgDescriptor = new ImgXMLDescriptor(value);
				SetHeader(new OBEXImgDescriptior(imgDescriptor.ToXMLString()));
			}
		}
		
		public byte[] ImageBytes
		{
			get
			{
				return GetBodyHeaders();
			}
			set
			{
				SetBodyHeaders(value);
			}
		}

		override protected OBEXHeader[] GetSortedHeaders()
		{
			int AppendIndex = 0;
			OBEXHeader temp;
			// The object's own Type header gives way to the one set first.
			OBEXHeader[] HeadersArray = new OBEXHeader[HeadersCount + (HasHeader(OBEXHeaderType.OBEX_TYPE) ? 0 : 1)];
			
			// Slot 0 always gets a fresh image Type header, and a stored Type header is skipped by
			// both loops below.
			HeadersArray[AppendIndex++]=new OBEXType("x-bt/img-img");
			//Get Name
			temp  = GetHeader(OBEXHeaderType.OBEX_NAME);
			if (temp != null)
			{
				HeadersArray[AppendIndex++] = temp;
			}
			//Get Descriptor
			temp = GetHeader(OBEXHeaderType.BIP_IMG_DESCRIPTOR);
			if (temp != null)
			{
				HeadersArray[AppendIndex++] = temp;
			}

			//Get the other headers, in their order from the list
			foreach(OBEXHeader header in fHeaders)
			{
				// Searching only the filled prefix keeps the name and descriptor headers from
				// being added twice. For example, stored headers Body, Name, Length with no Type
				// give the order Type, Name, Length, Body.
				if (Array.IndexOf(HeadersArray, header, 0, AppendIndex) == -1 && header.Type != OBEXHeaderType.OBEX_TYPE &&
						header.Type != OBEXHeaderType.OBEX_BODY && header.Type != OBEXHeaderType.OBEX_END_OF_BODY)
					HeadersArray[AppendIndex++] = header;
			}

			//Get Body 
			foreach(OBEXHeader header in fHeaders)
			{
				if (header.Type == OBEXHeaderType.OBEX_BODY || header.Type == OBEXHeaderType.OBEX_END_OF_BODY)
				{
					HeadersArray[AppendIndex++] = header;
				}
			}
			return HeadersArray;
		}
	}
}
