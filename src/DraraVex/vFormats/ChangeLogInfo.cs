using System.IO;
using System.Security.Cryptography;

namespace DraraVex.vFormats
{
	/// <summary>
	/// Summary description for ChangeLogInfo.
	/// </summary>
	public class ChangeLogInfo : SyncInfoParser
	{
		#region Constructors
		/// <summary>
		/// Constructor from an input string
		/// </summary>
		/// <param name="logInfo">the input string</param>
		public ChangeLogInfo(string logInfo)
			: base(logInfo)
		{
	
		}

		/// <summary>
		/// Constructor from an input blob
		/// </summary>
		/// <param name="data">the blob</param>
		public ChangeLogInfo(byte[] data)
			: base(data)
		{
			
		}

		/// <summary>
		/// Constructor from an input stream
		/// </summary>
		/// <param name="sIn">input stream</param>
		public ChangeLogInfo(Stream sIn)
			: base(sIn)
		{
			
		}	
		#endregion
	}
}
