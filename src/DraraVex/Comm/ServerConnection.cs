namespace DraraVex.Comm
{
	using System;

	/// <summary>
	/// Connection that listens for clients.
	/// </summary>
	public interface ServerConnection : Connection, IDisposable
	{
		void listen();
		void listen(int MaxSocks);
	}
}
