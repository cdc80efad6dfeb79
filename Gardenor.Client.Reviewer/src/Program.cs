/*
 * Enables visual styles, selects GDI text rendering for new controls, then runs MainForm as the
 * application's window until it closes.
 */
using System;
using System.Windows.Forms;

namespace Gardenor.Client.Reviewer
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
