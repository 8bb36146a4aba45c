/*
 * Computer-controlled police character that wanders at random, speeds up to chase the player once
 * it sees the player ahead, and fires a hit event when it touches the player. Each Control call
 * picks a direction, updates the chase timer and speed, moves with a two-frame walk animation, and
 * then checks for contact. Contact events come from HitEvtDefTbl and fall back to
 * GameEventMng.PoliceHitEventExec, and a cooldown keeps one touch from firing on consecutive
 * calls. Textures are shared through the PoliceTexture singleton, and beforeDirection holds the
 * index of the texture last shown.
 */
using System;
using System.Collections.Generic;

using Belvedex;
using Belvedex.Draw;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Ytl;

namespace CornerCrash
{
	internal class Police : ComCharacter
	{
		private enum noHitTime 
		{
			DEFAULT = 30
		};

		private enum speedMode 
		{
			DEFAULT,
			CHASE
		};

		private enum xySwitch 
		{
			x,
			y
		};

		protected const int ChaseTimeMax = 150;
		protected const int stopIntervalMax = 3;

		protected int noHitTimeCnt;	//ヒット後に再び、ターゲットをヒットするまでの間隔
		/// <summary>
		/// Number of chase-speed calls left; 0 means the police is wandering.
		/// </summary>
		protected int ChaseTime;
		protected int spmodex;
		protected int spmodey;

		/// <summary>
		/// Pixels per move, indexed by speedMode: 3 when wandering and 8 when chasing.
		/// </summary>
		protected int[] speed = new int[2] { 3,8 };
		
		public Police(Screen2DGl pscreen, BGMap pMap) :
			base(pscreen, pMap)
		{
			// setSpeedMode overwrites these values on the first Control call.
			mx = 6;
			my = 6;
			ChaseTime = 0;
		}

		//==================================================
		//== Proc系
		//==================================================
		//==================================================
		//スプライトデータのロード
		//==================================================
		public override void LoadSprite()
		{
			textureList = PoliceTexture.getInstance().TextureList;
			sprite = new BaseSprite(screen, textureList[(int)PoliceTexture.TEXTURE.BOTTOM]);
			beforeDirection = (int)PoliceTexture.TEXTURE.BOTTOM;
     	}

		//==================================================
		//プレイヤーの制御処理
		//==================================================
		public override void Control()
		{
			if (player == null){
				//playerの初期化、このキャラクタがnewされたタイミングでPlayerのnewがされていないため、こちらで初期化する
				foreach(Character p in characters){
					if (p.CharType == CornerCrashDefine.characterType.Player){
						player = p;
						break;
					}
				}
			}

			// For values 0 to 29, only 0 to 3 reach the base direction mapping, so about 26 calls
			// in 30 keep the current heading.
			int	move = movernd.Next();
			move %= 30;
			NowDirection cdirect = ConvDirection(move);
			// Seeing the player ahead starts a chase of ChaseTimeMax frames.
			int distance = MonitoringPlayer(nowdirect);
			// Only a non-negative gap starts a chase, and only when no chase is running, so a
			// sighting mid-chase does not extend it. The timer is set to 150 and decremented at
			// once, so chase speed lasts 149 calls.
			if (distance >= 0 && ChaseTime <= 0){
				ChaseTime = ChaseTimeMax;
			}
			if (ChaseTime > 0){
				ChaseTime--;
			}
			setSpeedMode();
			// Every moving case counts the animation interval down before moving; standing still
			// resets the pose instead.
			switch(cdirect){
			case NowDirection.TOP:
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
			}
			// Contact is checked after the move, at the new position.
			chkHitChar();
			nowdirect = cdirect;
		}

		protected override NowDirection ConvDirection(int move)
		{
			if (move > 3){
				return nowdirect;
			}
			return base.ConvDirection(move);

		}

		protected override bool IsXMove(bool isadd)
		{
			if (!base.IsXMove(isadd)){
				return false;
			}
			return true;
		}

		protected override bool IsYMove(bool isadd)
		{
			if (!base.IsYMove(isadd)){
				return false;
			}
			return true;
		}

