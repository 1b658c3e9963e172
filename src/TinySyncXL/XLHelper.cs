using System;
using System.IO;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

using DraraVex.vFormats;

namespace TinySyncXL
{
	/// <summary>
	/// Writes contacts into a Microsoft Excel (.xls) file, one row per contact.
	/// </summary>
	public class XLHelper
	{
		private const string SHEET_NAME = "Contacts";
		private static readonly string[] COLUMNS = new string[] { "Name", "Mobile phone", "Home phone", "Work phone", "E-mail", "Address" };

		/// <summary>
		/// Creates a new .xls file with the Contacts sheet and its header row.
		/// </summary>
		public static void CreateStructuredFile(string path)
		{
			HSSFWorkbook book = new HSSFWorkbook();
			IRow header = book.CreateSheet(SHEET_NAME).CreateRow(0);
			for (int i = 0; i < COLUMNS.Length; i++)
			{
				header.CreateCell(i).SetCellValue(COLUMNS[i]);
			}
			Save(book, path);
		}

		/// <summary>
		/// Adds a row for each card to the Contacts sheet of a file made by CreateStructuredFile.
		/// </summary>
		/// <returns>the number of rows added</returns>
		public static int ExportContacts(string path, VCard[] cards)
		{
			HSSFWorkbook book;
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				book = new HSSFWorkbook(fs);
			}
			ISheet sheet = book.GetSheet(SHEET_NAME);
			int rowNum = sheet.LastRowNum;
			foreach (VCard card in cards)
			{
				string name = GetValue(card, "FN");
				if (name.Length == 0)
					name = GetValue(card, "N").Replace(';', ' ').Trim();
				string[] values = new string[] { name, GetPhone(card, "CELL"), GetPhone(card, "HOME"), GetPhone(card, "WORK"),
					GetValue(card, "EMAIL"), JoinParts(GetValue(card, "ADR")) };
				IRow row = sheet.CreateRow(++rowNum);
				for (int i = 0; i < values.Length; i++)
				{
					row.CreateCell(i).SetCellValue(values[i]);
				}
			}
			Save(book, path);
			return cards.Length;
		}

		private static void Save(HSSFWorkbook book, string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				book.Write(fs);
			}
		}

		/// <summary>
		/// The value of the card's first property of that name, or an empty string.
		/// </summary>
		private static string GetValue(VCard card, string name)
		{
			VProperty[] props = card.GetProperties(name);
			if (props.Length == 0 || props[0].Value == null)
				return "";
			return props[0].Value;
		}

		/// <summary>
		/// The first TEL number whose parameters name the type (CELL, HOME or WORK).
		/// </summary>
		private static string GetPhone(VCard card, string type)
		{
			foreach (VProperty prop in card.GetProperties("TEL"))
			{
				if (prop.Paramters != null && prop.Paramters.ToUpper().IndexOf(type) != -1)
					return prop.Value;
			}
			return "";
		}

		/// <summary>
		/// Joins the non-empty ';' separated parts of a structured value with ", ".
		/// </summary>
		private static string JoinParts(string value)
		{
			string ret = "";
			foreach (string part in value.Split(';'))
			{
				if (part.Length == 0)
					continue;
				if (ret.Length > 0)
					ret += ", ";
				ret += part;
			}
			return ret;
		}
	}
}
