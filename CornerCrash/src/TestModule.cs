/*
 * Loads one test image into a sprite and bounces it inside the window, two pixels per axis each
 * call. LoadSprite must run before moveSprite, which reads the sprite.
 */
using Belvedex.Draw;
using Belvedex.System;
using Belvedex.Collection;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Math;

namespace CornerCrash
{
	class TestModule
	{
		GlTexture texture;	// テクスチャ
		Screen2DGl screen;	// スクリーン
		BaseSprite sprite;	// スプライト
		int mx, my; //スプライト移動量

		public TestModule( Screen2DGl prmscreen)
		{
			screen = prmscreen; // スクリーン
			mx = 2; //移動量
			my = 2; //移動量
		}

		// スプライト読み込み
		public void LoadSprite()
		{
			// 画像の読みこみ、カラーキーを指定
			texture = new GlTexture();
			texture.Load("test.gif");
			sprite = new BaseSprite( screen, texture);

		}

		public void moveSprite()
		{
			// 画面幅より大きくならず、小さくならないようにしばる
			if (sprite.x + mx + sprite.width > Util.WINDOWSCREENWIDTH) {
				// The sprite is clamped to the edge and its step is reversed, so later calls move
				// it back inward.
				sprite.x = Util.WINDOWSCREENWIDTH - sprite.width;
				mx = -mx;
			} else if (sprite.x + mx < 0) {
				sprite.x = 0;
				mx = -mx;
			}

			// 画面幅より大きくならず、小さくならないようにしばる
			if (sprite.y + my + sprite.height > Util.WINDOWSCREENHEIGHT) {
				sprite.y = Util.WINDOWSCREENHEIGHT - sprite.height;
				my = -my;
			} else if (sprite.y + my < 0) {
				sprite.y = 0;
				my = -my;
			}
			
			// This step already includes any reversal above, so a sprite at an edge moves inward
			// in the same call.
			sprite.Move(mx, my);
		}
	}
}
