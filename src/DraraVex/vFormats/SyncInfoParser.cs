/*
 * Turns CRLF-separated "key:value" text into a Hashtable of strings. Each constructor first gets
 * the whole text, either directly, decoded from bytes, or read to the end of a stream. Parse then
 * splits it into lines, stores each line's key and value, and keeps lines without a colon in
 * UnparsedLines. The typed getters read that table afterwards.
 */
namespace DraraVex.vFormats {
	using System;
	using System.Collections;
	using System.IO;
	
    public class SyncInfoParser
	{
		/// <summary>
		/// Every constructor replaces this with Parse's result.
		/// </summary>
		internal Hashtable Properties = new Hashtable();
		internal ArrayList UnparsedLines;

		public SyncInfoParser (string logInfo) 
        {
            Properties = Parse(logInfo);
		}

		public SyncInfoParser (byte[] data) 
        {
            string logInfo = GetString(data);
            Properties = Parse(logInfo);
		}

		public SyncInfoParser (Stream sIn) 
        {
            string logInfo = GetString(sIn);
            Properties = Parse(logInfo);
		}

		private static  string GetString(byte[] data)
		{
			return BTUtils.ByteArrayToString(data);
		}

		private static string GetString(Stream sIn)
		{
		
			int read = 0;
			byte[] buffer = new byte[1024];
			MemoryStream memStream = new MemoryStream();
			while(true)
			{
				// Read returns 0 at the end of the stream. Collecting 1 KB chunks in a
				// MemoryStream handles input of any length.
				read = sIn.Read(buffer, 0,1024);
				if (read == 0 || read == -1)
					break;
                memStream.Write (buffer,0,read);
			}

			buffer = memStream.ToArray();
			return BTUtils.ByteArrayToString(buffer);
		
		}

		private string[] SplitIntoLines(string log)
		{
			string oneLine;
			ArrayList logLines = new ArrayList();
			
			// The loop stops once 2 or fewer characters remain, so a trailing fragment that short
			// is dropped. For "MOD:Y\r\nAB" the only line is "MOD:Y".
			while (log.Length > 2)
			{
				int end = log.IndexOf("\r\n");
				if (end == -1)
				{
					logLines.Add(log);
					break;
				}
				oneLine = log.Substring(0, end);
				logLines.Add(oneLine);				
                log = log.Substring (end+2);

			}

			return (string[]) logLines.ToArray(typeof(string));
		}

		private bool ParseLine(Hashtable SyncProperties, string line)
		{

			int pos;
			string property, val;
			// The line is split at the first colon, so "SW-VERSION:1:2" stores key "SW-VERSION"
			// with value "1:2". If a key repeats, the last value wins.
			if ((pos = line.IndexOf(":")) == -1)
			{
				return false;
			}

			property = line.Substring(0, pos);
			pos = pos+1;
            val = line.Substring (pos);
			SyncProperties[property] = val;
			return true;
		}

		private Hashtable  Parse(string logInfo)
		{

			string[] tokens = SplitIntoLines(logInfo);
			
			Hashtable  SyncProperties = new Hashtable();
			UnparsedLines = new ArrayList();

			for (int i = 0; i < tokens.Length; i++)
			{
				if (!ParseLine (SyncProperties, tokens[i]))
				{
					UnparsedLines.Add(tokens[i]);
				}
			}
			
			return SyncProperties;
		}

		public int GetIntProperty(string key) 
        {
            string val = null;

            if (Properties.ContainsKey (key))			
            {
				val = (string) Properties[key]; 
			}
			if (val == null)
            {
				return -1;
			}
			// Hex needs an 0x or 0X prefix, which Convert.ToInt32 with base 16 accepts, so "0x1F"
			// gives 31. A missing key gives -1, and non-numeric text throws FormatException.
			if (val.StartsWith("0x") || val.StartsWith("0X"))
				return Convert.ToInt32(val,16);
			else
				return Convert.ToInt32(val,10);
		}

        public string GetStringProperty(string key)
        {
            if (Properties.ContainsKey(key))			
            {
				 return (string) Properties[key];
				
			}
			return null;
		}

		public bool GetBoolProperty(string key)
		{
			string val = null;
				
			if (Properties.ContainsKey(key))			
			{
				val = (string)Properties[key];
			}

			if (val == null)
			{
				return false;
			}

			// Only the exact lowercase "yes" is true, so "Yes" or "1" give false.
			if (val.CompareTo("yes") == 0)
				return true;
			else
				return false;
		}

		public string Dump() 
        {
			string prop = "";
			
			// Entries come out in Hashtable order, not in input order.
			foreach (DictionaryEntry entry in Properties)
			{
				prop = prop + entry.Key + "=" + entry.Value + "\r\n";
			}

			return prop;
		}
	}
}
