/*
 * Carries a check's status, set by the constructor, and two versions that stay null unless
 * assigned afterwards.
 */
using System;

namespace SelroVo.Installation
{
    public class FsoCheckResult
    {
        public InstallationStatus ResultStatus;
        public Version MsiVersion;
        public Version RequiredVersion;

        public FsoCheckResult(InstallationStatus resultStatus)
        {
            ResultStatus = resultStatus;
        }
    }
}
