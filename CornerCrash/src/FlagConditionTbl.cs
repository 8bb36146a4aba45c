/*
 * Keeps a global set of named boolean flags and updates it from a CSV table of per-stage rules.
 * For a stage, setFlags(int) gathers that stage's rows in file order. It checks each row's
 * required up and down flags and its hit-count expressions, then writes the row's setflags column
 * to the result and its resetflags column to the inverse. Rows are applied one after another, so a
 * row sees flags written by earlier rows. HitEvtDefTbl reads the same flags through IsUpFlags and
 * IsDownFlags.
 */
using System;
using System.Collections.Generic;

namespace CornerCrash
{
	internal class FlagConditionTbl : DataTable
	{
		public const String stageid = "stageid";
		public const String upflag = "upflags";
		public const String downflag = "downflags";
		public const String setflag = "setflags";
		public const String resetflag = "resetflags";

		/// <summary>
		/// Row cursor shared by getFirstRecord and getNextRecord: it holds the index just past the
		/// last matched row, and ReadCsv resets it to 0.
		/// </summary>
		int recpt;
		/// <summary>
		/// Maps a flag name to its state; a name never written is absent rather than false. It is
		/// created once with the singleton, so reloading the CSV keeps earlier flags.
		/// </summary>
		public Dictionary<String, bool> flaglist;

		static FlagConditionTbl instance;

		private FlagConditionTbl():base()
		{
			this.recpt = 0;
			this.flaglist = new Dictionary<string, bool>();
		}

		/// <summary>
		/// Creates the single instance on the first call and reads the CSV on every call;
		/// getInstance throws until this has run.
		/// </summary>
		public static void GenInstance(String filename)
		{
			if (instance == null){
				instance = new FlagConditionTbl();
			}
			instance.ReadCsv(filename);
		}

		public static FlagConditionTbl getInstance()
		{
			if (instance == null){
				throw new CornerCrashException("FlagConditionTblのインスタンスが生成されていないにも拘らず、getInstance()を呼び出しました。");
			}
			return instance;
		}

		public override void ReadCsv(String filename)
		{
			base.ReadCsv(filename);
			this.recpt = 0;
		}

		/// <summary>
		/// Linear scan for the first row whose stageid equals stage; it moves recpt past that row,
		/// or returns null and leaves recpt unchanged.
		/// </summary>
		DataRecord getFirstRecord(int stage)
		{
			int i;

			for(i = 0; i < table.Count; i++){
				if ((int)this[i, stageid, TypeCode.Int32] == stage){
					break;
				}
			}
			if (i == table.Count){
				return null;
			}

			this.recpt = i+1;
			return table[i];
		}

		DataRecord getNextRecord(int stage)
		{
			int i;

			for(i = this.recpt; i < table.Count; i++){
				if((int)this[i, stageid, TypeCode.Int32] == stage){
					break;
				}
			}
			if (i == table.Count){
				return null;
			}

			this.recpt = i+1;
			return table[i];
		}

		/// <summary>
		/// Collects every row of the stage in file order by chaining the two cursor methods; it
		/// returns an empty list, never null, when no row matches.
		/// </summary>
		List<DataRecord> getTable(int stage)
		{
			List<DataRecord> tbl = new List<DataRecord>();

			DataRecord rec;

			rec = this.getFirstRecord(stage);
			if (rec == null){
				return tbl;
			}

			tbl.Add(rec);

			while((rec = this.getNextRecord(stage)) != null){
				tbl.Add(rec);
			}

			return tbl;
		}

		/// <summary>
		/// フラグ文字列を、UP/DownFlags用に改行で分割して返す。
		/// BOM付きでテキストファイルを作成してしまったときに、エラーが出るので、分割後の各要素をTrimしている。
		/// </summary>
		/// <param name="flagfield">フラグのフィールド値</param>
		/// <returns>分割後の文字配列。</returns>
		public static String[] getFlags(String flagfield)
		{
			// Splitting on '\n' alone leaves a '\r' from CRLF files at the end of each part, and
			// Trim removes it. An empty field yields one empty string, not an empty array.
			String[] ret = flagfield.Split("\n".ToCharArray());

			for(int i = 0; i < ret.Length; i++){
				ret[i] = ret[i].Trim();
			}

			return ret;
		}

