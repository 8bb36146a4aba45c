/*
 * Provides the base for sprites that move over a BGMap, where x and y are map pixel coordinates
 * and mx and my the step per move. IsXMove and IsYMove test the tiles ahead for BLOCK before a
 * subclass changes the position. Overlap tests compare bounding boxes in map coordinates or at the
 * sprite's draw position, and chkIsinBoxAreaNextPos runs one against every other entry of the
 * shared characters list. TurnDirection is built in each constructor and rebuilt before every
 * corner test, and CharacterTexture holds a texture array for subclasses.
 */
using System;
using System.Collections.Generic;
using Belvedex.Draw;
using Belvedex.System;
using Belvedex.Collection;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Math;

namespace CornerCrash
{
	public class CharacterTexture
	{
		protected GlTexture[] textureList;

		// コンストラクタ
		protected CharacterTexture()
		{
		}

		// 今来た方向から今向かう方向に変更があったか？
		protected bool IsChangeDirection(int now, int past)
		{
			// Direction indices run in groups of three: now/3 and past/3 compare the group, so 4
			// and 5 (both group 1) are no change while 2 and 3 (groups 0 and 1) are. Values of 12
			// or more throw.
			if (now >= 12 || past >= 12) {
				throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "方向の指定が不正です。 : now="+now+",past="+past);
			}
			if (now / 3 != past / 3) {
				return true;
			}
			else {
				return false;
			}
		}
		public GlTexture[] TextureList
		{
			get { return textureList; }
		}
	}

    class Character : IDisposable
    {
		public enum NowDirection
		{
			VOID = 0,
			TOP = 1,
			BOTTOM = 2,
			LEFT = 3,
			RIGHT = 4,
			NOTHING = 5,
		}

		protected const int animintervalbase = 32;	// キャラクターアニメーションの基本間隔
		protected const string icondir = "charimg/icon";
		/// <summary>
		/// Indexed by the integer value of BGMap.Direct in NextMapDirect, so Direct values 0 to 4
		/// map to VOID, TOP, BOTTOM, LEFT and RIGHT.
		/// </summary>
		protected NowDirection[] NextDirectTbl = { NowDirection.VOID, NowDirection.TOP, NowDirection.BOTTOM, NowDirection.LEFT, NowDirection.RIGHT };
		protected enum BackMoveSt
		{
			NoMove = 0,
			MoveR = 1,
			MoveL = 2,
		}

		protected BackMoveSt backmvstate;
		protected bool isvalid;
		protected int beforeDirection;
        protected GlTexture texture;	// テクスチャ
        protected Screen2DGl screen;	// スクリーン
        public BaseSprite sprite;		// スプライト
        protected BGMap bgmap;
		protected List<Character> characters;	// キャラクターのリスト
		protected int mx, my; //スプライト移動量
        public int x, y;                    // マップ上の座標のつもり
		protected NowDirection nowdirect;	// 現在向いている方向
		protected TurnDirection turndirect;
        public bool enable;					// 有効かどうか
		protected int animinterval;			// アニメの間隔
		protected int animintervalmax;		// アニメの間隔

		// コンストラクタ
        public Character()
        {
	
        }

		public Character(Screen2DGl pscreen, BGMap pMap)
        {
	        isvalid = true;
	        screen = pscreen;
	        bgmap=pMap;
	        x = 0;	// マップ上の座標
	        y = 0;
			mx = 8;
			my = 8;
			// LoadSprite is virtual, so a subclass override runs here before the subclass
			// constructor body, and sprite already exists when that body runs.
			LoadSprite();
			turndirect = new TurnDirection();
			turndirect.setupTable(this, bgmap);
	        enable   = true;			// デフォルトはtrue?
			animintervalmax = animintervalbase;
			animinterval = animintervalmax;
        }
		
		public Character(Screen2DGl pscreen, BGMap pMap, List<Character> pchars)
		{
			isvalid = true;
			screen = pscreen;
			bgmap = pMap;
			characters = pchars;
			x = 0;	// マップ上の座標
			y = 0;
			mx = 4;
			my = 4;
			LoadSprite();
			turndirect = new TurnDirection();
			turndirect.setupTable(this, bgmap);
			animinterval = animintervalmax;
		}
        // スプライト読み込み
        public virtual void LoadSprite()
        {
	        texture = new GlTexture();
	        sprite = new BaseSprite(screen, texture);
        }


        // 操作系というよりは移動系?
        public virtual void Control()
        {
        }
		
		/// <summary>
		///  キャラクター位置の外部指定
		/// </summary>
		/// <param name="sx">マップ座標　汎用性のため</param>
		/// <param name="sy"></param>
        public virtual void setMapPosition(int sx, int sy)
        {
 
        }

		/// <summary>
		/// キャラクターリストのセット
		/// </summary>
		/// <param name="chars"></param>
		public virtual void setCharacters(List<Character> pchars)
		{
			characters = pchars;
		}

        // うーん
        protected virtual bool IsXMove(bool isadd)
        {  // 4隅で判定
			int chkx = 0;
			int mapx = 0;
			if (isadd == false) {
				// マイナス方向
				chkx = x - mx;
				if (chkx < 0) {
					return false;
				}
				mapx = chkx / BGMap.MAPCHIP_WIDTH;
			}
			else {
				// プラス方向
				chkx = x + sprite.width + mx;
				if (chkx / BGMap.MAPCHIP_WIDTH >= bgmap.Map[0].Length) {
					return false;
				}
				mapx = chkx / BGMap.MAPCHIP_WIDTH;
			}
			// Only the lower half of the sprite is tested, the chip rows from y + height/2 to y +
			// height. Example with 32-pixel chips, y = 40 and height 32: rows 56/32 = 1 to 72/32 =
			// 2.
			int chky1 = (y + sprite.height) / BGMap.MAPCHIP_HEIGHT;
			int chky2 = (y + sprite.height / 2) / BGMap.MAPCHIP_HEIGHT;
			for (int i = chky2; i <= chky1; i++) {
				if (bgmap.BGTypes[bgmap.Map[i][mapx]] == BGMap.BGType.BLOCK) {
					return false;
				}
			}
			return true;
        }


        // うーん
        protected virtual bool IsYMove(bool isadd)
        {   // 4隅で判定
			int chky = 0;
			int mapy = 0;
			if (isadd == false) {
				// マイナス方向
				chky = y - my;
				if (chky < 0) {
					return false;
				}
				mapy = chky / BGMap.MAPCHIP_HEIGHT;
			}
			else {
				// プラス方向
				chky = y + sprite.height + my;
				if (chky / BGMap.MAPCHIP_HEIGHT >= bgmap.Map.Length) {
					return false;
				}

				mapy = chky / BGMap.MAPCHIP_HEIGHT;
			}
			chky += sprite.height / 2;
			// Every column the sprite spans, from x to x + width, is tested in the target row.
			int chkx1 = (x + sprite.width) / BGMap.MAPCHIP_WIDTH;
			int chkx2 = x / BGMap.MAPCHIP_WIDTH;
			for (int i = chkx2; i <= chkx1; i++) {
				if (bgmap.BGTypes[bgmap.Map[mapy][i]] == BGMap.BGType.BLOCK) {
					return false;
				}
			}
			return true;
        }

		#region 描画位置関連
		
		// 引数の位置が非キャラクターの左上か右上にあるか？
		public bool chkIsinBoxArea(int sx, int sy, int w, int h)
		{
			// 残念な判定式
			if ((x >= sx && x <= sx + w || x+sprite.width >= sx && x+sprite.width <= sx+w) &&
				(y >= sy && y<=sy+h || y+sprite.height >= sy && y+sprite.height <= sy+h)) {
				// Reached when either vertical edge of this box (x or x + width) lies within
				// sx..sx+w and either horizontal edge lies within sy..sy+h; for example x = 10 and
				// width 16 against sx = 20 and w = 16 puts the right edge 26 inside 20..36.
				return true;
			}
			
			return false;
		}

		// 引数の位置が非キャラクターの左上か右上にあるか？-- ドローポジションを見る場合
		public bool chkIsinRealBoxArea(int sx, int sy, int w, int h)
		{
			// 残念な判定式
			if ((sprite.x >= sx && sprite.x <= sx + w || sprite.x + sprite.width >= sx && sprite.x + sprite.width <= sx + w) &&
				(sprite.y >= sy && sprite.y <= sy + h || sprite.y + sprite.height >= sy && sprite.y + sprite.height <= sy + h)) {
				// Same test as chkIsinBoxArea, but with sprite.x and sprite.y, the draw position,
				// in place of map x and y.
				return true;
			}

			return false;
		}

		public virtual bool chkIsinBoxAreaNextPos(int chkx, int chky)
		{
			// characters must have been set by the list constructor or setCharacters; this
			// character is skipped, and each other one is asked whether its edges fall in a box of
			// this sprite's size placed at chkx, chky.
			for (int i = 0; i < characters.Count; i++) {
				if (characters[i] == this) {
					continue;
				}
				if (characters[i].chkIsinBoxArea(chkx, chky, sprite.width, sprite.height)) {
					return true;
				}
			}
			return false;
		}

		#region 曲がり角関連
		/// <summary>
		///  キャラクター中心に対して8方位に中心からゲスト半径より若干大きい「曲がれる」サークルを配置して
		///   何か引っかかるかを判定します。
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsCorner()
		{
			// The table is rebuilt from the current position before each test.
			turndirect.setupTable(this, bgmap);
			return turndirect.IsCorner();
		}
		#endregion

		protected NowDirection getBackDirection(NowDirection direct)
		{
			switch (direct) {
				case NowDirection.TOP:		return NowDirection.BOTTOM;
				case NowDirection.BOTTOM:	return NowDirection.TOP;
				case NowDirection.LEFT:		return NowDirection.RIGHT;
				case NowDirection.RIGHT:	return NowDirection.LEFT;
				// Any direction other than the four moves, such as VOID or NOTHING, has no
				// opposite and gives VOID.
				default:
					return NowDirection.VOID;
			}
		}
		#endregion

		#region getter & setter
		public bool IsValid
		{
			get { return isvalid; }
		}
		/// <summary>
		///  継承クラスにタイプ定義法要となります
		/// </summary>
		public virtual CornerCrashDefine.characterType CharType
		{
			// Subclasses override this; UniqCharType falls back to it unless also overridden.
			get { return CornerCrashDefine.characterType.VOID; }
		}
		public virtual CornerCrashDefine.characterType UniqCharType
		{
			get { return CharType; }
		}

		public NowDirection NowDirect
		{
			get {
				return nowdirect;
			}
		}

		/// <summary>
		///  現在キャラが居るマップタイルのタイプを返します
		/// </summary>
		public virtual BGMap.BGType CurPosOfBGType
		{
			get {
				// A sprite spanning two chips in either axis reports OVERLAP in place of a tile
				// type; with 32-pixel chips, x = 30 and width 16 give columns 0 and 1.
				if (x / BGMap.MAPCHIP_WIDTH != (x + sprite.width) / BGMap.MAPCHIP_WIDTH) {
					return BGMap.BGType.OVERLAP;
				}
				if (y / BGMap.MAPCHIP_HEIGHT != (y + sprite.height) / BGMap.MAPCHIP_HEIGHT) {
					return BGMap.BGType.OVERLAP;
				}
				return bgmap.BGTypes[bgmap.Map[y / BGMap.MAPCHIP_HEIGHT][x / BGMap.MAPCHIP_WIDTH]];
			}
		}
		/// <summary>
		/// マップタイルから指定される「次に進む方向」を返す
		/// </summary>
		/// <returns></returns>
		protected NowDirection NextMapDirect
		{
			get {
				if (x / BGMap.MAPCHIP_WIDTH != (x + sprite.width) / BGMap.MAPCHIP_WIDTH) {
					return NowDirection.VOID;
				}
				if (y / BGMap.MAPCHIP_HEIGHT != (y + sprite.height) / BGMap.MAPCHIP_HEIGHT) {
					return NowDirection.VOID;
				}
				BGMap.Direct dir = bgmap.getBGDirects(bgmap.DirectMap[y / BGMap.MAPCHIP_HEIGHT][x / BGMap.MAPCHIP_WIDTH]);
				return NextDirectTbl[(int)dir];
			}
		}

		public virtual void addGamePoint(int point)
		{
 
		}

		public virtual void negGamePoint(int point)
		{
 
		}
		
		public virtual void drawIcon()
		{
 
		}

		public virtual void HitofCharNotice(Character charp)
		{
 
		}

		/// <summary>
		///  アニメーションインターバルをチッピング数で引いた値にする（同じに動くと分かりにくいよって事で。。。）
		/// </summary>
		protected void decAnimInterval()
		{
			// Each move spends the average of mx and my: with mx = my = 8, that is 8 per call.
			animinterval -= (mx + my) / 2;
		}
		#endregion

		#region IDisposable メンバ

		public virtual void Dispose()
		{
			if (texture != null) {
				texture = null;
			}
		}

		#endregion
	}
}
