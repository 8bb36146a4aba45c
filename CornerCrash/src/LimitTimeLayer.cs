/*
 * Draws the remaining stage time as text near the top-left corner on each draw, except in the
 * title, game-over and stage-start modes. The font loader and texture repository are built once in
 * the constructor. Each DrawLayer renders a fresh text texture, blits it and then releases it.
 */
using System;

using Belvedex;
using Belvedex.Draw;

namespace CornerCrash
{
	internal class LimitTimeLayer : BaseLayer
	{
		Textures texture;
		FontRepository fontrp;
		FontLoader fontldr;
		int fontwidth;
		int fontcount;

		Screen2DGl screen;

		public LimitTimeLayer(Screen2DGl pscreen):base()
		{
			this.screen = pscreen;
			this.fontwidth = 24;
			this.fontcount = 3;

			SmartFontLoader ldr = new SmartFontLoader();
			// The font size in the definition string comes from fontwidth, so changing fontwidth
			// also moves the text margin used in DrawLayer.
			this.fontldr = ldr.LoadDefFile("mem:msgothic.ttc, " + this.fontwidth.ToString() + ", 0, 0");
			this.fontrp = new FontRepository(delegate() { return new GlTexture(); });
			this.fontrp.SetLoader(this.fontldr, 0);

			this.texture = new Textures();
		}

		public override BaseLayer.LayerType Type
		{
			get
			{
				return LayerType.LIMITTIME;
			}
		}

		public override void DrawLayer()
		{
			if (GameState.getInstance().State == GameState.Mode.TITLE ||
				GameState.getInstance().State == GameState.Mode.GAMEOVER ||
				GameState.getInstance().State == GameState.Mode.STGSTART ){
				return;
			}
			if (this.texture == null){
				return;
			}

			// The time is padded to fontcount digits, e.g. 86 shows as 086.
			this.texture = this.fontrp.GetTexture(String.Format("残り時間：{0:d" + this.fontcount.ToString() + "}秒", LimitTimes.getInstance().CurTime), 0);

			// Half the font width is the margin, which is 12 pixels on each axis at the 24-pixel
			// size.
			this.screen.Blt(this.texture, this.fontwidth / 2, this.fontwidth / 2);

			this.texture.Release();
		}
	}
}
