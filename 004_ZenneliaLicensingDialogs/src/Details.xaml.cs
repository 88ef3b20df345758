/*
 * Builds a WPF dialog that explains the outcome of a licence check. The constructor fills the
 * licence-count grid from ResultData. The Loaded handler writes a result banner and the
 * per-licence messages into txtErrorMessage: web multi-licence messages come first under their own
 * heading, then every other licence type, each with its own heading. Clicking a reserved-count
 * link opens a modal ReservedWeblicencesWindow for that reservation list, and the click does
 * nothing when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Zennelia.Licensing.Dialogs.Helper;
using Zennelia.Licensing.Dialogs.Properties;
using Zennelia.Licensing.Common;

namespace Zennelia.Licensing.Dialogs
{
    /// <summary>
    /// Interaction logic for Details.xaml
    /// </summary>
    public partial class Details : Window
    {

        /// <summary>
        /// Messages from the individual licence checks. Loaded splits them by LicenceType, so this
        /// list must be non-null by the time the window loads.
        /// </summary>
        private readonly List<ResultDetails> _details;
        /// <summary>
        /// Picks the banner text in Loaded. WorkplaceCountExceeded also relabels the count rows and
        /// sets onlyAdd for the web reservation window.
        /// </summary>
        private readonly LicenceVerifierResult _result;
        private readonly ResultData _resultData;

        /// <summary>
        /// data may be null. Then the expander is collapsed and no counts are filled, but details,
        /// result and the Loaded subscription are already in place, so the messages still appear.
        /// </summary>
        public Details(ResultData data, List<ResultDetails> details, LicenceVerifierResult result)
        {
            _resultData = data;
            InitializeComponent();
            Helper.Common.SetApplication();
            _result = result;
            _details = details;
            Loaded += DeniedDialog_Loaded;

            if (_resultData == null)
            {
                expander.Visibility = Visibility.Collapsed;
                return;
            }

            //Lizenzobergrenzen
            gridBaseLicences.Visibility = Visibility.Collapsed;
            gridLicences.Visibility = Visibility.Visible;
            txtLicenceCount.Text = _resultData.AvailableLicencesForProgram.ToString();
            txtReservedLicenceCount.Text = _resultData.ReservedDongleAndSingleLicences.Count.ToString();
            txtReservedLicenceCountWeb.Text = _resultData.ReservedWeblicences.Count.ToString();

            // With no reservations the link is restyled as plain black text with an arrow cursor.
            // The click handler also returns early on a count of zero, so the link looks and acts
            // inert.
            if (_resultData.ReservedDongleAndSingleLicences.Count == 0)
            {
                linkReservedLicenceCount.TextDecorations = null;
                linkReservedLicenceCount.Cursor = System.Windows.Input.Cursors.Arrow;
                linkReservedLicenceCount.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }

            if (_resultData.ReservedWeblicences.Count == 0)
            {
                linkReservedLicenceWebCount.TextDecorations = null;
                linkReservedLicenceWebCount.Cursor = System.Windows.Input.Cursors.Arrow;
                linkReservedLicenceWebCount.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }

            // Remaining equals available minus both reservation lists. For example, 10 available
            // with 3 dongle/single and 2 web reservations shows 5. The result goes negative if
            // reservations exceed the available count.
            txtRemainingLicenceCount.Text =
                (_resultData.AvailableLicencesForProgram - (_resultData.ReservedDongleAndSingleLicences.Count + _resultData.ReservedWeblicences.Count)).ToString();
        }

        /// <summary>
        /// cnt counts the non-web licences written so far, so the separator after the last one can
        /// be left out.
        /// </summary>
        private void DeniedDialog_Loaded(object sender, RoutedEventArgs e)
        {
            var cnt = 0;

            #region Text

            if (_result == LicenceVerifierResult.NotAvailable)
            {
                txtResult.Visibility = Visibility.Visible;
                txtResult.Text = Zennelia.Licensing.Dialogs.Properties.Resources.NoLicenceAvailable;
            }
            else if (_result == LicenceVerifierResult.DongleRemoved)
            {
                txtResult.Visibility = Visibility.Visible;
                txtResult.Text = Zennelia.Licensing.Dialogs.Properties.Resources.DongleRemovedResultText;
            }
            else if (_result == LicenceVerifierResult.Blocked)
            {
                txtResult.Visibility = Visibility.Visible;
                txtResult.Text = Zennelia.Licensing.Dialogs.Properties.Resources.LicenceBlocked;
            }
            else if(_result == LicenceVerifierResult.WorkplaceCountExceeded)
            {
                // No banner in this case. Instead the count labels switch to workplace wording.
                txtResult.Visibility = Visibility.Collapsed;
                tbLicenceCount.Text = Zennelia.Licensing.Dialogs.Properties.Resources.WorkplaceCount;
                tbReserved.Text = Zennelia.Licensing.Dialogs.Properties.Resources.WorkplaceReserved;
            }
            else
            {
                txtResult.Visibility = Visibility.Collapsed;
            }

            //Alle MU & Standalonelizenzen
            var licences = _details.Where(c => c.LicenceType != LicenceType.WebMultiLicence).ToList();

            //Alle Web Meldungen 
            if (_details.Any(c => c.LicenceType == LicenceType.WebMultiLicence))
            {
                // Web messages are grouped under a single semibold heading, unlike other licences,
                // which get one heading each.
                var details = _details.Where(c => c.LicenceType == LicenceType.WebMultiLicence).ToList();
                txtErrorMessage.Inlines.Add(new Run(Zennelia.Licensing.Dialogs.Properties.Resources.WebLicenceCheck + System.Environment.NewLine) {FontWeight = FontWeights.SemiBold});
                var cnt2 = 0;
                foreach (var detail in details)
                {
                    // cnt2 runs from 0 to Count-1 inside the loop, so the condition is true on
                    // every pass and each web message, the last included, ends with a newline.
                    txtErrorMessage.Inlines.Add(new Run(detail.Message + ((details.Count > 0 && cnt2 < details.Count ? System.Environment.NewLine : ""))){ToolTip = detail.ToolTip});
                    cnt2++;
                }
                //Nur Webmeldung (nicht überschreitung der Lizenzanzahl anzeigen, immer synchronsiation noch einmal durchgeführt wird
                if (_result == LicenceVerifierResult.Blocked)
                    return;

                // The blank-line separator between the web block and the other licence blocks is
                // added only when other licences follow.
                if (licences.Count > 0)
                    txtErrorMessage.Inlines.Add(System.Environment.NewLine + System.Environment.NewLine);
            }

            //Standalone und MU Meldungen trotzdem anzeigen, falls Lizenzanzahl überschritten wurde
            foreach (var detail in licences)
            {
                // type stays empty for any licence type other than Single, Dongle or LocalNetwork,
                // so that heading run holds only a newline.
                var type = "";
                cnt++;
                if (detail.LicenceType == LicenceType.SingleLicence)
                {
                    type = Zennelia.Licensing.Dialogs.Properties.Resources.SingleLicenceCheck;
                }
                else if (detail.LicenceType == LicenceType.Dongle)
                {
                    type = Zennelia.Licensing.Dialogs.Properties.Resources.DongleLicenceCheck;
                }

                else if (detail.LicenceType == LicenceType.LocalNetwork)
                {
                    type = Zennelia.Licensing.Dialogs.Properties.Resources.LocalNetworkLicenceCheck;
                }

                txtErrorMessage.Inlines.Add(
                    new Run(type + System.Environment.NewLine)
                        {FontWeight = FontWeights.SemiBold});

                txtErrorMessage.Inlines.Add(
                    new Run(detail.Message)
                    {
                        ToolTip = detail.ToolTip
                    });

                // The separator goes only between entries. With 3 licences it follows the first
                // and second, but not the third.
                if (cnt < licences.Count)
                    txtErrorMessage.Inlines.Add(System.Environment.NewLine + System.Environment.NewLine);
            }

            #endregion
        }


        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            Helper.Common.OpenHelpPdfUrl();
        }

        private void LinkReservedLicenceCount_OnClick(object sender, RoutedEventArgs e)
        {
            // Returns early so that an inert link (styled in the constructor) opens nothing.
            if (_resultData.ReservedDongleAndSingleLicences.Count == 0)
                return;

            // The window is owned by this dialog, and ShowDialog blocks until it closes. The
            // dongle/single list is always opened with onlyAdd false.
            ReservedWeblicencesWindow window = new ReservedWeblicencesWindow(ReservedWeblicencesWindow.LicenceType.DongleAndSingle, _resultData.ReservedDongleAndSingleLicences, false)
            {
                Owner = this
            };
            window.ShowDialog();
        }

        private void LinkReservedLicenceWebCount_OnClick(object sender, RoutedEventArgs e)
        {
            if (_resultData.ReservedWeblicences.Count == 0)
                return;

            // onlyAdd is true only when the check failed on workplace count. It is passed on with
            // the web reservation list.
            var onlyAdd = _result == LicenceVerifierResult.WorkplaceCountExceeded;
            ReservedWeblicencesWindow window = new ReservedWeblicencesWindow(ReservedWeblicencesWindow.LicenceType.Web, _resultData.ReservedWeblicences, onlyAdd)
            {
                Owner = this
            };
            window.ShowDialog();
        }

        private void OpenLicenceManager_OnClick(object sender, RoutedEventArgs e)
        {
            Tools.StartLicenceManager("activelicences");
        }
    }
}
