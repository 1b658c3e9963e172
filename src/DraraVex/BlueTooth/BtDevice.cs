using System;
using DraraVex.Comm;
using System.Runtime.InteropServices;
using System.Collections;
namespace DraraVex.BlueTooth
{
	public class BtDevice:RemoteDevice
	{
		internal BtDevice(BtDeviceInfoStruct DevInfo)
		{
			DeviceInfo=new BtDeviceInfo(DevInfo);
		}

		public override bool IsAuthorized()
		{
			return ((BtDeviceInfo)DeviceInfo).IsAuthenticated;
		}

		public override bool IsConnected()
		{
			return ((BtDeviceInfo)DeviceInfo).IsConnected;
		}

		public override ClientConnection ConnectToService(Guid ServiceID)
		{
			BtDeviceInfo bDevInfo=(BtDeviceInfo)DeviceInfo;
			ObexIdentity saddr_bt=new ObexIdentity();
			saddr_bt.Address =bDevInfo.BtAddress;
			// -1 leaves the channel unset so it is looked up from the service UUID.
			saddr_bt.Port = ObexIdentity.AnyPort;
			saddr_bt.ServiceClassId = ServiceID;
			IntPtr authHandle=(IntPtr)0;
			BTClientConnection bConn=null;
			// The handle lets the static callback find this object; it is freed once
			// authentication is unregistered, whether or not a request arrived.
			GCHandle currObj = GCHandle.Alloc(this); 
			try
			{
				// Register and authenticate the device here
				BtDeviceInfoStruct devInfo=new BtDeviceInfoStruct(); 
				devInfo.Address.Value=saddr_bt.Address;
				devInfo.dwSize=(uint) Marshal.SizeOf(devInfo);
				BluetoothApi.BluetoothRegisterForAuthentication(ref devInfo, ref authHandle, AuthCallback, (IntPtr) currObj);		
				// open the connection
				bConn = new BTClientConnection(saddr_bt);
				((ClientConnection)bConn).connect();

			}
			finally
			{
				// Authentication is unregistered after connect, whether or not connect succeeded,
				// so the callback only covers this connection attempt.
				if (authHandle!=(IntPtr) 0)
				{
					BluetoothApi.BluetoothUnregisterAuthentication(authHandle);
					authHandle=(IntPtr) 0;
				}
				currObj.Free();
			}
			return bConn;
		}

		/// <summary>
		/// Held here so the delegate handed to the native layer is not collected while it may call it.
		/// </summary>
		private static readonly AuthenticationCallback AuthCallback = new AuthenticationCallback(BtDevice.OnAuthenticationReceived);

		private static bool OnAuthenticationReceived( IntPtr param, ref BtDeviceInfoStruct info)
		{
			IntPtr radio=(IntPtr) 0;
			// info contains the information about the device that is attempting to 
			// authenticate
			BtDeviceInfo dInfo = new BtDeviceInfo(info);
			// param contains the local device object
			GCHandle gch=(GCHandle) param;
			// The callback context is the GCHandle passed at registration, which leads back to the
			// BtDevice that connects.
			BtDevice devObj=(BtDevice) gch.Target;
			string response="";
			// call the application so that it returns a response
			if(devObj.OnDeviceAuthRequest!=null)
				response=devObj.OnDeviceAuthRequest(dInfo);
			// ask the system to send the response back
			BluetoothApi.BluetoothSendAuthenticationResponse(radio, ref info, response);					
			return true;
		}

