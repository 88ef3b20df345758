/*
 * Shows a list of reserved licences as bullet lines under a title, which is chosen by the
 * workplace flag or else by the licence type.
 */
using System.Collections.Generic;
using System.Windows;

namespace Zennelia.Licensing.Dialogs
{
    /// <summary>
    /// Interaction logic for ReservedWeblicencesWindow.xaml
    /// </summary>
    public partial class ReservedWeblicencesWindow
    {
        public enum LicenceType
        {
            Web,
            DongleAndSingle
        }

        public ReservedWeblicencesWindow(LicenceType licenceType, List<string> items, bool useWorkplaces = false)
        {
            InitializeComponent();
            // With the workplace flag set, the licence type is ignored and the window title
            // changes as well.
            if (useWorkplaces)
            {
                txtResvervedLicencesTitle.Text = Properties.Resources.WorkplaceReserved;
                Title = Properties.Resources.WorkplaceReserved;
            }
            else
            {
                txtResvervedLicencesTitle.Text = licenceType == LicenceType.Web ? Properties.Resources.LicencesReservedWeb : Properties.Resources.LicencesReserved;
            }
            // Items A and B give "• A" and "• B" on separate lines; an empty list leaves a lone
            // bullet.
            txtResvervedLicences.Text = "• " + string.Join(System.Environment.NewLine + "• ", items);
        }
    }
}
