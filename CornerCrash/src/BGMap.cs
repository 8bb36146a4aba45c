/*
 * Holds one stage's background: a caller-supplied grid of chip numbers, a parallel grid of
 * movement-guide values, and the images for each chip kind. LoadBmp must run before Part is read,
 * because the image array stays null until then, and Dispose releases the images again. Static
 * tables turn a chip index into its BGType and a guide value into a Direct.
 */
using System;

namespace CornerCrash
{
  class BGMap : IDisposable
  {
		/// <summary>
		/// Has 17 entries, the same count and order as filenames, so entry i describes the chip
		/// whose image comes from filenames[i]; e.g. index 0 is BLOCK with the first image.
		/// </summary>
		private static BGType[] bgtypes = { BGType.BLOCK, BGType.NORMAL, BGType.NORMAL , BGType.CORNER , BGType.CORNER , BGType.CORNER , BGType.CORNER , 
																				BGType.NORMAL, BGType.NORMAL, BGType.NORMAL, BGType.NORMAL, BGType.TJIRO , BGType.TJIRO , BGType.TJIRO , BGType.TJIRO , 
																				BGType.JYUJIRO, BGType.GOAL};
		/// <summary>
		/// This order differs from the Direct enum: guide value 1 gives RIGHT although
		/// (int)Direct.RIGHT is 4, so guide values go through getBGDirects rather than a cast.
		/// </summary>
		private static Direct[] bgdirects = { Direct.VOID, Direct.RIGHT, Direct.TOP, Direct.LEFT, Direct.BOTTOM};
		
		public const int MAPCHIP_WIDTH = 112;
		public const int MAPCHIP_HEIGHT = 112;
		
    int [][] map;
		int [][] directmap;
		BGPart[] bgpart;
		string[] filenames = {  "douro/default.gif",
														"douro/douro1.gif",
														"douro/douro2.gif",
														"douro/douro-kado1.gif",
														"douro/douro-kado2.gif",
														"douro/douro-kado3.gif",
														"douro/douro-kado4.gif",
														"douro/douro-teisisen1.gif",
														"douro/douro-teisisen2.gif",
														"douro/douro-teisisen3.gif",
														"douro/douro-teisisen4.gif",
														"douro/Tjiro1.gif",
														"douro/Tjiro2.gif",
														"douro/Tjiro3.gif",
														"douro/Tjiro4.gif",
														"douro/+jiro.gif",
														"tatemono/gacco.gif"};
    public BGMap(int[][] pMap,int[][] pDMap)
    {
			// The caller's arrays are kept by reference, so later edits on either side are seen by
			// both.
			directmap = pDMap;
			map = pMap;
    }
		
		public void LoadBmp()
		{
			bgpart = new BGPart[filenames.Length];
			for (int i = 0; i < bgpart.Length; i++) {
				bgpart[i] = new BGPart();
				bgpart[i].LoadBmp("bgimg/" + filenames[i]);
			}
		}
		
		public BGMap.Direct getBGDirects(int val)
		{
			if(val < 0 || val >= bgdirects.Length)
			{
				throw new CornerCrashException( this, 
												System.Reflection.MethodInfo.GetCurrentMethod(),
												"移動方向定義マップの定義値が不正です。 (値 : " + val + "が指定されました。)");
			}
			return bgdirects[val];
		}

		/// <summary>
		/// 移動ガイドマップを返します
		/// </summary>
		public int[][] DirectMap
		{
			get { return this.directmap; }
		}

		/// <summary>
		/// 背景マップのチップ定義情報を返します
		/// </summary>
		public int[][] Map
		{
			get { return this.map; }
		}
		
		public BGPart[] Part
		{
			get { return bgpart; }
		}
		
		public BGMap.BGType[] BGTypes
		{
			get { return BGMap.bgtypes; }
		}

    public enum BGType
		{
			OVERLAP,
			NORMAL,
			BLOCK,
			TJIRO,
			JYUJIRO,
			CORNER,
			GOAL,
		}

    public enum Direct
		{
			VOID,
			TOP,
			BOTTOM,
			LEFT,
			RIGHT,
		}
		
		public void Dispose()
		{
			// A second call, or a call before LoadBmp, finds bgpart null and does nothing; entries
			// left null by a load that failed partway are skipped.
			if (bgpart != null) {
				foreach (BGPart p in bgpart) {
					if (p != null) {
						p.Dispose();
					}
				}
			}
			bgpart = null;
		}
  }
}
