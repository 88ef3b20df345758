/*
 * Runs the start window. It shows a strip of update buttons (stackpanel), a rotating info tile of
 * messages, a settings menu and social-media buttons. Load subscribes to release and server
 * events, shows the buttons that stored update statuses call for, and builds the info tile. An
 * update check starts when UpdateCheckRequested is raised. Its subscriber reports back through
 * UpdateCheckCompleted, and CheckForUpdates then reads the status values kept through Functions
 * and adds buttons. Start options and WM_COPYDATA text from other processes can start
 * installations or open configuration tabs. Each button has a Name and is added only if no control
 * with that name is already in stackpanel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelroVo.Controls;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Installation;
using SelroVo.Models;
using SelroVo.Properties;
using SelroVo.Registry;
using SelroVo.TabViews;
using Zennelia.Webservice.Controller;

namespace SelroVo.Dialogs
{
    using Common = SelroVo.Helper.Common;
    using Settings = SelroVo.Registry.Settings;

    public class StartForm : Form
    {
        /// <summary>
        /// Message ids for the temp and cache cleanup entries. The same ids key _linkTexts and find
        /// the entry to drop after its link has been clicked.
        /// </summary>
        private const int DeleteTempDirId = 1338;
        private const int DeleteCacheDirId = 1339;
        /// <summary>
        /// Link targets that start with "/" are handled inside the LinkClicked handler and are
        /// never opened as an external address. These three values are such targets.
        /// </summary>
        private const string DeleteZenneliaTemp = "/deletefrilotemp";
        private const string DeleteZenneliaCache = "/deletefrilocache";
        private const string DeleteZenneliaReleases = "/deletefriloreleases";
        /// <summary>
        /// Entries of the info tile. SetInfoTile fills this on the UI thread, and
        /// SetZenneliaDirectorySizeInfoMessages adds to it from a thread-pool task.
        /// </summary>
        private readonly List<ClientMessageData> _messages = new List<ClientMessageData>();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread. Hovering over the info text stops
        /// it and leaving the text starts it again.
        /// </summary>
        private readonly Timer _messagesTimer = new Timer();
        /// <summary>
        /// Position in _messages of the entry on show. SetNextInfoIndex and SetPrevInfoIndex wrap
        /// it at both ends.
        /// </summary>
        private int _messageIndex;

        private IContainer components;
        private PictureBox _pbLogo;
        private PictureBox _btnSettings;
        private FlowLayoutPanel stackpanel;
        private Panel _panelInfos;
        private RichTextBoxEx _rtbInfo;
        private FccTile _fccTile;
        private ToolStripMenuItem toolStripMenuItemSettings;
        private ToolStripSeparator toolStripSeparator1;
        private ContextMenuStrip _settingsMenu;
        private ToolStripMenuItem toolStripMenuItemTeamViewer;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItemAbout;
        private PictureBox _pbPrevInfo;
        private PictureBox _pbNextInfo;
        private PageIndicator _pageIndicator;
        private ToolStripMenuItem toolStripMenuItemDocs;
        private ToolStripMenuItem toolStripMenuItemHomePage;
        private ToolStripMenuItem zenneliaAktuellToolStripMenuItem;
        private ToolStripMenuItem zenneliaUpdateToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private Button _btnLi;
        private Button _btnYt;
        private Button _btnFb;
        private Button _btnTw;
        private Button _btnXi;
        private Panel panelSocialMedia;
        private ToolStripMenuItem fAQToolStripMenuItem;

        /// <summary>
        /// Link captions by message id. SetMessage checks this after LinkDetailText, so an entry
        /// here overrides the message's own caption.
        /// </summary>
        public Dictionary<long, string> _linkTexts = new Dictionary<long, string>()
        {
            { 1337, "Link zur Webseite" },
            { DeleteTempDirId, Resources.DeleteNow },
            { DeleteCacheDirId, Resources.DeleteNow },
            { 1340, "Zur Liste der Installationen" }
        };

        /// <summary>
        /// Chooses which stored status CheckForUpdates evaluates, and with it which notification
        /// button may appear.
        /// </summary>
        public enum UpdateCheckType
        {
            Patch,
            Release,
            Fso,
            DC
        }

        /// <summary>
        /// The UI language is set before InitializeComponent so the localized resources are applied
        /// in that culture. Handlers are registered afterwards because they attach to controls that
        /// InitializeComponent creates.
        /// </summary>
        public StartForm()
        {
            Localization.SetUILanguage();
            InitializeComponent();
            RegisterControlEventHandlers();
        }

        /// <summary>
        /// A null value or "programs" does nothing. "/updaterelease", "/updatepatch" and
        /// "/updatefso" start an installation. Any other value opens the configuration dialog with
        /// that value as its start tab.
        /// </summary>
        public string StartOption { get; set; }

        /// <summary>
        /// When true, Load evaluates the stored FSO, patch and release statuses at once instead of
        /// waiting for a new check to report back.
        /// </summary>
        public bool UpdatesAlreadyChecked { get; set; }

        /// <summary>
        /// Raised on Shown, when the local installation server changes, and by RequestUpdateCheck.
        /// The subscriber runs the check and answers through UpdateCheckCompleted.
        /// </summary>
        public event EventHandler UpdateCheckRequested;

        /// <summary>
        /// Wires the release and server events, sets the header, shows pending notifications,
        /// builds the info tile, handles StartOption, and starts the DC check last.
        /// </summary>
        private void SelvoTorSelection_Load(object sender, EventArgs e)
        {
            // This event can come from another thread, so Invoke moves the request onto the UI
            // thread before subscribers touch controls.
            LocalInstallationServer.LocalInstallationServerChanged += (o, args) =>
            {
                Invoke(new MethodInvoker(() =>
                {
                    UpdateCheckRequested?.Invoke(this, EventArgs.Empty);
                }));
            };

            Installation.Release.SetQualifiedReleaseCompleted += (o, args) =>
            {
                Invoke(new Action(() =>
                {
                    Common.SetFormHeader(this);
                }));
            };

            // Activating a release drops every button in the strip, because they belonged to the
            // old release, then refreshes the header. A patch check runs only when the event
            // arguments ask for it.
            Installation.Release.ReleaseActivated += (o, args) =>
            {
                Invoke(new Action(() =>
                {
                    ClearUpdates();
                    Common.SetFormHeader(this);
                    if (args.CheckForUpdates)
                    {
                        CheckForUpdates(UpdateCheckType.Patch);
                    }
                }));
            };

            // Called before the first SetFormHeader.
            Installation.Release.SetLocalServerDefault();

            Common.SetFormHeader(this);
            // Lets the form see F8, F10 and R in SelvoTorSelection_KeyUp before focused child
            // controls get them.
            KeyPreview = true;

            if (UpdatesAlreadyChecked)
            {
                CheckAllUpdates();
            }

            // Runs in the background and may add the Activation button once its task has finished.
            SetNewestReleaseNotActiveNotification();
            SetInformationMessages(true);
            SetInfoTile();
            // Runs after SetInfoTile, so a start option that opens a modal dialog does so with the
            // tile already built.
            CheckStartOptions();

            CheckForDCUpdate();
        }

        /// <summary>
        /// A status of 0 skips the DC check completely. For other statuses, both DC statuses are
        /// set to -1 first. A CheckForUpdates(DC) that runs before the result arrives therefore
        /// sees -1, not a leftover 2, and adds no button.
        /// </summary>
        private void CheckForDCUpdate()
        {
            if (Settings.GetInternetCheckStatus() == 0) //internet Checks sind komplett ausgeschaltet
            {
                return;
            }

            //status Ermittlung eigentlich immer durchführen, auch wenn internet Checks eingeschränkt sind. Dann werden nur die updates nicht installiert
            Functions.SetZenneliaCuManagement("DCFoundationStatus", -1);
            Functions.SetZenneliaCuManagement("DCSoilStatus", -1);

            var fc = new UpdateFunctions();
            fc.OnDcUpdateCheckCompleted += InstallationCheckerOnOnDcUpdateCheckCompleted;
            // The result comes back through OnDcUpdateCheckCompleted, handled by
            // InstallationCheckerOnOnDcUpdateCheckCompleted below.
            fc.CheckDCUpdateAvailable();
        }

        /// <summary>
        /// Stores both installation statuses as ints, then evaluates them like any other check. A
        /// stored 2 for either one produces the DC button.
        /// </summary>
        private void InstallationCheckerOnOnDcUpdateCheckCompleted(object sender, DCCheckCompletedEventArgs e)
        {
            Functions.SetZenneliaCuManagement("DCFoundationStatus", (int)e.FoundationInstallationStatus);
            Functions.SetZenneliaCuManagement("DCSoilStatus", (int)e.SoilInstallationStatus);

            UpdateCheckCompleted(UpdateCheckType.DC);
        }

        /// <summary>
        /// Rebuilds the internet-check label. ContainsKey looks only at direct children, and
        /// Find(…, true) also searches nested controls. The label is added again only while
        /// internet checks are off (status 0), so turning checks back on removes it the next time
        /// this runs.
        /// </summary>
        private void SetInformationMessages(bool init = false)
        {
            _rtbInfo.ForceRefresh();

            if (stackpanel.Controls.ContainsKey("InternetCheckStatus"))
            {
                foreach (Control informationLabel in stackpanel.Controls.Find("InternetCheckStatus", true))
                {
                    stackpanel.Controls.Remove(informationLabel);
                }
            }

            if (Settings.GetInternetCheckStatus() == 0)
            {
                SetInternetCheckStatus(init);
            }
        }

        private void CheckStartOptions()
        {
            // "programs" is treated the same as no option at all.
            if (StartOption != null && StartOption != "programs")
            {
                List<string> updatelinkOptions = new List<string> { "/updaterelease", "/updatepatch", "/updatefso" };
                if (updatelinkOptions.Contains(StartOption))
                {
                    Control[] removePanels = null;

                    switch (StartOption)
                    {
                        case "/updaterelease":
                            removePanels = stackpanel.Controls.Find("Release", true);
                            StartReleaseInstallation();
                            break;
                        case "/updatepatch":
                            removePanels = stackpanel.Controls.Find("Patches", true);
                            StartPatchInstallation();
                            break;
                        case "/updatefso":
                            removePanels = stackpanel.Controls.Find("FSO", true);
                            StartFsoInstallation();
                            break;
                    }

                    // The button for the installation that was just started is removed, so no
                    // stale notification remains. At Load time the buttons usually do not exist
                    // yet, and Find returns an empty array.
                    if (removePanels != null && removePanels.Any())
                    {
                        foreach (Control control in removePanels)
                        {
                            stackpanel.Controls.Remove(control);
                        }
                    }
                }
                else //settings related links
                {
                    // Any other option is a settings tab name, passed unchanged as StartTab. The
                    // dialog is modal, so Load continues only after it closes.
                    ZenneliaConfiguration configForm = new ZenneliaConfiguration
                    {
                        StartTab = StartOption
                    };
                    configForm.ShowDialog(this);
                }
            }
        }

        #region Shown

        private void SelvoTorSelection_Shown(object sender, EventArgs e)
        {
            // Requesting the check on Shown instead of Load means the window is already visible
            // while the check runs.
            UpdateCheckRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region KeyUp

        private void SelvoTorSelection_KeyUp(object sender, KeyEventArgs e)
        {
            // F8 runs the same Common helper as one settings-menu item. F10 works only when the
            // internal status is set. R shows the info for the installed release.
            switch (e.KeyCode)
            {
                case Keys.F8:
                    Common.StartTeamViewerWithDialog();
                    break;
                case Keys.F10:
                    if (!Settings.GetInternalStatus())
                    {
                        return;
                    }

                    var installationPath = Directories.GetInstallationPath();
                    // Two folder names are tried in turn, the first one first. When neither holds
                    // the executable, a message box explains and nothing is started.
                    var pathInternalManager = Path.Combine(installationPath,
                        "Zennelia.Internal.Manager", "ZenneliaInternalManager.exe");
                    if (!File.Exists(pathInternalManager)) // try second folder name
                    {
                        pathInternalManager = Path.Combine(installationPath,
                            "SelvoTor", "ZenneliaInternalManager.exe");
                    }

                    if (!File.Exists(pathInternalManager))
                    {
                        MessageBox.Show($@"Der ZenneliaInternalManager wurde nicht gefunden.{Environment.NewLine}" +
                                        $@"Kopieren Sie das Verzeichnis P:/Dienstprogramme/Zennelia.Internal.Manager" +
                                        $@"{Environment.NewLine}in das lokale ZENNELIA Verzeichnis, parallel zu SelvoTor");
                        return;
                    }

                    Process.Start(pathInternalManager);

                    // After starting the other executable, this process exits at once with code 0
                    // without closing its forms.
                    Environment.Exit(0);
                    break;
                case Keys.R:
                    Installation.Release.ShowReleaseInfo(this,
                        Installation.Release.GetInstalledReleaseName(), false);
                    break;
            }
        }

        #endregion

        #region Control Events

        /// <summary>
        /// Called from the constructor after InitializeComponent, since every handler here uses
        /// controls created there.
        /// </summary>
        private void RegisterControlEventHandlers()
        {
            RegisterInfoTileControlEvents();
            RegisterToolStripItemEvents();
            RegisterSettingsEvents();
            RegisterSocialMediaEvents();

            _fccTile.MouseClick += (sender, args) =>
            {
                // Only a left click starts FCC, so right or middle clicks on the tile do nothing.
                if (args.Button == MouseButtons.Left)
                {
                    StartFcc();
                }
            };
        }

        /// <summary>
        /// Swaps the settings image for the hover, pressed and normal states. A click opens the
        /// settings context menu.
        /// </summary>
        private void RegisterSettingsEvents()
        {
            _btnSettings.MouseEnter += (sender, args) =>
            {
                _btnSettings.Image = Resources.settings_dropdown_hover;
            };

            _btnSettings.MouseLeave += (sender, args) =>
            {
                _btnSettings.Image = Resources.settings_dropdown;
            };

            _btnSettings.MouseDown += (sender, args) =>
            {
                _btnSettings.Image = Resources.settings_dropdown_pressed;
            };

            _btnSettings.MouseUp += (sender, args) =>
            {
                _btnSettings.Image = Resources.settings_dropdown;
            };

            _btnSettings.Click += (sender, args) =>
            {
                // PointToScreen turns the button's bottom-right corner from form client
                // coordinates into screen coordinates. With BelowLeft, the menu's right edge lines
                // up with the button's right edge.
                _settingsMenu.Show(PointToScreen(new Point(_btnSettings.Right, _btnSettings.Bottom)), ToolStripDropDownDirection.BelowLeft);
            };
        }

        /// <summary>
        /// Each social button rests at the smaller scaled size and grows to the larger one while
        /// hovered or pressed. After every resize, AdjustButtonImageDpiScale rescales its image to
        /// the new size. A click passes the profile address to Process.Start.
        /// </summary>
        private void RegisterSocialMediaEvents()
        {
            //dpi changes
            DpiScaling.AdjustButtonImageDpiScale(_btnXi);

            // Both sizes come from DpiScaling, so the hover growth of two reference pixels keeps
            // its proportion on high-DPI screens.
            int valueBig = DpiScaling.GetScaledValue(22);
            int valueSmall = DpiScaling.GetScaledValue(20);

            _btnXi.Size = new Size(valueSmall, valueSmall);
            _btnLi.Size = new Size(valueSmall, valueSmall);
            _btnYt.Size = new Size(valueSmall, valueSmall);
            _btnFb.Size = new Size(valueSmall, valueSmall);
            _btnTw.Size = new Size(valueSmall, valueSmall);

            // MouseUp and MouseLeave both shrink the button back, so it returns to rest size
            // whether the press ends on it or outside it.
            _btnXi.MouseEnter += (sender, args) =>
            {
                _btnXi.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnXi);
            };

            _btnXi.MouseLeave += (sender, args) =>
            {
                _btnXi.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnXi);
            };

            _btnXi.MouseDown += (sender, args) =>
            {
                _btnXi.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnXi);
            };

            _btnXi.MouseUp += (sender, args) =>
            {
                _btnXi.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnXi);
            };

            _btnXi.Click += (sender, args) =>
            {
                Process.Start("https://www.xing.com/companies/examplevendor");
            };

            // Same size and image handling as above, for the next button.
            DpiScaling.AdjustButtonImageDpiScale(_btnLi);
            _btnLi.MouseEnter += (sender, args) =>
            {
                _btnLi.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnLi);
            };

            _btnLi.MouseLeave += (sender, args) =>
            {
                _btnLi.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnLi);
            };

            _btnLi.MouseDown += (sender, args) =>
            {
                _btnLi.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnLi);
            };

            _btnLi.MouseUp += (sender, args) =>
            {
                _btnLi.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnLi);
            };

            _btnLi.Click += (sender, args) =>
            {
                Process.Start("https://www.linkedin.com/company/example-vendor/");
            };

            // Same size and image handling as above, for the next button.
            DpiScaling.AdjustButtonImageDpiScale(_btnTw);
            _btnTw.MouseEnter += (sender, args) =>
            {
                _btnTw.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnTw);
            };

            _btnTw.MouseLeave += (sender, args) =>
            {
                _btnTw.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnTw);
            };

            _btnTw.MouseDown += (sender, args) =>
            {
                _btnTw.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnTw);
            };

            _btnTw.MouseUp += (sender, args) =>
            {
                _btnTw.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnTw);
            };

            _btnTw.Click += (sender, args) =>
            {
                Process.Start("https://twitter.com/ExampleVendor");
            };


            // Same size and image handling as above, for the next button.
            DpiScaling.AdjustButtonImageDpiScale(_btnYt);
            _btnYt.MouseEnter += (sender, args) =>
            {
                _btnYt.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnYt);
            };

            _btnYt.MouseLeave += (sender, args) =>
            {
                _btnYt.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnYt);
            };

            _btnYt.MouseDown += (sender, args) =>
            {
                _btnYt.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnYt);
            };

            _btnYt.MouseUp += (sender, args) =>
            {
                _btnYt.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnYt);
            };

            _btnYt.Click += (sender, args) =>
            {
                Process.Start("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
            };

            // Same size and image handling as above, for the last button.
            DpiScaling.AdjustButtonImageDpiScale(_btnFb);
            _btnFb.MouseEnter += (sender, args) =>
            {
                _btnFb.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnFb);
            };

            _btnFb.MouseLeave += (sender, args) =>
            {
                _btnFb.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnFb);
            };

            _btnFb.MouseDown += (sender, args) =>
            {
                _btnFb.Size = new Size(valueBig, valueBig);
                DpiScaling.AdjustButtonImageDpiScale(_btnFb);
            };

            _btnFb.MouseUp += (sender, args) =>
            {
                _btnFb.Size = new Size(valueSmall, valueSmall);
                DpiScaling.AdjustButtonImageDpiScale(_btnFb);
            };

            _btnFb.Click += (sender, args) =>
            {
                Process.Start("https://www.facebook.com/examplevendor/");
            };
        }

        private void RegisterToolStripItemEvents()
        {
            // The Docs item is looked up by its Name in the menu's item collection, and its
            // drop-down is styled to match the white, marginless main menu. The cast fails if that
            // item has no ToolStripDropDownMenu.
            ToolStripDropDownMenu dd = (ToolStripDropDownMenu)((ToolStripDropDownItem)_settingsMenu.Items["toolStripMenuItemDocs"]).DropDown;
            dd.ShowImageMargin = false;
            dd.ShowCheckMargin = false;
            dd.BackColor = Color.White;

            toolStripMenuItemHomePage.Click += (sender, args) =>
            {
                // IsGermanAdminUI chooses between the two language versions of each page. The same
                // pattern repeats for the FAQ, manual and news links.
                Process.Start(Localization.IsGermanAdminUI() ? "https://www.vendor.example/de/" : "https://www.vendor.example/en/");
            };

            fAQToolStripMenuItem.Click += (sender, args) =>
            {
                Process.Start(Localization.IsGermanAdminUI() ? "https://www.vendor.example/faq/" : "https://www.vendor.example/en/faq/");
            };

            toolStripMenuItemSettings.Click += (sender, args) =>
            {
                ZenneliaConfiguration configForm = new ZenneliaConfiguration();
                configForm.ShowDialog(this);
            };

            toolStripMenuItemAbout.Click += (sender, args) =>
            {
                // The using block disposes the About box once its modal ShowDialog returns.
                using (About aboutBox = new About())
                {
                    aboutBox.ShowDialog(this);
                }
            };

            helpToolStripMenuItem.Click += (sender, args) =>
            {
                Process.Start(Localization.IsGermanAdminUI()
                    ? "https://www.vendor.example/wp-content/uploads/DE/Manuals/manual.pdf"
                    : "https://www.vendor.example/wp-content/uploads/EN/Manuals/manual_eng.pdf");
            };

            toolStripMenuItemTeamViewer.Click += (sender, args) =>
            {
                Common.StartTeamViewerWithDialog();
            };

            // Both entries of the Docs submenu open the same news page.
            zenneliaAktuellToolStripMenuItem.Click += (sender, args) =>
            {
                ShowUpdateNews();
            };

            zenneliaUpdateToolStripMenuItem.Click += (sender, args) =>
            {
                ShowUpdateNews();
            };
        }

        /// <summary>
        /// Any exception from Process.Start, for example when no handler for the address can be
        /// started, is ignored, so a menu click never ends in an error dialog.
        /// </summary>
        private void ShowUpdateNews()
        {
            try
            {
                Process.Start(Localization.IsGermanAdminUI() ? "https://www.vendor.example/news-updates/" : "https://www.vendor.example/en/news-updates/");
            }
            catch (Exception)
            {
                // ignore it
            }
        }

        /// <summary>
        /// The previous and next arrows appear only while the pointer is over the tile. Hovering
        /// the text also pauses the rotation timer, and leaving the text restarts it.
        /// </summary>
        private void RegisterInfoTileControlEvents()
        {
            _rtbInfo.MouseEnter += (sender, args) =>
            {
                _pbPrevInfo.Image = Resources.Prev;
                _pbNextInfo.Image = Resources.Next;
                _messagesTimer.Stop();
            };

            _rtbInfo.MouseLeave += (sender, args) =>
            {
                _messagesTimer.Start();
                _pbPrevInfo.Image = null;
                _pbNextInfo.Image = null;
            };

            _panelInfos.MouseEnter += (sender, args) =>
            {
                _pbPrevInfo.Image = Resources.Prev;
                _pbNextInfo.Image = Resources.Next;
            };

            _panelInfos.MouseLeave += (sender, args) =>
            {
                _pbPrevInfo.Image = null;
                _pbNextInfo.Image = null;
            };

            _pageIndicator.MouseEnter += (sender, args) =>
            {
                _pbPrevInfo.Image = Resources.Prev;
                _pbNextInfo.Image = Resources.Next;
            };

            _pbPrevInfo.MouseEnter += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Prev;
            };

            _pbPrevInfo.MouseLeave += (sender, args) =>
            {
                ((PictureBox)sender).Image = null;
            };

            _pbPrevInfo.MouseDown += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Prev_pressed;
            };

            // MouseMove sets the normal image again, which replaces the pressed image once the
            // pointer moves after a press.
            _pbNextInfo.MouseMove += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Next;
            };

            // Navigation happens on MouseUp rather than Click. The arrow changes the message as
            // soon as the button is released over it.
            _pbPrevInfo.MouseUp += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Prev;
                SetPrevInfoIndex();
            };

            _pbNextInfo.MouseDown += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Next_pressed;
            };

            _pbNextInfo.MouseEnter += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Next;
            };

            _pbNextInfo.MouseLeave += (sender, args) =>
            {
                ((PictureBox)sender).Image = null;
            };

            _pbPrevInfo.MouseMove += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Prev;
            };

            _pbNextInfo.MouseUp += (sender, args) =>
            {
                ((PictureBox)sender).Image = Resources.Next;
                SetNextInfoIndex();
            };

            // The target is the part of the link text after the first "#". For
            // "Details#/deletefrilotemp", ix is 8 and the length is 24 - 7 - 1 = 16, which gives
            // "/deletefrilotemp". Without a "#", IndexOf returns -1, so ix is 0 and the whole text
            // is the target.
            _rtbInfo.LinkClicked += (sender, args) =>
            {
                int ix = args.LinkText.IndexOf("#", StringComparison.Ordinal) + 1;
                string target = args.LinkText.Substring(ix,
                    args.LinkText.Length - args.LinkText.IndexOf("#", StringComparison.Ordinal) - 1);

                // Targets starting with "/" are internal commands. Everything else is handed to
                // Process.Start as an external target.
                if (target.StartsWith("/"))
                {
                    ClientMessageData target2Remove = null;
                    switch (target)
                    {
                        case DeleteZenneliaTemp:
                            {
                                // The temp folder is cleared synchronously with this form as
                                // owner, and its message is then dropped from the tile.
                                Directories.ClearZenneliaTempFolder(this);
                                target2Remove = _messages.SingleOrDefault(c => c.Id == DeleteTempDirId);
                                break;
                            }

                        case DeleteZenneliaCache:

                            // The cache is cleared on a thread-pool task. The continuation runs
                            // off the UI thread, so Invoke is needed to show the confirmation
                            // form.
                            Task.Factory.StartNew(Directories.ClearZenneliaCacheFolder)
                                .ContinueWith(x =>
                                {
                                    Invoke((Action)(() =>
                                    {
                                        MessageForm mf = new MessageForm(Resources.FolderDeleted, "", 3000);
                                        mf.ShowDialog(this);
                                    }));
                                });

                            // The cache message is dropped right away, while the task may still be
                            // running.
                            target2Remove = _messages.SingleOrDefault(c => c.Id == DeleteCacheDirId);
                            break;

                        case DeleteZenneliaReleases:
                            {
                                // The releases link only opens the release tab. Its message is not
                                // removed, because target2Remove stays null.
                                ZenneliaConfiguration configForm = new ZenneliaConfiguration
                                {
                                    StartTab = "release"
                                };
                                configForm.ShowDialog(this);
                                break;
                            }
                    }

                    // After a removal, the page indicator is rebuilt for the new count, and
                    // SetPrevInfoIndex steps back one entry and shows it, which keeps
                    // _messageIndex in range. Example: three entries showing index 2, the cache
                    // entry is removed, and the tile shows index 1 of the remaining two. The list
                    // never becomes empty here, since only the temp and cache ids are ever
                    // removed.
                    if (target2Remove != null)
                    {
                        _messages.Remove(target2Remove);
                        _pageIndicator.Init(_messages.Count);
                        SetPrevInfoIndex();
                    }
                }
                else
                {
                    Process.Start(target);
                }
            };
        }

        #endregion

        /// <summary>
        /// Status 0 gives the "suspended" label, status 1 the "reduced to patches" label, and any
        /// other value gives no label. With init set, only status 0 goes on to be shown.
        /// </summary>
        private void SetInternetCheckStatus(bool init = false)
        {
            int status = Settings.GetInternetCheckStatus();
            Label informationLabel = null;
            string elementName = "InternetCheckStatus";

            switch (status)
            {
                case 0:
                    informationLabel = new Label
                    {
                        Text = Resources.RemarkInterchecksSuspended
                    };
                    break;
                case 1:
                    informationLabel = new Label
                    {
                        Text = Resources.RemarkInternetCheckReducedToPatches
                    };
                    break;
            }

            if (init && status != 0) return;

            if (informationLabel != null)
            {
                informationLabel.Name = elementName;
                informationLabel.ForeColor = Constants.ZenneliaOrange;
                informationLabel.AutoSize = true;
                informationLabel.Dock = DockStyle.Fill;
                informationLabel.Font = new Font(Font.FontFamily, 9, FontStyle.Bold);
                informationLabel.TextAlign = ContentAlignment.MiddleCenter;

                // Find(…, false) searches only direct children of stackpanel, so an older label
                // with the same name is replaced rather than doubled.
                foreach (Control element in stackpanel.Controls.Find(elementName, false))
                {
                    if (stackpanel.Controls.Contains(element))
                    {
                        stackpanel.Controls.Remove(element);
                    }
                }

                // With more than one control already in the strip, two leading spaces separate the
                // label from the buttons before it.
                if (stackpanel.Controls.Count > 1)
                {
                    informationLabel.Text = "  " + informationLabel.Text;
                }

                stackpanel.Controls.Add(informationLabel);
            }
        }

        /// <summary>
        /// With an empty list, which is the state at Load, a homepage entry is added and shown, the
        /// background scan starts, and the method returns before the timer branch. With several
        /// entries, arrows and indicator are shown and the tile rotates every 8000 ms.
        /// </summary>
        private void SetInfoTile()
        {
            _pageIndicator.Visible = true;
            if (!_messages.Any())
            {
                _messages.Add(new ClientMessageData
                {
                    Id = 1337,
                    Title = "Zennelia Homepage",
                    Message = Resources.VisitHomePage,
                    Link = "https://www.vendor.example"
                });

                SetMessage(_messages[0]);

                SetZenneliaDirectorySizeInfoMessages();
                return;
            }

            if (_messages.Count > 1)
            {
                _pbNextInfo.Visible = true;
                _pbPrevInfo.Visible = true;
                _pageIndicator.Visible = true;
                _pageIndicator.Init(_messages.Count);

                _messagesTimer.Interval = 8000;
                // On each tick the entry at _messageIndex is shown, then SetNextInfoIndex
                // advances, shows the next entry and restarts the timer.
                _messagesTimer.Tick += (sender, args) =>
                {
                    SetMessage(_messages[_messageIndex]);
                    SetNextInfoIndex();
                };

                SetMessage(_messages[0]);
                _messagesTimer.Start();
            }
            else
            {
                SetMessage(_messages[0]);
            }

            SetZenneliaDirectorySizeInfoMessages();
        }

        /// <summary>
        /// Runs on a thread-pool task. It adds a temp entry when the temp folder is over 0.5 GB, a
        /// cache entry when the cache is over 2 GB, and an old-installations entry for more than
        /// four matching releases. The continuation moves back to the UI thread to resize the page
        /// indicator.
        /// </summary>
        private void SetZenneliaDirectorySizeInfoMessages()
        {
            Task.Factory.StartNew(() =>
            {
                if (Directories.GetDirectorySizeInGB(Zennelia.Environment.TmpPath) > 0.5)
                {
                    _messages.Add(new ClientMessageData
                    {
                        Id = DeleteTempDirId,
                        Title = Resources.CleanZenneliaTempDir,
                        Message = Resources.CleanZenneliaTempDirMessage,
                        Link = DeleteZenneliaTemp
                    });
                }

                // The size is formatted with one decimal in the message, so 2.46 GB appears as
                // "2.5" with the current culture's decimal separator.
                float cacheSizeGb = Directories.GetDirectorySizeInGB(Directories.GetZenneliaCachePath());
                if (cacheSizeGb > 2)
                {
                    _messages.Add(new ClientMessageData
                    {
                        Id = DeleteCacheDirId,
                        Title = Resources.CleanZenneliaCacheDir,
                        Message = string.Format(Resources.CleanZenneliaCacheDirMessage, cacheSizeGb.ToString("0.0")),
                        Link = DeleteZenneliaCache
                    });
                }

                List<string> whitelist = new List<string> { "alpha", "prerelease", "finalrelease" };
                // A release counts when its folder name holds a whitelisted word, ignoring case.
                var installedLabels = InstallationsView.GetInstalledReleaseList(false).Where(c => whitelist.Any(w => Path.GetFileName(Path.GetDirectoryName(c)).ToLower().Contains(w))).ToList();
                installedLabels.Sort();
                // The threshold is strict, so five or more matching installations are needed for
                // the entry.
                if (installedLabels.Count > 4)
                {
                    _messages.Add(new ClientMessageData
                    {
                        Id = 1340,
                        Title = Resources.OldInstallationsFound,
                        Message = Resources.OldInstallationsFoundMessage,
                        Link = DeleteZenneliaReleases
                    });
                }
            }).ContinueWith(c =>
            {
                Invoke((Action)(() =>
                {
                    _pageIndicator.Init(_messages.Count);
                }));
            });
        }

        /// <summary>
        /// The title is written at 12 pt. A blank line and the body follow at 9 pt. When Link is
        /// set, a link goes on its own line, captioned from _linkTexts by Id, else from
        /// LinkDetailText, else "Details".
        /// </summary>
        private void SetMessage(ClientMessageData message)
        {
            _rtbInfo.Clear();

            Font font = new Font(Font.FontFamily, 12, FontStyle.Regular);
            _rtbInfo.AppendText(message.Title, Color.Black, font);

            font = new Font(Font.FontFamily, 9, FontStyle.Regular);
            _rtbInfo.AppendText($"{Environment.NewLine}{Environment.NewLine}{message.Message}{Environment.NewLine}", Color.Black, font);

            if (!string.IsNullOrEmpty(message.Link))
            {
                _rtbInfo.AppendText(Environment.NewLine);
                string linkText = string.IsNullOrEmpty(message.LinkDetailText) ? "Details" : message.LinkDetailText;
                if (_linkTexts.ContainsKey(message.Id))
                {
                    linkText = _linkTexts[message.Id];
                }
                // The link carries message.Link as its target. The LinkClicked handler later reads
                // that target from the part after "#".
                _rtbInfo.InsertLink(linkText, message.Link, font);
            }
            _rtbInfo.Refresh();
        }

        /// <summary>
        /// Advances with wraparound: with three entries, index 2 becomes 3 and wraps to 0.
        /// Restarting the timer gives a full interval after a manual step before the next automatic
        /// one.
        /// </summary>
        private void SetNextInfoIndex()
        {
            _messageIndex++;
            if (_messageIndex >= _messages.Count)
            {
                _messageIndex = 0;
            }

            SetMessage(_messages[_messageIndex]);

            _messagesTimer.Stop();
            _messagesTimer.Start();

            _pageIndicator.SetIndicatorPosition(_messageIndex);
        }

        /// <summary>
        /// Steps back with wraparound: index 0 becomes -1 and is set to Count - 1, the last entry.
        /// </summary>
        private void SetPrevInfoIndex()
        {
            _messageIndex--;
            if (_messageIndex < 0)
            {
                _messageIndex = _messages.Count - 1;
            }

            SetMessage(_messages[_messageIndex]);

            _messagesTimer.Stop();
            _messagesTimer.Start();

            _pageIndicator.SetIndicatorPosition(_messageIndex);
        }

        #region update checker methods

        /// <summary>
        /// Removes every control in the strip, including the internet-check label and the
        /// Activation button. These come back only when their setters run again.
        /// </summary>
        private void ClearUpdates()
        {
            stackpanel.Controls.Clear();
        }

        /// <summary>
        /// Reads all five stored statuses but acts only on those that match the type. A release
        /// shows at 2, a patch at 3, FSO at 2, and DC when either of its statuses is 2. A release
        /// status other than 2 on a non-internal setup re-checks whether a newer release is
        /// installed but not active.
        /// </summary>
        private void CheckForUpdates(UpdateCheckType type)
        {
            this.Invoke(new Action(() =>
            {
                int patchStatus = Functions.GetZenneliaCuManagementInt("PatchStatus");
                int releaseStatus = Functions.GetZenneliaCuManagementInt("ReleaseStatus");
                int fsoStatus = Functions.GetZenneliaCuManagementInt("FSOStatus");
                int dcFoundationStatus = Functions.GetZenneliaCuManagementInt("DCFoundationStatus");
                int dcSoilStatus = Functions.GetZenneliaCuManagementInt("DCSoilStatus");

                if (type == UpdateCheckType.Release)
                {
                    if (releaseStatus == 2)
                    {
                        SetReleaseNotification();
                    }
                    else if (!Settings.GetInternalStatus())
                    {
                        SetNewestReleaseNotActiveNotification();
                    }
                }

                if (type == UpdateCheckType.Patch)
                {
                    if (patchStatus == 3)
                    {
                        SetPatchNotification();
                    }
                }

                if (type == UpdateCheckType.Fso)
                {
                    if (fsoStatus == 2)
                        SetFsoNotification();
                }

                // Both DC statuses map to the same button named "DC". The second call adds
                // nothing, because the name is already present.
                if (type == UpdateCheckType.DC)
                {
                    if (dcFoundationStatus == 2)
                    {
                        SetDCNotification();
                    }

                    if (dcSoilStatus == 2)
                    {
                        SetDCNotification();
                    }
                }

            }));

            // The internet-check label is rebuilt after the buttons, so the spacing rule in
            // SetInternetCheckStatus sees the current button count.
            this.Invoke(new Action(() =>
            {
                SetInformationMessages();
            }));
        }

        /// <summary>
        /// A click hides the button before the installation starts. A hidden button stays in the
        /// collection with its name, so ContainsKey blocks a new "DC" button until the strip is
        /// cleared.
        /// </summary>
        private void SetDCNotification()
        {
            Action a = new Action(StartDCInstallation);
            int valueInReferenceDpi = DpiScaling.GetScaledValue(22);
            Bitmap bm2 = DpiScaling.ResizeImage(Resources.update_fso, valueInReferenceDpi, valueInReferenceDpi);

            Button b = new Button
            {
                Name = "DC",
                Text = Resources.UpdateDC,
                AutoSize = true,
                BackColor = Color.White,
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.MiddleRight,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderColor = Color.Gray, BorderSize = 0 },
                Font = new Font(Font.FontFamily, 9, FontStyle.Regular),
                Image = bm2,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };

            b.Click += (sender, args) =>
            {
                Invoke(new Action(() =>
                {
                    b.Visible = false;

                    a.Invoke();
                }));
            };

            if (!stackpanel.Controls.ContainsKey(b.Name))
            {
                stackpanel.Controls.Add(b);
            }
        }

        /// <summary>
        /// For each DC part whose stored status is 2, a download action and then an install action
        /// are queued. The modal monitor runs them automatically. Afterwards both statuses are
        /// emptied, so no later evaluation shows the button again.
        /// </summary>
        private void StartDCInstallation()
        {
            int foundationStatus = Functions.GetZenneliaCuManagementInt("DCFoundationStatus");
            int soilStatus = Functions.GetZenneliaCuManagementInt("DCSoilStatus");

            List<InstallAction> actionList = new List<InstallAction>();

            if (foundationStatus == 2)
            {
                actionList.Add(Installation.Release.GetInstallAction(ActionType.DownloadDcFoundation));
                actionList.Add(Installation.Release.GetInstallAction(ActionType.InstallDcFoundation));
            }
            if (soilStatus == 2)
            {
                actionList.Add(Installation.Release.GetInstallAction(ActionType.DownloadDcSoil));
                actionList.Add(Installation.Release.GetInstallAction(ActionType.InstallDcSoil));
            }

            // The using block disposes the monitor after its modal ShowDialog returns.
            using (InstallationMonitor monitor = new InstallationMonitor())
            {
                monitor.ReleaseName = Installation.Release.GetInstalledReleaseName();
                monitor.ReleaseFolder = Directories.GetInstalledReleaseFolder();
                monitor.Autoexec = true;
                monitor.Actionlist = actionList;

                monitor.ShowDialog();
            }

            Common.SetFormHeader(this); //set Form header, because we could get new infos

            // Checks atm is done on startup only
            Functions.SetZenneliaCuManagement("DCFoundationStatus", string.Empty);
            Functions.SetZenneliaCuManagement("DCSoilStatus", string.Empty);
        }

        /// <summary>
        /// Built like the DC button but named "FSO". Internal setups get " (intern)" after the
        /// text. A click hides the button and runs StartFsoInstallation.
        /// </summary>
        private void SetFsoNotification()
        {
            Action a = new Action(StartFsoInstallation);
            int valueInReferenceDpi = DpiScaling.GetScaledValue(22);

            Bitmap bm2 = DpiScaling.ResizeImage(Resources.update_fso, valueInReferenceDpi, valueInReferenceDpi);

            Button b = new Button
            {
                Name = "FSO",
                Text = Resources.InstallFSOUpdate,
                AutoSize = true,
                BackColor = Color.White,
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.MiddleRight,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderColor = Color.Gray, BorderSize = 0 },
                Font = new Font(Font.FontFamily, 9, FontStyle.Regular),
                Image = bm2,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };

            if (Settings.GetInternalStatus())
            {
                b.Text += " (intern)";
            }

            b.Click += (sender, args) =>
            {
                Invoke(new Action(() =>
                {
                    b.Visible = false;

                    a.Invoke();
                }));
            };

            if (!stackpanel.Controls.ContainsKey(b.Name))
            {
                stackpanel.Controls.Add(b);
            }
        }

        /// <summary>
        /// Sends the close message to the update notifier first, then starts the FSO
        /// check-and-install on a new UpdateFunctions without waiting for it.
        /// </summary>
        private static void StartFsoInstallation()
        {
            UpdateFunctions.SendUpdateNotifierCloseMessage();
            UpdateFunctions fc = new UpdateFunctions();
            fc.CheckAndInstallFsoAsync(false, true);
        }

        /// <summary>
        /// Unlike the other buttons, a click removes this one instead of hiding it. This lets
        /// StartPatchInstallation add a fresh "Patches" button when the installation is cancelled
        /// or finds nothing to do.
        /// </summary>
        private void SetPatchNotification()
        {
            Action a = new Action(StartPatchInstallation);
            int valueInReferenceDpi = DpiScaling.GetScaledValue(22);
            Bitmap bm2 = DpiScaling.ResizeImage(Resources.update_patch, valueInReferenceDpi, valueInReferenceDpi);

            Button b = new Button
            {
                Name = "Patches",
                Text = Resources.InstallPatchesUpdate,
                AutoSize = true,
                BackColor = Color.White,
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.MiddleRight,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderColor = Color.Gray, BorderSize = 0 },
                Font = new Font(Font.FontFamily, 9, FontStyle.Regular),
                Image = bm2,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };

            if (Settings.GetInternalStatus())
            {
                b.Text += " (intern)";
            }

            b.Click += (sender, args) =>
            {
                Invoke(new Action(() =>
                {
                    Control[] removePanels = stackpanel.Controls.Find("Patches", true);
                    if (removePanels.Any())
                    {
                        foreach (Control control in removePanels)
                        {
                            stackpanel.Controls.Remove(control);
                        }
                    }

                    a.Invoke();
                }));
            };

            if (!stackpanel.Controls.ContainsKey(b.Name))
            {
                stackpanel.Controls.Add(b);
            }
        }
        #endregion

        #region Update Handler
        /// <summary>
        /// The wait cursor stays only while the process check runs. If required processes are still
        /// open, or no patches are available, the button is re-added and nothing is installed.
        /// </summary>
        private void StartPatchInstallation()
        {
            Cursor = Cursors.WaitCursor;
            if (!CheckProcess.CheckAllClosedForPatchInstallation(ParentForm))
            {
                Cursor = Cursors.Default;
                SetPatchNotification();
                return;
            }

            Cursor = Cursors.Default;
            if (Patches.ShowAvailable(this, Installation.Release.GetInstalledReleaseName(), true) == PatchInstallStatus.NothingToDo)
            {
                SetPatchNotification();
                return;
            }

            List<InstallAction> actionList = new List<InstallAction> { Installation.Release.GetInstallAction(ActionType.PatchInstallation) };

            using (InstallationMonitor monitor = new InstallationMonitor())
            {
                monitor.ReleaseName = Installation.Release.GetInstalledReleaseName();
                monitor.ReleaseFolder = Directories.GetInstalledReleaseFolder();
                monitor.Autoexec = true;
                monitor.Actionlist = actionList;

                monitor.ShowDialog();
            }

            Common.SetFormHeader(this); //set Form header, because we could get new infos


            // After the monitor closes, the patch markers are cleared and PatchStatus becomes 0.
            // CheckForUpdates(Patch) shows a button only at 3, so no button appears until a new
            // check stores 3 again.
            Functions.SetZenneliaCuManagement("FSORequired", string.Empty);
            Functions.SetZenneliaCuManagement("PatchPending", string.Empty);
            Functions.SetZenneliaCuManagement("PatchStatus", 0);
        }

        /// <summary>
        /// Runs only when an installation is selected. A task finds the listed release file with
        /// the highest path text, skipping "-x86" entries. The continuation compares the release
        /// name in that file with the active release and, if they differ, adds an Activation button
        /// that offers to switch.
        /// </summary>
        private void SetNewestReleaseNotActiveNotification()
        {
            if (!NextRelease.ZenneliaInstallationSelected())
            {
                return;
            }

            // This local is written by the task and read in the continuation, which ContinueWith
            // runs only after the task has finished.
            string latestReleaseLabel = "";
            Task.Factory.StartNew(() =>
            {
                latestReleaseLabel = InstallationsView.GetInstalledReleaseList(false).Where(c => !c.Contains("-x86"))
                    .OrderByDescending(c => c).FirstOrDefault();
            }).ContinueWith(c =>
            {
                if (!string.IsNullOrEmpty(latestReleaseLabel))
                {
                    string activeRelease = Installation.Release.GetInstalledReleaseName();
                    if (new List<string> { "alpha", "prerelease", "finalrelease" }.Any(r => activeRelease.ToLower().Contains(r)))
                    {
                        // Ignore it, when active release is prerelease/alpha/finalrelease
                        // Because Zennelia Mitarbeiter should not see this
                        return;
                    }

                    // The first line of the label file is taken as the release name. An empty file
                    // yields null and no button.
                    string latestReleaseName = File.ReadAllLines(latestReleaseLabel).FirstOrDefault();
                    if (!string.IsNullOrEmpty(latestReleaseName) && activeRelease != latestReleaseName)
                    {
                        // The action runs only when the button is clicked. It asks Yes or No and
                        // on Yes builds the switch. If the newest release has side installations,
                        // the active side installation is unregistered and the newest one's
                        // registered. Otherwise, if only the active release has one, it is just
                        // unregistered. Then the main release is unregistered and the newest
                        // registered.
                        Action a = new Action(() =>
                        {
                            DialogResult result = MessageBox.Show(
                                string.Format(Resources.ActivateLatestRelease,
                                    activeRelease, latestReleaseName, latestReleaseName), "",
                                MessageBoxButtons.YesNo);
                            if (result == DialogResult.No)
                            {
                                return;
                            }

                            List<InstallAction> actionList = new List<InstallAction>();

                            string releasePath = Path.Combine(Zennelia.Environment.InstallPath, latestReleaseName);
                            string releaseNameSi = "";
                            string releasePathSi = "";

                            bool isSiLatest = Zennelia.SideInstallation.GetSideInstallationsForReleaseName(latestReleaseName, out var siSideLatest);
                            bool isSiActive = Zennelia.SideInstallation.GetSideInstallationsForReleaseName(activeRelease, out var siSideActive);

                            if (isSiLatest && siSideLatest.Any())
                            {
                                // Only the first side installation in the returned list is used.
                                releaseNameSi = siSideLatest.First();
                                releasePathSi = Path.Combine(Zennelia.Environment.InstallPath, releaseNameSi);

                                actionList.Add(Installation.Release.GetInstallAction(ActionType.UnregisterActiveReleaseSideInstallation));
                                actionList.Add(Installation.Release.GetInstallAction(ActionType.RegisterReleaseSideInstallation));
                            }
                            else if (isSiActive && siSideActive.Any())
                            {
                                releaseNameSi = siSideActive.First();
                                releasePathSi = Path.Combine(Zennelia.Environment.InstallPath, releaseNameSi);

                                actionList.Add(Installation.Release.GetInstallAction(ActionType.UnregisterActiveReleaseSideInstallation));
                            }

                            actionList.Add(Installation.Release.GetInstallAction(ActionType.UnregisterActiveRelease));
                            actionList.Add(Installation.Release.GetInstallAction(ActionType.RegisterRelease));

                            InstallationMonitor monitor = new InstallationMonitor();
                            monitor.ReleaseName = latestReleaseName;
                            monitor.ReleaseFolder = releasePath;
                            monitor.ReleaseNameSideInstallation = releaseNameSi;
                            monitor.ReleaseFolderSideInstallation = releasePathSi;
                            monitor.Autoexec = true;
                            monitor.Actionlist = actionList;

                            monitor.ShowDialog();
                        });

                        // The continuation runs on a thread-pool thread, so the button is created
                        // and added inside Invoke on the UI thread.
                        Invoke(new Action(() =>
                        {
                            int valueInReferenceDpi = DpiScaling.GetScaledValue(22);
                            Bitmap bm2 = DpiScaling.ResizeImage(Resources.old_release, valueInReferenceDpi, valueInReferenceDpi);

                            Button b = new Button
                            {
                                Name = "Activation",
                                Text = Resources.ActivateLatestReleaseUpdateText,
                                AutoSize = true,
                                BackColor = Color.White,
                                ForeColor = Color.Black,
                                TextAlign = ContentAlignment.MiddleRight,
                                FlatStyle = FlatStyle.Flat,
                                FlatAppearance = { BorderColor = Color.Gray, BorderSize = 0 },
                                Font = new Font(Font.FontFamily, 9, FontStyle.Regular),
                                Image = bm2,
                                ImageAlign = ContentAlignment.MiddleLeft,
                                TextImageRelation = TextImageRelation.ImageBeforeText
                            };

                            b.Click += (sender, args) =>
                            {
                                Invoke(new Action(() =>
                                {
                                    b.Visible = false;

                                    a.Invoke();
                                }));
                            };

                            if (!stackpanel.Controls.ContainsKey(b.Name))
                            {
                                stackpanel.Controls.Add(b);
                            }
                        }));
                    }
                }
            });
        }

        /// <summary>
        /// Same construction as the FSO button but named "Release". A click hides the button and
        /// starts the next-release installation.
        /// </summary>
        private void SetReleaseNotification()
        {
            Action a = new Action(StartReleaseInstallation);
            int valueInReferenceDpi = DpiScaling.GetScaledValue(22);
            Bitmap bm2 = DpiScaling.ResizeImage(Resources.update_release, valueInReferenceDpi, valueInReferenceDpi);

            Button b = new Button
            {
                Name = "Release",
                Text = Resources.InstallReleaseUpdate,
                AutoSize = true,
                BackColor = Color.White,
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.MiddleRight,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderColor = Color.Gray, BorderSize = 0 },
                Font = new Font(Font.FontFamily, 9, FontStyle.Regular),
                Image = bm2,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };

            b.Click += (sender, args) =>
            {
                Invoke(new Action(() =>
                {
                    b.Visible = false;

                    a.Invoke();
                }));
            };

            if (!stackpanel.Controls.ContainsKey(b.Name))
            {
                stackpanel.Controls.Add(b);
            }
        }

        /// <summary>
        /// UpdateFunctions calls ReleaseInstallationCompleted when the installation finishes, so
        /// the form header then shows the new release.
        /// </summary>
        private void StartReleaseInstallation()
        {
            UpdateFunctions fc = new UpdateFunctions
            {
                ReleaseInstallationCompleted = ReleaseInstallationCompleted
            };

            fc.InstallNextRelease(this);
        }

        private void ReleaseInstallationCompleted()
        {
            Common.SetFormHeader(this);
        }
        #endregion

        #region Communication Class Connectors

        /// <summary>
        /// Public entry for code on other threads. It raises UpdateCheckRequested on the UI thread
        /// through Invoke.
        /// </summary>
        public void RequestUpdateCheck()
        {
            this.Invoke(new MethodInvoker(() =>
            {
                UpdateCheckRequested?.Invoke(this, EventArgs.Empty);
            }));
        }

        /// <summary>
        /// Called by the check logic, including the DC completion handler above, to show the
        /// buttons for one kind of update.
        /// </summary>
        public void UpdateCheckCompleted(UpdateCheckType type)
        {
            CheckForUpdates(type);
        }

        private void StartFcc()
        {
            // FCC is closed after all checks are done only when StartFCC reports success.
            if (Common.StartFCC(string.Empty))
            {
                Common.CloseFsoAfterAllChecksDone(true);
            }
        }
        #endregion

        #region Messageprocessing

        /// <summary>Processes Windows messages.</summary>
        /// <param name="message">The Windows <see cref="T:System.Windows.Forms.Message" /> to process.</param>
        protected override void WndProc(ref Message message)
        {
            // WM_COPYDATA is handled here and not passed to base.WndProc. Every other message goes
            // to the base class.
            if (message.Msg == NativeMethods.WM_COPYDATA)
            {
                try
                {
                    string receivedText = "";
                    NativeMethods.COPYDATASTRUCT data = (NativeMethods.COPYDATASTRUCT)message.GetLParam(typeof(NativeMethods.COPYDATASTRUCT));
                    // The payload is read as an ANSI string only when dwData equals 1337. For any
                    // other sender, receivedText stays empty and matches none of the options
                    // below.
                    if ((int)data.dwData == 1337)
                    {
                        receivedText = Marshal.PtrToStringAnsi(data.lpData);
                        if (string.IsNullOrEmpty(receivedText))
                        {
                            return;
                        }
                    }

                    // These match the start options plus "/checkupdates". For "/updatepatch", the
                    // button is removed before StartPatchInstallation. The second removal loop
                    // then touches only controls already removed, so a button that
                    // StartPatchInstallation re-adds stays visible.
                    List<string> updatelinkOptions = new List<string> { "/updaterelease", "/updatepatch", "/updatefso", "/checkupdates" };
                    if (updatelinkOptions.Contains(receivedText))
                    {
                        Control[] removePanels = null;
                        switch (receivedText)
                        {
                            case "/updaterelease":
                                removePanels = stackpanel.Controls.Find("Release", true);
                                StartReleaseInstallation();
                                break;
                            case "/updatepatch":
                                removePanels = stackpanel.Controls.Find("Patches", true);
                                if (removePanels.Any())
                                {
                                    foreach (Control control in removePanels)
                                    {
                                        stackpanel.Controls.Remove(control);
                                    }
                                }
                                StartPatchInstallation();
                                break;
                            case "/updatefso":
                                removePanels = stackpanel.Controls.Find("FSO", true);
                                StartFsoInstallation();
                                break;
                            case "/checkupdates":
                                CheckAllUpdates();
                                break;
                        }

                        if (removePanels != null && removePanels.Any())
                        {
                            foreach (Control control in removePanels)
                            {
                                stackpanel.Controls.Remove(control);
                            }
                        }
                    }

                    // Settings links open the configuration dialog on the tab named without the
                    // slash, so "/database" opens tab "database".
                    List<string> contactOptions = new List<string> { "/service", "/database", "/settings" };
                    if (!string.IsNullOrEmpty(receivedText))
                    {
                        if (contactOptions.Contains(receivedText))
                        {
                            ZenneliaConfiguration configForm = new ZenneliaConfiguration
                            {
                                StartTab = receivedText.TrimStart('/')
                            };
                            configForm.ShowDialog(this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while handling the message is logged as a warning and not
                    // rethrown, so a bad message never reaches the message loop.
                    Logging.Default.Warning(ex.ToString());
                }
            }
            else
            {
                base.WndProc(ref message);
            }
        }
        #endregion

        /// <summary>
        /// Evaluates the stored statuses in the order FSO, patch, release, so the buttons enter the
        /// strip in that order when all three apply.
        /// </summary>
        private void CheckAllUpdates()
        {
            CheckForUpdates(UpdateCheckType.Fso);
            CheckForUpdates(UpdateCheckType.Patch);
            CheckForUpdates(UpdateCheckType.Release);
        }

        /// <summary>
        /// Rebuilds the internet-check label each time the window is activated, for example after a
        /// settings dialog closes and the check status may have changed.
        /// </summary>
        private void StartForm_Activated(object sender, EventArgs e)
        {
            SetInformationMessages();
        }

        /// <summary>
        /// Disposes the component container, which owns the settings context menu, and then the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, applies the localized layout from the form's resource file,
        /// builds the settings menu with its Docs submenu, and wires Activated, Load, Shown and
        /// KeyUp. Layout is suspended during setup and resumed at the end, so the controls are
        /// arranged once.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartForm));
            _pbLogo = new PictureBox();
            _btnSettings = new PictureBox();
            stackpanel = new FlowLayoutPanel();
            _panelInfos = new Panel();
            _rtbInfo = new RichTextBoxEx();
            _pbPrevInfo = new PictureBox();
            _pbNextInfo = new PictureBox();
            toolStripMenuItemSettings = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            _settingsMenu = new ContextMenuStrip(components);
            toolStripMenuItemTeamViewer = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            toolStripMenuItemDocs = new ToolStripMenuItem();
            zenneliaAktuellToolStripMenuItem = new ToolStripMenuItem();
            zenneliaUpdateToolStripMenuItem = new ToolStripMenuItem();
            fAQToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItemHomePage = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItemAbout = new ToolStripMenuItem();
            _btnLi = new Button();
            _btnYt = new Button();
            _btnFb = new Button();
            _btnTw = new Button();
            _btnXi = new Button();
            panelSocialMedia = new Panel();
            _pageIndicator = new PageIndicator();
            _fccTile = new FccTile();
            ((ISupportInitialize)_pbLogo).BeginInit();
            ((ISupportInitialize)_btnSettings).BeginInit();
            _panelInfos.SuspendLayout();
            ((ISupportInitialize)_pbPrevInfo).BeginInit();
            ((ISupportInitialize)_pbNextInfo).BeginInit();
            _settingsMenu.SuspendLayout();
            panelSocialMedia.SuspendLayout();
            SuspendLayout();
            // 
            // _pbLogo
            // 
            _pbLogo.Image = Resources.ZENNELIA_By_DORMERIO_Logo_Black;
            resources.ApplyResources(_pbLogo, "_pbLogo");
            _pbLogo.Name = "_pbLogo";
            _pbLogo.TabStop = false;
            // 
            // _btnSettings
            // 
            _btnSettings.Image = Resources.settings_dropdown;
            resources.ApplyResources(_btnSettings, "_btnSettings");
            _btnSettings.Name = "_btnSettings";
            _btnSettings.TabStop = false;
            // 
            // stackpanel
            // 
            resources.ApplyResources(stackpanel, "stackpanel");
            stackpanel.BackColor = Color.Transparent;
            stackpanel.Name = "stackpanel";
            // 
            // _panelInfos
            // 
            _panelInfos.AllowDrop = true;
            _panelInfos.BackColor = Color.FromArgb(242, 243, 243);
            _panelInfos.Controls.Add(_rtbInfo);
            _panelInfos.Controls.Add(_pbPrevInfo);
            _panelInfos.Controls.Add(_pbNextInfo);
            resources.ApplyResources(_panelInfos, "_panelInfos");
            _panelInfos.Name = "_panelInfos";
            // 
            // _rtbInfo
            // 
            _rtbInfo.BackColor = Color.FromArgb(224, 224, 224);
            _rtbInfo.BorderStyle = BorderStyle.None;
            resources.ApplyResources(_rtbInfo, "_rtbInfo");
            _rtbInfo.Name = "_rtbInfo";
            _rtbInfo.ReadOnly = true;
            _rtbInfo.Selectable = false;
            // 
            // _pbPrevInfo
            // 
            _pbPrevInfo.BackColor = Color.Transparent;
            resources.ApplyResources(_pbPrevInfo, "_pbPrevInfo");
            _pbPrevInfo.Name = "_pbPrevInfo";
            _pbPrevInfo.TabStop = false;
            // 
            // _pbNextInfo
            // 
            _pbNextInfo.BackColor = Color.Transparent;
            resources.ApplyResources(_pbNextInfo, "_pbNextInfo");
            _pbNextInfo.Name = "_pbNextInfo";
            _pbNextInfo.TabStop = false;
            // 
            // toolStripMenuItemSettings
            // 
            toolStripMenuItemSettings.Margin = new Padding(0, 3, 0, 3);
            toolStripMenuItemSettings.Name = "toolStripMenuItemSettings";
            resources.ApplyResources(toolStripMenuItemSettings, "toolStripMenuItemSettings");
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // _settingsMenu
            // 
            _settingsMenu.BackColor = Color.White;
            _settingsMenu.ImageScalingSize = new Size(32, 32);
            _settingsMenu.Items.AddRange(new ToolStripItem[]
            {
                toolStripMenuItemSettings,
                toolStripSeparator1,
                toolStripMenuItemTeamViewer,
                toolStripMenuItem1,
                toolStripMenuItemDocs,
                fAQToolStripMenuItem,
                toolStripMenuItemHomePage,
                helpToolStripMenuItem,
                toolStripMenuItemAbout
            });
            _settingsMenu.Name = "_settingsMenu";
            _settingsMenu.ShowImageMargin = false;
            resources.ApplyResources(_settingsMenu, "_settingsMenu");
            // 
            // toolStripMenuItemTeamViewer
            // 
            toolStripMenuItemTeamViewer.Margin = new Padding(0, 3, 0, 3);
            toolStripMenuItemTeamViewer.Name = "toolStripMenuItemTeamViewer";
            resources.ApplyResources(toolStripMenuItemTeamViewer, "toolStripMenuItemTeamViewer");
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // toolStripMenuItemDocs
            // 
            toolStripMenuItemDocs.DropDownItems.AddRange(new ToolStripItem[]
            {
                zenneliaAktuellToolStripMenuItem,
                zenneliaUpdateToolStripMenuItem
            });
            toolStripMenuItemDocs.Margin = new Padding(0, 3, 0, 3);
            toolStripMenuItemDocs.Name = "toolStripMenuItemDocs";
            resources.ApplyResources(toolStripMenuItemDocs, "toolStripMenuItemDocs");
            // 
            // zenneliaAktuellToolStripMenuItem
            // 
            zenneliaAktuellToolStripMenuItem.Margin = new Padding(0, 3, 0, 3);
            zenneliaAktuellToolStripMenuItem.Name = "zenneliaAktuellToolStripMenuItem";
            resources.ApplyResources(zenneliaAktuellToolStripMenuItem, "zenneliaAktuellToolStripMenuItem");
            // 
            // zenneliaUpdateToolStripMenuItem
            // 
            zenneliaUpdateToolStripMenuItem.Margin = new Padding(0, 3, 0, 3);
            zenneliaUpdateToolStripMenuItem.Name = "zenneliaUpdateToolStripMenuItem";
            resources.ApplyResources(zenneliaUpdateToolStripMenuItem, "zenneliaUpdateToolStripMenuItem");
            // 
            // fAQToolStripMenuItem
            // 
            fAQToolStripMenuItem.Name = "fAQToolStripMenuItem";
            resources.ApplyResources(fAQToolStripMenuItem, "fAQToolStripMenuItem");
            // 
            // toolStripMenuItemHomePage
            // 
            toolStripMenuItemHomePage.Margin = new Padding(0, 3, 0, 3);
            toolStripMenuItemHomePage.Name = "toolStripMenuItemHomePage";
            resources.ApplyResources(toolStripMenuItemHomePage, "toolStripMenuItemHomePage");
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // toolStripMenuItemAbout
            // 
            toolStripMenuItemAbout.Margin = new Padding(0, 3, 0, 3);
            toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
            resources.ApplyResources(toolStripMenuItemAbout, "toolStripMenuItemAbout");
            // 
            // _btnLi
            // 
            _btnLi.BackColor = Color.White;
            _btnLi.BackgroundImage = Resources.li_642;
            resources.ApplyResources(_btnLi, "_btnLi");
            _btnLi.FlatAppearance.BorderSize = 0;
            _btnLi.Name = "_btnLi";
            _btnLi.UseVisualStyleBackColor = false;
            // 
            // _btnYt
            // 
            _btnYt.BackColor = Color.White;
            _btnYt.BackgroundImage = Resources.yt_641;
            resources.ApplyResources(_btnYt, "_btnYt");
            _btnYt.FlatAppearance.BorderSize = 0;
            _btnYt.Name = "_btnYt";
            _btnYt.UseVisualStyleBackColor = false;
            // 
            // _btnFb
            // 
            _btnFb.BackColor = Color.White;
            _btnFb.BackgroundImage = Resources.fb_64;
            resources.ApplyResources(_btnFb, "_btnFb");
            _btnFb.FlatAppearance.BorderSize = 0;
            _btnFb.Name = "_btnFb";
            _btnFb.UseVisualStyleBackColor = false;
            // 
            // _btnTw
            // 
            _btnTw.BackColor = Color.White;
            _btnTw.BackgroundImage = Resources.tw_64;
            resources.ApplyResources(_btnTw, "_btnTw");
            _btnTw.FlatAppearance.BorderSize = 0;
            _btnTw.Name = "_btnTw";
            _btnTw.UseVisualStyleBackColor = false;
            // 
            // _btnXi
            // 
            _btnXi.BackColor = Color.White;
            _btnXi.BackgroundImage = Resources.xi_64;
            resources.ApplyResources(_btnXi, "_btnXi");
            _btnXi.FlatAppearance.BorderSize = 0;
            _btnXi.Name = "_btnXi";
            _btnXi.UseVisualStyleBackColor = false;
            // 
            // panelSocialMedia
            // 
            panelSocialMedia.Controls.Add(_btnLi);
            panelSocialMedia.Controls.Add(_btnXi);
            panelSocialMedia.Controls.Add(_btnYt);
            panelSocialMedia.Controls.Add(_btnTw);
            panelSocialMedia.Controls.Add(_btnFb);
            resources.ApplyResources(panelSocialMedia, "panelSocialMedia");
            panelSocialMedia.Name = "panelSocialMedia";
            // 
            // _pageIndicator
            // 
            _pageIndicator.BackColor = Color.FromArgb(242, 243, 243);
            resources.ApplyResources(_pageIndicator, "_pageIndicator");
            _pageIndicator.Name = "_pageIndicator";
            // 
            // _fccTile
            // 
            _fccTile.BackColor = Color.FromArgb(13, 94, 164);
            resources.ApplyResources(_fccTile, "_fccTile");
            _fccTile.Name = "_fccTile";
            // 
            // StartForm
            // 
            AllowDrop = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            Controls.Add(panelSocialMedia);
            Controls.Add(_pageIndicator);
            Controls.Add(_fccTile);
            Controls.Add(_panelInfos);
            Controls.Add(stackpanel);
            Controls.Add(_btnSettings);
            Controls.Add(_pbLogo);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StartForm";
            ShowIcon = false;
            Activated += StartForm_Activated;
            Load += SelvoTorSelection_Load;
            Shown += SelvoTorSelection_Shown;
            KeyUp += SelvoTorSelection_KeyUp;
            ((ISupportInitialize)_pbLogo).EndInit();
            ((ISupportInitialize)_btnSettings).EndInit();
            _panelInfos.ResumeLayout(false);
            ((ISupportInitialize)_pbPrevInfo).EndInit();
            ((ISupportInitialize)_pbNextInfo).EndInit();
            _settingsMenu.ResumeLayout(false);
            panelSocialMedia.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
