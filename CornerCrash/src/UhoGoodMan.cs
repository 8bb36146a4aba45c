/*
 * A computer-driven character that wanders at random, chases the player when it sees it close
 * ahead, and starts a hit event with point and time penalties on contact. Each Control call caches
 * the player, counts down any disabled period, and otherwise picks a direction, switches to
 * chasing for ChaseTimeMax steps when MonitoringPlayer reports a gap under 80, sets the speed,
 * moves with a walking animation and checks collisions. Touching an Onyanoko freezes it for 300
 * steps; a counted player hit starts a 300-step cooldown.
 */
using System;
using System.Collections.Generic;
using Belvedex.Draw;

namespace CornerCrash
{
	/// <summary>
	/// UhoGoodMan の概要の説明です。
	/// </summary>
	class UhoGoodMan : ComCharacter
	{
		/// <summary>
		/// Amount passed to LimitTimes.DecCurTime on each counted player hit.
		/// </summary>
		protected const int decTime = 5;	// ●食べると減る分
		private enum negPoint
		{
			/// <summary>
			/// Cast to int and passed to the player's negGamePoint on each counted hit.
			/// </summary>
			DEFAULT	= 1000,	// ●とあたったらマイナスするポイント
		};

		private enum DisableTime
		{
			MAX = 300,
		}

		private enum noHitTime
		{
			DEFAULT = 300,
		};
		private enum speedMode
		{
			DEFAULT=0,
			CHASE,
		};
		private enum xySwitch
		{
			x = 0,
			y,
		};

		/// <summary>
		/// Chase length in Control steps; a new chase starts only once this has run down to zero.
		/// </summary>
		private const int ChaseTimeMax = 150;

		/// <summary>
		/// Pixels per step, indexed by speedMode: 4 while wandering, 8 while chasing.
		/// </summary>
		protected int[] speed ={ 4, 8 };


		protected const int stopIntervalMax = 3;

		/// <summary>
		/// Remaining cooldown steps; a player contact counts only when this is 0.
		/// </summary>
		protected int		noHitTimeCnt;
		private int		ChaseTime;
		protected const int		fleeCntMax  = 50;

		/// <summary>
		/// Steps left while disabled; Control re-enables the character once it reaches 0.
		/// </summary>
		protected int disabletime;
		private int spmodex;
		private int spmodey;
		public UhoGoodMan(Screen2DGl pscreen,BGMap pMap) : base(pscreen,pMap)
		{
			mx = 4;
			my = 4;

			noHitTimeCnt = 0;
			disabletime = 0;
			ChaseTime = 0;

		}	

		
		public override void LoadSprite()
		{
			// Frames come from the shared UhoGoodManTexture set; beforeDirection records the shown
			// frame index, which IsChangeDirection and MoveNothing work from.
			textureList = UhoGoodManTexture.getInstance().TextureList;

			sprite = new BaseSprite( screen, textureList[(int)UhoGoodManTexture.TEXTURE.BOTTOM] );	// 仮の処理	
			
			beforeDirection = (int)UhoGoodManTexture.TEXTURE.BOTTOM;
		}

		public override void Control()
		{
			
			// Cached after the first search; the first character whose CharType is Player is used.
			if ( player == null )
			{
				foreach ( Character ch in characters)
				{
					if ( ch.CharType == CornerCrashDefine.characterType.Player )
					{
						player = ch;
						break;
					}
				}
			}
			// Once disabletime reaches 0 the character is re-enabled and acts in that same step;
			// after an Onyanoko contact sets it to 300, the next 300 steps only count it down.
			if( !(disabletime>0))
			{
				enable =true;
				disabletime = 0;
			}
			if( enable==false)
			{
				disabletime--;
			}
			else
			{
				// The remainder is 0 to 29; ConvDirection sends 0 to 3 to the base mapping and
				// keeps the current direction for the other 26 values.
				int rndnum=movernd.Next();
				rndnum %=30;
				Character.NowDirection	direction=ConvDirection(rndnum);
							
				int monitoringPlayerDistance;

				monitoringPlayerDistance=MonitoringPlayer(nowdirect) ;
				// Starts a chase only when the gap is 0 to 79 pixels and no chase is running, so
				// sightings during a chase do not extend it.
				if( monitoringPlayerDistance >=0 && monitoringPlayerDistance < 80 && ChaseTime <= 0 )
				{
					ChaseTime=ChaseTimeMax;

				}
				if( ChaseTime > 0 )
				{
					ChaseTime--;
					if( ChaseTime<0 )ChaseTime=0;

					// While a chase lasts, ChasePlayer's direction replaces the random one.
					direction=ChasePlayer();
				}

				setSpeedMode();

			
				
				switch( direction )
				{
					case	Character.NowDirection.TOP	:decAnimInterval();MoveToTop();break;
					case	Character.NowDirection.BOTTOM	:decAnimInterval();MoveToBottom();break;
					case	Character.NowDirection.LEFT	:decAnimInterval();MoveToLeft();break;
					case	Character.NowDirection.RIGHT	:decAnimInterval();MoveToRight();break;
					default : MoveNothing();break;
				}
				chkHitChar();

				// Stored only after the collision check, so chkHitChar compares the previous
				// step's direction with the player's.
				nowdirect = direction;
			}
		}

