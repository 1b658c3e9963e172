using System;
using System.IO;
using System.Collections;

namespace DraraVex.vFormats
{
	/// <summary>
	/// Summary description for vCardParser.
	/// </summary>
	public class vCardParser
	{	
		private const string VCARD_BEGIN = "BEGIN:VCARD";
		private const string VCARD_END = "END:VCARD";
		/// <summary>
		/// Sets up a list of lines in the vCard
		/// </summary>
		/// <param name="vCardStr">The stream to read from in vCard format</param>
		/// <returns>an array of lines in the vCard</returns>
		private static string[] ReadvCard(Stream vCardStr)
		{
			ArrayList ret = new ArrayList();
			StreamReader sr = new StreamReader(vCardStr);
			string ln;
			while((ln = sr.ReadLine())!=null)
			{
				// Lines that start with a space or tab continue the previous line, with the
				// leading whitespace kept. A continuation line as the very first line throws.
				if (ln.StartsWith(" ")|| ln.StartsWith("\t")) 
				{
					ret[ret.Count-1]=((string)ret[ret.Count-1])+ln;
				}
				else
				{
					ret.Add(ln);
				}
			}

			return (string[])ret.ToArray(typeof(string));
		}

		/// <summary>
		/// Parses a blob of data for contacts in vCard format
		/// </summary>
		/// <param name="data">The raw data</param>
		/// <returns>A list of vCards</returns>
		public static VCard[] GetCards(byte[] data)
		{		
			VCard vc;
			VProperty prop;
			ArrayList ret = new ArrayList();
			string[] lines = ReadvCard(new MemoryStream(data));
			for(int i=0;i < lines.Length;i++)
			{
				// Lines between BEGIN and END become properties. A card with no END line is
				// dropped, and lines outside cards are ignored.
				if ( lines[i].CompareTo(VCARD_BEGIN)==0)
				{	
					vc = new VCard();
					for(int j=i+1;j < lines.Length; j++)
					{
						if (lines[j].CompareTo(VCARD_END)==0)
						{
							// Resumes scanning after END so that the next card starts fresh.
							i=j;
							ret.Add(vc);
							break;
						}

						prop= ParseProperty(lines[j]);
						vc.AddProperty(prop);
					}
				}
			}


			return (VCard[])ret.ToArray(typeof(VCard));
		}


		/// <summary>
		/// Parses the vCard and returns an array of parsed
		/// properties in the object
		/// </summary>
		/// <param name="vCardStr">The vCard string</param>
		/// <returns>an array of NV Values</returns>
		public static VProperty[] parse(Stream vCardStr)
		{
			string[] lines = ReadvCard(vCardStr);
			VProperty[] ret = new VProperty[lines.Length];
			// Index 0 is left null, and the END line is parsed as a property.
			for(int x=1;x < ret.Length;x++)//start on index 1 since 0 is BEGIN:VCARD
			{
				ret[x] = ParseProperty(lines[x]);
			}
			return ret;
		}

		
		private static VProperty ParseProperty(string line)
		{
			int semicolonInd;
			int colonInd;
			VProperty v = new VProperty();

			semicolonInd = line.IndexOf(';');
			colonInd = line.IndexOf(':');
			if (colonInd == -1)
				return v;
			// Parameters exist only when the first semicolon comes before the colon; a semicolon
			// inside the value does not count.
			if (semicolonInd != -1 && colonInd > semicolonInd) 
			{
				v.Name = line.Substring(0,semicolonInd);
				v.Paramters=line.Substring(semicolonInd+1, colonInd-semicolonInd-1);
				v.Value = line.Substring(colonInd+1);

			}
			else
			{
				v.Name=line.Substring(0,colonInd);
				v.Value = line.Substring(colonInd+1);
			}	
			
			return v;
		}
	}
}
