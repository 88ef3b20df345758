/*
 * Forwards licence calls to the remote licence web service. Each method obtains a client from
 * Connection.GetClient and copies the local CustomerLicenceData fields into the generated
 * ServiceReference type before the call. Release calls send only customer number, program key,
 * hash identifier and options, while the availability checks also send Windows user and computer
 * name. Check results come back as service Result objects and ConvertResult maps them onto
 * LicenceVerifierData, keeping the raw Result as Details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Licensing.ServiceReference;
using Zennelia.Security;

namespace Zennelia.Licensing.Licence
{
    internal class LicenseServiceImpl : ILicenseService
    {
        public void ReleaseWebLicence(CustomerLicenceData data)
        {
            var client = Connection.GetClient();
            // No exception is caught in these methods, so a service fault reaches the caller.
            client.ReleaseWebLicence(new ServiceReference.CustomerLicenceData()
            {
                CustomerNumber = data.CustomerNumber,
                PrgKey = data.PrgKey,
                HashIdentifier = data.HashIdentifier,
                LicenceOptions = data.LicenceOptions
            });
        }

        public void ReleaseWebLicenceWithFcc(CustomerLicenceData data)
        {
            var client = Connection.GetClient();
            client.ReleaseWebLicencewithFcc(new ServiceReference.CustomerLicenceData()
            {
                CustomerNumber = data.CustomerNumber,
                PrgKey = data.PrgKey,
                HashIdentifier = data.HashIdentifier,
                LicenceOptions = data.LicenceOptions
            });
        }

        public void ReleaseMultiple(CustomerLicenceData data, List<Int32> programKeys)
        {
            var client = Connection.GetClient();
            // programKeys is passed to the service as given, next to the single PrgKey inside
            // data.
            client.ReleaseMultiple(new ServiceReference.CustomerLicenceData()
            {
                CustomerNumber = data.CustomerNumber,
                PrgKey = data.PrgKey,
                HashIdentifier = data.HashIdentifier,
                LicenceOptions = data.LicenceOptions
            }, programKeys);
        }

        /// <summary>
        /// The three Get calls ask the service for per-customer settings by customer number alone
        /// and return its answer directly.
        /// </summary>
        public bool GetAutoRegister(int customerNumber)
        {
            var client = Connection.GetClient();
            return client.GetAutoRegister(customerNumber);
        }
        public bool GetUseMachineNameInsteadWindowsUser(int customerNumber)
        {
            var client = Connection.GetClient();
            return client.GetUseMachineNameInsteadWindowsUser(customerNumber);
        }

        public bool GetUseMachineAndUserNameInsteadWindowsUser(int customerNumber)
        {
            var client = Connection.GetClient();
            return client.GetUseMachineAndUserNameInsteadWindowsUser(customerNumber);
        }

        public LicenceVerifierData CheckLicenceAvailableWithFcc(CustomerLicenceData data)
        {
            var client = Connection.GetClient();
            var result = client.CheckLicenceAvailableWithFcc(new ServiceReference.CustomerLicenceData()
            {
                CustomerNumber = data.CustomerNumber,
                WindowsUser = data.WindowsUser,
                ComputerName = data.ComputerName,
                PrgKey = data.PrgKey,
                HashIdentifier = data.HashIdentifier,
                LicenceOptions = data.LicenceOptions
            });

            return ConvertResult(result);
        }

        public Dictionary<int, LicenceVerifierData> CheckLicencesAvailableWithFcc(List<CustomerLicenceData> data)
        {
            var client = Connection.GetClient();

            // Each local item becomes one service item; the reply is keyed by the service's own
            // keys and each value is converted on its own by ConvertResult.
            return client.CheckLicencesAvailable(
                data.Select(c => new ServiceReference.CustomerLicenceData()
                {
                    CustomerNumber = c.CustomerNumber, ComputerName = c.ComputerName, WindowsUser = c.WindowsUser, PrgKey = c.PrgKey, HashIdentifier = c.HashIdentifier, LicenceOptions = c.LicenceOptions
                }).ToList()).ToDictionary(c => c.Key, c => ConvertResult(c.Value));
        }

        internal LicenceVerifierData ConvertResult(Result result)
        {
            // Starts as Available, so a check result not matched below stays Available.
            var resultData = new LicenceVerifierData(LicenceVerifierResult.Available,
                new LicenceDataWebMultiLicence()) { Details = result };

            // Example: a service result of Blocked maps to LicenceVerifierResult.Blocked, while
            // Details still holds the full service reply.
            if (result.CheckResult == LicenceCheckResult.Available)
            {
                resultData.Result = LicenceVerifierResult.Available;
            }
            else if (result.CheckResult == LicenceCheckResult.NoBaseLicenceLeft)
            {
                // no base licence available, therefore check only possibility to start program in dongle or activation mode.
                resultData.Result = LicenceVerifierResult.NoBaseLicenceLeft;
            }
            else if (result.CheckResult == LicenceCheckResult.ServerNotReachable)
            {
                // without side and without a valid unlockdate, licence can not be get
                resultData.Result = LicenceVerifierResult.ServerNotReachable;
            }
            else if (result.CheckResult == LicenceCheckResult.Blocked)
            {
                resultData.Result = LicenceVerifierResult.Blocked;
            }
            else if (result.CheckResult == LicenceCheckResult.WorkplaceCountExceeded)
            {
                resultData.Result = LicenceVerifierResult.WorkplaceCountExceeded;
            }
            else if (result.CheckResult == LicenceCheckResult.NotAvailable)
            {
                resultData.Result = LicenceVerifierResult.NotAvailable;
            }

            return resultData;
        }
    }
}
