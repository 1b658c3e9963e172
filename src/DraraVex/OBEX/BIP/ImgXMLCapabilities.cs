/*
 * Collects the image and attachment formats a side supports and writes them as an
 * imaging-capabilities XML document, and ImgCapabilitiesObject carries such a document as OBEX
 * body data. Formats are kept in insertion order in two lists. ToXMLString emits every image
 * format before every attachment format, under a root with version 1.0.
 */
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace DraraVex.OBEX.BIP
{
	/// <summary>
	/// Defines Imaginig xml capabilities object format
	/// </summary>
	public class ImgXMLCapabilities
	{
		private ArrayList m_ImgFormats = new ArrayList();
		private ArrayList m_AttFormats = new ArrayList();
		
		public ImgXMLCapabilities()
		{
		}

		#region API
		public void AddImageFormat(ImgFormat aImgFormat)
		{
			m_ImgFormats.Add(aImgFormat);
		}

		/// <summary>
		/// Adding an encoding that is already in the list does nothing, so two calls with the same
		/// name leave one entry; the overload taking an ImgFormat does no such check.
		/// </summary>
		public void AddImageFormat(string format)
		{
			foreach (ImgFormat listed in m_ImgFormats)
				if (listed.Encoding == format)
					return;
			ImgFormat aImgFormat = new ImgFormat();
			aImgFormat.Encoding = format;
			aImgFormat.MaxSize  = 4000000000;
			m_ImgFormats.Add(aImgFormat);
		}

		public void AddAttachmentFormat(string Format)
		{
			m_AttFormats.Add(Format);
		}
		
		#endregion

		#region XML Generation
		private XmlNode CreateImgCapabilitiesElm(XmlDocument Dom)
		{
			// The root is appended to the document here, so this is called once per XmlDocument,
			// since a document takes only one root element.
			XmlNode Elm = Dom.CreateNode(XmlNodeType.Element,"imaging-capabilities","");
			
			XmlAttribute attr = Dom.CreateAttribute("version");
			attr.Value = "1.0";
			Elm.Attributes.Append(attr);
			Dom.AppendChild(Elm);
			return Elm;
		}

		private XmlNode CreateImgFormat(XmlDocument Dom,ImgFormat ImgFormatObj)
		{
			XmlNode Elm = Dom.CreateNode(XmlNodeType.Element,"image-formats","");
			XmlAttribute attr; 
			attr = Dom.CreateAttribute("encoding");
			attr.Value = ImgFormatObj.Encoding;
			Elm.Attributes.Append(attr);
			
			// Pixel and maxsize are optional attributes. A null or empty pixel and a MaxSize of
			// zero are left out, so a format with only an encoding yields an image-formats element
			// carrying just that attribute.
			if (ImgFormatObj.Pixel != null && ImgFormatObj.Pixel.Length>0)
			{
				attr = Dom.CreateAttribute("pixel");
				attr.Value = ImgFormatObj.Pixel;
				Elm.Attributes.Append(attr);
			}
			if (ImgFormatObj.MaxSize>0)
			{
				attr = Dom.CreateAttribute("maxsize");
				attr.Value = ImgFormatObj.MaxSize.ToString();
				Elm.Attributes.Append(attr);
			}
			return Elm;
		}



		private void CreateImgFormsElms(XmlDocument Dom,XmlNode CapabilitiesElm)
		{
			XmlNode FormatElm;
			foreach(ImgFormat Format in m_ImgFormats)
			{
				FormatElm = CreateImgFormat(Dom,Format);
				CapabilitiesElm.AppendChild(FormatElm);
			}
			foreach(string AttFormat in m_AttFormats)
			{
				FormatElm = Dom.CreateNode(XmlNodeType.Element,"attachment-formats","");
				XmlAttribute attr = Dom.CreateAttribute("content-type");
				attr.Value = AttFormat;
				FormatElm.Attributes.Append(attr);
				CapabilitiesElm.AppendChild(FormatElm);
			}
		}
		public string ToXMLString()
		{
			XmlDocument Dom = new XmlDocument();
			XmlNode CapabilitiesElm;
			Dom.XmlResolver = null;
			CapabilitiesElm = CreateImgCapabilitiesElm(Dom);

			//Add Image Formats domuments children
			CreateImgFormsElms(Dom,CapabilitiesElm);
			return CapabilitiesElm.OuterXml;
		}
		#endregion
	}
	
	public class ImgCapabilitiesObject:OBEXObject
	{
		public ImgCapabilitiesObject(ushort MaxHeaderLen):base(MaxHeaderLen)
		{
		 }
		public string XMLCapablities
		{
			get
			{
				// The capabilities XML travels as the object's body headers, converted to and from
				// bytes by BTUtils.
				byte[] HeaderData = this.GetBodyHeaders();
				return BTUtils.ByteArrayToString(HeaderData);
			}
			set
			{
				byte[] HeaderData = BTUtils.StrToByteArray(value);
				this.SetBodyHeaders(HeaderData);
				
			}
		}
	}
}
