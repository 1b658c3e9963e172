/*
 * Checks the byte-level SDP encoding of an Object Push record and of single data elements. It also
 * parses vCards and IrMC device info, phone book info and change log texts. Each test builds its
 * input in memory, so no radio file or network is involved. Slice and Concat only cut and join
 * byte arrays for the comparisons.
 */
using System;
using System.Text;
using DraraVex;
using DraraVex.SDP;
using DraraVex.vFormats;
using Xunit;

namespace TinySyncXL.Tests
{
	public class SdpAndFormatTests
	{
		[Fact]
		public void ObjectPushRecordFollowsTheSdpEncoding()
		{
			OPPSDPRecord rec = new OPPSDPRecord(5);
			rec.AddFormat(0xff);
			byte[] bytes = rec.GetRecordBytes();
			// Outer sequence with a one byte length, then the record handle as a 32-bit value.
			Assert.Equal(0x35, bytes[0]);
			// The one-byte length counts everything after the two header bytes.
			Assert.Equal(bytes.Length - 2, bytes[1]);
			Assert.Equal(new byte[] {0x09, 0x00, 0x00, 0x0A}, Slice(bytes, 2, 4));
			// The name's byte count must fit the single length byte; "OBEX Object Push" is 16
			// bytes.
			byte[] name = Encoding.UTF8.GetBytes("OBEX Object Push");
			byte[] expected = Concat(new byte[] {
				0x09, 0x00, 0x01, 0x35, 0x03, 0x19, 0x11, 0x05,
				0x09, 0x00, 0x04, 0x35, 0x11, 0x35, 0x03, 0x19, 0x01, 0x00, 0x35, 0x05, 0x19, 0x00, 0x03, 0x08, 0x05, 0x35, 0x03, 0x19, 0x00, 0x08,
				0x09, 0x01, 0x00, 0x25, (byte)name.Length}, name, new byte[] {
				0x09, 0x00, 0x09, 0x35, 0x08, 0x35, 0x06, 0x19, 0x11, 0x05, 0x09, 0x01, 0x00,
				0x09, 0x03, 0x03, 0x35, 0x02, 0x08, 0xFF});
			// Comparison starts at offset 10, so the handle's four value bytes at offsets 6 to 9
			// are not checked.
			Assert.Equal(expected, Slice(bytes, 10, bytes.Length - 10));
			// Rendering and object transfer services, major imaging, minor display.
			Assert.Equal(0x140610u, BtCoD.GetRemoteScreenCod());
		}

		[Fact]
		public void LongElementsTakeWiderLengthsAndIntegersTheirWidth()
		{
			DataSeqElement seq = new DataSeqElement();
			seq.AddElement(new URLDataElement(new string('a', 300)));
			byte[] bytes = seq.Marshall();
			// 300 characters need two-byte lengths: 0x012C is 300 for the URL, and 0x012F is 303
			// for the sequence, which adds the URL element's three header bytes.
			Assert.Equal(new byte[] {0x36, 0x01, 0x2F, 0x46, 0x01, 0x2C}, Slice(bytes, 0, 6));
			// Width follows the C# type, not the value. The ulong takes eight value bytes even
			// though 0x20000000 fits in four, and the uint takes four.
			Assert.Equal(new byte[] {0x0B, 0, 0, 0, 0, 0x20, 0, 0, 0}, new UINTDataElement(0x20000000ul).Marshall());
			Assert.Equal(new byte[] {0x0A, 0, 0, 0x6F, 0xFF}, new UINTDataElement(0x00006fffu).Marshall());
		}

