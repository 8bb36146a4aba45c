/*
 * Runs MainWindow as the application's main form with visual styles enabled, returning when that
 * form closes.
 */
using System;
using System.Windows.Forms;

namespace CornerCrash
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }
    }
}
