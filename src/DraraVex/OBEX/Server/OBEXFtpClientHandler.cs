/*
 * Serves one connected client as an OBEX folder-browsing server rooted at a fixed folder.
 * ProcessCommands first runs HandleConnect, which accepts the client only when the connect carries
 * a target header with the folder-browsing id and otherwise drops the socket. It then reads
 * commands until ReadCommand returns null or a disconnect arrives. Each command must pass
 * CheckConnectionId before the switch sends it to get, set path or put handling. rootDir never
 * changes, currentDir moves with set path requests, and every path built from a client-supplied
 * name goes through IsUnderRoot before it is used.
 */
using System;
using System.IO;
using DraraVex.OBEX.Headers;

namespace DraraVex.OBEX.Server
{
	/// <summary>
	/// Serves a single folder browsing (FTP) client
	/// </summary>
	public class OBEXFtpClientHandler : OBEXClientHandler
	{
		/// <summary>
		/// The target id of the OBEX folder-browsing service, as OBEXTarget.ServiceID reads it.
		/// </summary>
		private static Guid folderBrowsingId = new Guid("F9EC7BC4-953C-11D2-984E-525400DC9E09");

		/// <summary>
		/// Set path only assigns currentDir to a folder that has passed IsUnderRoot, so the gets
		/// and puts that resolve names against it start inside rootDir.
		/// </summary>
		private DirectoryInfo rootDir;
		private DirectoryInfo currentDir;

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ClientData">The connected client</param>
		/// <param name="ClientNumber">The client id, also used as connection id</param>
		/// <param name="BaseDir">The root folder served to the client</param>
		public OBEXFtpClientHandler(BTClientData ClientData, int ClientNumber, DirectoryInfo BaseDir)
			: base(ClientData, ClientNumber)
		{
			rootDir = BaseDir;
			// A separate DirectoryInfo instance, so the Refresh calls on currentDir never act on
			// the rootDir object.
			currentDir = new DirectoryInfo(BaseDir.FullName);
			// The connect response carries this header, and it is also placed first in every
			// listing and file response.
			ConnectionId = new OBEXConnectionID(ClientNumber);
		}
		#endregion

		#region Internal Methods
		internal override void HandleConnect()
		{
			OBEXConnectCmd connectCmd = ReadConnectCommand();
			OBEXHeader header = connectCmd.GetHeader(OBEXHeaderType.OBEX_TARGET);
			// Without a target header there is no service to match, so the socket is closed and no
			// response is sent.
			if (header == null)
			{
				ClientData.ClientSocket.disconnect();
				return;
			}

			OBEXTarget target = (OBEXTarget)header;
			// Guid.CompareTo returns 0 only for equal ids; any other service id is refused the
			// same way as a missing header.
			if (target.ServiceID.CompareTo(folderBrowsingId) != 0)
			{
				ClientData.ClientSocket.disconnect();
				return;
			}

			OBEXConnectResponse response = CreateConnectResponse(connectCmd);
			// The client's packet size is stored here, before any later command runs; listing,
			// file and put chunks are all sized as MaxOBEXPack minus RespHeaderLength.
			MaxOBEXPack = connectCmd.MaxOBEXPack;
			response.AddHeader(ConnectionId);
			ClientData.ClientSocket.UseAsync(false);
			SendResponse(response);
		}

		/// <summary>
		/// Checks that the command carries this client's connection id
		/// </summary>
		internal bool CheckConnectionId(OBEXCommand cmd)
		{
			OBEXHeader header = cmd.GetHeader(OBEXHeaderType.OBEX_CONNECTION_ID);
			// A missing or mismatched id gets a service-unavailable status, and the false return
			// makes ProcessCommands skip the command.
			if (header != null && ((OBEXConnectionID)header).ConnectionID == ClientIdLong)
				return true;

			SendStatus(OBEXRespCode.OBEX_SEVICE_UA);
			return false;
		}

		internal override void ProcessCommands()
		{
			HandleConnect();
			OBEXCommand cmd;
			while ((cmd = ReadCommand()) != null)
			{
				// The id check comes before the switch, so even a disconnect without the right
				// connection id is refused and the loop goes on.
				if (!CheckConnectionId(cmd))
					continue;

				switch (cmd.CmdCode)
				{
					case OBEXOpCode.OBEX_DISCONNECT:
						SendStatus(OBEXRespCode.OBEX_OK);
						ClientData.ClientSocket.disconnect();
						return;
					case OBEXOpCode.OBEX_GET:
					case OBEXOpCode.OBEX_GET_FINAL:
						DispatchGet(cmd);
						break;
					case OBEXOpCode.OBEX_SET_PATH:
						ProcessFolderBrowsing(cmd);
						break;
					case OBEXOpCode.OBEX_PUT:
					case OBEXOpCode.OBEX_PUT_FINAL:
						ProcessPut(cmd);
						break;
					default:
						SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
						break;
				}
			}
			ClientData.ClientSocket.disconnect();
		}

