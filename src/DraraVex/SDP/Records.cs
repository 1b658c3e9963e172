using System;
namespace DraraVex.SDP
{
	/// <summary>
	/// DataElement for containig URLs.
	/// </summary>
	public class URLDataElement : StringDataElement
	{
		/// <summary>
		/// Create new URLDataElement with the given string in it.
		/// </summary>
		/// <param name="Value">Sting value to put inside the DataElement.</param>
		public URLDataElement(string Value):base(Value)
		{
		}

		/// <summary>
		/// Marshalls the data element.
		/// </summary>
		/// <returns>byte array containg the marshalled data.</returns>
		public override byte[] Marshall()
		{
			// The base class writes a string element whose first byte is its type-and-size tag;
			// only that tag byte is rewritten here, so the length bytes and text that follow stay
			// as the string marshalled them.
			byte[] myBytes = base.Marshall();
			
			// Only the three string tag sizes are mapped; any other first byte means the base
			// marshalled something that has no URL counterpart.
			switch((DataElemtTag)myBytes[0])
			{
				// Each string tag maps to the URL tag of the same length width, so the size field
				// that follows keeps its meaning.
				case DataElemtTag.STRING1_VALUE:
					myBytes[0] = (byte)DataElemtTag.URL1_VALUE;
					break;
				case DataElemtTag.STRING2_VALUE:
					myBytes[0] = (byte)DataElemtTag.URL2_VALUE;
					break;
				case DataElemtTag.STRING4_VALUE:
					myBytes[0] = (byte)DataElemtTag.URL4_VALUE;
					break;
				default:
					// Reached only if the base class returns a tag outside the three string forms,
					// so the element is never emitted with a mislabelled type.
					throw new DraraVexException.UnknownTagException(myBytes[0]); 
			}
			return myBytes;
		}

		
	} // EO class URLDataElement

	/// <summary>
	/// Class encapsulating a DataElement to use as an attribute in an SDPRecord.
	/// </summary>
	public class SDPAttribute
	{
		private UINTDataElement _AttributeID;
		private DataElement _Value;


		/// <summary>
		/// The ID of the Attribute
		/// </summary>
		public UINTDataElement AttributeID
		{
			get { return _AttributeID; }
			set { _AttributeID = value; }
		}

		/// <summary>
		/// The data in the attribute
		/// </summary>
		public DataElement AttributeValue
		{
			get { return _Value; }
			set { _Value = value; }
		}

		/// <summary>
		/// Create a new attribute from the given data.
		/// </summary>
		/// <param name="AttribID">ID of this attribute.</param>
		/// <param name="AttribData">The data that the attribute will hold.</param>
		public SDPAttribute(ushort AttribID, DataElement AttribData)
		{
			// The ID is wrapped in a 16-bit unsigned element, so attribute IDs always marshal with
			// the same width whichever constructor is used.
			_AttributeID = new UINTDataElement(AttribID);
			_Value = AttribData;
		}

		/// <summary>
		/// Create a new attribute from the given data.
		/// </summary>
		/// <param name="AttribID">SDPAttributeID of this attribute.</param>
		/// <param name="AttribData">The data that the attribute will hold.</param>
		public SDPAttribute(SDPAttributeIDs AttribID, DataElement AttribData)
		{
			_AttributeID = new UINTDataElement((ushort)AttribID);
			_Value = AttribData;
		}

		/// <summary>
		/// Create a new attribute that holds an array of services, indicated by their UUID.
		/// </summary>
		/// <param name="Services">An array of the UUIDs of the services.</param>
		public static SDPAttribute GetServiceClassIDList(Guid[] Services)
		{
			// Each service becomes a 16-bit UUID element inside one sequence; an empty array
			// yields an attribute holding an empty sequence.
			DataSeqElement Value = new DataSeqElement();
			foreach (Guid Service in Services)
			{
				// The Guid is handed to the 16-bit UUID element, so only the short form of each
				// service UUID reaches the record.
				Value.AddElement(new UUID16DataElement(Service));
			}
			return new SDPAttribute(SDPAttributeIDs.SERVICE_CLASS_ID_LIST,Value);
		}

