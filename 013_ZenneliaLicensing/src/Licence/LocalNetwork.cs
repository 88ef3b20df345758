/*
 * Checks and releases licences held by a licence server on the local network. IsValid sends the
 * program key, this machine's unique identifier and a machine/user name to the server and converts
 * the reply; a missing client or any exception becomes ServerNotReachable. GetResultDetails then
 * turns server outages into an offline grace period: the first failure stores an error date in the
 * shared LicenceReaderWriter, later failures are measured against it, and the next Available
 * result clears it. LicenceRelease hands the program key plus
 * LicenceVerifier.AdditionalKeysToRelease back to the server and then empties that shared list.
 */
using System;
using System.Collections.Generic;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Common.LocalNetworkServiceReference;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Licensing.Licence.Helper.IO;
using Zennelia.Licensing.Properties;
using Zennelia.Security;
using Zennelia.Webservice.Client.Helper;
using Result = Zennelia.Licensing.Common.LocalNetworkServiceReference.Result;
using Tools = Zennelia.Licensing.Helper.Tools;

namespace Zennelia.Licensing.Licence
{
    /// <summary>
    /// Checks if a user has a local network licence
    /// </summary>
    internal class LocalNetwork : ILicence
    {
        private const int FccProductKey = 10176;
        /// <summary>
        /// The three limits describe one four-day grace period in days, hours and minutes (4 × 24 =
        /// 96, 96 × 60 = 5760) and must be changed together.
        /// </summary>
        private const int AllowedTimeToUseOfflineInDays = 4;
        private const int AllowedTimeToUseOfflineInHours = 96;
        private const int AllowedTimeToUseOfflineInMinutes = 5760;

        private readonly LicenceReaderWriter _licenceReader;

        public LocalNetwork(LicenceReaderWriter licenceReader)
        {
            _licenceReader = licenceReader;
        }


        private static String GetHashIdentifier()
        {
            return UniqueIdentifier.GetValue();
        }

        /// <summary>
        /// server communication to check if user has a local network licence or not
        /// </summary>
        /// <returns>the verifier data of the check</returns>
        public LicenceVerifierData IsValid(int prgKey)
        {
            try
            {
                // A null client means no server could be reached; this is reported as
                // ServerNotReachable rather than thrown.
                var client = Common.Connection.GetLocalNetworkClient("");
                if (client != null)
                {
                    // MachineName is sent as machine name and user name joined by a slash, such as
                    // MACHINE/user.
                    var result = client.LicenceAvailable(new LicenceData
                    {
                        PrgKey = prgKey,
                        HashIdentifier = GetHashIdentifier(),
                        MachineName = System.Environment.MachineName + "/" + System.Environment.UserName,
                        ProgramName = Tools.GetProgramNameByProgramKey(prgKey)
                    });

                    return ConvertResult(result);
                }
                else
                {
                    return new LicenceVerifierData(LicenceVerifierResult.ServerNotReachable,
                        new LicenceDataWebMultiLicence(Detail.SeverNotFound, ""));
                }
            }
            catch (Exception ex)
            {
                // The full exception text is both logged and kept in the details, and the result
                // counts as an outage so the grace period logic in GetResultDetails applies.
                String message = ex.ToString();
                Logging.Log(LogType.Important, message);
                return new LicenceVerifierData(LicenceVerifierResult.ServerNotReachable,
                    new LicenceDataWebMultiLicence(Detail.Error, message));
            }
        }

        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features)
        {
            var result = new Dictionary<int, LicenceVerifierData>();
            foreach (int prgKey in prgKeys)
            {
                if (!result.ContainsKey(prgKey))
                {
                    // One server round trip per distinct key; features are checked exactly like
                    // programs.
                    result.Add(prgKey, IsValid(prgKey));
                }
            }
            foreach (int feature in features)
            {
                if (!result.ContainsKey(feature))
                {
                    result.Add(feature, IsValid(feature));
                }
            }

            return result;
        }

