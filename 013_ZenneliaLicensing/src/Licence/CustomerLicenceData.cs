/*
 * Holds one licence request: customer number, hash identifier, program key and option keys. It
 * also records the Windows user and machine name in effect when the object is constructed.
 */
using System;
using System.Collections.Generic;
using Zennelia.Common;

namespace Zennelia.Licensing.Licence {
    internal class CustomerLicenceData {
        public CustomerLicenceData(int customerNumber, string hashIdentifier, int prgKey = 0,
            List<int> licenceOptions = null) {
            CustomerNumber = customerNumber;
            HashIdentifier = hashIdentifier;
            PrgKey = prgKey;
            WindowsUser = System.Environment.UserName;
            // A null option list becomes a new empty list, so LicenceOptions is never null after
            // construction.
            if (licenceOptions == null)
                LicenceOptions = new List<int>();
            else
                LicenceOptions = licenceOptions;

            ComputerName = System.Environment.MachineName;
        }

        internal int CustomerNumber { get; }
        internal string HashIdentifier { get; }
        internal int PrgKey { get; set; }
        internal string WindowsUser { get; }
        internal List<int> LicenceOptions { get; }
        internal string ComputerName { get; }
    }
}
