/*
 * Draws the player's score each frame from a 24-pixel font, skipping the title, game-over and
 * stage-start states. The constructor builds a font repository that makes GL textures, and
 * DrawLayer renders a fresh texture, blits it and then releases it.
 */
using System;

using Belvedex;
using Belvedex.Draw;

namespace CornerCrash
{
	/// <summary>
	/// Overlay that shows the score in the top-right of an 800-pixel-wide screen.
	/// </summary>
	internal class GamePointLayer : BaseLayer
	{
		Textures texture;
		FontRepository fontrp;
		FontLoader fontldr;
		/// <summary>
		/// Used as the font size, the per-character advance for right-alignment, and a top margin
		/// of 12 pixels.
		/// </summary>
		int fontwidth;
		int fontcount;

		Screen2DGl screen;

		PlayerChar player;

		public GamePointLayer(Screen2DGl pscreen, PlayerChar charp):base()
		{
			this.screen = pscreen;
			this.player = charp;
			this.fontwidth = 24;
			// The digit count for the zero-padded score, also counted in the alignment width.
			this.fontcount = 10;

			SmartFontLoader ldr = new SmartFontLoader();
			this.fontldr = ldr.LoadDefFile("mem:msgothic.ttc, " + this.fontwidth.ToString() + ", 0, 0");
			this.fontrp = new FontRepository(delegate() { return new GlTexture(); });
			this.fontrp.SetLoader(this.fontldr, 0);

			this.texture = new Textures();
		}

		public override BaseLayer.LayerType Type
		{
			get
			{
				return LayerType.POINTPRT;
			}
		}

		public override void DrawLayer()
		{
			if (GameState.getInstance().State == GameState.Mode.TITLE ||
				GameState.getInstance().State == GameState.Mode.GAMEOVER ||
				GameState.getInstance().State == GameState.Mode.STGSTART){
				return;
			}
			if (this.texture == null){
				return;
			}
			// The score is zero-padded to 10 digits.
			this.texture = this.fontrp.GetTexture(String.Format("とくてん：{0:d" + this.fontcount.ToString() + "}", this.player.GamePoint), 0);

			// Right-aligns by the character count: 24 * (10 + 5) = 360, so x = 440.
			this.screen.Blt(this.texture, Util.WINDOWSCREENWIDTH - this.fontwidth * (this.fontcount + "とくてん：".Length), this.fontwidth / 2);

			// Released right after drawing because the next frame renders a new texture.
			this.texture.Release();
		}
	}
}
