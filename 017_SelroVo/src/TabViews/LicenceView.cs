using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zennelia.Licensing;
using Zennelia.Security;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Properties;
using SelroVo.Controls;

namespace SelroVo.TabViews {
  public partial class LicenceView : UserControl, IZenneliaUserControl {
    public LicenceView() {
      InitializeComponent();
    }
    
    private ZenneliaLicence _systemLicense;

    private const string ColProductShortName = "productShortName";
    private const string ColProductLongName = "productLongName";
    private const string ColRuntimeVersion = "rVersion";
    private const string ColPurchasedVersion = "pVersion";
    private const string ColLicenseCount = "licenseCount";

    private enum Action {
      Searchlicense,
      CheckSuspened10Days,
      DeleteSystemlicense,
      DeleteDemoTimeBound,
      LicenseManager
    };

    /// <summary>
    /// Klick auf den Button "Suchen" aufrufen,
    /// dabei wird nach einer Lizenzdatei auf dem Laufwerk gesucht.
    /// </summary>
    private void CmdSearch_Click(object sender, EventArgs e) {
      ActionClick(Action.Searchlicense);
    }

    /// <summary>
    /// Klick auf den Button "10-Tage lang unterdrücken" aufrufen,
    /// dabei wird die Systemlizenz für 10 Tage freigeschaltet. Das Passwort von der
    /// Zennelia-Hotline wird in einem Dialog vorher angefragt.
    /// </summary>
    private void Cmd10Days_Click(object sender, EventArgs e) {
      ActionClick(Action.CheckSuspened10Days);
    }

    public void InitData() {
      _systemLicense = new ZenneliaLicence(true);
      lbLicenseOwner.Text = string.Format(Resources.LicenseOwnerAndNumber, _systemLicense.CustomerName, _systemLicense.CustomerId);
      var license = _systemLicense.CustomerLicense;

      lbLicenseInfo.Text = string.Format(Resources.LicenseCreatedAndUpdatedNew, license.LastUpdateDate.ToLongDateString());
      if (license.IsSSV) {
        // The maintenance date is appended only when the licence has IsSSV set.
        lbLicenseInfo.Text += string.Format(Resources.MaintenanceActivatedUntil, _systemLicense.ServiceAutoUpdateUntil.ToShortDateString());
      }

      // The licence manager can only be used with the online or offline licence method. For any
      // other method the button stays disabled.
      CmdLicenseManager.Enabled = _systemLicense.CustomerLicense.NewLicenseMethod == NewLicenseMethod.OnlineLicense
                                  || _systemLicense.CustomerLicense.NewLicenseMethod == NewLicenseMethod.OfflineLicense;

      ShowLicenceData();
    }

    /// <summary>
    /// Klick auf den Button "Zeitbindung zurücksetzen" aufrufen,
    /// dabei wird die Demo-Einsprungmöglichkeit wieder zurückgesetzt.
    /// Das Passwort von der Zennelia-Hotline wird in einem Dialog vorher angefragt.
    /// </summary>
    private void ResetDemoTimeBounds_Click(object sender, EventArgs e) {
      ActionClick(Action.DeleteDemoTimeBound);
    }

    /// <summary>
    /// Klick auf den Button "Lizenzverwaltung" aufrufen,
    /// dabei wird das Lizenzabfragetool von Zennelia gestartet.
    /// </summary>
    private void CmdLicenseManager_Click(object sender, EventArgs e) {
      ActionClick(Action.LicenseManager);
    }

    /// <summary>
    /// Klick auf den Button "Systemlizenz löschen" aufrufen,
    /// dabei wird die aktuelle Systemlizenz vom System gelöscht.
    /// Nach erfolgreichem Löschen muss eine neue Systemlizenz installiert werden.
    /// </summary>
    private void CmdDeleteSystemLicense_Click(object sender, EventArgs e) {
      ActionClick(Action.DeleteSystemlicense);
    }

    #region Action-Procedure

