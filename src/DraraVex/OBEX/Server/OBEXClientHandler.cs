using System;


using DraraVex;
using DraraVex.vFormats;
using DraraVex.OBEX.Headers;

namespace DraraVex.OBEX.Server
{	
	/// <summary>
	/// OBEXClientHandler object handles single session. It is unique for each client connection.
	/// When OBEX takes highlevel flow control and dispatches command it delgetes to the OnNewCommand event handler.
	/// The event handler can return a response or null. If null comes then OBEX highlevel control automatically 
	/// sends Bad Request (0xC0 - OBEX_BAD_REQUEST) response to the client. If an OK (0xA0 - OBEX_OK) response is 
	/// returned then you must send all the requested data.
	/// After the response is sent to the client then processing moves to next command till the final disconnect
	/// is received. This is done automatically.
	/// You must construct the OBEX response with correct length of data (In Content-Length) and the Connection-ID as
	/// returned to the client. There are several OBEX Response classes for each of the response codes, just use them.
	/// Use GetHeader method of the command to get particular header with in the command.
	/// </summary>
	public class OBEXClientHandler
	{
		public delegate OBEXResponse OBEXCOmmandHandler(object Sender, OBEXCommand Cmd);

		internal const int RespHeaderLength = 3;

		internal int ClientId;

		// These are typically negotiated at the OBEX connection time.
		internal ushort MaxOBEXPack;

		// These are device specific fields, set these only if spefic semantics are required.
		internal OBEXConnectionID ConnectionId;
		internal BTClientData ClientData;

		public event OBEXCOmmandHandler OnNewCommand;

		// Supported OBEX streams/MimeType
		private static string OBEX_FLDR = "x-obex/folder-listing";

		private static string IMG_CAPAB = "x-bt/img-capabilities";
		private static string IMG_OBJ = "x-bt/img-img";


		internal enum CommandRoute : int
		{
			Listing = 0,
			Plain = 1, 
			Capabilities = 2,
			Image = 3,
			Unsupported = 4
		
		}

		public OBEXClientHandler(BTClientData ClientData, int ClientNumber)
		{
			this.ClientData = ClientData;
			this.ClientId = ClientNumber;
			this.ConnectionId = null;
		}

		internal long ClientIdLong
		{
			get { return ClientId; }
		}

		internal virtual OBEXConnectCmd ReadConnectCommand()
		{
			byte[] buffer = ReadPacket();
			return (OBEXConnectCmd) OBEXFactory.GetCommand(buffer);

		}

		internal virtual OBEXConnectResponse CreateConnectResponse(OBEXConnectCmd cmd) 
		{
			return new OBEXConnectResponse (cmd);
		}

		internal virtual void HandleConnect()
		{
			OBEXConnectCmd conn = ReadConnectCommand();
			this.MaxOBEXPack = conn.MaxOBEXPack;
			// lets do a no authentication for this server.

			OBEXConnectResponse rsp = CreateConnectResponse(conn);
			ClientData.ClientSocket.UseAsync(true);	// Enable asynch send over BT serial.

			SendResponse (rsp);
		}

		internal virtual void ProcessCommands()
		{
			HandleConnect();

			OBEXCommand cmd;

			while( (cmd = ReadCommand()) != null)
			{
				OBEXResponse response = null;
				if (OnNewCommand != null)
				{
					response = OnNewCommand(this, cmd);
				}

				if (response == null)
				{
					// No Such Implementation returned
					SendResponse(new OBEXResponse(OBEXRespCode.OBEX_BAD_REQUEST));
				}
				else
				{
					SendResponse(response);
				}

			}
		}

		internal virtual byte[] ReadPacket()
		{
			byte[] cmdInput = ClientData.ClientSocket.Recv(3);
			// Nothing read means the peer is gone: the command loops end on the null.
			if (cmdInput == null || cmdInput.Length < 3)
				return null;
			ushort packetLength = (ushort) ((cmdInput[1] << 8) | cmdInput[2]);

			if (packetLength <= 3)
			{
				return cmdInput;
			}
			else
			{
				byte[] Data = ClientData.ClientSocket.Recv (packetLength - 3u);
				byte[] Packet = new byte[packetLength];

				Array.Copy(cmdInput,0,Packet,0,cmdInput.Length);
				Array.Copy(Data,0,Packet,cmdInput.Length,Data.Length);
				return Packet;
			}

		}

