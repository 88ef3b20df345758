using System;
using System.Collections.Generic;

namespace SelroVo.Integrity
{
    /// <summary>
    /// Outcome of an integrity check; InvalidityResults names each file that failed, by its path
    /// relative to the checked folder.
    /// </summary>
    public class Result
    {
        public ValidityResult ValidityResult { get; set; }

        public Dictionary<string, InvalidityState> InvalidityResults { get; } = new Dictionary<string, InvalidityState>(StringComparer.OrdinalIgnoreCase);
    }
}
