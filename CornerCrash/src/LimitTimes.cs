/*
 * Loads a list of time limits, one integer per line, into a single shared instance, then counts a
 * current time down from a chosen entry. getInstance(filename) must run first; the parameterless
 * getInstance throws until it has.
 */
using System;
using System.Collections.Generic;
using Belvedex.System;

namespace CornerCrash
{
	class LimitTimes : IDisposable
	{
		List<int> times;
		static LimitTimes instance = null;
		int curtime;
		string conffile;

		LimitTimes()
		{
			times = new List<int>();
			curtime = 0;
			conffile = "";
		}

		public static LimitTimes getInstance()
		{
			if (instance == null) {
				throw new CornerCrashException(ClassName, System.Reflection.MethodInfo.GetCurrentMethod(), "ファイルが読み込まれていません。");
			}
			return instance;
		}
		public static LimitTimes getInstance(string filename)
		{
			if (Util.IsExist(filename) == false) {
				throw new System.IO.FileNotFoundException("指定したファイルが見つかりません。", filename);
			}
			// Loading the same file again throws, while a different file disposes the old instance
			// and replaces it.
			if (instance != null) {
				if (instance.conffile == filename) {
					throw new CornerCrashException(instance, System.Reflection.MethodInfo.GetCurrentMethod(), "同一定義ファイル(ファイル名：" + instance.conffile + ")からインスタンスを生成済みです。");
				}
				else {
					instance.Dispose();
				}
			}
			instance = new LimitTimes();

			string[] lines = Util.CnvByteArrayToStr(FileSys.Read(filename)).Split("\n".ToCharArray());
			foreach (string text in lines) {
				// Reading stops at the first empty line; int.Parse accepts the trailing carriage
				// return of CRLF lines as whitespace.
				if (text == "") {
					break;
				}
				instance.times.Add(int.Parse(text));
			}
			return instance;
		}

		/// <summary>
		///  インデクサ
		/// </summary>
		public int this[int i]
		{
			get {
				if (i < 0 || i >= times.Count) {
					throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "制限時間定義リストのインデックスが範囲外です。");
				}
				return times[i];
			}
		}

		#region 定義リストからのインデクサ指定でカレントタイムに設定
		public void InitCurTime(int index)
		{
			// Unlike the indexer, this uses the list index directly, so a bad index throws
			// ArgumentOutOfRangeException.
			curtime = times[index];
		}
		public void DecCurTime()
		{
			curtime--;
			if (curtime < 0) {
				curtime = 0;
			}
		}
		public void DecCurTime(int time)
		{
			// Clamped at zero: curtime 3 minus 5 gives 0.
			curtime -= time;
			if (curtime < 0) {
				curtime = 0;
			}
		}
		#endregion

		#region getter
		public int CurTime
		{
			get { return curtime; }
		}
		public static string ClassName
		{
			get { return "LimitTimes"; }
		}
		public int Length
		{
			get { return times.Count; }
		}
		#endregion

		#region IDisposable メンバ

		public void Dispose()
		{
			times.Clear();
		}

		#endregion
	}
}
