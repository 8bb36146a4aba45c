/*
 * Builds a password zip on disk and registers an archiver for it with FileSys. It then checks that
 * a path found only in the zip exists and reads back as "60\n", while an absent path does not; the
 * finally block unsets the archiver and deletes the zip.
 */
using System.IO;
using System.Text;
using Belvedex.System;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace CornerCrash.Tests
{
	public class ArchiveTests
	{
		[Fact]
		public void FilesAreReadFromThePasswordZip()
		{
			// PassStatic is static, so this password applies to every FileArchiverZip in the
			// process.
			FileArchiverZip.PassStatic = "test-pass";
			using (ZipOutputStream zip = new ZipOutputStream(File.Create("testarc.zip"))) {
				zip.Password = FileArchiverZip.PassStatic;
				zip.PutNextEntry(new ZipEntry("testarc/eventdata/zipped.csv"));
				byte[] data = Encoding.ASCII.GetBytes("60\n");
				zip.Write(data, 0, data.Length);
			}
			try {
				FileArchiverSingleton.getInstance().Archiver = new FileArchiverRootZip(
					FileSys.ConcatPath("testarc", FileSys.GetPureFileName("testarc")));
				FileSys.AddArchiver(FileArchiverSingleton.getInstance().Archiver);

				Assert.True(Util.IsExist("eventdata/zipped.csv"));
				Assert.False(Util.IsExist("conf/none.txt"));
				Assert.Equal("60\n", Encoding.ASCII.GetString(FileSys.Read("eventdata/zipped.csv")));
			} finally {
				FileArchiverSingleton.getInstance().Archiver = null;
				File.Delete("testarc.zip");
			}
		}
	}
}
