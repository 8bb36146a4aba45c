/*
 * Holds the string keys of the executable event kinds, together with DataRecord, a string-keyed
 * record that stores every value as text and converts to and from Int32 on request. GameEventMng
 * uses DataRecord for its event condition rows, and CounterLayer uses it for its counter key list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CornerCrash;

using Belvedex.Draw;
using Belvedex.Ytl;

namespace CornerCrash
{
    class ExecEventTypes
    {
        // ウインドゥ表示
        public const String WindowOpen = "winopen";

        // キャラクタ配置
        public const String CharPut = "charput";

        // フラグ操作
        public const String FlagOperation = "flagoperation";

        public ExecEventTypes()
        {
        } // ExecEventTypes()
    } // class ExecEventTypes

    class DataRecord : IDisposable
    {
        Dictionary<String, String> rec;

        public DataRecord()
        {
            rec = new Dictionary<String, String>();
        } // DataRecord()

        public String this[String key]
        {
            get
            {
                // A missing key throws KeyNotFoundException, as Dictionary does.
                return rec[key];
            }
            set
            {
                rec[key] = value;
            }
        }

        /// <summary>
        /// Only TypeCode.Int32 and TypeCode.String are accepted; the Int32 getter parses the stored
        /// text, so "12" reads back as 12 and non-numeric text throws FormatException.
        /// </summary>
        public Object this[String key, TypeCode type]
        {
            get
            {
                if (type == TypeCode.Int32)
                {
                    return Int32.Parse(rec[key]);
                }
                else if (type == TypeCode.String)
                {
                    return rec[key];
                }

                throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "rec からの変換先の型指定が不正です : 型 : " + type);
            }
            set
            {
                // 型指定に応じた処理分岐
                if (type == TypeCode.Int32)
                {
                    // The value is stored as text, so an Int32 0 set here reads back as the string
                    // "0" through the plain indexer.
                    rec[key] = value.ToString();
                }
                else if (type == TypeCode.String)
                {
                    rec[key] = (String)value;
                }
                else
                {
                    throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "rec へ代入する値の型が不正です : 型 : " + type);
                }
            }
        }

        public List<string> defkeys
        {
            get
            {
                // Returns a new list on each call, so callers may change the record's values while
                // they loop over it.
                List<String> keys = new List<String>();

                foreach (var key in rec)
                {
                    keys.Add(key.Key);
                }
                return keys;
            }
        }

        public virtual void Dispose()
        {
            if (rec != null)
            {
                // After Dispose, rec is null, so any later indexer call fails.
                rec.Clear();
            }
            rec = null;
        }
    } // class DataRecord

}
