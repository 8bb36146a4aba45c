/*
 * Finds the directions a character may turn toward from a junction tile and picks one at random.
 * setupTable clears the count, then fills the table only when the character stands on a CORNER,
 * TJIRO or JYUJIRO chip and fits inside it, adding each in-bounds neighbour that is not BLOCK in
 * the order top, bottom, left, right; IsCorner and getTurnDirection read that result.
 */
using System;
using System.Drawing.Imaging;

namespace CornerCrash
{
	class TurnDirection
	{
		private Character.NowDirection[] table;
		private int						max;
		public TurnDirection()
		{
			table = new Character.NowDirection[4];
			max		=	0;
		}

		/// <summary>
		/// 移動可能なDirectionのテーブルを作る
		/// </summary>
		public void setupTable(Character charp,BGMap map)
		{
			int	curmapX = charp.x / BGMap.MAPCHIP_WIDTH;
			int curmapY = charp.y / BGMap.MAPCHIP_HEIGHT;
			max = 0;

			if( map.BGTypes[map.Map[curmapY][curmapX]] != BGMap.BGType.CORNER
				&&map.BGTypes[map.Map[curmapY][curmapX]] != BGMap.BGType.TJIRO
				&&map.BGTypes[map.Map[curmapY][curmapX]] != BGMap.BGType.JYUJIRO
				)
			{
				return;
			}

			// The right edge must fall in the same chip: if chips were 32 pixels wide, x = 32 with
			// width 32 gives 1 versus 2, so no directions are offered.
			if( charp.x / BGMap.MAPCHIP_WIDTH != (charp.x + charp.sprite.width) / BGMap.MAPCHIP_WIDTH )
			{
				return;
			}
			if( charp.y / BGMap.MAPCHIP_HEIGHT != (charp.y + charp.sprite.height) / BGMap.MAPCHIP_HEIGHT )
			{
				return;
			}

			// 上へ
			if( curmapY > 0 )
			{
				if( map.BGTypes[map.Map[curmapY-1][curmapX]] != BGMap.BGType.BLOCK )
				{
					table[max++] = Character.NowDirection.TOP;
				}
			}

			// 下へ
			if( curmapY < map.Map.Length-1 )
			{
				if( map.BGTypes[map.Map[curmapY+1][curmapX]] != BGMap.BGType.BLOCK )
				{
					table[max++] = Character.NowDirection.BOTTOM;
				}
			}

			// 左へ
			if ( curmapX > 0 )
			{
				if( map.BGTypes[map.Map[curmapY][curmapX-1]] != BGMap.BGType.BLOCK )
				{
					table[max++] = Character.NowDirection.LEFT;
				}
			}
			
			// 右へ
			if ( curmapX < map.Map[curmapY].Length-1 )
			{
				if( map.BGTypes[map.Map[curmapY][curmapX+1]] != BGMap.BGType.BLOCK )
				{
					table[max++] = Character.NowDirection.RIGHT;
				}
			}
				
		}

		/// <summary>
		/// 移動可能な方向があるか
		/// </summary>
		public bool IsCorner()
		{
			if( max > 0 )
				return true;
			return false;
		}

		/// <summary>
		/// 乱数テーブルを作りランダムに方向を返す
		/// </summary>
		/// <param name="rnd">乱数クラスのインスタンスコールごとに乱数を返す</param>
		public Character.NowDirection getTurnDirection(Random rnd)
		{
			if( max == 0 )
				return Character.NowDirection.VOID;

			
			// Random.Next is non-negative, so the remainder stays in 0..max-1; with max 3, a draw
			// of 10 picks table[1].
			int point= rnd.Next();
			point %= max;
			return table[point];


		}

		
	}
}