    /// <summary>
    /// Klick-Aktion auf die gewünschten Button ausführen.
    /// </summary>
    /// <param name="actionIndex">Die Klick-Aktion entsprechend des geklickten Buttons</param>
    private void ActionClick(Action actionIndex) {
      switch (actionIndex) {
        case Action.DeleteSystemlicense:
          //Passwort von der Zennelia-Hotline ist ein Muss.
          if (LicenseFunctions.ChecKZenneliaTempPassword(false, 0, this)) {
            // The path is read before deleting so that the file can be checked afterwards. The
            // message depends on whether the file still exists, not on the result of the delete
            // call.
            var systemlicensePath = LicenseFunctions.SystemLicenseFilename();
            Files.DeleteFile(systemlicensePath);
            Directories.DeleteDirectory(LicenseFunctions.GetZenneliaLicenseTempPath());

            MessageBox.Show(this, File.Exists(systemlicensePath) ? Resources.SystemLicenseNotDeleted + Resources.PossiblyRightsMissing : Resources.SystemLicenseDeletedZenneliaSuspended);
          }
          break;

        case Action.CheckSuspened10Days:
          if (LicenseFunctions.ChecKZenneliaTempPassword(false, 0, this)) {
            var res = LicenseFunctions.UnlockLicense(10) ? Resources.SystemlicenseUnlockedFor10Days : Resources.SystemLicenseNotUnlocked + Resources.PossiblyRightsMissing;
            MessageBox.Show(this, res);
          }
          break;

        case Action.DeleteDemoTimeBound:
          if (!LicenseFunctions.ChecKZenneliaTempPassword(false, 1, this)) { return; }
          var out_res = LicenseFunctions.DeleteDemoLicenseFiles() ? Resources.TryOutTimeBoundDeletedTryOutUsable : Resources.TryOutTimeBoundNotDeleted + Resources.PossiblyRightsMissing;
          MessageBox.Show(this, out_res);

          break;

        case Action.Searchlicense:
          // The view is refreshed only when SearchLicenceFile returns true, which happens for OK
          // and SameLicenceInstalled.
          if (SearchLicenceFile()) {
            InitData();
          }
          break;

        case Action.LicenseManager:
          LicenseFunctions.StartLicenseManagement(this);
          break;
      }
    }

    /// <summary>
    /// Lässt den Benutzer eine Lizenzdatei auswählen und installiert diese.
    /// </summary>
    /// <returns>Liefert True zurück, wenn eine neue Lizenzdatei installiert wurde.</returns>
    public static bool SearchLicenceFile() {
      // This method is static and needs no view instance. A null or empty path means the dialog
      // was cancelled, and no message is shown.
      string path = LicenseFunctions.GetLicenceFromDialog();

      //Überprüfen, ob der Benutzer auf dem Open-Button vom Explorer-Dialog geklickt hat.
      if (string.IsNullOrEmpty(path))
        return false;

      // This text is shown only when the chosen path no longer exists. Otherwise erg is replaced
      // by the status text below.
      string erg = Resources.LicenseFileNotInstalledFileMissing;
      //Überprüfen, ob die ausgewählte Datei existiert.
      if (File.Exists(path)) {
        erg = string.Empty;

        //Lizenzdatei öffnen und lesen und System installieren.
        switch (LicenseFunctions.UpdateAndInstallSystemLicense(path, null)) {
          case LicenceStatus.OK:
            //Demolizenz Info Meldung wieder entfernen
            DemoLicenceInfo.RemoveDemoMessage();
            // Only a newly installed licence removes the demo message. Reinstalling the same
            // licence leaves it in place.
            return true;

          case LicenceStatus.SameLicenceInstalled:
            return true;

          case LicenceStatus.InvalidCustomerNumber:
            erg = Resources.LicenseInstallFailed + Environment.NewLine + Resources.CustomerNumbersDoesNotMatch;
            break;

          case LicenceStatus.NewLicenseIsOlder:
            erg = Resources.LicenseInstallFailed + Environment.NewLine + Resources.LicenseOutOfTime;
            break;

          case LicenceStatus.OldLicenseWasUpdated:
            erg = Resources.LicenseInstallFailed + Environment.NewLine + Resources.LicenseWasUpdatedLaterThanThisLicense;
            break;

          case LicenceStatus.OldLicenseWasActivated:
            erg = Resources.LicenseInstallFailed + Environment.NewLine + Resources.LicenseWasActivatedLaterThanThisLicense;
            break;

          case LicenceStatus.ErrorReadingSystemLicence:
            erg = Resources.LicenseInstallFailed + Environment.NewLine + Resources.ErrorReadingSystemLicence;
            break;

          case LicenceStatus.ErrorReadingNewLicence:
            erg = Resources.LicenseInstallFailed + Environment.NewLine + Resources.ErrorReadingNewLicence;
            break;
        }
      }

      // No owner window is passed, because this static method has no control to pass.
      MessageBox.Show(erg);
      return false;
    }

