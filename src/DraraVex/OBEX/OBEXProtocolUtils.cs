using System;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Utilitiy class for splitting Object to send into packages
	/// </summary>
	public class OBEXProtocolUtils
	{
		/// <summary>
		/// Returns an array of OBEXCommands with the headers packed in order into as few commands
		/// as fit
		/// </summary>
		/// <param name="headers">The headers to transmit</param>
		/// <param name="OpCode">the OpCode to use in the commands</param>
		/// <param name="MaxCommandLen">The maximum size of an OBEXComand in bytes</param>
		/// <returns>An array of OBEXCommands, only the last with the final bit set</returns>
		public static OBEXCommand[] SplitForSending(OBEXHeader[] headers, byte OpCode, ushort MaxCommandLen)
		{
			// Each command starts with 3 bytes of overhead before any header is counted.
			int CommandSize = 3;
			OBEXCommand Command;
			OBEXCommand[] Commands;
			System.Collections.ArrayList CommandList = new System.Collections.ArrayList();
			Command = new OBEXCommand(OpCode);
			for (int i = 0; i < headers.Length; i++)
			{

				// A header that does not fit closes the current command and starts a new one. A
				// header larger than MaxCommandLen minus 3 is still added alone and makes a
				// command over the limit, and if it is the first header an empty command is
				// emitted before it. Example: limit 100 and headers of 60, 30 and 20 bytes give
				// commands of 93 and 23 bytes.
				if (CommandSize + headers[i].MarchalledSize > MaxCommandLen)
				{
					CommandList.Add(Command);
					Command = new OBEXCommand(OpCode);
					CommandSize = 3;
				}
				Command.AddHeader(headers[i]);
				CommandSize = CommandSize + headers[i].MarchalledSize;
			}
			// The last command is always added, so an empty header array still yields one command
			// with no headers.
			CommandList.Add(Command);
			Commands = (OBEXCommand[])CommandList.ToArray(typeof(OBEXCommand));
            // Setting the high bit 0x80 marks only the last command as final; earlier commands
            // keep the plain OpCode.
            Commands[Commands.Length - 1].OpCode = (byte)(OpCode | 0x80);
			return Commands;
		}
	}
}
