/*
 * Builds one shared set of twelve character frames, three for each of four facing directions, on
 * the first call to getInstance. Load allocates every slot of the inherited textureList. It then
 * cuts the frames from a single fullset.gif sheet when that file exists, or loads twelve separate
 * gif files otherwise. Frames are addressed by the TEXTURE enum, whose order matches the sheet
 * layout. The static IsChangeDirection uses the shared instance, so getInstance must have run
 * before it is called.
 */
using System;

using Belvedex.Draw;


namespace CornerCrash
{	
	internal class UhoGoodManTexture : CharacterTexture
	{
		const string icondir = "charimg/icon";
		
		protected static UhoGoodManTexture instance = null;
		
		/// <summary>
		/// Order matters: LoadFromBMP stores sheet row j, column i at j*3+i, so the rows are
		/// BOTTOM, LEFT, TOP, RIGHT and the columns are the base frame, then 2, then 1. MAX, 12,
		/// sizes the array.
		/// </summary>
		public enum TEXTURE : int
		{
			BOTTOM = 0, BOTTOM2, BOTTOM1,
			LEFT, LEFT2, LEFT1,
			TOP, TOP2, TOP1,
			RIGHT, RIGHT2, RIGHT1,
			MAX
		}
		
		public static UhoGoodManTexture getInstance()
		{
			string dir = "charimg/uhogoodman";
			
			if (instance != null) return instance;
			
			instance = new UhoGoodManTexture();
			instance.Load(dir);
			
			return instance;
		}
		
		public static bool IsChangeDirection(TEXTURE now, int past) {
			return instance.IsChangeDirection((int)now, past);
		}
		
		protected void Load(string imgdir)
		{
			textureList = new GlTexture[(int)TEXTURE.MAX];
			
			textureList[(int)TEXTURE.TOP   ] = new GlTexture();
			textureList[(int)TEXTURE.TOP1  ] = new GlTexture();
			textureList[(int)TEXTURE.TOP2  ] = new GlTexture();
			textureList[(int)TEXTURE.BOTTOM ] = new GlTexture();
			textureList[(int)TEXTURE.BOTTOM1] = new GlTexture();
			textureList[(int)TEXTURE.BOTTOM2] = new GlTexture();
			textureList[(int)TEXTURE.LEFT   ] = new GlTexture();
			textureList[(int)TEXTURE.LEFT1  ] = new GlTexture();
			textureList[(int)TEXTURE.LEFT2  ] = new GlTexture();
			textureList[(int)TEXTURE.RIGHT  ] = new GlTexture();
			textureList[(int)TEXTURE.RIGHT1 ] = new GlTexture();
			textureList[(int)TEXTURE.RIGHT2 ] = new GlTexture();
			
			if(Util.IsExist(imgdir + "/fullset.gif"))
			{
				LoadFromBMP(imgdir);
			}
			else
			{
				LoadFromFile(imgdir);
			}
		}
		
		protected void LoadFromFile(string imgdir)
		{
			textureList[(int)TEXTURE.TOP   ].Load( imgdir + "/top.gif"  );
			textureList[(int)TEXTURE.TOP1  ].Load( imgdir + "/top1.gif" );
			textureList[(int)TEXTURE.TOP2  ].Load( imgdir + "/top2.gif" );
			textureList[(int)TEXTURE.BOTTOM ].Load( imgdir + "/bottom.gif"  );
			textureList[(int)TEXTURE.BOTTOM1].Load( imgdir + "/bottom1.gif" );
			textureList[(int)TEXTURE.BOTTOM2].Load( imgdir + "/bottom2.gif" );
			textureList[(int)TEXTURE.LEFT  ].Load( imgdir + "/left.gif"  );
			textureList[(int)TEXTURE.LEFT1 ].Load( imgdir + "/left1.gif" );
			textureList[(int)TEXTURE.LEFT2 ].Load( imgdir + "/left2.gif" );
			textureList[(int)TEXTURE.RIGHT  ].Load( imgdir + "/right.gif"  );
			textureList[(int)TEXTURE.RIGHT1 ].Load( imgdir + "/right1.gif" );
			textureList[(int)TEXTURE.RIGHT2 ].Load( imgdir + "/right2.gif" );
		}
		
		protected void LoadFromBMP(string imgdir)
		{
			System.Drawing.Bitmap sprite = Util.LoadBmp(imgdir + "/fullset.gif");
			
			// Integer division sizes each frame; a 96x128 sheet gives 32x32 frames, and leftover
			// pixels on the right or bottom are not used.
			int w = sprite.Width/3;
			int h = sprite.Height/4;
			
			System.Drawing.Bitmap bitmap = null;
			System.Drawing.Graphics g=null;
			System.Drawing.Rectangle region = new System.Drawing.Rectangle(0,0,w,h);
			
			for(int j=0; j<4;++j)
			{
				for(int i=0; i<3;++i)
				{
					bitmap = new System.Drawing.Bitmap(w, h);
					g = System.Drawing.Graphics.FromImage(bitmap);
					// Copies source rectangle (i*w, j*h, w, h) to the new bitmap's origin; for
					// example j=2, i=1 takes the frame at (w, 2h) into index 7, TOP2.
					g.DrawImage( sprite, region,
						i*w,j*h,w,h,
						System.Drawing.GraphicsUnit.Pixel );
			
					textureList[j*3+i].SetBitmap(bitmap);
					
					// The bitmap and its Graphics are disposed on each pass after SetBitmap, and
					// the sheet is disposed after the loop.
					bitmap.Dispose();
					g.Dispose();
				}
			}
			sprite.Dispose();
			
			// Forces a full garbage collection of all generations once the frames are built.
			GC.Collect(2);
		}
	}
}
