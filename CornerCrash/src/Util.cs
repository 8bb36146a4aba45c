/*
 * Static helpers: map text becomes rows of two-digit hex numbers, message text is wrapped to the
 * window width, byte arrays are decoded, and bitmaps are loaded or drawn onto another bitmap,
 * optionally with alpha. IsExist uses the FileArchiverSingleton archiver when one is set and
 * FileSys otherwise, and LoadBmp goes through it. The private instance only serves as the object
 * passed to the exception LoadBmp throws.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing;
using Belvedex.System;
using Belvedex.Ytl;

namespace CornerCrash
{
	class Util
	{
		// ウィンドウの大きさ
		public const int WINDOWSCREENWIDTH = CornerCrashDefine.WINDOW_WIDTH;
		public const int WINDOWSCREENHEIGHT = CornerCrashDefine.WINDOW_HEIGHT;

		static void GenInstance()
		{
			if( instance == null )
			{
				instance = new Util();
			}
		}

		/// <summary>
		/// Every line, the last included, gets a trailing \n, which the row conversion relies on.
		/// </summary>
		public static string LoadMapDataFromFile(string filename)
		{
			string	line;
			string	linestr="";
			using( StreamReader sr = new StreamReader(filename) )
			{
				while( null != ( line = sr.ReadLine() ) )
				{
					linestr += (line+"\n");
				}
			}
			return linestr;
		}

		public static int[][] CnvMapDataFromStr(string mapdatastr)
		{
			string[] linestr =mapdatastr.Split("\n".ToCharArray());
			return CnvMapDataFromStr(linestr);
		}



		public static int[][] CnvMapDataFromStr(string[] mapdatastrrows)
		{
			// Splitting text that ends in \n leaves a final empty element, which Length-1 drops;
			// input without a trailing newline loses its last real row.
			int[][] mapdataary = new int[mapdatastrrows.Length-1][];
			string	mapdatastr;
			int[]	anysymbolary;

			for( int ix=0;ix<mapdatastrrows.Length-1;ix++ )
			{
				mapdatastr = mapdatastrrows[ix];
				anysymbolary = new int[mapdatastr.Length/2];
				for( int iy=0;iy<anysymbolary.Length;iy++ )
				{
					// Two hex digits per cell: 0A1F gives 10 and 31; an odd final character is
					// ignored.
					anysymbolary[iy] = Convert.ToInt32(mapdatastr.Substring(iy*2,2),16);
				}
				mapdataary[ix] = anysymbolary;
			}
			return mapdataary;
		}


		/// <summary>
		/// 文章列の長さを微調整する
		/// </summary>
		/// <param name="msg">文章</param>
		/// <param name="fontwidth">一文字の幅</param>
		public static string DispStringBuild(string msg,int fontwidth)
		{
			int	onelinestartpnt = 0;
			int dispcnt         = 0;
			int brpos           = 0;

			// Characters per line are the window width over the font width, minus 2: 800/18 = 44,
			// so 42 for the small font, and 800/80 = 10, so 8 for the big one.
			dispcnt     = WINDOWSCREENWIDTH/fontwidth;
			dispcnt    -= 2;
			

			

			StringBuilder	dispmsg=new StringBuilder();
			while(true)
			{
				// Each pass emits one line: an overlong segment is cut at dispcnt, a shorter one
				// is copied up to its newline, a newline at index 0 is dropped, and once no
				// newline remains the tail is cut into dispcnt pieces. With dispcnt 8, ABCDEFGHIJ
				// becomes ABCDEFGH, a newline, then IJ.
				brpos = msg.IndexOf("\n",onelinestartpnt);
				if( brpos - onelinestartpnt > dispcnt )
				{
					dispmsg.Append(msg.Substring(onelinestartpnt,dispcnt));
					dispmsg.Append("\n");
					onelinestartpnt += dispcnt;
				}
				else if( brpos > 0 )
				{
					dispmsg.Append(msg.Substring(onelinestartpnt,brpos-onelinestartpnt));
					dispmsg.Append("\n");
					onelinestartpnt = brpos + 1;
				}
				else if( brpos == 0 )
				{
					onelinestartpnt = brpos +1;	
				}
				else
				{
					if( msg.Length - onelinestartpnt > dispcnt )
					{
						dispmsg.Append(msg.Substring(onelinestartpnt,dispcnt));
						dispmsg.Append("\n");
						onelinestartpnt += dispcnt;
					}
					else
					{
						dispmsg.Append(msg.Substring(onelinestartpnt));
						break;
					}
				}
			}
			// Only an empty result falls back to the raw message: a lone \n skips its newline,
			// appends nothing and is returned unchanged.
			if( dispmsg.Length == 0 )
			{
				dispmsg.Append(msg);
			}
			return dispmsg.ToString();
		}


		/// <summary>
		/// UTF-8コードのbyte列を文字列に変換する
		/// </summary>
		public static string CnvByteArrayToUTF8Str(byte[] buff)
		{
			return Encoding.UTF8.GetString(buff);
		}

		public static string CnvByteArrayToStr(byte[] buff)
		{
			return Encoding.ASCII.GetString(buff);
		}

		/// <summary>
		/// ビットマップファイルを読み込みます
		/// </summary>
		/// <returns>読み込んだビットマップファイルを返す</returns>
		public static Bitmap LoadBmp(string path)
		{
			GenInstance();
			if( !IsExist(path))
			{
				throw new CornerCrashException( Util.instance, System.Reflection.MethodBase.GetCurrentMethod(), "ファイル " + path + "が見つかりません。" );
			}

			byte[] Buff=null;
			if(IsExist(path))
			{
				Buff = FileSys.Read(path);
			}
			// The MemoryStream is not disposed; GDI+ requires the source stream to stay open for
			// the Bitmap's lifetime.
			return new System.Drawing.Bitmap( new MemoryStream(Buff) );
		}

		public static Bitmap LoadBmp(Bitmap screen, Bitmap bmp, int x, int y)
		{
			Graphics g=Graphics.FromImage(screen);
			g.DrawImage(bmp, x, y, bmp.Width, bmp.Height);
			g.Dispose();
			return screen;
		}
		public static Bitmap LoadBmp(Bitmap screen, Bitmap bmp, int x, int y, float alpha)
		{
			
			// Identity matrix with the alpha entry scaled: alpha 0.5 halves every pixel's opacity
			// when drawn.
			ColorMatrix cmatrix = new ColorMatrix();
			cmatrix.Matrix00=1; cmatrix.Matrix11=1; cmatrix.Matrix22=1; cmatrix.Matrix33=alpha; cmatrix.Matrix44=1;
			
			System.Drawing.Imaging.ImageAttributes iAttr = new System.Drawing.Imaging.ImageAttributes();
			iAttr.SetColorMatrix(cmatrix);

			Graphics g=Graphics.FromImage(screen);
			g.DrawImage(bmp,new System.Drawing.Rectangle(x, y, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height,
				GraphicsUnit.Pixel, iAttr);
			g.Dispose();
			iAttr.Dispose();
			return screen;
		}

		/// <summary>
		/// ファイルが存在しているかを判定します。
		/// </summary>
		public static bool IsExist(string filename)
		{
			if( FileArchiverSingleton.getInstance().Archiver == null )
			{
				return FileSys.IsExist(filename);
			}
			return FileArchiverSingleton.getInstance().Archiver.IsExist(filename);
		}

		private static Util instance;
	}
}