		/// <summary>
		/// Create a new attribute that holds a single services indicated by its UUID.
		/// </summary>
		/// <param name="Service">The UUID of the service.</param>
		public static SDPAttribute GetServiceClassIDList(Guid Service)
		{
			DataSeqElement Value = new DataSeqElement();
			Value.AddElement(new UUID16DataElement(Service));
			return new SDPAttribute(SDPAttributeIDs.SERVICE_CLASS_ID_LIST,Value);
		}

		/// <summary>
		/// Create a new attribute that holds the Protocol Stack that is used by the service.
		/// </summary>
		/// <param name="StackSize">The number of protocols in the service.</param>
		/// <param name="rfcomm_port">Requred only if the service uses the RFCOMM protocol.</param>
		public static SDPAttribute GetProtocolStack(ushort StackSize,byte rfcomm_port)
		{
			// Layers are added from the bottom up, L2CAP then RFCOMM then OBEX; StackSize only
			// chooses how many of these are included, and values above 3 add nothing more.
			DataSeqElement ProtocolStack = new DataSeqElement();

			// With StackSize 0 no layer is added and the attribute holds an empty sequence.
			if (StackSize > 0)	//When Stacksize > 0 we always must use L2CAP protocol
			{
				UUID16DataElement l2capUUID = new UUID16DataElement(ServiceUUID.L2CAP_PROTOCOL_UUID);
				DataSeqElement l2cap = new DataSeqElement();
				
				l2cap.AddElement(l2capUUID);
				ProtocolStack.AddElement(l2cap);
			}
			if (StackSize > 1)	//When SS > 1 We always use the RFCOMM protocol
			{
				UUID16DataElement rfcommUUID = new UUID16DataElement(ServiceUUID.RFCOMM_PROTOCOL_UUID);
				// The channel number is stored as a one-byte unsigned element next to the RFCOMM
				// UUID; it is used only when StackSize is at least 2.
				UINTDataElement rfcommchannel = new UINTDataElement(rfcomm_port);
				DataSeqElement rfcomm = new DataSeqElement();
				
				rfcomm.AddElement(rfcommUUID);
				rfcomm.AddElement(rfcommchannel);
				ProtocolStack.AddElement(rfcomm);
			}
			if (StackSize > 2)	//When SS>2 We use OBEX protocol
			{
				// OBEX takes no parameters here, so its sequence holds only the UUID.
				UUID16DataElement ObexUUID = new UUID16DataElement(ServiceUUID.OBEX_PROTOCOL_UUID);
				DataSeqElement obex = new DataSeqElement();
				
				obex.AddElement(ObexUUID);
				ProtocolStack.AddElement(obex);
			}
			
			return new SDPAttribute(SDPAttributeIDs.PROTOCOL_STACK_LIST,ProtocolStack);
		}
		/// <summary>
		/// Create an attribute that holds the name of the service.
		/// </summary>
		/// <param name="ServiceName">The UTF-8 encoded name of the service.</param>
		public static SDPAttribute GetServiceName(string ServiceName)
		{
			// The string is stored as given; a null name is passed straight to StringDataElement.
			StringDataElement Name = new StringDataElement(ServiceName);
			return new SDPAttribute(SDPAttributeIDs.SERVICE_NAME,Name);
		}

		/// <summary>
		/// Create an attribute that holds Bluetooth profiles for several profiles.
		/// </summary>
		/// <param name="Profiles">Array of the UUIDs of the profiles supported.</param>
		public static SDPAttribute GetBTProfileDescr(Guid[] Profiles)
		{
			DataSeqElement profiles = new DataSeqElement();
            foreach (Guid Profile in Profiles)
            {
				// Each profile is its own two-item sequence of UUID then version, and all of these
				// are nested in one outer sequence.
				DataSeqElement aggr = new DataSeqElement();
				aggr.AddElement(new UUID16DataElement(Profile));
				// The version is written as a 16-bit value; 0x0100 puts major 1 in the high byte
				// and minor 0 in the low byte, giving version 1.0.
				aggr.AddElement(new UINTDataElement((ushort)0x0100));
				profiles.AddElement(aggr);
			}

			return new SDPAttribute(SDPAttributeIDs.BT_PROFILES,profiles);
		}
		
