using System.IO;
using System.Xml;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Builds the XML objects of the OBEX folder browsing service.
	/// </summary>
	public class OBEXXmlUtils
	{
		/// <summary>
		/// Returns the x-obex/folder-listing object of a folder: a parent-folder entry, then a
		/// folder entry for each sub folder and a file entry, with its size, for each file.
		/// </summary>
		public static string MakeDirListing(DirectoryInfo Dir)
		{
			XmlDocument Dom = new XmlDocument();
			XmlElement listing = Dom.CreateElement("folder-listing");
			listing.SetAttribute("version", "1.0");
			Dom.AppendChild(listing);
			listing.AppendChild(Dom.CreateElement("parent-folder"));
			foreach (DirectoryInfo sub in Dir.GetDirectories())
			{
				AddEntry(Dom, listing, "folder", sub).SetAttribute("modified", BTUtils.GetUTC(sub.LastWriteTimeUtc));
			}
			foreach (FileInfo file in Dir.GetFiles())
			{
				XmlElement entry = AddEntry(Dom, listing, "file", file);
				entry.SetAttribute("size", file.Length.ToString());
				entry.SetAttribute("modified", BTUtils.GetUTC(file.LastWriteTimeUtc));
			}
			return "<?xml version=\"1.0\"?>\r\n<!DOCTYPE folder-listing SYSTEM \"obex-folder-listing.dtd\">\r\n" + listing.OuterXml;
		}

		private static XmlElement AddEntry(XmlDocument Dom, XmlElement Listing, string Kind, FileSystemInfo Info)
		{
			XmlElement entry = Dom.CreateElement(Kind);
			entry.SetAttribute("name", Info.Name);
			Listing.AppendChild(entry);
			return entry;
		}
	}
}
