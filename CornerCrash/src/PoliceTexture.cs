/*
 * Loads the police sprite textures once and shares them through a lazily created singleton. Load
 * makes one GlTexture per TEXTURE value, then fills them by cutting a single fullset.gif sheet
 * into tiles or, when that file is absent, from twelve separate images. The static
 * IsChangeDirection forwards to the instance, so getInstance must have run first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;

using Belvedex;
using Belvedex.Draw;
using Belvedex.Input;
using Belvedex.Sound;
using Belvedex.Ytl;

namespace CornerCrash
{
	internal class PoliceTexture : CharacterTexture
	{
		/// <summary>
		/// Order matters: LoadFromBMP gives sheet tile (column x, row y) the index y*3+x. Rows are
		/// therefore bottom, left, top and right, and columns are the standing frame, frame 2 and
		/// frame 1. MAX sizes the array.
		/// </summary>
		public enum TEXTURE
		{
			BOTTOM, BOTTOM2, BOTTOM1,
			LEFT, LEFT2, LEFT1,
			TOP, TOP2, TOP1,
			RIGHT, RIGHT2, RIGHT1,
			MAX
		}

		private const String icondir = "charimg/icon";

		protected static PoliceTexture instance;

		public static PoliceTexture getInstance()
		{
			String imgdir = "charimg/police";

			// Later calls return the cached set without reloading.
			if (instance != null){
				return instance;
			}
			instance = new PoliceTexture();
			instance.Load(imgdir);
			return instance;
		}

		protected void Load(String imgdir)
		{
			textureList = new GlTexture[(int)TEXTURE.MAX];
			textureList[(int)TEXTURE.TOP] = new GlTexture();
			textureList[(int)TEXTURE.TOP1] = new GlTexture();
			textureList[(int)TEXTURE.TOP2] = new GlTexture();
			textureList[(int)TEXTURE.BOTTOM] = new GlTexture();
			textureList[(int)TEXTURE.BOTTOM1] = new GlTexture();
			textureList[(int)TEXTURE.BOTTOM2] = new GlTexture();
			textureList[(int)TEXTURE.LEFT] = new GlTexture();
			textureList[(int)TEXTURE.LEFT1] = new GlTexture();
			textureList[(int)TEXTURE.LEFT2] = new GlTexture();
			textureList[(int)TEXTURE.RIGHT] = new GlTexture();
			textureList[(int)TEXTURE.RIGHT1] = new GlTexture();
			textureList[(int)TEXTURE.RIGHT2] = new GlTexture();

			if (Util.IsExist(imgdir + "/fullset.gif")){
				LoadFromBMP(imgdir);
			}
			else{
				LoadFromFile(imgdir);
			}
		}

		public static bool IsChangeDirection(TEXTURE now, int past)
		{
			return instance.IsChangeDirection((int)now, past);
		}

		protected void LoadFromFile(String imgdir)
		{
			textureList[(int)TEXTURE.TOP].Load(imgdir + "/top.gif");
			textureList[(int)TEXTURE.TOP1].Load(imgdir + "/top1.gif");
			textureList[(int)TEXTURE.TOP2].Load(imgdir + "/top2.gif");
			textureList[(int)TEXTURE.BOTTOM].Load(imgdir + "/bottom.gif");
			textureList[(int)TEXTURE.BOTTOM1].Load(imgdir + "/bottom1.gif");
			textureList[(int)TEXTURE.BOTTOM2].Load(imgdir + "/bottom2.gif");
			textureList[(int)TEXTURE.LEFT].Load(imgdir + "/left.gif");
			textureList[(int)TEXTURE.LEFT1].Load(imgdir + "/left1.gif");
			textureList[(int)TEXTURE.LEFT2].Load(imgdir + "/left2.gif");
			textureList[(int)TEXTURE.RIGHT].Load(imgdir + "/right.gif");
			textureList[(int)TEXTURE.RIGHT1].Load(imgdir + "/right1.gif");
			textureList[(int)TEXTURE.RIGHT2].Load(imgdir + "/right2.gif");
		}

		protected void LoadFromBMP(String imgdir)
		{
			Bitmap wholeimage = Util.LoadBmp(imgdir + "/fullset.gif");
			// Tiles are a third of the sheet's width and a quarter of its height, with any
			// remainder dropped. A 96x128 sheet gives 32x32 tiles, and column 2 of row 1 is copied
			// from (64, 32) into index 5, LEFT1.
			int width = wholeimage.Width / 3;
			int height = wholeimage.Height / 4;

			Bitmap outbitmap = null;
			Graphics gpx = null;

			Rectangle destrect = new Rectangle(0, 0, width, height);
			for (int y = 0; y < 4; y++){
				for (int x = 0; x < 3; x++){
					outbitmap = new Bitmap(width, height);
					gpx = Graphics.FromImage(outbitmap);
					gpx.DrawImage(wholeimage, destrect, x * width, y * height, width, height, GraphicsUnit.Pixel);
					textureList[(y * 3) + x].SetBitmap(outbitmap);
					outbitmap.Dispose();
					gpx.Dispose();
				}
			}
			wholeimage.Dispose();
			// Forces a full collection to free the twelve temporary bitmaps.
			System.GC.Collect(2);
		}
	}
}