		/// <summary>
		/// Create an attribute that holds Bluetooth profiles for a single profiles.
		/// </summary>
		/// <param name="Profile">The UUID of the profile supported.</param>
		public static SDPAttribute GetBTProfileDescr(Guid Profile)
		{
			// Matches the array overload with one entry: an outer sequence holding one
			// UUID-and-version pair.
			DataSeqElement profile = new DataSeqElement();
			DataSeqElement profiles = new DataSeqElement();
			profile.AddElement(new UUID16DataElement(Profile));
			profile.AddElement(new UINTDataElement((ushort)0x0100));
			profiles.AddElement(profile);
			return new SDPAttribute(SDPAttributeIDs.BT_PROFILES,profiles);
		}

		/// <summary>
		/// Creates an attribute to hold the Record Handler of the SDPRecord
		/// </summary>
		public static SDPAttribute GetRecordHandle()
		{
			// The handle is the low 32 bits of the current tick count, so two records made within
			// the same tick get the same handle.
			UINTDataElement Handle = new UINTDataElement((uint)DateTime.Now.Ticks);
			return new SDPAttribute(SDPAttributeIDs.RECORD_HANDLE,Handle);
		}
	}

	/// <summary>
	/// Base class for Bluetooth SDP Service records
	/// </summary>
	public class SDPRecord
	{
		/// <summary>
		/// Attributes are stored flat as alternating ID and value elements, in the order they were
		/// added; nothing sorts them or checks for duplicate IDs.
		/// </summary>
		internal DataSeqElement attributeSequence;

		/// <summary>
		/// Construct a new SDPRecord.
		/// </summary>
		public SDPRecord()
		{
			attributeSequence = new DataSeqElement();
		}

		/// <summary>
		/// Add an attribute element to the record
		/// </summary>
		/// <param name="attrib">The SDPAttribute to add</param>
		public int AddAttribute(SDPAttribute attrib)
		{
			// The ID must be added before its value so that every pair stays adjacent in the
			// sequence.
			attributeSequence.AddElement(attrib.AttributeID);
			attributeSequence.AddElement(attrib.AttributeValue);
			// Always returns 0; failures would surface only as exceptions from AddElement.
			return 0;
		}

		/// <summary>
		/// Removes all entries from the SDPRecord
		/// </summary>
		internal void Reset()
		{
			attributeSequence.Clear();
		}

		/// <summary>
		/// Returns a Byte[] containing the Marshalled DataSeqElement of this record
		/// </summary>
		public virtual byte[] GetRecordBytes()
		{
			// Marshals whatever the sequence holds right now, so calling this on a bare SDPRecord
			// before adding any attribute yields an empty sequence.
			return attributeSequence.Marshall();
		}

	} //EO class SDPRecord	

	
	/// <summary>
	/// Class representing Bluetooth service records for Blutooth services derrived from the
	/// OBEX protocol
	/// </summary>
	public class OBEXBaseSDPRecord:SDPRecord
	{
		internal byte rfCommPortNumber;
		private string _ServiceName;
		private Guid _ServiceID;

		/// <summary>
		/// Create a new OBEXBaseSDPRecord.
		/// </summary>
		/// <param name="aRfCommPort">The RFCOMM port used by this service</param>
		/// <param name="aServiceID">The UUID of this service</param>
		public OBEXBaseSDPRecord(byte aRfCommPort,Guid aServiceID):base()
		{
			rfCommPortNumber = aRfCommPort;
			_ServiceName = null;
			_ServiceID = aServiceID;
		}

		/// <summary>
		/// The RFCOMM port to use when establishing an RFCOMM connection to the service
		/// </summary>
		public byte RfCommPort
		{
			get { return rfCommPortNumber; }
			set { rfCommPortNumber = value; }
		}

		/// <summary>
		/// The UTF-8 encoded name of the service.
		/// </summary>
		public string ServiceName
		{
			get
			{
				// A name set through this property or by a subclass wins; otherwise a name is
				// derived from the service ID each time it is read.
				if (_ServiceName != null) 
					return _ServiceName;
				else
					return GetServiceName();
			}
			set {_ServiceName = value;}
		}

		/// <summary>
		/// The UUID that defines this service
		/// </summary>
		public Guid ServiceID
		{
			get {return _ServiceID;}
			set {_ServiceID = value;}
		}


