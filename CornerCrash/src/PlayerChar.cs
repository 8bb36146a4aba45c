/*
 * Drives the player character: each Control call, in MAIN state with the form active, reads the
 * keys, steps by mx and my in every pressed direction the map and stamina allow, and picks a
 * walking frame. Stamina recovers on a fixed timer and is spent per successful step, more when
 * dashing.
 */
using Belvedex.Draw;
using Belvedex.System;
using Belvedex.Collection;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Math;

namespace CornerCrash
{
    class PlayerChar : Character
    {
		private enum StaminaConsumption
		{
			DEFAULT = 1,
			DASH = 3,
		}
		private enum StaminaRecovery
		{
			DEFAULT = 180,
		}
		private const int recoverytime = 150;	// 回復の間隔
		private const int staminaMax = 1800;	// スタミナの最大値
		private long gamepoint;				// ゲームポイント
		private int stamina;				// スタミナ
		private int recoverywait;			// スタミナ回復設定用のウェイト
		private Key1 key;					// アクセス手段のキー
		private GlTexture[] textureList;	// プレイヤーキャラクターのテクスチャリスト

		public PlayerChar(Screen2DGl pscreen, BGMap pMap) : base(pscreen, pMap)
		{
			// The base constructor has already run LoadSprite and set the step to 8; it is
			// overridden here, and Control resets it to 4 or 8 on each call.
			mx = 6;
			my = 6;
			gamepoint = 1000;
			sprite.enable = true;
			key = new Key1();
			key.AddKey(7, 0, (int)KeyCode.Z);
            // Stamina starts at 180 here and is filled to staminaMax only by Init.
            stamina = 180;
			recoverywait = 0;
		}

		public void Init(BGMap pMap)
		{
			bgmap = pMap;
			stamina = staminaMax;
		}
        // スプライト読み込み
		public override void LoadSprite()
        {
			textureList = PlayerTexture.getInstance().TextureList;
			// The first frame is the front-facing centre texture, also recorded in beforeDirection
			// as the starting direction.
			sprite = new BaseSprite(screen, textureList[(int)PlayerTexture.TEXTURE.FRONTFACE2CENTER]);
			beforeDirection = (int)PlayerTexture.TEXTURE.FRONTFACE2CENTER;
        }
        // 操作系というよりは移動系?
        public override void Control()
        {
			if (GameState.getInstance().State != GameState.Mode.MAIN) {
				return;
			}
	        key.Update();
			// Recovery runs before the focus check, so stamina refills while the window is
			// inactive: 180 every 150 calls, capped at 1800.
			recoverywait++;
			if (recoverywait >= recoverytime) {
				stamina += (int)StaminaRecovery.DEFAULT;
				if (stamina > staminaMax) {
					stamina = staminaMax;
				}
				recoverywait = 0;
			}
			int staminaconsum = 0;
			if (FormInfo.getInstance().IsActive == false) {
				// フォームにフォーカスが当たっていない状態
				return;
			}
			// Key 7, registered with KeyCode.Z in the constructor, dashes: step 8, frame interval
			// 16 and cost 3 per step, against step 4, interval 32 and cost 1 walking. Since
			// decAnimInterval spends 8 or 4 per move, frames change every 2 moves dashing and
			// every 8 walking.
			if (key.IsPress(7)) {
				// ダッシュキーが押されている状態は移動スピードは２倍 (基本1chipにmove設定すると位置が異常動作してしまう為)
				mx = 8;
				my = 8;
				animintervalmax = animintervalbase/2;
				staminaconsum = (int)StaminaConsumption.DASH;
			}
			else {
				mx = 4;
				my = 4;
				animintervalmax = animintervalbase;
				staminaconsum = (int)StaminaConsumption.DEFAULT;
			}
			// At zero or below the player cannot move, but the speed settings above are still
			// updated.
			if (stamina <= 0) {
				// スタミナがマイナスだったら回復しかできない
				return;
			}
			
	        // Each direction is checked on its own, so two pressed keys give a diagonal move that
	        // costs stamina for each step taken.
	        if (key.IsPress(1))	//上向きの処理
	        {
				decAnimInterval();
				MoveToTop(staminaconsum);
	        }
	        if (key.IsPress(2))	//下向きの処理
	        {
				decAnimInterval();
				MoveToBottom(staminaconsum);
	        }

	        if (key.IsPress(3))	//左向きの処理
	        {
				decAnimInterval();
				MoveToLeft(staminaconsum);
	        }
	        if(key.IsPress(4))	//右向きの処理
	        {
				decAnimInterval();
				MoveToRight(staminaconsum);
	        }
        }

		/// <summary>
		/// 今来た方向から今向かう方向に変更があったか？
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		private bool IsChangeDirection(PlayerTexture.TEXTURE now)
		{
			return PlayerTexture.IsChangeDirection(now, beforeDirection);
		}
        
