/*
 * Reads a CSV table of event conditions and walks the rows for one stage with a cursor shared by
 * both lookups. getFirstRecord scans from the top and leaves the cursor just after its match.
 * getNextRecord resumes from there, so it belongs after a getFirstRecord call for the same stage.
 */
using System;
using CornerCrash;

namespace CornerCrash
{
  /// <summary>
  /// 変化テーブルのCSVリーダ。
  /// </summary>
  class EvtConditionTbl : DataTable
  {
		public const string stageid = "stageid"; 
		public const string eventid = "eventid"; 
		public const string enable = "enable"; 
		public const string time = "time"; 
    public const string random = "random"; 
    public const string upflagsid = "upflags"; 
    public const string downflagsid = "downflags"; 
    public const string execevent = "execevent"; 
    public const string nextevtid = "nextevtid"; 
    public const string mapx = "mapx"; 
    public const string mapy = "mapy"; 
		int recpt;
		
    public EvtConditionTbl()
    {
			recpt=0;
    }
  
    public override void ReadCsv(string filename)
    {
      base.ReadCsv(filename);
    }
		
		public DataRecord getFirstRecord(int stage)
		{
			int i;
			
			for (i = 0; i < table.Count; i++) {
				if ((int)this[i, stageid, TypeCode.Int32] == stage) {
					break;
				}
			}
			if (i == table.Count) {
				return null;
			}
			// A null result leaves recpt unchanged. E.g. with stageid values 1, 2, 1:
			// getFirstRecord(1) returns row 0 and sets recpt to 1, getNextRecord(1) returns row 2
			// and sets 3, and the next call returns null.
			recpt = i + 1;
			
			return table[i];
		}

		public DataRecord getNextRecord(int stage)
		{
			int i;
			
			for (i = recpt; i < table.Count; i++) {
				if ((int)this[i, stageid, TypeCode.Int32] == stage) {
					break;
				}
			}
			if (i == table.Count) {
				return null;
			}
			recpt = i + 1;
			
			return table[i];
		}
  }
}
