/*
 * Entry point that applies Windows Forms visual styles and the UI language, then passes the
 * arguments on and returns that handler's result as the exit code.
 */
namespace ElteVex
{
    static class FSNCheckAdmin
    {
        static int Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            SelroVo.Helper.Localization.SetUILanguage();
            return SelroVo.Admin.Commands.ExecuteCommandLineArgs(args);
        }
    }
}
