/*
 * Hides a borderless window and passes its window messages on to a DriveDetector, so that drive
 * arrival and removal notices can be received without a visible form. It also offers static
 * helpers for drive letters and sizes. GetUSBDrives lists the drive letters.
 * GetHashIdentifierFromUsbDriveLetter turns a letter into the hashed identifier of the matching
 * USB device. FormatBytes renders a byte count for display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Zennelia.Licensing.Licence.Helper
{
    #region Dongle

    public class Dongle : Form
    {
        private readonly DriveDetector _detector;

        internal static string DebugSerial;
                
        internal Dongle(DriveDetector driveDetector)
        {
            _detector = driveDetector;

            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ShowIcon = false;
            FormBorderStyle = FormBorderStyle.None;

            Activated += Form_Activated;
        }

        void Form_Activated(object sender, EventArgs e)
        {            
            // Hiding on every activation keeps the form off screen while its window handle stays
            // alive to receive messages.
            Visible = false;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The base handler runs first; without a detector the message is only handled by the
            // form itself.
            _detector?.WndProc(ref m);
        }

        internal static List<char> GetUSBDrives()
        {
            var myAllUsbDriveLetters = new List<char>();

            // Every drive whose root directory exists is collected, with no filter on drive type.
            // A drive that throws while being probed is skipped rather than ending the scan.
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                try
                {
                    if (Directory.Exists(driveInfo.Name))
                    {
                        myAllUsbDriveLetters.Add(driveInfo.Name[0]);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }

            return myAllUsbDriveLetters;
        }

        internal static string GetHashIdentifierFromUsbDriveLetter(char letter)
        {
            var identifier = "";
            // A letter such as 'E' is passed as "E:". If no device matches, the empty string is
            // returned.
            var usbDevice = USB.FindDriveLetter(letter + ":");
            if (usbDevice != null)
            {
                identifier = usbDevice.HashIdentifier;
            }

            return identifier;
        }

        internal static string FormatBytes(long bytes)
        {
            string[] interval = { "B", "KB", "MB", "GB", "TB" };
            
            int i = 0;
            double dblBytes = bytes;
            // Values up to and including 1024 stay in bytes, so 1024 gives "1024B". For 1536 the
            // loop runs once: it sets 1.5, moves to index 1 and leaves bytes at 1, giving "1.5KB".
            if (bytes > 1024)
            {
                for (i = 0; (bytes / 1024) > 0; i++, bytes /= 1024)
                    dblBytes = bytes / 1024.0;
            }
            
            return string.Format("{0:0.##}{1}", dblBytes, interval[i]);
        }
    }

    #endregion Dongle
}
