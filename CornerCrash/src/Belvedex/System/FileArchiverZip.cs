using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Belvedex.System {
    /// <summary>
    /// Reads the file that holds a zip archive.
    /// </summary>
    public interface IFileReader {
        bool IsExist(string filename);
        byte[] Read(string filename);
    }

    /// <summary>
    /// Looks a name up inside a zip: in "archive/archive/a.csv" the leading folder "archive" names
    /// archive.zip, and "archive/a.csv" is read from it with the password PassStatic.
    /// </summary>
    public class FileArchiverZip {
        public static string PassStatic;

        readonly IFileReader reader;

        /// <summary>
        /// Reads the zip file from disk.
        /// </summary>
        public FileArchiverZip() {
        }

        public FileArchiverZip(IFileReader reader) {
            this.reader = reader;
        }

        public virtual bool IsExist(string filename) {
            string zipfile, entry;
            if (!Split(filename, out zipfile, out entry)) {
                return false;
            }
            using (ZipFile zip = Open(zipfile)) {
                return zip.GetEntry(entry) != null;
            }
        }

        public virtual byte[] Read(string filename) {
            string zipfile, entry;
            if (!Split(filename, out zipfile, out entry)) {
                throw new FileNotFoundException("アーカイブ内にファイル " + filename + " が見つかりません。", filename);
            }
            using (ZipFile zip = Open(zipfile)) {
                ZipEntry ze = zip.GetEntry(entry);
                if (ze == null) {
                    throw new FileNotFoundException("アーカイブ内にファイル " + filename + " が見つかりません。", filename);
                }
                using (Stream input = zip.GetInputStream(ze))
                using (MemoryStream output = new MemoryStream()) {
                    input.CopyTo(output);
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Finds the shortest leading folder that names an existing zip file.
        /// </summary>
        bool Split(string filename, out string zipfile, out string entry) {
            filename = filename.Replace('\\', '/');
            for (int i = filename.IndexOf('/'); i > 0; i = filename.IndexOf('/', i + 1)) {
                zipfile = filename.Substring(0, i) + ".zip";
                if (ZipExists(zipfile)) {
                    entry = filename.Substring(i + 1);
                    return true;
                }
            }
            zipfile = entry = null;
            return false;
        }

        bool ZipExists(string zipfile) {
            return reader == null ? File.Exists(zipfile) : reader.IsExist(zipfile);
        }

        ZipFile Open(string zipfile) {
            byte[] data = reader == null ? File.ReadAllBytes(zipfile) : reader.Read(zipfile);
            ZipFile zip = new ZipFile(new MemoryStream(data));
            zip.Password = PassStatic;
            return zip;
        }
    }
}
