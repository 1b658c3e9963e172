/*
 * Disposable device lookup; a name may match several devices, an address only one.
 */
namespace DraraVex.Comm
{
	using DraraVex;
	using System;

	public interface IScanner : IDisposable
	{
		RemoteDevice GetDeviceByAddress(string address);
		RemoteDevice[] GetDeviceByName(string DevName);
		RemoteDevice[] GetDeviceList();
	}
}
