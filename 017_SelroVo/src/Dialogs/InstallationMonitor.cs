/*
 * Runs a Windows Forms dialog that works through an ordered list of InstallAction steps and shows
 * their progress. The steps cover downloads, unpacking, copying, component and patch installation,
 * registry writes and release registration. StartActions runs one action at a time: PerformAction
 * sets _actionBusy and starts asynchronous work, a completion callback clears the flag and may set
 * _actionResult, and WaitTillActionFinished polls the flag before the next step. A non-admin run
 * executes only its own share of the list, then starts a separate admin program with the saved
 * list, reloads the shared progress log, checks databases, licence and patches, and closes.
 * Callbacks from worker threads reach the controls through Invoke.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelroVo.Admin;
using SelroVo.Controls;
using SelroVo.Enums;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Logging;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Registry;

namespace SelroVo.Dialogs
{
    public class InstallationMonitor : Form
    {
        /// <summary>
        /// SetReleaseName fills the release name and folder from the download only when
        /// ReleaseFolder is empty, so a caller can preset them. The side-installation pair stays
        /// empty when no side installation is offered, and that selects the older action set in
        /// InitActionListDefaultInstallation.
        /// </summary>
        public string ReleaseName;
        public string ReleaseNameSideInstallation;
        public string ReleaseFolder;
        public string ReleaseFolderSideInstallation;

        /// <summary>
        /// Holds the path returned by SaveActionlistForAdmin, which is later passed to the admin
        /// program as the -actionlist option. It stays empty when no action has RunAsAsdmin set.
        /// </summary>
        private string _actionFile = string.Empty;
        /// <summary>
        /// Both flags start true, so FormClosing only warns while a database or patch check is
        /// actually running. CheckAndInstallDatabases and CheckPatchInstallation set them false and
        /// later back to true.
        /// </summary>
        private bool _databasesChecked = true;
        private bool _patchesChecked = true;

        /// <summary>
        /// Set in Monitor_Load when any action has RunAsAsdmin. It decides whether StartActions
        /// launches the admin program after its own actions.
        /// </summary>
        private bool _adminActionsRequired;
        /// <summary>
        /// Outcome of the last action. DownloadCompleted and a cancelled patch installation write
        /// it, and StartActions resets it to Okay after each step.
        /// </summary>
        private ActionResult _actionResult;
        /// <summary>
        /// True while an action's asynchronous work runs. Every action path has to set it back to
        /// false, otherwise WaitTillActionFinished keeps polling and the action loop does not
        /// continue.
        /// </summary>
        private bool _actionBusy;
        /// <summary>
        /// Key of the ad currently shown; the click handler uses it to open the matching link.
        /// </summary>
        private int _pictureIndex;
        private Dictionary<int, ZenneliaAd> _images;
        private int _patchFilesCount;
        /// <summary>
        /// Error text of a failed download. It is appended to the abort message in StartActions,
        /// and PerformAction clears it at the start of each action.
        /// </summary>
        private string _lastmessage;
        /// <summary>
        /// PerformAction sets this true for every action and false again for the help-file and DC
        /// actions, so a failure in those does not stop an automatic run.
        /// </summary>
        private bool _breakAutoExecAfterError;

        /// <summary>
        /// Lets SetMessages log the InstallComponents heading only once per StartActions run;
        /// StartActions resets it.
        /// </summary>
        private bool _installingComponents;
        /// <summary>
        /// These configuration properties have private getters: the caller sets them before showing
        /// the form and only this class reads them. A null Actionlist makes Monitor_Load build the
        /// default list.
        /// </summary>
        public List<InstallAction> Actionlist
        {
            private get;
            set;
        }

        public bool IsAdmin
        {
            private get;
            set;
        }

        /// <summary>
        /// When true, Monitor_Load starts the actions at once. StartActions also forces it to true,
        /// and it is cleared only when a failed action aborts the run.
        /// </summary>
        public bool Autoexec
        {
            private get;
            set;
        }  

        public bool RunMinimized
        {
            private get;
            set;
        }

        /// <summary>
        /// When set, this is passed to GetReleaseWebFileName to pick the web name of the main
        /// release download. SpecialDestinationFile is passed for the local name and for the
        /// archive that UnpackRelease opens.
        /// </summary>
        public string SpecialDownloadFile
        {
            private get;
            set;
        }

        public string SpecialDestinationFile
        {
            private get;
            set;
        }

        /// <summary>
        /// Invoked from FormClosing in a non-admin run, and only once both the database check and
        /// the patch check have finished.
        /// </summary>
        public Release.ReleaseInstallationCompletedEventHandler ReleaseInstallationCompleted
        {
            private get;
            set;
        }

        /// <summary>
        /// Makes Monitor_Load load the saved progress log into the details box before any action
        /// runs.
        /// </summary>
        public bool ReadPreviousInstallationProgress
        {
            private get;
            set;
        }

        /// <summary>
        /// These public flags are read by InitActionListDefaultInstallation. They add the full help
        /// download and unpack pair and the DC download and install pairs.
        /// </summary>
        public bool DownloadHelpFiles
        {
            get;
            set;
        }

        public bool InstallDcSoil
        {
            get;
            set;
        }

        public bool InstallDcFoundation
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by InitActionListDefaultInstallation. PrepareComponents looks up the component to
        /// download here by InternalIndex, so the list stays empty when the caller supplies its own
        /// Actionlist.
        /// </summary>
        private List<IComponent> _zenneliaComponentList = new List<IComponent>();
        
        /// <summary>
        /// Raised by Monitor_Load after the root path and running-process checks pass, before the
        /// admin flag is worked out and before any action starts.
        /// </summary>
        public static event EventHandler InstallationStarted;

        public InstallationMonitor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order of steps matters here. The release name must be known before the default list
        /// is built, and the list must be sorted before StartActions filters it. The form closes
        /// with DialogResult.Cancel if no root path can be set. It also closes that way if other
        /// processes stay open, a check skipped when Registry.Settings.GetInternalStatus returns
        /// true.
        /// </summary>
        private void Monitor_Load(object sender, EventArgs e)
        {
            if (RunMinimized)
            {
                // The form stays loaded but invisible, so the actions still run. StartActions
                // makes it visible again after the admin program returns.
                Visible = false;
            } 

            SetExpander();
            SetImages();
            if (ReadPreviousInstallationProgress)
            {
                SetPreviousActionProgress();
            }

            SetReleaseName();
         
            Text = Properties.Resources.ZenneliaInstallationMonitor;
            if (IsAdmin)
            {
                Text += " " + Properties.Resources.AdminMode;
            }

            if (Actionlist == null)
            {
                InitActionListDefaultInstallation();
            }

            ActionListSort();

            if (!SetUserDefaults())
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.PathNotSetInstallationCancelled);
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (!Registry.Settings.GetInternalStatus() && !CheckProcess.CheckAllClosed(this))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            InstallationStarted?.Invoke(this, EventArgs.Empty);

            // In effect the flag is set whenever any action has RunAsAsdmin, in admin and
            // non-admin runs alike.
            foreach (InstallAction action in Actionlist)
            {
                if ((action.RunAsAsdmin || !IsAdmin))
                {
                    if (action.RunAsAsdmin)
                    {
                        _adminActionsRequired = true;
                    } 
                }
            }

            // The whole list is written, including actions this run will skip, so the admin
            // program can pick out its own share.
            if (_adminActionsRequired)
            {
                // Actionlist für Admin speichern
                _actionFile = Commands.SaveActionlistForAdmin(Actionlist);
            }

            // Without Autoexec the form waits for the install button, which calls StartActions.
            if (!Autoexec)
            {
                return;
            }
            
            // Autoexec beginnen
            _btnInstall.Visible = false;
            StartActions();
        }

        private void InstallationMonitor_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Leaves a preset ReleaseFolder untouched. The side-installation name is looked up from
        /// ReleaseName, so ReleaseName must already be known when ReleaseFolder was preset. The
        /// side folder is only set when a name is found.
        /// </summary>
        private void SetReleaseName()
        {
            if (string.IsNullOrEmpty(ReleaseFolder))
            {
                ReleaseName = Installation.Release.GetNextReleaseNameFromDownload();
                ReleaseFolder = Path.Combine(Directories.GetInstallationPath(), ReleaseName);
            }
            
            if (string.IsNullOrEmpty(ReleaseNameSideInstallation))
            {
                ReleaseNameSideInstallation = Installation.Release.GetSideInstallationNameFromDownload(ReleaseName);
                if (!string.IsNullOrEmpty(ReleaseNameSideInstallation))
                {
                    ReleaseFolderSideInstallation =
                        Path.Combine(Directories.GetInstallationPath(), ReleaseNameSideInstallation);
                }
            }
        }

        /// <summary>
        /// Builds three ads, using the English images and links unless the system UI is German. A
        /// WinForms timer rotates them every 8 seconds. Each tick picks an index from 0 to 2
        /// independently, so the same ad can stay for several ticks. The timer ticks on the UI
        /// thread, so the image can be set there directly.
        /// </summary>
        private void SetImages()
        {
            bool isEnglish = !SelroVo.Helper.Localization.IsGermanSystemUI();
            
            _images = new Dictionary<int, ZenneliaAd>();
            _images.Add(0, new ZenneliaAd(isEnglish ? Properties.Resources.slogan_eng : Properties.Resources.slogan, isEnglish ? "https://www.zennelia.example/en/" : "https://www.zennelia.example"));
            _images.Add(1, new ZenneliaAd(isEnglish ? Properties.Resources.campus_eng : Properties.Resources.campus, isEnglish ? "https://www.zennelia.example/en/event/" : "https://www.zennelia.example/event/"));
            _images.Add(2, new ZenneliaAd(isEnglish ? Properties.Resources.teamfrilo_eng : Properties.Resources.teamfrilo, isEnglish ? "https://www.zennelia.example/en/career/" : "https://www.zennelia.example/karriere/"));

            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Tick += (sender, args) =>
                      {
                          _pictureIndex = new Random().Next(0, _images.Count);
                          _pictureBoxZenneliaAds.Image = _images[_pictureIndex].Image;
                      };
            
            t.Interval = 8000;
            t.Start();

            // The first ad is picked at once, so the box does not wait 8 seconds for the first
            // tick.
            _pictureIndex = new Random().Next(0, _images.Count);
            _pictureBoxZenneliaAds.Image = _images[_pictureIndex].Image;
        }

        /// <summary>
        /// Returns true for admin runs and when a root path is already stored. Otherwise it shows
        /// InstallationDefaults without saving to the registry. Only an Abort result stops the
        /// installation; closing that dialog any other way continues.
        /// </summary>
        private bool SetUserDefaults()
        {
            if (IsAdmin)
            {
                return true;
            }

            string path = Functions.GetZenneliaLmDirectories("RootPath");
            if (!string.IsNullOrEmpty(path))
            {
                return true;
            }

            InstallationDefaults defDialog = new InstallationDefaults {SaveSettingsToRegistry = false};
            defDialog.ShowDialog();
            return defDialog.DialogResult != DialogResult.Abort;
        }
        
        /// <summary>
        /// A release counts as having no side installation when SetReleaseName found no
        /// side-installation name.
        /// </summary>
        private bool IsOldReleaseWithouSideInstallation()
        {
            return string.IsNullOrEmpty(ReleaseNameSideInstallation);
        }

        /// <summary>
        /// Without a side installation the list is download, unpack, copy, install components,
        /// unregister the active release and register. The optional full help files, in the admin
        /// UI's language, are inserted into the download and unpack phases. With a side
        /// installation the main release is registered and the side installation recorded first.
        /// The side release is then downloaded, unpacked, copied and registered, and the optional
        /// full help and DC actions are appended at the end.
        /// </summary>
        private void InitActionListDefaultInstallation()
        {
            Actionlist = new List<InstallAction>();

            if (IsOldReleaseWithouSideInstallation())
            {
                if (DownloadHelpFiles)
                {
                    Actionlist.AddRange(new List<InstallAction>
                                        {
                                            Release.GetInstallAction(ActionType.DownloadRelease, 0),
                                            Release.GetInstallAction(ActionType.DownloadGermanHelp, 0),
                                            Release.GetInstallAction(ActionType.DownloadEnglishHelp, 0),
                                            Helper.Localization.IsGermanAdminUI() ? Release.GetInstallAction(ActionType.DownloadGermanHelpFull, 0) : Release.GetInstallAction(ActionType.DownloadEnglishHelpFull, 0),
                                            Release.GetInstallAction(ActionType.UnpackRelease, 0),
                                            Release.GetInstallAction(ActionType.UnpackGermanHelp, 0),
                                            Release.GetInstallAction(ActionType.UnpackEnglishHelp, 0),
                                            Helper.Localization.IsGermanAdminUI() ? Release.GetInstallAction(ActionType.UnpackGermanHelpFull, 0) : Release.GetInstallAction(ActionType.UnpackEnglishHelpFull, 0),
                                            Release.GetInstallAction(ActionType.CopyRelease, 0),
                                            Release.GetInstallAction(ActionType.InstallComponents, 0),
                                            Release.GetInstallAction(ActionType.UnregisterActiveRelease, 0),
                                            Release.GetInstallAction(ActionType.RegisterRelease, 0),
                                        });
                }
                else
                {
                    Actionlist.AddRange(new List<InstallAction>
                                        {
                                            Release.GetInstallAction(ActionType.DownloadRelease, 0),
                                            Release.GetInstallAction(ActionType.DownloadGermanHelp, 0),
                                            Release.GetInstallAction(ActionType.DownloadEnglishHelp, 0),
                                            Release.GetInstallAction(ActionType.UnpackRelease, 0),
                                            Release.GetInstallAction(ActionType.UnpackGermanHelp, 0),
                                            Release.GetInstallAction(ActionType.UnpackEnglishHelp, 0),
                                            Release.GetInstallAction(ActionType.CopyRelease, 0),
                                            Release.GetInstallAction(ActionType.InstallComponents, 0),
                                            Release.GetInstallAction(ActionType.UnregisterActiveRelease, 0),
                                            Release.GetInstallAction(ActionType.RegisterRelease, 0),
                                        });
                }
            }
            else
            {
                Actionlist.AddRange(new List<InstallAction>
                                    {
                                        Release.GetInstallAction(ActionType.DownloadRelease, 0),
                                        Release.GetInstallAction(ActionType.DownloadGermanHelp, 0),
                                        Release.GetInstallAction(ActionType.DownloadEnglishHelp, 0),
                                        Release.GetInstallAction(ActionType.UnpackRelease, 0),
                                        Release.GetInstallAction(ActionType.UnpackGermanHelp, 0),
                                        Release.GetInstallAction(ActionType.UnpackEnglishHelp, 0),
                                        Release.GetInstallAction(ActionType.CopyRelease, 0),
                                        Release.GetInstallAction(ActionType.RegisterRelease, 0),
                                        Release.GetInstallAction(ActionType.AddSideInstallation, 0),
                                    });
                Actionlist.AddRange(new List<InstallAction>
                                    {
                                        Release.GetInstallAction(ActionType.DownloadReleaseSideInstallation, 0),
                                        Release.GetInstallAction(ActionType.UnpackReleaseSideInstallation, 0),
                                        Release.GetInstallAction(ActionType.CopyReleaseSideInstallation, 0),
                                        Release.GetInstallAction(ActionType.InstallComponents, 0),
                                        Release.GetInstallAction(ActionType.UnregisterActiveReleaseSideInstallation, 0),
                                        Release.GetInstallAction(ActionType.UnregisterActiveRelease, 0),
                                        Release.GetInstallAction(ActionType.RegisterReleaseSideInstallation, 0),
                                    });
                if (DownloadHelpFiles)
                {
                    Actionlist.Add(Helper.Localization.IsGermanAdminUI() ? Release.GetInstallAction(ActionType.DownloadGermanHelpFull, 0) : Release.GetInstallAction(ActionType.DownloadEnglishHelpFull, 0));
                    Actionlist.Add(Helper.Localization.IsGermanAdminUI() ? Release.GetInstallAction(ActionType.UnpackGermanHelpFull, 0) : Release.GetInstallAction(ActionType.UnpackEnglishHelpFull, 0));
                }
                
                if (InstallDcFoundation)
                {
                    Actionlist.Add(Release.GetInstallAction(ActionType.DownloadDcFoundation, 0));
                    Actionlist.Add(Release.GetInstallAction(ActionType.InstallDcFoundation, 0));
                }

                if (InstallDcSoil)
                {
                    Actionlist.Add(Release.GetInstallAction(ActionType.DownloadDcSoil, 0));
                    Actionlist.Add(Release.GetInstallAction(ActionType.InstallDcSoil, 0));
                }
            }

            // Each component whose state is not NotRequired gets a PrepareComponents action. Its
            // InternalIndex goes to GetInstallAction, and PrepareComponents later matches
            // action.SubIndex against that index.
            RuntimeComponents comp = new RuntimeComponents(ReleaseName, ReleaseFolder);
            _zenneliaComponentList = comp.GetComponentList();

            foreach (IComponent c in _zenneliaComponentList)
            {
                if (c.InstallRequired == InstallState.NotRequired)
                {
                    continue;
                }

                var action = Release.GetInstallAction(ActionType.PrepareComponents, c.InternalIndex);
                Actionlist.Add(action);
            }
        }

        /// <summary>
        /// Sorts by OrderIndex with 0 placed before every other value. For example, indexes 5, 0,
        /// 2, 0 become 0, 0, 2, 5. A null list is left as it is.
        /// </summary>
        private void ActionListSort()
        {
            if (Actionlist == null)
            {
                return;
            }
            
            Actionlist.Sort((a1, a2) =>
                            {
                                if (a1.OrderIndex == 0 && a2.OrderIndex == 0)
                                {
                                    return 0;
                                }
                                if (a1.OrderIndex == 0)
                                {
                                    return -1;
                                }

                                if (a2.OrderIndex == 0)
                                {
                                    return 1;
                                }
                                
                                return a1.OrderIndex.CompareTo(a2.OrderIndex);
                            });
        }

        /// <summary>
        /// Counts the patch files for the release; with none, the check is finished at once.
        /// Otherwise it attaches the patch event handlers. It then starts either the availability
        /// check or, with installPatches, the installation once the other programs are confirmed
        /// closed. The awaited task runs only the subscription and the start call; PatchesCompleted
        /// sets _patchesChecked and clears _actionBusy.
        /// </summary>
        private async Task CheckPatchInstallation(string releaseName, bool installPatches=false)
        {
            var patchFiles = Installation.Patches.GetPatchFiles(releaseName);
            _patchFilesCount = patchFiles.Count;
            if (_patchFilesCount == 0)
            {
                _patchesChecked = true;   
                _actionBusy = false;
                return;  
            }

            _patchesChecked = false;
            if (installPatches)
            {
                // If the other programs are not closed, the action ends as CanceledByUser and the
                // form is hidden. The patch check counts as finished, so closing is not held up.
                if (!CheckProcess.CheckAllClosedForPatchInstallation(this))
                {
                    _actionBusy = false;
                    _actionResult = ActionResult.CanceledByUser;
                    Visible = false;
                    _patchesChecked = true;
                    return;
                }

                _panelProgress.Visible = true;
                _tbCurrentAction.Text = Properties.Resources.DownloadAndInstallingPatches;
                AddDetailMessage(_tbCurrentAction.Text, true, LogMode.Info);
                Refresh();
                await Task.Factory.StartNew(() =>
                                            {
                                                Installation.Patches.OnPatchCompleted += PatchesCompleted;
                                                Installation.Patches.OnPatchProgress += PatchesProgress;
                                                Installation.Patches.ExecuteInstallationAsync(releaseName, LocalServer.IsEnabled());
                                            });
            }
            else
            {
                await Task.Factory.StartNew(() =>
                                            {
                                                Installation.Patches.OnPatchCompleted += PatchesCompleted;
                                                Installation.Patches.OnPatchProgress += PatchesProgress;
                                                Installation.Patches.PatchAvailable(releaseName);
                                            });
            }
        }

        /// <summary>
        /// Raised off the UI thread, hence Invoke. The maximum is set before the value so the value
        /// fits the range, for example Maximum 12 and then Value 5.
        /// </summary>
        private void PatchesProgress(object sender, PatchProgressEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  _tbCurrentActionDetail.Text = e.Message;
                                  pgTotalAction.Maximum = e.MaxProgress;
                                  pgTotalAction.Value = e.Progress;
                                  AddDetailMessage(_tbCurrentActionDetail.Text, false, LogMode.Info);
                              }));
        }

        /// <summary>
        /// Detaches both patch handlers and marks the check as finished. Invoke throws once the
        /// form's handle is gone, for example after closing, so the catch still clears both flags
        /// and a waiting loop can go on.
        /// </summary>
        private void PatchesCompleted(object sender, PatchCompletedEventArgs e)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                                         {
                                             Installation.Patches.OnPatchCompleted -= PatchesCompleted;
                                             Installation.Patches.OnPatchProgress -= PatchesProgress;

                                             AddDetailMessage(e.Message, false, LogMode.Info);
                                             pgTotalAction.Value = pgTotalAction.Maximum;
                                             _patchesChecked = true;
                                             _actionBusy = false;
                                         }));
            }
            catch (Exception)
            {
                _patchesChecked = true;
                _actionBusy = false;
            }
        }

        /// <summary>
        /// Runs the update check synchronously and ends the action directly, with no callback
        /// involved.
        /// </summary>
        private void UpdateCheckForRelease()
        {
            Installation.Release.UpdateAvailable(ReleaseName);
            _actionBusy = false;
        }

        /// <summary>
        /// Downloads the main release archive, or an addon archive such as a help package when
        /// addonFilename is given. DownloadProgress and DownloadCompleted report the outcome, and
        /// DownloadCompleted ends the action. The web and local names can differ when
        /// SpecialDownloadFile or SpecialDestinationFile is set.
        /// </summary>
        private void DownloadRelease(string addonFilename = null)
        {
            string web = Release.GetReleaseWebFileName(ReleaseName, addonFilename, SpecialDownloadFile);
            string local = Release.GetReleaseWebFileName(ReleaseName, addonFilename, SpecialDestinationFile);

            DownloadAsync d = new DownloadAsync(web, local);
            d.Progress += DownloadProgress;
            d.Completed += DownloadCompleted;
            d.StartDownload();
        }

        /// <summary>
        /// Uses the same name for the web file and the local file.
        /// </summary>
        private void DownloadReleaseSideInstallation()
        {
            string web = Release.GetReleaseWebFileName(ReleaseNameSideInstallation);
            DownloadAsync d = new DownloadAsync(web, web);
            d.Progress += DownloadProgress;
            d.Completed += DownloadCompleted;
            d.StartDownload();
        }
        
        /// <summary>
        /// Unpacks an archive from the installation cache into the release's cache folder. A
        /// missing archive ends the action without touching _actionResult. If the folder already
        /// holds every file listed for the archive plus both help folders, UnpackCompleted is
        /// called directly with a success result. Without unpackToRelease the destination is
        /// deleted and recreated first; help actions pass their own UnpackToRelease setting.
        /// </summary>
        private void UnpackRelease(string addonFilename = null, bool unpackToRelease=false)
        {
            string release = Release.GetReleaseWebFileName(ReleaseName, addonFilename, SpecialDestinationFile);
            
            string cachefile = Path.Combine(Directories.GetInstallationCacheFolder(), release);
            if (!File.Exists(cachefile))
            {
                _actionBusy = false;
                return;
            }

            string destinationFolder = Path.Combine(Directories.GetInstallationCacheFolder(ReleaseName));
            // The file list is cached per release name. Help archives unpacked into the same
            // release folder therefore use the same cached list.
            List<string> filelist = GetZipFilelist(ReleaseName, cachefile);

            if (CheckUnpackfolder(destinationFolder, filelist))
            {
                UnpackCompleted(this, new UnpackCompletedEventargs(true, "Verzeichnis ist bereits ausgepackt vorhanden", destinationFolder, cachefile));
                return;
            }

            if (!unpackToRelease)
            {
                Directories.DeleteDirectory(destinationFolder);
                Directories.CreateDirectory(destinationFolder);
            }
            
            SelroVo.Helper.ZipFile zip = new SelroVo.Helper.ZipFile(cachefile, unpackToRelease);
            zip.OnUnpackProgress += ReportUnpack;
            zip.OnUnpackCompleted += UnpackCompleted;
            zip.UnzipAsync(destinationFolder);
        }
        
        /// <summary>
        /// Works like UnpackRelease for the side-installation archive, with three differences. The
        /// destination is always cleared first, the zip helper is always created with true, and
        /// completion goes to UnpackSideReleaseCompleted.
        /// </summary>
        private void UnpackReleaseSideInstallation()
        {
            string release = Release.GetReleaseWebFileName(ReleaseNameSideInstallation);
            
            string cachefile = Path.Combine(Directories.GetInstallationCacheFolder(), release);
            if (!File.Exists(cachefile))
            {
                _actionBusy = false;
                return;
            }

            string destinationFolder = Path.Combine(Directories.GetInstallationCacheFolder(ReleaseNameSideInstallation));
            List<string> filelist = GetZipFilelist(ReleaseNameSideInstallation, cachefile);

            if (CheckUnpackfolder(destinationFolder, filelist))
            {
                UnpackCompleted(this, new UnpackCompletedEventargs(true, "Verzeichnis ist bereits ausgepackt vorhanden", destinationFolder, cachefile));
                return;
            }

            Directories.DeleteDirectory(destinationFolder);
            Directories.CreateDirectory(destinationFolder);

            SelroVo.Helper.ZipFile zip = new SelroVo.Helper.ZipFile(cachefile, true);
            zip.OnUnpackProgress += ReportUnpack;
            zip.OnUnpackCompleted += UnpackSideReleaseCompleted;
            zip.UnzipAsync(destinationFolder);
        }

        /// <summary>
        /// For example, release name R1 gives FileListZipFile_R1.txt in the cache path.
        /// </summary>
        private static string GetZipFileListName(string releasename)
        {
            string filename = $"FileListZipFile_{releasename}.txt";
            return Path.Combine(Directories.GetZenneliaCachePath(), filename);
        }

        /// <summary>
        /// Returns only the file names of the archive entries, without folders. On the first call
        /// for a release name it reads the archive and writes the names to the cache file. Later
        /// calls read that file, whichever archive is passed. StartActions deletes the file after
        /// the action loop.
        /// </summary>
        private static List<string> GetZipFilelist(string releasename, string source)
        {
            List<string> filelist = new List<string>();
            string zipFileList = GetZipFileListName(releasename);
            if (!File.Exists(zipFileList))
            {
                SelroVo.Helper.ZipFile zip = new SelroVo.Helper.ZipFile(source, false);
                foreach (string file in zip.GetFiles())
                {
                    filelist.Add(Path.GetFileName(file));
                }

                File.WriteAllLines(zipFileList, filelist);
            }
            else
            {
                filelist = File.ReadAllLines(zipFileList).ToList();
            }

            return filelist;
        }

        /// <summary>
        /// True only when all three hold: the folder contains at least one file, every listed name
        /// appears somewhere below it (matched by file name in any subfolder), and CheckHelpFolder
        /// passes for both DEU and ENG. For example, a list of a.dll and b.exe with only a.dll
        /// present gives false, which leads to a fresh unpack.
        /// </summary>
        private bool CheckUnpackfolder(string folder, List<string> filelist)
        {
            string[] dirs = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories);
            if (dirs.Length == 0)
            {
                return false;
            }

            foreach (string fileName in filelist)
            {
                // Suche Datei in neuem Release, vermutlich reicht das Vorhandensein vom Hauptordner 
                if (!dirs.Any(f => Path.GetFileName(f) == fileName))
                {
                    return false;
                }
            }

            return CheckHelpFolder(folder, "DEU") && CheckHelpFolder(folder, "ENG");
        }

        /// <summary>
        /// The first direct subfolder whose upper-cased path ends with checkName decides the
        /// result. It passes only if it has a subfolder ending in PDF. For example, Help_DEU
        /// containing PDF gives true, while Help_DEU without it, or no matching folder at all,
        /// gives false.
        /// </summary>
        private bool CheckHelpFolder(string folder, string checkName)
        {
            string[] releaseDirs = Directory.GetDirectories(folder);
            foreach (string dir in releaseDirs)
            {
                if (!dir.ToUpperInvariant().EndsWith(checkName))
                {
                    continue;
                }
                
                // Damit werden verkehrte Helpinhalte im Unterordner erkannt und neu ausgepackt
                if (Directory.GetDirectories(dir).Any(d2 => d2.ToUpperInvariant().EndsWith("PDF")))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// MoveFolder reports from outside the UI thread, so the message goes through Invoke.
        /// </summary>
        private void InstallFolderProgress(object sender, MoveFolderProgressEventArgs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  AddDetailMessage(e.Message, false, LogMode.Info);
                              }));
        }

        /// <summary>
        /// Copies only the help files into the release folder. The bar runs in marquee mode because
        /// MoveFolder reports text only; InstallFolderCompleted restores the bar and ends the
        /// action.
        /// </summary>
        private void CopyHelpFiles()
        {
            pgTotalAction.Style = ProgressBarStyle.Marquee;
            pgTotalAction.MarqueeAnimationSpeed = 50;
            AddDetailMessage(Properties.Resources.FolderMoved, false, LogMode.Info);
            new MoveFolder(ReleaseName,
                           ReleaseFolder,
                           InstallFolderProgress,
                           InstallFolderCompleted,
                           doNotCopyZenneliaData: false,
                           copyOnlyHelpFiles: true).DoCopy(IsAdmin);
        }

        /// <summary>
        /// Copies the whole release. In Autoexec runs doNotCopyZenneliaData is true; otherwise that
        /// data is copied as well.
        /// </summary>
        private void CopyRelease()
        {
            pgTotalAction.Style = ProgressBarStyle.Marquee;
            pgTotalAction.MarqueeAnimationSpeed = 50;
            AddDetailMessage(Properties.Resources.FolderMoved, false, LogMode.Info);
            new MoveFolder(ReleaseName,
                            ReleaseFolder,
                            InstallFolderProgress,
                            InstallFolderCompleted,
                            doNotCopyZenneliaData: Autoexec,
                            copyOnlyHelpFiles: false).DoCopy(IsAdmin);
        }

        private void CopyReleaseSideInstallation()
        {
            pgTotalAction.Style = ProgressBarStyle.Marquee;
            pgTotalAction.MarqueeAnimationSpeed = 50;
            AddDetailMessage(Properties.Resources.FolderMoved, false, LogMode.Info);
            new MoveFolder(ReleaseNameSideInstallation,
                           ReleaseFolderSideInstallation,
                           InstallFolderProgress,
                           InstallFolderCompleted,
                           Autoexec).DoCopy(IsAdmin);
        }

        /// <summary>
        /// After a side installation is deregistered, removes the currentx86 value under the
        /// Globals\Directories key in HKLM.
        /// </summary>
        private void PostDeRegisterSideRelease(PostRegisterEventargs post)
        {
            Functions.DeleteEntryLM("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories", "currentx86");
        }

        /// <summary>
        /// After the side installation is registered, points currentx86 in HKLM at its folder.
        /// </summary>
        private void PostRegisterSideRelease(PostRegisterEventargs post)
        {
            Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories",
                                  "currentx86",
                                  Microsoft.Win32.RegistryHive.LocalMachine,
                                  ReleaseFolderSideInstallation);
        }

        /// <summary>
        /// Runs after the main registration, on the UI thread through Invoke. It activates the
        /// release and runs the NGEN step. It then calls the adaptation step with /registerDone and
        /// /sendreleaseinformation for the registered folder, writes the licence file and applies
        /// access rights to all files. Because everything runs inside Invoke, the UI is blocked
        /// until it finishes.
        /// </summary>
        private void PostRegister(PostRegisterEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  AddDetailMessage(Properties.Resources.Postregistration, true, LogMode.Info);
                                  RegisterRelease r = e.Register;

                                  r.ActivateRelease("");

                                  AddDetailMessage(Properties.Resources.Ngen, false, LogMode.Info);
                                  Release.NGEN_Opimization();
                                  Release.InstallationAdaptation("/registerDone", r.ReleaseFolder);
                                  Release.InstallationAdaptation("/sendreleaseinformation", r.ReleaseFolder);
                                  AddDetailMessage(Properties.Resources.Bautext, false, LogMode.Info);
                                  Bautext.WriteLicenceFileToProgramDir();

                                  AccessRights.ApplyToAllZenneliaFiles();
                              }));
        }

        /// <summary>
        /// Runs before the main registration. It calls the adaptation step with /registerStart,
        /// sets access rights on the release folder and then applies the pending HKLM values. The
        /// side-installation variant below only sets the access rights.
        /// </summary>
        private void PreRegister(PreRegisterEventargs e)
        {
            Release.InstallationAdaptation("/registerStart", e.Register.ReleaseFolder);
            // Zugriffsrechte setzen
            Default.Info("SetAccessRightsToFolderAndFiles " + e.Register.ReleaseFolder);
            Directories.SetAccessRightsToFolderAndFiles(e.Register.ReleaseFolder);
            SetHKLMValuesByDefault();
        }

        private void PreRegisterSideRelease(PreRegisterEventargs e)
        {
            Default.Info("SetAccessRightsToFolderAndFiles " + e.Register.ReleaseFolder);
            Directories.SetAccessRightsToFolderAndFiles(e.Register.ReleaseFolder);
        }

        /// <summary>
        /// Applies a pending file of registry values, one per line as path;name;value. For example,
        /// A\B;Name;1 sets Name to 1 under A\B in HKLM. Lines without exactly three fields are
        /// skipped, and a failed write shows a message but the loop goes on. The file is deleted
        /// afterwards, so each value is applied once; if the file is absent nothing happens.
        /// </summary>
        private static void SetHKLMValuesByDefault()
        {
            string filename = Commands.GetFileNameHklmValues(false);
            if (!File.Exists(filename))
            {
                return;
            }

            string[] lines = File.ReadAllLines(Commands.GetFileNameHklmValues(false));
            foreach (string line in lines)
            {
                string[] values = line.Split(';');
                if (values.Length != 3)
                {
                    continue;
                }

                if (!Functions.SetRegValue(values[0], values[1], Microsoft.Win32.RegistryHive.LocalMachine, values[2]))
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.ErrorWritringRegValue, values[1]));
                }
            }

            Files.DeleteFile(filename);
        }

        /// <summary>
        /// Deregisters the currently installed release with RegOption false and no pre or post
        /// steps. With no installed release or a missing folder, the action ends at once through
        /// RegisterCompleted. Otherwise RegisterCompleted is the completion callback.
        /// </summary>
        private void UnRegisterActiveRelease()
        {
            string releaseName = Release.GetInstalledReleaseName();
            if (string.IsNullOrEmpty(releaseName))
            {
                RegisterCompleted();
                return;
            }

            Default.Info("UnRegisterActiveRelease " + releaseName);

            string releaseFolder = Directories.GetInstalledReleaseFolder();
            if (!Directory.Exists(releaseFolder))
            {
                RegisterCompleted();
                return;
            }

            RegisterRelease register = new RegisterRelease(releaseName,
                                                           releaseFolder,
                                                           RegisterProgress,
                                                           RegisterCompleted,
                                                           null,
                                                           null,
                                                           Autoexec) {RegOption = false};

            RegisterProgress(this, new RegisterProgressEventargs(0, "Start der De-Registrierung"));
            register.DoRegister(IsAdmin);
        }

        /// <summary>
        /// Deregisters each existing side-installation folder of the installed release in turn,
        /// using DoRegister(IsAdmin, true) and no completion callback. It then ends the action once
        /// with RegisterCompleted. When none are active, currentx86 is removed directly, and
        /// missing folders are skipped.
        /// </summary>
        private void UnregisterActiveReleaseSideInstallation()
        {
            string releaseName = Release.GetInstalledReleaseName();

            if (string.IsNullOrEmpty(releaseName))
            {
                RegisterCompleted();
                return;
            }

            if (!Zennelia.SideInstallation.GetSideInstallationsForReleaseName(releaseName, out var activeSideInstallations) || (activeSideInstallations.Count() == 0))
            {
                Default.Info($"No active sideinstallations found");
                Functions.DeleteEntryLM("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories", "currentx86");
            }

            foreach (var sideInstallation in activeSideInstallations)
            {
                var folder = Path.Combine(Zennelia.Environment.InstallPath, sideInstallation);
                if (!Directory.Exists(folder))
                {
                    continue;
                }

                Default.Info("UnregisterActiveReleaseSideInstallation " + sideInstallation);

                RegisterRelease register = new RegisterRelease(sideInstallation,
                                                               folder,
                                                               RegisterProgress,
                                                               null,
                                                               PostDeRegisterSideRelease,
                                                               null,
                                                               Autoexec) { RegOption = false };

                RegisterProgress(this, new RegisterProgressEventargs(0, "Start der De-Registrierung"));
                register.DoRegister(IsAdmin, true);
            }

            RegisterCompleted();
        }

        /// <summary>
        /// Registers the side installation with the main release's PreRegister and PostRegister
        /// steps and without the extra DoRegister argument, just as RegisterRelease registers the
        /// main release. Without a side-installation name the action simply ends.
        /// </summary>
        private void ActivateSideReleaseAsRelease()
        {
            if (string.IsNullOrEmpty(ReleaseNameSideInstallation))
            {
                Default.Info($"No  sideinstallation found");
                RegisterCompleted();
                return;
            }

            Default.Info("RegisterReleaseSideInstallation " + ReleaseNameSideInstallation);

            AddDetailMessage(Properties.Resources.RegisterRelease, true, LogMode.Info);

            RegisterRelease register = new RegisterRelease(ReleaseNameSideInstallation,
                                                           ReleaseFolderSideInstallation,
                                                           RegisterProgress,
                                                           RegisterCompleted,
                                                           PostRegister,
                                                           PreRegister,
                                                           Autoexec);

            RegisterProgress(this, new RegisterProgressEventargs(0, "Start der Registrierung"));
            register.DoRegister(IsAdmin);
        }

        /// <summary>
        /// Registers the main release. PreRegister and PostRegister run around the registration,
        /// and RegisterCompleted ends the action.
        /// </summary>
        private void RegisterRelease()
        {
            Default.Info("RegisterRelease " + ReleaseName);

            AddDetailMessage(Properties.Resources.RegisterRelease, true, LogMode.Info);

            RegisterRelease register = new RegisterRelease(ReleaseName,
                                                           ReleaseFolder,
                                                           RegisterProgress,
                                                           RegisterCompleted,
                                                           PostRegister,
                                                           PreRegister,
                                                           Autoexec);

            RegisterProgress(this, new RegisterProgressEventargs(0, "Start der Registrierung"));
            register.DoRegister(IsAdmin);
        }

        /// <summary>
        /// Uses the side-only pre and post steps, which set access rights and currentx86. It passes
        /// true as DoRegister's second argument, as the side deregistration does.
        /// </summary>
        private void RegisterReleaseSideInstallation()
        {
            if (string.IsNullOrEmpty(ReleaseNameSideInstallation))
            {
                Default.Info($"No  sideinstallation found");
                RegisterCompleted();
                return;
            }

            Default.Info("RegisterReleaseSideInstallation " + ReleaseNameSideInstallation);

            AddDetailMessage(Properties.Resources.RegisterRelease, true, LogMode.Info);

            RegisterRelease register = new RegisterRelease(ReleaseNameSideInstallation,
                                                           ReleaseFolderSideInstallation,
                                                           RegisterProgress,
                                                           RegisterCompleted,
                                                           PostRegisterSideRelease,
                                                           PreRegisterSideRelease,
                                                           Autoexec);

            RegisterProgress(this, new RegisterProgressEventargs(0, "Start der Registrierung"));
            register.DoRegister(IsAdmin, true);
        }

        /// <summary>
        /// Carries progress from the reinstallation worker to OnZenneliaBaseReinstallationProgress.
        /// ReinstallZenneliaBase subscribes at its start and unsubscribes in its continuation.
        /// </summary>
        private event EventHandler<ActionProgressEventArgs> ZenneliaBaseReinstallationProgress;

        /// <summary>
        /// Sets or removes the Logging value under the Windows Installer policy key in HKLM. When
        /// enabling, a missing Installer key is created under the Windows policy key and then
        /// opened again. The null-conditional calls turn a step into a no-op when a key cannot be
        /// opened.
        /// </summary>
        private void SetLogging(bool enabled)
        {
            const string subKeyPath = @"SOFTWARE\Policies\Microsoft\Windows\Installer";

            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyPath, writable: true);
            if (enabled)
            {
                if (key == null)
                {
                    var parentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows", writable: true);
                    parentKey?.CreateSubKey("Installer");
                }

                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyPath, writable: true);
                key?.SetValue("Logging", "voicewarmupx");
            }
            else
            {
                key?.DeleteValue("Logging");
            }
        }

        /// <summary>
        /// On a worker task, this enables installer logging and makes sure the MSI is in the cache,
        /// downloading it if needed. It then runs msiexec quietly with the runas verb, first to
        /// uninstall and then to install again, waiting for each run and reporting through the
        /// private event. A failed download logs an error and ends the task early. The continuation
        /// runs either way: on the UI thread it restores the bar, detaches the handler and ends the
        /// action.
        /// </summary>
        private void ReinstallZenneliaBase()
        {
            pgTotalAction.Style = ProgressBarStyle.Marquee;
            pgTotalAction.MarqueeAnimationSpeed = 50;

            ZenneliaBaseReinstallationProgress += OnZenneliaBaseReinstallationProgress;

            Task.Factory.StartNew(() =>
            {
                // Logging aktivieren
                SetLogging(true);
                string zipFile = Path.Combine(Directories.GetZenneliaCachePath(), "ZenneliaBase_2022.msi");
                if (!File.Exists(zipFile))
                {
                    DownloadFunctions.FileDownload(Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None, false), 
                                                                                                    "ZenneliaAddon", "ZenneliaBase_2022.msi"), zipFile, true);
                    if (!File.Exists(zipFile))
                    {
                        Default.Error("Couldn't download ZenneliaBase");
                        return;
                    }
                }

                ZenneliaBaseReinstallationProgress?.Invoke(this, new ActionProgressEventArgs(Properties.Resources.UninstallStarted));
                Process process = new Process
                                  {
                                          StartInfo =
                                          {
                                                  Verb = "runas",
                                                  FileName = "msiexec.exe",
                                                  Arguments = "/q /x \"" + zipFile + "\""
                                              }
                                      };
                process.Start();
                process.WaitForExit();
                ZenneliaBaseReinstallationProgress?.Invoke(this, new ActionProgressEventArgs(Properties.Resources.UninstallCompleted));

                ZenneliaBaseReinstallationProgress?.Invoke(this, new ActionProgressEventArgs(Properties.Resources.InstallationStarted));

                // The same Process object is reused; only the msiexec arguments change, from /x
                // (remove) to /I (install).
                process.StartInfo.Verb = "runas";
                process.StartInfo.Arguments = "/q /I \"" + zipFile + "\"";
                process.Start();
                process.WaitForExit();
                ZenneliaBaseReinstallationProgress?.Invoke(this, new ActionProgressEventArgs(Properties.Resources.InstallationCompleted));

                // Logging deaktivieren
                SetLogging(false);
            }).ContinueWith(c =>
            {
                Invoke(new Action(() =>
                              {
                                  pgTotalAction.Style = ProgressBarStyle.Blocks;
                                  pgTotalAction.MarqueeAnimationSpeed = 0;
                                  ZenneliaBaseReinstallationProgress -= OnZenneliaBaseReinstallationProgress;
                                  _actionBusy = false;
                              }));
            });
        }

        private void OnZenneliaBaseReinstallationProgress(object sender, ActionProgressEventArgs e)
        {
            _tbCurrentActionDetail.Text = e.Message;
            AddDetailMessage(_tbCurrentActionDetail.Text, false, LogMode.Info);
        }

        /// <summary>
        /// Finds the component with the given internal index and downloads its install object from
        /// the addon folder on the download server into the cache path. DownloadCompleted ends the
        /// action. Only the first match is used.
        /// </summary>
        private void PrepareComponents(List<IComponent> comps, int componentIndex)
        {
            foreach (IComponent comp in comps)
            {
                if (comp.InternalIndex != componentIndex)
                {
                    continue;
                }

                string addon = Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None, false), "ZenneliaAddon");
                string uri = Common.WebAddressCombine(addon, comp.InstallObject);
                string cachefile = Path.Combine(Directories.GetZenneliaCachePath(), comp.InstallObject);

                DownloadAsync d = new DownloadAsync(uri);
                d.Progress += DownloadProgress;
                d.Completed += DownloadCompleted;
                d.StartDownload(uri, cachefile);
                _tbCurrentAction.Text = Properties.Resources.Download + comp.Name;
                AddDetailMessage(_tbCurrentAction.Text, false, LogMode.Info);
                return;
            }
        }

        /// <summary>
        /// Creates a new RuntimeComponents for the release on a worker task and runs its
        /// installation. The bar stays in marquee mode until InstallComponentsCompleted restores it
        /// and ends the action.
        /// </summary>
        private void InstallComponents()
        {
            pgTotalAction.Style = ProgressBarStyle.Marquee;
            pgTotalAction.MarqueeAnimationSpeed = 50;

            Task.Factory.StartNew(() =>
            {
                RuntimeComponents comp = new RuntimeComponents(ReleaseName, ReleaseFolder);
                comp.CheckInstallProgress += InstallComponentsProgress;
                comp.CheckInstallCompleted += InstallComponentsCompleted;
                comp.DoInstallation(IsAdmin, Autoexec);
            });
        }

        private void InstallComponentsProgress(object sender, ComponentCheckProgressEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  _tbCurrentAction.Text = Properties.Resources.Install_Imperative + e.ProgressMessage;
                                  AddDetailMessage(_tbCurrentAction.Text, false, LogMode.Info);
                              }));
        }

        private void InstallComponentsCompleted(object sender, ComponentCheckCompletedEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  pgTotalAction.Style = ProgressBarStyle.Blocks;
                                  pgTotalAction.MarqueeAnimationSpeed = 0;
                                  _tbCurrentAction.Text = e.CompletedMessage;
                                  AddDetailMessage(_tbCurrentAction.Text, false, LogMode.Info);
                                  AddDetailMessage(e.CompletedMessage, false, LogMode.Info);
                                  _actionBusy = false;
                              }));
        }

        /// <summary>
        /// Completion callback for all three copy methods; on the UI thread it restores the bar and
        /// ends the action.
        /// </summary>
        private void InstallFolderCompleted()
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  pgTotalAction.Style = ProgressBarStyle.Blocks;
                                  pgTotalAction.MarqueeAnimationSpeed = 0;
                                  _actionBusy = false;
                              }));
        }

        /// <summary>
        /// The maximum is fixed at 100 because the unzip progress arrives as a percentage.
        /// </summary>
        private void ReportUnpack(object sender, UnpackProgressEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  _tbCurrentActionDetail.Text = e.FileName;
                                  pgTotalAction.Maximum = 100;
                                  pgTotalAction.Value = e.Percent;
                                  AddDetailMessage(e.FileName, false, LogMode.Info);
                              }));
        }

        /// <summary>
        /// Also called directly when the unpacked folder was already complete. On success it writes
        /// CRC values for the archive under ReleaseName, including for help packages.
        /// </summary>
        private void UnpackCompleted(object sender, UnpackCompletedEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  AddDetailMessage(e.Message, false, LogMode.Info);
                                  _actionBusy = false;
                                  if (e.Successful)
                                  {
                                      SelroVo.Integrity.Checker checker = new SelroVo.Integrity.Checker(ReleaseName);
                                      checker.WriteCrcValuesByFile(e.ZipFile);
                                  }
                              }));
        }

        /// <summary>
        /// Writes CRC values for the side installation whatever the Successful flag says.
        /// </summary>
        private void UnpackSideReleaseCompleted(object sender, UnpackCompletedEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  AddDetailMessage(e.Message, false, LogMode.Info);
                                  _actionBusy = false;
                                  SelroVo.Integrity.Checker checker = new SelroVo.Integrity.Checker(ReleaseNameSideInstallation);
                                  checker.WriteCrcValuesByFile(e.ZipFile);
                              }));
        }

        /// <summary>
        /// Sets _actionResult for download actions. Starting from Okay, a zero-byte file is deleted
        /// and a missing file counts as DownloadFailed. A non-Okay result deletes the file and
        /// becomes DownloadFailed, unless it is negative, in which case it is kept as it is. The
        /// error text is stored for the abort message. Exceptions from Invoke, for example after
        /// the form is gone, are ignored.
        /// </summary>
        private void DownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                                  {
                                      _actionResult = ActionResult.Okay;

                                      if (File.Exists(e.Filename) && new FileInfo(e.Filename).Length == 0)
                                      {
                                          File.Delete(e.Filename);
                                      }
                                      
                                      if (!File.Exists(e.Filename))
                                      {
                                          _actionResult = ActionResult.DownloadFailed;
                                      }

                                      if (e.Result != ActionResult.Okay)
                                      {
                                          Files.DeleteFile(e.Filename);
                                          _actionResult = ActionResult.DownloadFailed;
                                          if (e.Result < 0)
                                          {
                                              _actionResult = e.Result;
                                          }

                                          _lastmessage = e.Message;
                                      }

                                      _actionBusy = false;
                                  }));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Ignores reports above 100 percent and those sent before 10 bytes have arrived. Otherwise
        /// the bar, with a maximum of 100, shows the percentage.
        /// </summary>
        private void DownloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                                  {
                                      if (e.ProgressPercentage > 100)
                                      {
                                          return;
                                      }

                                      if (e.BytesReceived < 10)
                                      {
                                          return;
                                      }
                                      
                                      pgTotalAction.Maximum = 100;  // für MarqueeBar benötigt
                                      pgTotalAction.Value = e.ProgressPercentage;
                                  }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The register methods also call this directly with 0 percent to show their start message.
        /// </summary>
        private void RegisterProgress(object sender, RegisterProgressEventargs e)
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  AddDetailMessage(e.FileName, false, LogMode.Info);
                                  _tbCurrentActionDetail.Text = e.FileName;
                                  pgTotalAction.Maximum = 100;   // für MarqueeBar benötigt
                                  pgTotalAction.Value = e.Percent;
                              }));
        }

        /// <summary>
        /// Completion callback for registration and deregistration. It also ends those actions
        /// early when there is nothing to register.
        /// </summary>
        private void RegisterCompleted()
        {
            Invoke(new MethodInvoker(() =>
                              {
                                  AddDetailMessage(Properties.Resources.RegistrationClosed, false, LogMode.Info);
                                  _actionBusy = false;
                              }));
        }

        /// <summary>
        /// Starts one action and returns at once; the action ends when its callback clears
        /// _actionBusy. In Autoexec mode it skips actions whose RunAsAsdmin does not match this
        /// run's rights, and actions with OrderIndex above 100. Undefined action types and types
        /// without a case end immediately.
        /// </summary>
        private void PerformAction(InstallAction action)
        {
            _actionBusy = true;

            if (Autoexec)
            {
                // jetziger Durchlauf ist ohne (noetige) Admin-Rechte --> kein Ausfuehrung
                if ((action.RunAsAsdmin && !IsAdmin) || (!action.RunAsAsdmin && IsAdmin) || action.OrderIndex > 100)
                {
                    _actionBusy = false;
                    return;
                }
            }

            // Any failure stops an automatic run, except in the help-file and DC cases below,
            // which reset this flag.
            _breakAutoExecAfterError = true;
            _lastmessage = string.Empty;

            if (!Enum.IsDefined(typeof(ActionType), action.ActionType))
            {
                _actionBusy = false;
                return;
            }

            ActionType type = action.ActionType;
                
            Default.Info(type.ToString());
           
            // With a removable disk or a local server, the standard help actions use the full DEU
            // and ENG packages; otherwise they use the -PDD variants.
            bool removeAble = Common.GetRemovableDiskStatus() || LocalServer.IsEnabled();
            switch (type)
            {
                case ActionType.PatchCheck:
                {
                    // Not awaited; the patch events clear _actionBusy later.
                    CheckPatchInstallation(ReleaseName);
                    return;
                }

                case ActionType.PatchInstallation:
                {
                    CheckPatchInstallation(ReleaseName, true);
                    return;
                }

                case ActionType.CheckRelease:
                {
                    UpdateCheckForRelease();
                    return;
                }

                case ActionType.DownloadRelease:
                {
                    DownloadRelease();
                    return;
                }

                case ActionType.DownloadDcFoundation:
                {
                    DowloadDcSetup(ActionType.DownloadDcFoundation);
                    return;
                }

                case ActionType.DownloadDcSoil:
                {
                    DowloadDcSetup(ActionType.DownloadDcSoil);
                    return;
                }

                case ActionType.DownloadReleaseSideInstallation:
                {
                    DownloadReleaseSideInstallation();
                    return;
                }

                case ActionType.DownloadGermanHelp:
                {
                    _breakAutoExecAfterError = false;
                    if (removeAble) // Datenträger --> ausführliche Hilfedatein
                    {
                        DownloadRelease("DEU");
                    }
                    else
                    {
                        DownloadRelease("DEU-PDD");
                    }

                    return;
                }

                case ActionType.DownloadEnglishHelp:
                {
                    _breakAutoExecAfterError = false;
                    if (removeAble) // Datenträger --> ausführliche Hilfedatein
                    {
                        DownloadRelease("ENG");
                    }
                    else
                    {
                        DownloadRelease("ENG-PDD");
                    }

                    return;
                }

                case ActionType.DownloadGermanHelpFull:
                {
                    _breakAutoExecAfterError = false;
                    DownloadRelease("DEU");
                    return;
                }

                case ActionType.DownloadEnglishHelpFull:
                {
                    _breakAutoExecAfterError = false;
                    DownloadRelease("ENG");
                    return;
                }

                case ActionType.UnpackRelease:
                {
                    UnpackRelease(null, false);
                    return;
                }

                case ActionType.UnpackReleaseSideInstallation:
                {
                    UnpackReleaseSideInstallation();
                    return;
                }

                case ActionType.UnpackGermanHelp:
                {
                    _breakAutoExecAfterError = false;
                    if (removeAble) // Datenträger --> ausführliche Hilfedatein
                    {
                        UnpackRelease("DEU", action.UnpackToRelease);
                    }
                    else
                    {
                        UnpackRelease("DEU-PDD", action.UnpackToRelease);
                    }

                    return;
                }

                case ActionType.UnpackEnglishHelp:
                {
                    _breakAutoExecAfterError = false;
                    if (removeAble) // Datenträger --> ausführliche Hilfedatein
                    {
                        UnpackRelease("ENG", action.UnpackToRelease);
                    }
                    else
                    {
                        UnpackRelease("ENG-PDD", action.UnpackToRelease);
                    }

                    return;
                }

                case ActionType.UnpackGermanHelpFull:
                {
                    _breakAutoExecAfterError = false;
                    UnpackRelease("DEU", action.UnpackToRelease);
                    return;
                }

                case ActionType.UnpackEnglishHelpFull:
                {
                    _breakAutoExecAfterError = false;
                    UnpackRelease("ENG", action.UnpackToRelease);
                    return;
                }

                case ActionType.CopyRelease:
                {
                    CopyRelease();
                    return;
                }

                case ActionType.CopyReleaseSideInstallation:
                {
                    CopyReleaseSideInstallation();
                    return;
                }

                case ActionType.UnregisterActiveRelease:
                {
                    UnRegisterActiveRelease();
                    return;
                }

                case ActionType.RegisterRelease:
                {
                    RegisterRelease();
                    return;
                }

                case ActionType.UnregisterActiveReleaseSideInstallation:
                {
                    UnregisterActiveReleaseSideInstallation();
                    return;
                }

                case ActionType.RegisterReleaseSideInstallation:
                {
                    RegisterReleaseSideInstallation();
                    return;
                }

                case ActionType.ReinstallZenneliaBase:
                {
                    ReinstallZenneliaBase();
                    return;
                }

                case ActionType.PrepareComponents:
                {
                    // action.SubIndex selects the component by InternalIndex from the list built
                    // together with the default action list.
                    PrepareComponents(_zenneliaComponentList, action.SubIndex);
                    return;
                }

                case ActionType.InstallComponents:
                {
                    InstallComponents();
                    return;
                }

                case ActionType.InstallDcFoundation:
                {
                    _breakAutoExecAfterError = false;
                    InstallDcSetup(ActionType.InstallDcFoundation);
                    return;
                }

                case ActionType.InstallDcSoil:
                {
                    _breakAutoExecAfterError = false;
                    InstallDcSetup(ActionType.InstallDcSoil);
                    return;
                }

                case ActionType.CheckDatabases:
                {
                    CheckAndInstallDatabases();
                    return;
                }

                case ActionType.SetHklm:
                {
                    SetHklm(action);
                    return;
                }

                case ActionType.ClearReleaseCacheFolder:
                {
                    ClearReleaseCacheFolder();
                    return;
                }

                case ActionType.CopyHelpFiles:
                {
                    CopyHelpFiles();
                    return;
                }

                case ActionType.AddBetaSideInstallation:
                {
                    AddBetaSideInstallation();
                    return;
                }

                case ActionType.AddSideInstallation:
                {
                    AddSideInstallation();
                    return;
                }

                case ActionType.ActivateSideReleaseAsRelease:
                {
                    ActivateSideReleaseAsRelease();
                    return;
                }

                default:
                {
                    _actionBusy = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Downloads the DC setup MSI for the chosen type into the cache path. The server folder is
        /// the release name without -x86; for example, Rel-x86 gives the folder Rel.
        /// </summary>
        private void DowloadDcSetup(ActionType type)
        {
            string filename = type == ActionType.DownloadDcFoundation ? "DC-Grundbaustatik.msi" : "DC-Bodenmechanik.msi";
            string dcReleaseUrl = Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None, false),
                                                           ReleaseName.Replace("-x86", ""));

            string dcSetupUrl = Common.WebAddressCombine(dcReleaseUrl, filename);
            string cachefile = Path.Combine(Directories.GetZenneliaCachePath(), filename);

            DownloadAsync d = new DownloadAsync(dcSetupUrl);
            d.Progress += DownloadProgress;
            d.Completed += DownloadCompleted;
            d.StartDownload(dcSetupUrl, cachefile);
        }

        /// <summary>
        /// Runs the DC installation on a worker task. The continuation runs whether it succeeded or
        /// not: it reports a failure by message box and log, then ends the action. A failure does
        /// not change _actionResult, and since PerformAction cleared _breakAutoExecAfterError, it
        /// does not abort the run.
        /// </summary>
        private void InstallDcSetup(ActionType type)
        {
            bool success = false;
            Task.Factory.StartNew(() =>
            {
                success = UpdateFunctions.InstallDC(type);
            }).ContinueWith(c =>
            {
                if (!success)
                {
                    AddDetailMessage(Properties.Resources.InstallationMonitor_InstallDcSetup_Installation_von_DC_fehlgeschlagen,
                                     true, LogMode.Error);
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.InstallationMonitor_InstallDcSetup_Installation_von_DC_fehlgeschlagen);
                    Default.Error($"Installation {type} failed");
                }

                _actionBusy = false;
            });
        }

        /// <summary>
        /// Records the side installation for the main release synchronously; the beta variant below
        /// makes the same call.
        /// </summary>
        private void AddSideInstallation()
        {
            Zennelia.SideInstallation.AddSideInstallation(ReleaseName, ReleaseNameSideInstallation);
            _actionBusy = false;
        }
        
        private void AddBetaSideInstallation()
        {
            Zennelia.SideInstallation.AddSideInstallation(ReleaseName, ReleaseNameSideInstallation);
            _actionBusy = false;
        }

        /// <summary>
        /// Deletes the release's folder in the download cache. Errors are logged, and the action
        /// ends either way.
        /// </summary>
        private void ClearReleaseCacheFolder()
        {
            try
            {
                string cachefile = Path.Combine(Directories.GetInstallationCacheDownloadFolder(), ReleaseName);
                if (Directory.Exists(cachefile))
                {
                    Directory.Delete(cachefile, true);
                }
            }
            catch (Exception e1)
            {
                Default.Error(e1);
            }
            _actionBusy = false;
        }

        /// <summary>
        /// Reads the registry write from the action's description as path%name%value; for example,
        /// A\B%Name%1 sets Name to 1 under A\B in HKLM. A description that does not split into
        /// exactly three parts is skipped.
        /// </summary>
        private void SetHklm(InstallAction action)
        {
            string[] registryItems = action.Description.Split('%');
            if (registryItems.Length != 3)
            {
                _actionBusy = false;
                return;
            }

            string path = registryItems[0];
            string subkey = registryItems[1];
            string value = registryItems[2];

            Functions.SetRegValue(path, subkey, Microsoft.Win32.RegistryHive.LocalMachine, value);
            _actionBusy = false;
        }

        /// <summary>
        /// Runs the actions that match this run's rights one after another. Each is started by
        /// PerformAction and awaited by polling _actionBusy on a pool thread, so the UI stays
        /// responsive. As an async void method it hands control back to Monitor_Load or the click
        /// handler at its first await.
        /// </summary>
        private async void StartActions()
        {
            _installingComponents = false;
            // Keeps only the actions whose RunAsAsdmin matches IsAdmin; the rest belong to the
            // other run.
            List<InstallAction> actionList = Actionlist.Where(c => c.RunAsAsdmin == IsAdmin).ToList();

            // Forcing Autoexec turns on the skip rules in PerformAction, and a later failure then
            // aborts the run.
            Autoexec = true;
            for (int actionIndex = 0; actionIndex < actionList.Count; actionIndex++)
            {
                InstallAction action = actionList[actionIndex];

                SetMessages(action);
                PerformAction(action);
                await Task.Run(() => WaitTillActionFinished());

                _tbCurrentAction.Text = string.Empty;

                // A failure is passed over when the result is Okay or when the action cleared
                // _breakAutoExecAfterError.
                if ((_actionResult == ActionResult.Okay) || !_breakAutoExecAfterError)
                {
                } 
                else
                {

                    if ((_actionResult == ActionResult.DownloadFailedRetry) &&
                        (System.Windows.Forms.MessageBox.Show(this, Properties.Resources.DownloadWithErrorsAskForRetry,
                                  Properties.Resources.Acknowledge, MessageBoxButtons.OKCancel) == DialogResult.OK))
                    {
                        // Setting -1 restarts the list: the loop's increment brings the index back
                        // to the first action.
                        actionIndex = -1;
                        continue;
                    }
                    else if (Autoexec)
                    {
                        // Aborts the run by showing the error with the last download message and
                        // closing with DialogResult.Abort.
                        Autoexec = false;
                        string message = Properties.Resources.ErrorsDuringDownloadOrUnpackInstallationCancelled;
                        if (!string.IsNullOrEmpty(_lastmessage))
                        {
                            message += Environment.NewLine + _lastmessage;
                        }

                        System.Windows.Forms.MessageBox.Show(this, message);
                        DialogResult = DialogResult.Abort;
                        Close();
                        return;
                    }
                }

                // Reset so the next action starts from Okay.
                _actionResult = ActionResult.Okay;
            }

            // A non-admin run overwrites the progress file and an admin run appends to it, so the
            // file ends up holding both logs.
            SaveActionsProgressToFile(IsAdmin);

            // Filelistostream löschen wenn vorhanden
            Files.DeleteFile(GetZipFileListName(ReleaseName));

            // keine Reaktion auf Fehler im Rest der Aktionsliste im Autoexecmodus
            if (!Autoexec)
            {
                return;
            }

            // Admin runs, and runs with no admin actions, end here by closing the form.
            if (!_adminActionsRequired || IsAdmin)
            {
                Close();
                return;
            }

            // The saved list path is quoted so the admin program receives it as one argument, even
            // when it contains spaces.
            string options = "-actionlist \"" + _actionFile + "\"";

            // Admin-Monitor und Updatemonitor "verstecken"
            Visible = false;

            bool execute = false;
            bool successful = false;
            AdminCommandResult adminResult;
            // Repeats while the admin program reports NotExecuted, for example when the elevation
            // prompt was declined and the user chose Retry. Choosing Cancel turns the result into
            // Canceled and ends the loop.
            do
            {
                // Admin-Kommandos werden ausgeführt
                adminResult = Commands.StartAdminProgram(ReleaseName, ReleaseFolder, options, ReleaseNameSideInstallation, ReleaseFolderSideInstallation, true);
                switch (adminResult)
                {
                        // Liste wurde noch nicht abgearbeitet (z.B.: wenn UAC-Abfrage abgebrochen wurde)
                    case AdminCommandResult.NotExecuted:
                        AddDetailMessage(Properties.Resources.AdminCancelled, true, LogMode.Error);
                        if (System.Windows.Forms.MessageBox.Show(this, Properties.Resources.UACRequestNotConfirmedRepeat, Properties.Resources.Acknowledge, MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
                        {
                            adminResult = AdminCommandResult.Canceled;
                        }

                        break;

                        // admin-exe beinhaltete Fehler
                    case AdminCommandResult.Unsuccessful:
                        // Unsuccessful still runs the follow-up steps but ends with the error
                        // status; only Successful leads to the automatic close.
                        Default.Warning("Admin commands did not executed successfully.");
                        execute = true;
                        break;

                        // admin-exe shließend gut aus
                    case AdminCommandResult.Successful:
                        Default.Warning("Admin commands successfully executed.");
                        execute = true;
                        successful = true;
                        break;

                        // admin-exe nicht gefunden
                    case AdminCommandResult.AdminProgramNotFound:
                        // A missing admin program leaves execute false, so the run ends with the
                        // error status below.
                        Default.Error("Admin executable not found.");
                        break;

                    default:
                        break;
                    }
                }
                while (adminResult == AdminCommandResult.NotExecuted);

                Visible = true;
                Release.SetReleaseActivated(false);
                Refresh();

                // Without execute (cancelled, missing program or any other result), the dialog
                // shows the error state and stays open.
                if (!execute)
                {
                    // Fehler vom Admin
                    if (adminResult == AdminCommandResult.NotExecuted)
                    {
                        AddDetailMessage(Properties.Resources.AdminCancelled, true, LogMode.Error);
                    }

                 
                    SetDialogCloseStatus(false);
                    
                    return;
                }

                // Reloads the shared progress file so the log also shows what the admin run did.
                // Then this run checks the databases, the licence and the patches.
                SetPreviousActionProgress();
                await CheckAndInstallDatabases();

                // check/install demolicence
                if (!LicenseFunctions.ZenneliaSystemLicenseExists())
                {
                    LicenseFunctions.CreateAndInstallDemoLicence();
                }

                // check and install Patches
                await CheckPatchInstallation(ReleaseName, installPatches: true);
                
                // RegisterFailed is a count from the management settings. For example, 2 shows
                // RegisterFailedFor with 2 and keeps the dialog open, while 0 closes it after
                // three seconds.
                int registerFailed = Functions.GetZenneliaLmManagementInt("RegisterFailed");
                bool registrationFailed = registerFailed > 0;

                if (!successful)
                {
                    SetDialogCloseStatus(false, Properties.Resources.InstallationCompletedWithErrors);
                    return;
                }    
                
                SetDialogCloseStatus(!registrationFailed,registrationFailed ? string.Format(Properties.Resources.RegisterFailedFor, registerFailed) : null);
                if (registrationFailed)
                {
                    return;
                }

                // The close button is hidden while the delayed close sets DialogResult.OK after
                // 3000 ms.
                cmdClose.Visible = false;
                DelayedActions.Execute(3000, () =>
                                          {
                                              DialogResult = DialogResult.OK;
                                              Close();
                                          }, this);
            }

        /// <summary>
        /// Replaces the log content with the saved RTF. Errors are logged instead of thrown.
        /// </summary>
        private void SetPreviousActionProgress()
        {
            try
            {
                _rtbDetails.Rtf = ReadActionsProgressFile(); 
            }
            catch (Exception e)
            {
                Default.Error(e.ToString());
            }
        }

        /// <summary>
        /// The file sits in the cache path under a fixed name, the folder is created if needed, and
        /// access rights are applied after each write. A failure only logs a warning.
        /// </summary>
        private void SaveActionsProgressToFile(bool isAdmin)
        {
            try
            {
                string path = Directories.GetZenneliaCachePath();
                Directories.CreateDirectory(path);
                string filename = "_previousActionsProgress.rtf";
                string p = Path.Combine(path, filename);
                
                if (!isAdmin)
                {
                    File.WriteAllText(p, _rtbDetails.Rtf);
                }
                else
                {
                    File.AppendAllText(p, _rtbDetails.Rtf);
                }

                AccessRights.Apply(p, null, true);
            }
            catch (Exception e)
            {
                Default.Warning("SaveActionsProgressToFile: " + e.Message);
            }
        }

        /// <summary>
        /// Returns an empty string when the file cannot be read.
        /// </summary>
        private string ReadActionsProgressFile()
        {
            try
            {
                string path = Directories.GetZenneliaCachePath();
                string filename = "_previousActionsProgress.rtf";
                return File.ReadAllText(Path.Combine(path, filename));
            }
            catch (Exception e)
            {
                Default.Warning("ReadActionsProgressFile: " + e.Message);
            }

            return "";
        }

        /// <summary>
        /// Shows the action's description and logs it as a bold heading. For InstallComponents the
        /// heading is logged only the first time in a run.
        /// </summary>
        private void SetMessages(InstallAction action)
        {
            _tbCurrentAction.Text = action.Description;
            if (action.ActionType == ActionType.InstallComponents)
            {
                if (!_installingComponents)
                {
                    AddDetailMessage(_tbCurrentAction.Text, true, LogMode.Info);
                }

                _installingComponents = true;
                return;
            }

            AddDetailMessage(_tbCurrentAction.Text, true, LogMode.Info);
        }

        /// <summary>
        /// Wartet im Autoexec-Modus auf Ende der aktuellen Updateaktion
        /// </summary>
        private void WaitTillActionFinished()
        {
            // Sleeps at least once before checking, so even an action that finishes synchronously
            // costs 100 ms. The loop ends when a callback sets _actionBusy to false.
            do
            {
                System.Threading.Thread.Sleep(100);
            }
            while (_actionBusy);
        }

        /// <summary>
        /// Switches the dialog to its finished state: it hides the progress panel, shows the
        /// completion label and disables the install button. When unsuccessful, the label is
        /// orange-red with the given text or the default error text.
        /// </summary>
        private void SetDialogCloseStatus(bool successful, string message = null)
        {
            _panelProgress.Visible = false;
            if (!successful)
            {
                _lblInstallationCompleted.Text = message ?? Properties.Resources.InstallationCompletedWithErrors;
                _lblInstallationCompleted.ForeColor = Color.OrangeRed;
            }
           
            _lblInstallationCompleted.Visible = true;
            pgTotalAction.Value = 0;
            _btnInstall.Enabled = false;
            _tbCurrentAction.Text = string.Empty;
            Refresh();
        }

        /// <summary>
        /// _databasesChecked stays false while the worker task runs, and FormClosing uses that to
        /// warn. The task checks the database list, updates database versions with downloads and
        /// applies access rights to the FBData folder under the root path.
        /// </summary>
        private async Task CheckAndInstallDatabases()
        {
            _databasesChecked = false;
            await Task.Factory.StartNew(() =>
                                        {
                                            SelroVo.Database.XmlFunctions.CheckDatabaseList();
                                            SelroVo.Database.XmlFunctions.CheckDatabaseVersionsWithDownload();
                                            AccessRights.ApplyToAllFoldersAndFiles(System.IO.Path.Combine(Settings.GetZenneliaRootPathLm(), "FBData"));
                                        });
            _databasesChecked = true;
        }

       /// <summary>
       /// While an action is busy it asks before closing, and No keeps the dialog open. FormClosing
       /// then cancels any running download.
       /// </summary>
       private void CmdClose_Click(object sender, EventArgs e)
        {
            if (_actionBusy)
            {
                if (System.Windows.Forms.MessageBox.Show(Properties.Resources.AutoExecStillActiveShouldBeStopped,
                        Properties.Resources.ExecutionAbort,
                        MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }
        
        /// <summary>
        /// StartActions returns at its first await, so the button is disabled just after the first
        /// action has started.
        /// </summary>
        private void _btnInstall_Click(object sender, EventArgs e)
        {
            StartActions();
            _btnInstall.Enabled = false;
        }

        /// <summary>
        /// First cancels a running WebClient download; admin runs then close without further
        /// checks. In other runs, a running database or patch check asks the user: OK closes
        /// anyway, Cancel logs a warning and keeps the form open. ReleaseInstallationCompleted is
        /// raised only when both checks have finished.
        /// </summary>
        private void InstallationMonitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            WebClient c = DownloadFunctions.CurrentWebClient;
            if (c != null && c.IsBusy)
            {
                DownloadFunctions.CurrentWebClient.CancelAsync();
            }

            if (IsAdmin)
            {
                return;
            }

            if (!_databasesChecked)
            {
                if (System.Windows.Forms.MessageBox.Show(Properties.Resources.WaitingForClosingDatabaseCheck, Properties.Resources.Acknowledge, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    return;
                }
                AddDetailMessage(Properties.Resources.DatabaseCheckStillRunning, false, LogMode.Warning);
                e.Cancel = true;
                return;
            }
            if (_patchesChecked)
            {
                ReleaseInstallationCompleted?.Invoke();
                return;
            }

            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.WaitingForClosingPatchCheck, Properties.Resources.Acknowledge, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                return;
            }

            AddDetailMessage(Properties.Resources.PatchCheckIsStillRunning, false, LogMode.Warning);
            e.Cancel = true;
        }

        /// <summary>
        /// Toggled by the expander button to switch between the collapsed and expanded height.
        /// </summary>
        private bool _expanded;
        private void _btnExpander_Click(object sender, EventArgs e)
        {
            _expanded = !_expanded;
            SetExpander();
        }

        /// <summary>
        /// Uses a collapsed height of 380 and an expanded height of 530, both scaled for DPI. Above
        /// a scaling factor of 1, the expander button's height is added. Image 1 is the collapse
        /// arrow and image 0 the expand arrow, matching the image list keys.
        /// </summary>
        private void SetExpander()
        {
            var f = DpiScaling.GetScalingFactor();

            Height = DpiScaling.GetScaledValue(_expanded ? 530 : 380);
            if (f > 1)
            {
                Height += _btnExpander.Height;
            }

            _btnExpander.ImageIndex = _expanded ? 1 : 0;
            _rtbDetails.Visible = _expanded;
        }

        /// <summary>
        /// Appends one line to the log. Action headings are bold with no prefix, and detail lines
        /// are regular with a .. prefix. Warnings are dark orange, errors red and everything else
        /// black. The colour is set on an empty selection at the end of the text and then reset.
        /// Exceptions are swallowed, so logging never stops an action.
        /// </summary>
        private void AddDetailMessage(string message, bool action, LogMode level)
        {
            try
            {
                Color color = Color.Black;
                if (level == LogMode.Warning)
                {
                    color = Color.DarkOrange;
                }
                else if (level == LogMode.Error)
                {
                    color = Color.Red;
                }

                _rtbDetails.SelectionFont = new Font(_rtbDetails.Font, action ? FontStyle.Bold : FontStyle.Regular);
                _rtbDetails.SelectionStart = _rtbDetails.TextLength;
                _rtbDetails.SelectionLength = 0;
                _rtbDetails.SelectionColor = color;
                _rtbDetails.AppendText((action ? "" : "..") + message + Environment.NewLine);
                _rtbDetails.SelectionColor = _rtbDetails.ForeColor;

                ScrollToBottom(_rtbDetails);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Win32 SendMessage import, used only to scroll the rich text box.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        private const int WM_VSCROLL = 0x115;
        private const int SB_PAGEBOTTOM = 7;

        /// <summary>
        /// Sends WM_VSCROLL with SB_PAGEBOTTOM to the box's handle so the newest line is visible
        /// after appending.
        /// </summary>
        public static void ScrollToBottom(RichTextBox MyRichTextBox)
        {
            SendMessage(MyRichTextBox.Handle, WM_VSCROLL, (IntPtr) (SB_PAGEBOTTOM), IntPtr.Zero);
        }

        /// <summary>
        /// Opens the link of the ad currently shown through the system's default handler for the
        /// URL.
        /// </summary>
        private void _pictureBoxZenneliaAds_Click(object sender, EventArgs e)
        {
            Process.Start(_images[_pictureIndex].Link);
        }

        /// <summary>
        /// Repaints the log when the expander shows it again.
        /// </summary>
        private void _rtbDetails_VisibleChanged(object sender, EventArgs e)
        {
            _rtbDetails.Refresh();
        }

        /// <summary>
        /// Designer-managed controls. The components container owns the image list and is disposed
        /// in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ZenneliaProgressBar pgTotalAction;
        private TextBox _tbCurrentAction;
        private Label _lblInstallationCompleted;
        private ImageList imageListExpander;
        private RichTextBox _rtbDetails;
        private ZenneliaButton cmdClose;
        private Button _btnExpander;
        private ZenneliaButton _btnInstall;
        private Panel _panelDetails;
        private Panel _panelProgress;
        private Panel _panelZenneliaAds;
        private PictureBox _pictureBoxZenneliaAds;
        private TextBox _tbCurrentActionDetail;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup: creates the controls, applies the localized resources and
        /// wires the Load, Shown, FormClosing and click handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallationMonitor));
            pgTotalAction = new ZenneliaProgressBar();
            _tbCurrentAction = new TextBox();
            _lblInstallationCompleted = new Label();
            _btnExpander = new Button();
            imageListExpander = new ImageList(components);
            _rtbDetails = new RichTextBox();
            _panelDetails = new Panel();
            _panelProgress = new Panel();
            _tbCurrentActionDetail = new TextBox();
            _panelZenneliaAds = new Panel();
            _pictureBoxZenneliaAds = new PictureBox();
            cmdClose = new ZenneliaButton();
            _btnInstall = new ZenneliaButton();
            _panelDetails.SuspendLayout();
            _panelProgress.SuspendLayout();
            _panelZenneliaAds.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_pictureBoxZenneliaAds)).BeginInit();
            SuspendLayout();
            // 
            // pgTotalAction
            // 
            resources.ApplyResources(pgTotalAction, "pgTotalAction");
            pgTotalAction.BackColor = Color.White;
            pgTotalAction.ForeColor = Color.DarkOrange;
            pgTotalAction.Name = "pgTotalAction";
            pgTotalAction.Value = 50;
            // 
            // _tbCurrentAction
            // 
            _tbCurrentAction.BackColor = Color.White;
            _tbCurrentAction.BorderStyle = BorderStyle.None;
            resources.ApplyResources(_tbCurrentAction, "_tbCurrentAction");
            _tbCurrentAction.Name = "_tbCurrentAction";
            _tbCurrentAction.ReadOnly = true;
            // 
            // _lblInstallationCompleted
            // 
            resources.ApplyResources(_lblInstallationCompleted, "_lblInstallationCompleted");
            _lblInstallationCompleted.Name = "_lblInstallationCompleted";
            // 
            // _btnExpander
            // 
            _btnExpander.BackColor = Color.Transparent;
            _btnExpander.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(_btnExpander, "_btnExpander");
            _btnExpander.ForeColor = Color.Black;
            _btnExpander.ImageList = imageListExpander;
            _btnExpander.Name = "_btnExpander";
            _btnExpander.UseVisualStyleBackColor = false;
            _btnExpander.Click += _btnExpander_Click;
            // 
            // imageListExpander
            // 
            imageListExpander.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListExpander.ImageStream")));
            imageListExpander.TransparentColor = Color.Transparent;
            imageListExpander.Images.SetKeyName(0, "Expand.png");
            imageListExpander.Images.SetKeyName(1, "Collapse.png");
            // 
            // _rtbDetails
            // 
            _rtbDetails.BackColor = Color.White;
            _rtbDetails.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(_rtbDetails, "_rtbDetails");
            _rtbDetails.Name = "_rtbDetails";
            _rtbDetails.ReadOnly = true;
            _rtbDetails.VisibleChanged += _rtbDetails_VisibleChanged;
            // 
            // _panelDetails
            // 
            resources.ApplyResources(_panelDetails, "_panelDetails");
            _panelDetails.Controls.Add(_rtbDetails);
            _panelDetails.Name = "_panelDetails";
            // 
            // _panelProgress
            // 
            _panelProgress.Controls.Add(_tbCurrentActionDetail);
            _panelProgress.Controls.Add(_tbCurrentAction);
            _panelProgress.Controls.Add(pgTotalAction);
            resources.ApplyResources(_panelProgress, "_panelProgress");
            _panelProgress.Name = "_panelProgress";
            // 
            // _tbCurrentActionDetail
            // 
            _tbCurrentActionDetail.BackColor = Color.White;
            _tbCurrentActionDetail.BorderStyle = BorderStyle.None;
            resources.ApplyResources(_tbCurrentActionDetail, "_tbCurrentActionDetail");
            _tbCurrentActionDetail.Name = "_tbCurrentActionDetail";
            _tbCurrentActionDetail.ReadOnly = true;
            // 
            // _panelZenneliaAds
            // 
            _panelZenneliaAds.Controls.Add(_pictureBoxZenneliaAds);
            resources.ApplyResources(_panelZenneliaAds, "_panelZenneliaAds");
            _panelZenneliaAds.Name = "_panelZenneliaAds";
            // 
            // _pictureBoxZenneliaAds
            // 
            _pictureBoxZenneliaAds.Cursor = Cursors.Hand;
            resources.ApplyResources(_pictureBoxZenneliaAds, "_pictureBoxZenneliaAds");
            _pictureBoxZenneliaAds.Image = Properties.Resources.campus;
            _pictureBoxZenneliaAds.Name = "_pictureBoxZenneliaAds";
            _pictureBoxZenneliaAds.TabStop = false;
            _pictureBoxZenneliaAds.Click += _pictureBoxZenneliaAds_Click;
            // 
            // cmdClose
            // 
            resources.ApplyResources(cmdClose, "cmdClose");
            cmdClose.BackColor = Color.FromArgb(13, 94, 164);
            cmdClose.FlatAppearance.BorderSize = 0;
            cmdClose.ForeColor = Color.White;
            cmdClose.Name = "cmdClose";
            cmdClose.UseVisualStyleBackColor = true;
            cmdClose.Click += CmdClose_Click;
            // 
            // _btnInstall
            // 
            resources.ApplyResources(_btnInstall, "_btnInstall");
            _btnInstall.BackColor = Color.FromArgb(13, 94, 164);
            _btnInstall.FlatAppearance.BorderColor = Color.White;
            _btnInstall.FlatAppearance.BorderSize = 0;
            _btnInstall.FlatAppearance.MouseDownBackColor = Color.Transparent;
            _btnInstall.FlatAppearance.MouseOverBackColor = Color.Transparent;
            _btnInstall.ForeColor = Color.White;
            _btnInstall.Name = "_btnInstall";
            _btnInstall.UseVisualStyleBackColor = true;
            _btnInstall.Click += _btnInstall_Click;
            // 
            // InstallationMonitor
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(_panelZenneliaAds);
            Controls.Add(_panelProgress);
            Controls.Add(_panelDetails);
            Controls.Add(_btnExpander);
            Controls.Add(cmdClose);
            Controls.Add(_btnInstall);
            Controls.Add(_lblInstallationCompleted);
            MaximizeBox = false;
            Name = "InstallationMonitor";
            ShowIcon = false;
            FormClosing += InstallationMonitor_FormClosing;
            Load += Monitor_Load;
            Shown += InstallationMonitor_Shown;
            _panelDetails.ResumeLayout(false);
            _panelProgress.ResumeLayout(false);
            _panelProgress.PerformLayout();
            _panelZenneliaAds.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(_pictureBoxZenneliaAds)).EndInit();
            ResumeLayout(false);
        }
    }
}
