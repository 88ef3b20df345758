/*
 * Maps between a logical drive name and its volume serial number by querying the WMI
 * Win32_LogicalDisk class. Each lookup builds a WQL query with the value escaped, reads the
 * matching disks and returns null if any exception occurs. GetDrive runs under a shared static
 * lock, so only one reverse lookup runs at a time; GetSerialNumber takes no lock.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using Zennelia.Common;

namespace Zennelia.FileSystem
{
    public class Drive
    {
        private static readonly object GetDriveLock = new object();

        public static string GetSerialNumber(string drive)
        {
            string devIdStr = null;

            try
            {
                string qry = "Select * from Win32_Logicaldisk where Name='" + EscapeWql(Facilities.RemoveBackslash(drive)) + "'";
                System.Management.ManagementObjectSearcher _mosearcher = new ManagementObjectSearcher(qry);
                foreach (ManagementObject _wmi_HD in _mosearcher.Get())
                {
                    // Each match overwrites the result, so the last disk returned wins; with no
                    // match the result stays null.
                    devIdStr = _wmi_HD["VolumeSerialNumber"].ToString();
                }
            }
            catch (Exception)
            {
                // Any failure, including WMI errors or a missing property, yields null rather than
                // an exception.
                devIdStr = null;
            }

            return devIdStr;
        }

        public static string GetDrive(string serialNumber)
        {
            string drive = null;

            // The lock object is static, so calls from all threads are serialized here.
            lock (GetDriveLock)
            {
                try
                {
                    string qry = "Select * from Win32_Logicaldisk where VolumeSerialNumber='" +
                                 EscapeWql(serialNumber) + "'";

                    using (ManagementObjectSearcher _mosearcher = new ManagementObjectSearcher(qry))
                    {
                        using (ManagementObjectCollection _objCol = _mosearcher.Get())
                        {
                            foreach (ManagementObject _wmi_HD in _objCol)
                            {
                                // Name holds a value such as C:, so the result becomes C:\. If
                                // Name is null, the result is a lone backslash.
                                drive = _wmi_HD["Name"]
                                    ?.ToString() + "\\";
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    drive = null;
                }
            }

            return drive;
        }

        private static string EscapeWql(string value)
        {
            // Escapes the value so it can sit inside single quotes in WQL: backslashes are doubled
            // and quotes are escaped, so O'Neil becomes O\'Neil. A null value returns null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
