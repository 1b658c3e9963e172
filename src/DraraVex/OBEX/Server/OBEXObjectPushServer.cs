/*
 * Accepts object push connections, giving each one a PushClientHandler numbered from 1 and passing
 * every file it receives to OnFileReceived subscribers, while its SDP record advertises the
 * listening port.
 */
using System.Net.Sockets;
using DraraVex.OBEX.Headers;
using DraraVex.SDP;
namespace DraraVex.OBEX.Server
{
	/// <summary>
	/// Summary description for ObjectPushServer.
	/// </summary>
	public class OBEXObjectPushServer : OBEXServer
	{
		int num_client = 0;
		public delegate int OBEXFileHandler(object Sender, OBEXFileObject theFile);
		public event OBEXFileHandler OnFileReceived;




		public int OnFile(object Sender, OBEXFileObject theFile)
		{
			if (OnFileReceived != null)
				return OnFileReceived(this,theFile);
			
			// With no subscriber, -1 is returned to the handler.
			return -1;
		}



		#region Methods
		internal override OBEXClientHandler CreateClientHandler(BTClientData ClientData)
		{
			PushClientHandler hdl = new PushClientHandler(ClientData, ++num_client);
			hdl.OnFileReceived+= new PushClientHandler.OBEXFileHandler(OnFile);
			return hdl;
		}

		internal override byte[] CreateServiceRecord()
		{					
			OPPSDPRecord rec = new OPPSDPRecord((byte)LocalAddress.Port);
			rec.AddFormat(0xff);
			return rec.GetRecordBytes();
		}
		#endregion
	}
}
