/*
 * Holds one shared zip archiver that other code sets and reads through Archiver; it stays null
 * until assigned.
 */
using Belvedex.System;
using Belvedex.Draw;

namespace CornerCrash
{
	class FileArchiverSingleton
	{
		Belvedex.System.FileArchiverZip val;
		private static FileArchiverSingleton instance = null;

		#region Constructors
		/// <summary>
		/// コンストラクタ / static なコンストラクタではありません
		/// </summary>
		private FileArchiverSingleton()
		{
		}
		#endregion
		#region members

		/// <summary>
		/// 唯一のインスタンスを取得
		/// </summary>
		/// <returns></returns>
		public static FileArchiverSingleton getInstance()
		{
			// The single instance is created on first request and reused afterwards.
			if (instance == null) {
				instance = new FileArchiverSingleton();
			}
			return instance;
		}
		#endregion
		public Belvedex.System.FileArchiverZip Archiver
		{
			get { return val; }
			set { val = value; }
		}
	}

}