		/// <summary>
		/// Answers a get request with either a folder listing or a file
		/// </summary>
		internal bool DispatchGet(OBEXCommand cmd)
		{
			bool result;
			try
			{
				// A Listing route returns the current folder's XML, a Plain route returns a named
				// file, and any other route is a bad request; an exception from either send
				// becomes a server error.
				switch (ResolveRoute(cmd))
				{
					case CommandRoute.Listing:
						result = SendDirectoryListing(cmd);
						break;
					case CommandRoute.Plain:
						result = SendFile(cmd);
						break;
					default:
						SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
						result = false;
						break;
				}
			}
			catch (Exception)
			{
				SendStatus(OBEXRespCode.OBEX_SERVER_ERROR);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sends the xml listing of the current folder
		/// </summary>
		internal bool SendDirectoryListing(OBEXCommand cmd)
		{
			string xml = OBEXXmlUtils.MakeDirListing(currentDir);
			// The listing is cut into chunks that leave room for the response header; with
			// MaxOBEXPack 1024, each chunk is 1024 minus RespHeaderLength bytes.
			OBEXListing listing = new OBEXListing((ushort)(MaxOBEXPack - RespHeaderLength));
			listing.XMLListing = xml;

			OBEXHeader[] listingHeaders = listing.OBEXHeaders;
			// One extra slot in front holds the connection id, so it leaves with the first of the
			// split responses.
			OBEXHeader[] headers = new OBEXHeader[listingHeaders.Length + 1];
			headers[0] = ConnectionId;
			for (int i = 0; i < listingHeaders.Length; i++)
			{
				headers[i + 1] = listingHeaders[i];
			}

			return SendResponsesInSequence(SplitIntoResponses(headers));
		}

		/// <summary>
		/// Sends the requested file from the current folder
		/// </summary>
		internal bool SendFile(OBEXCommand cmd)
		{
			OBEXHeader header = cmd.GetHeader(OBEXHeaderType.OBEX_NAME);
			if (header == null)
			{
				SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
				return false;
			}

			OBEXName nameHdr = (OBEXName)header;
			// Path.GetFullPath inside IsUnderRoot resolves ".." segments, so a name that would
			// climb out of rootDir is refused before the exists check.
			FileInfo file = new FileInfo(currentDir.FullName + "\\" + nameHdr.Name);
			if (!IsUnderRoot(file.FullName))
			{
				SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
				return false;
			}
			if (!file.Exists)
			{
				SendStatus(OBEXRespCode.OBEX_NOT_FOUND);
				return false;
			}

			OBEXFileObject fileObj = OBEXFileUtils.CreateFileObject(file, (uint)(MaxOBEXPack - RespHeaderLength));
			OBEXHeader[] fileHeaders = fileObj.OBEXHeaders;
			OBEXHeader[] headers = new OBEXHeader[fileHeaders.Length + 1];
			headers[0] = ConnectionId;
			for (int i = 0; i < fileHeaders.Length; i++)
			{
				headers[i + 1] = fileHeaders[i];
			}

			return SendResponsesInSequence(SplitIntoResponses(headers));
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Handles a set path request
		/// </summary>
		/// <param name="Cmd">The set path command</param>
		/// <returns>true if the current folder changed</returns>
		public virtual bool ProcessFolderBrowsing(OBEXCommand Cmd)
		{
			try
			{
				string name = null;
				DirectoryInfo target;
				OBEXSetPathCmd setPathCmd = (OBEXSetPathCmd)Cmd;
				OBEXHeader header = Cmd.GetHeader(OBEXHeaderType.OBEX_NAME);
				byte flags = setPathCmd.Flags;

				if (header != null)
				{
					name = ((OBEXName)header).Name;
				}

				// OBEX set path flag bit 0 means go up one level, then into name if one is given;
				// without that bit a name goes down into a child folder, and no name at all
				// returns to rootDir.
				if ((flags & 1) == 1)
				{
					// This is null when currentDir is already at rootDir; a null target skips the
					// checks below and ends with not found.
					target = GetParentDirectory(name);
				}
				else if (name != null)
				{
					target = new DirectoryInfo(currentDir.FullName + "\\" + name);
				}
				else
				{
					target = new DirectoryInfo(rootDir.FullName);
				}

				if (target != null && !IsUnderRoot(target.FullName))
				{
					SendStatus(OBEXRespCode.OBEX_NOT_FOUND);
					return false;
				}

				// Flag bit 1 clear means a missing folder may be created; when it is set, a
				// missing target falls through to not found.
				if ((flags & 2) == 0 && target != null && !target.Exists)
				{
					target.Create();
					// Refresh makes Exists below see the folder that was just created.
					target.Refresh();
				}

				if (target != null && target.Exists)
				{
					currentDir = target;
					currentDir.Refresh();
					SendStatus(OBEXRespCode.OBEX_OK);
					return true;
				}

				SendStatus(OBEXRespCode.OBEX_NOT_FOUND);
				return false;
			}
			catch (Exception)
			{
				SendStatus(OBEXRespCode.OBEX_SERVER_ERROR);
				return false;
			}
		}

		/// <summary>
		/// Handles a put request: stores or deletes a file in the current folder
		/// </summary>
		/// <param name="Cmd">The first put command</param>
		/// <returns>true if the request was processed</returns>
		public virtual bool ProcessPut(OBEXCommand Cmd)
		{
			try
			{
				OBEXRespCode result;
				// Put data is gathered with the same chunk size that responses use.
				OBEXFileObject fileObj = new OBEXFileObject((ushort)(MaxOBEXPack - RespHeaderLength));

				// The chunks of the non-final puts are gathered until the final put.
				while (Cmd.OpCode == (byte) OBEXOpCode.OBEX_PUT)
				{
					fileObj.AddHeaders(Cmd);
					SendStatus(OBEXRespCode.OBEX_CONTINUE);
					Cmd = ReadCommand();
				}

				if (Cmd.OpCode != (byte) OBEXOpCode.OBEX_PUT_FINAL)
				{
					SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
					return false;
				}

				fileObj.AddHeaders(Cmd);
				// A name with no end-of-body header asks for a delete; a name with end-of-body is
				// a file to store; with no name the put is answered with OK and nothing changes.
				if (fileObj.HasHeader(OBEXHeaderType.OBEX_NAME) && !fileObj.HasHeader(OBEXHeaderType.OBEX_END_OF_BODY))
				{
					result = DeleteEntry(fileObj.Name);
				}
				else if (fileObj.HasHeader(OBEXHeaderType.OBEX_NAME) && fileObj.HasHeader(OBEXHeaderType.OBEX_END_OF_BODY))
				{
					result = WriteFile(fileObj);
				}
				else
				{
					result = OBEXRespCode.OBEX_OK;
				}

				// The true return only means a status was sent; the status itself may be not found
				// or server error.
				currentDir.Refresh();
				SendStatus(result);
				return true;
			}
			catch (Exception)
			{
				SendStatus(OBEXRespCode.OBEX_SERVER_ERROR);
				return false;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Trailing separators are trimmed, and the comparison ignores case; root C:\data accepts
		/// C:\data and C:\data\x, but refuses C:\data2\x because the prefix must be C:\data
		/// followed by a separator.
		/// </summary>
		private bool IsUnderRoot(string path)
		{
			char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string rootPath = Path.GetFullPath(rootDir.FullName).TrimEnd(separators);
			string fullPath = Path.GetFullPath(path).TrimEnd(separators);
			return fullPath.Equals(rootPath, StringComparison.OrdinalIgnoreCase)
				|| fullPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A current path no longer than the root path means currentDir is rootDir, so null is
		/// returned and there is no parent to move to.
		/// </summary>
		private DirectoryInfo GetParentDirectory(string name)
		{
			string currentPath = currentDir.FullName;
			string rootPath = rootDir.FullName;
			if (currentPath.Length <= rootPath.Length)
				return null;

			string path = currentDir.Parent.FullName;
			if (name != null)
			{
				path = path + "\\" + name;
			}
			return new DirectoryInfo(path);
		}

		private OBEXRespCode DeleteEntry(string name)
		{
			try
			{
				// The first entry, file or folder, whose name matches under culture-sensitive,
				// case-sensitive CompareTo is deleted; DirectoryInfo.Delete throws on a non-empty
				// folder, which becomes a server error.
				foreach (FileSystemInfo entry in currentDir.GetFileSystemInfos())
				{
					if (entry.Name.CompareTo(name) == 0)
					{
						entry.Delete();
						currentDir.Refresh();
						return OBEXRespCode.OBEX_OK;
					}
				}
				return OBEXRespCode.OBEX_NOT_FOUND;
			}
			catch (Exception)
			{
				return OBEXRespCode.OBEX_SERVER_ERROR;
			}
		}

		private OBEXRespCode WriteFile(OBEXFileObject fileObj)
		{
			try
			{
				byte[] data = fileObj.Bytes;
				FileInfo file = new FileInfo(currentDir.FullName + "\\" + fileObj.Name);
				if (!IsUnderRoot(file.FullName))
				{
					return OBEXRespCode.OBEX_BAD_REQUEST;
				}
				// FileInfo.Create overwrites an existing file, and the finally block closes the
				// stream even when the write throws.
				FileStream stream = file.Create();
				try
				{
					stream.Write(data, 0, data.Length);
					stream.Flush();
				}
				finally
				{
					stream.Close();
				}
				currentDir.Refresh();
				return OBEXRespCode.OBEX_OK;
			}
			catch (Exception)
			{
				return OBEXRespCode.OBEX_SERVER_ERROR;
			}
		}
		#endregion
	}
}