		protected override  Character.NowDirection ConvDirection(int move)
		{
			if( move > 3 )
				return nowdirect;

			return base.ConvDirection(move);
		}


		protected override bool IsXMove(bool isadd)
		{
			if( !base.IsXMove(isadd) )
				
				return false;
			
			return true;
		}
		
		protected override bool IsYMove(bool isadd)
		{
			if( !base.IsYMove(isadd) )
				return false;
			return true;
		}

		/// <summary>
		/// Chasing picks speed index 1 (8 pixels), otherwise index 0 (4 pixels); the clamp keeps
		/// the index valid if speed has fewer entries.
		/// </summary>
		private void setSpeedMode()
		{
			if( ChaseTime>0 )
			{
				spmodex=(int)UhoGoodMan.speedMode.CHASE;
				spmodey=(int)UhoGoodMan.speedMode.CHASE;

			}
			else
			{
				spmodex=(int)UhoGoodMan.speedMode.DEFAULT;
				spmodey=(int)UhoGoodMan.speedMode.DEFAULT;
			}

			// 配列よりも大きい場合怒られるのを防止する
			if( spmodex > speed.Length-1 )
			{
				spmodex = speed.Length-1;
			}
			if( spmodey > speed.Length-1 )
			{
				spmodey = speed.Length-1;
			}
			mx = speed[spmodex];
			my = speed[spmodey];
		}



		/// <summary>
		/// Returns the pixel gap from this character's leading edge to the player's near edge along
		/// the facing direction, or -1 when the player is not within visionw/2 across that line.
		/// Facing TOP with y = 200, player.y = 150 and player height 32 gives 18, close enough to
		/// start a chase; a player behind gives a negative gap, which Control also ignores.
		/// </summary>
		protected override int MonitoringPlayer(Character.NowDirection Direction)
		{
			switch(Direction)
			{
				case NowDirection.TOP:
					if(Math.Abs(x-player.x)<visionw/2)
					{
						return y-player.y-player.sprite.height;
					}
					break;
				case NowDirection.BOTTOM:
					if(Math.Abs(x-player.x)<visionw/2)
					{
						return -(y-player.y)-sprite.height;
					}
					break;
				case NowDirection.LEFT:
					if(Math.Abs(y-player.y)<visionw/2)
					{
						return x-player.x-player.sprite.width;
					}
					break;
				case NowDirection.RIGHT:
					if(Math.Abs(y-player.y)<visionw/2)
					{
						return -(x-player.x)-sprite.width;
					}
					break;
			}
			return -1;
		}

		private void chkHitChar()
		{
			List<Character> hitChars;
			// Called with the current position, so it lists the characters overlapping this one
			// where it now stands.
			chkIsinBoxAreaNextPos(x,y,out hitChars);
			// Counts down once per frame, never below 0.
			noHitTimeCnt--;
			if(noHitTimeCnt<0)
			{
				noHitTimeCnt=0;
			}
					
			foreach(Character chg in hitChars)
			{
				// An Onyanoko contact freezes this character for DisableTime.MAX steps; the loop
				// still goes on to check other contacts.
				if(chg.CharType == CornerCrashDefine.characterType.Onyanoko)
				{
					enable=false;
					disabletime=(int)(UhoGoodMan.DisableTime.MAX);
				}


				// When facing differently from the player away from a junction tile, the method
				// returns, which ends the loop, so later characters in the list are not checked
				// this step.
				if( nowdirect != player.NowDirect 
					&& CurPosOfBGType != BGMap.BGType.CORNER 
					&& CurPosOfBGType != BGMap.BGType.TJIRO
					&&	CurPosOfBGType != BGMap.BGType.JYUJIRO
					)
				{
					return;
				}
				if( chg.CharType == CornerCrashDefine.characterType.Player && noHitTimeCnt == 0)
				{
					// イベントに移行
					string  eventid;
					// An event id registered for this character's UniqCharType is run by request;
					// without one, the fixed Uho hit event runs instead.
					eventid=HitEvtDefTbl.getInstance().EventSearch(UniqCharType,false);
					if(eventid==null)
					{
						// 固定になる
						GameEventMng.getInstance().UhoHitEventExec();
					}
					else
					{
						GameEventMng.getInstance().EventExecRequest(eventid);
					}

					GameEventMng.getInstance().charHitNotice(CharType);
					
					// ポイント
					chg.negGamePoint((int)negPoint.DEFAULT);
					LimitTimes.getInstance().DecCurTime(decTime);
					// Because the count drops by one per step before this check, the next contact
					// counts 300 steps later at the earliest.
					noHitTimeCnt=(int)noHitTime.DEFAULT;
				}
			}
		}