        private void MoveToTop(int decstamina)
        {
			// A new frame is set when the interval has run out or the direction changed;
			// backmvstate alternates the left-foot and right-foot frames, and beforeDirection
			// records the frame for the next direction check.
			if (animinterval <= 0 || IsChangeDirection(PlayerTexture.TEXTURE.TOP)) {
				if (backmvstate == BackMoveSt.MoveR) {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.BACKFACE2LEFT_LEFTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.BACKFACE2LEFT_LEFTFOOT;
					backmvstate = BackMoveSt.MoveL;
				}
				else {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.BACKFACE2RIGHT_RIGHTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.BACKFACE2RIGHT_RIGHTFOOT;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			// The facing is updated even when the step below is refused.
			nowdirect = NowDirection.TOP;
	        if (!IsYMove(false)) {
				return;
	        }
			// Stamina is spent only when the step is allowed.
			stamina -= decstamina;
		    y -= my;
        }

        private void MoveToBottom(int decstamina)
        {
	        if (animinterval <= 0 || IsChangeDirection(PlayerTexture.TEXTURE.BOTTOM)) {
				if (backmvstate == BackMoveSt.MoveR) {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.FRONTFACE2LEFT_LEFTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.FRONTFACE2LEFT_LEFTFOOT;
					backmvstate = BackMoveSt.MoveL;
				}
				else {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.FRONTFACE2RIGHT_RIGHTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.FRONTFACE2RIGHT_RIGHTFOOT;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
	        }
			nowdirect = NowDirection.BOTTOM;
	        if (!IsYMove(true)) {
				return;
	        }
			stamina -= decstamina;
		    y += my;				// 下向きへ移動
        }

        private void MoveToLeft(int decstamina)
        {
			if (animinterval <= 0 || IsChangeDirection(PlayerTexture.TEXTURE.LEFT)) {
				if (backmvstate == BackMoveSt.MoveR) {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.LEFTFACE2LEFT_LEFTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.LEFTFACE2LEFT_LEFTFOOT;
					backmvstate = BackMoveSt.MoveL;
				}
				else {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.LEFTFACE2RIGHT_RIGHTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.LEFTFACE2RIGHT_RIGHTFOOT;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			nowdirect = NowDirection.LEFT;
	        if (!IsXMove(false)) {
				return;
	        }
			stamina -= decstamina;
		    x-= mx;
        }

        private void MoveToRight(int decstamina)
        {
			if (animinterval <= 0 || IsChangeDirection(PlayerTexture.TEXTURE.RIGHT)) {
				if (backmvstate == BackMoveSt.MoveR) {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.RIGHTFACE2LEFT_LEFTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.RIGHTFACE2LEFT_LEFTFOOT;
					backmvstate = BackMoveSt.MoveL;
				}
				else {
					sprite.setTexture(textureList[(int)PlayerTexture.TEXTURE.RIGHTFACE2RIGHT_RIGHTFOOT]);
					beforeDirection = (int)PlayerTexture.TEXTURE.RIGHTFACE2RIGHT_RIGHTFOOT;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			nowdirect = NowDirection.RIGHT;
	        if (!IsXMove(true)) {
				return;
	        }
			stamina -= decstamina;
		    x += mx;
        }

		public override void addGamePoint(int point)
		{
			gamepoint += point;
		}

		public override void negGamePoint(int point)
		{
			gamepoint -= point;
		}
		
		#region getter & setter
		public long GamePoint
		{
			get { return gamepoint; }
		}

		public void setStartPosition(int[][] pMap)
		{
			// Scans row by row for the first cell equal to 1 and places the player on that chip's
			// top-left pixel; with no such cell the position is unchanged. Example: a 1 at row 2,
			// column 3 gives x = 3 × MAPCHIP_WIDTH and y = 2 × MAPCHIP_HEIGHT.
			for (int i = 0; i < pMap.Length; i++) {
				for (int j = 0; j < pMap[0].Length; j++) {
					if (pMap[i][j] == 1) {
						x = BGMap.MAPCHIP_WIDTH * j;
						y = BGMap.MAPCHIP_HEIGHT * i;
						return;
					}
				}
			}
		}
		#endregion

		
		protected override bool IsYMove(bool isadd)
		{
			// No stamina blocks every move before the tile test is made.
			if (stamina <= 0) {
				return false;
			}
			if (base.IsYMove(isadd) == false) {
				return false;
			}
			return true;
		}

		protected override bool IsXMove(bool isadd)
		{
			if (stamina <= 0) {
				return false;
			}
			if (base.IsXMove(isadd) == false) {
				return false;
			}
			return true;
		}


		public override bool chkIsinBoxAreaNextPos(int chkx, int chky)
		{
			for (int i = 0; i < characters.Count; i++) {
				if (characters[i] == this) {
					continue; 
				}
				// Only characters whose type is Kaisyain count as blocking for the player.
				if (characters[i].CharType == CornerCrashDefine.characterType.Kaisyain) {
					if (characters[i].chkIsinBoxArea(chkx, chky, sprite.width, sprite.height)) {
						return true; 
					}
				}
			}
			return false;
		}

		public override CornerCrashDefine.characterType CharType
		{
			get {
				return CornerCrashDefine.characterType.Player;
			}
		}

	}
}
