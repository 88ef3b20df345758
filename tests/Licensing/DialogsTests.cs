/*
 * Builds the WinForms licensing dialogs directly and checks the controls they fill, using the demo
 * licence set up by LicensingFixture. The tests share the Licensing collection, so xUnit does not
 * run them in parallel with each other. Controls are looked up by name through Find, and two tests
 * call dialog handlers themselves instead of waiting for user input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zennelia.Licensing.Dialogs;
using static Zennelia.Tests.Licensing.LicensingFixture;

namespace Zennelia.Tests.Licensing
{
    /// <summary>
    /// The WinForms dialogs of Zennelia.Licensing.Dialogs.dll (the WPF ones do not run under Mono).
    /// </summary>
    [Collection("Licensing")]
    public class DialogsTests
    {
        /// <summary>
        /// Controls.Find with true also searches nested controls. Single throws when no control or
        /// more than one matches, so a renamed control fails the test.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void LocalLicencesOverviewShowsTheServersEmptyLists()
        {
            DemoLicence();
            // The dialog calls the server from its constructor. Under Mono a WCF call made while
            // WinForms' synchronization context is current (a new control installs it) may stall
            // until its timeout, so the dialog is made without one.
            SynchronizationContext context = SynchronizationContext.Current;
            // Turning AutoInstall off keeps the new form from installing the WinForms context
            // again; passing null clears any current context.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                using (var overview = new LocalLicencesOverview())
                {
                    Assert.Equal("All", Find<ComboBox>(overview, "cboProgram").SelectedItem);
                    Assert.Equal("All", Find<ComboBox>(overview, "cboUserName").SelectedItem);
                    Assert.Equal(0, Find<DataGridView>(overview, "dataGridViewActive").Rows.Count);
                    Assert.Equal("Demo, 13185", Find<Label>(overview, "lblInfo").Text);
                    using (var info = new LicenceInfo())
                    {
                        Assert.Contains(info.Controls.OfType<Label>(), c => c.Text == "Demo, 13185");
                    }
                }
            }
            finally
            {
                // Both settings are restored even if an assert fails, so later tests on this
                // thread get WinForms' usual context.
                WindowsFormsSynchronizationContext.AutoInstall = true;
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void DongleSingleLicenceInformationListsProgramsOfTheSelection()
        {
            var devices = new List<KeyValuePair<string, List<string>>> { new KeyValuePair<string, List<string>>("Dongle 1", new List<string> { "TestPrg" }) };
            var singles = new List<KeyValuePair<string, List<string>>> { new KeyValuePair<string, List<string>>("Workplace 1", new List<string> { "TestPrg", "TestOption" }) };
            using (var form = new DongleSingleLicenceInformation(devices, singles))
            {
                form.Show();
                var singleList = Find<ListBox>(form, "lbSingleLicence");
                Assert.Equal(-1, singleList.SelectedIndex);
                // Selecting the first workplace fills lbPrograms with that entry's two programs,
                // in list order.
                singleList.SelectedIndex = 0;
                Assert.Equal(new[] { "TestPrg", "TestOption" }, Find<ListBox>(form, "lbPrograms").Items.Cast<string>());
                form.Close();
            }
        }

        [Fact]
        public void FeatureDemoWindowShowsTheTimeLeft()
        {
            using (var window = new FeatureDemoWindow("TestOption", TimeSpan.FromHours(50)))
            {
                Assert.Equal("Demo of TestOption", window.Text);
                // 50 hours is 2 days and 2 hours, and the label shows 2 days.
                Assert.Equal("Demo version of TestOption: 2 days left.", Find<Label>(window, "_lblDemoRemaining").Text);
            }
        }

        [Fact]
        public void InvalidatedDialogClosesOnlyWhenRevalidated()
        {
            using (var dialog = new InvalidatedDialogForm("removed"))
            {
                // A failed revalidation leaves DialogResult at None and shows the given text; only
                // a successful one sets OK.
                dialog.LicenceVerifierOnLicenceReValidated(false, "still missing");
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Contains(dialog.Controls.OfType<Label>(), c => c.Text == "still missing");
                dialog.LicenceVerifierOnLicenceReValidated(true, "");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }
        }
    }
}
