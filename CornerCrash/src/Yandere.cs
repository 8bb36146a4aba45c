/*
 * Controls one character that wanders the map. Once it sees the player close ahead, it takes its
 * direction from ChasePlayer at a higher speed for a fixed number of calls. On each Control call
 * it finds the player if needed and picks a random direction that usually keeps the current one.
 * It then looks ahead for the player, starts or continues a chase, sets the speed, and either
 * moves with a two-frame walk animation or stands still. Finally it checks the other characters
 * against its own box; player contact shows a blood effect, requests a hit event and adds to the
 * hit count, and this repeats on every call while the two overlap.
 */
using System;
using System.Collections.Generic;
using Belvedex.Draw;
using Belvedex.Ytl;

namespace CornerCrash
{
	class Yandere:OnyanokoBase
	{
        /// <summary>
        /// The values index speed: DEFAULT picks speed[0] and CHASE picks speed[1].
        /// </summary>
        private enum speedMode:int{
            DEFAULT=0,      // 標準
            CHASE,          // 追跡

        }

        /// <summary>
        /// Length of one chase, counted in Control calls.
        /// </summary>
        private const int ChaseTimeMax = 150;       // プレイヤーを追う最大時間
        private enum xySwitch {         // xy軸切り替え
            x=0,
            y,
        }

        protected const int stopIntervalMax = 3;       // プレイヤーを認識下時に、動かない頻度
        /// <summary>
        /// Counts down once per Control call; while it is above 0, the direction comes from
        /// ChasePlayer.
        /// </summary>
        private int ChaseTime;                          // プレイヤーを追う残り時間
 		private int spmodex;			// x軸移動速度切り替え
		private int spmodey;			// y軸移動速度切り替え
		

        /// <summary>
        /// setSpeedMode copies these values into mx and my: 3 while wandering, 8 while chasing.
        /// </summary>
        protected int[] speed = { 3, 8 };

		/// <summary>
        /// 誰かさんのコンストラクタ
        /// </summary>
        public Yandere(Screen2DGl pscreen, BGMap pMap):base(pscreen, pMap)
        {
            // These starting values hold only until the first Control call, because setSpeedMode
            // overwrites mx and my before every move.
            mx = 6;                     // ｘ軸移動速度
            my = 6;                     // ｙ軸移動速度

            ChaseTime = 0;
        } // Yandere()


        /// <summary>
        /// プレイヤーを認識した方向を返す
        /// </summary>
        /// <param name="Direction">
        /// 向いている方向
        /// </param>
        /// <returns>プレイヤーを認識した方向
        /// -1：認識できず
        /// </returns>
        protected override int MonitoringPlayer(NowDirection Direction)
        {
            // Looks only in the given direction and returns the gap from this character's leading
            // edge to the player's near edge, or -1 when the player is not within half of visionw
            // across that line.
            switch (Direction)
            {
                case NowDirection.TOP:
                    // 進行方向のｘ相関チェック
                    if (Math.Abs(x - player.x) < visionw/2)
                    {
                        // For example, y 200, player.y 100 and player height 32 give 68, a gap
                        // that Control accepts; a player below gives a negative value, which
                        // Control ignores.
                        return y - player.y - player.sprite.height;
                    }
                    break;
                case NowDirection.BOTTOM:
                    // 進行方向のｘ相関チェック
                    if (Math.Abs(x - player.x) < visionw/2)
                    {
                        return -(y - player.y) - sprite.height;
                    }
                    break;
                case NowDirection.LEFT:
                    // 進行方向のｙ相関チェック
                    if (Math.Abs(y - player.y) < visionw/2)
                    {
                        return x - player.x - player.sprite.width;
                    }
                    break;
                case NowDirection.RIGHT:
                    // 進行方向のｙ相関チェック
                    if (Math.Abs(y - player.y) < visionw/2)
                    {
                        return -(x - player.x) - sprite.width;
                    }
                    break;
            }
            // Also returned for any direction other than the four listed.
            return -1;

        } // MonitoringPlayer()




        private void chkHitChar()
        {
            List<Character> hitchars;

            // 当たり判定
            chkIsinBoxAreaNextPos(x,y,out hitchars);
			string key;

            // Only contact with the player counts; hits on other characters are ignored.
            foreach (Character ch in hitchars)
            {
                if (ch.CharType == CornerCrashDefine.characterType.Player)    // プレイヤー当たり判定あり
                {												    // プレイヤータイプの場合
					// A defined event for this type wins; when the table has none, YandereEvtKey
					// is used.
					key = HitEvtDefTbl.getInstance().EventSearch(UniqCharType,false);

					EffectLayer.getInstance().ExecRequest( Effect.EffectType.BLOOD );

					if( key == null ){
                    	GameEventMng.getInstance().EventExecRequest(YandereEvtKey);
					}else{
                    	GameEventMng.getInstance().EventExecRequest(key);
					}
                    // ゲームイベント通知：ヒット
                    GameEventMng.getInstance().charHitNotice(UniqCharType);
                }
            }// foreach (Character ch in hitchars)
        } // chkHitChar()


