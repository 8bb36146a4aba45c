/*
 * A computer-controlled character that wanders along the map's guide directions, flees when it
 * sees the player close ahead, and chases the player for a while after a same-facing collision.
 * Control runs once per frame: it finds the player in the character list, chooses a direction by
 * chase, flee or wander, sets its speed from that state, moves with a two-frame walking animation,
 * checks contact with the player, then counts down its timers. Contact on a CORNER, TJIRO or
 * JYUJIRO tile scores points that grow when hits follow one another quickly. Subclasses change the
 * images, event keys and hit rules through the virtual members.
 */
using System;
using Belvedex;
using Belvedex.Draw;
using Belvedex.Ytl;
using Belvedex.System;
using CornerCrash;

namespace CornerCrash
{
  class OnyanokoBase : ComCharacter
  {
		private enum speedMode{
			ATTACK = 0,
			FLEE = 1,
			DEFAULT = 2,
			LOW = 3,
			STOP = 4,
		}
		
		private enum addPoint{
			DEFAULT = 100,
		}
		
		/// <summary>
		/// Indexed by speedMode: ATTACK 10, FLEE 6, DEFAULT 4, LOW 2 and STOP 0 pixels per step, so
		/// every speedMode value must stay a valid index here.
		/// </summary>
		protected int[] speeds = {10 , 6 , 4 , 2 , 0};
		
		/// <summary>
		/// Cooldown in frames after a hit. While it is above zero, further contacts are ignored and
		/// drawIcon shows the hit icon.
		/// </summary>
		protected int noPointTimeCnt;
		
		private enum spTimeCnt{
			CASEBACK = 30,
			MIN =  150,
			HIGHPNT = 600,
			MIDDLEPNT = 1200,
			LOWPNT = 2100,
		}
		
		/// <summary>
		/// Frames since the last scoring hit. It counts up only while IsSpecialPoint is set, and
		/// that flag clears once the count passes LOWPNT, so it then rests at 2101.
		/// </summary>
		protected int SpecialPointTimeCnt;

		protected bool IsSpecialPoint;

		/// <summary>
		/// Points for the next scoring hit; the value grows with each quick follow-up hit and falls
		/// back to 100 after a long gap.
		/// </summary>
		protected int addpoint;

		protected int fleecnt;
		
		/// <summary>
		/// Frames of slowing and pausing before a flee turns around. It drops by one at the end of
		/// every Control call, so afterwards it goes below zero.
		/// </summary>
		protected int stopinterval;
		protected const int stopIntervalMax = 3;
		
		protected const int fleeCntMax = 50;
		
		protected const int attackTimeMax = 150;
		
		protected int attackTime;
		
		private int spmodex;
		
		private int spmodey;
		
		/// <summary>
		/// Leaves the fields that the other constructor sets at their defaults; only field
		/// initializers such as speeds run.
		/// </summary>
		protected OnyanokoBase() :base()// 簡易チェック用
		{
		}
		public OnyanokoBase(Screen2DGl pscreen, BGMap pMap) :base(pscreen,pMap)
		{
			// Both axes start at the last index, STOP, until setSpeedMode first picks a mode.
			spmodex = speeds.Length - 1;
			spmodey = speeds.Length - 1;
			noPointTimeCnt = 0;
			IsSpecialPoint = false;
			// Starting past LOWPNT, as after a long time without a hit, makes the first hit a plain one.
			SpecialPointTimeCnt = (int)spTimeCnt.LOWPNT + 1;//初期化時に一度当たり判定を行い特殊当たりになってしまうのを回避
			addpoint = (int)addPoint.DEFAULT;
			nowdirect = NowDirection.BOTTOM;
			stopinterval = 0;
			fleecnt = 0;
			visionw = 56; // マップ上の視野の大きさ上下左右の距離
			attackTime = 0;
		}
		
		public override void LoadSprite()
		{						
			textureList = OnyanokoTexture.getInstance(ImageDir).TextureList;
			sprite = new BaseSprite(screen, textureList[(int)OnyanokoTexture.TEXTURE.BOTTOM]);
			
    	beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM;
		}
		
