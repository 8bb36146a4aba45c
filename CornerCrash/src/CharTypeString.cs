/*
 * Singleton, created on first call, that holds character-type names in a fixed order where a
 * name's position is its index. getIndex finds it with a case-sensitive linear search and throws
 * CornerCrashException for an unknown name. CharacterFactory compares these positions with
 * characterType values, so the order must stay in step with that enum.
 */
using CornerCrash;

namespace CornerCrash
{
  class CharTypeString
  {
    public static CharTypeString instance;
		string[] charTypeStrings = {"VOID",
																		"Player",
																		"Onyanoko",
																		"Onyanoko2",
																		"Yandere",
																		"Uho",
																		"Kaisyain",
																		"Police",
																		"BaseTypeEnd",};
    private CharTypeString()
    {
    }
    public static CharTypeString getinstance()
    {
      if (instance != null){
        return instance;
      }
      instance = new CharTypeString();
      return instance;
    }
    
    public int getIndex(string key)
    {
      for (int i = 0; i < this.Length; i++)
      {
        if( this[i] == key )
        {
          return i;
        }
      }
      throw new CornerCrashException( this, 
                              		     System.Reflection.MethodInfo.GetCurrentMethod(),
                              		     "キー" + key + "は定義されていません。");
    }
    
    public int Length
    {
      get { return charTypeStrings.Length;  }
    }
    
    public string this[int i]
    {
      get { return charTypeStrings[i]; }
    }
  }
}
