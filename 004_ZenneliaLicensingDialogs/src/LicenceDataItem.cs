using System;
using Zennelia.Licensing.Common.LocalNetworkServiceReference;

namespace Zennelia.Licensing.Dialogs
{
    /// <summary>
    /// A row of the licence check grids; the grids make one column per property.
    /// </summary>
    public class LicenceDataItem
    {
        public string Hash { get; set; }
        public LicenceState Status { get; set; }
        public string Programm { get; set; }
        public DateTime Datum { get; set; }
        public string Computername { get; set; }
        public string ZenneliaId { get; set; }
        public string ZenneliaIdDisplayValue { get; set; }
        public int PrgKey { get; set; }
    }
}
