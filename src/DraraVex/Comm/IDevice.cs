/*
 * Device selection, a scanner accessor, and an event raised when the selected device changes.
 */
namespace DraraVex.Comm
{
	using System;

	public interface IDevice
	{
		event EventHandler OnSelectedDeviceChanged;

		bool ChooseDevice();
		bool ChooseDeviceByName(string DevName);
		IScanner GetScanner();
		RemoteDevice GetSelectedDevice();
	}
}
