/*
 * Runs one timed full-screen red overlay with a hit sound, advanced one tick per ExecEffect call.
 * The shared static screen must be set through InitScreen before any effect runs. stat moves from
 * READY to RUNNING on the first call and to END once time reaches the type's limit.
 */
using System;
using Belvedex.Draw;
using Belvedex.Sound;

namespace CornerCrash
{
	class Effect : IDisposable
	{
		public enum EffectType
		{
			DEFAULT = 0,
			BLOOD = 1,
		}
		public enum Stat
		{
			READY = 0,
			START = 1,
			RUNNING = 2,
			END = 3,
		}
		public enum Time
		{
			FLASHEND = 10,
			BLOODEND = 60,
		}

		private static Screen2DGl screen;	// スクリーン、全共通
		private Stat stat;
		private EffectType type;
		private int time;
		private Sound sound;

		public Effect(EffectType val)
		{
			stat = Stat.READY;
			time = 0;
			type = val;
		}

		public static void InitScreen(Screen2DGl pscreen)
		{
			screen = pscreen;
		}

		public void ExecEffect()
		{
			switch (type) {
			case EffectType.DEFAULT:
				FlashEffect();
				break;
			case EffectType.BLOOD:
				KnifeEffect();
				break;
			}
		}

		/// <summary>
		///  画面フラッシュエフェクト
		/// </summary>
		public void FlashEffect()
		{
			// The first call starts the sound; it is released when the effect ends or in Dispose.
			if (stat == Stat.READY) {
				stat = Stat.RUNNING;		// READY解除
				sound = new Sound();
				sound.Load("sound/tm2_hit004.wav");
				sound.Volume = 0.5f;
				sound.Play();
			}
			
			time++;
			// Drawing only on even ticks makes the flash blink: ticks 2, 4, 6, 8 and 10 draw
			// before FLASHEND ends it.
			if ( (time%2)==0 ) {
				int r, g, b, a;
				// The current color is saved and restored so the red overlay does not change later
				// drawing.
				screen.GetColor(out r, out g, out b, out a);
				screen.SetColor(255,0,0,128);
				screen.DrawPolygon(0, 0, Util.WINDOWSCREENWIDTH, 0, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT, 0, Util.WINDOWSCREENHEIGHT);
				screen.SetColor(r, g, b, a);
			}

			if (time >= (int)Time.FLASHEND) {
				stat = Stat.END;
				sound.Release();
				sound = null;
			}
		}

		///<summary>
		/// 被ダメーエフェクト(ナイフで切られてちるちる感)
		///</summary>
		public void KnifeEffect()
		{
			if (stat == Stat.READY) {
				stat = Stat.RUNNING;		// READY解除
				sound = new Sound();
				sound.Load("sound/tm2_hit004.wav");
				sound.Volume = 0.5f;
				sound.Play();
			}
			// Unlike the flash, the overlay is drawn on every one of its 60 ticks.
			time++;
			int r, g, b, a;
			screen.GetColor(out r, out g, out b, out a);
			screen.SetColor(255, 0, 0, 128);
			screen.DrawPolygon(0, 0, Util.WINDOWSCREENWIDTH, 0, Util.WINDOWSCREENWIDTH, Util.WINDOWSCREENHEIGHT, 0, Util.WINDOWSCREENHEIGHT);
			screen.SetColor(r, g, b, a);

			if (time >= (int)Time.BLOODEND) {
				stat = Stat.END;
				sound.Release();
				sound = null;
			}
		}

		#region getter & setter
		public Stat EffectStat
		{
			get { return stat;}
		}
		#endregion
		#region IDisposable メンバ

		public void Dispose()
		{
			if (sound != null) {
				if (sound.Loaded) {
					sound.Release();
				}
				sound = null;
			}
		}

		#endregion
	}
}
