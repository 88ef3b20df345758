using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Zennelia.FileSystem;

namespace Zennelia.Licensing.Licence.Helper
{
    /// <summary>
    /// The removable drives with their identifier (hash of the volume serial number).
    /// </summary>
    internal static class USB
    {
        internal class USBDevice
        {
            internal string HashIdentifier;
        }

        internal static Dictionary<char, USBDevice> GetConnectedDevices()
        {
            var devices = new Dictionary<char, USBDevice>();
            foreach (var drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.DriveType != DriveType.Removable)
                    {
                        continue;
                    }
                    var serialNumber = Drive.GetSerialNumber(drive.Name);
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        devices[char.ToUpperInvariant(drive.Name[0])] = new USBDevice { HashIdentifier = GetHash(serialNumber) };
                    }
                }
                catch (Exception)
                {
                    // A drive that cannot be queried is no dongle.
                }
            }
            return devices;
        }

        /// <summary>
        /// The device of the drive, e.g. "E:"; null when it is no removable drive.
        /// </summary>
        internal static USBDevice FindDriveLetter(string driveLetter)
        {
            USBDevice device;
            return GetConnectedDevices().TryGetValue(char.ToUpperInvariant(driveLetter[0]), out device) ? device : null;
        }

        private static string GetHash(string serialNumber)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(serialNumber))).Replace("-", "");
            }
        }
    }
}
