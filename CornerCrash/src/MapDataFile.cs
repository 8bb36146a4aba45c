/*
 * Locates the three map files (tiles, characters, movement) under an optional base directory and
 * decodes each into a jagged int array. Each file is read as text and split on newlines, and every
 * row is read as two-digit hexadecimal cells.
 */
using System;
using Belvedex.System;
using Belvedex.Sound;

namespace CornerCrash
{
	class MapDataFile
	{
		string basepath, mapdatapath, chardatapath, mvdatapath;

		public MapDataFile(string dirpath, string mapdata, string chardata, string mvdata)
		{
			basepath = dirpath;
			mapdatapath = mapdata;
			chardatapath = chardata;
			mvdatapath = mvdata;
			// An empty base directory leaves the three names as given.
			if (basepath != "") {
				mapdatapath = basepath + "/" + mapdatapath;
				chardatapath = basepath + "/" + chardatapath;
				mvdatapath = basepath + "/" + mvdatapath;
			}
		}

		public string[] getMapData()
		{
			if (Util.IsExist(mapdatapath) == false) {
				throw new System.IO.FileNotFoundException("指定したファイルが見つかりません。", mapdatapath);
			}	
			return Util.CnvByteArrayToStr(FileSys.Read(mapdatapath)).Split("\n".ToCharArray());
		}
		public string[] getChMapData()
		{
			if (Util.IsExist(chardatapath) == false) {
				throw new System.IO.FileNotFoundException("指定したファイルが見つかりません。", chardatapath);
			}
			return Util.CnvByteArrayToStr(FileSys.Read(chardatapath)).Split("\n".ToCharArray());
		}
		public string[] getMoveMapData()
		{
			if (Util.IsExist(mvdatapath) == false) {
				throw new System.IO.FileNotFoundException("指定したファイルが見つかりません。", mvdatapath);
			}
			return Util.CnvByteArrayToStr(FileSys.Read(mvdatapath)).Split("\n".ToCharArray());
		}

		public int[][] getCnvMapData()
		{
			string[] cnvdatastr = getMapData();
			if (cnvdatastr == null) {
				return null;
			}
			return CnvMapDataFromStr(cnvdatastr);
		}
		public int[][] getCnvChMapData()
		{
			string[] cnvdatastr = getChMapData();
			if (cnvdatastr == null) {
				return null;
			}
			return CnvMapDataFromStr(cnvdatastr);
		}
		public int[][] getCnvMoveMapData()
		{
			string[] cnvdatastr = getMoveMapData();
			if (cnvdatastr == null) {
				return null;
			}
			return CnvMapDataFromStr(cnvdatastr);
		}

		public int[][] CnvMapDataFromStr(string[] mapdatastrrows)
		{
			// Only the first Length - 1 pieces are converted, so the piece after the last '\n',
			// empty when the file ends with a newline, is dropped.
			int[][] mapdataarr = new int[mapdatastrrows.Length - 1][];
			for (int i = 0; i < mapdatastrrows.Length - 1; i++) {
				string rowstr = mapdatastrrows[i];
				// Each cell is two hex digits and an odd trailing character is ignored: "0A1F\r"
				// has length 5, giving 2 cells, 10 and 31.
				int[] rowdataarr = new int[rowstr.Length / 2];
				for (int j = 0; j < rowdataarr.Length; j++) {
					rowdataarr[j] = Convert.ToInt32(rowstr.Substring((j * 2), 2), 16);
				}
				mapdataarr[i] = rowdataarr;
			}
			return mapdataarr;
		}

		public static string MakeFullName(string filename)
		{
			// A name starting with "/" or with ":" as its second character, like a drive letter,
			// is returned unchanged; anything else is joined to the current directory.
			if (filename[0].ToString() == "/") {
				return filename;
			}
			else if (filename[1].ToString() == ":") {
				return filename;
			}
			else {
				return FileSys.ConcatPath(System.IO.Directory.GetCurrentDirectory(), filename);
			}
		}

		#region getter & setter
		public string mapDataPath
		{
			get { return mapdatapath; }
		}
		public string chmapDataPath
		{
			get { return chardatapath; }
		}
		public string mvmapDataPath
		{
			get { return mvdatapath; }
		}

		#endregion
	}
}
