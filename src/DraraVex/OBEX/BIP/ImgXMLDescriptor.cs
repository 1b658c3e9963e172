/*
 * ImgDescriptor holds an image's encoding, pixel text, byte size and transformation, and
 * ImgXMLDescriptor turns it into an image-descriptor XML document and back. ToXMLString writes one
 * image element with encoding, size and pixel attributes under a version 1.0 root. GetDescriptor
 * reads the first image element of any such document.
 */
using System;
using System.Xml;

namespace DraraVex.OBEX.BIP
{
	/// <summary>
	/// Defines image descriptor structure
	/// </summary>
	public struct ImgDescriptor
	{
		public string Encoding;
		public string Pixel;
		public uint Size;
		public ImgTransformations Transformation;

		public void SetTransformation(string strValue)
		{
			// Matching is exact and case-sensitive: only "fill" and "stretch" are recognized, and
			// any other value, such as "Fill" or "crop", becomes IMT_CROP.
			if (strValue.CompareTo("fill")==0)
			{
				Transformation = ImgTransformations.IMG_FILL;
			}
			else if (strValue.CompareTo("stretch")==0)
			{
				Transformation = ImgTransformations.IMG_STRETCH;
			}
			else
			{
				Transformation = ImgTransformations.IMT_CROP;
			}
		}
	}
	/// <summary>
	/// Builds and reads the XML image descriptor.
	/// </summary>
	public class ImgXMLDescriptor
	{
		private ImgDescriptor m_ImgDescriptor;
		public ImgXMLDescriptor()
		{
		}

		public ImgXMLDescriptor(ImgDescriptor ImgDescrObj)
		{
			m_ImgDescriptor = ImgDescrObj;
		}
		private XmlNode CreateImgElm(XmlDocument Dom)
		{
			XmlNode elm = Dom.CreateNode(XmlNodeType.Element,"image","");
			XmlAttribute attr = Dom.CreateAttribute("encoding");
			attr.Value = m_ImgDescriptor.Encoding;
			elm.Attributes.Append(attr);
			attr = Dom.CreateAttribute("size");
			// Size is written even when it is zero, and no transformation attribute is ever
			// written, so a round trip through GetDescriptor leaves Transformation at its default.
			attr.Value = m_ImgDescriptor.Size.ToString();
			elm.Attributes.Append(attr);
			attr = Dom.CreateAttribute("pixel");
			attr.Value = m_ImgDescriptor.Pixel;
			elm.Attributes.Append(attr);
			return elm;
		}
		private XmlNode CreateImgDescriptorElm(XmlDocument Dom)
		{
			XmlNode Elm = Dom.CreateNode(XmlNodeType.Element,"image-descriptor","");
			XmlAttribute attr = Dom.CreateAttribute("version");
			attr.Value = "1.0";
			Elm.Attributes.Append(attr);
			Dom.AppendChild(Elm);
			return Elm;
		}
		public string ToXMLString()
		{
			XmlDocument Dom = new XmlDocument();
			XmlNode ImgDescriptorElm;
			Dom.XmlResolver = null;
			ImgDescriptorElm = CreateImgDescriptorElm(Dom);
			XmlNode ImgElm = CreateImgElm(Dom);
			ImgDescriptorElm.AppendChild(ImgElm);
			return ImgDescriptorElm.OuterXml;
		}

		public static ImgDescriptor GetDescriptor(string xml_str)
		{
			ImgDescriptor descriptor = new ImgDescriptor();
			XmlDocument Dom = new XmlDocument();
			Dom.XmlResolver = null;
			// XmlResolver is set to null before loading, so external resources named in the
			// received text are not fetched.
			Dom.LoadXml(xml_str);
			XmlNode ImageNode = Dom.GetElementsByTagName("image")[0];
			XmlAttributeCollection attrs = ImageNode.Attributes;
			XmlNode NodeTemp;
			//Get Encoding
			NodeTemp = attrs.GetNamedItem("encoding");
			descriptor.Encoding = NodeTemp.Value;
			//Get Pixel
			NodeTemp = attrs.GetNamedItem("pixel");
			descriptor.Pixel = NodeTemp.Value;
			
			//Get Size, default = 0
			NodeTemp = attrs.GetNamedItem("size");
			// A missing size stays 0. A present one must parse as a 32-bit unsigned number, or
			// UInt32.Parse throws.
			if (NodeTemp!=null)
			{
				descriptor.Size = UInt32.Parse(NodeTemp.Value);
			}
			//Get Transformation type default = Stretch
			NodeTemp = attrs.GetNamedItem("transformation");
			if (NodeTemp!=null)
			{
				descriptor.SetTransformation(NodeTemp.Value);
			}

			return descriptor;
		}
	}
}