		/// <summary>
		/// Virtual function to get the name of the service
		/// </summary>
		/// <returns>The name of the service</returns>
		internal virtual string GetServiceName()
		{
			// Known OBEX services get a fixed readable name; any other service falls back to the
			// Guid's text form.
			if (_ServiceName != null)		// Service name overwritten from subclass or by property ServiceName
				return _ServiceName;
			else if (_ServiceID.Equals(ServiceUUID.OBEXFileTransferServiceClass_UUID))
				return "OBEX File Transfer";
			else if (_ServiceID.Equals(ServiceUUID.OBEXObjectPushServiceClass_UUID))
				return "OBEX Object Push";
			else
				return _ServiceID.ToString();
		}
		
		/// <summary>
		/// Virtual function that fills the service record with the standard attributes
		/// of the service.
		/// </summary>
		internal virtual void AddStandardAttributes()
		{
			// The sequence is cleared first so that repeated calls rebuild the record rather than
			// appending a second set of attributes.
			this.Reset();
			SDPAttribute RecordHandle = SDPAttribute.GetRecordHandle();
			SDPAttribute ServiceClassIDList = SDPAttribute.GetServiceClassIDList(_ServiceID);
			// StackSize 3 selects all three layers; the RFCOMM channel is read at build time, so
			// changes to RfCommPort take effect on the next call.
			SDPAttribute ProtocolStack = SDPAttribute.GetProtocolStack(3,rfCommPortNumber);		// StackSize 3 for OBEX, RFCOMM and L2CAP PROTOCOLS
			SDPAttribute ServiceName = SDPAttribute.GetServiceName(GetServiceName());
			SDPAttribute ProfilesDescrList = SDPAttribute.GetBTProfileDescr(_ServiceID);
			// Attributes are added in a fixed order: handle, class list, protocol stack, name,
			// then profile list, and service-specific attributes follow afterwards.
			AddAttribute(RecordHandle);
			AddAttribute(ServiceClassIDList);
			AddAttribute(ProtocolStack);
			AddAttribute(ServiceName);
			AddAttribute(ProfilesDescrList);
		}


		/// <summary>
		/// Virtual function to add additional service specific attributes to the Service Record.
		/// </summary>
		/// <returns>A byte[] contating the Marshalled SDPRecord</returns>
		public virtual byte[] GetRecordBytes(SDPAttribute[] SpecAttribs)
		{
			// Standard attributes are rebuilt first, so the extra attributes always come after
			// them, and a new record handle is drawn on every call.
			AddStandardAttributes();
			// A null array throws here; an empty array gives only the standard attributes.
			foreach (SDPAttribute sa in SpecAttribs)
			{
				AddAttribute(sa);
			}
			return base.GetRecordBytes();
		}
		
		/// <summary>
		/// Returns a new byte[] containing the Marshalled DataElement.
		/// This overrides the virtual function in the base class.
		/// </summary>
		public override byte[] GetRecordBytes()
		{
			// Each call resets and rebuilds the record, so its bytes always reflect the current
			// port, name and ID.
			AddStandardAttributes();
			return base.GetRecordBytes();
		}

	}

	/// <summary>
	/// Reprasents a FTP Server Service Record.
	/// </summary>
	public class FTPSDPRecord:OBEXBaseSDPRecord
	{
		/// <summary>
		/// Create a new FTPSDPRecord.
		/// </summary>
		/// <param name="RfCommPort">The RFCOMM port used by this service</param>
		public FTPSDPRecord(byte RfCommPort)
			:base(RfCommPort, ServiceUUID.OBEXFileTransferServiceClass_UUID)
		{
		}
	}

	/// <summary>
	/// Reprasents a Object Push Server Service Record.
	/// </summary>
	public class OPPSDPRecord:OBEXBaseSDPRecord
	{
		/// <summary>
		/// The formats list object is kept for the life of the record, so formats added with
		/// AddFormat stay in it across repeated GetRecordBytes calls.
		/// </summary>
		private DataSeqElement _SupportedFormatsList;