		[Fact]
		public void CardsAreParsedWithTheirParameters()
		{
			string text = "BEGIN:VCARD\r\nN:Doe;Jane\r\nTEL;CELL:+100\r\nTEL;WORK;VOICE:+200\r\nNOTE:a;b:c\r\nEND:VCARD\r\n"
				+ "BEGIN:VCARD\r\nFN:Ann\r\nEND:VCARD\r\nBEGIN:VCARD\r\nFN:Cut off\r\n";
			VCard[] cards = vCardParser.GetCards(Encoding.ASCII.GetBytes(text));
			// The third card has no END:VCARD and is dropped, which leaves two.
			Assert.Equal(2, cards.Length);
			VProperty[] tels = cards[0].GetProperties("TEL");
			Assert.Equal("CELL", tels[0].Paramters);
			Assert.Equal("+100", tels[0].Value);
			// The parameters are everything between the first semicolon and the colon, kept
			// joined.
			Assert.Equal("WORK;VOICE", tels[1].Paramters);
			// The value starts after the first colon, so later semicolons and colons stay in it.
			// With no semicolon before that colon, the parameters are null.
			Assert.Equal("a;b:c", cards[0].GetProperties("NOTE")[0].Value);
			Assert.Null(cards[0].GetProperties("NOTE")[0].Paramters);
			Assert.Equal("Ann", cards[1].GetProperties("FN")[0].Value);
			// A blank line inside a card is skipped, UTF-8 input keeps ë, and X-IRMC-LUID supplies
			// GetLUID.
			VCard blankLine = vCardParser.GetCards(BTUtils.StrToByteArrayUTF8("BEGIN:VCARD\r\n\r\nFN:Zo\u00EB\r\nX-IRMC-LUID:7\r\nEND:VCARD\r\n"))[0];
			Assert.Equal("Zo\u00EB", blankLine.GetProperties("FN")[0].Value);
			Assert.Equal("7", blankLine.GetLUID());
		}

		[Fact]
		public void IrmcInfoObjectsAreRead()
		{
			SyncDeviceInfo dev = new SyncDeviceInfo(Encoding.ASCII.GetBytes("MANU:Acme\r\nMOD:X1\r\nSW-VERSION:1.2\r\nSN:123\r\nPB-TYPE-TX:VCARD2.1\r\n"));
			Assert.Equal("Acme", dev.Manufacturer);
			Assert.Equal("X1", dev.Model);
			Assert.Equal("1.2", dev.SoftwareVersion);
			Assert.Equal("123", dev.SerialNumber);
			// Only PB-TYPE-TX is given, which yields read access but not write access.
			Assert.True(dev.HasPhoneBookReadAccess);
			Assert.False(dev.HasPhoneBookWriteAccess);
			PhoneBookInfo pb = new PhoneBookInfo("Total-Records:8\r\nMaximum-Records:0x100\r\nIEL:0x2\r\nHD:YES\r\nSAT:CC\r\nDID:abc\r\n");
			Assert.Equal(8, pb.TotalRecord);
			// 0x100 is read as hex, giving 256. FreeRecords is -1 because the text has no line for
			// it.
			Assert.Equal(256, pb.MaxRecords);
			Assert.Equal(-1, pb.FreeRecords);
			Assert.True(pb.hasInfoExchangeLevel(2));
			Assert.False(pb.hasInfoExchangeLevel(3));
			Assert.Equal(SYNC_ANCHOR_TYPE.SAT_COUNTER, pb.SyncAnchorType);
			Assert.Equal("abc", pb.DatabaseID);
			ChangeLogInfo log = new ChangeLogInfo("SN:1\r\nH:42::5\r\nno colon\r\n");
			// The value is everything after the first colon, 42::5. The line without a colon is
			// kept in UnparsedLines and is the only entry there.
			Assert.Equal("42::5", log.GetStringProperty("H"));
			Assert.Equal(1, log.UnparsedLines.Count);
		}

		static byte[] Slice(byte[] data, int start, int len)
		{
			byte[] ret = new byte[len];
			Array.Copy(data, start, ret, 0, len);
			return ret;
		}

		static byte[] Concat(byte[] a, byte[] b, byte[] c)
		{
			byte[] ret = new byte[a.Length + b.Length + c.Length];
			a.CopyTo(ret, 0);
			b.CopyTo(ret, a.Length);
			c.CopyTo(ret, a.Length + b.Length);
			return ret;
		}
	}
}
