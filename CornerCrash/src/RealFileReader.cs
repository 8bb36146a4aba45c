/*
 * Checks whether a file exists and reads a whole file into a byte array.
 */
using System.IO;
using Belvedex.System;


namespace CornerCrash
{
    class RealFileReader
    {
        public bool IsExist(string filename)
        {
            if (Util.IsExist(filename) == true)
            {
                return true;
            }
            else
            {
                // If the name alone is not found, it is joined to the current working directory
                // and checked again.
                if (Util.IsExist(FileSys.MakeFullName(Directory.GetCurrentDirectory(), filename)) == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public byte[] Read(string filename)
        {
            Stream reader = FileSys.OpenRead(filename);
            byte[] readbyte = new byte[reader.Length];

            int total = 0, n;
            // Read may return fewer bytes than asked for, so reading repeats until the buffer is
            // full or the stream ends. If the stream ends early, the rest of the array stays zero.
            while (total < readbyte.Length && (n = reader.Read(readbyte, total, readbyte.Length - total)) > 0)
            {
                total += n;
            }
            reader.Close();

            return readbyte;
        }
    }
}
