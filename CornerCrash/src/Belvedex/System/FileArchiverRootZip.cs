/*
 * Zip archiver rooted at one archive file: every path given to IsExist or Read is first joined
 * onto the stored zip path with FileSys.ConcatPath and then handed to FileArchiverZip. Only the
 * two constructors that take a filename are usable; the other two throw CornerCrashException
 * naming the current method.
 */
namespace Belvedex.System {
    class FileArchiverRootZip : FileArchiverZip {
        string zipfile;
        public FileArchiverRootZip() {
            throw new CornerCrash.CornerCrashException(this, global::System.Reflection.MethodBase.GetCurrentMethod(), "FileArchiverRootZip()は使用できません。FileArchiverRootZip(string filename)かFileArchiverRootZip(string filename, IFileReader reader)を使用してください。");
        }
        public FileArchiverRootZip(IFileReader reader) {
            throw new CornerCrash.CornerCrashException(this, global::System.Reflection.MethodBase.GetCurrentMethod(), "FileArchiverRootZip(IFileReader reader)は使用できません。FileArchiverRootZip(string filename)かFileArchiverRootZip(string filename, IFileReader reader)を使用してください。");
        }
        /// <summary>
        /// Relies on the base class's parameterless constructor, so no IFileReader is supplied.
        /// </summary>
        public FileArchiverRootZip(string filename) {
            zipfile = filename;
        }
        public FileArchiverRootZip(string filename, IFileReader reader)
            : base(reader) {
            zipfile = filename;
        }
        public override bool IsExist(string filename) {
            filename = FileSys.ConcatPath(zipfile, filename);
            return base.IsExist(filename);
        }
        public override byte[] Read(string filename) {
            filename = FileSys.ConcatPath(zipfile, filename);
            return base.Read(filename);
        }
    }
}
