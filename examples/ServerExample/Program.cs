/*
 * Runs one chosen OBEX server from the command line until Enter is pressed. Main checks for
 * exactly two arguments, ensures the folder exists and starts the push, ftp or bip server. The
 * push and bip handlers write what they receive into that folder through Save. The folder is kept
 * in the static m_Folder, so it has to be set before any server starts.
 */
using System;
using System.IO;
using DraraVex.OBEX;
using DraraVex.OBEX.BIP;
using DraraVex.OBEX.Server;

namespace ServerExample
{
	/// <summary>
	/// Starts one of DraraVex's OBEX servers on a folder and prints what happens until Enter.
	/// Usage: ServerExample.exe push|ftp|bip FOLDER
	/// </summary>
	class Program
	{
		/// <summary>
		/// Assigned in Main before any server starts; Save builds every output path from it.
		/// </summary>
		static DirectoryInfo m_Folder;

		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.WriteLine("usage: ServerExample.exe push|ftp|bip FOLDER");
				return 1;
			}
			// CreateDirectory also returns the folder when it already exists, so an existing
			// folder is reused.
			m_Folder = Directory.CreateDirectory(args[1]);
			OBEXServer server;
			if (args[0] == "push")
			{
				OBEXObjectPushServer push = new OBEXObjectPushServer();
				push.OnFileReceived += new OBEXObjectPushServer.OBEXFileHandler(OnFile);
				push.start();
				server = push;
			}
			else if (args[0] == "ftp")
			{
				OBEXFtpServer ftp = new OBEXFtpServer();
				// Only the ftp server is given the folder itself; push and bip files reach it
				// through the handlers.
				ftp.start(m_Folder);
				server = ftp;
			}
			else if (args[0] == "bip")
			{
				OBEXBIPServer bip = new OBEXBIPServer();
				bip.OnNewImage += new BIPClientHanlder.NewImageHandler(OnImage);
				bip.start(new ImgXMLCapabilities());
				server = bip;
			}
			else
			{
				Console.WriteLine("unknown server " + args[0]);
				return 1;
			}
			Console.WriteLine(args[0] + " server started on " + m_Folder.FullName + ", press Enter to stop");
			Console.ReadLine();
			server.stop();
			return 0;
		}

		static int OnFile(object Sender, OBEXFileObject theFile)
		{
			Save(theFile.Name, theFile.Bytes);
			return 0;
		}

		static int OnImage(object Sender, ImageObject ImgObject)
		{
			Save(ImgObject.Name, ImgObject.ImageBytes);
			// In OBEXBIPServer.ForwardImage, -1 means the client handler numbers the image itself.
			return -1;
		}

		static void Save(string Name, byte[] Data)
		{
			// GetFileName drops any directory part of the sent name, so "a/b.jpg" is written as
			// "b.jpg" inside m_Folder.
			string path = Path.Combine(m_Folder.FullName, Path.GetFileName(Name));
			File.WriteAllBytes(path, Data);
			Console.WriteLine("received " + Name + " (" + Data.Length + " bytes) -> " + path);
		}
	}
}
