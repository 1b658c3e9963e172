using System;

namespace DraraVex
{
	/// <summary>
	/// A 30-byte record: a two-byte header id, an 8-byte address, a 16-byte service GUID and a
	/// 4-byte sequence, all stored little-endian.
	/// </summary>
	internal class ObexIdentity
	{

		protected const UInt16 HeaderId = 32;
		protected UInt64 objectId;
		protected Guid uuid;
		protected Int32 sequence;
		internal static UInt32 PayloadLength = 30;
		/// <summary>
		/// A sequence of -1 marks an identity built from an address and a service.
		/// </summary>
		internal static Int32 DefaultSequence = -1;
		


		internal ObexIdentity()
		{
		}
		
		internal ObexIdentity(UInt64 fAddress, Guid fProtocolService)
		{
			this.objectId = fAddress;
			this.uuid = fProtocolService;
			this.sequence = ObexIdentity.DefaultSequence;
		}

		internal ObexIdentity(Byte[] rawData)
		{
			this.Parse(rawData);
		}
		
		internal UInt64 ObjectId
		{
			get {return this.objectId;}
			set {this.objectId = value;}
		}
		
		internal Guid Uuid
		{
			get {return this.uuid;}
			set {this.uuid = value;}
		}

		internal Int32 Sequence
		{
			get {return this.sequence;}
			set {this.sequence = value;}
		}

		internal Byte[] ToBytes()
		{
			int myIndex = 0;

			Byte[] myBuffer = new Byte[PayloadLength];

			myBuffer[myIndex++] = (Byte) HeaderId;
			// Only the low byte of the header id is written; the second byte is always zero.
			myBuffer[myIndex++] = 0;

			 // Add the BT Address
			for (int i=0; i < 8; i ++)
				myBuffer[myIndex++] = (Byte) (objectId >> (8*i) );

			 // Add the Guid
			Byte[] ServiceGuidArray = this.uuid.ToByteArray();
			// Guid.ToByteArray gives 16 bytes in the GUID's own mixed-endian layout, and Parse
			// reads them back with the Guid(byte[]) constructor.
			for (int j=0; j < ServiceGuidArray.Length; j ++)
				myBuffer[myIndex++] = ServiceGuidArray[j];

			// Add the port
			for (int k=0; k < 4; k ++)
			{
				myBuffer[myIndex++] = (Byte) (sequence >> (8*k) );
			}
			return myBuffer;
		}

		internal void Parse(Byte[] rawData)
		{
			int aIndex = 0;
			
			aIndex += 2;
			// Parse rebuilds the header id from bytes 0 and 1 and throws unless it equals 32.
			UInt16 aHeaderLen = BTUtils.MakeWord( rawData[1], rawData[0] );
			if (ObexIdentity.HeaderId != aHeaderLen)
			{
				throw new DraraVexException.UnexpectedHeaderException(aHeaderLen);
			}
			
			for (int i = 0; i < 8; i++)
			{
				// The fields are ORed into whatever they already hold, so this is only exact on a
				// fresh instance. Input shorter than 30 bytes throws an index error.
				this.objectId |= ((UInt64)rawData[aIndex++] << (8*i));
			}


			Byte[] SvcGuidData = new Byte[16];
			for (int i= 0 ; i < 16 ; i++)
				SvcGuidData[i] = rawData[aIndex++];

			this.uuid = new Guid(SvcGuidData);

			for (int j = 0; j < 4; j ++)
			{
				this.sequence |= ((int)rawData[aIndex++] << ( 8 * j ));
			}
		}
	
	}
}
