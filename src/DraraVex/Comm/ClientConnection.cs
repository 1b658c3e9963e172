/*
 * Adds connect and disconnect operations to the disposable Connection contract.
 */
namespace DraraVex.Comm
{
	using System;

	public interface ClientConnection : Connection, IDisposable
	{
		void connect();
		void disconnect();
	}
}
