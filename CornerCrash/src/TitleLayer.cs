/*
 * Draws the title screen and waits for the start key. Control updates the key state on every call
 * but acts only in TITLE mode, where it counts down wait. Once wait reaches zero, it switches the
 * shared GameState to SHORTSTORY when key.IsPull(5) is true while the form is active. DrawLayer
 * also runs only in TITLE mode, rendering the two strings into textures on first use and drawing
 * them centred on the window.
 */
using System;

using Belvedex;
using Belvedex.Draw;
using Belvedex.Input;

namespace CornerCrash
{
	internal class TitleLayer : BaseLayer
	{
		private const int spacekey = 5;
		
		private GlTexture titletexture;
		private GlTexture msgtexture;
		
		private Font font;
		private int fontwidth;
		
		private Font smallfont;
		private int smallfontwidth;
		
		private Screen2DGl screen;
		private Key1 key;
		
		private string title = "Corner Crash!!";
		private string message = "please press the SPACE keay to start";

		/// <summary>
		/// Calls left before input is read; set to 30 after the mode change and counted down only
		/// while in TITLE mode.
		/// </summary>
		private int wait;

		public TitleLayer(Screen2DGl pscreen)
		{
			screen = pscreen;
			
			font = new Font();
			fontwidth = 48;
			font.Load("msgothic.ttc", fontwidth, 0);
			font.SetColor(255,255,255);

			smallfont = new Font();
			smallfontwidth = CornerCrashDefine.SMALLFONT_WIDTH;
			smallfont.Load("msgothic.ttc", smallfontwidth, 0);
			smallfont.SetColor(255,255,255);

			titletexture = new GlTexture();
			msgtexture = new GlTexture();
			
			key   = new Key1();
			
			wait = 0;
		}
		
		public override void Control()
		{
			key.Update();
			
			if(GameState.getInstance().State != GameState.Mode.TITLE)
				return;
			
			// Clamped at 0: starting from 30, the 30th later call in TITLE mode brings it to 0 and
			// reads the key.
			--wait;
			if(wait < 0)
			{
				wait = 0;
			}
			if(wait > 0)
			{
				return;
			}
			
			if( key.IsPull(spacekey) && FormInfo.getInstance().IsActive)
			{
				GameState.getInstance().State = GameState.Mode.SHORTSTORY;
				wait = 30;
				return;
			}
		}
		
		public override void DrawLayer()
		{
			if(GameState.getInstance().State != GameState.Mode.TITLE)
				return;
			
			if(titletexture == null || msgtexture == null)
				return;
			
			// Text is rendered into the texture only while it is not loaded, so normally only on
			// the first draw.
			if(!titletexture.Loaded)
			{
				titletexture.SetSurface( font.DrawBlendedUnicode(title) );
			}
			
			// Centring assumes each character is fontwidth pixels wide: the 14-character title at
			// 48 gives 672 pixels, so x is (window width - 672)/2.
			screen.Blt(titletexture,
				(Util.WINDOWSCREENWIDTH-title.Length*fontwidth)/2,
				(Util.WINDOWSCREENHEIGHT-fontwidth)/2
			);
			
			if(!msgtexture.Loaded)
			{
				msgtexture.SetSurface( smallfont.DrawBlendedUnicode(message) );
			}
			
			// This y equals the small text's centred position plus 1.5 font widths (72 pixels),
			// which places the message below the title.
			screen.Blt(msgtexture,
				(Util.WINDOWSCREENWIDTH-message.Length*smallfontwidth)/2,
				(Util.WINDOWSCREENHEIGHT-smallfontwidth+fontwidth*3)/2
			);
		}
		
		public override BaseLayer.LayerType Type {
			get {
				return BaseLayer.LayerType.TITLE;
			}
		}
	}
}