		protected void setSpeedMode()
		{
			if (ChaseTime > 0){
				spmodex = (int)speedMode.CHASE;
				spmodey = (int)speedMode.CHASE;
			}
			else{
				spmodex = (int)speedMode.DEFAULT;
				spmodey = (int)speedMode.DEFAULT;
			}

			// Clamps the mode to the last speed index, so any mode beyond the array uses the last
			// entry.
			if (spmodex > speed.Length-1){
				spmodex = speed.Length-1;
			}

			if (spmodey > speed.Length-1){
				spmodey = speed.Length-1;
			}

			mx = speed[spmodex];
			my = speed[spmodey];
		}
	
		/// <summary>
		/// Returns the gap between near edges along the heading when the player is within half of
		/// visionw sideways, and -1 otherwise. For example, heading up at y 200 with the player at
		/// y 100 and 32 pixels tall gives 200 - 100 - 32 = 68. A player behind gives a negative
		/// value, which never starts a chase.
		/// </summary>
		protected override int MonitoringPlayer(NowDirection Direction)
		{
			switch(Direction){
			case NowDirection.TOP:				// 進行方向が上
				if (Math.Abs(this.x-player.x) < (visionw/2)){
					return y - player.y - player.sprite.height;
				}
				break;
			case NowDirection.BOTTOM:			//進行方向が下
				if (Math.Abs(this.x - player.x) < (visionw/2)){
					return -(y - player.y) - this.sprite.height;
				}
				break;
			case NowDirection.LEFT:				//進行方向が左
				if (Math.Abs(this.y - player.y) < (visionw / 2)){
					return  x - player.x - player.sprite.width;
				}
				break;
			case NowDirection.RIGHT:				//進行方向が右
				if (Math.Abs(this.y - player.y) < (visionw / 2)){
					return -(x - player.x) - this.sprite.width;
				}
				break;
			}
			return -1;

		}

		/// <summary>
		/// 自分の枠内に反応する物体がいるかどうかのチェック
		/// </summary>
		protected void chkHitChar()
		{
			List<Character> hitchars;

			chkIsinBoxAreaNextPos(x, y, out hitchars);
			noHitTimeCnt--;
			if (noHitTimeCnt < 0){
				noHitTimeCnt = 0;
			}

			foreach(Character ch in hitchars){
				switch(ch.CharType){
				case CornerCrashDefine.characterType.Player:
					// noHitTimeCnt gates repeat hits; it counts down by one each frame.
					if(this.noHitTimeCnt == 0){
						// The lookup uses the forward hit counter (back = false) and UniqCharType,
						// while the hit notice below uses CharType.
						String evtstr = HitEvtDefTbl.getInstance().EventSearch(UniqCharType, false);
						if (evtstr == null){
							GameEventMng.getInstance().PoliceHitEventExec();
						}
						else{
							GameEventMng.getInstance().EventExecRequest(evtstr);
						}
						GameEventMng.getInstance().charHitNotice(CharType);
						// After a hit, the next one can fire on the 30th following call, when the
						// decrement brings the count back to 0.
						noHitTimeCnt = (int)noHitTime.DEFAULT;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Collects every other character whose box overlaps a box of this sprite's size at (chkx,
		/// chky); hitchars always receives a list, which is empty if nothing overlaps.
		/// </summary>
		protected void chkIsinBoxAreaNextPos(int chkx, int chky, out List<Character> hitchars)
		{
			int i;

			hitchars = new List<Character>();
			for (i = 0; i < this.characters.Count; i++){
				if (characters[i] == this){
					continue;
				}
				if (characters[i].chkIsinBoxArea(chkx, chky, sprite.width, sprite.height)){
					hitchars.Add(characters[i]);
				}
			}
		}

		protected bool IsChangeDirection(PoliceTexture.TEXTURE now)
		{
			return PoliceTexture.IsChangeDirection(now, beforeDirection);
		}

		/// <summary>
		/// On a turn, or when animinterval runs out, the sprite flips between the two walk frames
		/// using backmvstate and records the chosen index for later turn checks. The frame still
		/// changes when IsYMove blocks the move itself.
		/// </summary>
		protected void MoveToTop()
		{
			if ((animinterval <= 0) || (IsChangeDirection(PoliceTexture.TEXTURE.TOP))){
				if (backmvstate == BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.TOP2]);
					beforeDirection = (int)PoliceTexture.TEXTURE.TOP2;
					backmvstate = BackMoveSt.MoveL;
				}
				else{
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.TOP1]);
					beforeDirection = (int)PoliceTexture.TEXTURE.TOP1;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			if (!IsYMove(false)){
				return;
			}

			y -= my;
		}

		protected void MoveToBottom()
		{
			if ((animinterval <= 0) || (IsChangeDirection(PoliceTexture.TEXTURE.BOTTOM))){
				if (backmvstate == BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.BOTTOM2]);
					beforeDirection = (int)PoliceTexture.TEXTURE.BOTTOM2;
					backmvstate = BackMoveSt.MoveL;
				}
				else{
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.BOTTOM1]);
					beforeDirection = (int)PoliceTexture.TEXTURE.BOTTOM1;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			if(!IsYMove(true)){
				return;
			}
			y += my;
		}