    /// <summary>
    /// Tooltip den Buttons zuweisen.
    /// </summary>
    private void SetToolTipToButtons() {
      // This is called once from Load. A second call would add another ToolTip to the same
      // buttons.
      var toolTip = new ToolTip();
      toolTip.SetToolTip(CmdSearch, Resources.SearchLicenseFileOnDisk);
      toolTip.SetToolTip(CmdLicenseManager, Resources.StartLicenseManager);
      toolTip.SetToolTip(_btnDcDemo, Resources.SuspendLicenseCheckFor10Days + Environment.NewLine + Resources.PasswordHotlineRequired);
      toolTip.SetToolTip(CmdResetDemoTimeBounds, Resources.InitializeDemoTimeBounds + Environment.NewLine + Resources.PasswordHotlineRequired);
      toolTip.SetToolTip(CmdDeleteSystemLicense, Resources.DeleteSystemLicenseInstallAnyOtherLicense + Environment.NewLine + Resources.PasswordHotlineRequired);
    }

    #endregion

    private void ShowLicenceData() {
      if (_systemLicense.CustomerLicense == null) return;

      // Clear the rows first: InitData runs again after a licence is installed, and without this
      // the grid would list every product twice.
      DGVData.Rows.Clear();

      //ProgramName steht bei den Schlüssel in der LicenceKey.xml
      var programs = FLKeys.Read(Directories.GetInstalledReleaseFolder());

      //Beim Anzeigen Schlüssel: 20000 ignorieren da es hierfür keinen Eintrag in der LK Datei gibt.
      var licenses = _systemLicense.CustomerLicense.GetLicenses().Where(c => c.Key != 20000).OrderBy(c => c.Name);
      // Products are listed sorted by licence name. The key-file name can differ from that name,
      // so the shown order may not look alphabetical.
      foreach (LicenseItem item in licenses) {
        string desc = null;
        string progName = null;

        // The key file may yield no list; then every product falls back to the texts from the
        // licence itself. If several entries share a key, the first one is used.
        var prog = programs?.FirstOrDefault(c => c.Key == item.Key);
        if (prog != null) {
          desc = prog.Description;
          progName = prog.Name;
        }

        // An empty text in the key file also falls back to the licence item's own text.
        if (string.IsNullOrEmpty(desc)) {
          desc = item.Description;
        }

        if (string.IsNullOrEmpty(progName)) {
          progName = item.Name;
        }

        // The value order must match the column order set up in UcLicense_Load.
        DGVData.Rows.Add(progName, desc, item.Version, item.PurchaseVersion, item.CountLicenses);
      }

      //Optimale breite ermitteln anhand der Inhalte in den DataGridViewcells
      DGVData.AutoResizeColumns();
    }

    #region Event-Handling

    private void UcLicense_Load(object sender, EventArgs e) {
      SetToolTipToButtons();

      DGVData.BackColor = System.Drawing.Color.White;

      // These columns are added only once, on Load, because InitData can run more than once. Their
      // order must match the value order in Rows.Add in ShowLicenceData: name, description,
      // version, purchased version, count.
      DGVData.Columns.Add(ColProductShortName, Resources.Program);
      DGVData.Columns.Add(ColProductLongName, Resources.Description);
      DGVData.Columns.Add(ColRuntimeVersion, Resources.Version);
      DGVData.Columns.Add(ColPurchasedVersion, Resources.PurchasedVersion);
      DGVData.Columns.Add(ColLicenseCount, Resources.Licenses);
      GridFunctions.SetColumnAutosize(DGVData, ColProductLongName, DataGridViewAutoSizeColumnMode.Fill);

      // InitData must come after the columns exist, because it fills rows through Rows.Add.
      InitData();
    }

    #endregion

    public string GetTitle() {
      return Resources.LicenceSettingsTitle;
    }

    private void DGVData_SelectionChanged(object sender, EventArgs e) {
      // Selection is cleared on every change, so the grid never shows a selected row.
      DGVData.ClearSelection();
    }

    private void _btnDcDemo_Click(object sender, EventArgs e) {
      new DCDemo().ShowDialog();
    }

    public void SetContent(bool compatibleWith10Duke) {
      // Exactly one of the two panels is visible at any time.
      _panelOldLicenseSystem.Visible = !compatibleWith10Duke;
      _panel10Duke.Visible = compatibleWith10Duke;
    }

    private void _panel10Duke_Resize(object sender, EventArgs e) {
      // This centres the login panel within this control using integer division. For example, a
      // width of 801 and a panel width of 300 gives Left = 250.
      _panelLogin.Left = (Width - _panelLogin.Width) / 2;
      _panelLogin.Top = (Height - _panelLogin.Height) / 2;
    }

    private void _btnConnect_Click(object sender, EventArgs e) {
      Process.Start("https://connect.example/");
    }
  }
}
