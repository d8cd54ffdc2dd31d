using System;
using System.Windows.Forms;

namespace OPView
{
    static class Program
    {
        /// <summary>
        /// The /portable switch keeps the INI file beside OPView.exe. It must be set before
        /// formMain's constructor loads the settings.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            HlpMain.Settings.IsPortable = CmdLine.ExtractSwitch(ref args, "portable");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new formMain());
        }
    }
}
