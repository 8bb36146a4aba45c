/*
 * Darkens the screen except for a 560 by 560 window that follows the player, and hides every
 * non-player character outside that window. On the title, game-over and stage-start states
 * DrawLayer returns at once. Otherwise it finds the player in the shared character list on first
 * use and aims the window at the player, shifted a third of its size toward the facing direction.
 * It then eases the current window toward that aim, fills the area around it with near-opaque
 * black quads and draws the mask image on the window itself. The screen's drawing color is saved
 * first and restored last.
 */
using System;
using System.Collections.Generic;
using Belvedex;
using Belvedex.Draw;
using Belvedex.Ytl;
using Belvedex.System;
using Belvedex.Input;
using Belvedex.Sound;
using CornerCrash;

namespace CornerCrash
{
	// エフェクトレイヤ
	class BlindLayer : BaseLayer
	{
		const string imagepath = "bgimg/mask.png";
		// 描画を行うSDL画面
		Screen2DGl screen;
		//----------------- maskの大きさ
		int maskw;
		int maskh;
		//----------------- 画像テクスチャ
		GlTexture maskTexture;
		//----------------- マスク切り替え時の中間フレーム数
		int framecnt;
		//----------------- マスクの位置
		int px;
		int py;
		
		public BlindLayer(Screen2DGl pscreen, List<Character> chars)
		{
			screen = pscreen;
			this.characters = chars;
			maskTexture = new GlTexture();
			this.maskw = 560;
			this.maskh = 560;
			this.framecnt = 6;
		}
		
