/*
 * Lets the user pick where the next release is installed from (the download server's latest or an
 * older release, a local release folder, or a removable disk) and whether the DC Foundation and DC
 * Soil add-ons are installed with it. On load the source combo box is filled and its first entry
 * selected, which runs SelectInstallationFrom and Init through the selection handler. Each
 * selection writes the chosen source to current-user management values, then Init resolves the
 * release name and enables or disables the add-on checkboxes against the customer's licenses. OK
 * runs a chain of checks and sets DialogResult.OK only when every check passes. NextReleaseName is
 * the state shared by all these steps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennelia.Common;
using Zennelia.Security;
using SelroVo.Controls;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.Models;
using SelroVo.Properties;
using SelroVo.Registry;

namespace SelroVo.Dialogs
{
    public class NextRelease : Form
    {
        /// <summary>
        /// May be set by the caller before showing the dialog. SelectInstallationFrom resets it to
        /// null except for an older-release entry, where it takes that entry's Tag; Init and Load
        /// refill it from the download source when it is empty.
        /// </summary>
        public string NextReleaseName = null;

        /// <summary>
        /// Index values given to ComboBoxItem entries; AddOldReleases numbers older releases from 4
        /// upward, so they fall into the default branch of SelectInstallationFrom.
        /// </summary>
        private const int LatestRelease = 1;
        private const int LocalReleaseFolder = 2;
        private const int FromUSBStick = 3;

        private IContainer components = null;
        private ComboBox cbInstallFrom;
        private Label _lblVersion;
        private ZenneliaButton cmdCancel;
        private ZenneliaButton CmdOK;
        private ZenneliaButton CmdLocalInstallationFolder;
        private CheckBox _cbDownloadHelpFiles;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private GroupBox groupBox1;
        private Label _lblSoilText;
        private Label _lblSoilTitle;
        private Label _lblFoundationTitle;
        private Label _lblFoundationText;
        private CheckBox _cbDCSoil;
        private CheckBox _cbDCFoundation;
        private CheckBox _cbZennelia;
        private Label _lblZenneliaTitle;
        private Label _lblZenneliaText;
        private LinkLabel _linkReleaseInfoDCSoil;
        private LinkLabel _linkReleaseInfoDCFoundation;
        private LinkLabel _linkReleaseInfoZennelia;
        private Panel panel2;
        private Panel _panelDCFoundation;
        private Panel _panelDcSoil;
        private Label _lblSoilInfo;
        private Label _lblFoundationInfo;
        private Label _lblInfoDC;
        private Panel _panleZennelia;

        /// <summary>
        /// Read by the caller after the dialog closes; the checkbox state has already been
        /// persisted by its CheckedChanged handler.
        /// </summary>
        public bool InstallDcSoil => _cbDCSoil.Checked;

        public bool InstallDcFoundation => _cbDCFoundation.Checked;

        /// <summary>
        /// Starts true to match the designer default of _cbDownloadHelpFiles, so the value is right
        /// even if the checkbox never changes.
        /// </summary>
        public bool DownloadHelpFiles { get; private set; } = true;

        public NextRelease()
        {
            InitializeComponent();
            Localization.SetUILanguage();
        }

        /// <summary>
        /// The name must be known before SetInstallationFrom, because the latest-release entry's
        /// text is built from NextReleaseName.
        /// </summary>
        private void NexrRelease_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(NextReleaseName))
                NextReleaseName = Release.GetNextReleaseNameFromDownload();
            SetInstallationFrom();
        }

        /// <summary>
        /// Runs after every source change. Saved add-on choices are loaded first so
        /// SetDCCompatibility can override them; each call subscribes a new UpdateFunctions
        /// instance for the asynchronous check.
        /// </summary>
        private void Init()
        {
            if (string.IsNullOrEmpty(NextReleaseName))
                NextReleaseName = Release.GetNextReleaseNameFromDownload();
            LoadSavedSettings();
            SetDCCompatibility();

            var update = new UpdateFunctions();
            update.OnFsoCheckCompleted += FSNCheckCompleted;
            update.CheckFsnAsync(true);
        }

        private void LoadSavedSettings()
        {
            // Evaluated only when Init runs; _cbZennelia has no handler here that updates it
            // later.
            _cbDownloadHelpFiles.Enabled = _cbZennelia.Checked;
            // Setting Checked fires the CheckedChanged handlers, so any later unchecking in
            // SetDCCompatibility is also written back to the saved settings.
            _cbDCFoundation.Checked = DcFoundationInstallationSelected();
            _cbDCSoil.Checked = DcSoilInstallationSelected();
        }

        private void SetDCCompatibility()
        {
            // Without a release name nothing can be checked against licenses, so both add-ons are
            // switched off; the info labels keep whatever state they had.
            if (string.IsNullOrEmpty(NextReleaseName))
            {
                _cbDCFoundation.Checked = false;
                _cbDCSoil.Checked = false;
                _cbDCFoundation.Enabled = false;
                _cbDCSoil.Enabled = false;
                return;
            }

            // Reset enabled state and hide the info labels so results from a previous Init do not
            // linger for the new source.
            _cbDCFoundation.Enabled = true;
            _cbDCSoil.Enabled = true;
            _lblFoundationInfo.Visible = false;
            _lblSoilInfo.Visible = false;
            _lblInfoDC.Visible = false;

            // For these releases the saved choices stay as loaded and no license filtering
            // applies.
            if (Common.CompatibleWith10Duke(NextReleaseName))
                return;

            var license = new ZenneliaLicence(false);
            // Lazy query: each Any and Where below re-enumerates the licenses.
            var dcLicenses = license.CustomerLicense.GetLicenses()
                .Where(c => c.Key > 40000 && (c.PurchaseVersion != "99/49" || license.CustomerId == 22));

            // Because && binds tighter than ||, the removable-disk source disables the add-ons
            // even with no DC licenses, while the local folder does so only when DC licenses
            // exist.
            if (dcLicenses.Any() && ((ComboBoxItem)cbInstallFrom.SelectedItem).Index == LocalReleaseFolder || ((ComboBoxItem)cbInstallFrom.SelectedItem).Index == FromUSBStick)
            {
                _lblInfoDC.Visible = true;
                _lblInfoDC.Text = Resources.DCLocalServerNotAvailable;

                _cbDCFoundation.Checked = false;
                _cbDCSoil.Checked = false;
                _cbDCFoundation.Enabled = false;
                _cbDCSoil.Enabled = false;
                return;
            }
            // Ordinal, character-by-character comparison: "R-2024-2" sorts after "R-2024-1" and
            // counts as compatible, while "R-2023-4" differs first at '3' < '4' and does not.
            var compatible2024 = string.CompareOrdinal("R-2024-1", NextReleaseName) <= 0;
            if (dcLicenses.Any() && !compatible2024)
            {
                _lblInfoDC.Visible = true;
                _lblInfoDC.Text = Resources.DCZenneliaCompatibility;

                _cbDCFoundation.Checked = false;
                _cbDCSoil.Checked = false;
                _cbDCFoundation.Enabled = false;
                _cbDCSoil.Enabled = false;
                return;
            }

            if (license.CustomerLicense == null)
            {
                _cbDCFoundation.Enabled = false;
                _cbDCFoundation.Checked = false;
                _cbDCSoil.Enabled = false;
                _cbDCSoil.Checked = false;
                return;
            }

            // Names containing "DC-" count as Foundation licenses; names containing "DC" without
            // "DC-" count as Soil licenses, so "DC-X" is Foundation and "DCX" is Soil.
            var matchingFoundationLicenses = dcLicenses.Where(c => c.Name.Contains("DC-"));
            var foundationLicenseExists = matchingFoundationLicenses.Any(c => c.Name.Contains("DC-"));

            var matchingSoilLicenses = dcLicenses.Where(c => !c.Name.Contains("DC-") && c.Name.Contains("DC"));
            var soilLicenseExists = matchingSoilLicenses.Any(c => !c.Name.Contains("DC-") && c.Name.Contains("DC"));

            _cbDCFoundation.Enabled = foundationLicenseExists;
            _cbDCSoil.Enabled = soilLicenseExists;
            // E.g. "R-2024-1" keeps only its digits and gives 20241; a name with no digits makes
            // Convert.ToInt32 throw a FormatException.
            var installVersion = GetInstallVersion(NextReleaseName);

            // Gray text means no license of this kind exists at all; dark orange below means
            // licenses exist but none reaches the release's number.
            if (!foundationLicenseExists)
            {
                _lblFoundationInfo.Text = Resources.NoLicenseFound;
                _lblFoundationInfo.Visible = true;
                _lblFoundationInfo.ForeColor = Color.Gray;
                _cbDCFoundation.Checked = false;
                _cbDCFoundation.Enabled = false;
            }
            else
            {
                // A license covers the release when its year-plus-revision number is at least the
                // install number, e.g. 20241 >= 20241.
                var any = matchingFoundationLicenses.Any(c => GetPurchaseVersion(c.PurchaseVersion) >= installVersion);
                if (!any)
                {
                    _lblFoundationInfo.Text = string.Format(Resources.NoLicenseFoundForVersion, NextReleaseName);
                    _lblFoundationInfo.Visible = true;
                    _lblFoundationInfo.ForeColor = Color.DarkOrange;
                    _cbDCFoundation.Checked = false;
                    _cbDCFoundation.Enabled = false;
                }
            }

            if (!soilLicenseExists)
            {
                _lblSoilInfo.Text = Resources.NoLicenseFound;
                _lblSoilInfo.Visible = true;
                _lblSoilInfo.ForeColor = Color.Gray;
                _cbDCSoil.Enabled = false;
                _cbDCSoil.Checked = false;
            }
            else
            {
                var any = matchingSoilLicenses.Any(c => GetPurchaseVersion(c.PurchaseVersion) >= installVersion);
                if (!any)
                {
                    _lblSoilInfo.Text = string.Format(Resources.NoLicenseFoundForVersion, NextReleaseName);
                    _lblSoilInfo.Visible = true;
                    _lblSoilInfo.ForeColor = Color.DarkOrange;
                    _cbDCSoil.Enabled = false;
                    _cbDCSoil.Checked = false;
                }
            }
        }

        /// <summary>
        /// The parsed year and revision are joined as text before conversion, so a year of 2024 and
        /// a revision of 1 give 20241, the same shape as GetInstallVersion's result.
        /// </summary>
        private static int GetPurchaseVersion(string purchaseVersion)
        {
            var year = Zennelia.Common.ProgramVersionParser.ParseYear(purchaseVersion);
            var rev = Zennelia.Common.ProgramVersionParser.ParseRevision(purchaseVersion);
            return Convert.ToInt32(year.ToString() + rev);
        }

        private static int GetInstallVersion(string nextReleaseName)
        {
            var val = new string(nextReleaseName.Where(char.IsDigit).ToArray());
            return Convert.ToInt32(val);
        }

        /// <summary>
        /// Invoke runs the body on the dialog's thread whichever thread raised the event. When the
        /// status is not Ok, an install check is started with this same handler, so it repeats
        /// until a check reports Ok.
        /// </summary>
        private void FSNCheckCompleted(object sender, FsoCheckCompletedEventArgs e)
        {
            Invoke((MethodInvoker)delegate
            {
                if (e.FSNStatus == InstallationStatus.Ok)
                {
                    return;
                }

                MessageBox.Show(Resources.SelvoTorUpdateRequired, "ZENNELIA.Software");
                var update = new UpdateFunctions();
                update.OnFsoCheckCompleted += FSNCheckCompleted;
                update.CheckAndInstallFsoAsync(true, true);
            });
        }

        /// <summary>
        /// Queries the download source again on each call; a null name counts as unreachable.
        /// </summary>
        private bool ServerAvailable()
        {
            return Release.GetNextReleaseNameFromDownload() != null;
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            // Releases of this kind first need the Connect dialog to return Yes; any other answer
            // leaves the dialog open.
            if (Common.CompatibleWith10Duke(NextReleaseName))
            {
                var c = new Connect();
                if (c.ShowDialog() != DialogResult.Yes)
                    return;
            }
            
            // If the server is unreachable, the user may enter proxy settings, and reachability is
            // tested once more; declining or failing again closes the dialog with Abort.
            if (!ServerAvailable())
            {
                if (MessageBox.Show(Resources.ProxyRequired, "", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    DialogResult = DialogResult.Abort;
                    return;
                }

                var p = new ProxySettings();
                p.ShowDialog();

                if (!ServerAvailable())
                {
                    // The OK/Cancel answer is not read; both lead to Abort.
                    MessageBox.Show(this, Resources.NoServerAvailable, Resources.Acknowledge, MessageBoxButtons.OKCancel);
                    DialogResult = DialogResult.Abort;
                    return;
                }
            }

            // Each remaining check that fails returns without setting DialogResult, so the dialog
            // stays open for another source or Cancel.
            if (!MayInstallRelease())
                return;

            if (!Release.SQLiteCompatible(NextReleaseName))
                return;

            // prüfe Betriebssystem 
            if (!Release.CheckOsSupported())
                return;

            // 64Bit Release auf 32 Bit Windows ?
            if (!Release.CanInstall64BitRelease(NextReleaseName))
                return;

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Installation is allowed without a prompt for 10Duke-compatible releases, when no system
        /// license exists, or for SSV and demo licenses; otherwise the user must confirm the
        /// warning with OK.
        /// </summary>
        private bool MayInstallRelease()
        {
            if (Common.CompatibleWith10Duke(NextReleaseName))
                return true;

            if (!LicenseFunctions.ZenneliaSystemLicenseExists())
                return true;
            var lic = new ZenneliaLicence(false);

            if (lic.CustomerLicense.IsSSV)
                return true;

            //Kostenlose Lizenz vorhanden
            if (lic.CustomerLicense.IsDemo)
                return true;
            var warn = MessageBox.Show(Resources.NoSSV, Resources.Acknowledge, MessageBoxButtons.OKCancel);

            return warn == DialogResult.OK;
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            // Abort rather than Cancel, so callers see Abort for every exit other than OK.
            DialogResult = DialogResult.Abort;
        }

        private void NewRelease_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The temporary flag set for server or older-release sources is cleared on close, and
            // local download is switched off along with it.
            if (Functions.GetZenneliaCuManagementInt("DownloadLocalDisabledTemporary") > 0)
            {
                Functions.SetZenneliaCuManagement("DownloadLocalDisabledTemporary", 0);
                Functions.SetZenneliaCuManagement("DownloadLocalEnabled", 0);
            }

            // Closing the window by its frame yields Cancel, which is mapped to Abort as well.
            if (DialogResult == DialogResult.Cancel)
                DialogResult = DialogResult.Abort;
        }

        private void CbInstallFrom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 after Items.Clear or the explicit reset in
            // CmdLocalInstallationFolder_Click; the handler ignores that state.
            if (((ComboBox)sender).SelectedIndex < 0)
                return;

            SelectInstallationFrom();
            Init();
        }

        private void SelectInstallationFrom()
        {
            // Cleared so Init fetches the name for the new source; only the default branch sets it
            // directly.
            NextReleaseName = null;
            if (cbInstallFrom.SelectedItem != null)
            {
                Functions.SetZenneliaCuManagement("DownloadLocalDisabledTemporary", 0); // remove disabled status
                var item = (ComboBoxItem)cbInstallFrom.SelectedItem;

                // Removed first so only the removable-disk branch leaves TempInstallFrom set.
                Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Management", "TempInstallFrom");
                switch (item.Index)
                {
                    case LatestRelease:
                        Functions.SetZenneliaCuManagement("DownloadLocalDisabledTemporary", 1);
                        break;

                    case LocalReleaseFolder:
                        // If the stored local folder is not allowed, the user gets one chance to
                        // pick another; if it is still not allowed, local download is disabled and
                        // the method returns before enabling it.
                        var managementLocal = Functions.GetZenneliaCuManagement("DownloadLocal");
                        if (!LocalServer.IsAllowed(managementLocal, true))
                        {
                            var l = new LocalInstallationServer();
                            l.ShowDialog();
                            if (!LocalServer.IsAllowed(Functions.GetZenneliaCuManagement("DownloadLocal"), true))
                            {
                                Functions.SetZenneliaCuManagement("DownloadLocalEnabled", 0);
                                return;
                            }
                        }

                        Functions.SetZenneliaCuManagement("DownloadLocalEnabled", 1);
                        break;

                    case FromUSBStick:
                        // The third ComboBoxItem argument from SetInstallationFrom is the disk
                        // path.
                        var path = item.Tag.ToString();
                        Functions.SetZenneliaCuManagement("TempInstallFrom", path);
                        break;

                    // Older releases carry their name in Tag, which becomes NextReleaseName so
                    // Init does not replace it with the latest name.
                    default:
                        Functions.SetZenneliaCuManagement("DownloadLocalDisabledTemporary", 1);
                        NextReleaseName = item.Tag.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Reopens the local-folder setup and rebuilds the source list. Resetting SelectedIndex to
        /// -1 first makes the later selection register as a change.
        /// </summary>
        private void CmdLocalInstallationFolder_Click(object sender, EventArgs e)
        {
            var l = new LocalInstallationServer();
            l.ShowDialog();
            if (l.DialogResult == DialogResult.Cancel)
                return;
            cbInstallFrom.SelectedIndex = -1;
            SetInstallationFrom();

            if (!LocalServer.IsEnabled())
            {
                // Setting index 0 may not fire the change handler if the rebuild already selected
                // it, so Init is called explicitly.
                cbInstallFrom.SelectedIndex = 0;
                Init();
                return;
            }

            foreach (ComboBoxItem item in cbInstallFrom.Items)
            {
                // LocalReleaseFolder is the Index that SetInstallationFrom gives the local-folder entry. If that
                // entry is absent, the rebuild's selection stays.
                if (item.Index == LocalReleaseFolder)
                {
                    cbInstallFrom.SelectedItem = item;
                    break;
                }
            }

            // Forces Init to fetch the release name from the now-selected local folder.
            NextReleaseName = null;
            Init();
        }

        /// <summary>
        /// Only one source kind is listed, in priority: a removable disk, else an enabled local
        /// folder, else the reachable server with its older releases, else a placeholder. A disk
        /// without a release on it adds no entry and leaves nothing selected.
        /// </summary>
        private void SetInstallationFrom()
        {
            cbInstallFrom.Items.Clear();
            
            Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Management", "TempInstallFrom");
            var index = 0;

            var stick = Common.GetRemovableDisk();
            if (!string.IsNullOrEmpty(stick))
            {
                var release = Release.GetReleaseFromStick(stick);
                if (!string.IsNullOrEmpty(release))
                    cbInstallFrom.Items.Add(new ComboBoxItem(release + " - " + Resources.ReleaseFromStick + " (" + stick + ")", FromUSBStick, stick));
            }
            else if (LocalServer.IsEnabled())
            {
                var management = Functions.GetZenneliaCuManagement("DownloadLocal");
                if (LocalServer.IsAllowed(management, true))
                {
                    var releaseName = Release.GetNextReleaseNameFromDownload();
                    cbInstallFrom.Items.Add(new ComboBoxItem(releaseName + " - " + Resources.LocalFolder + " (" + management + ")", LocalReleaseFolder));
                }
            }
            else if (ServerAvailable())
            {
                cbInstallFrom.Items.Add(new ComboBoxItem(NextReleaseName + " (" + Resources.LatestRelease + ")", LatestRelease));

                AddOldReleases();
            }
            else
                cbInstallFrom.Items.Add(new ComboBoxItem(Resources.DownloadserverNotReachable, LatestRelease));

            if (cbInstallFrom.Items.Count > 0)
            {
                cbInstallFrom.SelectedIndex = index;
            }
        }

        private void AddOldReleases()
        {
            // Sorted descending as strings, so the first item is taken as the latest; e.g.
            // R-2024-2, R-2024-1, R-2023-4 drops R-2024-2 and adds R-2024-1 as index 4 and
            // R-2023-4 as 5.
            var availableRelease = Release.GetAvailableReleaseList().OrderByDescending(c => c).ToList();
            if (availableRelease.Any() && availableRelease.Count > 1)
            {
                availableRelease.RemoveAt(0); // remove latest
                var index = 4;
                foreach (var release in availableRelease)
                {
                    cbInstallFrom.Items.Add(new ComboBoxItem(release, index, release));
                    index += 1;
                }
            }
        }

        private void _cbDownloadHelpFiles_CheckedChanged(object sender, EventArgs e)
        {
            DownloadHelpFiles = _cbDownloadHelpFiles.Checked;
        }

        private void _linkReleaseInfoZennelia_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Release.ShowReleaseInfo(this, NextReleaseName, false);
        }

        private void _linkReleaseInfoDCFoundation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Release.ShowReleaseInfoDC(this, NextReleaseName, true);
        }

        private void _linkReleaseInfoDCSoil_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Release.ShowReleaseInfoDC(this, NextReleaseName, false);
        }

        /// <summary>
        /// Fires for programmatic changes too, so checks set by LoadSavedSettings or
        /// SetDCCompatibility are written to the settings.
        /// </summary>
        private void _cbDCSoil_CheckedChanged(object sender, EventArgs e)
        {
            Functions.SetZenneliaCuSettings("InstallDcSoil", _cbDCSoil.Checked ? 1 : 0);
        }

        private void _cbDCFoundation_CheckedChanged(object sender, EventArgs e)
        {
            Functions.SetZenneliaCuSettings("InstallDcFoundation", _cbDCFoundation.Checked ? 1 : 0);
        }

        public static bool ZenneliaInstallationSelected()
        {
            return Zennelia.Common.Registry.IsInstallZennelia();
        }

        public static bool DcSoilInstallationSelected()
        {
            // Defaults to 1, so with no stored value the add-on counts as selected.
            return Functions.GetZenneliaCuSettingsInt("InstallDcSoil", 1) == 1;
        }

        public static bool DcFoundationInstallationSelected()
        {
            return Functions.GetZenneliaCuSettingsInt("InstallDcFoundation", 1) == 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The CheckedChanged handlers are attached after Checked is set to true, so the designer
        /// defaults do not write to the saved settings.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(NextRelease));
            this.cbInstallFrom = new ComboBox();
            this._lblVersion = new Label();
            this._cbDownloadHelpFiles = new CheckBox();
            this.pictureBox1 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.groupBox1 = new GroupBox();
            this._lblInfoDC = new Label();
            this._panleZennelia = new Panel();
            this._lblZenneliaText = new Label();
            this._lblZenneliaTitle = new Label();
            this._cbZennelia = new CheckBox();
            this._linkReleaseInfoZennelia = new LinkLabel();
            this._panelDcSoil = new Panel();
            this._linkReleaseInfoDCSoil = new LinkLabel();
            this._lblSoilInfo = new Label();
            this._cbDCSoil = new CheckBox();
            this._lblSoilText = new Label();
            this._lblSoilTitle = new Label();
            this._panelDCFoundation = new Panel();
            this._lblFoundationInfo = new Label();
            this._lblFoundationText = new Label();
            this._lblFoundationTitle = new Label();
            this._linkReleaseInfoDCFoundation = new LinkLabel();
            this._cbDCFoundation = new CheckBox();
            this.panel2 = new Panel();
            this.CmdLocalInstallationFolder = new ZenneliaButton();
            this.CmdOK = new ZenneliaButton();
            this.cmdCancel = new ZenneliaButton();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.pictureBox2).BeginInit();
            this.groupBox1.SuspendLayout();
            this._panleZennelia.SuspendLayout();
            this._panelDcSoil.SuspendLayout();
            this._panelDCFoundation.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbInstallFrom
            // 
            resources.ApplyResources(this.cbInstallFrom, "cbInstallFrom");
            this.cbInstallFrom.BackColor = Color.White;
            this.cbInstallFrom.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbInstallFrom.FormattingEnabled = true;
            this.cbInstallFrom.Name = "cbInstallFrom";
            this.cbInstallFrom.SelectedIndexChanged += new EventHandler(this.CbInstallFrom_SelectedIndexChanged);
            // 
            // _lblVersion
            // 
            resources.ApplyResources(this._lblVersion, "_lblVersion");
            this._lblVersion.Name = "_lblVersion";
            // 
            // _cbDownloadHelpFiles
            // 
            resources.ApplyResources(this._cbDownloadHelpFiles, "_cbDownloadHelpFiles");
            this._cbDownloadHelpFiles.Checked = true;
            this._cbDownloadHelpFiles.CheckState = CheckState.Checked;
            this._cbDownloadHelpFiles.Name = "_cbDownloadHelpFiles";
            this._cbDownloadHelpFiles.UseVisualStyleBackColor = true;
            this._cbDownloadHelpFiles.CheckedChanged += new EventHandler(this._cbDownloadHelpFiles_CheckedChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.ZENNELIA_By_DORMERIO_Logo_Black;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.DC_By_DORMERIO_Logo_Black;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._lblInfoDC);
            this.groupBox1.Controls.Add(this._panleZennelia);
            this.groupBox1.Controls.Add(this._panelDcSoil);
            this.groupBox1.Controls.Add(this._panelDCFoundation);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _lblInfoDC
            // 
            resources.ApplyResources(this._lblInfoDC, "_lblInfoDC");
            this._lblInfoDC.ForeColor = Color.Red;
            this._lblInfoDC.Name = "_lblInfoDC";
            // 
            // _panleZennelia
            // 
            resources.ApplyResources(this._panleZennelia, "_panleZennelia");
            this._panleZennelia.Controls.Add(this.pictureBox1);
            this._panleZennelia.Controls.Add(this._lblZenneliaText);
            this._panleZennelia.Controls.Add(this._lblZenneliaTitle);
            this._panleZennelia.Controls.Add(this._cbZennelia);
            this._panleZennelia.Controls.Add(this._cbDownloadHelpFiles);
            this._panleZennelia.Controls.Add(this._linkReleaseInfoZennelia);
            this._panleZennelia.Name = "_panleZennelia";
            // 
            // _lblZenneliaText
            // 
            resources.ApplyResources(this._lblZenneliaText, "_lblZenneliaText");
            this._lblZenneliaText.Name = "_lblZenneliaText";
            // 
            // _lblZenneliaTitle
            // 
            resources.ApplyResources(this._lblZenneliaTitle, "_lblZenneliaTitle");
            this._lblZenneliaTitle.Name = "_lblZenneliaTitle";
            // 
            // _cbZennelia
            // 
            resources.ApplyResources(this._cbZennelia, "_cbZennelia");
            this._cbZennelia.Checked = true;
            this._cbZennelia.CheckState = CheckState.Checked;
            this._cbZennelia.Name = "_cbZennelia";
            this._cbZennelia.UseVisualStyleBackColor = true;
            // 
            // _linkReleaseInfoZennelia
            // 
            resources.ApplyResources(this._linkReleaseInfoZennelia, "_linkReleaseInfoZennelia");
            this._linkReleaseInfoZennelia.Name = "_linkReleaseInfoZennelia";
            this._linkReleaseInfoZennelia.TabStop = true;
            this._linkReleaseInfoZennelia.LinkClicked += new LinkLabelLinkClickedEventHandler(this._linkReleaseInfoZennelia_LinkClicked);
            // 
            // _panelDcSoil
            // 
            resources.ApplyResources(this._panelDcSoil, "_panelDcSoil");
            this._panelDcSoil.Controls.Add(this._linkReleaseInfoDCSoil);
            this._panelDcSoil.Controls.Add(this._lblSoilInfo);
            this._panelDcSoil.Controls.Add(this._cbDCSoil);
            this._panelDcSoil.Controls.Add(this._lblSoilText);
            this._panelDcSoil.Controls.Add(this._lblSoilTitle);
            this._panelDcSoil.Name = "_panelDcSoil";
            // 
            // _linkReleaseInfoDCSoil
            // 
            resources.ApplyResources(this._linkReleaseInfoDCSoil, "_linkReleaseInfoDCSoil");
            this._linkReleaseInfoDCSoil.Name = "_linkReleaseInfoDCSoil";
            this._linkReleaseInfoDCSoil.TabStop = true;
            this._linkReleaseInfoDCSoil.LinkClicked += new LinkLabelLinkClickedEventHandler(this._linkReleaseInfoDCSoil_LinkClicked);
            // 
            // _lblSoilInfo
            // 
            resources.ApplyResources(this._lblSoilInfo, "_lblSoilInfo");
            this._lblSoilInfo.ForeColor = Color.DarkOrange;
            this._lblSoilInfo.Name = "_lblSoilInfo";
            // 
            // _cbDCSoil
            // 
            resources.ApplyResources(this._cbDCSoil, "_cbDCSoil");
            this._cbDCSoil.Checked = true;
            this._cbDCSoil.CheckState = CheckState.Checked;
            this._cbDCSoil.Name = "_cbDCSoil";
            this._cbDCSoil.UseVisualStyleBackColor = true;
            this._cbDCSoil.CheckedChanged += new EventHandler(this._cbDCSoil_CheckedChanged);
            // 
            // _lblSoilText
            // 
            resources.ApplyResources(this._lblSoilText, "_lblSoilText");
            this._lblSoilText.Name = "_lblSoilText";
            // 
            // _lblSoilTitle
            // 
            resources.ApplyResources(this._lblSoilTitle, "_lblSoilTitle");
            this._lblSoilTitle.Name = "_lblSoilTitle";
            // 
            // _panelDCFoundation
            // 
            resources.ApplyResources(this._panelDCFoundation, "_panelDCFoundation");
            this._panelDCFoundation.Controls.Add(this._lblFoundationInfo);
            this._panelDCFoundation.Controls.Add(this._lblFoundationText);
            this._panelDCFoundation.Controls.Add(this._lblFoundationTitle);
            this._panelDCFoundation.Controls.Add(this._linkReleaseInfoDCFoundation);
            this._panelDCFoundation.Controls.Add(this._cbDCFoundation);
            this._panelDCFoundation.Name = "_panelDCFoundation";
            // 
            // _lblFoundationInfo
            // 
            resources.ApplyResources(this._lblFoundationInfo, "_lblFoundationInfo");
            this._lblFoundationInfo.ForeColor = Color.DarkOrange;
            this._lblFoundationInfo.Name = "_lblFoundationInfo";
            // 
            // _lblFoundationText
            // 
            resources.ApplyResources(this._lblFoundationText, "_lblFoundationText");
            this._lblFoundationText.Name = "_lblFoundationText";
            // 
            // _lblFoundationTitle
            // 
            resources.ApplyResources(this._lblFoundationTitle, "_lblFoundationTitle");
            this._lblFoundationTitle.Name = "_lblFoundationTitle";
            // 
            // _linkReleaseInfoDCFoundation
            // 
            resources.ApplyResources(this._linkReleaseInfoDCFoundation, "_linkReleaseInfoDCFoundation");
            this._linkReleaseInfoDCFoundation.Name = "_linkReleaseInfoDCFoundation";
            this._linkReleaseInfoDCFoundation.TabStop = true;
            this._linkReleaseInfoDCFoundation.LinkClicked += new LinkLabelLinkClickedEventHandler(this._linkReleaseInfoDCFoundation_LinkClicked);
            // 
            // _cbDCFoundation
            // 
            resources.ApplyResources(this._cbDCFoundation, "_cbDCFoundation");
            this._cbDCFoundation.Checked = true;
            this._cbDCFoundation.CheckState = CheckState.Checked;
            this._cbDCFoundation.Name = "_cbDCFoundation";
            this._cbDCFoundation.UseVisualStyleBackColor = true;
            this._cbDCFoundation.CheckedChanged += new EventHandler(this._cbDCFoundation_CheckedChanged);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Name = "panel2";
            // 
            // CmdLocalInstallationFolder
            // 
            resources.ApplyResources(this.CmdLocalInstallationFolder, "CmdLocalInstallationFolder");
            this.CmdLocalInstallationFolder.BackColor = Color.FromArgb(13, 94, 164);
            this.CmdLocalInstallationFolder.ForeColor = Color.White;
            this.CmdLocalInstallationFolder.Name = "CmdLocalInstallationFolder";
            this.CmdLocalInstallationFolder.UseVisualStyleBackColor = true;
            this.CmdLocalInstallationFolder.Click += new EventHandler(this.CmdLocalInstallationFolder_Click);
            // 
            // CmdOK
            // 
            resources.ApplyResources(this.CmdOK, "CmdOK");
            this.CmdOK.BackColor = Color.FromArgb(13, 94, 164);
            this.CmdOK.ForeColor = Color.White;
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.UseVisualStyleBackColor = true;
            this.CmdOK.Click += new EventHandler(this.CmdOK_Click);
            // 
            // cmdCancel
            // 
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.BackColor = Color.FromArgb(13, 94, 164);
            this.cmdCancel.ForeColor = Color.White;
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.CmdCancel_Click);
            // 
            // NextRelease
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.CmdLocalInstallationFolder);
            this.Controls.Add(this._lblVersion);
            this.Controls.Add(this.cbInstallFrom);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NextRelease";
            this.ShowIcon = false;
            this.FormClosing += new FormClosingEventHandler(this.NewRelease_FormClosing);
            this.Load += new EventHandler(this.NexrRelease_Load);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            ((ISupportInitialize)this.pictureBox2).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this._panleZennelia.ResumeLayout(false);
            this._panleZennelia.PerformLayout();
            this._panelDcSoil.ResumeLayout(false);
            this._panelDcSoil.PerformLayout();
            this._panelDCFoundation.ResumeLayout(false);
            this._panelDCFoundation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
