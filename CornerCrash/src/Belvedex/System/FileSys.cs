/*
 * Resolves a path to bytes by trying the plain file on disk first, then each archiver in the order
 * AddArchiver added it. OpenRead hands back the same bytes as a memory stream. The archiver list
 * is static, so an archiver stays registered for the whole process once added.
 */
using System.Collections.Generic;
using System.IO;

namespace Belvedex.System {
    /// <summary>
    /// File access: a plain file first, then each archiver in the order it was added.
    /// </summary>
    public static class FileSys {
        static readonly List<FileArchiverZip> archivers = new List<FileArchiverZip>();

        public static void AddArchiver(FileArchiverZip archiver) {
            archivers.Add(archiver);
        }

        /// <summary>
        /// Joins with exactly one '/': "bgm/" and "x.wav" give "bgm/x.wav".
        /// </summary>
        public static string ConcatPath(string a, string b) {
            // Trailing separators of a and leading ones of b are both trimmed, so "bgm\\" and
            // "/x.wav" also give "bgm/x.wav".
            return a.TrimEnd('/', '\\') + "/" + b.TrimStart('/', '\\');
        }

        public static string GetPureFileName(string path) {
            return Path.GetFileNameWithoutExtension(path);
        }

        public static string MakeFullName(string dir, string name) {
            // A rooted name comes back unchanged; any other name is joined under dir.
            return Path.IsPathRooted(name) ? name : ConcatPath(dir, name);
        }

        public static bool IsExist(string path) {
            if (File.Exists(path)) {
                return true;
            }
            foreach (FileArchiverZip archiver in archivers) {
                if (archiver.IsExist(path)) {
                    return true;
                }
            }
            return false;
        }

        public static byte[] Read(string path) {
            if (File.Exists(path)) {
                return File.ReadAllBytes(path);
            }
            foreach (FileArchiverZip archiver in archivers) {
                // The first archiver whose IsExist answers true is the one read, so a later
                // archiver that holds the same path is never reached.
                if (archiver.IsExist(path)) {
                    return archiver.Read(path);
                }
            }
            // Reached when neither the disk nor any archiver has the path, which includes the case
            // where no archiver was added.
            throw new FileNotFoundException("ファイル " + path + " が見つかりません。", path);
        }

        public static Stream OpenRead(string path) {
            // The whole file is read into memory before the stream is returned.
            return new MemoryStream(Read(path));
        }
    }
}
