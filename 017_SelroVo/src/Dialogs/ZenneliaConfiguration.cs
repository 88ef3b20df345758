/*
 * Hosts a tab form in which each tab page gets a view control. The view is created the first time
 * its tab is selected and is then kept in a field for reuse. Load, tab changes and Shown all go
 * through InitTab, which creates, sizes and attaches the view for the selected tab and, for some
 * tabs, reloads its data. Resize refits every view created so far. Key-up shortcuts start support
 * tools, the protocol, an internal manager or release info. After the start tab is set up, Shown
 * raises UpdateCheckRequested.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using SelroVo.Controls;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Logging;
using SelroVo.Properties;
using SelroVo.TabViews;

namespace SelroVo.Dialogs
{
    public partial class ZenneliaConfiguration : System.Windows.Forms.Form
    {
        /// <summary>
        /// Matched against the Name of each tab page. A null or unknown value falls back to the
        /// first tab page.
        /// </summary>
        public string StartTab { get; set; }

        /// <summary>
        /// Each view field stays null until its tab is first selected. From then on the same
        /// instance is reused and resized.
        /// </summary>
        private InstallationsView _ucReleaseObject;
        private DatabaseView _ucDatabaseObject;
        private ComponentView _componentViewObject;
        private ServiceView _serviceViewObject;
        private LicenceView _licenceViewObject;
        private SettingsView _ucSettingsViewObject;

        /// <summary>
        /// Raised from Shown after the start tab has been initialized.
        /// </summary>
        public event EventHandler UpdateCheckRequested;

        public ZenneliaConfiguration()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so that the tab texts already exist when the spaces
            // are appended.
            this.AddTabPageSpacing();
        }

        private void AddTabPageSpacing()
        {
            // The scaling factor is cubed, multiplied by 4 and rounded. A factor of 1.0 gives 4
            // spaces, 1.25 gives 7.8125 and so 8, and 1.5 gives 13.5, which Math.Round takes to
            // the even value 14.
            var multiplier = (int)Math.Round(Math.Pow(DpiScaling.GetScalingFactor(), 3) * 4);
            foreach (TabPage p in this.allTabs.TabPages)
            {
                p.Text = p.Text + new string(' ', multiplier);
            }
        }

        private void ZenneliaConfiguration_Load(object sender, EventArgs e)
        {
            this.KeyPreview = true;

            // Called again before every InitTab that a tab change triggers.
            Release.SetLocalServerDefault();

            // Only this call passes true. The designer's tab at index 0 is therefore set up here,
            // before Shown may switch to StartTab.
            this.InitTab(true);
        }

        private void allTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            Release.SetLocalServerDefault();
            // InitTab reads SelectedTab.Name directly, so a null SelectedTab must return before
            // reaching it.
            if(allTabs.SelectedTab == null)
            {
                return;
            }

            this.InitTab(false);
        }

        private void InitTab(bool init = false)
        {
            // Collects the view whose InitData runs after it has been attached. Release and
            // license views qualify only on a revisit, the component view on every selection
            // including the first, and the other three views never.
            IZenneliaUserControl hasInitDataControl = null;

            switch(this.allTabs.SelectedTab.Name)
            {
                // nameof yields the field name, which equals the Name the designer gives the tab
                // page.
                case nameof(this.release):
                    if(this._ucReleaseObject == null)
                    {
                        this._ucReleaseObject = new InstallationsView();
                    }
                    else
                    {
                        hasInitDataControl = this._ucReleaseObject;
                    }

                    // The view is sized before it is added, so it appears at the tab's client size
                    // straight away.
                    this.AdaptSizeUserControl(this._ucReleaseObject);
                    AddUserControl(allTabs.SelectedTab, this._ucReleaseObject);
                    break;
                case nameof(this.component):
                    if(this._componentViewObject == null)
                    {
                        this._componentViewObject = new ComponentView();
                    }

                    this.AdaptSizeUserControl(this._componentViewObject);
                    AddUserControl(allTabs.SelectedTab, this._componentViewObject);
                    hasInitDataControl = this._componentViewObject;
                    break;
                case nameof(this.database):
                    if(this._ucDatabaseObject == null)
                    {
                        this._ucDatabaseObject = new DatabaseView();
                    }
                    this.AdaptSizeUserControl(this._ucDatabaseObject);
                    AddUserControl(allTabs.SelectedTab, this._ucDatabaseObject);
                    break;
                case nameof(this.service):
                    if(this._serviceViewObject == null)
                    {
                        this._serviceViewObject = new ServiceView();
                    }
                    this.AdaptSizeUserControl(this._serviceViewObject);
                    AddUserControl(allTabs.SelectedTab, this._serviceViewObject);
                    break;
                case nameof(this.license):
                    if(this._licenceViewObject == null)
                    {
                        this._licenceViewObject = new LicenceView();
                    }
                    else
                    {
                        hasInitDataControl = this._licenceViewObject;
                    }

                    this.AdaptSizeUserControl(_licenceViewObject);
                    AddUserControl(allTabs.SelectedTab, this._licenceViewObject);

                    // The license view is refreshed from the installed release name on every
                    // selection of its tab, the first one included.
                    this._licenceViewObject.SetContent(Common.CompatibleWith10Duke(Release.GetInstalledReleaseName()));
                    break;
                case nameof(this.settings):
                    if(this._ucSettingsViewObject == null)
                    {
                        this._ucSettingsViewObject = new SettingsView();
                    }
                    this.AdaptSizeUserControl(this._ucSettingsViewObject);
                    AddUserControl(allTabs.SelectedTab, this._ucSettingsViewObject);

                    break;
            }

            if(hasInitDataControl != null)
            {
                // Runs last, once the view is sized and sits on its tab.
                hasInitDataControl.InitData();
            }

            if(init)
            {
                // Scaling happens only on the Load call. Applying it on every tab change would
                // multiply ItemSize again each time.
                allTabs.ItemSize = new Size(DpiScaling.GetScaledValue(allTabs.ItemSize.Width), DpiScaling.GetScaledValue(allTabs.ItemSize.Height));
            }
        }

        private static void AddUserControl(TabPage tab, UserControl uc)
        {
            // Views are matched by Name, so selecting a tab again never adds its view a second
            // time.
            if(tab.Controls.Cast<Control>().Any(c => c.Name == uc.Name))
            {
                return;
            }

            tab.Controls.Add(uc);
        }

        /// <summary>
        /// Every view created so far is resized, including those on tabs that are not shown, each
        /// to the selected tab's client size.
        /// </summary>
        private void SelvoTorSelection_Resize(object sender, EventArgs e)
        {
            if(this._ucReleaseObject != null)
            {
                this.AdaptSizeUserControl(this._ucReleaseObject);
            }

            if(this._serviceViewObject != null)
            {
                this.AdaptSizeUserControl(this._serviceViewObject);
            }

            if(this._componentViewObject != null)
            {
                this.AdaptSizeUserControl(this._componentViewObject);
            }

            if(this._ucDatabaseObject != null)
            {
                this.AdaptSizeUserControl(this._ucDatabaseObject);
            }

            if(_licenceViewObject != null)
            {
                this.AdaptSizeUserControl(_licenceViewObject);
            }

            if(_ucSettingsViewObject != null)
            {
                this.AdaptSizeUserControl(_ucSettingsViewObject);
            }
        }

        private void SelvoTorSelection_Shown(object sender, EventArgs e)
        {
            // If StartTab names no tab page, the first tab page is used.
            var selectedTab = GetSelectedTabFromName(this.StartTab) ?? this.allTabs.TabPages[0];
            this.allTabs.SelectedTab = selectedTab;
            // Called with the default false, so the ItemSize scaling done at Load is not repeated.
            this.InitTab();

            this.UpdateCheckRequested?.Invoke(this, EventArgs.Empty);
        }

        private TabPage GetSelectedTabFromName(string tabName)
        {
            foreach(TabPage t in this.allTabs.TabPages)
            {
                if(t.Name == tabName)
                {
                    return t;
                }
            }
            return null;
        }

        private void AdaptSizeUserControl(Control uc)
        {
            uc.BackColor = Color.White;
            uc.Size = this.allTabs.SelectedTab.ClientSize;
        }

        private void SelvoTorSelection_KeyUp(object sender, KeyEventArgs e)
        {
            // F8 asks for confirmation before starting remote support, F5 shows the protocol, F10
            // launches the internal manager and R shows info for the installed release.
            switch(e.KeyCode)
            {
                case Keys.F8:
                    var start = Resources.StartTeamViewer + Environment.NewLine + Resources.DownloadRunningBePatient;
                    // Choosing Cancel in the confirmation box aborts without starting anything.
                    if(MessageBox.Show(this, start, "Teamviewer", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    {
                        return;
                    }

                    Common.StartTeamViewerWithDialog();
                    break;
                case Keys.F5:
                    Default.ShowProtocol();
                    break;
                case Keys.F10:
                    // F10 does nothing unless the internal status setting is true.
                    if(!Registry.Settings.GetInternalStatus())
                    {
                        return;
                    }

                    var installationPath = Directories.GetInstallationPath();
                    // The manager is looked up in its own folder under the installation path
                    // first, then in the SelvoTor folder. A message is shown if neither path
                    // exists.
                    var internalManagerPath = Path.Combine(installationPath, "Zennelia.Internal.Manager", "ZenneliaInternalManager.exe");
                    if(!File.Exists(internalManagerPath))
                    {
                        internalManagerPath = Path.Combine(installationPath, "SelvoTor", "ZenneliaInternalManager.exe");
                    }

                    if(!File.Exists(internalManagerPath))
                    {
                        var start2 = "Der ZenneliaInternalManager wurde nicht gefunden.";
                        start2 += Environment.NewLine;
                        start2 += "Kopieren Sie das Verzeichnis P:/Dienstprogramme/Zennelia.Internal.Manager";
                        start2 += Environment.NewLine;
                        start2 += "in das lokale ZENNELIA Verzeichnis, parallel zu SelvoTor";
                        MessageBox.Show(start2);
                        return;
                    }

                    Process.Start(internalManagerPath);

                    // The process ends with exit code 0 right after launching the manager, so the
                    // break below is never reached.
                    Environment.Exit(0);
                    break;
                case Keys.R:
                    Release.ShowReleaseInfo(this, Release.GetInstalledReleaseName());
                    break;
            }
        }

        private void allTabs_DrawItem(object sender, DrawItemEventArgs e)
        {
        }

        public void SetLicenseTab()
        {
        }
    }
}