		internal virtual void SendResponse(OBEXResponse rsp)
		{
			byte[] bufmsg = rsp.Marshal();
			ClientData.ClientSocket.Send(bufmsg);
		}

		internal virtual OBEXCommand ReadCommand()
        {
			byte[] packet = ReadPacket();
			return OBEXFactory.GetCommand(packet);
        }
		internal virtual CommandRoute ResolveGetRoute(OBEXCommand cmd)
		{
			
			OBEXHeader typeHdr = cmd.GetHeader(OBEXHeaderType.OBEX_TYPE);

			if (typeHdr != null)
			{
				OBEXType type = (OBEXType) typeHdr;

				if (type.MimeType.CompareTo(OBEX_FLDR) == 0)
				{
					return CommandRoute.Listing;
				}
				else if (type.MimeType.CompareTo(IMG_CAPAB) == 0)
				{
					return CommandRoute.Capabilities;
				}
				else
				{
					return CommandRoute.Unsupported;
				}
			}
			return CommandRoute.Plain;
		}

		internal virtual CommandRoute ResolvePutRoute(OBEXCommand cmd)
		{
			
			OBEXType type = (OBEXType) cmd.GetHeader(OBEXHeaderType.OBEX_TYPE);

			if (type != null && type.MimeType.CompareTo(IMG_OBJ) == 0)
			{
				return CommandRoute.Image;
			}
			else
			{
				return CommandRoute.Unsupported;
			}
	
		}

		internal virtual CommandRoute ResolveRoute(OBEXCommand cmd)
		{
			switch (cmd.CmdCode)
			{
				case OBEXOpCode.OBEX_GET:
				case OBEXOpCode.OBEX_GET_FINAL:
					return ResolveGetRoute (cmd);
				case OBEXOpCode.OBEX_PUT:
				case OBEXOpCode.OBEX_PUT_FINAL:
					return ResolvePutRoute (cmd);
			}
			return CommandRoute.Unsupported;
		}

		internal virtual void SendStatus(OBEXRespCode response)
		{
			OBEXResponse rsp = new OBEXResponse(response);
			if (ConnectionId != null)
				rsp.AddHeader(ConnectionId);
			SendResponse (rsp);

		}

		internal virtual OBEXResponse[] SplitIntoResponses(OBEXHeader[] headerList)
		{
			int hdrListLen = RespHeaderLength;
			OBEXResponse[] rsp;
			OBEXResponse currentRsp;
			System.Collections.ArrayList responseList = new System.Collections.ArrayList();

			currentRsp = new OBEXResponse (OBEXRespCode.OBEX_CONTINUE);
			
			for (int i = 0; i < headerList.Length; i++)
			{
				if ((hdrListLen + headerList[i].MarchalledSize) > this.MaxOBEXPack)
				{
					responseList.Add (currentRsp);
					currentRsp = new OBEXResponse (OBEXRespCode.OBEX_CONTINUE);

					hdrListLen = RespHeaderLength;
				}
				currentRsp.AddHeader(headerList[i]);
				hdrListLen += headerList[i].MarchalledSize;
			}
			responseList.Add (currentRsp);

			rsp = (OBEXResponse[])responseList.ToArray(typeof(OBEXResponse));

			rsp[rsp.Length - 1].ResponseCode  = OBEXRespCode.OBEX_OK;
			return rsp;
		}

		
		internal virtual bool SendResponsesInSequence(OBEXResponse[] rspData)
		{
			int c = 0;
			for (; c < rspData.Length - 1; c++)
			{
				SendResponse(rspData[c]);
				// read succeess
				OBEXCommand cmd = ReadCommand();
				if (cmd == null)
				{
					// Client did not support OBEX successfully, avoid loops. 
					return false;
				}
			}

			SendResponse(rspData[c++]);

			return c == rspData.Length;
		}
	}
}
