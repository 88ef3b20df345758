/*
 * Keeps one licence data object in memory, loads it from the encrypted customer key file when
 * constructed, and writes it back to that file after each change. Licences can be replaced from an
 * XML document or from writer data, where they are either replaced or appended. Single and dongle
 * licences can also be removed by identifier. The unlock date, web licence error date and
 * activation date are checked, set and reset through the same object. Each change is written to
 * the encrypted file; only the web licence error date writes catch and log failures instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Properties;
using Zennelia.Security;

namespace Zennelia.Licensing.Licence
{
    using Common = Zennelia.Licensing.Helper.Common;

    /// <summary>
    /// reads and writes licence files / Objects
    /// cares for encryption and decryption
    /// </summary>
    internal class LicenceReaderWriter
    {
        #region private fields

        /// <summary>
        /// Shared state for every method below: each write call persists the whole current object,
        /// so a change left unsaved by one method is saved by the next method that writes.
        /// </summary>
        private readonly LicenseData _licenceData;

        #endregion

        #region construction & destruction
        /// <summary>
        /// reads the given licence file at the file path from settings file
        /// </summary>
        internal LicenceReaderWriter()
        {
            // The object must exist before ReadCustomerLicense runs, because that method fills it
            // in place from the encrypted file.
            _licenceData = Zennelia.Licensing.Common.Tools.GetLicenseData(true);
            ReadCustomerLicense();
        }
        #endregion

        #region private support methodes
        /// <summary>
        /// reads customer license
        /// </summary>
        private void ReadCustomerLicense()
        {
            // Tries the encrypted read up to ten times, sleeping 300 ms after each failure. If all
            // ten attempts throw, nothing is rethrown and the constructor returns with whatever
            // state the object had after the failed reads.
            int iCount = 0;
            const int iMaxCount = 10;
            do
            {
                iCount++;
                try
                {
                    _licenceData.ReadFromCrypted(Common.CryptedKeyFilePath);
                }
                catch (Exception)
                {
                    // Hack: A little bit waiting before read the next time
                    Thread.Sleep(300);
                    // continue jumps to the while condition, so the attempt count still limits the
                    // retries; break below is reached only after a read that did not throw.
                    continue;
                }
                break;
            } while (iCount < iMaxCount);
        }
        #endregion

        #region internal methodes

        /// <summary>
        /// returns the licence data on the current state
        /// </summary>
        /// <returns>licence data of the current state</returns>
        internal LicenseData GetLicenceData()
        {
            // Hands out the held field itself, so callers work on the same object this class
            // writes to disk.
            return _licenceData;
        }

        /// <summary>
        /// creates an xml document containing the serialized object data
        /// </summary>
        internal XmlDocument CreateXmlDocument()
        {
            return _licenceData.CreateXmlDocument();
        }

        /// <summary>
        /// reads a licence file and crypts it to the customers licence file
        /// </summary>
        /// <param name="doc">the xml document that holds the licence data</param>
        internal void WriteLicence(XmlDocument doc)
        {
            // The XML replaces the loaded data before encryption; this overload and the next
            // differ only in the target path.
            _licenceData.ReadFromXml(doc);
            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }

        /// <summary>
        /// writes the xml document to the specific location
        /// </summary>
        /// <param name="doc">xml document</param>
        /// <param name="filePath">target file path</param>
        internal void WriteLicence(XmlDocument doc, string filePath)
        {
            _licenceData.ReadFromXml(doc);
            _licenceData.WriteToCrypted(filePath, Resources.Zennelia);
        }

        /// <summary>
        /// reads data from license writer and write all the licence information to the licence file
        /// </summary>
        /// <param name="data">license writer</param>
        /// <param name="keepExisting">true - merges the existing licences / false - replaces licences</param>
        internal void WriteLicence(LicenceWriterData data, bool keepExisting = false)
        {
            // Each key/value entry of the writer data becomes one item with a single identifier
            // (the key) and one program item per value element. For example, key "A" with three
            // values gives one item with identifiers ["A"] and three programs.
            List<LicenceProgramListItem> existingSingleLicences = new List<LicenceProgramListItem>();
            if (data.SingleLicences != null)
            {
                foreach (var existingLicence in data.SingleLicences)
                {
                    LicenceProgramListItem item = new LicenceProgramListItem
                    {
                        Identfiers = new List<string> { existingLicence.Key },
                        Programs = existingLicence.Value.Select(c => new LicenceProgramItem(c)).ToList()
                    };
                    existingSingleLicences.Add(item);
                }
            }

            // Without keepExisting the list is replaced, so a null SingleLicences clears all
            // single licences. With keepExisting the new items are appended and not merged, so an
            // identifier already present ends up in a second item.
            if (!keepExisting)
            {
                _licenceData.SingleLicensedPrograms = existingSingleLicences;
            }
            else
            {
                _licenceData.SingleLicensedPrograms.AddRange(existingSingleLicences);
            }

            // Same conversion and replace-or-append rule as above, applied to dongle licences.
            List<LicenceProgramListItem> existingDongleLicences = new List<LicenceProgramListItem>();
            if (data.DongleLicences != null)
            {
                foreach (var existingLicence in data.DongleLicences)
                {
                    LicenceProgramListItem item = new LicenceProgramListItem
                    {
                        Identfiers = new List<string> { existingLicence.Key },
                        Programs = existingLicence.Value.Select(c => new LicenceProgramItem(c)).ToList()
                    };
                    existingDongleLicences.Add(item);
                }
            }

            if (!keepExisting)
            {
                _licenceData.DongleLicensedPrograms = existingDongleLicences;
            }
            else
            {
                _licenceData.DongleLicensedPrograms.AddRange(existingDongleLicences);
            }

            // Stamps local time, not UTC, before the write below.
            _licenceData.SetLastUpdateDate(DateTime.Now);

            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }

        /// <summary>
        /// removes licence data resord for an uid anhd writes to crypted file
        /// </summary>
        public void RemoveLicenceData(LicenceType type, string hashIdentifier)
        {
            // Every type other than Dongle is treated as a single licence.
            if (type == LicenceType.Dongle)
            {
                RemoveDongleLicenceData(hashIdentifier);
            }
            else
            {
                RemoveSingleLicenceData(hashIdentifier);
            }

            // The update date is stamped and the file is rewritten even when no item matched the
            // identifier.
            _licenceData.SetLastUpdateDate(DateTime.Now);

            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }

        /// <summary>
        /// removes to single license data
        /// </summary>
        private void RemoveSingleLicenceData(string hashIdentifier)
        {
            // Snapshot of the items that contain the identifier, taken before any change, so the
            // list can be modified while the loop runs.
            List<LicenceProgramListItem> allLicences =
                _licenceData.SingleLicensedPrograms.Where(c => c.Identfiers.Any(d => d == hashIdentifier)).ToList().ConvertAll(c => (LicenceProgramListItem)c);

            // Worked case: item X has identifiers [h, k] and item Y has [h]. X has more than one
            // identifier, so the inner loop removes h from X and removes Y. When the outer loop
            // reaches Y, nothing contains h any more, so nothing changes. The result is X with
            // [k].
            foreach (LicenceProgramListItem item in allLicences)
            {
                if (item.Identfiers.Count > 1)
                {
                    // Re-queries the live list on every pass, so items already changed in an
                    // earlier outer pass are skipped.
                    foreach (LicenceProgramListItem remover in _licenceData.SingleLicensedPrograms.Where(c => c.Identfiers.Contains(hashIdentifier)).ToList())
                    {
                        if (remover.Identfiers.Count > 1)
                        {
                            remover.Identfiers.Remove(hashIdentifier);
                        }
                        else
                        {
                            // Looks the item up again instead of using remover; at this point it
                            // is expected to be the only item still holding the identifier.
                            LicenceProgramListItem item2 = _licenceData.SingleLicensedPrograms.SingleOrDefault(c => c.Identfiers.Contains(hashIdentifier));
                            _licenceData.SingleLicensedPrograms.Remove(item2);
                        }
                    }
                }
                else
                {
                    // The branch for an item with only one identifier: every item that still
                    // contains the identifier is removed, including any that share it with other
                    // identifiers.
                    List<LicenceProgramListItem> itemsToDelete =
                        _licenceData.SingleLicensedPrograms.Where(c => c.Identfiers.Contains(hashIdentifier)).ToList();
                    foreach (var toDel in itemsToDelete.ConvertAll(c => (LicenceProgramListItem)c))
                    {
                        _licenceData.SingleLicensedPrograms.Remove(toDel);
                    }
                }
            }
        }

        /// <summary>
        /// Same algorithm as RemoveSingleLicenceData, applied to the dongle licence list.
        /// </summary>
        private void RemoveDongleLicenceData(string hashIdentifier)
        {
            List<LicenceProgramListItem> allLicences =
                _licenceData.DongleLicensedPrograms.Where(c => c.Identfiers.Any(d => d == hashIdentifier)).ToList().ConvertAll(c => (LicenceProgramListItem)c);

            foreach (LicenceProgramListItem item in allLicences)
            {
                if (item.Identfiers.Count > 1)
                {
                    foreach (LicenceProgramListItem remover in _licenceData.DongleLicensedPrograms.Where(c => c.Identfiers.Contains(hashIdentifier)).ToList())
                    {
                        if (remover.Identfiers.Count > 1)
                        {
                            remover.Identfiers.Remove(hashIdentifier);
                        }
                        else
                        {
                            LicenceProgramListItem item2 = _licenceData.DongleLicensedPrograms.SingleOrDefault(c => c.Identfiers.Contains(hashIdentifier));
                            _licenceData.DongleLicensedPrograms.Remove(item2);
                        }
                    }
                }
                else
                {
                    List<LicenceProgramListItem> itemsToDelete =
                        _licenceData.DongleLicensedPrograms.Where(c => c.Identfiers.Contains(hashIdentifier)).ToList();
                    foreach (var toDel in itemsToDelete.ConvertAll(c => (LicenceProgramListItem)c))
                    {
                        _licenceData.DongleLicensedPrograms.Remove(toDel);
                    }
                }
            }
        }


        #region unlock
        /// <summary>
        /// Returns true only when an unlock date is set and still valid. A date that is set but no
        /// longer valid is reset and persisted, and false is returned. If that write throws, the
        /// exception reaches the caller.
        /// </summary>
        public bool CheckUnlockDate()
        {
            // check if unlock date is in time tolerance. reset if needed
            if (HasUnlockDateTo(out DateTime _))
            {
                if (IsUnlockDateToValid())
                {
                    return true;
                }
                else
                {
                    ResetUnlockLicence();
                }
            }
            return false;
        }

        public DateTime GetUnlockDate()
        {
            return _licenceData.UnlockDateTo;
        }

        internal bool IsUnlockDateToValid()
        {
            return _licenceData.IsUnlockDateToValid();
        }

        internal bool HasUnlockDateTo(out DateTime unlockdateTo)
        {
            unlockdateTo = _licenceData.UnlockDateTo;
            // DateTime.MinValue is the marker for "not set".
            return unlockdateTo != DateTime.MinValue;
        }

        internal void ResetUnlockLicence()
        {
            _licenceData.ResetUnlockDateTo();
            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }

        #endregion

        #region webLicenceErrorDate

        /// <summary>
        /// Passes the check straight through to the licence data.
        /// </summary>
        internal bool IsWebLicenceErrorDateValid()
        {
            return _licenceData.IsWebLicenceErrorDataValid();
        }

        internal void SetWebLicenceErrorDate(DateTime errorDate)
        {
            _licenceData.SetWebLicenceErrorDate(errorDate);
            // Unlike the unlock and activation writers, a failed write here is only logged, so the
            // in-memory error date can differ from the file.
            WriteToCryptedSavely();
        }

        internal bool HasWebLicenceErrorDate(out DateTime errorDate)
        {
            // DateTime.MinValue again means "no error date".
            errorDate = _licenceData.WebLicenceErrorDate;
            return errorDate != DateTime.MinValue;
        }

        internal void ResetWebLicenceErrorDate()
        {
            // Writes only when the licence data reports that something was reset, which avoids
            // rewriting the file when there was no error date.
            if (_licenceData.ResetWebLicenceErrorDate())
            {
                WriteToCryptedSavely();
            }
        }

        /// <summary>
        /// Logs the full exception text and returns normally, so callers cannot tell whether the
        /// write succeeded.
        /// </summary>
        private void WriteToCryptedSavely()
        {
            try
            {
                _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
            }
            catch (Exception ex)
            {
                Logging.Log(LogType.Error, ex.ToString());
            }
        }

        internal void UnlockLicence()
        {
            // Any exception from the write below propagates to the caller.
            _licenceData.UnlockLicence();
            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }

        #endregion

        #region activationDate
        /// <summary>
        /// Same check-and-reset pattern as CheckUnlockDate: a set but invalid activation date is
        /// cleared and persisted, and false is returned.
        /// </summary>
        public bool HasActivationDate()
        {
            // check if activation date is in time tolerance. reset if needed
            if (HasActivationDate(out DateTime _))
            {
                if (IsActivationDateValid())
                {
                    return true;
                }
                else
                {
                    ResetActivationDate();
                }
            }
            return false;
        }

        internal void SetActivationDate(DateTime date)
        {
            _licenceData.SetActivationDate(date);
            // Persists right away; an exception from the write propagates.
            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }

        internal DateTime GetActivationDate()
        {
            return _licenceData.ActivationDate;
        }

        internal bool IsActivationDateValid()
        {
            return _licenceData.IsActivationDateValid();
        }

        internal bool HasActivationDate(out DateTime activationDate)
        {
            activationDate = _licenceData.ActivationDate;
            // An unset activation date is stored as DateTime.MinValue.
            return activationDate != DateTime.MinValue;
        }

        internal void ResetActivationDate()
        {
            // Clears the date in memory and then writes the whole object to the customer key file.
            _licenceData.ResetActivationDate();
            _licenceData.WriteToCrypted(Common.CryptedKeyFilePath, Resources.Zennelia);
        }
        #endregion

        public bool IsWebLicenceInTolerance()
        {
            // Read-only pass-through; nothing is reset or written here.
            return _licenceData.IsWebLicenceInTolerance();
        }

        #endregion
    }
}
