using System;
using System.Globalization;
using System.IO;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Helpers for files exchanged over OBEX.
	/// </summary>
	public class OBEXFileUtils
	{
		/// <summary>
		/// Reads an OBEX ISO 8601 time, in local form (yyyyMMddHHmmss) or in UTC form
		/// (yyyyMMddTHHmmssZ).
		/// </summary>
		public static DateTime OBEXTimeStringToDateTime(string TimeString)
		{
			string[] formats = new string[] {"yyyyMMddHHmmss", "yyyyMMdd'T'HHmmss'Z'"};
			return DateTime.ParseExact(TimeString, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		/// <summary>
		/// Makes the OBEX object of a file: its name, its MIME type, its length and its body.
		/// </summary>
		/// <param name="TheFile">The file to send</param>
		/// <param name="MaxHeaderLen">The largest header the body may be split into</param>
		public static OBEXFileObject CreateFileObject(FileInfo TheFile, uint MaxHeaderLen)
		{
			OBEXFileObject fileObj = new OBEXFileObject((ushort)MaxHeaderLen);
			fileObj.Name = TheFile.Name;
			fileObj.Type = new OBEXMimeHelper().GetMimeString(TheFile.Extension.TrimStart('.').ToLower());
			fileObj.Bytes = File.ReadAllBytes(TheFile.FullName);
			return fileObj;
		}
	}
}
