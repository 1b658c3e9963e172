using DraraVex;
using DraraVex.OBEX.Headers;
using DraraVex.vFormats;


namespace DraraVex.OBEX.Client
{
	/// <summary>
	/// IrMC sync OBEX Client
	/// </summary>
	public class OBEXSyncClient : OBEXClient
	{
		#region Constructors
		/// <summary>
		/// Initializes an IrMC sync OBEX Client with default MaxPacket
		/// </summary>
		public OBEXSyncClient()
			:base()
		{
		}

		/// <summary>
		/// Initialize an IrMC sync OBEX Client with specified MaxPacket.
		/// This should only be called with the read MaxPacket value collected
		/// from a OBEX connect command
		/// </summary>
		/// <param name="MaxPack">Max OBEX Packet value for the IrMC sync Client</param>
		public OBEXSyncClient(ushort MaxPack)
			:base(MaxPack)
		{
		}
		#endregion

		#region Methods
		#region Protected Methods
		/// <summary>
		/// Returns a connect command that will properly identify the host to IRMC
		/// Sync profile
		/// </summary>
		/// <returns>OBEXConnectCmd</returns>
		protected override OBEXConnectCmd MakeOBEXConnectCmd ()
		{
			// The target id makes the phone route the session to its IrMC sync service.
			OBEXTarget targ = new OBEXTarget("IRMC-SYNC");		
			OBEXConnectCmd cmd = base.MakeOBEXConnectCmd();
			TLVData tag0 = new TLVData();
			tag0.Tag = 0;
			// A fixed 16-byte nonce goes under tag 0 of the authentication challenge sent with
			// connect.
			byte[] nonce= new byte[] {1, 2, 3, 4, 1, 2, 3, 4, 1, 2, 3, 4, 1, 2, 3, 4};
			tag0.Data = nonce;
			OBEXAuthChalange chalenge = new OBEXAuthChalange();
			chalenge.Paramters = new TLVData[]{tag0};
			cmd.AddHeader(chalenge);
			cmd.AddHeader(targ);
			return cmd;			
		}
		#endregion
		#endregion

		/// <summary>
		/// Get device info from the IrMC sync server.
		/// </summary>
		/// <returns>A table of device properties.</returns>
		public SyncDeviceInfo GetDeviceInfo()
		{
			//telecom/devinfo.txt
			byte[] data = GetObject("telecom/devinfo.txt");
			// The reply body is parsed as the device information.
			return new SyncDeviceInfo(data);

		}

		public PhoneBookInfo GetPhoneBookInfo()
		{
			//telecom/pb/info.log

			byte[] data = GetObject("telecom/pb/info.log");
			return new PhoneBookInfo(data);
		}

		public ContactsManager ManageContacts(PhoneBookInfo pbInfo)
		{
			return new ContactsManager(pbInfo, this);
		}

		public ContactsManager ManageContacts()
		{
			// Fetches the phone book info again on each call, which costs one extra request.
			PhoneBookInfo pbInfo = GetPhoneBookInfo();
			return ManageContacts(pbInfo);
		}


		/// <summary>
		/// Retrieves an IRMC object from a given path
		/// </summary>
		/// <param name="obj_name">The Path to an object</param>
		/// <returns>a byte buffer of the retrieved object</returns>
		public byte[] GetObject(string obj_name)
		{
			OBEXObject result = new OBEXObject();
			OBEXName nameHdr = new OBEXName(obj_name);
			// A single final get carrying the connection id and name; the body headers are
			// returned, and the response code is not checked here.
			OBEXCommand getCmd = new OBEXCommand(OBEXOpCode.OBEX_GET_FINAL);
			getCmd.AddHeader(this.ConIDHeader);
			getCmd.AddHeader(nameHdr);
			this.SendCommandGet(getCmd, result);
			return result.GetBodyHeaders();
		}

	}
}
