using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belvedex.System;

namespace CornerCrash
{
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
			// Row 0 of the CSV holds the column names, and each later row becomes one record.
			// Every row needs at least as many fields as the header.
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
				// Event IDs are matched by the first record with that ID. Reading nextevtid
				// prepares the chain for the call that takes no arguments.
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
			// "end" in nextevtid stops the chain with null. Any other ID that is not found throws.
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