		/// <summary>
		/// Added 3/3/2006 fix for .NET not returning all the SDP records/stale db cache
		/// </summary>
		public override ServiceInfo []  GetServiceList()
		{
			int ret, err, bufferLength;
			// LUP_FLUSHCACHE makes the lookup ask the device again instead of using cached
			// records.
			AccessFlags flags=AccessFlags.LUP_RES_SERVICE | AccessFlags.LUP_FLUSHCACHE | AccessFlags.LUP_RETURN_ALL;			
			IntPtr lookupHandle=(IntPtr)0;
			
			// create the query info
			ServiceQueryStruct qSet=new ServiceQueryStruct();
			WsaData wsaData;
			ArrayList serviceList=new ArrayList();
			qSet.dwNameSpace = 16;	// Bluetooth namespace
			qSet.dwSize=Marshal.SizeOf(qSet);
			ServiceInfo sInfo;
			IntPtr pqs=Marshal.AllocCoTaskMem(Marshal.SizeOf(qSet));
			Guid protocolId=ServiceUUID.L2CAP_PROTOCOL_UUID;
			IntPtr pGuid=Marshal.AllocCoTaskMem(Marshal.SizeOf(protocolId));
			Marshal.StructureToPtr(protocolId, pGuid,false);
			qSet.lpServiceClassId=pGuid;
			byte [] buffer = new byte[2048];
			IntPtr pBuf = Marshal.AllocCoTaskMem(2048);
			try
			{
				err=0;	// error code
				// Initialize Winsock
				ret = WinsockNative.WSAStartup(514, out wsaData); 
				if (ret != 0)
				{
					err=WinsockNative.GetLastSocketError();
								
				}
				qSet.lpszContext=((BtDeviceInfo)DeviceInfo).GetAddressString();
				Marshal.StructureToPtr(qSet, pqs, false);
				ret = WinsockNative.WSALookupServiceBegin(pqs, flags, out lookupHandle);
				if (ret != 0 || lookupHandle== (IntPtr)0)
				{
					err=WinsockNative.GetLastSocketError();
					// These two errors are treated as an empty result rather than a failure, so
					// the method returns null.
					if(err==10108 || err==WinsockNative.WsaNoData)
						err=0;
				}

				// Use NameSpaceLookup Service to list remote device
				Marshal.Copy(buffer,0,pBuf,2048);
				bufferLength = 2048; // buffer size
				while ((err==0) && (WinsockNative.WSALookupServiceNext(lookupHandle, flags, ref bufferLength, pBuf) == 0))
				{
					ServiceQueryStruct tmp =(ServiceQueryStruct) Marshal.PtrToStructure(pBuf, typeof(ServiceQueryStruct));
					sInfo=new ServiceInfo();
					sInfo.ServiceID=(Guid)Marshal.PtrToStructure(tmp.lpServiceClassId, typeof(Guid));
					sInfo.Name=tmp.lpszServiceInstanceName;
					sInfo.SDPRecord =(SdpRecordStruct) Marshal.PtrToStructure(tmp.lpBlob, typeof(SdpRecordStruct));
					serviceList.Add(sInfo);
					// The buffer is cleared and its size reset before each next call, because the
					// call writes the used size into bufferLength.
					Marshal.Copy(buffer,0,pBuf,2048);
					bufferLength = 2048; // buffer size
				}			
			}
			finally
			{
				Marshal.FreeCoTaskMem(pqs);
				Marshal.FreeCoTaskMem(pGuid);
				Marshal.FreeCoTaskMem(pBuf);
				if (lookupHandle!=(IntPtr)0)
					WinsockNative.WSALookupServiceEnd(lookupHandle);
				WinsockNative.WSACleanup();
			}
			// No services found gives null, not an empty array.
			if(serviceList.Count>0)
				return (ServiceInfo []) serviceList.ToArray(typeof(ServiceInfo));
			else
				return null;
		}

		public override System.Guid[] GetServices()
		{
			UInt32 BufLen=0;
			BtDeviceInfoStruct deviceInfo;
			deviceInfo=new BtDeviceInfoStruct();
			IntPtr radio=(IntPtr)0;
			deviceInfo.Address.Value= UInt64.Parse(this.DeviceInfo.Address);
			deviceInfo.dwSize = (UInt32) Marshal.SizeOf(deviceInfo);
			UInt32 err= BluetoothApi.BluetoothEnumerateInstalledServices(radio, ref deviceInfo, ref BufLen, null);
			// 0xEA is the more-data error, which the first call, with no buffer, returns together
			// with the count needed.
			if(err!=0x000000ea)
				return null;
			Guid [] ret=new Guid[BufLen];
			err= BluetoothApi.BluetoothEnumerateInstalledServices(radio, ref deviceInfo, ref BufLen, ret);
			return ret;
		}
	}
}