		public override void Control()
		{
			//---------------- searching player object---------
			if (player == null) {
				foreach (Character character in this.characters)
				{
					if( character.CharType == CornerCrashDefine.characterType.Player ){
						player = character;
						break;
					}
				}
			}
     // rnd, taken modulo 100, drives both the 91-in-100 choice of following the map guide and the
     // random direction pick.
     int rnd = this.movernd.Next();
			NowDirection rdirect = NowDirection.VOID;
			rnd %= 100;
			
			int playerrange = MonitoringPlayer(nowdirect);
			
			// A player seen ahead 0 to 47 pixels away starts a flee, but not while one is already
			// running or while attacking.
			if (playerrange >= 0 && playerrange < 48 && fleecnt == 0 && attackTime <= 0){
				//----------- プレイヤーが一定以上の距離で知覚出来たら逃げ出す
				stopinterval = stopIntervalMax;
				fleecnt = fleeCntMax; // 50コマ分逃げる
			}
			
			// Flee timeline: with stopinterval at 3 the character keeps its heading at LOW speed,
			// at 2 it stops, at 1 it stays stopped, and on the frame it reaches 0 it turns back
			// and moves at FLEE speed.
			if (fleecnt > 0){
				if (stopinterval == 0){
				//------------- 反対方向に逃げていく。--------
		    rdirect = getBackDirection(nowdirect);
				}
			} else if (movewait == 0 && fleecnt == 0) {
				if (NextMapDirect != NowDirection.VOID && rnd <= 90)
				{
					rdirect = NextMapDirect;
				}else{
					rdirect = this.ConvDirection(rnd % 5);
				}
				movewait = 30;
			}
			//----------------- wait 時間は減らしておく ------
			movewait -- ;if (movewait < 0 ){movewait = 0;}
			// VOID means no new choice this frame, so the current heading continues.
			if (rdirect == NowDirection.VOID) {
				rdirect = nowdirect;
			}
			
			// While attacking, chasing the player overrides any flee or wander choice.
			if (attackTime > 0 ) {
				attackTime -- ;
				if (attackTime < 0) {
					attackTime = 0;
				}
				//------------------- determining moving direction (wait 中でも足は動くようにしておく);
				rdirect = ChasePlayer();
			
			}
			nowdirect = rdirect;
			setSpeedMode();
			switch (rdirect) {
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
					// Any other direction, such as NOTHING, shows the standing pose without
					// moving.
					default:
						MoveNothing();
						break;
			}
			
			// Contact is checked after the move, so it uses this frame's position.
			chkHitPlayer();
			
			//---------------- wait 時間は減らしておく ----
			noPointTimeCnt --;
			if (noPointTimeCnt < 0) {
				noPointTimeCnt = 0;
			}
			// Once more than LOWPNT (2100) frames pass without a scoring hit, the streak ends and
			// the counter stops.
			if ( IsSpecialPoint ) {
				if ((++SpecialPointTimeCnt) > (int)spTimeCnt.LOWPNT) {
					IsSpecialPoint = false;
				}
			}
			
			//----------------- 逃げるカウントが残っていれば減らす -------------
			if (fleecnt > 0 && stopinterval == 0) {
				fleecnt --;
			}
			if (fleecnt == 0) {
				stopinterval = 0; // 逃げ終り、また逃げる時のためにstopcntの値を再設定
			}
			
			//----------------- ゴールしたら消える ----------
			if (CurPosOfBGType == BGMap.BGType.GOAL) {
				isvalid = false;
			}
			stopinterval -- ;
		}
		
		/// <summary>
		/// Keeps a random pick from stopping the character: NOTHING or VOID from the base mapping
		/// becomes the current heading.
		/// </summary>
		protected override NowDirection ConvDirection(int move)
		{
			NowDirection ret = base.ConvDirection (move);
			if (ret == NowDirection.NOTHING || ret == NowDirection.VOID) {
				ret = nowdirect;
			}
			return ret;
		}
		