		/// <summary>
		/// Create a new OPPSDPRecord.
		/// </summary>
		/// <param name="RfCommPort">The RFCOMM port used by this service</param>
		public OPPSDPRecord(byte RfCommPort)
			:base( RfCommPort, ServiceUUID.OBEXObjectPushServiceClass_UUID )
		{
			_SupportedFormatsList = new DataSeqElement();
		}

		/// <summary>
		/// Add a supported format to the SDP record.
		/// </summary>
		/// <param name="FormatID">A valid format identifier</param>
		public void AddFormat(byte FormatID)
		{
			// Each format is stored as a one-byte unsigned element; adding the same ID twice lists
			// it twice.
			_SupportedFormatsList.AddElement(new UINTDataElement(FormatID));
		}

		/// <summary>
		/// Returns a new byte[] containing the Marshalled DataElement.
		/// This overrides the virtual function in the base class.
		/// </summary>
		public override byte[] GetRecordBytes()
		{
			// Attribute 0x0303 carries the supported formats list; it is built fresh on each call
			// around the shared list and is added after the standard attributes.
			SDPAttribute Formats = new SDPAttribute(SDPAttributeIDs.SUPPORTED_FORMATS,_SupportedFormatsList);
            SDPAttribute[] Specs = new SDPAttribute[1];
			Specs[0] = Formats;
			return base.GetRecordBytes(Specs);
		}
	}

	/// <summary>
	/// Reprasents a Imaging Service Service Record.
	/// </summary>
	public class BIPSDPRecord:OBEXBaseSDPRecord
	{
		/// <summary>
		/// Create a new BIPSDPRecord.
		/// </summary>
		/// <param name="RfCommPort">The RFCOMM port used by this service</param>
		public BIPSDPRecord(byte RfCommPort)
			:base( RfCommPort, ServiceUUID.ImagingResponderServiceClass_UUID )
		{
		}

		public override byte[] GetRecordBytes()
		{
			// This builds the record entirely here and does not use AddStandardAttributes, so the
			// ServiceName property and the ServiceID property have no effect on it.
			this.Reset();

			SDPAttribute RecordHandle = SDPAttribute.GetRecordHandle();
			// The class list uses the responder UUID while the profile list below uses the imaging
			// service UUID, so the two attributes name different UUIDs.
			SDPAttribute ServiceClassIDList = SDPAttribute.GetServiceClassIDList(ServiceUUID.ImagingResponderServiceClass_UUID);
			SDPAttribute ProtocolStack = SDPAttribute.GetProtocolStack(3,this.rfCommPortNumber);		// StackSize 3 for OBEX, RFCOMM and L2CAP PROTOCOLS
			SDPAttribute ServiceName = SDPAttribute.GetServiceName("Imaging");
			SDPAttribute ProfilesDescrList = SDPAttribute.GetBTProfileDescr(ServiceUUID.ImagingServiceClass_UUID);
			// Each imaging value has its own fixed width: one byte, 16 bits, 32 bits (u suffix)
			// and 64 bits (ul suffix), and the chosen type sets the size written.
			UINTDataElement SupportedCaps = new UINTDataElement((byte)9);
			UINTDataElement SupportedFeatures = new UINTDataElement((ushort)0x0109);
			UINTDataElement SupportedFuncs = new UINTDataElement(0x00006fffu);
			UINTDataElement SupportedSize = new UINTDataElement(0x20000000ul);

			AddAttribute(RecordHandle);
			AddAttribute(ServiceClassIDList);
			AddAttribute(ProtocolStack);
			AddAttribute(ServiceName);
			AddAttribute(ProfilesDescrList);
			// The four imaging attributes 0x0310 to 0x0313 are appended after the standard five,
			// in ascending ID order.
			AddAttribute(new SDPAttribute(SDPAttributeIDs.SUPPORTED_CAPS,SupportedCaps));
			AddAttribute(new SDPAttribute(SDPAttributeIDs.SUPPORTED_FEATURES,SupportedFeatures));
			AddAttribute(new SDPAttribute(SDPAttributeIDs.SUPPORTED_FUNCS,SupportedFuncs));
			AddAttribute(new SDPAttribute(SDPAttributeIDs.SUPPORTED_SIZE,SupportedSize));

			// Marshals the sequence directly rather than calling the base override, which would
			// call Reset and rebuild only the standard attributes.
			return attributeSequence.Marshall();
		}

	}