		/// <summary>
		/// True only if every listed flag exists and is true, and true for an empty array. For
		/// example, {a, b} with a = true and b never set gives false.
		/// </summary>
		public bool IsUpFlags(String[] flags)
		{
			for(int i = 0; i < flags.Length; i++){
				if(!flaglist.ContainsKey(flags[i])){
					return false;
				}
				if(!flaglist[flags[i]]){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True if no listed flag is true; a missing flag counts as down, so {a} with a never set
		/// gives true.
		/// </summary>
		public bool IsDownFlags(String[] flags)
		{
			for (int i = 0; i < flags.Length; i++){
				if (!flaglist.ContainsKey(flags[i])){
					continue;
				}
				if (flaglist[flags[i]]){
					return false;
				}
			}
			return true;
		}

		
		void setUpFlags(String[] flags, bool flag)
		{
			for (int i = 0; i < flags.Length; i++){
				flaglist[flags[i]] = flag;
			}
		}

		/// <summary>
		/// Stores the inverse of flag, so passing true writes false and passing false writes true.
		/// </summary>
		void setDownFlags(String[] flags, bool flag)
		{
			if (flag){
				flag = false;
			}
			else{
				flag = true;
			}
			for (int i = 0; i < flags.Length; i++){
				flaglist[flags[i]] = flag;
			}
		}

		/// <summary>
		/// Evaluates text of the form number then operator, such as "3&lt;=", as cnt op count: with
		/// count 5 that is 3 &lt;= 5, which is true. The number ends at the first space or operator
		/// character. A string with no such character, an unlisted operator such as "=", or text
		/// after the operator throws CornerCrashException, and a leading operator makes int.Parse
		/// fail on an empty string.
		/// </summary>
		public bool ExecExpression(String expression, int count)
		{
			expression = expression.Trim();
			bool bret = false;
			int cnt = 0;

			for (int i = 0; i < expression.Length; i++){
				if (!bret && ((expression[i].ToString() == " ") || (expression[i].ToString() == "=") || (expression[i].ToString() == ">") || (expression[i].ToString() == "<") || (expression[i].ToString() == "!"))){
					bret = true;
					cnt = int.Parse(expression.Substring(0, i));
					expression = expression.Substring(i).Trim();
				}
				// After the split, the switch tests the whole remaining operator text, so a match
				// returns in that same pass; otherwise no later pass can match, and the loop ends
				// in the throw.
				if (bret){
					switch (expression){
					case "==":
						return (cnt == count);
					case ">":
						return (cnt > count);
					case "<":
						return (cnt < count);
					case ">=":
						return (cnt >= count);
					case "<=":
						return (cnt <= count);
					case "!=":
						return (cnt != count);
					default:
						break;
					}
				}
			}
			throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "式の形式が不正です。");
		}

		public void setFlags(String[] flags)
		{
			setUpFlags(flags, true);
		}

		public void resetFlags(String[] flags)
		{
			setDownFlags(flags, true);
		}

		/// <summary>
		/// Applies every rule row of the stage in order. Within a row, all columns are still
		/// checked after one fails, so a malformed expression throws even when the row would not
		/// fire.
		/// </summary>
		public void setFlags(int stage)
		{
			List<DataRecord> tbl = getTable(stage);

			foreach(DataRecord rec in tbl){
				bool canexec = true;

				List<String> keylist = rec.defkeys;

				// defkeys lists the row's column names; any column other than the five named
				// constants is read as a hit-count expression against the counter of that name.
				foreach(String key in keylist){
					switch(key){
					case stageid:
						continue;
					case setflag:
						continue;
					case resetflag:
						continue;
					case upflag:
						if(! this.IsUpFlags(getFlags(rec[key]))){
							canexec = false;
						}
						continue;
					case downflag:
						if(! this.IsDownFlags(getFlags(rec[key]))){
							canexec = false;
						}
						continue;
					default:
						break;
					}
					if(! this.ExecExpression(rec[key], GameEventMng.getInstance().RefHitCounters(key))){
						canexec = false;
					}
				}
				// setflags receive canexec and resetflags its inverse, so a row whose conditions
				// fail clears its setflags and raises its resetflags.
				this.setUpFlags(getFlags(rec[setflag]), canexec);
				this.setDownFlags(getFlags(rec[resetflag]), canexec);
			}
		}
	}
}
