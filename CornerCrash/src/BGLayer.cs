/*
 * Draws the floor of a stage: the map's chip indexes are rendered once into one bitmap, that
 * bitmap becomes a texture, and the texture is blitted each frame shifted by the layer origin.
 * Init must run first, because it stores the map and the screen and sizes the layer from the map's
 * rows and columns. When a reference character is set, the origin inherited from BaseLayer is
 * recomputed before drawing, so the floor scrolls with that character. setRealPoint applies the
 * same origin to single floor parts.
 */
using System;
using Belvedex.Draw;
using Belvedex.System;
using System.Drawing;
using Belvedex;

namespace CornerCrash
{
	/// <summary>
	/// 床を表示するクラスです。
	/// </summary>
	class BGLayer : BaseLayer
	{
		/// <summary>
		/// マップ情報
		/// </summary>
		private BGMap BG;

		/// <summary>
		/// 一時保存用バッファ
		/// </summary>
		private Bitmap BGBitmap;

		/// <summary>
		/// 利用するスクリーン
		/// </summary>
		private Screen2DGl screen;

		/// <summary>
		/// 床のテクスチャ
		/// </summary>
		private GlTexture BGTexture;

		/// <summary>
		///  ドローコンテキスト
		/// </summary>
		private DrawContext MapContext;

		/// <summary>
		/// 床を初期化するメソッドです。
		/// </summary>
		/// <param name="pBG">表示するMapデータ</param>
		/// <param name="pscreen">表示するscreen</param>
		public void Init(BGMap pBG, Screen2DGl pscreen)
		{
			// Passes a null character, so this layer never recomputes its origin and draws at
			// whatever origin it holds, zero after construction.
			Init(pBG, null, pscreen);
		}

		/// <summary>
		/// 床を初期化するメソッドです。
		/// </summary>
		/// <param name="pBG">表示するMapデータ</param>
		/// <param name="character">基準点をしてするキャラクタ</param>
		/// <param name="pscreen">表示するスクリーン</param>
		public void Init(BGMap pBG, Character character, Screen2DGl pscreen)
		{
			this.BG = pBG;
			baseChar = character;
			screen = pscreen;

			MapContext = new DrawContext();
			MapContext.SetScreenSize(Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT);
			MapContext.SetClipRect(new Rect(0f, 0f, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT));
			MapContext.SetOffset(0f, 0f);
			// Layer size in pixels is columns times chip width by rows times chip height. Map
			// needs at least one row, because Map[0] gives the column count. With 25 columns of
			// 32-pixel chips the width would be 800.
			base.Init(BG.Map[0].Length*BGMap.MAPCHIP_WIDTH, BG.Map.Length*BGMap.MAPCHIP_HEIGHT);
		}

		/// <summary>
		/// 床を表示するメソッドです。
		/// </summary>
		private void DrawBGMap()
		{
			int y = BG.Map.Length;
			int x = BG.Map[0].Length;

			if (GameState.getInstance().State == GameState.Mode.TITLE)
			{
				return;
			}
			else if (GameState.getInstance().State == GameState.Mode.GAMEOVER)
			{
				return;
			}
			//イベント開始前の処理
			else if (GameState.getInstance().State == GameState.Mode.STGSTART)
			{
				return;
			}

			// The floor texture is built only on the first draw outside the title, game-over and
			// stage-start states; later calls go straight to the blit.
			if ( BGTexture == null )
			{
				BGTexture = new GlTexture();
				BGBitmap = new Bitmap( x*BGMap.MAPCHIP_WIDTH, y * BGMap.MAPCHIP_HEIGHT );

				Graphics g = Graphics.FromImage( BGBitmap );
				for ( int j = 0; j < y; ++j )
				{
					for ( int i = 0; i < x; ++i )
					{
						// A chip value must lie in 0 to Part.Length-1. Otherwise the half-built
						// bitmap is released and an exception stops the build.
						if (BG.Map[j][i]>=BG.Part.Length||BG.Map[j][i]<0)
						{
							g.Dispose();
							BGBitmap.Dispose();
							BGBitmap = null;
                            throw new CornerCrashException(this, System.Reflection.MethodBase.GetCurrentMethod(), "マップチップの値 "+BG.Map[ j ][ i ]+"は範囲外です。");
						}

						// One Part entry is shared by every cell holding the same chip value, so
						// its x and y end up at the last such cell drawn.
						BG.Part[ BG.Map [ j ][ i ] ].x = i * BGMap.MAPCHIP_WIDTH;
						BG.Part[ BG.Map[ j ][ i ] ].y = j * BGMap.MAPCHIP_HEIGHT;
						g.DrawImage( BG.Part[ BG.Map[ j ][ i ] ].Bmp,
										BG.Part[ BG.Map[ j ][ i ] ].x,
										BG.Part[ BG.Map[ j ][ i ] ].y ,
										BGMap.MAPCHIP_WIDTH, BGMap.MAPCHIP_HEIGHT );
					}
				}
			
				// Once the bitmap is copied into the texture it is disposed, and only the texture
				// is kept.
				BGTexture.SetBitmap( BGBitmap );
				BGBitmap.Dispose();
				BGBitmap = null;
				g.Dispose();
			}

			if ( basePointChar != null )
			{
				CnvCharPointToBasePoint();
			}
			// Drawing at the negated origin scrolls the floor: with basex 616, texture column 616
			// lands at screen x 0.
			screen.Blt( BGTexture, -basex, -basey );
		}

		/// <summary>
		/// BGParts位置更新処理
		/// </summary>
		/// <param name="bg">BGParts</param>
		public void setRealPoint( BGPart bg )
		{
			if ( basePointChar != null )
			{
				CnvCharPointToBasePoint();
			}

			// Turns a part's map position into a screen position using the floor's origin. For
			// example, part x 700 with basex 616 gives sprite x 84.
			bg.sprite.x = bg.x - basex;
			bg.sprite.y = bg.y - basey;
		}

		/// <summary>
		/// 床を表示するメソッドです。
		/// </summary>
		public override void DrawLayer()
		{
			DrawBGMap();
		}

		///<summary>
		///ＢＧマップの座標を再計算するメソッドです。
		///</summary>
		private void TransBGMap()
		{
			if ( basePointChar != null )
			{
				CnvCharPointToBasePoint();
			}
		}

		/// <summary>
		/// 計算の順序を定義するType値(控えめに書くと依存性次数)
		/// </summary>
		public override LayerType Type
		{
			get { return LayerType.BG; }
		}

		/// <summary>
		/// 後処理。
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			// The layer disposes the map it was given, so the caller must not use that BGMap
			// afterwards.
			BG.Dispose();
			MapContext = null;
			if ( BGTexture != null )
			{
				if ( BGTexture.Loaded )
				{
					// Release is called only on a texture that reports Loaded; any other texture
					// is just dropped.
					BGTexture.Release();
				}
				BGTexture = null;
			}
		}
	}
}
