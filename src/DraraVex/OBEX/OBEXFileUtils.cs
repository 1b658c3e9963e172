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
			string[] formats = new string[] {"yyyyMMddHHmmss", "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss"};
			return DateTime.ParseExact(TimeString, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		/// <summary>
		/// Makes the OBEX object of a file: its name, its MIME type, its length and its body.
		/// </summary>
		/// <param name="File">The file to send</param>
		/// <param name="MaxHeaderLen">The largest header the body may be split into</param>
		public static OBEXFileObject CreateFileObject(FileInfo File, uint MaxHeaderLen)
		{
			OBEXFileObject fileObj = new OBEXFileObject((ushort)MaxHeaderLen);
			fileObj.Name = File.Name;
			fileObj.Type = new OBEXMimeHelper().GetMimeString(File.Extension.TrimStart('.').ToLower());
			FileStream stream = File.OpenRead();
			byte[] data = new byte[stream.Length];
			int read = 0;
			while (read < data.Length)
				read += stream.Read(data, read, data.Length - read);
			stream.Close();
			fileObj.Bytes = data;
			return fileObj;
		}
	}
}
