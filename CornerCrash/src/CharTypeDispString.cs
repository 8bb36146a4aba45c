/*
 * A lazily created singleton that maps character types to display strings by position. A key
 * string is looked up in CharTypeString and the label at the same index is returned, so both lists
 * must stay in the same order.
 */
using System.Reflection;
using Belvedex;

namespace CornerCrash
{
    class CharTypeDispString
    {
        public static CharTypeDispString instance;

        private string[] charTypeStrings = {"",
        "プレイヤー",
        "女の子１",
        "女の子２",
        "ヤンデレ",
        "うほっ",
        "おっさん",
        "警察官",
        "ここで終わり" };


        private CharTypeDispString()
        {
        }

        public static CharTypeDispString getinstance()
        {
            if (instance != null)
            {
                return instance;
            }

            instance = new CharTypeDispString();

            return instance;
        }

        public int Length
        {
            get
            {
                return this.charTypeStrings.Length;
            }
        }

        public string this[string key]
        {
            get
            {
                CharTypeString charTypeString = CharTypeString.getinstance();

                for (int i = 0; i < charTypeString.Length; i++)
                {
                    if (charTypeString[i] == key)
                    {
                        return this[i];
                    }
                }
                // Reached when no entry in CharTypeString equals the key, so an unknown type name
                // raises a CornerCrashException instead of returning null.
                throw new CornerCrashException(this, MethodInfo.GetCurrentMethod(), "キーの値が不正です。");
            }
        }

        public string this[int i]
        {
            get
            {
                // Index 0 holds an empty label, so position 0 displays as nothing.
                return this.charTypeStrings[i];
            }
        }
    }
}
