/*
 * Runs the client side of an OBEX session over a ClientConnection given to Connect. Connect stores
 * the connection and sends an OBEX Connect command, then keeps the peer's packet length and its
 * Who and Connection ID headers for later commands. Every exchange goes through SendCommand, which
 * sends one marshaled command, reads one whole reply and parses it with OBEXFactory;
 * SendCommandGet and SendCommandPut build multi-packet transfers on top of it. The timeout and
 * async properties read the connection field, so they need Connect first.
 */
using System;
using DraraVex.Comm;
using System.Runtime.InteropServices;
namespace DraraVex.OBEX.Client
{
	/// <summary>
	/// Summary description for OBEXClient.
	/// </summary>
	public class OBEXClient
	{
		public delegate void OnSendingData(byte[] SentBytes);
		public delegate void OnSendingCommand(OBEXCommand CmdSent);
		public delegate void OnReceivingResponse(OBEXResponse RespReceived);
		public delegate void OnReadingData(byte[] ReadBytes);
		protected bool mIsConected=false;
		public event OnSendingData OnSendData;
		public event OnReadingData OnReadData;
		public event OnSendingCommand OnSendCmd;
		public event OnReceivingResponse OnRecvResponse;
		private static ushort DefaultMaxPacketLen=0x400;
		
		public OBEXClient()
		{
			this.ConIDHeader=null;
			this.WhoHeader=null;
			mMaxPacketLen=DefaultMaxPacketLen;
			connection=null; 
		}
		public OBEXClient(ushort MaxPacket)
		{
			this.ConIDHeader=null;
			this.WhoHeader=null;
			mMaxPacketLen=MaxPacket;
			connection=null;
		}

		public static ushort DefaultPacketLen { get {return DefaultMaxPacketLen; }}
		public ushort MaxOBEXPacketLen { get { return mMaxPacketLen; }}
		public int ReceiveTimout{ get{ return connection.GetRecvTimeout(); } set { connection.SetRecvTimeout(value); } }
		public int SendTimout{ get{ return connection.GetSendTimeout(); } set { connection.SetSendTimeout(value); } }
		public bool UseAsyncComm{get{return connection.IsAsync();} set {connection.UseAsync(value);}}

		protected virtual OBEXConnectCmd MakeOBEXConnectCmd()
		{
			OBEXConnectCmd connectCmd=new OBEXConnectCmd();
			connectCmd.MaxOBEXPack=mMaxPacketLen;
			return connectCmd;
		}

		/// <summary>
		/// Reads the 3-byte prefix of an OBEX packet, a code byte then a big-endian length that
		/// counts the prefix itself, and then reads the remainder. For prefix 0xA0 0x00 0x08,
		/// pktLen is 8, five more bytes are requested and an 8-byte packet is returned; a length of
		/// 3 or less returns the prefix alone.
		/// </summary>
		internal virtual byte []ReceivePacket()
		{
			// first get the next 3 bytes
			byte [] initbytes =connection.Recv(3);
			if(initbytes==null || initbytes.Length==0)
				throw new Exception("Remote device does not respond within specified timeout");
			ushort pktLen=(ushort) ((initbytes[1] << 8) | (initbytes[2] ));
			if(pktLen<=3)
				return initbytes;
			byte [] rest =connection.Recv(pktLen-3u);
			byte [] packet = new byte[pktLen];
			Array.Copy(initbytes, 0, packet, 0, initbytes.Length);
			Array.Copy(rest, 0, packet, initbytes.Length, rest.Length);
			return packet;
		}

		protected ushort mMaxPacketLen;
		protected OBEXHeader ConIDHeader;
		protected OBEXHeader WhoHeader;
		internal ClientConnection connection;

		#region  Connect with a device
		/// <summary>
		/// For a repeated header type the last one wins, other header types are ignored, and both
		/// fields keep their old values when the response lacks them.
		/// </summary>
		protected virtual void GetConnectionHeaders(OBEXConnectResponse ConnectResponse)
		{
			OBEXHeader [] hdrs=ConnectResponse.OBEXHeaders;
			foreach(OBEXHeader hdr in hdrs)
			{
				switch(hdr.Type)
				{
					case OBEXHeaderType.OBEX_WHO:
						this.WhoHeader  =hdr; break;
					case OBEXHeaderType.OBEX_CONNECTION_ID:
						this.ConIDHeader=hdr; break;
				}
			}
		}