	/// <summary>
	/// Helper class contaning bitmasks to use when creating Bluetooth Class of device informations for a SDPRecord
	/// </summary>
	public class BtCoD
	{

		/// <summary>
		/// Each shift sets how far a field moves into the 24-bit class-of-device value: format at
		/// bit 0, minor at bit 2, major at bit 8, service at bit 13.
		/// </summary>
		const byte BTCOD_SERVICE_SHIFT = 13;
		const byte BTCOD_MAJOR_SHIFT = 8;
		const byte BTCOD_MINOR_SHIFT = 2;
		const byte BTCOD_FORMAT_SHIFT = 0;

		/// <summary>
		/// Each mask covers the bits of one field once it has been shifted into place, for example
		/// 0x1F00 holds five major bits at bits 8 to 12.
		/// </summary>
		const uint BTCOD_FORMAT = 0x00000003;
		const uint BTCOD_MINOR = 0x000000FC;
		const uint BTCOD_MAJOR = 0x00001F00;
		const uint BTCOD_SERVICE = 0x00FFE000;

		/// <summary>
		/// These service flags are bit positions before the service shift; for example
		/// OBJECT_TRANSFER 0x80 lands on bit 20 (0x100000) once shifted by 13.
		/// </summary>
		const uint BTCOD_SERVICE_NONE = 0x000000000;
		const uint BTCOD_LIMITED_DISCOVERABLE = 0x000000001;
		const uint BTCOD_POSITIONING = 0x000000008;
		const uint BTCOD_NETWORKING = 0x000000010;
		const uint BTCOD_RENDERING = 0x000000020;
		const uint BTCOD_CAPTURING = 0x000000040;
		internal const uint BTCOD_OBJECT_TRANSFER = 0x000000080;
		const uint BTCOD_AUDIO = 0x000000100;
		const uint BTCOD_TELEPHONY = 0x000000200;
		const uint BTCOD_INFORMATION = 0x000000400;

		const uint BTCOD_MAJOR_IMAGING = 0x06;
		const uint BTCOD_MINOR_DISPLAY = 0x04;

		/// <summary>
		/// Set the minor fields of the class of device 
		/// </summary>
		/// <param name="Code">Code to modify</param>
		/// <param name="Minor">New Minor code.</param>
		public static uint SetCodMinor(uint Code, uint Minor) 
		{
			// Clears the old minor bits, then ORs in the new value. Minor is not masked, so a
			// value above 0x3F spills into the major bits; for example 0x04 gives 0x10.
			return (Code & ~BTCOD_MINOR) | (Minor << BTCOD_MINOR_SHIFT);
		}
		/// <summary>
		/// Set the Major part of the class of device 
		/// </summary>
		/// <param name="Code">Code to modify</param>
		/// <param name="Major">New Major code.</param>
		public static uint SetCodMajor(uint Code, uint Major) 
		{
			// Major 0x06 shifted by 8 gives 0x0600. A value above 0x1F overflows into the service
			// bits because it is not masked.
			return (Code & ~BTCOD_MAJOR) | (Major << BTCOD_MAJOR_SHIFT);
		}
		/// <summary>
		/// Set the Class of device Service part
		/// </summary>
		/// <param name="Code">Code to modify</param>
		/// <param name="Service">New Service code.</param>
		public static uint SetCodService(uint Code, uint Service) 
		{
			// The service flags are shifted into bits 13 to 23; bits of Service above 0x7FF are
			// not cleared by the mask and land above bit 23.
			return (Code & ~BTCOD_SERVICE) | (Service << BTCOD_SERVICE_SHIFT);
		}
		/// <summary>
		/// Returns the Default COD for a Remote Screen Device
		/// </summary>
		public static uint GetRemoteScreenCod() 
		{
			// Rendering and object transfer in the service field, major imaging, minor display.
			uint CoD = SetCodService(0, BTCOD_RENDERING | BTCOD_OBJECT_TRANSFER);
			CoD = SetCodMajor(CoD, BTCOD_MAJOR_IMAGING);
			return SetCodMinor(CoD, BTCOD_MINOR_DISPLAY);
		}

	}
}
