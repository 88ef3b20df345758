/*
 * Holds two string-keyed lists of integer lists, one for dongle and one for single licences, both
 * created empty so callers can add without null checks.
 */
using System.Collections.Generic;

namespace Zennelia.Licensing.Licence
{
    internal class LicenceWriterData
    {
        internal LicenceWriterData()
        {
            DongleLicences = new List<KeyValuePair<string, List<int>>>();
            SingleLicences = new List<KeyValuePair<string, List<int>>>();
        }

        internal List<KeyValuePair<string, List<int>>> DongleLicences { get; set; }
        internal List<KeyValuePair<string, List<int>>> SingleLicences { get; set; }
    }
}
