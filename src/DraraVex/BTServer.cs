/*
 * Opens a listening connection on any free port, publishes a service record for it through
 * SetService, and hands each accepted client to OnNewClient subscribers. InitSocket must run
 * before RegisterService, because the real port is only known once getsockname fills LocalAddress.
 * Derived servers override CreateServiceRecord and GetCodService to change what is published.
 * Listen accepts at most one client per call, so callers poll it in a loop.
 */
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
		/// The class of device service bits placed in fCodService of the record header, object
		/// transfer by default; derived servers can override it.
		/// </summary>
		internal virtual uint GetCodService(){return BtCoD.BTCOD_OBJECT_TRANSFER;}
		/// <summary>
		/// Builds one native block holding the NativeBlobHeader followed directly by the record
		/// bytes, wraps it in an SdpRecordStruct, and points a ServiceQueryStruct at that, so
		/// SetService receives a chain of three blocks. The version is written as 1 and the record
		/// handle as 0 beforehand. Returns 0 whenever SetService returns.
		/// </summary>
		internal int RegisterService()
		{
			byte [] SDPBlob =CreateServiceRecord();
			NativeBlobHeader ServiceHeader;
			ServiceHeader=new NativeBlobHeader();
			IntPtr pVersion;
			IntPtr pRecordHandle;
			pVersion=Marshal.AllocCoTaskMem(4);
			pRecordHandle=Marshal.AllocCoTaskMem(4);
			Marshal.WriteInt32(pRecordHandle, 0);
			Marshal.WriteInt32(pVersion,1);
			ServiceHeader.pSdpVersion=pVersion;
			ServiceHeader.pRecordHandle=pRecordHandle;
			ServiceHeader.ulRecordLength= (uint) SDPBlob.Length;			
			ServiceHeader.Reserved=new uint[5];
			ServiceHeader.fCodService=GetCodService();
			// For a 60-byte record, blobSize is the marshaled header size plus 60, while
			// ulRecordLength stays 60.
			uint blobSize =(uint) (Marshal.SizeOf(ServiceHeader)+ SDPBlob.Length);
			IntPtr pSetService = Marshal.AllocCoTaskMem((int)blobSize);				
			Marshal.StructureToPtr(ServiceHeader, pSetService, false);
			Marshal.Copy(SDPBlob, 0, new IntPtr(pSetService.ToInt64() + Marshal.SizeOf(ServiceHeader)), SDPBlob.Length);
			SdpRecordStruct Blob;
			Blob=new SdpRecordStruct();
			Blob.cbSize =blobSize;
			Blob.pBlobData =pSetService;
			IntPtr pBlob = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(SdpRecordStruct)));
			Marshal.StructureToPtr(Blob, pBlob, false);
			ServiceQueryStruct QuerySetInfo;
			QuerySetInfo=new ServiceQueryStruct();
			QuerySetInfo.dwNameSpace =16; // BTH namespace
			QuerySetInfo.dwSize =Marshal.SizeOf(typeof(ServiceQueryStruct));
			QuerySetInfo.lpBlob =pBlob; 
			IntPtr pQuerySet = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(ServiceQueryStruct)));
			Marshal.StructureToPtr(QuerySetInfo, pQuerySet, false);
			// All the blocks are freed right after SetService returns or throws, so registration
			// must not keep pointers to them.
			try
			{
				btSock.SetService(pQuerySet, SendFlags.SERVICE_REGISTER, 0);
			}
			finally
			{
				Marshal.FreeCoTaskMem(pQuerySet);
				Marshal.FreeCoTaskMem(pBlob);
				Marshal.FreeCoTaskMem(pSetService);
				Marshal.FreeCoTaskMem(pVersion);
				Marshal.FreeCoTaskMem(pRecordHandle);				
			}
			return 0;			
		}


		public virtual void InitSocket()
		{
			this.LocalAddress=new ObexIdentity();
			LocalAddress.Port= ObexIdentity.AnyPort;
			// Binding to AnyPort lets the stack pick the channel; getsockname then replaces
			// LocalAddress with the bound address, so its Port is the one actually in use.
			btSock.bind(this.LocalAddress);
			this.LocalAddress=btSock.getsockname();
			btSock.listen();
		}

		public virtual void Listen(int ms)
		{
			// Waits at most ms for a pending client and returns without accepting if none arrives.
			bool dataReady=btSock.WaitForData(ms, true);
			if(dataReady)
			{
				BTClientData btData=btSock.accept();
				if(OnNewClient!=null)
					OnNewClient(this, btData);
			}
		}
	}
}
