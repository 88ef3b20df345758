/*
 * Grants a temporary licence while the licence reader reports an unlock date, and prepares the
 * remaining-time text. IsValid reads the date from the shared LicenceReaderWriter, measures the
 * time from now until it and stores message and tooltip in fields that GetResultDetails later
 * returns, so the two calls must run in that order on one instance. The multi-key overload checks
 * once and gives every program and feature key the same result. Its tooltip, unlike the Activation
 * one, carries no program name.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Licensing.Licence.Helper.IO;
using Zennelia.Licensing.Properties;

#endregion

namespace Zennelia.Licensing.Licence
{
    /// <summary>
    /// Class checks if a User is using the Unlock-Function
    /// </summary>
    internal class Unlock : ILicence
    {
        /// <summary>
        /// Set only when an unlock date is found; otherwise they stay null or keep text from an
        /// earlier check.
        /// </summary>
        private string _message;
        private string _tooltip;
        private readonly LicenceReaderWriter _licenceReaderWriter;

        public Unlock(LicenceReaderWriter licenceReaderWriter)
        {
            _licenceReaderWriter = licenceReaderWriter;
        }

        /// <summary>
        /// Check if programm has a valid unlockDate
        /// </summary>
        /// <returns></returns>
        public LicenceVerifierData IsValid(int prgKey)
        {
            // CheckUnlockDate alone decides whether a temporary grant applies; without it the
            // result is NotAvailable with an empty message.
            if (_licenceReaderWriter.CheckUnlockDate())
            {
                // if programm has unlockdate check it unlockdate against the current date and if date is still valid it is alread checked, otherwise invalidate licence
                DateTime date = _licenceReaderWriter.GetUnlockDate();

                // Time left until the unlock date. Example: 40 hours ahead gives 1.67 days, so
                // days are shown rounded to 2; 30 minutes ahead gives 0.02 days and 0.5 hours, so
                // 30 minutes are shown.
                double daysSinceUnlockDate = date.Subtract(DateTime.Now).TotalDays;
                double hoursSinceUnlockDate = date.Subtract(DateTime.Now).TotalHours;
                double minutesSinceUnlockDate = date.Subtract(DateTime.Now).TotalMinutes;
                if (daysSinceUnlockDate >= 1)
                {
                    _message = String.Format(Resources.GrantedTemporarilyByUnlockDate, Convert.ToInt32(daysSinceUnlockDate),
                        Resources.Days);
                    _tooltip = String.Format(Resources.GrantedTemporarilyByUnlockDateTooltip, Convert.ToInt32(daysSinceUnlockDate),
                        Resources.Days);
                }
                else if (hoursSinceUnlockDate >= 1)
                {
                    _message = String.Format(Resources.GrantedTemporarilyByUnlockDate, Convert.ToInt32(hoursSinceUnlockDate),
                        Resources.Hours);
                    _tooltip = String.Format(Resources.GrantedTemporarilyByUnlockDateTooltip, Convert.ToInt32(hoursSinceUnlockDate),
                        Resources.Hours);

                }
                else
                {
                    _message = String.Format(Resources.GrantedTemporarilyByUnlockDate, Convert.ToInt32(minutesSinceUnlockDate),
                        Resources.Minutes);
                    _tooltip = String.Format(Resources.GrantedTemporarilyByUnlockDateTooltip, Convert.ToInt32(minutesSinceUnlockDate),
                        Resources.Minutes);
                }

                // Only the message is placed in the result; the tooltip is read later from the
                // field.
                return new LicenceVerifierData(LicenceVerifierResult.AvailableTemporarily, new LicenceDataMessage(_message));
            }
            return new LicenceVerifierData(LicenceVerifierResult.NotAvailable, new LicenceDataMessage(""));
        }

        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features)
        {
            var result = new Dictionary<int, LicenceVerifierData>();
            // One check serves the whole request; with both key sequences empty, First throws
            // InvalidOperationException.
            LicenceVerifierData resultData = IsValid(prgKeys.Any() ? prgKeys.First() : features.First());
            foreach (int prgKey in prgKeys)
            {
                // Duplicate keys, and features equal to a program key, keep their first entry, all
                // pointing to the same result object.
                if (!result.ContainsKey(prgKey))
                {
                    result.Add(prgKey, resultData);
                }
            }
            foreach (int feature in features)
            {
                if (!result.ContainsKey(feature))
                {
                    result.Add(feature, resultData);
                }
            }

            return result;
        }

        public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData)
        {
            // Reads the fields from the last IsValid call; resultData contributes only the result
            // and details.
            return new ResultDetails(_message, _tooltip, resultData.Result, LicenceType.Dongle, resultData.Details);
        }

        public LicenceType GetLicenceType()
        {
            return LicenceType.Unlock;
        }

        public void LicenceRelease(int prgKey)
        {
            // do nothing
        }

        public bool IsDongleType()
        {
            return false;
        }
    }
}
