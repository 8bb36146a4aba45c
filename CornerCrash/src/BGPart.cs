/*
 * Holds one drawable element: a sprite, the texture it shows, an optional bitmap and an x,y
 * position, all released in Dispose. Init stores the screen, calls the virtual LoadSprite so a
 * subclass can build its own sprite, then puts the given texture on that sprite and resets the
 * position to 0,0; setTexture simply reruns Init.
 */
using System;
using Belvedex.Draw;
using System.Drawing;

namespace CornerCrash
{
	/// <summary>
	/// 背景を構成する一つの要素,例えば階段とか窓とか、またキャラクタもこれに属する。
	/// 背景に移る景色は背景ではないので違う
	/// </summary>
	class BGPart:IDisposable
	{
		protected GlTexture texture;
		protected Screen2DGl screen;
		protected Bitmap bmp;
		public	BaseSprite	sprite;
		public	int	x;
		public	int	y;

		/// <summary>
		/// Leaves sprite null until Init runs, and Dispose tolerates that.
		/// </summary>
		public BGPart()
		{
		}

		public BGPart(Screen2DGl pscreen)
		{
			Init(pscreen,null);
		}

		public BGPart(Screen2DGl pscreen,GlTexture ptexture)
		{
			Init(pscreen,ptexture);
		}

		protected void Init(Screen2DGl pscreen,GlTexture ptexture)
		{
			screen = pscreen;

			LoadSprite();

			texture=ptexture;

			sprite.setTexture( texture );

			x= 0;
			y=0;
		}

		public virtual void LoadSprite()
		{
			sprite = new BaseSprite( screen );
		}
		public void LoadBmp(string filename)
		{
			bmp = Util.LoadBmp( filename );
		}

		public void setTexture(Screen2DGl pscreen,GlTexture ptexture)
		{
			Init(pscreen,ptexture);
		}

		public Bitmap Bmp
		{
			get{ return bmp;}
		}

		public void Dispose()
		{
			if( texture != null )
			{
				if( texture.Loaded )
					texture.Dispose();
			}
			texture=null;
			if( bmp != null )
			{
				bmp.Dispose();
			}
			bmp=null;
			if( sprite != null )
			{
				sprite.Dispose();
			}
			sprite=null;
		}

	
	}
}
