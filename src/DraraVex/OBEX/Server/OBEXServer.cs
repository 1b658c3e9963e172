/*
 * Turns BTServer into a threaded OBEX server: start opens the socket, registers the service
 * record, subscribes OnClientConnected and runs ListenLoop on its own thread. Each accepted client
 * gets an OBEXClientHandler running ProcessCommands on a new thread. Its commands reach
 * OnNewCommand through ForwardCommand together with the handler's client ID. OBEXFtpServer swaps
 * in an FTP handler rooted at a base directory and an FTP service record.
 */
using System;
using DraraVex.Comm;
using DraraVex.SDP;
using System.Collections;

namespace DraraVex.OBEX.Server
{
	/// <summary>
	/// Summary description for OBEXServer
	/// </summary>
	public class OBEXServer : BTServer
	{
		private ArrayList lThreads=new ArrayList();
		private volatile bool mStart;
		private System.Threading.Thread mainLoop;

		public delegate OBEXResponse OBEXCOmmandHandler(object Sender, OBEXCommand Cmd, long clientID);

		/// <summary>
		/// Calls the public loop method
		/// </summary>
		internal virtual void ListenLoop()
		{
			// mStart is volatile, so a stop() is noticed once the current Listen call returns,
			// which waits up to 2000 ms.
			while(mStart)
			{
				this.Listen(2000);
			}
		}

		internal virtual int OnClientConnected(object sender, BTClientData ClientData)
		{
			OBEXClientHandler ObexHandler=this.CreateClientHandler(ClientData);
			System.Threading.Thread cThread = new System.Threading.Thread(new  System.Threading.ThreadStart(ObexHandler.ProcessCommands));
			lock(lThreads)
				lThreads.Add(cThread);
			cThread.Start();
			return lThreads.Count;
		}

		internal virtual OBEXClientHandler CreateClientHandler(BTClientData ClientData)
		{
			OBEXClientHandler cHandler=new OBEXClientHandler(ClientData, 0);
			cHandler.OnNewCommand+=new OBEXClientHandler.OBEXCOmmandHandler(this.ForwardCommand);
			return cHandler;
		}
		
		public event OBEXCOmmandHandler OnNewCommand;
		

		public virtual void start()
		{
			lock(this)
			{
				// A second start while running returns at once, keeping a single socket and listen
				// thread.
				if (mStart)
					return;
				mStart = true;
				InitSocket();
				RegisterService();
				// Taken off first, so after a stop() and a new start() each client gets one handler.
				OnNewClient-= new NewClientHandler(OnClientConnected);
				OnNewClient+= new NewClientHandler(OnClientConnected);
				mainLoop = new System.Threading.Thread( new System.Threading.ThreadStart(ListenLoop));
				mainLoop.Start();

			}
		}

		public virtual bool stop()
		{
			lock(this)
			{
				mStart = false;
				lock(lThreads)
				{
					for( int c=0;c<lThreads.Count;c++)
					{
						// Returns false while any client thread is still alive, before the list is
						// cleared or the listen thread joined; mStart is already false, so a later
						// call can complete the stop.
						if(((System.Threading.Thread)lThreads[c]).IsAlive)
							return false;
					}
					lThreads.Clear();
				}
				if(mainLoop!=null)
				{
					mainLoop.Join();
					mainLoop=null;
				}
				return true;
			}
		}

		internal OBEXResponse ForwardCommand (Object Sender, OBEXCommand Cmd)
		{
			if(OnNewCommand!=null)
				return OnNewCommand(Sender, Cmd, ((OBEXClientHandler)Sender).ClientIdLong);
			else
				return null;
		}
	}

	public class OBEXFtpServer:OBEXServer
	{
		internal override OBEXClientHandler CreateClientHandler(BTClientData ClientData)
		{
			OBEXClientHandler cHandler =new OBEXFtpClientHandler(ClientData, 0, this.BaseDir);
			cHandler.OnNewCommand+=new OBEXClientHandler.OBEXCOmmandHandler(this.ForwardCommand);
			return cHandler;
		}

		internal override byte [] CreateServiceRecord()
		{
			// Uses the port that InitSocket read back, which is why start calls InitSocket before
			// RegisterService.
			FTPSDPRecord sdpr=new FTPSDPRecord((byte) LocalAddress.Port);
			return sdpr.GetRecordBytes();
		}

		private System.IO.DirectoryInfo BaseDir;

		public virtual void start(System.IO.DirectoryInfo BaseDir)
		{
			// Set before start so that handlers created for later clients get this directory.
			this.BaseDir=BaseDir;
			start();
		}
	}
}
