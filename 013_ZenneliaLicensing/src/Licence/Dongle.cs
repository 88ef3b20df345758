/*
 * Decides whether a connected USB dongle licenses a program key. IsValid reads the stored licence
 * data, walks every registered dongle identifier of each licensed program list and asks
 * ProgramIsLicensened to match it against the currently connected devices, stopping at the first
 * Available answer. The DeviceFound flag carried in the result lets GetResultDetails tell apart
 * the case of no registered dongle being plugged in from a registered dongle that is plugged in
 * but does not license this program. Key 10176 has its own matching rule and its own message
 * texts.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Security;
using CommonTools = Zennelia.Licensing.Common.Tools;
using Tools = Zennelia.Licensing.Helper.Tools;

#endregion

namespace Zennelia.Licensing.Licence
{
    /// <summary>
    /// checks if a user has a registered dongle licence
    /// </summary>
    internal class Dongle : ILicence
    {
        /// <summary>
        /// Program key that ProgramIsLicensened accepts on any identifier match with a non-empty
        /// program list, and that selects the separate message resources in GetResultDetails.
        /// </summary>
        private const int FccProductKey = 10176;

        public LicenceVerifierData IsValid(int prgKey)
        {
            // Returned unchanged when no dongle licences are stored.
            LicenceVerifierData resultData = new LicenceVerifierData(LicenceVerifierResult.NotAvailable,
                new LicenceDataDongleLicence());

            var license = CommonTools.GetLicenseData(true);
            List<LicenceProgramListItem> dongleLicences = license.DongleLicensedPrograms;
            foreach (var programItem in dongleLicences)
            {
                foreach (var identifier in programItem.Identfiers)
                {
                    // The flattened list holds the identifiers of every dongle licence, so
                    // DeviceFound reports any registered dongle, not only this identifier. The USB
                    // device list is read again on every call.
                    resultData = ProgramIsLicensened(
                        prgKey, identifier, dongleLicences.SelectMany(c => c.Identfiers).ToList(), programItem.Programs);

                    if (resultData.Result == LicenceVerifierResult.Available)
                    {
                        return resultData;
                    }
                }
            }

            // Without an Available match, the outcome of the last identifier checked is returned,
            // together with its DeviceFound flag.
            return resultData;
        }

        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features)
        {
            var result = new Dictionary<int, LicenceVerifierData>();
            foreach (int prgKey in prgKeys)
            {
                if (!result.ContainsKey(prgKey))
                {
                    // Each distinct key is checked separately, so every key gets its own device
                    // scan and result.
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
            String missingSerialnumberMessage;
            String missingSerialnumberTooltip;

            // DeviceFound true means a registered dongle is connected but none licenses this key,
            // for example because the key is missing from its program list.
            if (resultData.DeviceFound)
            {
                missingSerialnumberMessage = prgKey != FccProductKey
                    ? Properties.Resources.LicenceDongleNotAvailableDeviceFound
                    : Properties.Resources.LicenceDongleNotAvailableDeviceFoundFcc;
                missingSerialnumberTooltip = prgKey != FccProductKey
                    ? Properties.Resources.LicenceDongleNotAvailableDeviceFoundTooltip
                    : Properties.Resources.LicenceDongleNotAvailableDeviceFoundTooltipFcc;
            }
            else
            {
                missingSerialnumberMessage = Properties.Resources.LicenceDongleNotAvailable;
                missingSerialnumberTooltip = Properties.Resources.LicenceDongleNotAvailableTooltip;
            }

            string program = Tools.GetProgramNameByProgramKey(prgKey);
            // Both resources are formatted with the program name as their only argument.
            return new ResultDetails(String.Format(missingSerialnumberMessage, program),
                String.Format(missingSerialnumberTooltip, program), resultData.Result,
                LicenceType.Dongle, resultData.Details);
        }

        public LicenceType GetLicenceType()
        {
            return LicenceType.Dongle;
        }

        public void LicenceRelease(int prgKey)
        {
            // do nothing
        }

        public bool IsDongleType()
        {
            return true;
        }

        /// <summary>
        /// checks if a dongle with given identifier is connected
        /// </summary>
        /// <param name="prgKey">the licenced program</param>
        /// <param name="identifier">the hardware dongle identifier</param>
        /// <returns>available verifier data if the connected dongle licences the program</returns>
        private LicenceVerifierData ProgramIsLicensened(int prgKey, string identifier, List<string> availableIdentifiers, List<LicenceProgramItem> programs)
        {
            // Set as soon as any connected device's hash is among the registered identifiers, and
            // kept even when no licence match follows.
            var deviceFound = false;

            try
            {
                var connectedDevices = Helper.USB.GetConnectedDevices();
                foreach (KeyValuePair<char, Helper.USB.USBDevice> device in connectedDevices)
                {
                    string currentIdentifier = device.Value.HashIdentifier;
                    if (availableIdentifiers.Contains(currentIdentifier))
                    {
                        deviceFound = true;
                    }

                    // A non-empty DebugSerial replaces the identifier of every connected device,
                    // so matching then depends only on that value, while DeviceFound still uses
                    // the real hashes.
                    if (!String.IsNullOrEmpty(Helper.Dongle.DebugSerial))
                    {
                        currentIdentifier = Helper.Dongle.DebugSerial;
                    }

                    if (identifier == currentIdentifier)
                    {
                        var item = programs.FirstOrDefault(c => c.PrgKey == prgKey);
                        // For key 10176 a matching dongle with any program suffices; every other
                        // key needs an entry whose PrgKey equals prgKey.
                        if (prgKey == FccProductKey && programs.Any())
                        {
                            return new LicenceVerifierData(LicenceVerifierResult.Available,
                                    new LicenceDataDongleLicence(currentIdentifier, device.Key),
                                    deviceFound);
                        }
                        else if (item != null)
                        {
                            return new LicenceVerifierData(LicenceVerifierResult.Available,
                                    new LicenceDataDongleLicence(currentIdentifier, device.Key),
                                    deviceFound);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // no usb device connected, nothing found.
            }

            // Reached when no device matches or enumeration threw; deviceFound keeps whatever was
            // set before the exception.
            return new LicenceVerifierData(LicenceVerifierResult.NotAvailable, new LicenceDataDongleLicence(),
                deviceFound);
        }
    }
}
