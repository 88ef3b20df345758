/*
 * Event data holding a drive string and Cancel and HookQueryRemove flags, which start out empty
 * and false.
 */
using System;

namespace Zennelia.Licensing.Licence.Helper
{
    #region DriveDetector

    internal class DriveDetectorEventArgs : EventArgs
    {
        internal bool Cancel;
        internal string Drive;
        internal bool HookQueryRemove;

        internal DriveDetectorEventArgs()
        {
            Cancel = false;
            Drive = "";
            HookQueryRemove = false;
        }
    }

    #endregion DriveDetector
}