        /// <summary>
        /// 指定の座標範囲、四角にあるキャラクタリストの取得
        /// </summary>
        /// <param name="chkx"></param>
        /// <param name="chky"></param>
        /// <param name="hitchars"></param>
        private void chkIsinBoxAreaNextPos(int chkx, int chky, out List<Character> hitchars)
        {
            hitchars = new List<Character>();

            // Uses this character's position and sprite size as the box, and skips itself by
            // reference.
            for (int i = 0; i < characters.Count; i++)
            {
                // 自分自身はチェック除外
                if (characters[i] == this)
                {
                    continue;
                }

                // 指定の四角や範囲内かチェック
                if (characters[i].chkIsinBoxArea(chkx, chky, sprite.width, sprite.height) == true)
                {
                    hitchars.Add(characters[i]);
                }
            } // for (int i = 0; i < characters.Count; i++)

        } // chkIsinBoxAreaNextPos()

        /// <summary>
        /// 新しい方向計算
        /// </summary>
        /// <param name="move"></param>
        /// <returns></returns>
        override protected NowDirection ConvDirection(int move)
        {
            // 現在の方向を維持
            if (move > 3)
            {
                // rndnum is 0 to 29, so values 4 to 29 keep the current direction (26 calls in
                // 30), and only 0 to 3 go to ConvDirectionStatic.
                return nowdirect;
            }

            // 待機方向
            return ComCharacter.ConvDirectionStatic(move);
        } // ConvDirection

		/// <summary>
		/// Gives the same result as the base check; MoveToLeft and MoveToRight call it with isadd
		/// false and true before changing x.
		/// </summary>
		protected override bool IsXMove(bool isadd){
			if( base.IsXMove(isadd) == false ){
				return false;
			}

			return true;
		}

		/// <summary>
		/// Does the same for the y check, which MoveToTop calls with false and MoveToBottom with
		/// true.
		/// </summary>
		protected override bool IsYMove(bool isadd){
			if( base.IsYMove(isadd) == false ){
				return false;
			}

			return true;
		}

        public override void LoadSprite()
        {

            textureList = OnyanokoTexture.getInstance(ImageDir).TextureList;

            // Starts facing down, and beforeDirection matches so that MoveNothing can map it to a
            // standing frame.
            sprite = new BaseSprite(screen, textureList[(int)OnyanokoTexture.TEXTURE.BOTTOM]);
            
            beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM;

        } // LoadSprite()
		

        /// <summary>
        /// 操作
        /// </summary>
        public override void Control()
        {
			// The player is found once by its type in the shared list and then kept; if none is
			// listed, player stays null for this call.
			if( player == null ){
				
				
				foreach( Character ch in characters ){
					if( ch.CharType == CornerCrashDefine.characterType.Player ){
						player = ch;
						break;
					}
				}
			} // if( player == null )
            // 移動量計算
            int rndnum = movernd.Next();
            // Random.Next is never negative, so rndnum is in 0..29.
            rndnum %= 30;

            // 新しい方向計算
            NowDirection newdir = ConvDirection(rndnum);

            // Looks along nowdirect, the direction used in the previous call, not along newdir.
            int mtchplayer = MonitoringPlayer(nowdirect);
            
            // プレイヤーを認識した時
            if ((mtchplayer >= 0 ) && (mtchplayer < 80) && (ChaseTime <= 0))
            {
                // A chase starts only when none is running, so seeing the player again cannot
                // lengthen it; a gap from 0 up to 79 starts one.
                ChaseTime = ChaseTimeMax;   // プレイヤーを追いかける事を決定
            }

            // プレイヤー追跡
            if (ChaseTime > 0)
            {
                // The decrement comes before ChasePlayer, so a chase started at 150 gives 150
                // calls of ChasePlayer, the last of which leaves ChaseTime at 0.
                ChaseTime--;
                // 最後のマイナスは処理しない
                if (ChaseTime < 0)
                {
                    ChaseTime = 0;
                }

                newdir = ChasePlayer();
            }
		

			// Runs after ChaseTime is updated, so the last chase call already moves at the
			// wandering speed.
			setSpeedMode();

            // 新しい方向で移動
            switch (newdir)
            {
                case NowDirection.TOP:
					// The animation interval counts down only on move calls; standing still leaves
					// it unchanged.
					decAnimInterval();
                    MoveToTop();
                    break;
                case NowDirection.BOTTOM:
					decAnimInterval();
                    MoveToBottom();
                    break;
                case NowDirection.LEFT:
					decAnimInterval();
                    MoveToLeft();
                    break;
                case NowDirection.RIGHT:
					decAnimInterval();
                    MoveToRight();
                    break;
                default:
                    MoveNothing();
                    break;
            }// switch(newdir)
			
			
			// 当たり判定
			chkHitChar();


            // Saved for the next call's ConvDirection and MonitoringPlayer.
            nowdirect = newdir;

        } // Control()

