using System;
using System.Collections;
using DraraVex.OBEX.Headers;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Summary description for OBEXHeadersContainer.
	/// </summary>
	public class OBEXHeadersContainer
	{
		protected ArrayList fHeaders =new ArrayList();

		/// <summary>
		/// Returns the number of headers in the object.
		/// </summary>
		public virtual int HeadersCount
		{
			get{return fHeaders.Count;}
		}

		/// <summary>
		/// Returs the collection of headers in the object.
		/// </summary>
		protected virtual ArrayList HeaderList
		{
			get{return fHeaders;}
		}

		/// <summary>
		/// Returns the headers in the order they were added; derived classes override it to sort
		/// them so that Body and End Of Body headers come last.
		/// </summary>
		/// <returns>An array of OBEXHeader objects</returns>
		protected virtual OBEXHeader[] GetSortedHeaders()
		{
			return (OBEXHeader [])fHeaders.ToArray(typeof(OBEXHeader));
		}

		/// <summary>
		/// Returns a sorted array of headers in the object.
		/// </summary>
		public virtual OBEXHeader[] OBEXHeaders
		{
			get{return GetSortedHeaders();}
		}

		/// <summary>
		/// Adds headers to the OBEX object.
		/// </summary>
		/// <param name="AHeader">The header to add</param>
		/// <returns>Zero-based index or -1</returns>
		public virtual int AddHeader(OBEXHeader AHeader)
		{
			return(fHeaders.Add(AHeader));
		}

		/// <summary>
		/// Adds the headers of an OBEXCommand
		/// </summary>
		/// <param name="Cmd">The command</param>
		public virtual void AddHeaders(OBEXCommand Cmd)
		{
			OBEXHeader [] headers=Cmd.OBEXHeaders;
			foreach(OBEXHeader h in headers)
				AddHeader(h);
		}
		/// <summary>
		/// Removes all the headers in the OBEX object.
		/// </summary>
		public virtual void ClearHeaders()
		{
			fHeaders.Clear();
		}

		/// <summary>
		/// Returns the header at a given index.
		/// </summary>
		/// <param name="index">The index of the header</param>
		/// <returns>An OBEXHeader object or null</returns>
		public virtual OBEXHeader GetHeader(int index)
		{
			return ((OBEXHeader)fHeaders[index]);			
		}
		
		/// <summary>
		/// Removes a header
		/// </summary>
		/// <param name="SearchFor">The ID of the header to remove</param>		
		public virtual void RemoveHeader(OBEXHeaderType SearchFor)
		{
			// The index only advances when nothing is removed, because RemoveAt shifts the next
			// header into slot c; this removes every header of the type, not just the first.
			for(int c=0;c<fHeaders.Count;)
			{
				if(((OBEXHeader)fHeaders[c]).Type ==SearchFor)
					fHeaders.RemoveAt(c);
				else
					c++;
			}
		}

		/// <summary>
		/// Returns a header given its ID
		/// </summary>
		/// <param name="SearchFor">The type of header to find</param>
		/// <returns>An OBEXHeader object or null</returns>
		public virtual OBEXHeader GetHeader(OBEXHeaderType SearchFor)
		{
			foreach(OBEXHeader  h in fHeaders)
				if(h.Type ==SearchFor)
					return h;
			return null;
		}

		/// <summary>
		/// Detetremines whether or not the OBEX object contains a specific type of header.
		/// </summary>
		/// <param name="SearchFor">The type of heaedr</param>
		/// <returns>True or false</returns>
		public virtual bool HasHeader(OBEXHeaderType SearchFor)
		{
			foreach(OBEXHeader  h in fHeaders)
				if(h.Type ==SearchFor)
					return true;
			return false;
		}

		/// <summary>
		/// Replaces the first header of the same type in place, keeping its position, or appends if
		/// there is none.
		/// </summary>
		protected virtual void SetHeader(OBEXHeader hHeader)
		{
			OBEXHeader tmp=GetHeader(hHeader.Type);
			if(tmp!=null)
				fHeaders[fHeaders.IndexOf(tmp)]=hHeader;
			else
				AddHeader(hHeader);
		}

		/// <summary>
		/// Updates an existing Name header instead of adding a second one; the cast throws if a
		/// header with this type is not an OBEXName.
		/// </summary>
		protected virtual void SetNameHeader(string Name)
		{
			OBEXName nheader = (OBEXName)GetHeader(OBEXHeaderType.OBEX_NAME);
			if(nheader!=null)
			{
				nheader.Name = Name;
			}
			else
			{
				AddHeader(new OBEXName(Name));
			}
		}

		protected virtual string GetNameHeader()
		{
			OBEXName nheader = (OBEXName)GetHeader(OBEXHeaderType.OBEX_NAME);
			if(nheader!=null)
			{
				return nheader.Name;
			}
			else
			{
				return null;
			}
		}

		protected virtual void SetTypeHeader(string MimeString)
		{
			OBEXType theader = (OBEXType)GetHeader(OBEXHeaderType.OBEX_TYPE);
			if(theader!=null)
			{
				theader.MimeType = MimeString;
			}
			else
			{
				AddHeader(new OBEXType(MimeString));
			}
		}

		protected virtual string GetTypeHeader()
		{
			OBEXType theader = (OBEXType)GetHeader(OBEXHeaderType.OBEX_TYPE);
			if(theader!=null)
			{
				return theader.MimeType;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Adds the appropriate body headers and end of body headers
		/// </summary>
		/// <param name="DataBytes">The bytes to be contained in the body</param>
		/// <param name="MaxHeaderLen">The max header length</param>
		public virtual void SetBodyHeaders(byte []DataBytes, ushort MaxHeaderLen)
		{
			RemoveHeader(OBEXHeaderType.OBEX_BODY);
			RemoveHeader(OBEXHeaderType.OBEX_END_OF_BODY);
			uint bytesread=0;
			// Each body header loses 3 bytes to its ID and 16-bit length, so with the default
			// 0xFFFC limit a chunk holds 0xFFF9 bytes. A MaxHeaderLen below 3 wraps this uint to a
			// huge value.
			uint bodyMaxLen=(uint) MaxHeaderLen- 3;		//1 bytes for hdr hearderID and 2 bytes for header size
			while(bytesread<DataBytes.Length)
			{
				// A chunk that would exactly fill the rest is left for End Of Body, so there is
				// always exactly one End Of Body header. With 10 bytes and a 4-byte chunk: Body
				// 0-3, Body 4-7, End Of Body 8-9.
				if((DataBytes.Length-bytesread)>bodyMaxLen)
				{
					fHeaders.Add(new OBEXBody(DataBytes, bytesread, bodyMaxLen));
				}
				else
					break;
				bytesread+=bodyMaxLen;
			}
			// Empty data still produces one End Of Body header of length zero.
			fHeaders.Add(new OBEXEndBody(DataBytes, bytesread, (uint) (DataBytes.Length - bytesread)));
		}

		/// <summary>
		/// Returns the bytes in the body.
		/// </summary>
		/// <returns>A byte array.</returns>
		public virtual byte [] GetBodyHeaders()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			foreach(OBEXHeader tmp in fHeaders)
			{
                // Body and End Of Body data is joined in list order, so the headers must have been
                // added in sending order.
                if (tmp.Type == OBEXHeaderType.OBEX_BODY)
                {
					ms.Write(((OBEXBody)tmp).Data, 0, ((OBEXBody)tmp).Data.Length);
				}
                else if (tmp.Type == OBEXHeaderType.OBEX_END_OF_BODY)
                {
					// End Of Body is read through the OBEXBody cast, so OBEXEndBody has to be
					// usable as an OBEXBody.
					ms.Write(((OBEXBody)tmp).Data, 0, ((OBEXBody)tmp).Data.Length);
				}
			}
			return ms.ToArray();
		}

		/// <summary>
		/// Sets the length of the OBEX object in the corresponding header.
		/// </summary>
		/// <param name="len">The length in bytes</param>
		protected virtual void SetLengthHeader(int len)
		{
			OBEXLength lheader = (OBEXLength)GetHeader(OBEXHeaderType.OBEX_LENGTH);
			if(lheader!=null)
			{
				lheader.Len = len;
			}
			else
			{
				AddHeader(new OBEXLength(len));
			}
		}

		/// <summary>
		/// Returns the length of the OBEX object.
		/// </summary>
		/// <returns>The length in bytes.</returns>
		public virtual int GetLengthHeader()
		{
			OBEXLength lheader=(OBEXLength) GetHeader(OBEXHeaderType.OBEX_LENGTH);

			// Returns 0 both when there is no Length header and when the length really is zero.
			if(lheader!=null)
				return lheader.Len;
			
			return 0;
		}
	}

	/// <summary>
	/// Summary description for OBEXObject.
	/// </summary>
	public class OBEXObject:OBEXHeadersContainer
	{
		/// <summary>
		/// The max header length
		/// </summary>
		internal ushort maxHeaderLength;

		public OBEXObject()
		{
			// 0xFFFC is used as the header size limit when none is given.
			maxHeaderLength=0xFFFC;
		}
		public OBEXObject(ushort MaxHeaderLen)
		{
			maxHeaderLength=MaxHeaderLen;
		}

		/// <summary>
		/// Calls the base class function now with the max header length.
		/// </summary>
		/// <param name="DataBytes">The data to be contained in the body.</param>
		internal void SetBodyHeaders(byte [] DataBytes)
		{
			base.SetBodyHeaders(DataBytes,maxHeaderLength);
		}		
	}

	public class OBEXListing:OBEXObject
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="MaxHeaderLen">The maximum header length.</param>
		public OBEXListing(ushort MaxHeaderLen):base(MaxHeaderLen){}

		/// <summary>
		/// Gets or sets the content of the object.
		/// </summary>
		public string XMLListing
		{
			get
			{
				byte [] bytes=GetBodyHeaders();
				string ret=BTUtils.ByteArrayToStringUTF8(bytes);
				// there appears to be a problem with the bytes received
				// the TC8560 adds a 0 character at the end
				// so strip it before returning
				while(ret.EndsWith("\0", StringComparison.Ordinal))
					ret =ret.Substring(0, ret.Length -1);	
				return ret;
			}
			set
			{
				byte [] bytes=BTUtils.StrToByteArray(value);
				SetBodyHeaders(bytes,maxHeaderLength);
			}
		}
	}

	/// <summary>
	/// A class to abtract an Object of Type generic (exchange of files)
	/// </summary>
	public class OBEXFileObject:OBEXObject
	{
		public OBEXFileObject(ushort max_header_len):base(max_header_len){}

		public byte [] Bytes{get{return GetBodyHeaders();}
							set
                            {
								SetBodyHeaders(value,maxHeaderLength);
								// The Length header is set from the full byte count, not from the
								// size of one body header.
								SetLengthHeader(value.Length);
							}
		}

		/// <summary>
		/// Gets or sets the Name header.
		/// </summary>
		public string Name{get{return GetNameHeader();}set{SetNameHeader(value);}}
		
		/// <summary>
		/// Gets or sets the Type header.
		/// </summary>
		public string Type{get{return GetTypeHeader();}set{SetTypeHeader(value);}}
		
		/// <summary>
		/// Overided to sort and put Name, Type, Length, any other and Body headers in this order.
		/// </summary>
		protected override OBEXHeader [] GetSortedHeaders()
		{
			int i=0;
			OBEXHeader hdr;
			OBEXHeader [] hdrs=new OBEXHeader[base.HeadersCount];
			hdr=GetHeader(OBEXHeaderType.OBEX_NAME);
			if(hdr!=null)
				hdrs[i++]=hdr;
			hdr=GetHeader(OBEXHeaderType.OBEX_TYPE);
			if(hdr!=null)
				hdrs[i++]=hdr;
			hdr=GetHeader(OBEXHeaderType.OBEX_LENGTH);
			if(hdr!=null)
				hdrs[i++]=hdr;
			// The other headers, those not placed above, keep their order from the list.
			foreach(OBEXHeader tmp in fHeaders)
			{
				if (Array.IndexOf(hdrs, tmp, 0, i) == -1 && tmp.Type != OBEXHeaderType.OBEX_BODY &&
						tmp.Type != OBEXHeaderType.OBEX_END_OF_BODY)
					hdrs[i++]=tmp;
			}
			// Body and End Of Body keep their relative order from the list, which SetBodyHeaders
			// creates in data order.
			foreach(OBEXHeader tmp in fHeaders)
            {
                if (tmp.Type == OBEXHeaderType.OBEX_BODY ||
                        tmp.Type == OBEXHeaderType.OBEX_END_OF_BODY)
                {
					hdrs[i++]=tmp;
				}
			}
			return hdrs;
		}				
	}
}
