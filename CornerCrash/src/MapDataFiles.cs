/*
 * Collects map data entries from three list files, for map, character map and movement map data,
 * whose lines match up by position. ReadMapFiles resolves each line against the base directory
 * given to the constructor, while ReadExMapFiles builds its list and entry paths under the
 * extra-map root. Both check that the list files exist, split them on newlines and require equal
 * line counts. For each line they append a MapDataFile and then check that its three data files
 * exist. Neither method clears the list, so every call appends, and the indexer and MapCount read
 * the entries in the order added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Belvedex;
using Belvedex.Input;
using Belvedex.Draw;
using Belvedex.System;
using System.IO;

namespace CornerCrash
{
	internal class MapDataFiles
	{
		/// <summary>
		/// Entries in the order they were read; filled only through the two AddDataFile overloads.
		/// </summary>
		private List<MapDataFile> datafiles;
		
		private string basepath;
		private string mapfile;
		private string chmapfile;
		private string mvmapfile;
		
		private string exmaproot;

		public MapDataFiles(string dirpath, string exrootdir,
			string mappath, string chmappath, string mvmappath)
		{
			datafiles = new List<MapDataFile>();
			this.mapfile = mappath;
			this.chmapfile = chmappath;
			this.mvmapfile = mvmappath;
			this.exmaproot = exrootdir;
			this.basepath = dirpath;
		}
		
		public void ReadMapFiles()
		{
			if(!Util.IsExist(mapfile))
			    throw new FileNotFoundException("ファイル " + mapfile + " が見つかりません。");

			if(!Util.IsExist(chmapfile))
			    throw new FileNotFoundException("ファイル " + chmapfile + " が見つかりません。");

			if(!Util.IsExist(mvmapfile))
			    throw new FileNotFoundException("ファイル " + mvmapfile + " が見つかりません。");

			byte[] tmp = FileSys.Read(mapfile);
			// Splitting on '\n' alone means text that ends in a newline yields one extra empty
			// element at the end.
			string[] mapfiles = (Util.CnvByteArrayToStr(tmp)).Split("\n".ToCharArray());
			tmp = FileSys.Read(chmapfile);
			string[] chmapfiles = (Util.CnvByteArrayToStr(tmp)).Split("\n".ToCharArray());
			tmp = FileSys.Read(mvmapfile);
			string[] mvmapfiles = (Util.CnvByteArrayToStr(tmp)).Split("\n".ToCharArray());
			
			// Counts include that trailing element, so the three lists must have the same number
			// of lines for these checks to pass.
			if(mapfiles.Length != chmapfiles.Length)
				throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "マップファイルとキャラクターマップファイルの定義数が一致しません。");
				
			if(mapfiles.Length != mvmapfiles.Length)
				throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "マップファイルと移動方向定義マップファイルの定義数が一致しません。");

			// Stopping at Length-1 drops the last split element; for example "a\nb\n" splits into
			// three elements and only a and b become entries.
			for(int i=0; i<mapfiles.Length-1; ++i)
			{
				// The entry is added before its files are checked, so when a check throws, that
				// entry and all earlier ones stay in the list.
				MapDataFile data = AddDataFile(mapfiles[i], chmapfiles[i], mvmapfiles[i]);
				
				if(!Util.IsExist(data.mapDataPath))
					throw new FileNotFoundException("ファイル " + data.mapDataPath + " が見つかりません。");
					
				if(!Util.IsExist(data.chmapDataPath))
					throw new FileNotFoundException("ファイル " + data.chmapDataPath + " が見つかりません。");
					
				if(!Util.IsExist(data.mvmapDataPath))
					throw new FileNotFoundException("ファイル " + data.mvmapDataPath + " が見つかりません。");
			}
		}
		
		public void ReadExMapFiles(string mapdir, string mapsdir, string exmap, string exchmap, string exmvmap)
		{
			// Each name is joined with '/': with exmaproot "ex", mapdir "m1", mapsdir "data" and
			// exmap "list", the list file is "ex/m1/list" and entries are resolved under
			// "ex/m1/data". mapsdir is joined to the already rewritten mapdir, so the order of
			// these assignments matters.
			mapdir = exmaproot + "/" + mapdir;
			mapsdir = mapdir + "/" + mapsdir;
			exmap = mapdir + "/" + exmap;
			exchmap = mapdir + "/" + exchmap;
			exmvmap = mapdir + "/" + exmvmap;

			if(!Util.IsExist(exmap))
			    throw new FileNotFoundException("ファイル " + exmap + " が見つかりません。");

			if(!Util.IsExist(exchmap))
			    throw new FileNotFoundException("ファイル " + exchmap + " が見つかりません。");

			if(!Util.IsExist(exmvmap))
			    throw new FileNotFoundException("ファイル " + exmvmap + " が見つかりません。");

			byte[] tmp = FileSys.Read(exmap);
			string[] mapfiles = (Util.CnvByteArrayToStr(tmp)).Split("\n".ToCharArray());
			tmp = FileSys.Read(exchmap);
			string[] chmapfiles = (Util.CnvByteArrayToStr(tmp)).Split("\n".ToCharArray());
			tmp = FileSys.Read(exmvmap);
			string[] mvmapfiles = (Util.CnvByteArrayToStr(tmp)).Split("\n".ToCharArray());
			
			if(mapfiles.Length != chmapfiles.Length)
				throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "マップファイルとキャラクターマップファイルの定義数が一致しません。");
				
			if(mapfiles.Length != mvmapfiles.Length)
				throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "マップファイルと移動方向定義マップファイルの定義数が一致しません。");

			for(int i=0; i<mapfiles.Length-1; ++i)
			{
				// Entries from the extra lists use mapsdir as their directory instead of basepath.
				MapDataFile data = AddDataFile(mapsdir, mapfiles[i], chmapfiles[i], mvmapfiles[i]);
				
				if(!Util.IsExist(data.mapDataPath))
					throw new FileNotFoundException("ファイル " + data.mapDataPath + " が見つかりません。");
					
				if(!Util.IsExist(data.chmapDataPath))
					throw new FileNotFoundException("ファイル " + data.chmapDataPath + " が見つかりません。");
					
				if(!Util.IsExist(data.mvmapDataPath))
					throw new FileNotFoundException("ファイル " + data.mvmapDataPath + " が見つかりません。");
			}
		}
		
		/// <summary>
		/// Resolves the entry against basepath, the directory given to the constructor.
		/// </summary>
		public MapDataFile AddDataFile(string mapdatapath, string chdatapath, string mvdatapath)
		{
			MapDataFile data = new MapDataFile(basepath, mapdatapath, chdatapath, mvdatapath);
			datafiles.Add(data);
			return data;
		}
		
		public MapDataFile AddDataFile(string mapdir, string mapdatapath, string chdatapath, string mvdatapath)
		{
			MapDataFile data = new MapDataFile(mapdir, mapdatapath, chdatapath, mvdatapath);
			datafiles.Add(data);
			return data;
		}

		/// <summary>
		/// Indexes follow insertion order; an index outside 0..MapCount-1 makes the List throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public MapDataFile this[int i] {
			get {
				return datafiles[i];
			}
		}
		
		public int MapCount {
			get {
				return datafiles.Count;
			}
		}
	}
}
