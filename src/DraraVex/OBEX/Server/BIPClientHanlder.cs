/*
 * Serves one OBEX client for image exchange. After the connect handshake it reads commands
 * synchronously and dispatches them until a Disconnect arrives or ReadCommand returns null, then
 * closes the socket. A GET routed to capabilities is answered with an XML capabilities document,
 * split into as many responses as the packet size requires. A PUT routed to an image collects the
 * body across Continue exchanges and passes the finished ImageObject to the OnNewImage event. It
 * then replies with an image handle.
 */
using System;
using System.Collections;
using DraraVex.OBEX;
using DraraVex.OBEX.BIP;
using DraraVex.OBEX.Headers;

namespace DraraVex.OBEX.Server 
{
	public class BIPClientHanlder : OBEXClientHandler
	{
		/// <summary>
		/// A subscriber returns the image's id, or -1 to have this handler keep the image in its
		/// own list.
		/// </summary>
		public delegate int NewImageHandler(object Sender, ImageObject ImgObject);

		public event NewImageHandler OnNewImage;

		/// <summary>
		/// Holds images for which no subscriber supplied an id; each one's list index plus one
		/// becomes its handle.
		/// </summary>
		ArrayList m_Images = new ArrayList();
		ImgXMLCapabilities m_ImgCaps = new ImgXMLCapabilities();

		public BIPClientHanlder(BTClientData ClientData, int ClientNumber, ImgXMLCapabilities aImgCaps)
			: base(ClientData, ClientNumber)
		{
			m_ImgCaps = aImgCaps;
			// The connection id is derived from the client number and sent as the first header of
			// capability responses.
			ConnectionId = new OBEXConnectionID(ClientNumber);
		}
		#region OBEXClientHandler Abstract Members

		internal  override void ProcessCommands()
		{
			OBEXCommand Cmd;
			OBEXErrorResponse ErrResp = new OBEXErrorResponse();

			// The connect exchange is handled before the socket is switched to synchronous mode
			// and the command loop starts.
			HandleConnect();
			ClientData.ClientSocket.UseAsync(false);

			while( (Cmd = ReadCommand()) != null)
			{
				switch (Cmd.CmdCode)
				{
					case OBEXOpCode.OBEX_DISCONNECT:
						SendStatus(OBEXRespCode.OBEX_OK);
						ClientData.ClientSocket.disconnect();
						return;
					case OBEXOpCode.OBEX_GET:
					case OBEXOpCode.OBEX_GET_FINAL:
						HandleGet(Cmd);
						break;
					case OBEXOpCode.OBEX_PUT:
					case OBEXOpCode.OBEX_PUT_FINAL:
						ProcessPut(Cmd);
						break;
					default:
						// Any other opcode gets the single error response created above, and the
						// loop keeps serving the client.
						SendResponse(ErrResp);
						break;
				}
			}
			ClientData.ClientSocket.disconnect();
			return;

		}

		/// <summary>
		/// Only a GET that resolves to CommandRoute.Capabilities is answered with capabilities. Any
		/// other route gets Bad Request, and a thrown exception gets Server Error.
		/// </summary>
		internal bool HandleGet(OBEXCommand Cmd)
		{
			bool retValue;

			try
			{
				switch (ResolveRoute(Cmd))
				{
					case CommandRoute.Capabilities:
						SendImgCaps();
						retValue = true;
						break;
					default:
						this.SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
						retValue = false;
						break;
				}
			}
			catch(Exception)
			{
				this.SendStatus(OBEXRespCode.OBEX_SERVER_ERROR);
				retValue = false;
			}
			return retValue;
		}

		bool SendImgCaps()
		{
			String xmlString;
			ImgCapabilitiesObject ImgCapsObj;
			OBEXHeader[] addHeaders;
			OBEXHeader[] Headers;

			// These formats are added on top of whatever the caller put into the capabilities
			// object; AddImageFormat skips one that is already there, so each is listed once.
			m_ImgCaps.AddImageFormat("JPEG");
			m_ImgCaps.AddImageFormat("JPEG2000");
			m_ImgCaps.AddImageFormat("BMP");
			m_ImgCaps.AddImageFormat("WBMP");
			m_ImgCaps.AddImageFormat("GIF");
			m_ImgCaps.AddImageFormat("PNG");

			xmlString = m_ImgCaps.ToXMLString();
			// Each response chunk may carry at most MaxOBEXPack minus RespHeaderLength bytes.
			ImgCapsObj = new ImgCapabilitiesObject( (ushort)(MaxOBEXPack-RespHeaderLength));
			ImgCapsObj.XMLCapablities = xmlString;

			addHeaders = ImgCapsObj.OBEXHeaders;
			Headers = new OBEXHeader[ 1 + addHeaders.Length];

			// The connection id must lead the headers, followed in order by the capability
			// object's headers.
			Headers[0] = this.ConnectionId;
			for (int i=0; i < addHeaders.Length; i++ )
				Headers[i+1] = addHeaders[i];

			return this.SendResponsesInSequence(this.SplitIntoResponses(Headers));
		}

		public virtual bool ProcessPut(OBEXCommand Cmd)
		{
			bool retValue;
			try
			{
				switch (ResolvePutRoute(Cmd))
				{
					case CommandRoute.Image:
						// Only the image route accepts a PUT, and the result of the whole transfer
						// is returned.
						retValue = ReceiveImage(Cmd);
						break;
					default:
						this.SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
						retValue = false;
						break;
				}
			}
			catch(Exception)
			{
				this.SendStatus(OBEXRespCode.OBEX_SERVER_ERROR);
				retValue = false;
			}

			return retValue;
		}

		protected virtual bool ReceiveImage(OBEXCommand Cmd)
		{
			try
			{
				ImageObject NewImage = new ImageObject( (ushort)(MaxOBEXPack - RespHeaderLength ) );

				// Every non-final PUT adds its headers and is acknowledged with Continue before
				// the next command is read. A null command ends in the outer catch with a Server
				// Error status.
				while(Cmd.OpCode == (byte) OBEXOpCode.OBEX_PUT)
				{
					NewImage.AddHeaders(Cmd);
					this.SendStatus(OBEXRespCode.OBEX_CONTINUE); //Continue
					Cmd = this.ReadCommand();
				}
				// A sequence that does not end with a final PUT is refused with Bad Request, and
				// the partial image is dropped.
				if ( Cmd.OpCode != (byte) OBEXOpCode.OBEX_PUT_FINAL )
				{
					this.SendStatus(OBEXRespCode.OBEX_BAD_REQUEST);
					return false;
				}
				NewImage.AddHeaders(Cmd);
				int Id = -1;
				// An exception thrown by a subscriber is ignored, which leaves Id at -1 so the
				// image is stored locally.
				try
				{
					if (OnNewImage != null)
					{
						Id = OnNewImage(this, NewImage);
					}
				}
				catch(Exception)
				{
				}

				if (Id == -1) // auto generate
					Id = this.m_Images.Add(NewImage);

				// The handle is the id plus one. A locally stored first image at index 0 gets
				// handle 1, and an id of 5 from a subscriber gets handle 6.
				OBEXImgHandle Handle = new OBEXImgHandle(++Id);

				OBEXResponse SuccessResp = new OBEXSuccessResponse();
				SuccessResp.AddHeader(Handle);

				this.SendResponse(SuccessResp);
				return true;
			}
			catch(Exception)
			{
				this.SendStatus(OBEXRespCode.OBEX_SERVER_ERROR);
				return false;
			}
		}

		#endregion
	}
}
