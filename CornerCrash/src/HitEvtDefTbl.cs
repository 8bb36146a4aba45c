/*
 * Picks the event a character contact should trigger, from a CSV of per-stage rows. InitStage
 * caches the stage's rows, found by the same cursor scan that FlagConditionTbl uses. EventSearch
 * then returns the execevent of the first row, in file order, whose character, front or back side,
 * flag conditions and hit-count range all match. A null result means no row matched.
 */
using System;
using System.Collections.Generic;

namespace CornerCrash
{
	internal class HitEvtDefTbl : DataTable
	{
		static HitEvtDefTbl instance;

		public const String stageid = "stageid";
		public const String charid = "charid";
		public const String isback = "isback";
		public const String minhit = "min";
		public const String maxhit = "max";
		public const String upflags = "upflags";
		public const String downflags = "downflags";
		public const String execevent = "execevent";

		/// <summary>
		/// Rows of the current stage; this is null until InitStage runs, and EventSearch needs it
		/// set.
		/// </summary>
		List<DataRecord> stagetbl;
		int recpt;

		private HitEvtDefTbl():base()
		{
		}

		public static void GenInstance(String filename)
		{
			if (instance == null){
				instance = new HitEvtDefTbl();
			}
			instance.ReadCsv(filename);
		}

		public static HitEvtDefTbl getInstance()
		{
			if (instance == null){
				throw new CornerCrashException("HitEvtDefTblのインスタンスが生成されていないにも拘らず、getInstance()を呼び出しました。");
			}
			return instance;
		}

		public void InitStage(int stage)
		{
			stagetbl = getTable(stage);
		}

		public override void ReadCsv(String filename)
		{
			base.ReadCsv(filename);
			recpt = 0;
		}

		DataRecord getFirstRecord(int stage)
		{
			int i;

			for (i = 0; i < table.Count; i++){
				if ((int)this[i, stageid, TypeCode.Int32] == stage){
					break;
				}
			}
			if (i == table.Count){
				return null;
			}

			recpt = i+1;
			return table[i];
		}

		DataRecord getNextRecord(int stage)
		{
			int i;

			for (i = recpt; i < table.Count; i++){
				if ((int)this[i, stageid, TypeCode.Int32] == stage){
					break;
				}
			}
			if (i == table.Count){
				return null;
			}

			recpt = i+1;
			return table[i];
		}

		List<DataRecord> getTable(int stage)
		{
			List<DataRecord> tbl = new List<DataRecord>();

			DataRecord rec;

			rec = getFirstRecord(stage);
			if (rec == null){
				return tbl;
			}

			tbl.Add(rec);

			while((rec = getNextRecord(stage)) != null){
				tbl.Add(rec);
			}

			return tbl;
		}

		public String EventSearch(CornerCrashDefine.characterType chartype, bool back)
		{
			String upflgstr = "";
			String downflgstr = "";
			for (int i = 0; i < stagetbl.Count; i++){
				// charid is compared as text with CharTypeString's entry at the character type's
				// numeric value.
				if ( stagetbl[i][charid] != CharTypeString.getinstance()[(int)chartype]){
					continue;
				}
				// isback filter: a blank cell matches only forward hits; otherwise back hits need
				// the value 1, and forward hits need any other number.
				if (stagetbl[i][isback] != ""){
					if (back){
						if ((int)stagetbl[i][isback, TypeCode.Int32] != 1){
							continue;
						}
					}
					else{
						if ((int)stagetbl[i][isback, TypeCode.Int32] == 1){
							continue;
						}
					}
				}
				else{
					if (back){
						continue;
					}
				}
				upflgstr = stagetbl[i][upflags];
				if(upflgstr != ""){
					// The field is split on '\n' without trimming the parts, unlike
					// FlagConditionTbl.getFlags.
					if(!FlagConditionTbl.getInstance().IsUpFlags(upflgstr.Split("\n".ToCharArray()))){
						continue;
					}
				}
				downflgstr = stagetbl[i][downflags];
				if(downflgstr != ""){
					if (!FlagConditionTbl.getInstance().IsDownFlags(downflgstr.Split("\n".ToCharArray()))){
						continue;
					}
				}
				// min and max are inclusive bounds on the forward or back hit counter, and each is
				// skipped when blank. For example, min 3 and max 5 accept 3 to 5 hits, while 6
				// hits skip the row.
				if (stagetbl[i][minhit] != ""){
					if (! back){
						if ((int)stagetbl[i][minhit, TypeCode.Int32] > GameEventMng.getInstance().RefHitCounters(chartype)){
							continue;
						}
					}
					else{
						if ((int)stagetbl[i][minhit, TypeCode.Int32] > GameEventMng.getInstance().RefBackHitCounters(chartype)){
							continue;
						}
					}
				}
				if (stagetbl[i][maxhit] != ""){
					if (! back){
						if ((int)stagetbl[i][maxhit, TypeCode.Int32] < GameEventMng.getInstance().RefHitCounters(chartype)){
							continue;
						}
					}
					else{
						if ((int)stagetbl[i][maxhit, TypeCode.Int32] < GameEventMng.getInstance().RefBackHitCounters(chartype)){
						continue;
						}
					}
				}
				return stagetbl[i][execevent];
			}

			// No row matched; Police falls back to its default hit event when it gets null.
			return null;
		}
	}
}
