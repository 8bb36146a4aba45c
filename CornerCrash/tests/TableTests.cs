/*
 * Writes a CSV with a byte order mark to a temp file, reads it with EventTbl.ReadCsv and checks
 * quoted fields, the empty last field, and that the blank line makes no row, since eventid 2 lands
 * in row 1.
 */
using System.IO;
using System.Text;
using Xunit;

namespace CornerCrash.Tests
{
	public class TableTests
	{
		[Fact]
		public void ReadCsvKeepsQuotedCommasLineBreaksAndQuotes()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path,
				"eventid,msgtext,upflags\r\n" +
				"1,\"a, b\r\nsecond \"\"line\"\"\",\"f1\nf2\"\r\n" +
				"\r\n" +
				"2,plain,\n", new UTF8Encoding(true));
			EventTbl tbl = new EventTbl();
			tbl.ReadCsv(path);
			// The CRLF inside the quoted field is expected back as a bare LF.
			Assert.Equal("a, b\nsecond \"line\"", tbl[0, "msgtext", System.TypeCode.String]);
			Assert.Equal("f1\nf2", tbl[0, "upflags", System.TypeCode.String]);
			Assert.Equal(2, tbl[1, "eventid", System.TypeCode.Int32]);
			Assert.Equal("", tbl[1, "upflags", System.TypeCode.String]);
			File.Delete(path);
		}
	}
}