		private void setSpeedMode(){
			
			// プレイヤー追跡時
			if( ChaseTime > 0 ){
				spmodex = (int)speedMode.CHASE;
				spmodey = (int)speedMode.CHASE;
				
			}else{
				// 標準
				spmodex = (int)speedMode.DEFAULT;
				spmodey = (int)speedMode.DEFAULT;
			} // if
			
			// 配列添え字上限チェック
			if( spmodex > (speed.Length - 1) ){
				// The clamp keeps the index valid if speed is shortened; with one entry, for
				// example, both modes use speed[0].
				spmodex = speed.Length - 1;
			}
			
			if( spmodey > (speed.Length - 1) ){
				spmodey = speed.Length - 1;
			}
			
			mx = speed[spmodex];
			my = speed[spmodey];
		}

        private void MoveToTop()
        {
            // The texture changes when the animation interval has run out or the facing changes.
            // backmvstate alternates between the 2 and 1 frames on each change, and after
            // MoveNothing has set NoMove, the 1 frame comes first.
            if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.TOP))
            {
                if (backmvstate == BackMoveSt.MoveR)
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.TOP2]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP2;
                    backmvstate = BackMoveSt.MoveL;
                }
                else
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.TOP1]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP1;
                    backmvstate = BackMoveSt.MoveR;
                }
                // animintervalmax sets how many move calls pass before the next frame swap.
                animinterval = animintervalmax;

            }

            // y軸
            if (IsYMove(false) == false){
				// When the base check refuses, the facing frame still updates but y stays where it
				// is.
				return;
			}

            y -= my;
        } // MoveToTop()

        private void MoveToBottom()
        {
            if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.BOTTOM))
            {
                if (backmvstate == BackMoveSt.MoveR)
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.BOTTOM2]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM2;
                    backmvstate = BackMoveSt.MoveL;
                }
                else
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.BOTTOM1]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM1;
                    backmvstate = BackMoveSt.MoveR;
                }
                animinterval = animintervalmax;

            }

            // y軸
            if (IsYMove(true) == false){
				return;
			}

			y += my;
        } // MoveToBottom()

        private void MoveToLeft()
        {
            if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.LEFT))
            {
                if (backmvstate == BackMoveSt.MoveR)
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.LEFT2]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT2;
                    backmvstate = BackMoveSt.MoveL;
                }
                else
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.LEFT1]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT1;
                    backmvstate = BackMoveSt.MoveR;
                }
                animinterval = animintervalmax;

            }

            // 横軸
            if (IsXMove(false) == false){
				return;
			}

			x -= mx;
        } // MoveToLeft()

        private void MoveToRight()
        {
            if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.RIGHT))
            {
                if (backmvstate == BackMoveSt.MoveR)
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.RIGHT2]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT2;
                    backmvstate = BackMoveSt.MoveL;
                }
                else
                {
                    sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.RIGHT1]);
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT1;
                    backmvstate = BackMoveSt.MoveR;
                }
                animinterval = animintervalmax;
            }

            // 横軸
            if (IsXMove(true) == false){
				return;
			}

			x += mx;


        } // MoveToRight()


        private void MoveNothing()
        {
            backmvstate = BackMoveSt.NoMove;
            
            // Maps walk frames to standing frames: 1 and 2 to 0, 4 and 5 to 3, 10 and 11 to 9, 7
            // and 8 to 6. Any other index is shown as it stands.
            switch (beforeDirection)
            {
                case (int)OnyanokoTexture.TEXTURE.TOP1:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP;
                    break;
                case (int)OnyanokoTexture.TEXTURE.TOP2:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP;
                    break;
                case (int)OnyanokoTexture.TEXTURE.RIGHT1:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT;
                    break;
                case (int)OnyanokoTexture.TEXTURE.RIGHT2:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT;
                    break;
                case (int)OnyanokoTexture.TEXTURE.LEFT1:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT;
                    break;
                case (int)OnyanokoTexture.TEXTURE.LEFT2:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT;
                    break;
                case (int)OnyanokoTexture.TEXTURE.BOTTOM1:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM;
                    break;
                case (int)OnyanokoTexture.TEXTURE.BOTTOM2:
                    beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM;
                    break;
            } // switch

            // Applied on every standing call, even when the frame is already a standing one.
            sprite.setTexture(textureList[beforeDirection]);


        } // MoveNothing()

		/// <summary>
		/// Folder passed to OnyanokoTexture.getInstance in LoadSprite.
		/// </summary>
		protected override string ImageDir
		{
			get{ return "charimg/yandere"; }
		}
		
		/// <summary>
		/// Fallback event id that chkHitChar uses when HitEvtDefTbl has no entry; it is virtual so
		/// a derived type can use another id.
		/// </summary>
		virtual protected string YandereEvtKey
		{
			get{ return "yandere"; }
		}

		/// <summary>
		/// Used both for the event lookup and for the hit counter notice in chkHitChar.
		/// </summary>
		override public CornerCrashDefine.characterType UniqCharType
		{
			get{ return CornerCrashDefine.characterType.Yandere; }
		}

	}// class	Yandere
}
