/*
 * Singleton, created on first call, that builds the concrete Character subclass for a character
 * type given either as a characterType value or as its name from CharTypeString. Both overloads
 * pass the same screen and map to the new character and throw CornerCrashException for any type
 * outside the seven listed.
 */
using CornerCrash;
using Belvedex.Draw;

namespace CornerCrash
{
  class CharacterFactory
  {
    private static CharacterFactory instance;
    
    private CharacterFactory()
    {
    }
    public static CharacterFactory getInstance()
    {
      if (instance != null){
        return instance;
      }
      instance = new CharacterFactory();
      return instance;
    }
    
    //キャラクタを作成するファクトリメソッド
    public Character GenerateChar(CornerCrashDefine.characterType type, Screen2DGl pscreen, BGMap pMap)
    {
      // Onyanoko yields the OnyanokoBase class itself; any value without a case here falls through
      // to the throw.
      switch(type)
      {
        case CornerCrashDefine.characterType.Player: return new PlayerChar(pscreen,pMap);
				case CornerCrashDefine.characterType.Kaisyain: return new Kaisyain(pscreen, pMap);
        case CornerCrashDefine.characterType.Onyanoko: return new OnyanokoBase(pscreen,pMap);
        case CornerCrashDefine.characterType.Onyanoko2: return new Onyanoko2(pscreen,pMap);
        case CornerCrashDefine.characterType.Yandere: return new Yandere(pscreen,pMap);
        case CornerCrashDefine.characterType.Uho: return new UhoGoodMan(pscreen,pMap);
        case CornerCrashDefine.characterType.Police: return new Police(pscreen,pMap);
      }
      throw new CornerCrashException( this, 
                              		     System.Reflection.MethodInfo.GetCurrentMethod(),
                              		     "未定義のキャラクタータイプが指定されました。");
    }
    
    /// <summary>
    /// The index is the position in CharTypeString. A name not in the list leaves index equal to
    /// Length and throws.
    /// </summary>
    public Character GenerateChar(string typestr, Screen2DGl pscreen, BGMap pMap)
    {
			CharTypeString chartypestr = CharTypeString.getinstance();
			int index = 0;
			
			// The comparison is string ==, so matching is exact and case-sensitive, and the loop
			// stops at the first match.
			for (index = 0; index < chartypestr.Length; index++) {
				if (chartypestr[index] == typestr) {
					break;
				}
			}
			// The position found must equal the numeric value of its characterType; e.g. "Player"
			// sits at position 1, so it builds a PlayerChar only while (int)characterType.Player
			// is 1.
			switch(index)
			{
				case (int)CornerCrashDefine.characterType.Player: return new PlayerChar(pscreen,pMap);
				case (int)CornerCrashDefine.characterType.Kaisyain: return new Kaisyain(pscreen, pMap);
				case (int)CornerCrashDefine.characterType.Onyanoko: return new OnyanokoBase(pscreen,pMap);
				case (int)CornerCrashDefine.characterType.Onyanoko2: return new Onyanoko2(pscreen,pMap);
				case (int)CornerCrashDefine.characterType.Yandere: return new Yandere(pscreen,pMap);
				case (int)CornerCrashDefine.characterType.Uho: return new UhoGoodMan(pscreen,pMap);
				case (int)CornerCrashDefine.characterType.Police: return new Police(pscreen,pMap);
			}
			throw new CornerCrashException( this, 
				System.Reflection.MethodInfo.GetCurrentMethod(),
				"未定義のキャラクタータイプが指定されました。");
    }
  }
}
