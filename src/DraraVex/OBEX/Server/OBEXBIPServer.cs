using DraraVex.OBEX.BIP;
using DraraVex.SDP;

namespace DraraVex.OBEX.Server
{
	/// <summary>
	/// Imaging (BIP) responder: each client is served by a BIPClientHanlder that answers with the
	/// capabilities given to start and hands pushed images to OnNewImage.
	/// </summary>
	public class OBEXBIPServer : OBEXServer
	{
		private ImgXMLCapabilities ImgCaps;

		public event BIPClientHanlder.NewImageHandler OnNewImage;

		internal override OBEXClientHandler CreateClientHandler(BTClientData ClientData)
		{
			BIPClientHanlder cHandler = new BIPClientHanlder(ClientData, 0, this.ImgCaps);
			cHandler.OnNewImage += new BIPClientHanlder.NewImageHandler(this.ForwardImage);
			return cHandler;
		}

		internal override byte[] CreateServiceRecord()
		{
			BIPSDPRecord sdpr = new BIPSDPRecord((byte)LocalAddress.Port);
			return sdpr.GetRecordBytes();
		}

		/// <summary>
		/// Returns the handler's id for the image, or -1 to let the client handler number it.
		/// </summary>
		internal int ForwardImage(object Sender, ImageObject ImgObject)
		{
			if (OnNewImage != null)
				return OnNewImage(Sender, ImgObject);
			return -1;
		}

		public virtual void start(ImgXMLCapabilities Caps)
		{
			// Set before start() so handlers created by the listen thread see the capabilities.
			this.ImgCaps = Caps;
			start();
		}
	}
}
