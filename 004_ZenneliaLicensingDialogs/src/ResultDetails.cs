/*
 * Carries a message, a tooltip and a licence type. The constructor is public, but the getters are
 * internal, so only this assembly can read the values back.
 */
namespace Zennelia.Licensing.Dialogs
{
    public class ResultDetails
    {
        internal string Message { get; set; }
        internal string ToolTip { get; set; }
        internal LicenceType LicenceType { get; set; }

        public ResultDetails(string message, string toolTip, LicenceType licenceType)
        {
            Message = message;
            ToolTip = toolTip;
            LicenceType = licenceType;
        }
    }
}
