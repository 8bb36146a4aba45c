/*
 * Keeps two parallel tables of integer counters, a main one and a back one, keyed by the
 * character-type strings from CharTypeString. Init must run before any other member: it fetches
 * both string singletons, checks that each holds exactly nine entries, and creates a zero counter
 * in both tables for each of the first eight strings, which it also records in defkeys. Enum-keyed
 * members turn the enum value into an index into those strings and use the resulting string as the
 * dictionary key, so both access paths reach the same entries.
 */
using System;
using System.Collections.Generic;

namespace CornerCrash
{
    class HitCounters
    {
        private CharTypeString charTypeStrings;
        private CharTypeDispString chdispStrings;
        private Dictionary<String, int> hitcounters;
        private Dictionary<String, int> bkhitcounters;
        private List<String> defkeys;

        public HitCounters()
        {
        }

        public void Init()
        {
            charTypeStrings = CharTypeString.getinstance();
            chdispStrings = CharTypeDispString.getinstance();
            hitcounters = new Dictionary<string, int>();
            bkhitcounters = new Dictionary<string, int>();

            // Both string tables must have exactly nine entries; any other count throws before any
            // counter exists, leaving defkeys unset.
            if (charTypeStrings.Length != 9 || chdispStrings.Length != 9)
            {
                throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(),
                    "CornerCrashDefine.characterTypeの「TypeEnd」以外に対応する本クラス内の文字列定義の数が不正です。");
            }

            defkeys = new List<string>();

            // Only indices 0 to 7 become keys, so reading or adding with the string at index 8, or
            // with an enum value that maps to it, throws KeyNotFoundException.
            for (int i = 0; i < 8; i++)
            {
                defkeys.Add(charTypeStrings[i]);
                hitcounters[charTypeStrings[i]] = 0;
                bkhitcounters[charTypeStrings[i]] = 0;
            }
        }

        // ディクショナリのキー値でアクセスする方法
        public int RefHitCounters(String key)
        {
            return hitcounters[key];
        }

        // 要素名でアクセスする方法
        public int RefHitCounters(CornerCrashDefine.characterType key)
        {
            return hitcounters[charTypeStrings[(int)key]];
        }

        // 要素名でアクセスする方法
        public void addHitcounter(CornerCrashDefine.characterType key, int cnt)
        {
            hitcounters[charTypeStrings[(int)key]] += cnt;
        }

        // 要素名でアクセスする方法。カウンタインクリメント文は別にこっち。
        public void incHitcounter(CornerCrashDefine.characterType key)
        {
            hitcounters[charTypeStrings[(int)key]]++;
        }

        // ディクショナリのキー値でアクセスする方法
        public int RefBackHitCounters(String key)
        {
            return bkhitcounters[key];
        }

        // 要素名でアクセスする方法
        public int RefBackHitCounters(CornerCrashDefine.characterType key)
        {
            return bkhitcounters[charTypeStrings[(int)key]];
        }

        // 要素名でアクセスする方法
        public void addBackHitcounter(CornerCrashDefine.characterType key, int cnt)
        {
            bkhitcounters[charTypeStrings[(int)key]] += cnt;
        }

        // 要素名でアクセスする方法。カウンタインクリメント文は別にこっち。
        public void incBackHitcounter(CornerCrashDefine.characterType key)
        {
            bkhitcounters[charTypeStrings[(int)key]]++;
        }

        // 要素名でアクセスする方法
        public void clearHitcounter(CornerCrashDefine.characterType key)
        {
            hitcounters[charTypeStrings[(int)key]] = 0;
            bkhitcounters[charTypeStrings[(int)key]] = 0;
        }

        // ディクショナリのキー値でアクセスする
        public void clearHitcounter(String key)
        {
            // Assigning through the indexer adds a missing key instead of throwing, so an unknown
            // string gets new zero entries that clearHitcounters, which walks only defkeys, never
            // resets.
            hitcounters[key] = 0;
            bkhitcounters[key] = 0;
        }

        public void clearHitcounters()
        {
            foreach (String key in this.defkeys)
            {
                hitcounters[key] = 0;
                bkhitcounters[key] = 0;
            }
        }

        /// <summary>
        /// Returns the list itself, so a caller that changes it alters which keys clearHitcounters
        /// resets.
        /// </summary>
        public List<String> DefKeys
        {
            get { return defkeys; }
        }
    }
}
