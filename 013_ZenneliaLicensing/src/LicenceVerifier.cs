/*
 * Decides whether a program or feature key is licensed by running an ordered chain of licence
 * checkers, and reports the outcome through return values, events and dialogs. The single-key path
 * stops at the first checker that grants or blocks. The multi-key path passes each later checker
 * only the keys still failing. Most state is static and shared by every instance: the last checker
 * used, result details, message history, dongle drive and release lists. A later check therefore
 * overwrites what an earlier one left, and the dialog methods show whatever the latest check
 * stored. Drive arrival and removal events from a DriveDetector revalidate or invalidate a dongle
 * licence, and Dispose releases the checkers that granted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Zennelia.Common;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Dialogs;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Licence;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Licensing.Licence.Helper;
using Zennelia.Licensing.LicenseChecker;
using Zennelia.Licensing.Properties;
using Zennelia.Licensing.ServiceReference;
using Zennelia.Security;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Registry = Zennelia.Licensing.Helper.Registry;
using Tools = Zennelia.Licensing.Helper.Tools;

namespace Zennelia.Licensing
{
    /// <summary>
    /// Offers blocking entry points (IsLicenced, AreLicenced, CheckFeatureLicense) and event-based
    /// ones (CheckAsync, CheckFeatureLicenseAsync) over the same checker chain and the same static
    /// state.
    /// </summary>
    public class LicenceVerifier : ILicenceVerifier, IDisposable, ILicenceVerifierEap
    {
        /// <summary>
        /// Holds a Pending or Completed status per key, so checks started by different instances
        /// for the same key can see each other; static for that reason.
        /// </summary>
        private static readonly ConcurrentDictionary<int, CheckStatus> _licenseChecksCompleted = new ConcurrentDictionary<int, CheckStatus>();
        /// <summary>
        /// Default key passed to checkers when a check is given key 0. It is also the key used for
        /// culture, event arguments and licence release.
        /// </summary>
        private readonly int _programkey;
        /// <summary>
        /// Shared by the Unlock, LocalNetwork, MultiWeb and Activation checkers that
        /// GetLicenceCheckers creates for this instance.
        /// </summary>
        private readonly LicenceReaderWriter _licenceReader;

        //_dongleLicence is only used for reValidating when any Drive.Inserted event occures
        private static ILicence _dongleLicence;
        /// <summary>
        /// Last checker the chain ran; its licence type goes into event arguments, so any
        /// instance's check replaces it.
        /// </summary>
        private static ILicence _licence;
        /// <summary>
        /// A program key that always adds the Single and Dongle checkers to the chain, whatever the
        /// licence data says about it.
        /// </summary>
        public const int FccProgramkey = 10176;
        /// <summary>
        /// Guards Dispose so its body runs once; _disposedStarted below makes CheckAsync throw once
        /// disposal has begun.
        /// </summary>
        private bool _disposed;
        private bool _disposedStarted;
        /// <summary>
        /// Set when a dongle checker reports NotAvailable or the watched drive is removed;
        /// OnDriveArrived does nothing unless it is true.
        /// </summary>
        private static bool _needToWatchForDongleInsert;
        private static bool _dongleInserted;
        /// <summary>
        /// Root path of the drive that granted a dongle licence, built as letter plus ":\" (for
        /// example "E:\"), and compared with the removed drive's path.
        /// </summary>
        private static string _dongleToWatch;
        /// <summary>
        /// Latest details stored by SetMessage; the details dialogs show nothing while it is null,
        /// and drive removal rewrites its Result.
        /// </summary>
        private static ResultDetails _resultDetails;
        /// <summary>
        /// Created when the watched dongle drive is removed and cleared whenever a checker grants
        /// Available; ShowInvalidatedDialog returns OK while it is null.
        /// </summary>
        private static Zennelia.Licensing.Dialogs.InvalidatedDialogForm _invalidatedDialog;
        /// <summary>
        /// Details kept from web multi-licence or local network checkers; when set, the details
        /// dialog also shows licence counts.
        /// </summary>
        private static Result _webDetails;
        /// <summary>
        /// Distinct messages gathered during the current check; replaced with an empty list at the
        /// start of every check and of IsInDemoMode.
        /// </summary>
        private static List<ResultDetails> _messageHistory;

        /// <summary>
        /// Keys already granted. Feature checks return Granted for them at once. This class only
        /// ever adds to the list.
        /// </summary>
        internal static List<int> AdditionalKeysToRelease;
        /// <summary>
        /// Created by the first verifier constructed, with that verifier's program key; later
        /// instances reuse it, and any instance's Dispose disposes it.
        /// </summary>
        internal static LicenceCheckSyncronizer LicenceCheckSyncronizer;
        /// <summary>
        /// Checkers that granted in the latest check, replaced with a new list when a check starts;
        /// Dispose calls LicenceRelease on each.
        /// </summary>
        internal static List<ILicence> LicenceMethodsToRelease;
        /// <summary>
        /// Created, and subscribed to this instance's drive handlers, each time GetLicenceCheckers
        /// puts a Dongle checker into the chain.
        /// </summary>
        private DriveDetector _driveDetector;
        /// <summary>
        /// Serializes the pending-status test and insert in CheckLicenseTypes; _updateLock guards
        /// only the move to Completed.
        /// </summary>
        private static readonly object _checkPendingLock = new object();
        private static readonly object _updateLock = new object();
        /// <summary>
        /// Message from the last IsVersionLicensed call, returned by
        /// GetLastBaseLicenseCheckMessage.
        /// </summary>
        private static string _licenseMessage;
        /// <summary>
        /// Program and feature keys that a dongle granted in the latest multi-key check;
        /// OnDriveArrived revalidates exactly these.
        /// </summary>
        private static List<int> _dongleProgramkeys;
        private static List<int> _dongleFeatureKeys;

        /// <summary>
        /// Raised on the thread that runs the check, which for CheckAsync is the task it starts,
        /// not the caller's thread.
        /// </summary>
        public event EventHandler<LicenceVerifierArgs> CheckCompleted;
        /// <summary>
        /// Raised only when the watched dongle drive is removed and a handler is attached.
        /// </summary>
        public event EventHandler LicenceInvalidated;
        /// <summary> Is raised when LicenceDongle is inserted. Caller has to handle LicenceRevalidation and has to raise the revalidated-event through LicenceReValidated-delegate
        /// </summary>
        internal static event EventHandler<KeyValuePair<bool, string>> LicenceReValidated;
        /// <summary>
        /// Raised by CheckFeatureLicenseAsync, on the caller's synchronization context except for
        /// keys already released, where it fires synchronously.
        /// </summary>
        public event EventHandler<LicenceVerifierArgs> FeatureCheckCompleted;

        public LicenceVerifier(int programKey)
        {
            Logging.Log(LogType.Debug, "LicenceVerifier init");
            // Sets the protocols for every ServicePointManager connection in the process, not only
            // the ones this verifier makes.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            _programkey = programKey;
            // Sets the UI culture before any resource text is read on this thread.
            SetCulture();
            _disposedStarted = false;
            // Both statics are shared by all instances and created only when still null.
            if (AdditionalKeysToRelease == null)
            {
                AdditionalKeysToRelease = new List<int>();
            }

            if (LicenceCheckSyncronizer == null)
            {
                LicenceCheckSyncronizer = new LicenceCheckSyncronizer(_programkey.ToString());
            }

            _licenceReader = new LicenceReaderWriter();
        }

        /// <summary>
        /// Asks a version-specific checker about key presence or demo state only; it runs no
        /// checker chain and shows no UI. Unknown keys return false.
        /// </summary>
        public bool IsLicensingAvailable(int programkey)
        {
            Logging.Log(LogType.Debug, "IsLicensingAvailable: " + programkey);
            BaseProgram program;
            if (Common.Tools.GetProgramByProgramKey(programkey, out program))
            {
                var checker = new LicenceCheckerTools4(programkey, program.Year, program.Revision);
                // Demo state is only consulted when no licence key is found, and only if demo is
                // enabled for the key.
                var result = checker.HasLicenceKey(programkey) || (Zennelia.Common.DCDemoActivation.IsDemoEnabled(programkey) && checker.IsDemo());
                Logging.Log(LogType.Debug, "result:" + result);
                return result;
            }

            Logging.Log(LogType.Debug, "result:false");
            return false;
        }

        public bool IsDCDongleDeactivated()
        {
            Logging.Log(LogType.Debug, ".IsDCDongleDeactivated");
            var result = Common.Tools.IsDCDongleDeactivated();
            Logging.Log(LogType.Debug, "result:" + result);
            return result;
        }

        /// <summary>
        /// The version string supplies the year and revision; for example "2023.1" builds a checker
        /// for major 2023, minor 1. A string without a minor part such as "2023" makes the Version
        /// constructor throw.
        /// </summary>
        public bool IsVersionLicensed(string programVersion)
        {
            BaseProgram program;
            if (Common.Tools.GetProgramByProgramKey(_programkey, out program))
            {
                var version = new Version(programVersion);
                int majorVersion = version.Major;
                int minorVersion = version.Minor;
                var checker = new LicenceCheckerTools4(_programkey, majorVersion, minorVersion);

                var isDemo = (Zennelia.Common.DCDemoActivation.IsDemoEnabled(_programkey) && checker.IsDemo());

                bool hasLicence = checker.IsLicenced() ||
                                 isDemo;
                // The message is stored whatever the result, so GetLastBaseLicenseCheckMessage
                // always reflects this call.
                _licenseMessage = checker.GetLicenceMessage();
                // In demo the message box blocks the caller until dismissed and is made topmost
                // through a new owner form.
                if (isDemo) System.Windows.Forms.MessageBox.Show(new System.Windows.Forms.Form() { TopMost = true }, _licenseMessage);
                return hasLicence;
            }

            return false;
        }

        public string GetLastBaseLicenseCheckMessage()
        {
            return _licenseMessage;
        }

        /// <summary>
        /// Changes only the current thread's UI culture and only for DCProgram keys, taking the
        /// "LanguageShell" setting with English as default.
        /// </summary>
        private void SetCulture()
        {
            if (ProgramList.Instance[_programkey] is DCProgram)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Zennelia.Common.Registry.GetSettings("LanguageShell", Environment.EnglishLanguage));
            }
        }

        /// <summary>
        /// The chain is built on the caller's thread, so any DriveDetector is created there, while
        /// the check itself runs in a new task; the result arrives only through CheckCompleted.
        /// </summary>
        public void CheckAsync()
        {
            if (_disposedStarted)
            {
                // Thrown once Dispose has started, because Dispose has already cleared the events
                // and released licences.
                throw new ObjectDisposedException("Wrong usage. Did you use the using statement to create a LicenceVerifier?");
            }

            // Clears the previous dongle drive so a removal event cannot match a drive from an
            // earlier check.
            ResetDongle();
            var licenseCheckers = GetLicenceCheckers(new List<int> { _programkey });
            var task = new Task(() => { CheckLicenseTypes(licenseCheckers, _programkey); });
            task.Start();
        }

        public bool IsLicenced(Form owner)
        {
            return IsLicenced(owner.Handle, _programkey);
        }

        public bool IsLicenced(IntPtr owner)
        {
            return IsLicenced(owner, _programkey);
        }

        /// <summary>
        /// Keys in an enabled demo are set to true without touching the chain; the rest go through
        /// the multi-key chain and their results are merged in. For example, with program keys 5
        /// and 7 where only 5 is in demo, 5 is set to true and 7 alone is checked.
        /// </summary>
        public LicenceCheckResults AreLicenced(List<int> prgkeys, List<int> featureKeys)
        {

            Logging.Log(LogType.Debug, "START AreLicenced: " + prgkeys.Count + " " + featureKeys.Count);
            var result = new LicenceCheckResults();
            var prgsToCheck = new List<int>();
            foreach (var prgkey in prgkeys)
            {
                // The checker is built with year and revision 0 because here it only answers the
                // demo question.
                var checker = new LicenceCheckerTools4(prgkey, 0, 0);
                if ((Zennelia.Common.DCDemoActivation.IsDemoEnabled(prgkey) &&
                     checker.IsDemo()))
                {
                    result.Results.Add(prgkey, true);
                }
                else
                {
                    prgsToCheck.Add(prgkey);
                }
            }

            var featsToCheck = new List<int>();
            foreach (var featurekey in featureKeys)
            {
                var checker = new LicenceCheckerTools4(featurekey, 0, 0);
                if ((Zennelia.Common.DCDemoActivation.IsDemoEnabled(featurekey) &&
                     checker.IsDemo()))
                {
                    result.Results.Add(featurekey, true);
                }
                else
                {
                    featsToCheck.Add(featurekey);
                }
            }

            // Feature keys are checked in the same pass as program keys, sharing one chain.
            var internalResult = CheckLicenseTypes(prgsToCheck, featsToCheck);
            foreach (var resVal in internalResult.Results)
            {
                result.Results.Add(resVal.Key, resVal.Value);
            }

            Logging.Log(LogType.Debug, "END AreLicenced");
            return result;
        }

        /// <summary>
        /// With an owner handle, a WPF wait window owned by that handle stays open while the check
        /// runs synchronously on this thread. The caption names this instance's program even when
        /// programkey is a feature key.
        /// </summary>
        private bool IsLicenced(IntPtr owner, int programkey)
        {
            var licenceCheckers = GetLicenceCheckers(new List<int> { programkey });
            if (owner != IntPtr.Zero)
            {
                try
                {
                    var waitForm = new WaitWindow(Resources.LicenceCheck, String.Format(Resources.CheckingLicence, Tools.GetProgramNameByProgramKey(_programkey)));
                    var helper = new WindowInteropHelper(waitForm);
                    helper.Owner = owner;
                    waitForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    waitForm.Show();
                    var checkResult = CheckLicenseTypes(licenceCheckers, programkey);
                    waitForm.Close();
                    return checkResult;
                }
                catch (Exception ex)
                {
                    // On any exception the error is logged and the check runs again below without
                    // a wait window.
                    Logging.Log(LogType.Error, ex.Message);
                }
            }

            return CheckLicenseTypes(licenceCheckers, programkey);
        }

        /// <summary>
        /// Keys already released are answered at once without a task. Otherwise First throws if
        /// this program key is unknown. The check runs on a pool thread and the event is raised in
        /// a continuation on the captured context. Denied maps to NotAvailable, while Demo and
        /// Granted both map to Available, with the demo flag set for Demo.
        /// </summary>
        public void CheckFeatureLicenseAsync(int featureKey, IntPtr owner)
        {
            if (AdditionalKeysToRelease.Contains(featureKey))
            {
                FeatureCheckCompleted?.Invoke(this, new LicenceVerifierArgs(LicenceVerifierResult.Available, featureKey, _licence.GetLicenceType(), string.Empty));
                return;
            }

            var program = Common.Tools.GetPrograms().First(c => c.Key == _programkey);
            var programChecker = new Zennelia.Licensing.LicenseChecker.LicenceCheckerTools4(this._programkey, program.Year, program.Revision);
            // Placeholder only; the task always assigns the real result before the continuation
            // reads it.
            var licensed = FeatureLicenseResult.Granted;

            var t = Task.Run(() =>
            {
                licensed = CheckFeatureLicenseInternal(programChecker, owner, featureKey);
            }).ContinueWith((c) =>
            {
                FeatureCheckCompleted?.Invoke(this, new LicenceVerifierArgs((licensed == FeatureLicenseResult.Denied) ? LicenceVerifierResult.NotAvailable : LicenceVerifierResult.Available, featureKey, _licence != null ? _licence.GetLicenceType() : (LicenceType)1000, licensed == FeatureLicenseResult.Demo, _messageHistory == null ? String.Empty : String.Join(System.Environment.NewLine, _messageHistory.Select(m => m.Message))));
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Checks only whether the feature key is present for the program; no chain, demo or
        /// dialog. Unknown program keys give false.
        /// </summary>
        public bool IsFeatureLicensed(int programKey, int featureKey)
        {
            BaseProgram program;
            bool isLicensed = false;
            if (Common.Tools.GetProgramByProgramKey(programKey, out program))
            {
                var programChecker = new LicenceCheckerTools4(programKey, program.Year, program.Revision);

                isLicensed = programChecker.HasLicenceKey(featureKey);
            }
            return isLicensed;
        }

        public bool IsProgramLicensed(int programKey)
        {
            BaseProgram program;
            bool isLicensed = false;
            if (Common.Tools.GetProgramByProgramKey(programKey, out program))
            {
                var programChecker = new LicenceCheckerTools4(programKey, program.Year, program.Revision);

                isLicensed = programChecker.HasLicenceKey(programKey);
            }
            return isLicensed;
        }

        /// <summary>
        /// A null form becomes IntPtr.Zero, which suppresses every dialog further down.
        /// </summary>
        public bool CheckFeatureLicense(Form owner, int programKey, int featureKey)
        {
            return CheckFeatureLicense(owner?.Handle ?? IntPtr.Zero, programKey, featureKey);
        }


        /// <summary>
        /// Demo counts as licensed here: anything but Denied returns true.
        /// </summary>
        public bool CheckFeatureLicense(IntPtr owner, int programKey, int featureKey)
        {
            if (AdditionalKeysToRelease.Contains(featureKey))
            {
                return true;
            }

            BaseProgram program;
            if (Common.Tools.GetProgramByProgramKey(programKey, out program))
            {
                var programChecker = new LicenceCheckerTools4(programKey, program.Year, program.Revision);
                return CheckFeatureLicenseInternal(programChecker, owner, featureKey) != FeatureLicenseResult.Denied;
            }

            return false;
        }

        /// <summary>
        /// Decision order: master key (skipped while a debugger is attached), already released,
        /// program in demo, then key presence. With extended check off, key presence is enough and
        /// a missing key falls back to a feature demo. With extended check on, a present key must
        /// also pass the full checker chain.
        /// </summary>
        internal FeatureLicenseResult CheckFeatureLicenseInternal(ILicenceChecker programChecker, IntPtr owner, int featureKey)
        {
            if (!Debugger.IsAttached)
            {
                if (programChecker.IsZenneliaMasterKey())
                {
                    return FeatureLicenseResult.Granted;
                }
            }

            if (AdditionalKeysToRelease.Contains(featureKey))
            {
                return FeatureLicenseResult.Granted;
            }

            if (programChecker.IsDemo())
            {
                return FeatureLicenseResult.Demo;
            }

            if (!programChecker.IsExtendedLicenceCheckActive())
            {
                if (!programChecker.HasLicenceKey(featureKey))
                {
                    if (IsInDemoMode(owner, featureKey, programChecker))
                    {
                        return FeatureLicenseResult.Demo;
                    }

                    return FeatureLicenseResult.Denied;
                }

                return FeatureLicenseResult.Granted;
            }

            if (programChecker.HasLicenceKey(featureKey))
            {
                // Runs the whole checker chain with the feature key in place of the program key,
                // including the pending-status wait for that key.
                bool isLicensed = IsLicenced(owner, featureKey);
                // A granted key is remembered so later feature checks for it skip the chain.
                if (isLicensed && !AdditionalKeysToRelease.Contains(featureKey))
                {
                    AdditionalKeysToRelease.Add(featureKey);
                }

                if (!isLicensed)
                {
                    // Shows the details left by the failed chain, marshalled to the owner's UI
                    // thread when needed.
                    InvokeIfRequired(owner, () => ShowDetailsDialog(owner));
                }

                return isLicensed ? FeatureLicenseResult.Granted : FeatureLicenseResult.Denied;
            }

            if (IsInDemoMode(owner, featureKey, programChecker))
            {
                return FeatureLicenseResult.Demo;
            }

            return FeatureLicenseResult.Denied;
        }

        /// <summary>
        /// If the feature demo is already running, it either reports expiry (when no extension is
        /// possible) or uses an extension and shows the remaining time at most once per day.
        /// Otherwise it asks the user whether to start a demo. With no owner window it never
        /// prompts: it returns false, except after an extension is used, where it returns true
        /// before the dialog and before the day is recorded.
        /// </summary>
        internal bool IsInDemoMode(IntPtr owner, int featureKey, ILicenceChecker programChecker)
        {
            string featureName;

            NativeWindow ownerWindow = null;
            // Only the expiry path adds to this new history, so an async feature check reports
            // just that message or nothing.
            _messageHistory = new List<ResultDetails>();
            if (owner != IntPtr.Zero)
            {
                // Wrapping the raw handle lets WinForms message boxes and dialogs use it as their
                // owner.
                ownerWindow = new NativeWindow();
                ownerWindow.AssignHandle(owner);
            }

            if (programChecker.IsDemoStateActive(featureKey))
            {
                featureName = programChecker.GetFeatureName(featureKey);
                if (!programChecker.CanExtensionAsDemo(featureKey))
                {
                    if (ownerWindow == null)
                    {
                        return false;
                    }

                    _messageHistory.Add(new ResultDetails(string.Format(Resources.DemoExpired, featureName), "", LicenceVerifierResult.NotAvailable, LicenceType.Local, null));
                    InvokeIfRequired(owner, () => System.Windows.Forms.MessageBox.Show(ownerWindow, string.Format(Resources.DemoExpired, featureName), featureName));

                    return false;
                }

                if (!DemoMessageShownToday(programChecker, featureKey))
                {
                    programChecker.UseExtensionAsDemo(featureKey);
                    var timeSpan = programChecker.GetRemainingTime(featureKey);
                    using (var featureDemo = new FeatureDemoWindow(featureName, timeSpan))
                    {
                        if (ownerWindow == null)
                        {
                            return true;
                        }

                        InvokeIfRequired(owner, () => featureDemo.ShowDialog(ownerWindow));
                        SetDemoMessageShownToday(featureKey);
                    }
                }

                return true;
            }

            if (ownerWindow == null)
            {
                return false;
            }

            featureName = programChecker.GetFeatureName(featureKey);
            var startDemo = false;
            // The result is set inside the delegate; Control.Invoke runs it synchronously, so
            // startDemo is set before it is tested below.
            InvokeIfRequired(owner, () => startDemo = (System.Windows.Forms.MessageBox.Show(ownerWindow, string.Format(Resources.StartDemoFeature, featureName), "", MessageBoxButtons.YesNo) == DialogResult.Yes));

            if (startDemo)
            {
                programChecker.UseExtensionAsDemo(featureKey);
                return true;
            }
            else
            {
                ownerWindow.ReleaseHandle();
                return false;
            }

        }

        /// <summary>
        /// Control.FromHandle gives null for handles that are not WinForms controls of this
        /// process, and then the action runs on the current thread.
        /// </summary>
        private void InvokeIfRequired(IntPtr owner, System.Action action)
        {
            Control form = Control.FromHandle(owner);
            if (form?.InvokeRequired == true)
            {
                form.Invoke(action);
            }
            else
            {
                action();
            }

        }

        /// <summary>
        /// Stores today's date at midnight, as ticks, under a value named after the feature key.
        /// </summary>
        private void SetDemoMessageShownToday(int featureKey)
        {
            var key = Registry.GetDemoRootKey();
            key.SetValue(featureKey.ToString(), DateTime.Now.Date.Ticks);
        }

        /// <summary>
        /// True only when the stored value parses as ticks, falls on today's date and today is not
        /// the last demo day. A value from yesterday gives false, so the demo dialog shows again;
        /// on the last demo day it shows on every check.
        /// </summary>
        private bool DemoMessageShownToday(ILicenceChecker programChecker, int featureKey)
        {
            var key = Registry.GetDemoRootKey();
            if (key.GetValue(featureKey.ToString(), null) != null)
            {
                long ticks;
                if (long.TryParse(key.GetValue(featureKey.ToString()).ToString(), out ticks))
                {
                    if (programChecker.IsLastDemoDay(featureKey))
                    {
                        return false;
                    }

                    var saveDate = new DateTime(ticks);
                    if (saveDate.Date != DateTime.Now.Date)
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        private static void ResetDongle()
        {
            _dongleInserted = false;
            _dongleToWatch = "";
        }

        /// <summary>
        /// Collects the licence checkers that are used for the given keys
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        internal List<ILicence> GetLicenceCheckers(List<int> keys)
        {
            // Builds the chain in this order: ExtendedCheckDeactivated, Unlock, LocalNetwork,
            // Single, Dongle, MultiWeb, Activation. Order matters because the first grant or block
            // ends a single-key check. LocalNetwork and MultiWeb are mutually exclusive: in
            // LocalNetwork mode with no local network IP set, neither is added.
            List<ILicence> licenceCheckers = new List<ILicence>();
            var licData = Common.Tools.GetLicenseData(true);
            licenceCheckers.Add(new ExtendedCheckDeactivated());
            licenceCheckers.Add(new Unlock(_licenceReader));
            if (licData.NewLicenseMethod == NewLicenseMethod.LocalNetwork)
            {
                if (keys.Any(c => licData.IsWebLicensed(c)) && Helper.Common.LocalNetworkIpSet())
                {
                    licenceCheckers.Add(new LocalNetwork(_licenceReader));
                }
            }

            if (keys.Any(c => licData.IsSingleLicensed(c)) || keys.Contains(FccProgramkey))
            {
                licenceCheckers.Add(new Licence.Single());
            }

            // Adding a Dongle checker also starts drive watching for this instance, so removal and
            // insertion of the dongle are noticed later.
            if (keys.Any(c => licData.IsDongleLicensed(c)) || keys.Contains(FccProgramkey))
            {
                licenceCheckers.Add(new Licence.Dongle());
                _driveDetector = new DriveDetector();
                _driveDetector.DeviceArrived += OnDriveArrived;
                _driveDetector.DeviceRemoved += OnDriveRemoved;
            }

            if (licData.NewLicenseMethod != NewLicenseMethod.LocalNetwork)
            {
                licenceCheckers.Add(new MultiWeb(_licenceReader));
            }
            licenceCheckers.Add(new Activation(_licenceReader));
            return licenceCheckers;
        }

        /// <summary>
        /// Polls once a second for at most five rounds, so it returns after about five seconds even
        /// if the other check is still pending; it always sleeps at least once. For example, a
        /// check that completes after 2.5 s is seen in the third round. The caller holds
        /// _checkPendingLock for the whole wait.
        /// </summary>
        private static void WaitForPreviousCheck(int prgKey)
        {
            int lockPrevention = 5;
            int iterator = 0;
            CheckStatus checkStatus;
            do
            {
                iterator++;
                Logging.Log(LogType.Debug, "___WaitForPreviousCheck:" + iterator);
                Thread.Sleep(1000);
                _licenseChecksCompleted.TryGetValue(prgKey, out checkStatus);
            } while ((checkStatus == CheckStatus.Pending && iterator < lockPrevention));

            Logging.Log(LogType.Debug, "___WaitForPreviousCheck Completed: " + Thread.CurrentThread.ManagedThreadId);
        }

        private bool HasPendingCheck(int prgkey)
        {
            CheckStatus checkStatus;
            return _licenseChecksCompleted.TryGetValue(prgkey, out checkStatus) && checkStatus == CheckStatus.Pending;
        }

        /// <summary>
        /// Lets only one check per key be marked pending; a second caller waits for the first to
        /// finish before marking its own.
        /// </summary>
        private bool CheckLicenseTypes(IEnumerable<ILicence> licenceCheckers, int prgkey)
        {
            //check if another verifier with the same programkey already runs (happens if you start multiple verifiers at once)
            //in this case wait until the pending verification is done
            var retVal = false;

            lock (_checkPendingLock)
            {
                if (HasPendingCheck(prgkey))
                {
                    WaitForPreviousCheck(prgkey);
                    CheckStatus result;
                    // The old entry is removed so the TryAdd below can insert this check's Pending
                    // status.
                    _licenseChecksCompleted.TryRemove(prgkey, out result);
                }

                _licenseChecksCompleted.TryAdd(prgkey, CheckStatus.Pending);
            }

            retVal = CheckLicenseTypesInternal(licenceCheckers, prgkey);

            // A separate lock is used because a waiting thread holds _checkPendingLock while it
            // sleeps; if completion needed that lock, the waiter could never see Completed and
            // would always time out.
            lock (_updateLock)
            {
                // Changes the status only if it is still Pending.
                _licenseChecksCompleted.TryUpdate(prgkey, CheckStatus.Completed, CheckStatus.Pending);
            }

            return retVal;
        }

        /// <summary>
        /// Builds one chain for the union of all keys; this path does not use the pending-status
        /// coordination.
        /// </summary>
        private LicenceCheckResults CheckLicenseTypes(List<int> prgkeys, List<int> featureKeys)
        {
            var keys = new List<int>();
            keys.AddRange(prgkeys);
            keys.AddRange(featureKeys);
            var licenseCheckers = GetLicenceCheckers(keys);
            return CheckLicenseTypesInternal(licenseCheckers, prgkeys, featureKeys);
        }

        /// <summary>
        /// Asks each checker in turn, with prgkey or, for 0, this instance's key. Blocked stops
        /// with false and AvailableTemporarily stops with true, each raising CheckCompleted with
        /// its message. Available stops with true, records the dongle drive and raises
        /// CheckCompleted with no message. Other results go on to the next checker.
        /// </summary>
        internal bool CheckLicenseTypesInternal(IEnumerable<ILicence> licenceCheckers, int prgkey)
        {
            _messageHistory = new List<ResultDetails>();
            SetCulture();
            LicenceMethodsToRelease = new List<ILicence>();
            LicenceVerifierData data = new LicenceVerifierData(LicenceVerifierResult.NotAvailable, null);
            foreach (var licence in licenceCheckers.ToList())
            {
                // Set before IsValid so events and messages report the type of the checker being
                // asked.
                _licence = licence;
                data = licence.IsValid(prgkey != 0 ? prgkey : _programkey);
                // SetMessage can overwrite data.Result with the details' result, so the switch
                // acts on the adjusted value.
                SetMessage(licence, data, prgkey);
                switch (data.Result)
                {
                    //licence has been found but is blocked!
                    case LicenceVerifierResult.Blocked:
                        OnLicenceBlocked(_resultDetails.Message);
                        return false;
                    case LicenceVerifierResult.AvailableTemporarily:
                        OnLicenceGrantedTemporarily(_resultDetails.Message);
                        // Temporary grants are also released when the verifier is disposed.
                        LicenceMethodsToRelease.Add(licence);
                        return true;
                    case LicenceVerifierResult.Available:
                        _needToWatchForDongleInsert = false;
                        LicenceMethodsToRelease.Add(licence);
                        // Stores whichever checker granted, dongle or not; OnDriveArrived only
                        // uses it while watching, which this case turns off.
                        _dongleLicence = licence;
                        _invalidatedDialog = null;
                        if (licence.IsDongleType())
                        {
                            // The Drive letter (for example "E") becomes "E:\" to match the path
                            // carried by drive removal events.
                            _dongleToWatch = ((LicenceDataDongleLicence)data.LicenceData).Drive + @":\";
                            _dongleInserted = true;
                        }
                        OnLicenceAvailable();
                        return true;
                    case LicenceVerifierResult.NotAvailable:
                        if (licence.IsDongleType())
                        {
                            _needToWatchForDongleInsert = true;
                        }
                        break;
                }
            }

            //no licence has been found
            OnCheckCompleted(data, _licence.GetLicenceType(), string.Join(System.Environment.NewLine, _messageHistory.Select(c => c.Message)));
            return data.Result == LicenceVerifierResult.Available || data.Result == LicenceVerifierResult.AvailableTemporarily;
        }

        /// <summary>
        /// Each checker gets only the keys the previous checkers failed, and results are merged so
        /// a false can later turn true but a true never turns false. For example, with keys 1 and 2
        /// where Single grants only 1, later checkers are asked about 2 alone. Blocked and
        /// temporary messages are joined into result.Message.
        /// </summary>
        private LicenceCheckResults CheckLicenseTypesInternal(IEnumerable<ILicence> licenceCheckers, List<int> prgkeys, List<int> featKeys)
        {
            _messageHistory = new List<ResultDetails>();
            LicenceMethodsToRelease = new List<ILicence>();
            var result = new LicenceCheckResults();
            _dongleProgramkeys = new List<int>();
            _dongleFeatureKeys = new List<int>();

            var keysToCheck = prgkeys.ToList();
            var featsToCheck = featKeys.ToList();

            foreach (var licence in licenceCheckers.ToList())
            {
                var dataPerKey = new Dictionary<int, LicenceVerifierData>();
                // Once every key is granted, later checkers are not called and their result set
                // stays empty.
                if (keysToCheck.Any() || featsToCheck.Any())
                {
                    dataPerKey = licence.IsValid(keysToCheck, featsToCheck);
                    // Blocked keys count as failed, so later checkers still get a chance to grant
                    // them.
                    var failedKeys = dataPerKey.Where(c => c.Value.Result != LicenceVerifierResult.Available && c.Value.Result != LicenceVerifierResult.AvailableTemporarily).Select(c => c.Key).ToList();
                    // A key that a checker leaves out of its results is not in failedKeys, so it
                    // is dropped from further checks.
                    keysToCheck = keysToCheck.Where(c => failedKeys.Contains(c)).ToList();
                    featsToCheck = featsToCheck.Where(c => failedKeys.Contains(c)).ToList();
                    _licence = licence;
                }
                foreach (var resultData in dataPerKey)
                {
                    SetMessage(licence, resultData.Value, resultData.Key);
                    // Upgrades an earlier false for the key, while an earlier true is left
                    // untouched.
                    if (result.Results.ContainsKey(resultData.Key) && !result.Results[resultData.Key])
                    {
                        result.Results[resultData.Key] = resultData.Value.Result == LicenceVerifierResult.Available || resultData.Value.Result == LicenceVerifierResult.AvailableTemporarily;
                    }
                    else if (!result.Results.ContainsKey(resultData.Key))
                    {
                        result.Results.Add(resultData.Key, resultData.Value.Result == LicenceVerifierResult.Available || resultData.Value.Result == LicenceVerifierResult.AvailableTemporarily);
                    }

                    var message = _licence.GetResultDetails(resultData.Key, resultData.Value).Message;
                    switch (resultData.Value.Result)
                    {
                        //licence has been found but is blocked!
                        case LicenceVerifierResult.Blocked:
                            result.Message += message + System.Environment.NewLine;
                            break;
                        case LicenceVerifierResult.AvailableTemporarily:
                            LicenceMethodsToRelease.Add(licence);
                            result.Message += message + System.Environment.NewLine;

                            break;
                        case LicenceVerifierResult.Available:
                            LicenceMethodsToRelease.Add(licence);
                            _invalidatedDialog = null;
                            if (licence.IsDongleType())
                            {
                                _dongleToWatch = ((LicenceDataDongleLicence)resultData.Value.LicenceData).Drive + @":\";
                                _dongleInserted = true;
                                _dongleLicence = licence;
                                // Only dongle grants are recorded per key, for revalidation when a
                                // drive arrives.
                                if (prgkeys.Contains(resultData.Key)) { _dongleProgramkeys.Add(resultData.Key); }
                                if (featKeys.Contains(resultData.Key)) { _dongleFeatureKeys.Add(resultData.Key); }
                            }
                            break;
                    }
                }

                // Overwritten for each checker in the loop, so the value left is the one computed
                // for the last checker.
                _needToWatchForDongleInsert = dataPerKey.Any(c => c.Value.Result == LicenceVerifierResult.NotAvailable && licence.IsDongleType());

                if (!string.IsNullOrEmpty(result.Message))
                {
                    result.Message.TrimEnd('\r', '\n');
                }
            }

            // Only the feature and program keys a licence method granted go on the release list.
            // Later feature checks for these keys then return Granted without asking again.
            AdditionalKeysToRelease.AddRange(featKeys.Concat(prgkeys).Where(c => result.Results.TryGetValue(c, out var granted) && granted && !AdditionalKeysToRelease.Contains(c)));

            return result;
        }

        /// <summary>
        /// Once details exist, an Activation NotAvailable is ignored so it cannot replace an
        /// earlier, more specific message. Otherwise the details' Result is copied into the
        /// caller's data, a new message is added to the history once, and web or local network
        /// details are kept for the dialog.
        /// </summary>
        private void SetMessage(ILicence licence, LicenceVerifierData resultData, int programkey)
        {
            if (_resultDetails != null)
            {
                if (licence.GetLicenceType() == LicenceType.Activation && resultData.Result == LicenceVerifierResult.NotAvailable)
                { return; }
            }

            var resultDetails = licence.GetResultDetails(programkey, resultData);

            if (resultDetails != null)
            {
                resultData.Result = resultDetails.Result;

                if (!string.IsNullOrEmpty(resultDetails.Message) && _messageHistory.All(c => c.Message != resultDetails.Message))
                {
                    _messageHistory.Add(new ResultDetails(resultDetails.Message, resultDetails.ToolTip, resultData.Result, licence.GetLicenceType(), resultDetails.Details));
                }

                _resultDetails = resultDetails;
                if (licence.GetLicenceType() == LicenceType.WebMultiLicence || licence.GetLicenceType() == LicenceType.LocalNetwork)
                {
                    _webDetails = _resultDetails.Details;
                }
            }
        }

        /// <summary>
        /// Always reports this instance's program key, even when the check ran for a feature key.
        /// </summary>
        private void OnCheckCompleted(LicenceVerifierData data, LicenceType licenceType, string message)
        {
            CheckCompleted?.Invoke(this, new LicenceVerifierArgs(data.Result, _programkey, licenceType, message));
        }

        private void OnLicenceAvailable()
        {
            var data = new LicenceVerifierData(LicenceVerifierResult.Available, null);
            OnCheckCompleted(data, _licence.GetLicenceType(), "");
        }

        private void OnLicenceGrantedTemporarily(string message)
        {
            var data = new LicenceVerifierData(LicenceVerifierResult.AvailableTemporarily, null);
            OnCheckCompleted(data, _licence.GetLicenceType(), message);
        }

        private void OnLicenceBlocked(string message)
        {
            var data = new LicenceVerifierData(LicenceVerifierResult.Blocked, null);
            OnCheckCompleted(data, _licence.GetLicenceType(), message);
        }

        /// <summary>
        /// Acts only when a revalidation handler is attached, a dongle is awaited, none is inserted
        /// and a granting checker is known. The check runs on a new task, and the handler receives
        /// true with the inserted message or false with the affected program names.
        /// </summary>
        private void OnDriveArrived(object sender, DriveDetectorEventArgs e)
        {
            if (LicenceReValidated != null && _needToWatchForDongleInsert && !_dongleInserted && _dongleLicence != null)
            {
                new Task(() =>
                {
                    //OnDriveArrived will be also used to reValidate additional dongle-features and programs (have been added later to the dongle)
                    if (_dongleProgramkeys.Any() || _dongleFeatureKeys.Any())
                    {
                        // After a multi-key check, every dongle key must be Available again for
                        // success.
                        if (_dongleLicence.IsValid(_dongleProgramkeys, _dongleFeatureKeys).All(c => c.Value.Result == LicenceVerifierResult.Available))
                        {
                            LicenceReValidated.Invoke(this, new KeyValuePair<bool, string>(true, Resources.DongleInserted));
                        }
                        else
                        {
                            var keysToRevalidate = _dongleProgramkeys.ToList();
                            keysToRevalidate.AddRange(_dongleFeatureKeys);
                            string message = string.Format(Resources.LicenceDongleNotAvailableDeviceFound, String.Join(", ", keysToRevalidate.Select(c => Tools.GetProgramNameByProgramKey(c))));

                            LicenceReValidated.Invoke(this, new KeyValuePair<bool, string>(false, message));
                        }
                    }
                    else
                    {
                        // After a single-key check, only this instance's program key is
                        // revalidated.
                        if (_dongleLicence.IsValid(_programkey).Result == LicenceVerifierResult.Available)
                        {
                            LicenceReValidated.Invoke(this, new KeyValuePair<bool, string>(true, Resources.DongleInserted));
                        }
                        else
                        {
                            LicenceReValidated.Invoke(this, new KeyValuePair<bool, string>(false, string.Format(Resources.LicenceDongleNotAvailableDeviceFound, Tools.GetProgramNameByProgramKey(_programkey))));
                        }

                    }


                }).Start();
            }
        }

        /// <summary>
        /// Reacts only to the drive recorded at the grant and only when a handler is attached. It
        /// marks the stored result as DongleRemoved and prepares the invalidated dialog without
        /// showing it.
        /// </summary>
        private void OnDriveRemoved(object sender, DriveDetectorEventArgs e)
        {
            if (LicenceInvalidated != null && _dongleToWatch == e.Drive)
            {
                _dongleInserted = false;
                if (_resultDetails != null)
                {
                    _resultDetails.Result = LicenceVerifierResult.DongleRemoved;
                }
                var message = Resources.DongleRemoved;
                _invalidatedDialog = new InvalidatedDialogForm(message) { StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen };
                _needToWatchForDongleInsert = true;
                LicenceInvalidated.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing before a check has stored details. Otherwise it opens the WPF details
        /// window modally with the message history, adding licence counts when web details exist.
        /// </summary>
        public void ShowDetailsDialog(Form parentForm)
        {
            if (_resultDetails != null)
            {
                Details details;
                if (_webDetails != null)
                {
                    details = new Details(new ResultData(_webDetails.AvailableLicencesForProgram, _webDetails.ReservedDongleAndSingleLicences, _webDetails.ReservedWeblicences),
                        _messageHistory.Select(c => new Zennelia.Licensing.Dialogs.ResultDetails(c.Message, c.ToolTip, c.LicenceType)).ToList(), _resultDetails.Result);
                }
                else
                {
                    details = new Details(null,
                        _messageHistory.Select(c => new Zennelia.Licensing.Dialogs.ResultDetails(c.Message, c.ToolTip, c.LicenceType)).ToList(), _resultDetails.Result);
                }

                if (parentForm != null)
                {
                    var helper = new WindowInteropHelper(details);
                    helper.Owner = parentForm.Handle;
                }
                details.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                details.ShowDialog();
            }
        }

        /// <summary>
        /// Owns the window by the given handle or, for IntPtr.Zero, the process main window. If
        /// showing fails it retries with the main window, and if that fails too it shows topmost in
        /// the screen centre without an owner.
        /// </summary>
        public void ShowDetailsDialog(IntPtr handle)
        {
            if (_resultDetails != null)
            {
                Details details;
                if (_webDetails != null)
                {
                    details = new Details(new ResultData(_webDetails.AvailableLicencesForProgram, _webDetails.ReservedDongleAndSingleLicences, _webDetails.ReservedWeblicences),
                        _messageHistory.Select(c => new Dialogs.ResultDetails(c.Message, c.ToolTip, c.LicenceType)).ToList(), _resultDetails.Result);
                }
                else
                {
                    details = new Details(null,
                        _messageHistory.Select(c => new Dialogs.ResultDetails(c.Message, c.ToolTip, c.LicenceType)).ToList(), _resultDetails.Result);
                }

                var proc = Process.GetCurrentProcess();
                var parentwindow = proc.MainWindowHandle;

                try
                {
                    var helper = new WindowInteropHelper(details);
                    helper.Owner = handle != IntPtr.Zero ? handle : parentwindow;
                    details.WindowStartupLocation = WindowStartupLocation.Manual;
                    Helper.Common.CenterWindowToHandle(handle, details);
                    details.ShowDialog();
                }
                catch
                {
                    try
                    {
                        var helper = new WindowInteropHelper(details);
                        helper.Owner = parentwindow;
                        details.WindowStartupLocation = WindowStartupLocation.Manual;
                        Helper.Common.CenterWindowToHandle(handle, details);
                        details.ShowDialog();
                    }
                    catch // try on screen center as fallback - wpf  madness
                    {
                        details.Owner = null;
                        details.Topmost = true;
                        details.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        details.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Removing before adding keeps at most one copy of this handler on the static event
        /// however often the dialog is shown. Returns OK when no invalidation is pending.
        /// </summary>
        public DialogResult ShowInvalidatedDialog(Form parentForm)
        {
            if (_invalidatedDialog != null)
            {
                LicenceReValidated -= LicenceVerifierOnLicenceReValidated;
                LicenceReValidated += LicenceVerifierOnLicenceReValidated;
                return _invalidatedDialog.ShowDialog(parentForm);
            }

            return DialogResult.OK;
        }

        public DialogResult ShowInvalidatedDialog(IntPtr handle)
        {

            if (_invalidatedDialog != null)
            {
                LicenceReValidated -= LicenceVerifierOnLicenceReValidated;
                LicenceReValidated += LicenceVerifierOnLicenceReValidated;
                var window = new NativeWindow();
                window.AssignHandle(handle);
                return _invalidatedDialog.ShowDialog(window);
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Forwards the revalidation result to the invalidated dialog, if one exists.
        /// </summary>
        private void LicenceVerifierOnLicenceReValidated(object sender, KeyValuePair<bool, string> resultMessage)
        {
            _invalidatedDialog?.LicenceVerifierOnLicenceReValidated(resultMessage.Key, resultMessage.Value);
        }

        /// <summary>
        /// Releases every checker in the shared list for this instance's program key; the list
        /// holds the checkers that granted in the latest check of any instance.
        /// </summary>
        private void ReleaseLicenses()
        {
            if (LicenceMethodsToRelease != null && LicenceMethodsToRelease.Any())
            {
                foreach (ILicence licenceMethod in LicenceMethodsToRelease)
                {
                    Logging.Log(LogType.Debug, "LicenceMethodToRelease" + licenceMethod.GetLicenceType());
                    licenceMethod.LicenceRelease(_programkey);
                }
            }
        }

        /// <summary>
        /// Marks disposal as started first so CheckAsync rejects new checks. It then releases
        /// licences, clears this instance's two events and disposes the drive detector, the static
        /// invalidated dialog and the static synchronizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Logging.Log(LogType.Debug, "disposing");
                _disposedStarted = true;
                ReleaseLicenses();
                CheckCompleted = null;
                LicenceInvalidated = null;
                _driveDetector?.Dispose();
                _invalidatedDialog?.Dispose();
                LicenceCheckSyncronizer?.Dispose();
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
