/*
 * Collects diagnostics about a crash and lets the user send them as a bug report or close with a
 * ticket report. Loading the form reads the screenshot, document state, antivirus and default
 * printer on the UI thread, then starts a background task that gathers system details into
 * _bugReportActions and enables the attachment checkboxes when it completes. Sending waits for
 * that task, copies attachments and action texts into _bugReporter and calls Send; its ReportSent
 * event leads to ShowConfirmationDialog. Quitting, or an exception that points to a broken
 * installation, goes to ShowConfirmationDialog directly. The path properties and ProgramKey must
 * be set before the form loads, because Load reads them.
 */
using Zennelia.Webservice.Client.Properties;
using Zennelia.Webservice.Controller;
using Zennelia.Webservice.Controller.Helper;
using Zennelia.Webservice.Controller.ServiceReference;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Zennelia.Webservice.Client
{
    public partial class BugReportDialog : Form
    {
        #region Private Member Variables       
        /// <summary>
        /// Required for every public constructor; Load does nothing without it.
        /// </summary>
        private readonly Exception _exception;
        /// <summary>
        /// Optional window whose screen area is captured for the screenshot attachment; null means
        /// no screenshot.
        /// </summary>
        private readonly Control _applicationWindow;
        /// <summary>
        /// Path of the saved screenshot, or null when none was taken; AdjustCheckboxes disables the
        /// screenshot option on null.
        /// </summary>
        private string _snapshotFile;
        /// <summary>
        /// Created in Load from ProgramKey, so any use before Load would meet null.
        /// </summary>
        private BugReport _bugReporter;
        /// <summary>
        /// Filled before the background task starts, because AddAntivirus reads it there; null
        /// means no product was found.
        /// </summary>
        private string _antivirus;
        private string _defaultPrinter;

        public delegate
            void SendBugreportDelegate();

        /// <summary>
        /// Assigned in _btnSend_Click right before it is invoked, so a value set from outside is
        /// overwritten there.
        /// </summary>
        public SendBugreportDelegate SendBugreport;
        
        /// <summary>
        /// Filled through AddAdditionalInfo and appended after the collected system details, both
        /// in the displayed text and in the sent report.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _addAdditionalInfoTexts = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Created inside the background task, so it stays null until that task starts running;
        /// readers check for null.
        /// </summary>
        private List<BugReportAction> _bugReportActions;
        /// <summary>
        /// Awaited in AddBugreportActions so that the report is sent with the complete list of
        /// system details.
        /// </summary>
        private Task _additionalDataTask;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves _exception null, in which case Load returns before any data is collected.
        /// </summary>
        private BugReportDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Erzeugt einen neuen Dialog zum Fehlerbericht
        /// </summary>
        public BugReportDialog(Exception exception)
        {
            // Throws before InitializeComponent, so no form is built for a null exception.
            _exception = exception ?? throw new ArgumentNullException(nameof(exception));
            InitializeComponent();
        }

        /// <summary>
        /// Erzeugt einen neuen Dialog zum Fehlerbericht
        /// </summary>
        public BugReportDialog(Exception exception
            , Control applicationWindow)
        {
            _exception = exception ?? throw new ArgumentNullException(nameof(exception));
            _applicationWindow = applicationWindow;
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// The type check compares exact types, so subclasses of the listed exceptions are not
        /// matched.
        /// </summary>
        private void CheckException()
        {
            var assemblyLoadExceptions = new List<Type>
            {
                typeof(DllNotFoundException),
                typeof(BadImageFormatException),
                typeof(TypeLoadException),
                typeof(TypeInitializationException),
                typeof(MissingMethodException),
                typeof(MissingMemberException),
                typeof(FileLoadException),
                typeof(MissingFieldException)
            };

            // A FileNotFoundException counts only when its message has the German, English or
            // French text for a failed assembly load.
            if (assemblyLoadExceptions.Contains(_exception.GetType())
                ||
                (_exception.GetType() == typeof(FileNotFoundException) && (_exception.Message.Contains("Die Datei oder Assembly")
                    || _exception.Message.Contains("Could not load file or assembly")
                    || _exception.Message.Contains("Impossible de charger le fichier ou l'assembly"))))
            {
                // Shows at most ten lines of the exception chain, so the box stays readable for
                // deep stack traces.
                MessageBox.Show(Resources.CheckInstallation
                    + System.Environment.NewLine + System.Environment.NewLine
                    + StripExceptionTextTo10Lines(AppendExceptionInfo(_exception))
                    , Resources.CheckInstallationTitle
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Asterisk);

                // Goes straight to the confirmation dialog with no send attempt, which also hides
                // and closes this dialog.
                ShowConfirmationDialog(BugReportSentResult.Nothing);
            }
        }

        private string StripExceptionTextTo10Lines(string appendExceptionInfo)
        {
            // Empty lines are removed even when the text is short. For example, 14 non-empty lines
            // become the first 10 joined by newlines plus a final line "...".
            var lines = appendExceptionInfo.Split(new[] { System.Environment.NewLine }
                , StringSplitOptions.RemoveEmptyEntries
            ).ToList();

            return lines.Count <= 10
                ? string.Join(System.Environment.NewLine, lines)
                : string.Join(System.Environment.NewLine, lines.GetRange(0, 10)) + System.Environment.NewLine + "...";
        }

        /// <summary>
        /// Gibt <see langword="true"/> zurück, falls der Benutzer das Programm schließen möchte
        /// </summary>
        [Obsolete("Always close program, since program is in an undefinable state now")]
        public bool UserWantsToCloseProgram => true;
        /// <summary>
        /// Passed to both BugReport and TicketReport; it must be set before Load, where
        /// _bugReporter is created.
        /// </summary>
        public int ProgramKey { get; set; }

        /// <summary>
        /// Eine Funktion, mit der der Benutzer versuchen kann, die Daten an dieser Stelle zu speichern
        /// </summary>
        public Func<bool> PosFileSaveFunction { get; set; }

        /// <summary>
        /// Pfad auf die aktuell verwendete cfg-Datei
        /// </summary>
        public string CfgFilePath { get; set; }

        /// <summary>
        /// Pfad auf die aktuell verwendete pos-Datei
        /// </summary>
        public string PosFilePath { get; set; }

        /// <summary>
        /// Pfad auf die ascii-Datei
        /// </summary>
        private string AsciiFilePath { get; set; }

        #region Form Event Handlers
        /// <summary>
        /// Sends nothing; the confirmation dialog still gets a TicketReport built from the
        /// exception and the checked attachments.
        /// </summary>
        private void _btnQuit_Click(object sender
            , EventArgs e)
        {
            // Programm beenden
            ShowConfirmationDialog(BugReportSentResult.Nothing);
        }

        /// <summary>
        /// TopMost comes from the designer and is switched off after data collection, so the dialog
        /// stays in front only while it loads.
        /// </summary>
        private void BugReportDialog_Load(object sender
            , EventArgs e)
        {
            if(_exception is null)
                return;

            // The antivirus and printer lookups run before GetAdditionalData because AddAntivirus
            // and AddDefaultPrinter in the background task read their fields. CheckException runs
            // last, so a load failure can still reach the confirmation dialog with a fully built
            // report.
            _bugReporter = new BugReport(ProgramKey);
            TryGetSnapshot();
            TryGetDocumentStatus();
            TryGetAntivirusName();
            TryGetDefaultPrinter();
            
            GetAdditionalData();

            TopMost = false;

            CheckException();
        }

        /// <summary>
        /// The CustomerData info is read first because AddOperationSystem and AddVideocard use it.
        /// The entries are added in a fixed order, which is the order shown in the details and sent
        /// with the report. An exception in any step ends the task, so later entries are missing.
        /// </summary>
        private void GetAdditionalData()
        {
            _additionalDataTask = Task.Run(() =>
            {
                var cData = CustomerData.GetAdditionalCustomerInfo();
                _bugReportActions = new List<BugReportAction>();

                CheckCommandLineArgs();
                AddOperationSystem(cData);
                AddManufacturerInfo();
                AddCountryRegionInfo();
                AddTimezone();
                AddProcessorInfo();
                AddRamInfo();
                AddVideocard(cData);
                AddSoftwareMode();
                AddAntivirus();
                AddDefaultPrinter();
                AddDatabaseInfo();
                AddZenneliaPaths();
                AddMonitorInfo();
                AddGraphicsInfo();
            });
            // The continuation runs even when the task fails and marshals AdjustCheckboxes onto
            // the UI thread. It has to run after the task because CheckCommandLineArgs may set
            // AsciiFilePath, which decides whether the data checkbox is enabled.
            _additionalDataTask.ContinueWith((c) =>
            {

                Invoke(new Action(AdjustCheckboxes));
            });
        }

        private void AddManufacturerInfo()
        {
            // Returns without entries if the BIOS key is absent from the local machine hive.
            var hkcuSubKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS\");

            if (hkcuSubKey is null)
                return;

            var key = hkcuSubKey.GetValue("SystemManufacturer");
            var product = hkcuSubKey.GetValue("SystemProductName");

            _bugReportActions.Add(new BugReportAction { Title = "Manufacturer", Message = key.ToString() });
            _bugReportActions.Add(new BugReportAction { Title = "Model", Message = product.ToString() });
        }

        private void AddProcessorInfo()
        {
            var hkcuSubKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0\");

            if (hkcuSubKey is null)
                return;

            var key = hkcuSubKey.GetValue("ProcessorNameString");

            _bugReportActions.Add(new BugReportAction { Title = "Prozessor", Message = key.ToString() });
        }

        /// <summary>
        /// Values of at least one GiB are shown in GB and all others in MB, with two decimals
        /// formatted by the current culture. For example, 8589934592 gives "8.00 GB" and 536870912
        /// gives "512.00 MB".
        /// </summary>
        private static string FormatMemory(ulong bytes)
        {
            const double GB = 1024 * 1024 * 1024;
            const double MB = 1024 * 1024;

            if (bytes >= GB)
                return (bytes / GB).ToString("F2") + " GB";
            return (bytes / MB).ToString("F2") + " MB";
        }

        private void AddRamInfo()
        {
            var computerInfo = new ComputerInfo();

            _bugReportActions.Add(new BugReportAction { Title = "Total Physical Memory", Message = FormatMemory(computerInfo.TotalPhysicalMemory) });
            _bugReportActions.Add(new BugReportAction { Title = "Available Physical Memory", Message = FormatMemory(computerInfo.AvailablePhysicalMemory) });
            _bugReportActions.Add(new BugReportAction { Title = "Total Virtual Memory", Message = FormatMemory(computerInfo.TotalVirtualMemory) });
            _bugReportActions.Add(new BugReportAction { Title = "Available Virtual Memory", Message = FormatMemory(computerInfo.AvailableVirtualMemory) });
        }

        private void AddMonitorInfo()
        {
            // Builds the count followed by each screen's width and height. For example, two
            // screens of 1920x1080 and 1280x1024 give "2(1920/1080, 1280/1024)".
            _bugReportActions.Add(new BugReportAction
            {
                Title = "Monitore",
                Message = Screen.AllScreens.Length.ToString()
                    + "(" + string.Join(", ", Screen.AllScreens.Select(c => c.Bounds.Width.ToString() + "/" + c.Bounds.Height.ToString())) + ")"
            });
        }

        private void AddDatabaseInfo()
        {
            var dbInfo = CustomerData.GetProvider();
            dbInfo += "/" + CustomerData.GetServerName();

            _bugReportActions.Add(new BugReportAction { Title = "Provider/Servername", Message = dbInfo });
        }

        /// <summary>
        /// Environment here is not System.Environment, which this file writes out in full where it
        /// means that type.
        /// </summary>
        private void AddGraphicsInfo()
        {
            var graphicInfoXml = Path.Combine(Environment.UserPathCU, "GraphicsInfo.xml");

            if (!File.Exists(graphicInfoXml))
                return;

            // Breaks each attribute onto its own indented line. For example, a="1" b="2" becomes
            // a="1", a newline, a tab and b="2".
            var xmlText = File.ReadAllText(graphicInfoXml).Replace("\" ", "\"\r\n\t");

            _bugReportActions.Add(new BugReportAction { Title = "GraphicsInfo", Message = System.Environment.NewLine + xmlText});
        }

        private void AddCountryRegionInfo()
        {
            _bugReportActions.Add(new BugReportAction { Title = "Oberflächensprache", Message = Thread.CurrentThread.CurrentUICulture.DisplayName });
            _bugReportActions.Add(new BugReportAction { Title = "Regionsformat", Message = Thread.CurrentThread.CurrentCulture.EnglishName });
            _bugReportActions.Add(new BugReportAction { Title = "Gebietsschema (non Unicode)", Message = GetSystemNonUnicodeLanguage() });
        }

        /// <summary>
        /// Falls back to the key's unnamed default value when "Default" is missing. Picks the first
        /// specific culture whose LCID, written as four lowercase hex digits, contains the registry
        /// text; for example, LCID 0x0407 is written "0407". It returns an empty string when the
        /// key or a matching culture is missing.
        /// </summary>
        private static string GetSystemNonUnicodeLanguage()
        {
            var hkcuSubKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Language\");

            if (hkcuSubKey is null)
                return string.Empty;

            var keyValue = hkcuSubKey.GetValue("Default");

            if (keyValue is null)
                keyValue = hkcuSubKey.GetValue(null);

            var local = CultureInfo.GetCultures(CultureTypes.SpecificCultures).FirstOrDefault(
                item => item.LCID.ToString("x4").Contains(keyValue.ToString()));

            if (local is null)
                return string.Empty;

            return local.EnglishName;
        }

        private void AddTimezone()
        {
            // StandardName is used even while daylight time applies. The offset is in hours and
            // can be fractional, for example 5.5.
            _bugReportActions.Add(new BugReportAction
            {
                Title = "Timezone",
                Message = TimeZone.CurrentTimeZone.StandardName + " / UTC " + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours,
            });
        }

        /// <summary>
        /// An empty or null path is reported as "nicht gesetzt" rather than left blank.
        /// </summary>
        private void AddZenneliaPaths()
        {
            _bugReportActions.Add(new BugReportAction { Title = "ZENNELIA Basis-Pfad"
                , Message = string.IsNullOrEmpty(Environment.BasePath) ? "nicht gesetzt" : Environment.BasePath });

            _bugReportActions.Add(new BugReportAction
            {
                Title = "ZENNELIA User-Pfad",
                Message = string.IsNullOrEmpty(Environment.UserPathCU) ? "nicht gesetzt" : Environment.UserPathCU
            });

            _bugReportActions.Add(new BugReportAction { Title = "ZENNELIA TMP-Pfad"
                , Message = string.IsNullOrEmpty(Environment.TmpPath) ? "nicht gesetzt" : Environment.TmpPath });
        }

        private void AddDefaultPrinter()
        {
            // Holds either the printer name or the failure text set in TryGetDefaultPrinter.
            _bugReportActions.Add(new BugReportAction { Title = "Standard Drucker", Message = _defaultPrinter });
        }

        private void AddAntivirus()
        {
            // An empty or null value adds no entry, so a report without antivirus data has no
            // "Antivirus" line.
            if (!string.IsNullOrEmpty(_antivirus))
            {
                _bugReportActions.Add(new BugReportAction { Title = "Antivirus", Message = _antivirus });
            }
        }

        private void AddVideocard(AdditionalCustomerInfo cData)
        {
            if (!string.IsNullOrEmpty(cData.VideoCard))
            {
                _bugReportActions.Add(new BugReportAction { Title = "Grafikkarte", Message = cData.VideoCard });
            }
        }

        private void AddSoftwareMode()
        {
            _bugReportActions.Add(new BugReportAction
            {
                Title = "Hardware-Beschleunigung",
                Message = CustomerData.GetHwAcceleration()
            });
        }

        /// <summary>
        /// Builds a suffix from DisplayVersion and CurrentBuild when present, so the values v and b
        /// give "v (b)". The entry is added only when cData names an operating system, and it ends
        /// with "64Bit" or "32Bit".
        /// </summary>
        private void AddOperationSystem(AdditionalCustomerInfo cData)
        {
            var os = "";

            var subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            if (subKey != null)
            {
                var v = subKey.GetValue("DisplayVersion");

                if (v != null)
                    os = v.ToString();

                var b = subKey.GetValue("CurrentBuild");
                if (b != null)
                    os += string.Format(" ({0})", b);
            }

            if (!string.IsNullOrEmpty(cData.OperatingSystem))
            {
                _bugReportActions.Add(new BugReportAction
                {
                    Title = "Betriebsystem",
                    Message = cData.OperatingSystem + " " + os + " "
                        + (cData.Is64Bit ? "64" : "32") + "Bit"
                });
            }
        }

        private void CheckCommandLineArgs()
        {
            var programArgs = System.Environment.GetCommandLineArgs();

            // Element 0 is the program path, so a length above 1 means options were given; the
            // joined text still starts with that path.
            if (programArgs.Length > 1)
            {
                _bugReportActions.Add(new BugReportAction()
                {
                    Title = "Kommandozeilenoptionen",
                    Message = string.Join(" ", System.Environment.GetCommandLineArgs()),
                });
            }

            // The argument after "/a" becomes AsciiFilePath only if that file exists. For example,
            // the arguments app.exe /a x.txt give index 1 and length 3 > 2, so x.txt is checked.
            if (programArgs.Contains("/a"))
            {
                var index = programArgs.ToList().IndexOf("/a");

                if (programArgs.Length > index + 1)
                {
                    var filePath = programArgs[index + 1];

                    if (File.Exists(filePath))
                    {
                        AsciiFilePath = filePath;
                    }
                }
            }
        }

        private void TryGetAntivirusName()
        {
            // Queries the SecurityCenter2 WMI namespace of this machine and joins all displayName
            // values with ", ".
            var path = @"\\" + System.Environment.MachineName + @"\root\SecurityCenter2";

            try
            {
                var searcher = new ManagementObjectSearcher(path, @"SELECT * FROM AntivirusProduct");
                var result = searcher.Get();

                _antivirus = string.Empty;

                foreach (ManagementObject antivirusProduct in result)
                {
                    if (_antivirus != "")
                        _antivirus += ", ";

                    _antivirus += antivirusProduct["displayName"]?.ToString();
                }

                // Both an empty result and any exception end in null, so AddAntivirus skips the
                // entry in either case.
                if (_antivirus != "")
                    return;
            }
            catch (Exception)
            {
                // ignore
            }

            _antivirus = null;
        }

        private void TryGetDefaultPrinter()
        {
            try
            {
                // A new PrinterSettings starts with the default printer, so its name is read here.
                _defaultPrinter = new PrinterSettings().PrinterName;
            }
            catch (Exception)
            {
                _defaultPrinter = "Standard Drucker konnte nich ermittelt werden";
            }
        }

        private void TryGetSnapshot()
        {
            if (_applicationWindow is null)
                return; // no screenshot possible without reference window

            try
            {
                // Only the extension of the temp name is changed, so the png path is a different
                // file from the one GetTempFileName creates.
                _snapshotFile = Path.ChangeExtension(Path.GetTempFileName(), "png");

                using (var bitmap = new Bitmap(_applicationWindow.Width, _applicationWindow.Height))
                {
                    var graphics = Graphics.FromImage(bitmap);
                    // Copies the screen area at the window's position and size. Load runs before
                    // this dialog is displayed, so the capture shows what lies on screen over the
                    // application window at that moment.
                    graphics.CopyFromScreen(_applicationWindow.Left
                        , _applicationWindow.Top
                        , 0
                        , 0
                        , _applicationWindow.Size
                    );

                    bitmap.Save(_snapshotFile);
                }
            }
            catch (Exception)
            {
                _snapshotFile = null;
            }
        }

        /// <summary>
        /// The data option needs the position or ASCII file, and the cfg option needs the cfg file.
        /// A disabled option is also unchecked, so ShowConfirmationDialog and PrepareAndSendAsync
        /// attach nothing for it. The screenshot option is both enabled and checked only when a
        /// snapshot exists.
        /// </summary>
        private void AdjustCheckboxes()
        {
            _chkboxAttachData.Enabled = File.Exists(PosFilePath) || File.Exists(AsciiFilePath);

            if (!_chkboxAttachData.Enabled)
                _chkboxAttachData.Checked = false;

            _chkboxAttachCfg.Enabled = File.Exists(CfgFilePath);

            if (!_chkboxAttachCfg.Enabled)
                _chkboxAttachCfg.Checked = false;

            _chkboxAttachScreenshot.Checked = _chkboxAttachScreenshot.Enabled = _snapshotFile != null;
        }

        /// <summary>
        /// Passing true puts two newlines before the caller's texts so they stand apart from the
        /// exception text in the details box. The collected system entries always get two leading
        /// newlines when there are any.
        /// </summary>
        private string AppendAdditionalInfo(bool details)
        {
            var retVal = "";

            if (_addAdditionalInfoTexts != null)
            {
                if (_addAdditionalInfoTexts.Any() & details)
                    retVal += System.Environment.NewLine + System.Environment.NewLine;

                foreach (var info in _addAdditionalInfoTexts)
                {
                    retVal += info.Key + ": " + info.Value + System.Environment.NewLine;
                }
            }

            if (_bugReportActions != null)
            {
                if (_bugReportActions.Any() )
                    retVal += System.Environment.NewLine + System.Environment.NewLine;

                foreach (var info in _bugReportActions)
                {
                    retVal += info.Title + ": " + info.Message + System.Environment.NewLine;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Walks the inner exception chain from the outermost exception inwards, writing type,
        /// message and stack trace for each, with "===" between levels.
        /// </summary>
        private static string AppendExceptionInfo(Exception exception)
        {
            var exceptionText = new System.Text.StringBuilder();

            while (true)
            {
                exceptionText.AppendLine("Exception: ");
                exceptionText.AppendLine("   " + exception.GetType());
                exceptionText.AppendLine("Message: ");
                exceptionText.AppendLine("   " + exception.Message);
                exceptionText.AppendLine("Stacktrace:");
                exceptionText.AppendLine(exception.StackTrace);

                if (exception.InnerException == null)
                    break;

                exceptionText.AppendLine("===");

                exception = exception.InnerException;
            }

            return exceptionText.ToString();
        }

        /// <summary>
        /// Reads PosFilePath and PosFileSaveFunction during Load, so both must be set before the
        /// dialog is shown. Without a position file the state label, the data label and the save
        /// button are all hidden.
        /// </summary>
        private void TryGetDocumentStatus()
        {
            if (PosFilePath is null || !File.Exists(PosFilePath))
            {
                _lbDocumentState.Visible = _labelYourData.Visible = _btnTrySave.Visible = false;
                return;
            }

            if (PosFileSaveFunction != null)
            {
                _lbDocumentState.Text = Resources.Changes_not_saved_yet;

                _lbDocumentState.Visible = _labelYourData.Visible = true;
                _btnTrySave.Visible = true;
            }
            else
            {
                // Only the text and the save button are set here; the label's visibility keeps its
                // designer value.
                _lbDocumentState.Text = Resources.Document_not_modified;
                _btnTrySave.Visible = false;
            }
        }

        /// <summary>
        /// AdjustCheckboxes runs again after the save attempt, because saving may have created the
        /// position file the data option depends on.
        /// </summary>
        private void TrySaveData()
        {
            if (PosFileSaveFunction is null)
                return;

            var success = PosFileSaveFunction();

            _lbDocumentState.Text = success
                ? Resources.Your_data_has_been_saved
                : Resources.Saving_data_failed;

            if (success)
                _btnTrySave.Visible = false;

            AdjustCheckboxes();
        }

        private void _btnTrySave_Click(object sender
            , EventArgs e)
        {
            TrySaveData();
        }

        /// <summary>
        /// Erweitert den Dialog so, dass die gesetzten Werte detailliert angezeigt werden können
        /// </summary>
        private void _btnShowDetails_Click(object sender
            , EventArgs e)
        {
            // Hiding the button makes the details expand only once; the form then grows by the
            // text box height plus 5 pixels.
            _btnShowDetails.Visible = false;

            _tbErrorReport.Text = AppendExceptionInfo(_exception);
            _tbErrorReport.Text += AppendAdditionalInfo(true);

            _tbErrorReport.Visible = true;
            Height += _tbErrorReport.Height + 5;
        }

        /// <summary>
        /// Attaches the same files as a send would, if they are checked and exist. Setting
        /// DialogResult on this modal form closes it: OK when the confirmation dialog returned OK,
        /// Cancel otherwise.
        /// </summary>
        private void ShowConfirmationDialog(BugReportSentResult sentResult)
        {
            var report = new TicketReport(ProgramKey, new KeyValuePair<string, string>(_exception.ToString(), AppendAdditionalInfo(false)));

            if (_chkboxAttachData.Checked && File.Exists(PosFilePath))
                report.AttachFile("Positionsdatei", PosFilePath);

            if (_chkboxAttachData.Checked && File.Exists(AsciiFilePath))
                report.AttachFile("AsciiUebergabe", AsciiFilePath);

            if (_chkboxAttachCfg.Checked && File.Exists(CfgFilePath))
                report.AttachFile("cfg-Datei", CfgFilePath);

            if (_chkboxAttachScreenshot.Checked && File.Exists(_snapshotFile))
                report.AttachFile("Screenshot", _snapshotFile);

            var confirmationDialog = (sentResult == BugReportSentResult.Nothing) ?
                new BugReportConfirmationDialog(report)
                : new BugReportConfirmationDialog(sentResult, report);

            // Hides this dialog so that only the confirmation dialog is visible while it runs
            // modally.
            Hide();

            DialogResult = confirmationDialog.ShowDialog() == DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke and disables every direct child checkbox, button
        /// and text box, so the options cannot change while sending. The ReportSent handler is
        /// attached before Send so the result is not missed, and it opens the confirmation dialog.
        /// </summary>
        private void PrepareAndSendAsync()
        {
            foreach (var checkbox in Controls.OfType<CheckBox>())
                checkbox.Enabled = false;

            foreach (var button in Controls.OfType<Button>())
                button.Enabled = false;

            foreach (var textbox in Controls.OfType<TextBox>())
                textbox.Enabled = false;

            _bugReporter.ReportSent += (o, args) =>
            {
                _busyIcon.Visible = false;

                ShowConfirmationDialog(args.Result);
            };

            if (_chkboxAttachData.Checked && File.Exists(PosFilePath))
                _bugReporter.AddAttachment(PosFilePath, "Positionsdatei");

            if (_chkboxAttachData.Checked && File.Exists(AsciiFilePath))
                _bugReporter.AddAttachment(AsciiFilePath, "AsciiUebergabe");

            if (_chkboxAttachCfg.Checked && File.Exists(CfgFilePath))
                _bugReporter.AddAttachment(CfgFilePath, "cfg-Datei");

            if (_chkboxAttachScreenshot.Checked && File.Exists(_snapshotFile))
                _bugReporter.AddAttachment(_snapshotFile, "Screenshot");

            AddBugreportActions();

            _bugReporter.SetMessageFromException(_exception);
            _bugReporter.Send();
        }

        /// <summary>
        /// Waits for the background collection; if it failed, its AggregateException is swallowed
        /// and whatever entries were added before the failure are still sent.
        /// </summary>
        private void AddBugreportActions()
        {
            try
            {
                _additionalDataTask?.Wait();
            }
            catch (AggregateException)
            {
                // the collected data may be incomplete
            }

            if (_bugReportActions != null)
            {
                foreach (var actionMessage in _bugReportActions)
                {
                    _bugReporter.AddActionText(actionMessage.Title, actionMessage.Message);
                }
            }

            foreach (var actionMessage in _addAdditionalInfoTexts)
            {
                _bugReporter.AddActionText(actionMessage.Key, actionMessage.Value);
            }
        }

        /// <summary>
        /// The description is added before the other action texts, so it comes first in the report.
        /// The task only calls Invoke, so this handler returns first and PrepareAndSendAsync then
        /// runs on the UI thread, where it can use the controls.
        /// </summary>
        private void _btnSend_Click(object sender
            , EventArgs e)
        {
            _btnSend.Text = Resources.Sending_error_report;
            _busyIcon.Visible = true;

            if (!string.IsNullOrWhiteSpace(_tbDescription.Text))
                _bugReporter.AddActionText("Fehlerbeschreibung", _tbDescription.Text.Trim());

            SendBugreport = PrepareAndSendAsync;
            var task = new Task(() => { Invoke(SendBugreport); });
            task.Start();
        }

        /// <summary>
        /// Texts added here are shown in the details and sent after the collected system details;
        /// they must be added before sending to be included.
        /// </summary>
        public void AddAdditionalInfo(string title, string text)
        {
            _addAdditionalInfoTexts.Add(new KeyValuePair<string, string>(title, text));
        }

        /// <summary>
        /// Sending is possible only while the consent checkbox is checked; the designer checks it
        /// by default.
        /// </summary>
        private void _cbAccept_CheckedChanged(object sender, EventArgs e)
        {
            _btnSend.Enabled = _checkboxAcceptSend.Checked;
        }
        #endregion
    }
}
