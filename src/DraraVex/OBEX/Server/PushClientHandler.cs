/*
 * Serves one client's OBEX push session after HandleConnect, reading and answering one command at
 * a time. PUT packets add their headers to a single OBEXFileObject and get Continue. PUT_FINAL
 * adds the last headers, raises OnFileReceived, starts a fresh object for the next file and
 * replies OK. DISCONNECT replies OK, disconnects and returns; any other opcode gets Bad Request.
 * When ReadCommand returns null the socket is disconnected.
 */
using System.Runtime.CompilerServices;
namespace DraraVex.OBEX.Server
{
	/// <summary>
	/// Handles OBEX requests
	/// </summary>
	internal class PushClientHandler : OBEXClientHandler
	{
		/// <summary>
		/// ProcessCommands ignores the value a handler returns.
		/// </summary>
		public delegate int OBEXFileHandler(object Sender,OBEXFileObject theFile);
		public event OBEXFileHandler OnFileReceived;
		/// <summary>
		/// ClientNumber is passed unchanged to the base class.
		/// </summary>
		public PushClientHandler(BTClientData ClientData,int ClientNumber):base(ClientData,ClientNumber)
		{
		}
		/// <summary>
		/// Process an OBCommand, need one at the time (no queue)
		/// </summary>
		internal override void ProcessCommands()
		{
			OBEXCommand aCommand = null;
			OBEXFileObject theFile = null;
			// The three responses carry no headers that change per request, so each is built once
			// and sent again as often as needed.
			OBEXSuccessResponse successRes = new OBEXSuccessResponse();
			OBEXContinueResponse continueRes = new OBEXContinueResponse();
			OBEXErrorResponse errorRes = new OBEXErrorResponse();
			HandleConnect();
			while ((aCommand=ReadCommand()) != null)
				switch(aCommand.CmdCode)
				{
							// Send Disconnect Response, return
					case OBEXOpCode.OBEX_DISCONNECT:
						SendResponse(successRes);
						ClientData.ClientSocket.disconnect();
						return;
					case OBEXOpCode.OBEX_PUT:
						if (theFile == null)
							theFile = new OBEXFileObject((ushort)(MaxOBEXPack - RespHeaderLength));
						theFile.AddHeaders(aCommand);
						SendResponse(continueRes);
						break;
					case OBEXOpCode.OBEX_PUT_FINAL:
						if (theFile == null)
							theFile = new OBEXFileObject((ushort)(MaxOBEXPack - RespHeaderLength));
						theFile.AddHeaders(aCommand);
						if (OnFileReceived != null)
							OnFileReceived(this,theFile);
						// Cleared so the next PUT starts a new file instead of adding to the
						// delivered one.
						theFile = null;
						SendResponse(successRes);
						break;
					default:
						SendResponse(errorRes);
						break;
				}
			ClientData.ClientSocket.disconnect();
		}
	}
}
