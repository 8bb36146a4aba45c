using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Belvedex.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CornerCrash.Tests
{
	/// <summary>
	/// A fresh game: the singletons are dropped, MainWindow is shown and loaded, and the tests
	/// drive its timers one tick at a time.
	/// </summary>
	class Game : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		public readonly MainWindow Window;

		public Game()
		{
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			foreach (Type t in new[] { typeof(GameState), typeof(GameEventMng), typeof(SinarioEngine), typeof(LimitTimes),
					typeof(FlagConditionTbl), typeof(HitEvtDefTbl), typeof(EffectLayer), typeof(EventImageWindow) }) {
				t.GetField("instance", Any).SetValue(null, null);
			}
			Release(Keys.Space, Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Z, Keys.LButton);
			Window = new MainWindow();
			Window.Show();
			Window.Text = "CornerCrashTest";
			for (int i = 0; i < 10; i++) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// No window manager runs under Xvfb: the window is focused from outside.
			Process.Start("xdotool", "search --sync --name CornerCrashTest windowfocus --sync").WaitForExit(10000);
			for (int i = 0; i < 50 && !FormInfo.getInstance().IsActive; i++) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Timer("maintimer").Stop();
		}

		public static T Get<T>(object o, string name)
		{
			Type t = o.GetType();
			while (t.GetField(name, Any) == null) t = t.BaseType;
			return (T)t.GetField(name, Any).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			Type t = o.GetType();
			while (t.GetField(name, Any) == null) t = t.BaseType;
			t.GetField(name, Any).SetValue(o, value);
		}

		System.Windows.Forms.Timer Timer(string name)
		{
			return Get<System.Windows.Forms.Timer>(Window, name);
		}

		public PlayerChar Player { get { return Get<PlayerChar>(Window, "player"); } }
		public List<BaseLayer> Layers { get { return Get<List<BaseLayer>>(Window, "LayerList"); } }
		public T Layer<T>() where T : BaseLayer { return (T)Layers.Find(l => l is T); }
		public GameState.Mode State { get { return GameState.getInstance().State; } }

		/// <summary>
		/// Puts the player facing pdir and the stage 1 girl walking right, for a bump next tick.
		/// </summary>
		public PlayerChar PlaceForBump(int px, int py, Character.NowDirection pdir, int ox, int oy)
		{
			PlayerChar p = Player;
			Character ony = Layer<CharacterLayer>().Characters.Find(c => c.UniqCharType == CornerCrashDefine.characterType.Onyanoko);
			p.x = px; p.y = py;
			Set(p, "nowdirect", pdir);
			ony.x = ox; ony.y = oy;
			Set(ony, "nowdirect", Character.NowDirection.RIGHT);
			Set(ony, "movewait", 10);
			return p;
		}

		/// <summary>
		/// One tick of whichever timer the game runs now.
		/// </summary>
		public void Tick(int n = 1)
		{
			for (int i = 0; i < n; i++) {
				string name = Timer("SSTimer").Enabled ? "SSTimer_Tick" : "maintimer_Tick";
				typeof(MainWindow).GetMethod(name, Any).Invoke(Window, new object[] { null, EventArgs.Empty });
			}
		}

		public void TickUntil(GameState.Mode mode, int max = 100)
		{
			for (int i = 0; i < max && State != mode; i++) Tick();
			Assert.Equal(mode, State);
		}

		/// <summary>
		/// Holds the key for a few ticks, then lets it go for long enough to be seen up.
		/// </summary>
		public void Press(Keys key, int ticks = 3)
		{
			InputState.SetKey((int)key, true);
			Tick(ticks);
			InputState.SetKey((int)key, false);
			Tick(4);
		}

		/// <summary>
		/// Clicks the left mouse button until the state is reached.
		/// </summary>
		public void ClickUntil(GameState.Mode mode, int max = 100)
		{
			for (int i = 0; i < max && State != mode; i++) Press(Keys.LButton, 2);
			Assert.Equal(mode, State);
		}

		/// <summary>
		/// From the title through the opening story to play on stage 1.
		/// </summary>
		public void StartStage1()
		{
			// The title takes no key for 30 ticks after a game.
			for (int i = 0; i < 10 && State == GameState.Mode.TITLE; i++) Press(Keys.Space);
			ClickUntil(GameState.Mode.STGSTART);
			Press(Keys.Space);
			TickUntil(GameState.Mode.MAIN);
		}

		/// <summary>
		/// From play on stage 1 through the goal and the story to play on stage 2.
		/// </summary>
		public void StartStage2()
		{
			ReachGoal();
			Press(Keys.Space);
			ClickUntil(GameState.Mode.STGSTART);
			Press(Keys.Space);
			TickUntil(GameState.Mode.MAIN);
		}

		/// <summary>
		/// Puts the player on the goal (the same cell on both maps) and waits out the clear
		/// screen's first frames, which let one key go by.
		/// </summary>
		public void ReachGoal()
		{
			Player.x = 680; Player.y = 568;
			TickUntil(GameState.Mode.CLEAR, 3);
			Tick(2);
		}

		public static void Release(params Keys[] keys)
		{
			foreach (Keys k in keys) InputState.SetKey((int)k, false);
			Thread.Sleep(110);
		}

		public void Dispose()
		{
			Release(Keys.Space, Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Z, Keys.LButton);
			Window.Dispose();
		}
	}
}
