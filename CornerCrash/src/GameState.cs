/*
 * Keeps the game's current Mode and stage number in one lazily created shared instance, which
 * starts in MAIN mode at stage 0 and whose State property reads and writes the mode without
 * checks.
 */
using Belvedex.Draw;
using Belvedex.Input;


namespace CornerCrash
{	
	internal class GameState
	{
		protected static GameState instance = null;
		
		public enum Mode {
			TITLE,
			MAIN,
			EVENT,
			STAGEEND,
			CLEAR,
			SHORTSTORY,
			NEXTSTAGE,
			GAMEOVER,
			GAMECLEAR,
			ENDING,
			STGSTART
		}
		
		private Mode mode;
		
		public int stage;
		
		protected GameState()
		{
			mode = Mode.MAIN;
			stage = 0;
		}
		
		public static GameState getInstance()
		{
			if (instance != null) return instance;
			instance = new GameState();
			return instance;
		}
		
		public Mode State
		{
			get { return mode; }
			set { mode = value; }
		}
	}
}
