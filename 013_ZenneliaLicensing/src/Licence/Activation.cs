/*
 * Grants a temporary licence when the licence reader reports a stored activation date, and builds
 * the remaining-time text shown to the user. IsValid asks an ActivationdateImpl wrapper over the
 * shared LicenceReaderWriter whether a date exists, measures the time from now until that date and
 * stores a message and tooltip in instance fields. GetResultDetails later reads those fields, so
 * it must be called after IsValid on the same instance. The multi-key overload checks once and
 * reuses that single result for every program and feature key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Licensing.Licence.Helper.IO;
using Zennelia.Licensing.Properties;

namespace Zennelia.Licensing.Licence
{
    /// <summary>
    /// Class checks if a User is using the Activation-Function
    /// </summary>
    internal class Activation : ILicence
    {
        /// <summary>
        /// _message and _tooltip are written only by IsValid when an activation date exists;
        /// otherwise they stay null or keep the text of an earlier check.
        /// </summary>
        private string _message;
        private string _tooltip;

        private readonly LicenceReaderWriter _licenceReader;

        public Activation(LicenceReaderWriter licenceReader)
        {
            _licenceReader = licenceReader;
        }

        /// <summary>
        /// Check if programm has a valid activationDate
        /// </summary>
        /// <returns></returns>
        public LicenceVerifierData IsValid(int prgKey)
        {
            string program = GetProgramNamyByKey(prgKey);
            // A new wrapper per call that forwards both queries to the same reader, so no date is
            // kept here between checks.
            var activationdate = new ActivationdateImpl(_licenceReader);
            if (!activationdate.HasActivationDate())
            {
                return new LicenceVerifierData(LicenceVerifierResult.NotAvailable, new LicenceDataMessage(""));
            }

            // if programm has activation date check activationdate against the current date and if date is still valid it is alread checked, otherwise invalidate licence
            var date = activationdate.GetActivationDate();

            // date minus now is the time left until the activation date, positive while it lies
            // ahead. Example: 3.6 days ahead gives 3.6 days, 86.4 hours and 5184 minutes, so the
            // days branch runs and Convert.ToInt32 rounds 3.6 to 4.
            double daysSinceActivationDate = date.Subtract(DateTime.Now).TotalDays;
            double hoursSinceActivationDate = date.Subtract(DateTime.Now).TotalHours;
            double minutesSinceActivationDate = date.Subtract(DateTime.Now).TotalMinutes;

            // The largest unit with at least one whole unit wins; anything under one hour,
            // including a date already passed, falls to the minutes branch.
            if (daysSinceActivationDate >= 1)
            {
                _message = String.Format(Resources.GrantedTemporarilyByActivationDate, Convert.ToInt32(daysSinceActivationDate),
                    Resources.Days);
                _tooltip = String.Format(Resources.GrantedTemporarilyByActivationDateTooltip, program, Convert.ToInt32(daysSinceActivationDate), Resources.Days);

            }
            else if (hoursSinceActivationDate >= 1)
            {
                _message = String.Format(Resources.GrantedTemporarilyByActivationDate, Convert.ToInt32(hoursSinceActivationDate),
                    Resources.Hours);
                _tooltip = String.Format(Resources.GrantedTemporarilyByActivationDateTooltip, program, Convert.ToInt32(hoursSinceActivationDate), Resources.Hours);

            }
            else
            {
                _message = String.Format(Resources.GrantedTemporarilyByActivationDate, Convert.ToInt32(minutesSinceActivationDate),
                    Resources.Minutes);
                _tooltip = String.Format(Resources.GrantedTemporarilyByActivationDateTooltip, program, Convert.ToInt32(minutesSinceActivationDate), Resources.Minutes);
            }

            // Only the message travels in the result; the tooltip stays in the field for
            // GetResultDetails.
            return new LicenceVerifierData(LicenceVerifierResult.AvailableTemporarily, new LicenceDataMessage(_message));
        }


        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features)
        {
            var result = new Dictionary<int, LicenceVerifierData>();
            // One check for the whole request, using the first program key or, when there is none,
            // the first feature; with both sequences empty First throws InvalidOperationException.
            LicenceVerifierData resultData = IsValid(prgKeys.Any() ? prgKeys.First() : features.First());
            foreach (int prgKey in prgKeys)
            {
                // A duplicate key, or a feature equal to a program key, keeps its first entry;
                // every entry refers to the same result object.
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

        private static String GetProgramNamyByKey(int prgKey)
        {
            return Tools.GetProgramNameByProgramKey(prgKey);
        }

        public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData)
        {
            // Message and tooltip come from the fields set by the last IsValid call; resultData
            // supplies only the result and details.
            return new ResultDetails(_message, _tooltip, resultData.Result, LicenceType.Dongle, resultData.Details);
        }

        public LicenceType GetLicenceType()
        {
            return LicenceType.Activation;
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
