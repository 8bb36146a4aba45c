/*
 * Drives a computer character that wanders the map at random, moving three pixels per step. Each
 * frame, Control picks a direction. The MoveTo methods then switch between two walking frames and
 * take a step if the base check allows it, while MoveNothing returns to a standing frame. The
 * fields nowdirect, beforeDirection, backmvstate and animinterval carry this state from frame to
 * frame, so Control must run once per frame, and only after LoadSprite has set sprite and
 * textureList.
 */
using Belvedex.Draw;
using Belvedex.System;

namespace CornerCrash
{
	/// <summary>
	/// Kaisyain の概要の説明です。
	/// </summary>
	class Kaisyain : ComCharacter
	{

		/// <summary>
		/// Moves 3 px per step and has no chase mode.
		/// </summary>
		public Kaisyain(Screen2DGl pscreen,BGMap pMap) : base(pscreen,pMap)
		{
			// The step is fixed at 3 on both axes, and nothing in this class changes mx or my
			// afterwards.
			mx = 3;
			my = 3;


		}	
		
		public override void LoadSprite()
		{
			// The texture list comes from the KaisyainTexture singleton, so every instance shares
			// the same textures.
			textureList = KaisyainTexture.getInstance().TextureList;
			sprite = new BaseSprite( screen, textureList[(int)KaisyainTexture.TEXTURE.BOTTOM] );	// 仮の処理	
			// beforeDirection starts on the standing bottom frame, so the first direction
			// comparison has a value to compare against.
			beforeDirection = (int)KaisyainTexture.TEXTURE.BOTTOM;
		}

		/// <summary>
		/// Random walk: rndnum%30 at 0..3 turns to a new direction, anything higher keeps
		/// nowdirect.
		/// </summary>
		public override void Control()
		{
			int rndnum=movernd.Next();
			// Next() is never negative, so the remainder lies in 0..29; for example, 17 falls
			// through ConvDirection and keeps nowdirect.
			rndnum%=30;
			Character.NowDirection	direction=ConvDirection(rndnum);
			switch( direction )
			{
				// Each moving case counts the animation interval down first, so the MoveTo method
				// sees the reduced value when it tests for a frame change.
				case	Character.NowDirection.TOP	:decAnimInterval();MoveToTop();break;
				case	Character.NowDirection.BOTTOM	:decAnimInterval();MoveToBottom();break;
				case	Character.NowDirection.LEFT	:decAnimInterval();MoveToLeft();break;
				case	Character.NowDirection.RIGHT	:decAnimInterval();MoveToRight();break;
				// Any other result, including a nowdirect that is not one of the four directions,
				// makes the character stand still.
				default : MoveNothing();break;
			}

			// This is stored after moving, so the next frame's ConvDirection keeps this direction
			// for values above 3, even when the step was blocked.
			nowdirect = direction;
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
			 
		protected bool IsChangeDirection( KaisyainTexture.TEXTURE now )
		{
			return KaisyainTexture.IsChangeDirection( now, beforeDirection );
		}

		private void MoveToTop()
		{
			
			// ---------この方向へアニメーションしてない場合,前に向いてた方向によりアニメーション変更-------
			if( animinterval <= 0 || IsChangeDirection(KaisyainTexture.TEXTURE.TOP ) )
			{
								
				// backmvstate alternates the foot: MoveR shows frame 2 and sets MoveL, while
				// anything else shows frame 1 and sets MoveR. Successive changes therefore go 1,
				// 2, 1, 2, and after MoveNothing sets NoMove the next walk starts on frame 1.
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.TOP2] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.TOP2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.TOP1] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.TOP1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				// Restarting the interval here means each walking frame lasts animintervalmax
				// decrements, unless the direction changes first.
				animinterval = animintervalmax;
			}
			// -----------------------------------------------
			if( IsYMove(false) == false )
			{
				// When the base check refuses the move, the sprite still turns to face this way,
				// but y stays where it is.
				return;
			}

			y -= my;
		}
		private void MoveToBottom()
		{

			// ---------この方向へアニメーションしてない場合,前に向いてた方向によりアニメーション変更-------
			if( animinterval <= 0 || IsChangeDirection(KaisyainTexture.TEXTURE.BOTTOM ) )
			{
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.BOTTOM2] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.BOTTOM2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.BOTTOM1] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.BOTTOM1;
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
			if( animinterval <= 0 || IsChangeDirection(KaisyainTexture.TEXTURE.LEFT ) )
			{
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.LEFT2] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.LEFT2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.LEFT1] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.LEFT1;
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
			if( animinterval <= 0 || IsChangeDirection(KaisyainTexture.TEXTURE.RIGHT) )
			{
				if( backmvstate == Character.BackMoveSt.MoveR )
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.RIGHT2] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.RIGHT2;
					backmvstate = Character.BackMoveSt.MoveL;
				}
				else
				{
					sprite.setTexture( textureList[(int)KaisyainTexture.TEXTURE.RIGHT1] );	// 仮の処理
					beforeDirection = (int)KaisyainTexture.TEXTURE.RIGHT1;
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
		/// Frames 7 and 8 map to 6, the upward standing frame.
		/// </summary>
		private void MoveNothing()
		{
			// NoMove makes the next MoveTo call pick frame 1 first.
			backmvstate = Character.BackMoveSt.NoMove;
			switch( beforeDirection )
			{
				case	(int)KaisyainTexture.TEXTURE.TOP1	:	beforeDirection = (int)KaisyainTexture.TEXTURE.TOP; break;
				case	(int)KaisyainTexture.TEXTURE.TOP2	:	beforeDirection = (int)KaisyainTexture.TEXTURE.TOP; break;
				case	(int)KaisyainTexture.TEXTURE.RIGHT1	:	beforeDirection = (int)KaisyainTexture.TEXTURE.RIGHT; break;
				case	(int)KaisyainTexture.TEXTURE.RIGHT2	:	beforeDirection = (int)KaisyainTexture.TEXTURE.RIGHT; break;
				case	(int)KaisyainTexture.TEXTURE.LEFT1	:	beforeDirection = (int)KaisyainTexture.TEXTURE.LEFT; break;
				case	(int)KaisyainTexture.TEXTURE.LEFT2	:	beforeDirection = (int)KaisyainTexture.TEXTURE.LEFT; break;
				case	(int)KaisyainTexture.TEXTURE.BOTTOM1	:	beforeDirection = (int)KaisyainTexture.TEXTURE.BOTTOM; break;
				case	(int)KaisyainTexture.TEXTURE.BOTTOM2	:	beforeDirection = (int)KaisyainTexture.TEXTURE.BOTTOM; break;
			}
			
			// A beforeDirection that is already a standing frame matches no case and is shown
			// unchanged.
			sprite.setTexture( textureList[beforeDirection] );
		
			return;
		}

		/// <summary>
		/// A touch from an Uho sets isvalid to false for this character.
		/// </summary>
		public override void HitofCharNotice(Character charp)
		{
			if( charp.CharType == CornerCrashDefine.characterType.Uho )
			{
				// Touches from any other character type are ignored.
				isvalid=false;
			}


		}

		public override CornerCrashDefine.characterType CharType
		{
			get { return CornerCrashDefine.characterType.Kaisyain; }
		}
	}
}
