using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using SelroVo.Helper;
using static SelroVo.Helper.NativeMethods;

namespace EvveMex;

static class Program
{
    /// <summary>
    /// Kept in a static field so the mutex stays alive and owned for the whole run of the first
    /// copy.
    /// </summary>
    private static Mutex _instanceMutex;

    [System.Runtime.InteropServices.DllImport("User32.dll", SetLastError = false)]
    private static extern IntPtr FindWindow(string className, string windowName);

    private const string WindowTitle = "ZenneliaUpdateNotifier";

    [STAThread]
    static void Main()
    {
        Localization.SetUILanguage();
        
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        // The mutex name matches the window title, which a later copy uses to find this copy's
        // window.
        _instanceMutex = new Mutex(true, WindowTitle, out var aIsNewInstance);
        if (!aIsNewInstance)
        {
            SendUpdateRequiredMessage();
            _instanceMutex.Dispose();
            Environment.Exit(1);
        }
        else
        {
            Application.Run(new Main
            {
                Text = WindowTitle, FOCUS_FSO = true
            });
        }
    }

    static void SendUpdateRequiredMessage()
    {
        var windowHandle = FindWindow(null, WindowTitle);
        // If no window has that title yet, nothing is sent, and this copy still exits with code 1.
        if(windowHandle == IntPtr.Zero) return;

        // Only dwData carries meaning: 1339 when launched with "/close", otherwise 1338. No
        // payload is sent.
        var copyData = new COPYDATASTRUCT
        {
            dwData = (Environment.GetCommandLineArgs().Contains("/close") ? new IntPtr(1339) : new IntPtr(1338)),
            cbData = 0,
            lpData = IntPtr.Zero
        };

        var ptrCopyData = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(copyData));
        System.Runtime.InteropServices.Marshal.StructureToPtr(copyData, ptrCopyData, false);

        // SendMessage blocks until the running copy handles the message, so the buffer stays valid
        // throughout.
        SendMessage(windowHandle, WM_COPYDATA, IntPtr.Zero, ptrCopyData);
    }
}
