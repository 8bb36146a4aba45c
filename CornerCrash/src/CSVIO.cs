/*
 * Parses a UTF-8 CSV file into rows of string fields, then turns every row after the header into a
 * DataRecord keyed by the header's column names. EventTbl walks those records as a chain:
 * getEventRecord(id) returns the first match and remembers its nextevtid. Each later parameterless
 * getEventRecord() follows that link until the stored id is "end", where it returns null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Belvedex.System;

namespace CornerCrash
{
	/// <summary>
	/// CSV の読み込み。1行が1リストで、0行目は見出し。
	/// 引用符で囲んだ項目はカンマと改行を含められ、その中の "" は " 1文字になる。
	/// </summary>
	class CSVReaderEx
	{
		List<List<string>> csv = new List<List<string>>();

		public void Read(string filename)
		{
			// BOM の有無に関わらず UTF-8 として読む
			string text = Encoding.UTF8.GetString(FileSys.Read(filename)).TrimStart('\uFEFF');
			List<string> row = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			// started turns true at the first character of a line outside quotes, even a comma, so
			// a line reading "," yields two empty fields while a truly empty line yields no row.
			bool started = false;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				// Computed before branching so that a CR followed by LF is consumed as one break,
				// both inside and outside quotes.
				bool crlf = c == '\r' && i + 1 < text.Length && text[i + 1] == '\n';
				if (quoted) {
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') {
						field.Append('"');
						i++;
					} else if (c == '"') {
						// Text after the closing quote keeps being appended to the same field, so
						// "ab"c reads as abc.
						quoted = false;
					} else if (c == '\r') {
						// 項目内の改行は LF にそろえる
						field.Append('\n');
						if (crlf) i++;
					} else {
						field.Append(c);
					}
				} else if (c == '\r' || c == '\n') {
					if (crlf) i++;
					// 空行は行にしない
					if (started) {
						row.Add(field.ToString());
						csv.Add(row);
					}
					row = new List<string>();
					field.Clear();
					started = false;
				} else {
					started = true;
					if (c == '"') {
						quoted = true;
					} else if (c == ',') {
						row.Add(field.ToString());
						field.Clear();
					} else {
						field.Append(c);
					}
				}
			}
			// Flushes the last row when the file does not end with a line break.
			if (started) {
				row.Add(field.ToString());
				csv.Add(row);
			}
		}

		public List<List<string>> CsvData
		{
			get { return csv; }
		}
	}

	class DataTable : IDisposable
	{
		protected List<DataRecord> table;
		public DataTable()
		{
			table = new List<DataRecord>();
		}
		public virtual void ReadCsv(string filename)
		{
			CSVReaderEx cread = new CSVReaderEx();
			cread.Read(filename);
			List<List<string>> csv = cread.CsvData;
			// The header row supplies the keys; an empty file has no row 0, so this index throws
			// ArgumentOutOfRangeException.
			string[] keys = new string[csv[0].Count];
			for (int i = 0; i < keys.Length; i++) {
				keys[i] = csv[0][i];
			}
			for (int i = 1; i < csv.Count; i++) {
				DataRecord record = new DataRecord();
				for (int j = 0; j < keys.Length; j++) {
					record[keys[j]] = csv[i][j];
				}
				table.Add(record);
			}
		}
		public object this[int i, string key, System.TypeCode type]
		{
			get {
				return table[i][key, type];
			}
		}

		#region IDisposable メンバ

		/// <summary>
		/// Disposes every record, then nulls table, so a second call skips the loop.
		/// </summary>
		public virtual void Dispose()
		{
			// 生存用
			if (table != null){
				foreach (DataRecord rec in table) {
					rec.Dispose();
				}
				table.Clear();
			}
			table = null;
		}

		#endregion
	}

	class EventTbl : DataTable
	{
		#region members
		string nextid;
		public const string eventid = "eventid";
		public const string msgtext = "msgtext";
		public const string imgfile = "imgfile";
		public const string nextevtid = "nextevtid";
		public const string jumpevtid = "jumpevtid";
		public const string type = "type";
		public const string setx = "setx";
		public const string sety = "sety";
		public const string chartype = "chartype";
		public const string upflags = "upflags";
		public const string downflags = "downflags";
		#endregion
		public EventTbl()
		{
			nextid = "";
		}
		
		/// <summary>
		///  最初にそのイベントIDを呼び出す
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public DataRecord getEventRecord(string id)
		{
			foreach (DataRecord rec in table) {
				if (rec[eventid] == id) {
					// 最初のIDが見つかれば次のイベントを取得
					nextid = rec[nextevtid];
					return rec;
				}
			}
			throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "イベントID : " + id + " が見つかりません。");
		}

		/// <summary>
		///  初回取得にID指定を含む呼出しの二回目以降～。あるいは値を返さなくなったら終了。
		/// </summary>
		/// <returns></returns>
		public DataRecord getEventRecord()
		{
			// Example: rows A (nextevtid B) and B (nextevtid end) give A from getEventRecord("A"),
			// B from the next call and null after that.
			if (nextid == "end") {
				return null;
			}

			foreach (DataRecord rec in table) {
				if (rec[eventid] == nextid) {
					nextid = rec[nextevtid];
					return rec;
				}
			}
			throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "イベントID : " + nextid + " が見つかりません。");
		}
	}
}
