/*
 * Holds how many licences are still available for a program, plus the reserved dongle-and-single
 * and web licence names. The constructor stores the given list references as they are.
 */
using System.Collections.Generic;

namespace Zennelia.Licensing.Dialogs
{
    public class ResultData
    {
        public ResultData(int availableLicencesForProgram, List<string> reservedDongleAndSingleLicences, List<string> reservedWeblicences)
        {
            AvailableLicencesForProgram = availableLicencesForProgram;
            ReservedDongleAndSingleLicences = reservedDongleAndSingleLicences;
            ReservedWeblicences = reservedWeblicences;
        }

        public int AvailableLicencesForProgram { get; set; }
        public List<string> ReservedDongleAndSingleLicences;
        public List<string> ReservedWeblicences { get; set; }
    }
}
