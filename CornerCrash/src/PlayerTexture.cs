/*
 * Builds one shared set of twelve player animation textures on first request. getInstance creates
 * the instance and loads it from charimg/player; Load allocates one GlTexture per TEXTURE slot,
 * then fills them either by slicing a single fullset.gif sheet or from twelve separate gif files.
 * IsChangeDirection reads the shared instance, so getInstance must have run first.
 */
using System;
using System.Drawing;
using Belvedex.System;
using Belvedex.Draw;

namespace CornerCrash
{
	class PlayerTexture:CharacterTexture
	{
		private const string icondir="charimg/icon";

		protected static PlayerTexture instance;
		/// <summary>
		/// The aliases reuse the first twelve values, so MAX stays 12; each group of three is a
		/// base frame followed by its 2 and 1 variants, in the order bottom, left, top, right.
		/// </summary>
		public enum TEXTURE
		{
			BOTTOM = 0,
			BOTTOM2,
			BOTTOM1,
			LEFT,
			LEFT2,
			LEFT1,
			TOP,
			TOP2,
			TOP1,
			RIGHT,
			RIGHT2,
			RIGHT1,
			MAX,
			// PlayerChar の名前（他キャラと同じコマ順）
			FRONTFACE2CENTER = BOTTOM,
			FRONTFACE2LEFT_LEFTFOOT = BOTTOM2,
			FRONTFACE2RIGHT_RIGHTFOOT = BOTTOM1,
			LEFTFACE2LEFT_LEFTFOOT = LEFT2,
			LEFTFACE2RIGHT_RIGHTFOOT = LEFT1,
			BACKFACE2LEFT_LEFTFOOT = TOP2,
			BACKFACE2RIGHT_RIGHTFOOT = TOP1,
			RIGHTFACE2LEFT_LEFTFOOT = RIGHT2,
			RIGHTFACE2RIGHT_RIGHTFOOT = RIGHT1,
		}

		public static PlayerTexture getInstance()
		{
			string imgdir = "charimg/player";
			if( instance != null )
				return instance;

			instance = new PlayerTexture();
			instance.Load(imgdir);
			return instance;
		}

		/// <summary>
		/// instance is null until getInstance runs, and calling through it then throws
		/// NullReferenceException.
		/// </summary>
		public static bool IsChangeDirection( PlayerTexture.TEXTURE now , int past )
		{
			return PlayerTexture.instance.IsChangeDirection((int)now, past );
		}


		protected void Load(string imgdir)
		{
			textureList=new GlTexture[(int)TEXTURE.MAX];
			textureList[(int)TEXTURE.TOP]=new GlTexture();
			textureList[(int)TEXTURE.TOP1]=new GlTexture();
			textureList[(int)TEXTURE.TOP2]=new GlTexture();
			textureList[(int)TEXTURE.BOTTOM]=new GlTexture();
			textureList[(int)TEXTURE.BOTTOM1]=new GlTexture();
			textureList[(int)TEXTURE.BOTTOM2]=new GlTexture();
			textureList[(int)TEXTURE.LEFT]=new GlTexture();
			textureList[(int)TEXTURE.LEFT1]=new GlTexture();
			textureList[(int)TEXTURE.LEFT2]=new GlTexture();
			textureList[(int)TEXTURE.RIGHT]=new GlTexture();
			textureList[(int)TEXTURE.RIGHT1]=new GlTexture();
			textureList[(int)TEXTURE.RIGHT2]=new GlTexture();
			// Checked through Util.IsExist, so the archive is searched when an archiver is set.
			if(  Util.IsExist( imgdir + "/fullset.gif" ) )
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
			textureList[(int)TEXTURE.TOP].Load(imgdir+"/top.gif");
			textureList[(int)TEXTURE.TOP1].Load(imgdir+"/top1.gif");
			textureList[(int)TEXTURE.TOP2].Load(imgdir+"/top2.gif");
			textureList[(int)TEXTURE.BOTTOM].Load(imgdir+"/bottom.gif");
			textureList[(int)TEXTURE.BOTTOM1].Load(imgdir+"/bottom1.gif");
			textureList[(int)TEXTURE.BOTTOM2].Load(imgdir+"/bottom2.gif");
			textureList[(int)TEXTURE.LEFT].Load(imgdir+"/left.gif");
			textureList[(int)TEXTURE.LEFT1].Load(imgdir+"/left1.gif");
			textureList[(int)TEXTURE.LEFT2].Load(imgdir+"/left2.gif");
			textureList[(int)TEXTURE.RIGHT].Load(imgdir+"/right.gif");
			textureList[(int)TEXTURE.RIGHT1].Load(imgdir+"/right1.gif");
			textureList[(int)TEXTURE.RIGHT2].Load(imgdir+"/right2.gif");
		}


		protected void LoadFromBMP(string imgdir)
		{
			Bitmap bp = Util.LoadBmp(imgdir + "/fullset.gif" );
					
			// Integer division into a 3 by 4 grid: a 96 by 128 sheet gives 32 by 32 frames, and
			// leftover pixels on the right or bottom are ignored.
			int width =bp.Width/3;
			int height =bp.Height/4;

			Bitmap elm=null;
			Graphics elmg=null;
			Rectangle src=new Rectangle(0,0,width,height);
			for(int i=0;i<4;i++)
			{
				for(int j=0;j<3;j++)
				{
					elm = new Bitmap(width,height);
					elmg=Graphics.FromImage(elm);
					// Copies column j, row i into the new frame at 0,0; for i = 2, j = 1 the
					// source starts at (width, 2*height) and the frame goes to slot 7, TOP2.
					elmg.DrawImage(bp,src,j*width,i*height,width,height,GraphicsUnit.Pixel);
						
					textureList[(i*3)+j].SetBitmap( elm );
					elm.Dispose();
					elmg.Dispose();
				}
			}
			bp.Dispose();

			GC.Collect( 2 );
		}
		
	}
}