		protected virtual void OBEXConnect()
		{
			OBEXConnectCmd connectCmd=this.MakeOBEXConnectCmd();			
			OBEXConnectResponse connectResp= (OBEXConnectResponse) SendCommand(connectCmd);
			// The peer's reply replaces the length, so a MaxPack passed to Connect only sets the
			// size proposed in the connect command; SplitPut later splits by this negotiated
			// value.
			mMaxPacketLen=connectResp.MaxOBEXPack;
			this.GetConnectionHeaders(connectResp);
			mIsConected=true;
		}

		protected virtual void OBEXConnect(ushort PacketSize)
		{
			this.mMaxPacketLen=PacketSize;
			OBEXConnectCmd connectCmd=this.MakeOBEXConnectCmd();			
			OBEXConnectResponse connectResp= (OBEXConnectResponse) SendCommand(connectCmd);
			mMaxPacketLen=connectResp.MaxOBEXPack;
			this.GetConnectionHeaders(connectResp);
		}
		public virtual void Disconnect()
		{
			this.SendCommand(new OBEXCommand(OBEXOpCode.OBEX_DISCONNECT));
			mIsConected=false;
		}
		#endregion

		#region  send command and generic operations
		public virtual OBEXResponse SendCommand(OBEXCommand Cmd)
		{
			byte [] recvbytes;
			// Debug events fire in this order: command, sent bytes, read bytes, parsed response;
			// each is skipped when it has no subscriber.
			byte [] cmdbytes=Cmd.Marshal();
			// debug callback if there             
			if(OnSendCmd!=null)
				OnSendCmd(Cmd);
			if(OnSendData!=null)
				OnSendData(cmdbytes);
			connection.Send(cmdbytes);
			recvbytes=ReceivePacket();
			// debug callback if there
			if(OnReadData!=null)
				OnReadData(recvbytes);
			OBEXResponse ret= OBEXFactory.GetResponse(Cmd.CmdCode, recvbytes);
			if(OnRecvResponse!=null)
				OnRecvResponse(ret);
			return ret;
		}

		public virtual void SendCommandGet(OBEXCommand Cmd, OBEXObject Result)
		{
			OBEXResponse Resp=SendCommand(Cmd);
			Result.ClearHeaders();
			// The same command is resent for each Continue reply. Result is cleared first, then
			// collects the headers of every Continue reply and of the final OK reply; any other
			// final code throws OBEXException.
			while(Resp.ResponseCode ==OBEXRespCode.OBEX_CONTINUE)
			{
				Result.AddHeaders(Resp);
				Resp=SendCommand(Cmd);
			}
			if(Resp.ResponseCode ==OBEXRespCode.OBEX_OK)
			{
				Result.AddHeaders(Resp);
			}
			else
                throw new DraraVex.DraraVexException.OBEXException(Resp.ResponseCode);
		}

		public virtual void SendCommandPut(OBEXCommand [] Cmds)
		{
			OBEXResponse Resp=null;
			// Expects at least one command, as made by SplitPut. The loop stops at the first reply
			// that is not Continue, so an OK before the last command also ends the transfer as
			// success.
			for(int c=0;c<Cmds.Length;c++)
			{
				Resp=SendCommand(Cmds[c]);
				if(Resp.ResponseCode!=OBEXRespCode.OBEX_CONTINUE)
					break;
			}
			if(Resp.ResponseCode !=OBEXRespCode.OBEX_OK)
                throw new DraraVex.DraraVexException.OBEXException(Resp.ResponseCode);
		}

		protected OBEXCommand []  SplitPut(OBEXHeader [] headers)
		{
			return OBEXProtocolUtils.SplitForSending(headers, (byte)OBEXOpCode.OBEX_PUT, this.MaxOBEXPacketLen);
		}		
		#endregion

		public virtual void Connect(ClientConnection conn)
		{
			connection=conn;
			OBEXConnect();
		}

		public virtual void Connect(ClientConnection conn, ushort MaxPack)
		{
			connection=conn;
			this.mMaxPacketLen=MaxPack;
			OBEXConnect();
		}

		/// <summary>
		/// Returns the BtConnection for the specified client channel
		/// A client channel will exist between an OBEXClient
		/// and an OBEXCserver
		/// </summary>
		public ClientConnection GetClientConnection()
		{
			return connection;
		}
		public bool IsConected{get{return mIsConected;}}

	}
}
