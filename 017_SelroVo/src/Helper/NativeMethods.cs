using System;
using System.Runtime.InteropServices;

namespace SelroVo.Helper
{
    /// <summary>
    /// user32 calls that pass arguments between the programs' windows (WM_COPYDATA; dwData 1337
    /// arguments, 1338 start update check, 1339 close notifier). Windows only.
    /// </summary>
    public static class NativeMethods
    {
        public const int WM_COPYDATA = 0x4A;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string className, string windowName);
    }
}
