/*
 * Shared game constants: pixel sizes for the window, message window and event window, character
 * type ids, archive name and password strings, event timing and character distance bases, and font
 * widths.
 */
namespace CornerCrash
{
	class CornerCrashDefine
	{
		// ウィンドウの大きさ
		public const int WINDOW_WIDTH = 800;	
		public const int WINDOW_HEIGHT = 600;	
		// メッセージウィンドウの大きさ
		public const int MSG_WINDOW_WIDTH = 800;
		public const int MSG_WINDOW_HEIGHT = 200;
		public const int MSG_WINDOW_LINECNT = 5;
		// イベントウィンドウの大きさ
		public const int EVENT_WINDOW_WIDTH = 800;
		public const int EVENT_WINDOW_HEIGHT = 300;

		/// <summary>
		/// Values count up from VOID = 0, so Player is 1 and Uho is 5.
		/// </summary>
		public enum characterType
		{
			VOID = 0,
			Player,
			Onyanoko,
			Onyanoko2,
			Yandere,
			Uho,
			Kaisyain,
			Police,
			BaseTypeEnd,
			TypeEnd,
		};


		public const string		zipPass							=	"gep";
		public const string		ArchiveFile						=	"archive";

		public const int		EVENTEXEC_TIME_BASE					=	30;
		public const int		CHAR_DISTANCE_BASE					=	16;
		
		public const int		BIGFONT_WIDTH						=	80;
		public const int		SMALLFONT_WIDTH						=	18;

	}
}
