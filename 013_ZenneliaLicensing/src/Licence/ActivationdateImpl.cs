using System;
using Zennelia.Licensing.Licence.Helper.IO;

namespace Zennelia.Licensing.Licence
{
    /// <summary>
    /// Class describes the log-policy for licences which are granted dur to the Unlock or Activation-Method
    /// </summary>
    internal class ActivationdateImpl : IActivationDate
    {
        /// <summary>
        /// Callers should check HasActivationDate before GetActivationDate, as Activation does;
        /// both calls go straight to the reader.
        /// </summary>
        private readonly LicenceReaderWriter _licenceReaderWriter;

        public ActivationdateImpl(LicenceReaderWriter licenceReaderWriter)
        {
            _licenceReaderWriter = licenceReaderWriter;
        }

        public bool HasActivationDate()
        {
            return _licenceReaderWriter.HasActivationDate();
        }

        public DateTime GetActivationDate()
        {
            return _licenceReaderWriter.GetActivationDate();
        }
    }
}
