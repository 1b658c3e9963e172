using System;

namespace DraraVex
{
	/// <summary>
	/// A 30-byte Bluetooth socket address (SOCKADDR_BTH): a two-byte address family, an 8-byte
	/// address, a 16-byte service class GUID and a 4-byte port, all stored little-endian.
	/// </summary>
	internal class ObexIdentity
	{

		protected const UInt16 AddressFamily = 32;
		protected UInt64 address;
		protected Guid serviceClassId;
		protected Int32 port;
		internal static UInt32 PayloadLength = 30;
		/// <summary>
		/// A port of -1 marks an identity built from an address and a service.
		/// </summary>
		internal static Int32 AnyPort = -1;
		


		internal ObexIdentity()
		{
		}
		
		internal ObexIdentity(UInt64 fAddress, Guid fProtocolService)
		{
			this.address = fAddress;
			this.serviceClassId = fProtocolService;
			this.port = ObexIdentity.AnyPort;
		}

		internal ObexIdentity(Byte[] rawData)
		{
			this.Parse(rawData);
		}
		
		internal UInt64 Address
		{
			get {return this.address;}
			set {this.address = value;}
		}
		
		internal Guid ServiceClassId
		{
			get {return this.serviceClassId;}
			set {this.serviceClassId = value;}
		}

		internal Int32 Port
		{
			get {return this.port;}
			set {this.port = value;}
		}

		internal Byte[] ToBytes()
		{
			int myIndex = 0;

			Byte[] myBuffer = new Byte[PayloadLength];

			myBuffer[myIndex++] = (Byte) AddressFamily;
			// Only the low byte of the address family is written; the second byte is always zero.
			myBuffer[myIndex++] = 0;

			 // Add the BT Address
			for (int i=0; i < 8; i ++)
				myBuffer[myIndex++] = (Byte) (address >> (8*i) );

			 // Add the Guid
			Byte[] ServiceGuidArray = this.serviceClassId.ToByteArray();
			// Guid.ToByteArray gives 16 bytes in the GUID's own mixed-endian layout, and Parse
			// reads them back with the Guid(byte[]) constructor.
			for (int j=0; j < ServiceGuidArray.Length; j ++)
				myBuffer[myIndex++] = ServiceGuidArray[j];

			// Add the port
			for (int k=0; k < 4; k ++)
			{
				myBuffer[myIndex++] = (Byte) (port >> (8*k) );
			}
			return myBuffer;
		}

		internal void Parse(Byte[] rawData)
		{
			int aIndex = 0;
			
			aIndex += 2;
			// Parse rebuilds the address family from bytes 0 and 1 and throws unless it equals 32.
			UInt16 aFamily = BTUtils.MakeWord( rawData[1], rawData[0] );
			if (ObexIdentity.AddressFamily != aFamily)
			{
				throw new DraraVexException.UnexpectedHeaderException(aFamily);
			}
			
			for (int i = 0; i < 8; i++)
			{
				// The fields are ORed into whatever they already hold, so this is only exact on a
				// fresh instance. Input shorter than 30 bytes throws an index error.
				this.address |= ((UInt64)rawData[aIndex++] << (8*i));
			}


			Byte[] SvcGuidData = new Byte[16];
			for (int i= 0 ; i < 16 ; i++)
				SvcGuidData[i] = rawData[aIndex++];

			this.serviceClassId = new Guid(SvcGuidData);

			for (int j = 0; j < 4; j ++)
			{
				this.port |= ((int)rawData[aIndex++] << ( 8 * j ));
			}
		}
	
	}
}
