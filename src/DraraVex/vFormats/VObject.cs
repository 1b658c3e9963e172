/*
 * Splits vCard-style text into name, parameter and value triples. TokenizeVCardStr unfolds
 * continuation lines into logical lines, and parse runs ParseVCardLine on each logical line
 * between the first and the last.
 */
using System;
using System.IO;
using DraraVex.vFormats;
using System.Collections;

namespace DraraVex.vFormats
{
	public class VProperty
	{
		private  string parameters;
		private  string name;
		private  string val;

		public virtual string Value
		{
			get
			{
				return val;
			}
			set  
			{
				val = value; 
			}
		}
		
		public virtual string Paramters
		{
			get
			{
				return parameters;
			}
			set
			{
				parameters = value;
			}
		}

		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
	}
	
	public class VObject
	{
		private static string[] TokenizeVCardStr(Stream vcard)
		{
			ArrayList tokens = new ArrayList();
			StreamReader reader = new StreamReader(vcard);
			string curr_token;
			while((curr_token = reader.ReadLine())!=null)
			{
				// A line starting with a space or tab continues the previous one and is appended
				// with its leading whitespace kept, so "NOTE:ab" followed by " cd" gives "NOTE:ab
				// cd".
				if (curr_token.StartsWith(" ") || curr_token.StartsWith("\t"))
				{
					tokens[tokens.Count-1] += curr_token;
				}
				else
				{
					tokens.Add(curr_token);
				}
			}
			return (string [])tokens.ToArray(typeof(string));
		}
		
		public VProperty[] parse(Stream vCardStr)
		{
			string[]  fline = TokenizeVCardStr(vCardStr);
			VProperty[] properties = new VProperty[fline.Length];
			// The BEGIN and END lines are not parsed, so the first and last slots stay null.
			for(int i=1;i<(properties.Length-1);i++)
			{
				properties[i] = ParseVCardLine(fline[i]);
			}
			return properties;
		}

		private VProperty ParseVCardLine(string line)
		{
			int semicolonInd;
			int colonInd;
			VProperty prop = new VProperty();
			semicolonInd = line.IndexOf(';');
			colonInd = line.IndexOf(':');
			
			// A line with no colon yields a property whose fields are all null.
			if (colonInd == -1)
			{
				return prop;
			}
			
			//Params Check 
			if (semicolonInd!=-1 && colonInd > semicolonInd)
			{
				//Get Name
				prop.Name = line.Substring(0,semicolonInd);
				//Get Paramaters
				prop.Paramters = line.Substring(semicolonInd+1,colonInd-semicolonInd-1);
				//Get value
				prop.Value = line.Substring(colonInd+1);
			}
			else
			{
				// This branch covers a line with no semicolon, or one whose first semicolon lies
				// inside the value. "TEL;CELL:123" takes the branch above, giving name TEL,
				// parameters CELL and value 123, while "NOTE:a;b" comes here, giving name NOTE and
				// value "a;b".
				prop.Name = line.Substring(0,colonInd);
				prop.Value = line.Substring(colonInd+1);
									
			}
			return prop;
		}
	}
}