		/// <summary>
		/// アニメーションの折り返し開始位置のDirectをチェックする。
		/// </summary>
		/// <param name="now">今回のDirect</param>
		/// <returns></returns>
		protected bool IsChangeDirection(OnyanokoTexture.TEXTURE now)
		{
			return OnyanokoTexture.IsChangeDirection(now, beforeDirection, ImageDir);
		}
		#region 移動関係
		/// <summary>
		/// Alternates the two walking frames, using backmvstate as the toggle, and switches at once
		/// on a turn instead of waiting for animinterval. When IsYMove(false) refuses the step, the
		/// flee ends and movewait drops to 0 so the next Control call picks a new direction;
		/// otherwise y falls by my.
		/// </summary>
		private void MoveToTop()
		{
			//----------------- 一定時間ごとに画像変更
			if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.TOP)){
				if (backmvstate == Character.BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.TOP2]);
					beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP2;
					backmvstate = Character.BackMoveSt.MoveL;
				}else{
					sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.TOP1]);
					beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
				nowdirect = NowDirection.TOP;
				if (!IsYMove(false)) {
					isturn = false;
					fleecnt = 0;
					movewait = 0;
			}else{
				y -= my;
			}
		}

		/// <summary>
		/// Same pattern as MoveToTop in the downward direction: IsYMove(true) checks the step and y
		/// grows by my.
		/// </summary>
		private void MoveToBottom()
		{
			if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.BOTTOM)) {
				if (backmvstate == Character.BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.BOTTOM2]);
					beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM2;
					backmvstate = Character.BackMoveSt.MoveL;
				}else{
					sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.BOTTOM1]);
					beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			nowdirect = NowDirection.BOTTOM;
			if (!IsYMove(true)) {
				isturn = false;
				fleecnt = 0;
				movewait = 0;
			}else{
				y += my;
			}
		}

		/// <summary>
		/// Same pattern as MoveToTop along x: IsXMove(false) checks the step and x falls by mx.
		/// </summary>
		private void MoveToLeft()
		{
			//----------------- 一定時間ごとに画像変更
			if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.LEFT) )
			{
				if (backmvstate == Character.BackMoveSt.MoveR){
					sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.LEFT2]);
					beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT2;
					backmvstate = Character.BackMoveSt.MoveL;
				}else{
					sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.LEFT1]);
					beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT1;
					backmvstate = Character.BackMoveSt.MoveR;
				}
				animinterval = animintervalmax;
			}
			nowdirect = NowDirection.LEFT;
			if (!IsXMove(false)) {
				isturn = false;
				fleecnt = 0;
				movewait = 0;
			}else{
				x -= mx;
			}
		}

		/// <summary>
		/// Same pattern as MoveToTop along x: IsXMove(true) checks the step and x grows by mx.
		/// </summary>
		private void MoveToRight()
		{
			//----------------- 一定時間ごとに画像変更
			if (animinterval <= 0 || IsChangeDirection(OnyanokoTexture.TEXTURE.RIGHT)) {
					if (backmvstate == Character.BackMoveSt.MoveR){
						sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.RIGHT2]);
						beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT2;
						backmvstate = Character.BackMoveSt.MoveL;
					}else{
						sprite.setTexture(textureList[(int)OnyanokoTexture.TEXTURE.RIGHT1]);
						beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT1;
						backmvstate = Character.BackMoveSt.MoveR;
					}
					animinterval = animintervalmax;
			}
			nowdirect = NowDirection.RIGHT;
			if (!IsXMove(true)) {
				isturn = false;
				fleecnt = 0;
				movewait = 0;
			}else{
				x += mx;
			}
		}

		/// <summary>
		/// Turns the last walking frame into the standing texture of that direction and keeps the
		/// standing index in beforeDirection; an index that is already standing stays as it is.
		/// NoMove makes the next walk start on frame 1.
		/// </summary>
		private void MoveNothing()
		{
			backmvstate = Character.BackMoveSt.NoMove;
			//----------------- 方向に対応した立ちポジを一時保管しておく ---------------
			switch (beforeDirection) {
				case (int)OnyanokoTexture.TEXTURE.TOP1 : beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP;break;
				case (int)OnyanokoTexture.TEXTURE.TOP2 : beforeDirection = (int)OnyanokoTexture.TEXTURE.TOP;break;
				case (int)OnyanokoTexture.TEXTURE.RIGHT1 : beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT;break;
				case (int)OnyanokoTexture.TEXTURE.RIGHT2 : beforeDirection = (int)OnyanokoTexture.TEXTURE.RIGHT;break;
				case (int)OnyanokoTexture.TEXTURE.LEFT1 : beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT;break;
				case (int)OnyanokoTexture.TEXTURE.LEFT2 : beforeDirection = (int)OnyanokoTexture.TEXTURE.LEFT;break;
				case (int)OnyanokoTexture.TEXTURE.BOTTOM1 : beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM;break;
				case (int)OnyanokoTexture.TEXTURE.BOTTOM2 : beforeDirection = (int)OnyanokoTexture.TEXTURE.BOTTOM;break;
			}
			sprite.setTexture(textureList[beforeDirection]);
		}
		#endregion
		/// <summary>
		/// Priority is attack, then flee, then default. During a flee, stopinterval 3 gives LOW and
		/// 2 gives STOP; at exactly 1 no branch matches and the previous mode stays. E.g. after the
		/// turn, FLEE sets mx = my = 6.
		/// </summary>
		private void setSpeedMode()
		{
			if (attackTime > 0) 
			{
				this.spmodex = (int)speedMode.ATTACK; 
				this.spmodey = (int)speedMode.ATTACK;
			} else if (fleecnt > 0)
			{
				if (stopinterval > 2)
				{
					this.spmodex = (int)speedMode.LOW; 
					this.spmodey = (int)speedMode.LOW;
				}
				else if (stopinterval > 1)
				{
					this.spmodex = (int)speedMode.STOP; 
					this.spmodey = (int)speedMode.STOP;
				}
				else if (stopinterval <= 0)
				{
					this.spmodex = (int)speedMode.FLEE; 
					this.spmodey = (int)speedMode.FLEE;
				}
			}else{
				this.spmodex = (int)speedMode.DEFAULT; 
				this.spmodey = (int)speedMode.DEFAULT;
			}
			if (spmodex > speeds.Length -1 || spmodey > speeds.Length -1) {
				throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "speedmodeの値が範囲外です。");
			}
			
			mx = speeds[spmodex];
			my = speeds[spmodey];
		}

		/// <summary>
		/// Returns the gap from this character to the player along the facing direction, or -1 when
		/// the player is not within visionw/2 = 28 pixels on the other axis. Other negative values
		/// mean the player is behind, and Control ignores every negative. E.g. facing TOP at y 300,
		/// with the player at y 250 and 32 pixels high, the gap is 300 - 250 - 32 = 18.
		/// </summary>
		protected override int MonitoringPlayer(NowDirection Direction)
		{
			//----------------- 視野に入っていなければ -1 を返す
			/*
				始点、終点の距離みたいな精度で判定するとものすごく重いことが判明、単純に下記にしました。
			*/
			switch (Direction)
			{
				case NowDirection.TOP:
					if (Math.Abs(x - player.x) < visionw / 2)
					{
						return (y - player.y - player.sprite.height);
					}
					break;
				case NowDirection.BOTTOM:
					if (Math.Abs(x - player.x) < visionw / 2)
					{
						return -(y - player.y)  - sprite.height;
					}
					break;
				case NowDirection.LEFT:
					if (Math.Abs(y - player.y) < visionw / 2)
					{
						return (x - player.x) - player.sprite.width;
					}
					break;
				case NowDirection.RIGHT:
					if (Math.Abs(y - player.y) < visionw / 2)
					{
						return -(x - player.x) -sprite.width ;
					}
					break;
			}
			return -1;
		}
		
		//--------------- キャラクター同士の接触判定 --------
		protected virtual void chkHitPlayer()
		{
			if ( chkIsinBoxArea(player.x, player.y, player.sprite.width , player.sprite.height))
			{
				if (noPointTimeCnt > 0){
					return;
				}
				string eventid = null;
				//--------------- たたかう状態なら -------------
				if (attackTime > 0 ) {
					LimitTimes.getInstance().DecCurTime(1);
					this.noPointTimeCnt = 30;
					EffectLayer.getInstance().ExecRequest(Effect.EffectType.DEFAULT);
					return;
				}
				
				//---------------- キャラクタの正面からぶつかった -------------
				if (this.nowdirect == player.NowDirect) {
					eventid = HitEvtDefTbl.getInstance().EventSearch(UniqCharType, true);
					if (eventid == null) {
						eventid = HimeiEvtKey;
					}
					GameEventMng.getInstance().EventExecRequest(eventid);
					GameEventMng.getInstance().incBackHitcounter(UniqCharType);
					player.negGamePoint(1000);
					this.noPointTimeCnt = 30;
					this.nowdirect = this.getBackDirection(this.nowdirect);
					attackTime = attackTimeMax;
					return;
				}
				// A scoring hit needs the player past this character's midpoint in its facing
				// direction; e.g. facing TOP, a player whose y is at or below y + height/2 scores
				// nothing. A heading with no case returns.
				switch(nowdirect){
					case NowDirection.TOP:
						if (this.y + sprite.height /2 <= player.y)
						{
							return;
						}
						break;
					case NowDirection.BOTTOM:
						if (this.y - sprite.height /2 >= player.y)
						{
							return;
						}
						break;
					case NowDirection.LEFT:
						if (this.x + sprite.width /2 <= player.x)
						{
							return;
						}
						break;
					case NowDirection.RIGHT:
						if (this.x - sprite.width /2 >= player.x)
						{
							return;
						}
						break;
					default:
						return;
				}
				
				// Only CORNER, TJIRO and JYUJIRO tiles score.
				if (CurPosOfBGType != BGMap.BGType.CORNER && CurPosOfBGType !=  BGMap.BGType.TJIRO && CurPosOfBGType !=  BGMap.BGType.JYUJIRO)
				{
					return;
				}
				// The cooldown after a scoring hit is 150 frames, reusing attackTimeMax.
				noPointTimeCnt = attackTimeMax;
				//---------------- 接触ポイント加算 ---------------
				IsSpecialPoint = true;//特殊なポイント獲得フラグをON
				// The bonus depends on frames since the last scoring hit: up to 600 adds 500, up
				// to 1200 adds 200, up to 2100 adds 100, and anything longer resets to 100. E.g. a
				// first hit awards 100 and two quick follow-ups award 600, then 1100.
				if (SpecialPointTimeCnt <= (int)spTimeCnt.HIGHPNT)
				{
					addpoint += 500;
				}else if (SpecialPointTimeCnt <= (int)spTimeCnt.MIDDLEPNT ){
					addpoint += 200;
				}
				else if (SpecialPointTimeCnt <= (int)spTimeCnt.LOWPNT ){
					addpoint += 100;
				}
				else{addpoint = (int)addPoint.DEFAULT;}
				
				eventid = HitEvtDefTbl.getInstance().EventSearch(UniqCharType, false);
				GameEventMng.getInstance().charHitNotice(UniqCharType);
				if (eventid == null) {
					GameEventMng.getInstance().EventExecRequest(DefaultEvtKey);
				}else{
					GameEventMng.getInstance().EventExecRequest(eventid);
				}
				player.addGamePoint(addpoint);
				// Restarting at 0 begins timing the next follow-up hit.
				SpecialPointTimeCnt = 0;
			}
		}
		
		public override void drawIcon()
		{
			if (noPointTimeCnt > 0) {
				screen.Blt(textureList[(int)OnyanokoTexture.TEXTURE.HITICON] , sprite.x  ,sprite.y  );
			}
		}

		public override CornerCrashDefine.characterType CharType
		{
			get { return CornerCrashDefine.characterType.Onyanoko; }
		}
		
		/// <summary>
		/// Subclasses override these to use other images and event keys.
		/// </summary>
		protected virtual string ImageDir {
			get { return "charimg/onyanoko1"; }
		}
		
		protected virtual string DefaultEvtKey 
		{
			get{ return "onyanoko"; }
		}
		
		protected virtual string HimeiEvtKey 
		{
			get{ return "himei"; }
		}
  }
}
