/*
 * Variant of OnyanokoBase that supplies only its character type, the folder its sprite images come
 * from and an event key string, leaving all behaviour to the base class.
 */
using System;

using Belvedex;
using Belvedex.Draw;

namespace CornerCrash
{
	class Onyanoko2 : OnyanokoBase
	{
		private enum addPoint
		{
			DEFAULT = 50
		}

		private int[] speed = new int[] {8,10,4, 0,2};

		public Onyanoko2(Screen2DGl pscreen, BGMap pMap) : 
			base(pscreen, pMap)
		{
		}

		public override CornerCrashDefine.characterType UniqCharType
		{
			get
			{
				return CornerCrashDefine.characterType.Onyanoko2;
			}
		}

		protected override String ImageDir
		{
			get
			{
				return "charimg/onyanoko2";
			}
		}

		protected override String HimeiEvtKey
		{
			get
			{
				return "himei2";
			}
		}
	}
}