        public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData)
        {
            // A successful check clears the stored error date, so the next outage starts a fresh
            // four-day period.
            if (resultData.Result == LicenceVerifierResult.Available)
            {
                // reset daterange for allowed offline usage 
                _licenceReader.ResetWebLicenceErrorDate();

                return new ResultDetails("", "", LicenceVerifierResult.Available,
                    LicenceType.LocalNetwork, resultData.Details);
            }
            else if (resultData.Result == LicenceVerifierResult.ServerNotReachable ||
                     resultData.Result == LicenceVerifierResult.AvailableTemporarily)
            {
                DateTime errorDate;
                // check if this is the first time the licensemanager is not reachable -> no licence available for this client, click ok restarts the program
                // is error date set -> in tolerance or not
                // check attempts
                if (_licenceReader.HasWebLicenceErrorDate(out errorDate))
                {
                    // Elapsed time since the first stored failure, in three units used to pick the
                    // message unit.
                    double daysSinceFirstCheckFail = DateTime.Now.Subtract(errorDate).TotalDays;
                    double hoursSinceCheckFail = DateTime.Now.Subtract(errorDate).TotalHours;
                    double minutesSinceCheckFail = DateTime.Now.Subtract(errorDate).TotalMinutes;
                    string message;
                    // check if allowed period for error of the server is going to be over or not - otherwise show message
                    if (_licenceReader.IsWebLicenceErrorDateValid())
                    {
                        // Within tolerance the licence counts as fully available and no
                        // remaining-time message is shown.
                        if (_licenceReader.IsWebLicenceInTolerance())
                        {
                            // in tolerance - licence fine
                            return new ResultDetails("", "", LicenceVerifierResult.Available,
                                LicenceType.LocalNetwork, resultData.Details);
                        }
                        else if ((AllowedTimeToUseOfflineInDays - daysSinceFirstCheckFail) >= 1)
                        {
                            // Example: a first failure 2.3 days ago gives 4 - 2.3 = 1.7, so days
                            // are shown as 4 - 2 = 2. At 3.5 days the difference is 0.5, so hours
                            // are used instead: 96 - 84 = 12.
                            message = String.Format(Resources.WebLicenceTemprorailyAvailable,
                                (AllowedTimeToUseOfflineInDays - Convert.ToInt32(daysSinceFirstCheckFail)),
                                Resources.Days);
                        }
                        else if ((AllowedTimeToUseOfflineInHours - hoursSinceCheckFail) >= 1)
                        {
                            message = String.Format(Resources.WebLicenceTemprorailyAvailable,
                                (AllowedTimeToUseOfflineInHours - Convert.ToInt32(hoursSinceCheckFail)),
                                Resources.Hours);
                        }
                        else
                        {
                            // With under one hour left, remaining minutes are shown, for example
                            // 5760 - 5730 = 30.
                            message = String.Format(Resources.WebLicenceTemprorailyAvailable,
                                (AllowedTimeToUseOfflineInMinutes - Convert.ToInt32(minutesSinceCheckFail)),
                                Resources.Minutes);
                        }
                        // The tooltip receives the whole days since the first failure, not the
                        // time left.
                        return new ResultDetails(message,
                            String.Format(Resources.LocalNetworkTemprorailyAvailableTooltip, Convert.ToInt32(daysSinceFirstCheckFail)),
                            LicenceVerifierResult.AvailableTemporarily, LicenceType.LocalNetwork,
                            resultData.Details);
                    }
                    else
                    {
                        // Grace period over: the licence is refused and the message names the
                        // program and the four-day limit.
                        message = String.Format(Resources.WebLicenceServerError, Tools.GetProgramNameByProgramKey(prgKey),
                            AllowedTimeToUseOfflineInDays);
                        return new ResultDetails(message,
                            String.Format(Resources.LocalNetworkTemprorailyAvailableTooltip, Convert.ToInt32(daysSinceFirstCheckFail)),
                            LicenceVerifierResult.NotAvailable, LicenceType.LocalNetwork,
                            resultData.Details);
                    }
                }
                else
                {
                    // set error date - licensecheck is the first time not reachable
                    _licenceReader.SetWebLicenceErrorDate(DateTime.Now);

                    // The first unreachable check itself is granted as Available; the countdown is
                    // measured from the date just stored.
                    return new ResultDetails("", "", LicenceVerifierResult.Available,
                        LicenceType.LocalNetwork, resultData.Details);
                }
            }

            // Every other result, such as NotAvailable or WorkplaceCountExceeded, gets the generic
            // not-available web text and leaves the error date untouched.
            return new ResultDetails(
                String.Format(Resources.LicenceNotAvailableWeb, Tools.GetProgramNameByProgramKey(prgKey)),
                Resources.LicenceNotAvailableWebTooltip, LicenceVerifierResult.NotAvailable, LicenceType.LocalNetwork,
                resultData.Details);
        }

        public LicenceType GetLicenceType()
        {
            return LicenceType.LocalNetwork;
        }

        private LicenceVerifierData ConvertResult(Result result)
        {
            // Any check result other than the three below, including Available, maps to Available.
            var resultVerifier = LicenceVerifierResult.Available;
            if (result.CheckResult == LicenceCheckResult.NoFreeLicence)
            {
                resultVerifier = LicenceVerifierResult.NotAvailable;
            }
            else if (result.CheckResult == LicenceCheckResult.ServerNotReachable)
            {
                resultVerifier = LicenceVerifierResult.ServerNotReachable;
            }
            else if (result.CheckResult == LicenceCheckResult.WorkplaceCountExceeded)
            {
                resultVerifier = LicenceVerifierResult.WorkplaceCountExceeded;
            }

            // The NotAvailable passed to the constructor is overwritten by the initializer;
            // Details copies only the three licence counts into a web service Result.
            return new LicenceVerifierData(LicenceVerifierResult.NotAvailable, new LicenceDataLocalNetworkLicence())
            {
                Result = resultVerifier,
                Details = new ServiceReference.Result
                {
                    AvailableLicencesForProgram = result.AvailableLicencesForProgram,
                    ReservedDongleAndSingleLicences = result.ReservedDongleAndSingleLicences,
                    ReservedWeblicences = result.ReservedWeblicences
                }
            };
        }

        public void LicenceRelease(int prgKey)
        {
            try
            {
                // While another instance of this program runs, the licence stays held and the
                // shared key list is left as it is.
                if (Tools.HasMultipleRunningInstances(prgKey))
                {
                    return;
                }

                LocalLicenceBackendServiceClient client = Common.Connection.GetLocalNetworkClient("");
                if (client != null)
                {
                    // Server prevents Release, Insert and Update Activities for FC-Compair
                    bool hasFCC = Tools.HasRunningInstance(FccProductKey);
                    // With hasFCC true ReleaseLicence is sent, otherwise ReleaseLicenceWithFCC;
                    // both receive the same data.
                    if (hasFCC)
                    {
                        client.ReleaseLicence(new LicenceData
                        {
                            PrgKey = prgKey,
                            HashIdentifier = GetHashIdentifier(),
                            LicenceOptions =
                                LicenceVerifier
                                .AdditionalKeysToRelease
                        });
                    }
                    else
                    {
                        client.ReleaseLicenceWithFCC(new LicenceData
                        {
                            PrgKey = prgKey,
                            HashIdentifier = GetHashIdentifier(),
                            LicenceOptions =
                                LicenceVerifier
                                .AdditionalKeysToRelease
                        });
                    }
                }
                // Cleared after a release attempt and also when no client was available; an
                // exception skips this, so the keys remain for the next release.
                LicenceVerifier.AdditionalKeysToRelease.Clear();
            }
            catch (Exception ex)
            {
                // Release failures are logged and swallowed, so the caller sees no error.
                Logging.Log(LogType.Important, ex.ToString());
                // well, we tried. Maybe next time.
            }
        }

        public bool IsDongleType()
        {
            return false;
        }
    }
}
