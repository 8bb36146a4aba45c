/*
 * Holds the state every layer shares: map size in pixels, the screen origin, an optional character
 * the origin follows, and a character list. Subclasses override DrawLayer, Control, Type and
 * Dispose. They call CnvCharPointToBasePoint before turning map positions into screen positions.
 */
using System;
using System.Collections.Generic;
using Belvedex;
using Belvedex.Draw;

namespace CornerCrash
{
	/// <summary>
	/// 基底クラスです。基本的にMapはBaseLayerから持つ。
	/// </summary>
	class BaseLayer : IDisposable
	{
		/// <summary>
		/// The kinds of layer; each subclass reports one of these through Type.
		/// </summary>
		public enum LayerType
		{
			BASE = 0,
			BG = 1,
			CHARACTER = 2,
			POINTPRT = 3,
			EVENTEXEC = 4,
			LIMITTIME = 5,
			TITLE = 6,
			COUNTER = 7,
			BLIND = 8,
		};

		private int width;
		private int height;

		/// <summary>
		/// 画面表示の際の原点情報
		/// </summary>
		protected int basex;
		/// <summary>
		/// 画面表示の際の原点情報
		/// </summary>
		protected int basey;
		/// <summary>
		/// 画面表示の際の原点情報。
		/// キャラクタのポインタ
		/// </summary>
		protected Character basePointChar;

		/// <summary>
		/// このレイヤーに表示、ないし影響を与える
        /// キャラクタの可変配列
		/// </summary>
		protected List<Character> characters;

		public BaseLayer()
		{
			Init(0, 0);
		}

		public BaseLayer(int w, int h)
		{
			Init(w, h);
		}

		public virtual void Init(int w, int h)
		{
			// Init writes the fields directly, so unlike the Width and Height setters it does not
			// clamp negative values to zero.
			this.width = w;
			this.height = h;
		}

		/// <summary>
		/// 床を描画します。
		/// </summary>
		public virtual void DrawLayer() { }

		/// <summary>
		/// 画面表示の際の原点情報を更新。
		/// </summary>
		protected void CnvCharPointToBasePoint()
		{
			if ( basePointChar != null )
			{
				// Centers the origin on the character and clamps it to the map. A character at x
				// 1000 with sprite width 32 gives 1000 + 16 - 400 = 616. That value is kept if 616
				// plus the window width fits inside Width; otherwise it is moved back so the
				// window's right edge meets the map edge.
				basex = basePointChar.x + basePointChar.sprite.width / 2 - 400;
				basey = basePointChar.y + basePointChar.sprite.height / 2 - 300;
				// The right and bottom clamps are checked only when the left or top clamp did not
				// apply.
				if ( basex < 0 ) { basex = 0; }
				else if ( basex + Util.WINDOWSCREENWIDTH > Width ) { basex = Width - Util.WINDOWSCREENWIDTH; }
				if ( basey < 0 ) { basey = 0; }
				else if ( basey + Util.WINDOWSCREENHEIGHT > Height ) { basey = Height - Util.WINDOWSCREENHEIGHT; }
			}
		}

		/// <summary>
		/// MapWidth
		/// </summary>
		public int Width
		{
			get { return width; }
			set { if ( value >= 0 ) { width = value; } else { width = 0; } }
		}

		/// <summary>
		/// MapHeight
		/// </summary>
		public int Height
		{
			get { return height; }
			set { if ( value >= 0 ) { height = value; } else { height = 0; } }
		}

		public virtual void Control() { }

		/// <summary>
		/// basePointChar
		/// </summary>
		public Character baseChar
		{
			// Write-only. The character set here is the one the origin follows, and null stops the
			// origin from changing.
			set { basePointChar = value; }
		}

		/// <summary>
		/// 計算の順序を定義するType値(控えめに書くと依存性次数)
		/// </summary>
		public virtual LayerType Type
		{
			get { return LayerType.BASE; }
		}

		public List<Character> Characters
		{
			get
			{
				return this.characters;
			}
			set
			{
				this.characters = value;
			}
		}

		/// <summary>
		/// 後処理。
		/// </summary>
		public virtual void Dispose()
		{
			basePointChar = null;
		}
	}
}
