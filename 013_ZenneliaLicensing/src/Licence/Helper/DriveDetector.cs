using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zennelia.Licensing.Licence.Helper
{
    /// <summary>
    /// Reports volumes arriving and being removed (WM_DEVICECHANGE), received by a hidden Dongle form.
    /// </summary>
    internal class DriveDetector : IDisposable
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        private readonly Dongle _form;

        public event EventHandler<DriveDetectorEventArgs> DeviceArrived;
        public event EventHandler<DriveDetectorEventArgs> DeviceRemoved;

        internal DriveDetector()
        {
            try
            {
                // The window handle must exist to receive the messages.
                _form = new Dongle(this);
                var handle = _form.Handle;
            }
            catch (Exception ex)
            {
                // A failed creation is only logged. _form may then be null, which Dispose allows
                // for.
                Zennelia.Licensing.Common.Logging.Log(Zennelia.Licensing.Common.LogType.Warning, "DriveDetector: " + ex.Message);
            }
        }

        internal void WndProc(ref Message m)
        {
            // A zero LParam carries no broadcast header, and reading the offsets below from it
            // would fail.
            if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero)
            {
                return;
            }
            var eventType = m.WParam.ToInt32();
            // Offset 4 is the device type of the header. Other device types have no unit mask at
            // offset 12.
            if ((eventType != DBT_DEVICEARRIVAL && eventType != DBT_DEVICEREMOVECOMPLETE) || Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_VOLUME)
            {
                return;
            }

            // DEV_BROADCAST_VOLUME: size, device type, reserved, unit mask (bit 0 = drive A).
            var unitMask = Marshal.ReadInt32(m.LParam, 12);
            // One message can name several drives, and each set bit raises one event. E.g. mask
            // 0x14 (bits 2 and 4) gives "C:\" and "E:\".
            for (var i = 0; i < 26; i++)
            {
                if ((unitMask & (1 << i)) == 0)
                {
                    continue;
                }
                var args = new DriveDetectorEventArgs { Drive = (char)('A' + i) + ":\\" };
                (eventType == DBT_DEVICEARRIVAL ? DeviceArrived : DeviceRemoved)?.Invoke(this, args);
            }
        }

        public void Dispose()
        {
            _form?.Dispose();
        }
    }
}
