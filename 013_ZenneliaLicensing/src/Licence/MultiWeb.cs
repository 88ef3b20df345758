/*
 * Checks and releases web multi-workplace licences through LicenseServiceImpl, identifying the
 * workplace by customer number and a hashed unique identifier. Service calls catch every
 * exception, log it, and turn it into a ServerNotReachable result or a silent no-op.
 * GetResultDetails turns a verifier result into user-facing text. It uses the web-licence error
 * date kept by LicenceReaderWriter, so a server outage is first tolerated, then reported with the
 * time left, and finally treated as not available. LicenceRelease coordinates with
 * LicenceVerifier's mutex and its shared AdditionalKeysToRelease list, which it empties after a
 * release.
 */
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Licensing.Properties;
using Zennelia.Security;
using Zennelia.Webservice.Client.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Zennelia.Licensing.Licence
{
    #region MultiWeb

    internal class MultiWeb : ILicence
    {
        #region Attributes

        private readonly LicenseServiceImpl _licenseService;
        private readonly LicenceReaderWriter _licenceReaderWriter;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// The reader/writer is where the first-failure date is stored, reset and evaluated across
        /// checks.
        /// </summary>
        public MultiWeb(LicenceReaderWriter licenceReaderWriter)
        {
            _licenseService = new LicenseServiceImpl();
            _licenceReaderWriter = licenceReaderWriter;
        }

        #endregion Constructor

        #region ILicence

        public LicenceVerifierData IsValid(int prgKey)
        {
            string exception = "";

            try
            {
                int customerNumber = Common.Tools.GetCustomerNumber();
                string hashIdentifier = GetHashIdentifier();

                // The fourth argument is null here because a validity check carries no additional
                // keys to release.
                return _licenseService.CheckLicenceAvailableWithFcc(new CustomerLicenceData(customerNumber, hashIdentifier, prgKey, null));
            }
            catch (FaultException exc)
            {
                exception = exc.ToString();
                Logging.Log(LogType.Error, exception);
            }
            catch (Exception exc)
            {
                exception = exc.ToString();
                Logging.Log(LogType.Error, exception);
            }

            // The exception text is carried inside the result so callers can show or log the
            // cause.
            return new LicenceVerifierData(LicenceVerifierResult.ServerNotReachable, new LicenceDataWebMultiLicence(Detail.SeverNotFound, exception));
        }

        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features)
        {
            string exception = null;
            // These lookups sit outside the try, so a failure here reaches the caller instead of
            // producing ServerNotReachable results.
            int customerNumber = Common.Tools.GetCustomerNumber();
            string hashIdentifier = GetHashIdentifier();

            var licenceRequests = new List<CustomerLicenceData>();
            licenceRequests.AddRange(prgKeys.Select(c => new CustomerLicenceData(customerNumber, hashIdentifier, c)));
            // Program keys and feature keys go to the service in one request list, both as plain
            // keys.
            licenceRequests.AddRange(features.Select(c => new CustomerLicenceData(customerNumber, hashIdentifier, c)));

            try
            {
                return _licenseService.CheckLicencesAvailableWithFcc(licenceRequests);
            }
            catch (FaultException exc)
            {
                exception = exc.ToString();
                Logging.Log(LogType.Error, exception);
            }
            catch (Exception exc)
            {
                exception = exc.ToString();
                Logging.Log(LogType.Error, exception);
            }

            // On failure every requested key gets a ServerNotReachable entry, so callers still
            // find a result for each key they asked for.
            return (from c in licenceRequests select c).ToDictionary(c => c.PrgKey, c => new LicenceVerifierData(LicenceVerifierResult.ServerNotReachable, new LicenceDataWebMultiLicence(Detail.Error, exception)));
        }

        public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData)
        {
            if (resultData.Result == LicenceVerifierResult.Available)
            {
                // A successful check clears any stored outage date, so the next outage starts a
                // fresh grace period.
                _licenceReaderWriter.ResetWebLicenceErrorDate();
                return new ResultDetails("", "", LicenceVerifierResult.Available, LicenceType.WebMultiLicence);
            }
            else if (resultData.Result == LicenceVerifierResult.Blocked)
            {
                return new ResultDetails(Resources.Blocked, "", LicenceVerifierResult.Blocked, LicenceType.WebMultiLicence);
            }
            else if (resultData.Result == LicenceVerifierResult.WorkplaceCountExceeded)
            {
                return new ResultDetails(Resources.WorkplaceCountExceeded, "", LicenceVerifierResult.WorkplaceCountExceeded, LicenceType.WebMultiLicence, resultData.Details);
            }
            else if (resultData.Result == LicenceVerifierResult.ServerNotReachable || resultData.Result == LicenceVerifierResult.AvailableTemporarily)
            {
                // The default value is only a placeholder; HasWebLicenceErrorDate fills it through
                // the out parameter.
                var firstTimeNotvalidationDate = new DateTime();

                if (_licenceReaderWriter.HasWebLicenceErrorDate(out firstTimeNotvalidationDate))
                {
                    string description;

                    var daysPassed = DateTime.Now.Subtract(firstTimeNotvalidationDate).TotalDays;
                    var hourspassed = DateTime.Now.Subtract(firstTimeNotvalidationDate).TotalHours;
                    var minutesPassed = DateTime.Now.Subtract(firstTimeNotvalidationDate).TotalMinutes;

                    var systemProxyMessage = Connection.CheckSystemProxy();

                    // Whether the stored date still permits use, and whether it is still within
                    // tolerance, is decided by the reader/writer. This method only picks the
                    // wording and the resulting state.
                    if (_licenceReaderWriter.IsWebLicenceErrorDateValid())
                    {
                        if (_licenceReaderWriter.IsWebLicenceInTolerance())
                        {
                            return new ResultDetails("", "", LicenceVerifierResult.Available, LicenceType.WebMultiLicence, resultData.Details);
                        }
                        else
                        {
                            // The remaining time is shown in the largest unit that still leaves at
                            // least one: 4 days, 96 hours and 5760 minutes are the same span.
                            // After 2.3 days it shows 2 days. After 3.5 days, 84 hours have
                            // passed, so it shows 12 hours. After 95.5 hours, 5730 minutes have
                            // passed, so it shows 30 minutes. Convert.ToInt32 rounds to the
                            // nearest value, so 2.6 days shows 1 day.
                            if (4 - daysPassed >= 1)
                            {
                                description = string.Format(Resources.WebLicenceTemprorailyAvailable, 4 - Convert.ToInt32(daysPassed), Resources.Days);
                            }
                            else if (96 - hourspassed >= 1)
                            {
                                description = string.Format(Resources.WebLicenceTemprorailyAvailable, 96 - Convert.ToInt32(hourspassed), Resources.Hours);
                            }
                            else
                            {
                                description = string.Format(Resources.WebLicenceTemprorailyAvailable, 5760 - Convert.ToInt32(minutesPassed), Resources.Minutes);
                            }

                            // The proxy hint from Connection.CheckSystemProxy is appended only
                            // when it returned text, separated by a blank line.
                            if (!string.IsNullOrEmpty(systemProxyMessage))
                            {
                                description += System.Environment.NewLine + System.Environment.NewLine + systemProxyMessage;
                            }

                            return new ResultDetails(description, string.Format(Resources.WebLicenceTemprorailyAvailableTooltip, Convert.ToInt32(daysPassed)), LicenceVerifierResult.AvailableTemporarily, LicenceType.WebMultiLicence, resultData.Details);
                        }
                    }
                    else
                    {
                        // Key 10176 is named with the ForFCC text instead of a program name. The 4
                        // is passed as a fixed argument to the message format.
                        description = string.Format(Resources.WebLicenceServerError, prgKey == 10176 ? Resources.ForFCC : prgKey.GetProgramNameByProgramKey(), 4);

                        if (!string.IsNullOrEmpty(systemProxyMessage))
                        {
                            description += System.Environment.NewLine + System.Environment.NewLine + systemProxyMessage;
                        }

                        // Once the stored date is no longer valid, a ServerNotReachable or
                        // AvailableTemporarily result is reported as NotAvailable.
                        return new ResultDetails(description, string.Format(Resources.WebLicenceTemprorailyAvailableTooltip, Convert.ToInt32(daysPassed)), LicenceVerifierResult.NotAvailable, LicenceType.WebMultiLicence, resultData.Details);
                    }
                }
                else
                {
                    // The first unreachable check only records when the outage began and lets the
                    // licence through, which starts the grace period.
                    _licenceReaderWriter.SetWebLicenceErrorDate(DateTime.Now);
                    return new ResultDetails("", "", LicenceVerifierResult.Available, LicenceType.WebMultiLicence, resultData.Details);
                }
            }
            else if (resultData.Result == LicenceVerifierResult.NoBaseLicenceLeft)
            {
                var description = Resources.NoBaseLicencesLeft;
                return new ResultDetails(description, "", LicenceVerifierResult.NotAvailable, LicenceType.WebMultiLicence, resultData.Details);
            }
            else
            {
                var description = prgKey.GetProgramNameByProgramKey() + ": " + Resources.LicenceNotAvailableWeb;
                return new ResultDetails(description, Resources.LicenceNotAvailableWebTooltip, LicenceVerifierResult.NotAvailable, LicenceType.WebMultiLicence, resultData.Details);
            }
        }

        public LicenceType GetLicenceType()
        {
            return LicenceType.WebMultiLicence;
        }

        public void LicenceRelease(int prgKey)
        {
            try
            {
                Logging.Log(LogType.Debug, "LicenceRelease:" + prgKey);
                // The mutex is taken before the shared AdditionalKeysToRelease list is read and
                // cleared further down.
                LicenceVerifier.LicenceCheckSyncronizer.GetMutexOwnage(false);

                Logging.Log(LogType.Debug, "AdditionalKeysToRelease: " + string.Join(",", LicenceVerifier.AdditionalKeysToRelease));

                var customerLicenceData = new CustomerLicenceData(Common.Tools.GetCustomerNumber(), GetHashIdentifier(), prgKey, LicenceVerifier.AdditionalKeysToRelease);

                // While other instances of this program still run, the main licence is kept. Only
                // pending additional keys are released, marked by PrgKey -1, and if there are none
                // nothing is sent.
                if (Licensing.Helper.Tools.HasMultipleRunningInstances(prgKey))
                {
                    if (LicenceVerifier.AdditionalKeysToRelease.Any())
                    {
                        customerLicenceData.PrgKey = -1;
                        _licenseService.ReleaseWebLicence(customerLicenceData);
                        LicenceVerifier.AdditionalKeysToRelease.Clear();
                        Logging.Log(LogType.Debug, "Released options only");
                    }

                    return;
                }

                Logging.Log(LogType.Debug, "ReleaseWebLicence");

                // Whether program 10176 is still running decides between ReleaseWebLicence and
                // ReleaseWebLicenceWithFcc for the main release.
                if (Licensing.Helper.Tools.HasRunningInstance(10176))
                {
                    _licenseService.ReleaseWebLicence(customerLicenceData);
                }
                else
                {
                    _licenseService.ReleaseWebLicenceWithFcc(customerLicenceData);
                }

                // The list is emptied only after a successful service call; if the call throws,
                // the catch blocks leave the pending keys in place.
                LicenceVerifier.AdditionalKeysToRelease.Clear();
                Logging.Log(LogType.Debug, "AdditionalKeysToRelease.Clear");
            }
            catch (FaultException exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
            catch (Exception exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
        }

        public bool IsDongleType()
        {
            return false;
        }

        #endregion ILicence

        #region Helpers

        /// <summary>
        /// Returns a unique identifier already hashed to pass it to the weblicence service
        /// </summary>
        /// <returns></returns>
        private static string GetHashIdentifier()
        {
            return UniqueIdentifier.GetValue();
        }

        /// <summary>
        /// Release all web licences for a customer
        /// </summary>
        /// <param name="prgKey"></param>
        public static void ReleaseAll(int prgKey)
        {
            try
            {
                // Being static, this and the other release helpers create their own service and do
                // not need a MultiWeb instance. Errors are logged and never rethrown.
                var licenseService = new LicenseServiceImpl();
                licenseService.ReleaseWebLicence(
                    new CustomerLicenceData(Common.Tools.GetCustomerNumber(), GetHashIdentifier(), prgKey)
                    );
            }
            catch (FaultException exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
            catch (Exception exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Differs from ReleaseAll by taking the identifier from the caller and by using
        /// ReleaseWebLicenceWithFcc.
        /// </summary>
        public static void ReleaseAllInternal(int prgKey, string hasIdentifier)
        {
            try
            {
                var licenseService = new LicenseServiceImpl();
                licenseService.ReleaseWebLicenceWithFcc(
                    new CustomerLicenceData(Common.Tools.GetCustomerNumber(), hasIdentifier, prgKey)
                    );
            }
            catch (FaultException exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
            catch (Exception exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Release multiple web licences for a customer
        /// </summary>
        /// <param name="prgKeys"></param>
        public static void ReleaseMultiple(List<int> prgKeys)
        {
            try
            {
                var licenseService = new LicenseServiceImpl();
                // The request carries only customer number and identifier; the keys to release are
                // passed separately as the list.
                licenseService.ReleaseMultiple(
                    new CustomerLicenceData(Common.Tools.GetCustomerNumber(), GetHashIdentifier()),
                    prgKeys
                    );
            }
            catch (FaultException exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
            catch (Exception exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Same as ReleaseMultiple but with a caller-supplied identifier instead of this
        /// workplace's own.
        /// </summary>
        public static void ReleaseMultipleInternal(List<int> prgKeys, string hasIdentifier)
        {
            try
            {
                var licenseService = new LicenseServiceImpl();
                licenseService.ReleaseMultiple(
                    new CustomerLicenceData(Common.Tools.GetCustomerNumber(), hasIdentifier),
                    prgKeys
                    );
            }
            catch (FaultException exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
            catch (Exception exc)
            {
                Logging.Log(LogType.Error, exc.ToString());
            }
        }

        #endregion Helpers
    }

    #endregion MultiWeb
}
