using System;
using DraraVex.Comm;
using DraraVex.SDP;
using System.Runtime.InteropServices;

namespace DraraVex
{
	/// <summary>
	/// Summary description for BTServer.
	/// </summary>
	public class BTServer
	{
		protected BTServerConnection btSock;
		internal ObexIdentity LocalAddress;
		public delegate int NewClientHandler(object Sender, BTClientData ClientData);
		public event NewClientHandler OnNewClient;

		public BTServer()
		{
			btSock=new BTServerConnection();
		}

		internal virtual byte [] CreateServiceRecord()
		{
			SDPRecord rec=new SDPRecord();
			return rec.GetRecordBytes();
		}
		/// <summary>
		/// 128 is placed in fCodService of the record header; derived servers can override it.
		/// </summary>
		internal virtual uint GetMaxPacketSize(){return 128;}
		internal int RegisterService()
		{
			byte [] SDPBlob =CreateServiceRecord();
			NativeBlobHeader ServiceHeader;
			ServiceHeader=new NativeBlobHeader();
			IntPtr pszVersion;
			IntPtr pszHandle;
			pszVersion=Marshal.AllocCoTaskMem(4);
			pszHandle=Marshal.AllocCoTaskMem(4);
			// A zero record handle is passed in when registering the record.
			Marshal.WriteInt32(pszHandle, 0);
			Marshal.WriteInt32(pszVersion,1);
			ServiceHeader.pSdpVersion=pszVersion;
			ServiceHeader.pRecordHandle=pszHandle;
			ServiceHeader.ulRecordLength= (uint) SDPBlob.Length;			
			ServiceHeader.Reserved=new uint[5];
			ServiceHeader.fCodService=GetMaxPacketSize();
			uint Marsh =(uint) (Marshal.SizeOf(ServiceHeader)+ SDPBlob.Length);
			IntPtr InPtr = Marshal.AllocCoTaskMem((int)Marsh);				
			Marshal.StructureToPtr(ServiceHeader, InPtr, false);
			// The SDP record bytes go right after the header in the same block, which is how the
			// blob is laid out.
			Marshal.Copy(SDPBlob, 0, new IntPtr(InPtr.ToInt64() + Marshal.SizeOf(ServiceHeader)), SDPBlob.Length);
			SdpRecordStruct Blob;
			Blob=new SdpRecordStruct();
			Blob.cbSize =Marsh;
			Blob.pBlobData =InPtr;
			IntPtr InPtr1 = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(SdpRecordStruct)));
			Marshal.StructureToPtr(Blob, InPtr1, false);
			ServiceQueryStruct QuerySetInfo;
			QuerySetInfo=new ServiceQueryStruct();
			QuerySetInfo.dwNameSpace =16; // BTH namespace
			QuerySetInfo.dwSize =Marshal.SizeOf(typeof(ServiceQueryStruct));
			QuerySetInfo.lpBlob =InPtr1; 
			IntPtr InPtr2 = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(ServiceQueryStruct)));
			Marshal.StructureToPtr(QuerySetInfo, InPtr2, false);
			// All the blocks are freed right after SetService returns or throws, so registration
			// must not keep pointers to them.
			try
			{
				btSock.SetService(InPtr2, SendFlags.SERVICE_REGISTER, 0);
			}
			finally
			{
				Marshal.FreeCoTaskMem(InPtr2);
				Marshal.FreeCoTaskMem(InPtr1);
				Marshal.FreeCoTaskMem(InPtr);
				Marshal.FreeCoTaskMem(pszVersion);
				Marshal.FreeCoTaskMem(pszHandle);				
			}
			return 0;			
		}


		public virtual void InitSocket()
		{
			this.LocalAddress=new ObexIdentity();
			LocalAddress.Sequence= ObexIdentity.DefaultSequence;
			btSock.bind(this.LocalAddress);
			// The bound address is read back to learn the channel given by the stack;
			// CreateServiceRecord uses it.
			this.LocalAddress=btSock.getsockname();
			btSock.listen();
		}

		public virtual void Listen(int ms)
		{
			bool dataReady=btSock.WaitForData(ms, true);
			if(dataReady)
			{
				// accept runs only after WaitForData reports a pending client, so Listen returns
				// after at most ms when none arrives.
				BTClientData btData=btSock.accept();
				if(OnNewClient!=null)
					OnNewClient(this, btData);
			}
		}
	}
}
