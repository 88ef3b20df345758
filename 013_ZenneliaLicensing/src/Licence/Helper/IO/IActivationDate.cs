using System;

namespace Zennelia.Licensing.Licence.Helper.IO
{
    /// <summary>
    /// Whether an activation date is stored, and its value.
    /// </summary>
    internal interface IActivationDate
    {
        bool HasActivationDate();
        DateTime GetActivationDate();
    }
}