		/// <summary>
		/// Snaps the window straight to the player's centre, with no easing and no facing offset,
		/// and expects a Player in the list; when several are present the last one found is kept.
		/// </summary>
		public void InitPos()
		{
			//----------------- looking for player
			if (basePointChar == null) {
				foreach (Character character in this.characters)
				{
					if( character.CharType == CornerCrashDefine.characterType.Player ){
						basePointChar = character;
					}
				}
			}
			this.px = basePointChar.sprite.x - (this.maskw/2);
			this.py = basePointChar.sprite.y - (this.maskh/2);
		}
		public override void DrawLayer()
		{
			int r,g,b,a;

			//----------------- 現在フレームのマスク位置
			double pX = 0 , pY = 0;

			if (GameState.getInstance().State == GameState.Mode.TITLE
				|| GameState.getInstance().State == GameState.Mode.GAMEOVER
				|| GameState.getInstance().State == GameState.Mode.STGSTART) {
				return;
			}
			//----------------- もし、プレイヤーの情報が無かったら-----
			if (basePointChar == null) {
				//----------------- 描画対象オブジェクト（プレイヤー）
				foreach (Character character in this.characters) {
					if (character.CharType == CornerCrashDefine.characterType.Player) {
						basePointChar = character;
					}
				}
				if (basePointChar != null) {
					this.px = basePointChar.sprite.x - (this.maskw / 2);
					this.py = basePointChar.sprite.y - (this.maskh / 2);
				}
			}
			
			// Reached when the list holds no Player, since the window has nothing to follow.
			if (basePointChar == null) {
				throw new CornerCrashException(this, System.Reflection.MethodInfo.GetCurrentMethod(), "プレイヤーがキャラクターリスト内に見つかりませんでした。");
			}
			//----------------- 初回呼び出し
			if (!maskTexture.Loaded) {
				maskTexture.Load(imagepath);
			}
			//----------------- 現在色の保存
			screen.GetColor(out r, out g, out b, out a);
			
			//----------------- 描画用の色を設定
			screen.SetColor(0, 0, 0, 240);
			//----------------- マスク位置の算出
			pX = basePointChar.sprite.x - (this.maskw / 2);
			pY = basePointChar.sprite.y - (this.maskh / 2);
			//----------------- mask の位置の微調整----------

			switch (basePointChar.NowDirect) {
				case Character.NowDirection.TOP:
					pY -= (this.maskh / 3);
					break;
				case Character.NowDirection.BOTTOM:
					pY += (this.maskh / 3);
					break;
				case Character.NowDirection.LEFT:
					pX -= (this.maskw / 3);
					break;
				case Character.NowDirection.RIGHT:
					pX += (this.maskw / 3);
					break;
			}

			// Eases the mask toward the target by a sixth of the gap each frame; e.g. a gap of 186
			// moves 31 pixels. When an axis is closer than six pixels it snaps to the target.
			if (Math.Abs((int)pX - px) >= framecnt && Math.Abs((int)pY - py) >= framecnt) {
				// Abs(d)/d is the sign of the gap as plus or minus 1, and the int cast truncates
				// toward zero, so a gap of -20 moves -3 (-20/6 = -3.33).
				px += (int)( (Math.Abs(pX - px) / (pX - px)) * (Math.Abs(pX - px) / framecnt));
				py += (int)( (Math.Abs(pY - py) / (pY - py)) * (Math.Abs(pY - py) / framecnt));
			} else if (Math.Abs((int)pX - px) >= framecnt) {
				px += (int)((Math.Abs(pX - px) / (pX - px)) * (Math.Abs(pX - px) / framecnt));
				py = (int)pY;
			} else if (Math.Abs((int)pY - py) >= framecnt) {
				py += (int)( (Math.Abs(pY - py) / (pY - py)) * (Math.Abs(pY - py) / framecnt));
				px = (int)pX;
			} else {
				px = (int)pX;
				py = (int)pY;
			}
			//----------------- プレイヤーのフォーカスされていない、キャラクターを非表示にする。
			foreach (Character character in this.characters)
			{
				if( character.CharType == CornerCrashDefine.characterType.Player ){
					continue;
				}
				if( !character.chkIsinRealBoxArea(px, py, maskw, maskh)){
					character.sprite.enable = false;
				}else{
					character.sprite.enable = true;
				}
			}
			//----------------- curpos > 0 mask位置
			if (px > 0 && py > 0) {
				screen.DrawPolygon(0, 0, Util.WINDOWSCREENWIDTH, 0, Util.WINDOWSCREENWIDTH, py, 0, py);
				screen.DrawPolygon(0 ,py, px, py, px, Util.WINDOWSCREENHEIGHT, 0 ,Util.WINDOWSCREENHEIGHT);
				screen.DrawPolygon(px  ,py + maskh, px + maskw, py + maskh, px + maskw, Util.WINDOWSCREENHEIGHT,px ,Util.WINDOWSCREENHEIGHT);
				screen.DrawPolygon(px + maskw,py, px + Util.WINDOWSCREENWIDTH, py, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT,px + maskw , Util.WINDOWSCREENHEIGHT);
			} else if (px > 0) {
				screen.DrawPolygon(0, 0, px, 0 , px, py + maskh, 0, py + maskh);
				screen.DrawPolygon(0  ,py + maskh, Util.WINDOWSCREENWIDTH, py + maskh, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT,0 ,Util.WINDOWSCREENHEIGHT);
				screen.DrawPolygon(px + maskw,0, Util.WINDOWSCREENWIDTH, 0, Util.WINDOWSCREENWIDTH, py + maskh,px + maskw , py + maskh);
			} else if (py > 0) {
				screen.DrawPolygon(0, 0, Util.WINDOWSCREENWIDTH, 0, Util.WINDOWSCREENWIDTH, py, 0, py);
				screen.DrawPolygon(px + maskw ,py, Util.WINDOWSCREENWIDTH, py , Util.WINDOWSCREENWIDTH, py + maskh,px + maskw , py + maskh);
				screen.DrawPolygon(0  ,py + maskh, Util.WINDOWSCREENWIDTH, py + maskh, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT,0 ,Util.WINDOWSCREENHEIGHT);
			} else {
				screen.DrawPolygon(px + maskw, 0, Util.WINDOWSCREENWIDTH, 0, Util.WINDOWSCREENWIDTH, py + maskh, px + maskw, py + maskh);
				screen.DrawPolygon(0, py + maskh, Util.WINDOWSCREENWIDTH, py + maskh, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT, 0, Util.WINDOWSCREENHEIGHT);
			}
			
			// Drawn last, over the window area that the quads leave open.
			screen.Blt(maskTexture, px, py);
			//----------------- 色の再設定
			screen.SetColor(r, g, b, a);
			
		}

		public override LayerType Type
		{
			get { return LayerType.BLIND; }
		}
	}
}