		protected void MoveToLeft()
		{
			if ((animinterval <= 0) || (IsChangeDirection(PoliceTexture.TEXTURE.LEFT))){
				if (backmvstate == BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.LEFT2]);
					beforeDirection = (int)PoliceTexture.TEXTURE.LEFT2;
					backmvstate = BackMoveSt.MoveL;
				}
				else{
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.LEFT1]);
					beforeDirection = (int)PoliceTexture.TEXTURE.LEFT1;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			if(!IsXMove(false)){
				return;
			}
			x -= mx; 
		}

		protected void MoveToRight()
		{
			if ((animinterval <= 0) || (IsChangeDirection(PoliceTexture.TEXTURE.RIGHT))){
				if (backmvstate == BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.RIGHT2]);
					beforeDirection = (int)PoliceTexture.TEXTURE.RIGHT2;
					backmvstate = BackMoveSt.MoveL;
				}
				else{
					sprite.setTexture(textureList[(int)PoliceTexture.TEXTURE.RIGHT1]);
					beforeDirection = (int)PoliceTexture.TEXTURE.RIGHT1;
					backmvstate = BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			if (!IsXMove(true)){
				return;
			}
			x += mx; 
		}

		/// <summary>
		/// Maps either walk frame back to the standing frame of the same facing and shows it.
		/// NoMove makes the next move start on frame 1, since only MoveR selects frame 2.
		/// </summary>
		protected void MoveNothing()
		{
			backmvstate = BackMoveSt.NoMove;
			switch(beforeDirection){
			case (int)PoliceTexture.TEXTURE.TOP1:
				beforeDirection = (int)PoliceTexture.TEXTURE.TOP;
				break;
			case (int)PoliceTexture.TEXTURE.TOP2:
				beforeDirection = (int)PoliceTexture.TEXTURE.TOP;
				break;
			case (int)PoliceTexture.TEXTURE.RIGHT2:
				beforeDirection = (int)PoliceTexture.TEXTURE.RIGHT;
				break;
			case (int)PoliceTexture.TEXTURE.RIGHT1:
				beforeDirection = (int)PoliceTexture.TEXTURE.RIGHT;
				break;
			case (int)PoliceTexture.TEXTURE.LEFT1:
				beforeDirection = (int)PoliceTexture.TEXTURE.LEFT;
				break;
			case (int)PoliceTexture.TEXTURE.LEFT2:
				beforeDirection = (int)PoliceTexture.TEXTURE.LEFT;
				break;
			case (int)PoliceTexture.TEXTURE.BOTTOM2:
				beforeDirection = (int)PoliceTexture.TEXTURE.BOTTOM;
				break;
			case (int)PoliceTexture.TEXTURE.BOTTOM1:
				beforeDirection = (int)PoliceTexture.TEXTURE.BOTTOM;
				break;
			}
			sprite.setTexture(textureList[beforeDirection]);
		}

		//==================================================
		//== Prop系
		//==================================================
		public override CornerCrashDefine.characterType CharType
		{
			get
			{
				return CornerCrashDefine.characterType.Police;
			}
		}
	}
}