		private void chkIsinBoxAreaNextPos(int chkx,int chky,out List<Character> hitchars)
		{
			hitchars =new List<Character>();
			for(int i=0;i<characters.Count;i++)
			{
				// Skips itself; every other character tests a box at chkx,chky with this
				// character's sprite size.
				if(characters[i]==this)continue;
				if(characters[i].chkIsinBoxArea(chkx,chky,sprite.width,sprite.height)==true)
				{
					hitchars.Add(characters[i]);
				}
			}
		}

		protected bool IsChangeDirection( UhoGoodManTexture.TEXTURE now )
		{
			return UhoGoodManTexture.IsChangeDirection( now, beforeDirection );
		}

		private void MoveToTop()
		{
			
			// ---------この方向へアニメーションしてない場合,前に向いてた方向によりアニメーション変更-------
			if( animinterval <= 0 || IsChangeDirection(UhoGoodManTexture.TEXTURE.TOP ) )
			{
								
				// Alternates step frames: after MoveR it shows TOP2 and sets MoveL, otherwise TOP1
				// and MoveR, so walking from NoMove starts with TOP1. The frame changes even when
				// the move below is blocked.
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.TOP2] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.TOP2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.TOP1] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.TOP1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			// -----------------------------------------------
			if( IsYMove(false) == false )
			{
				return;
			}

			y -= my;
		}
		private void MoveToBottom()
		{

			// ---------この方向へアニメーションしてない場合,前に向いてた方向によりアニメーション変更-------
			if( animinterval <= 0 || IsChangeDirection(UhoGoodManTexture.TEXTURE.BOTTOM ) )
			{
				// Same alternation as MoveToTop, using BOTTOM2 and BOTTOM1.
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.BOTTOM2] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.BOTTOM2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.BOTTOM1] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.BOTTOM1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			// -----------------------------------------------
			if( IsYMove(true) == false )
			{
				return;
			}
			y += my;
		}
		private void MoveToLeft()
		{
			
			// ---------この方向へアニメーションしてない場合,前に向いてた方向によりアニメーション変更-------
			if( animinterval <= 0 || IsChangeDirection(UhoGoodManTexture.TEXTURE.LEFT ) )
			{
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.LEFT2] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.LEFT2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.LEFT1] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.LEFT1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			// -----------------------------------------------
			if( IsXMove(false) == false )
			{
				return;
			}
			x -= mx;
		}
		private void MoveToRight()
		{
			
			// ---------この方向へアニメーションしてない場合,前に向いてた方向によりアニメーション変更-------
			if( animinterval <= 0 || IsChangeDirection(UhoGoodManTexture.TEXTURE.RIGHT) )
			{
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.RIGHT2] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.RIGHT2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)UhoGoodManTexture.TEXTURE.RIGHT1] );	// 仮の処理
					beforeDirection = (int)UhoGoodManTexture.TEXTURE.RIGHT1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			// -----------------------------------------------
			if( IsXMove(true) == false )
			{
				return;
			}
			x += mx;
		}
	
		/// <summary>
		/// Swaps a walking frame for the standing frame of that direction: 8/7 become 6, 11/10
		/// become 9, 5/4 become 3 and 2/1 become 0.
		/// </summary>
		private void MoveNothing()
		{
			// NoMove sends the next walk in any direction to frame 1, since only MoveR selects
			// frame 2.
			backmvstate = Character.BackMoveSt.NoMove;
			switch( beforeDirection )
			{
				case	(int)UhoGoodManTexture.TEXTURE.TOP1	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.TOP; break;
				case	(int)UhoGoodManTexture.TEXTURE.TOP2	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.TOP; break;
				case	(int)UhoGoodManTexture.TEXTURE.RIGHT1	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.RIGHT; break;
				case	(int)UhoGoodManTexture.TEXTURE.RIGHT2	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.RIGHT; break;
				case	(int)UhoGoodManTexture.TEXTURE.LEFT1	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.LEFT; break;
				case	(int)UhoGoodManTexture.TEXTURE.LEFT2	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.LEFT; break;
				case	(int)UhoGoodManTexture.TEXTURE.BOTTOM1	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.BOTTOM; break;
				case	(int)UhoGoodManTexture.TEXTURE.BOTTOM2	:	beforeDirection = (int)UhoGoodManTexture.TEXTURE.BOTTOM; break;
			}
			
			sprite.setTexture( textureList[beforeDirection] );
		
			return;
		}

		public override CornerCrashDefine.characterType CharType
		{
			get { return CornerCrashDefine.characterType.Uho; }
		}

	}
}
