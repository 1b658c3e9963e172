/*
 * Finds Bluetooth devices through native BluetoothApi calls and wraps each result in a BtDevice.
 * The Return flags and SearchTimeOut set on the scanner are copied into a BtSearchParams and
 * converted to the native search structure on every enumeration. A SearchTimeOut of zero makes a
 * search read only the cached device list. ClearCachedDevices relies on this: it lists the cached
 * devices, then removes each one by its address.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using DraraVex.Comm;

namespace DraraVex.BlueTooth
{
	public class BtScanner : DeviceScanner
	{
		/// <summary>
		/// BtSearchParams.ToNative treats -1 as the longest search period.
		/// </summary>
		public const double MAX_SEARCH_TIME = -1;

		/// <summary>
		/// Every device category is returned. useCache false makes searches issue a new inquiry;
		/// true makes them read only the cached list.
		/// </summary>
		public BtScanner(bool useCache)
		{
			this.ReturnAuthenticated = true;
			this.ReturnConnected = true;
			this.ReturnRemembered = true;
			this.ReturnUnknown = true;

			if (!useCache)
			{
				this.SearchTimeOut = MAX_SEARCH_TIME;// get new devices
			}
			else
			{
				this.SearchTimeOut = 0; //use cache
			}

		}

		public BtScanner()
		{
			this.ReturnAuthenticated = true;
			this.ReturnConnected = true;
			this.ReturnRemembered = true;
			this.ReturnUnknown = true;
			this.SearchTimeOut = MAX_SEARCH_TIME;
		}
		
		public override RemoteDevice GetDeviceByAddress(string address)
		{
			RawValue MyAddress = new RawValue();
			BtDeviceInfoStruct p = new BtDeviceInfoStruct();

			// The address is parsed as a decimal number, so a hex or colon-separated string throws
			// FormatException before the native call.
			MyAddress.Value = ulong.Parse(address);

			p.Address = MyAddress;
			// dwSize is set to the marshaled size of the structure before the structure is passed
			// by reference.
			p.dwSize = (uint) Marshal.SizeOf(p);


			try
			{
                uint Res = BluetoothApi.BluetoothGetDeviceInfo(BtHandle.NullHandle, ref p);
				// A nonzero result code returns null. An exception from the call is swallowed, and
				// a device is still built from whatever p holds.
				if (Res != 0)
					return null;
			}
			catch(Exception)
			{}

			return new BtDevice(p);
		}

		public override RemoteDevice[] GetDeviceList()
		{
			IntPtr FindHandle = new IntPtr(0);
			ArrayList MyDeviceList = new ArrayList();
			
			try
			{
				BtDeviceInfo info = new BtDeviceInfo();
				BtSearchParams MySrchParam = new BtSearchParams();
				
				MySrchParam.ReturnAuthenticated = this.ReturnAuthenticated;
				MySrchParam.ReturnConnected = this.ReturnConnected;
				MySrchParam.ReturnRemembered = this.ReturnRemembered;
				MySrchParam.ReturnUnknown = this.ReturnUnknown;
				MySrchParam.SearchTimeOut = this.SearchTimeOut;
				
				BtDeviceInfoStruct p = info.ToNative();

                BtNativeSearchParams SearchParams = MySrchParam.ToNative();
				
				// get the first device
                FindHandle = BluetoothApi.BluetoothFindFirstDevice(ref SearchParams, ref p);

				// A zero handle means the first search found nothing, so null is returned rather
				// than an empty array.
				if (FindHandle == new IntPtr(0))
				{
					return null;
				}

				MyDeviceList.Add( new BtDevice(p));

				// get the rest of the devices
                while (BluetoothApi.BluetoothFindNextDevice(FindHandle, ref p))
				{
					MyDeviceList.Add( new BtDevice(p));
				}

			}
			finally
			{
				// The find handle is closed even when a native call throws, but only if one was
				// opened.
				if (FindHandle != new IntPtr(0))
				{
                    BluetoothApi.BluetoothFindDeviceClose(FindHandle);
				}
			}

			// The BtDevice array is returned as RemoteDevice[] through array covariance.
			return (BtDevice[]) MyDeviceList.ToArray(typeof(BtDevice));
		}

		public override RemoteDevice[] GetDeviceByName(string name)
		{
			ArrayList newList = new ArrayList();
			RemoteDevice[] allDevices = this.GetDeviceList();

            // No devices (a null or empty list) gives null, while devices with no name match give
            // an empty array.
            if (allDevices == null || allDevices.Length == 0)
            {
                return null;
            }

			foreach (RemoteDevice aDev in allDevices)
			{
				// A device matches only when CompareTo reports equality with its name; a null name
				// argument throws here.
				if (name.CompareTo(aDev.DeviceInfo.Name) == 0)
				{
					newList.Add(aDev);
				}
			}
			return (RemoteDevice[]) newList.ToArray(typeof(RemoteDevice));
		}

		public void ClearCachedDevices()
		{
			// SearchTimeOut is set to zero so GetDeviceList reads only the cache. Any exception
			// stops the removals, but the previous value is still restored afterwards.
			double prevOption =  this.SearchTimeOut;
			try
			{
				this.SearchTimeOut = 0;
				RemoteDevice[] CachedDevices = this.GetDeviceList();
				if ( CachedDevices != null)
				{
					foreach (RemoteDevice aDevice in CachedDevices)
					{
						this.ClearCachedDevice(aDevice);
					}
				}
			}
			catch (Exception)
			{}
			this.SearchTimeOut = prevOption;
		}

		public void ClearCachedDevice(RemoteDevice Dev)
		{
			RawValue addr = new RawValue();
			// The stored address string must be decimal digits, as in GetDeviceByAddress.
			addr.Value = UInt64.Parse(Dev.DeviceInfo.Address);

            BluetoothApi.BluetoothRemoveDevice(ref addr);
			
		}
	}
}
