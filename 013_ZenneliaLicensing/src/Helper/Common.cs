using System;
using System.Runtime.InteropServices;
using System.Windows;
using Zennelia.Security;

namespace Zennelia.Licensing.Helper
{
    internal static class Common
    {
        /// <summary>
        /// The crypted customer licence (the system licence file).
        /// </summary>
        internal static string CryptedKeyFilePath => LicenseData.SystemLicenseFile;

        /// <summary>
        /// True only when a local server address is configured; the address is checked for being
        /// non-empty, not for being reachable.
        /// </summary>
        internal static bool LocalNetworkIpSet()
        {
            return !string.IsNullOrEmpty(Zennelia.Licensing.Common.Connection.GetLocalServerAddress());
        }

        /// <summary>
        /// Centres the window on the window of the handle, or on the screen when there is none.
        /// </summary>
        internal static void CenterWindowToHandle(IntPtr handle, Window window)
        {
            RECT rect;
            // A zero handle, or a handle GetWindowRect cannot read, leaves the placement to WPF,
            // which centres the window on the screen.
            if (handle == IntPtr.Zero || !GetWindowRect(handle, out rect))
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }
            // Width and Height are NaN until set explicitly. With 0 instead, the window's top-left
            // corner lands on the owner's centre. Example: owner 100..900 wide and window 400 wide
            // gives Left = 100 + (800 - 400) / 2 = 300.
            var width = double.IsNaN(window.Width) ? 0 : window.Width;
            var height = double.IsNaN(window.Height) ? 0 : window.Height;
            window.Left = rect.Left + (rect.Right - rect.Left - width) / 2;
            window.Top = rect.Top + (rect.Bottom - rect.Top - height) / 2;
        }

        /// <summary>
        /// The field order must match the Win32 RECT layout (left, top, right, bottom), since
        /// GetWindowRect fills it by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
    }
}
