/*
 * Shows a two-column settings grid (description, value) and writes each change straight to the
 * current user's registry or, for license logging, to a file name. On Load the columns are built
 * and ShowData adds rows in a fixed order: three folder rows with a text-button cell, a separator,
 * three language rows, and, only when NextRelease.ZenneliaInstallationSelected() is true, a second
 * separator and a block of option rows. Combo edits are committed at once through
 * CurrentCellDirtyStateChanged. CellValueChanged then calls the handler stored in the cell's first
 * item, and that handler writes the value. Folder rows change only through SelectPathForCell,
 * which dispatches on the EActionType kept in the cell's Tag, while CellPainting places or hides
 * the button controls.
 */
using Zennelia.Common;
using SelroVo.Controls;
using SelroVo.Controls.DataGridView;
using static SelroVo.Controls.DataGridView.TextButton;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Registry;
using SelroVo.Setup;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Installation;

namespace SelroVo.TabViews
{
    /// <summary>
    /// Contains views for user and admin settings
    /// </summary>
    public partial class SettingsView : UserControl, IZenneliaUserControl
    {
        /// <summary>
        /// Column names used to look cells up; ColSetting is added second, so it is the same column
        /// as the index 1 used elsewhere in this class.
        /// </summary>
        private const string ColDescription = "description";
        private const string ColSetting = "setting";
        /// <summary>
        /// Release name passed to Release.IsReleaseOlderThan; the layout path is also saved to HKLM
        /// only when the installed release is older than this one.
        /// </summary>
        private const string FirstNewRelease = "R-2018-1";

        /// <summary>
        /// Row of the "UseOpenGlHwA106" option, kept so SettingsSetDataHW106 can read its value
        /// when the other hardware acceleration row changes.
        /// </summary>
        private DataGridViewRow _useHardware106Row;

        public SettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps a combo position to the stored language value, in the order the names appear in
        /// ShowData's language strings; picking the third entry (index 2) stores 1045.
        /// </summary>
        private readonly Dictionary<int, int> _languageMapping = new Dictionary<int, int>
        {
            {0, 1031},
            {1, 1033},
            {2, 1045},
            {3, 1040},
            {4, 1036}
        };

        /// <summary>
        /// Maps a combo position to the stored hardware acceleration value: the first entry stores
        /// 1, the second 2 and the third 0.
        /// </summary>
        private readonly Dictionary<int, int> _hardwareAccelerationMapping = new Dictionary<int, int>
        {
                {0, 1},
                {1, 2},
                {2, 0}
        };

        /// <summary>
        /// load all data
        /// sets the datagridview properties
        /// </summary>
        /// <param name="sender">loadevent sender</param>
        /// <param name="e">loadevent contents</param>
        private void UcPersonalSettings_Load(object sender, EventArgs e)
        {
            // Overrides the EditOnEnter mode set in the designer; CellEnter still starts editing
            // itself through BeginEdit.
            DGVData.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            // Attached before any rows exist, so every later combo change is committed
            // immediately.
            DGVData.CurrentCellDirtyStateChanged += DGVData_CurrentCellDirtyStateChanged;
            DGVData.Columns.Add(ColDescription, Properties.Resources.settingsHeaderDescription);
            // The value column defaults to combo cells; folder and separator rows replace cell 1
            // with other cell types.
            DGVData.Columns.Add(new DataGridViewComboBoxColumn { Name = ColSetting, HeaderText = Properties.Resources.settingsHeaderValue });
            GridFunctions.SetColumnAutosize(DGVData, ColSetting, DataGridViewAutoSizeColumnMode.Fill);
            DGVData.BorderStyle = BorderStyle.None;
            DGVData.ColumnHeadersDefaultCellStyle.Font = new Font(DGVData.Font, FontStyle.Bold);
            foreach (DataGridViewColumn column in DGVData.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            DGVData.MultiSelect = false;
            // ShowData runs before CellValueChanged is attached, so loading the initial values
            // into rows does not call any handler or write to the registry.
            ShowData();
            DGVData.CellValueChanged += DGVData_CellValueChanged;
            DGVData.CellPainting += dgv_CellPainting;
        }

        /// <summary>
        /// Kind of folder row, stored in the value cell's Tag and read back in SelectPathForCell to
        /// choose which registry value is written.
        /// </summary>
        private enum EActionType
        {
            LayoutPath = 1,
            PathUser,
            PathTemp
        };

        /// <summary>
        /// select a folder for the current cell and store it in the registry
        /// </summary>
        private void SelectPathForCell()
        {
            if (DGVData.CurrentCell == null)
            {
                return;
            }

            // The dialog opens at the cell's current path, so the cell value must be non-null
            // here.
            var folderBrowserDialog = new FolderBrowserDialog
            {
                SelectedPath = DGVData.CurrentCell.Value.ToString()
            };
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // A root folder is dropped without a message; neither the cell nor the registry
            // changes.
            if (Common.IsRootFolder(folderBrowserDialog.SelectedPath))
            {
                return;
            }

            string path = folderBrowserDialog.SelectedPath;
            // The cell shows the chosen path first; the layout case below then replaces it with
            // the stored value.
            DGVData.CurrentCell.Value = path;
            DGVData.AutoResizeColumns();

            var actionType = (EActionType)DGVData.CurrentCell.Tag;
            switch (actionType)
            {
                case EActionType.LayoutPath:
                    // A mapped drive is turned into its UNC form; if none is found but the path is
                    // already a network path, the path is kept as is.
                    var uncPath = Zennelia.Network.UNCPath.GetFromPath(path);
                    if (string.IsNullOrEmpty(uncPath) && Proxy.PathIsNetworkPath(path))
                    {
                        uncPath = path;
                    }
                    // BasePath under the current user's Directories key receives the resolved
                    // value.
                    Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories", "BasePath", RegistryHive.CurrentUser, uncPath, true);
                    // Releases older than FirstNewRelease also keep the layout path in HKLM.
                    if (Release.IsReleaseOlderThan(FirstNewRelease))
                    {
                        Admin.Commands.SaveLayoutToHKLM();
                    }

                    // After saving, the cell shows exactly what was stored.
                    DGVData.CurrentCell.Value = uncPath;
                    break;
                case EActionType.PathUser:
                    var uncUserPath = Zennelia.Network.UNCPath.GetFromPath(path);
                    path = string.IsNullOrEmpty(uncUserPath) && Proxy.PathIsNetworkPath(path) ? path : uncUserPath;
                    // The resolved value is stored as UserPath under the same Directories key.
                    Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories", "UserPath", RegistryHive.CurrentUser, path, true);

                    break;
                case EActionType.PathTemp:

                    // netzwerkpfade sind nicht erlaubt beim Temp-Pfad
                    if (Proxy.PathIsNetworkPath(path))
                    {
                        // For a network path the cell reverts to the stored TmpPath and a message
                        // is shown; nothing is written.
                        path = Functions.GetRegValueCU("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories", "TmpPath");
                        DGVData.CurrentCell.Value = path;
                        DGVData.AutoResizeColumns();
                        MessageBox.Show(string.Format(Properties.Resources.NetworkpathNotAllowed, @"TEMP"));
                        break;
                    }
                    // Only a local path reaches this write.
                    Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Directories", "TmpPath", RegistryHive.CurrentUser, path, true);
                    break;
                default:
                    {
                        return;
                    }
            }

        }

        /// <summary>
        /// Verwendet einen Text-Button blauer Pfeil 
        /// einmalklick um Ordner setzen zu können
        /// </summary>
        /// <param name="description">description on the left</param>
        /// <param name="value">value on the right</param>
        /// <param name="selection">onclickevent</param>
        private void SetItemWithFolder(string description, string value, EActionType selection)
        {
            // The row is added with plain values first, then the value cell is replaced by a
            // text-button cell that shows the same value.
            int lastrowIdx = DGVData.Rows.Add(new object[] {description, value});
            var textButtonCell1 = new DataGridViewTextButtonCell(value);
            // The button makes its own cell current and opens the folder dialog; because the row
            // is read-only, this is the only way to change the path.
            textButtonCell1.ButtonClickHandler += (object sender1, TextButtonEventArgs args1) =>
            {
                DGVData.CurrentCell = DGVData.Rows[args1.RowIndex].Cells[1];
                DGVData.CurrentCell.Selected = true;

                if(args1.RowIndex < 0)
                {
                    return;
                }
                SelectPathForCell();
            };
            DGVData.Rows[lastrowIdx].Cells[1] = textButtonCell1;
            DGVData.Rows[lastrowIdx].Cells[1].Value = value;
            textButtonCell1.SetClickListener(lastrowIdx);
            // The Tag tells SelectPathForCell which registry value this row writes.
            DGVData.Rows[lastrowIdx].Cells[ColSetting].Tag = selection;
            // Read-only keeps typing from changing the path, so every change goes through the
            // dialog and its checks.
            DGVData.Rows[lastrowIdx].ReadOnly = true;
            DGVData.Rows[lastrowIdx].Cells[1].ReadOnly = true;
            DGVData.Invalidate();
        }


        /// <summary>
        /// Generic option handler: writes the cell's value under the registry name carried by the
        /// item.
        /// </summary>
        private void Settings_Changed(object sender, DataGridViewComboBoxItemEventArgs e)
        {
            SettingsSetData(sender, e.RegistryKey);
        }

        /// <summary>
        /// Writes UseOpenGlHwA and then re-writes the 106 row's current value, so both are stored
        /// together whenever the first one changes.
        /// </summary>
        private void Settings_Changed_HW(object sender, DataGridViewComboBoxItemEventArgs e)
        {
            SettingsSetData(sender, e.RegistryKey);
            SettingsSetDataHW106();
        }

        /// <summary>
        /// set registry entry "HW Beschleunigung Version 106"
        /// </summary>
        private void SettingsSetDataHW106()
        {
            // _useHardware106Row is assigned only when NextRelease.ZenneliaInstallationSelected()
            // is true. Settings_Changed_HW is attached only in that same branch.
            int hardware = Convert.ToInt32(_useHardware106Row.Cells[ColSetting].Value);
            // Stored as an int under UseOpenGlHwA106 in the Settings key.
            Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "UseOpenGlHwA106", RegistryHive.CurrentUser, hardware, true);
        }

        private void Logging_Changed(object sender, DataGridViewComboBoxItemEventArgs e)
        {
            // Combo index 0 means logging on and 1 means off; the setting is kept by renaming the
            // first NLog* file found in the installed release folder.
            int v = Convert.ToInt32(((DataGridViewComboBoxCell)sender).Value);
            var originPath = Directory
                .GetFiles(SelroVo.IO.Directories.GetInstalledReleaseFolder(), "Zennelia.Licensing.Common.NLog*")
                .FirstOrDefault();
            // With no matching file nothing happens and the combo keeps the chosen value.
            if (!string.IsNullOrEmpty(originPath))
            {
                try
                {
                    var filename = v == 0 ? "Zennelia.Licensing.Common.NLog.config" : "Zennelia.Licensing.Common.NLog_disabled.config";
                    // For 0 the file gets the ".config" name, otherwise the "_disabled.config"
                    // name, in the same folder.
                    File.Move(originPath, Path.Combine(Path.GetDirectoryName(originPath), filename));
                }
                catch (Exception ex)
                {
                    // A failed move, such as a name that already exists, is only reported; the
                    // file keeps its old name.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// sets registryentry after combobox has changed
        /// </summary>
        /// <param name="sender">the control</param>
        private void SettingsSetData(object sender, string settingVariable)
        {
            var senderCell = (DataGridViewComboBoxCell)sender;
            // The cell value is the item Key, that is, the mapped value, stored as an int in
            // Settings.
            Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", settingVariable, RegistryHive.CurrentUser, Convert.ToInt32(senderCell.Value), true);
        }

        private void CmLanguageUI_Click(object sender, EventArgs e)
        {
            var senderCell = (DataGridViewComboBoxCell)sender;
            // The three language handlers differ only in the registry name they pass on.
            SetLanguage(senderCell, "LanguageShell");
        }

        private void CmLanguageOut_Click(object sender, EventArgs e)
        {
            var senderCell = (DataGridViewComboBoxCell)sender;
            SetLanguage(senderCell, "LanguageOut");
        }

        private void CmLanguageAdmin_Click(object sender, EventArgs e)
        {
            var senderCell = (DataGridViewComboBoxCell)sender;
            SetLanguage(senderCell, "LanguageAdmin");         
        }

        private void SetLanguage(DataGridViewComboBoxCell cm, string regItem)
        {
            int language = Convert.ToInt32(cm.Value);
            // Each language change is written and then followed by
            // Setup.ProgramList.WriteForToolsIntf.
            Functions.SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", regItem, RegistryHive.CurrentUser, language, true);            
            Setup.ProgramList.WriteForToolsIntf();
        }

        /// <summary>
        /// prüft ob Pfad für Layout richtig gesetzt ist
        /// </summary>
        private static void LayoutPathCorrection()
        {
            // An already set current-user layout path is left alone.
            string layoutPath = Settings.GetZenneliaLayoutPathCu();
            if (!string.IsNullOrEmpty(layoutPath))
            {
                return;
            }
            //Layoutpath ist nicht gesetzt, auf Global Path legen
            layoutPath = Functions.GetZenneliaLmDirectories("BasePath");
            Functions.SetZenneliaCuManagement("BasePath", layoutPath);
        }

        /// <summary>
        /// load settingslist into datagridview
        /// </summary>
        private void ShowData()
        {
            // Order matters: the path is corrected before the folder rows read it.
            LayoutPathCorrection();
            SetItemsWithFolder();

            AddSeparator();

            string langUi, langOut, langAdmin;
            // Each string is "title;option;option…"; the first part becomes the row text and the
            // rest become combo entries whose positions _languageMapping turns into values.
            langUi = SelroVo.Properties.Resources.LanguageUI + ";" + SelroVo.Properties.Resources.LanguageGerman + ";" + SelroVo.Properties.Resources.LanguageEnglish + ";" +
                    SelroVo.Properties.Resources.LanguagePolish + ";" + SelroVo.Properties.Resources.LanguageItalian + ";" + SelroVo.Properties.Resources.LanguageFrench;

            langOut = SelroVo.Properties.Resources.LanguageOut + ";" + SelroVo.Properties.Resources.LanguageGerman + ";" + SelroVo.Properties.Resources.LanguageEnglish + ";" +
                    SelroVo.Properties.Resources.LanguagePolish + ";" + SelroVo.Properties.Resources.LanguageItalian + ";" + SelroVo.Properties.Resources.LanguageFrench;

            langAdmin = SelroVo.Properties.Resources.LanguageAdmin + ";" + SelroVo.Properties.Resources.LanguageGerman + ";" + SelroVo.Properties.Resources.LanguageEnglish + ";" +
                    SelroVo.Properties.Resources.LanguagePolish + ";" + SelroVo.Properties.Resources.LanguageItalian + ";" + SelroVo.Properties.Resources.LanguageFrench;

            // Cancels grid data errors, for example a stored value that matches no combo Key, so
            // the grid shows no error dialog for them.
            DGVData.DataError += (sender, args) => args.Cancel = true;
            SetItemForSettings(langUi, CmLanguageUI_Click, "LanguageShell", _languageMapping);
            SetItemForSettings(langOut, CmLanguageOut_Click, "LanguageOut", _languageMapping);
            SetItemForSettings(langAdmin, CmLanguageAdmin_Click, "LanguageAdmin", _languageMapping);

            // The option block and the 106 row exist only in this branch.
            if (NextRelease.ZenneliaInstallationSelected())
            {
                AddSeparator();
                SetItemForSettings(Properties.Resources.SettingsHidePrograms, Settings_Changed, "StartFccDirectly");
                SetItemForSettings(Properties.Resources.IntegrityOnStart, Settings_Changed, "DisableIntegrityCheckOnStart");
                SetItemForSettings(Properties.Resources.settingsInternetCheck, Settings_Changed, "InternetCheckStatus");
                SetItemForSettings(Properties.Resources.DisableUpdateNotifications, Settings_Changed, "UpdateNotifications");
                SetItemForSettings(Properties.Resources.settingsAlternateServer, Settings_Changed, "AlternateDBSkipCheck");
                SetItemForSettings(Properties.Resources.settingsSystemProxy, Settings_Changed, "NoSystemProxyCheck");
                SetItemForLoggingSetting(Properties.Resources.LicenseLogging, Logging_Changed);
                SetItemForSettings(Properties.Resources.settingsSaveAs, Settings_Changed, "SaveAs");
                // Returns the UseOpenGlHwA value read, default 2 (the second entry), and that
                // value becomes the default of the 106 row, so an unset 106 value follows the
                // first setting.
                var hardwareAccValue = SetItemForSettings(Properties.Resources.settingsHardwareAcceleration, Settings_Changed_HW, "UseOpenGlHwA", _hardwareAccelerationMapping, 2);
                SetItemForSettings(Properties.Resources.settingsHardwareAccelerationPlus, Settings_Changed, "UseOpenGlHwA106", _hardwareAccelerationMapping, hardwareAccValue);
                // The 106 row is the last row added, by the call just above.
                _useHardware106Row = DGVData.Rows[DGVData.Rows.Count - 1];
                SetItemForSettings(Properties.Resources.settingsUseTemplates, Settings_Changed, "UseTemplate");
                // The decimal point option has no mapping, so positions are stored as 0, 1, …,
                // with 1 as default.
                SetItemForSettings(Properties.Resources.settingsDecimalPoint, Settings_Changed, "OutputDecimalPoint", null, 1);
            }
            DGVData.AutoResizeColumns();
            DGVData.CurrentCell = null;
            // Row heights are scaled for DPI except on button rows; separators get scaled too.
            foreach (DataGridViewRow dataGridViewRow in DGVData.Rows)
            {
                if (dataGridViewRow.Cells[1].GetType() != typeof(DataGridViewTextButtonCell))
                {
                    dataGridViewRow.Height = DpiScaling.GetScaledValue(dataGridViewRow.Height);
                }
            }   
        }

        /// <summary>
        /// adds the rows for layout, user and temp folder
        /// </summary>
        private void SetItemsWithFolder()
        {
            SetItemWithFolder(Properties.Resources.LayoutFolder, Settings.GetZenneliaLayoutPathCu(), EActionType.LayoutPath);
            SetItemWithFolder(Properties.Resources.settingsUserFolder, Settings.GetZenneliaUserPathCu(), EActionType.PathUser);
            SetItemWithFolder(Properties.Resources.settingsTempFolder, Settings.GetZenneliaTempPathCu(), EActionType.PathTemp);
        }

        /// <summary>
        /// adds a row with a ComboBoxCell for the license logging setting
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="clickEvent"></param>
        private void SetItemForLoggingSetting(string settings, EventHandler<DataGridViewComboBoxItemEventArgs> clickEvent)
        {
            // RemoveEmptyEntries drops empty segments, so the first remaining part is always the
            // title.
            string[] sAry = settings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var titel = sAry[0];

            var comboBoxCell1 = new DataGridViewComboBoxCell
            {
                FlatStyle = FlatStyle.Flat,
                DisplayMember = "Value",
                ValueMember = "Key"
            };

            var dgvBindingList1 = new BindingList<DataGridViewComboBoxItem>();

            // Options are stored by position (0, 1, …), and the registry name is empty because
            // this setting lives in a file name.
            for (int i = 1; i < sAry.Length; i++)
            {
                int value = i - 1;
                dgvBindingList1.Add(new DataGridViewComboBoxItem(value, sAry[i], string.Empty, clickEvent));
            }
            comboBoxCell1.DataSource = new BindingList<DataGridViewComboBoxItem>(dgvBindingList1);

            var nlogFile = Directory
                .GetFiles(SelroVo.IO.Directories.GetInstalledReleaseFolder(), "Zennelia.Licensing.Common.NLog*")
                .FirstOrDefault();
            // 0 only when the first NLog* file ends with the exact enabled name; a missing file or
            // any other name gives 1.
            int currentVal = nlogFile != null && nlogFile.EndsWith("Zennelia.Licensing.Common.NLog.config") ? 0 : 1;

            var textCell = new DataGridViewTextBoxCell { Value = titel };

            var row = new DataGridViewRow();
            row.Cells.Add(textCell);
            row.Cells.Add(comboBoxCell1);
            textCell.ReadOnly = true;

            int rowIndex = DGVData.Rows.Add(row);

            // The value is set after the row is in the grid, through the column name.
            DGVData.Rows[rowIndex].Cells[ColSetting].Value = currentVal;
        }

        /// <summary>
        /// adds a row with a ComboBoxCell for a registry setting
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="clickEvent"></param>
        /// <param name="regValueName"></param>
        private int SetItemForSettings(string settings, EventHandler<DataGridViewComboBoxItemEventArgs> clickEvent, string regValueName, Dictionary<int, int> mapping = null, int defaultValue = 0)
        {

            // The lock is read first; a locked row is greyed, its title gets a prefix and its
            // combo becomes read-only.
            bool lockValue = Functions.CheckLockValue(regValueName);

            string[] sAry = settings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var titel = sAry[0];

            var comboBoxCell1 = new DataGridViewComboBoxCell
            {
                FlatStyle = FlatStyle.Flat,
                DisplayMember = "Value",
                ValueMember = "Key"
            };

            var dgvBindingList1 = new BindingList<DataGridViewComboBoxItem>();

            for (int i = 1; i < sAry.Length; i++)
            {
                // A mapping must hold a key for every option position, or the lookup throws.
                int value = mapping == null ? i - 1 : mapping[i-1];
                dgvBindingList1.Add(new DataGridViewComboBoxItem(value, sAry[i], regValueName, clickEvent));
            }
            comboBoxCell1.DataSource = new BindingList<DataGridViewComboBoxItem>(dgvBindingList1);

            int currentVal = defaultValue; 
            if (!string.IsNullOrEmpty(regValueName))
            {
                // Falls back to defaultValue when the registry has no value.
                currentVal = Functions.GetZenneliaCuSettingsInt(regValueName, defaultValue);
            }

            var row = new DataGridViewRow();
            var textCell = new DataGridViewTextBoxCell { Value = titel };
            
            row.Cells.Add(textCell);
            row.Cells.Add(comboBoxCell1);
            textCell.ReadOnly = true;
            if (lockValue)
            {
                comboBoxCell1.ReadOnly = true;
                textCell.Value = "(gesperrt) " + textCell.Value;
                row.DefaultCellStyle = new DataGridViewCellStyle(row.DefaultCellStyle) { BackColor = Color.LightGray };
            }

            int rowIndex = DGVData.Rows.Add(row);

            DGVData.Rows[rowIndex].Cells[ColSetting].Value = currentVal;
            // Returned so a caller can use it as the default of a dependent row, as ShowData does
            // for hardware acceleration.
            return currentVal;
        }

        /// <summary>
        /// Fügt einen Trenner (Zeile) mit Hintergrundfärbung ein
        /// </summary>
        private void AddSeparator()
        {
            // A separator is a row whose value cell becomes a text box, so no combo is drawn; its
            // height is a quarter of the scroll bar height, e.g. 17 gives 4 by integer division.
            int rowIndex = DGVData.Rows.Add();
            DGVData.Rows[rowIndex].Cells[1].Value = null;
            DGVData.Rows[rowIndex].Cells[1] = new DataGridViewTextBoxCell();
            DGVData.Rows[rowIndex].DefaultCellStyle.BackColor = Color.LightBlue;
            DGVData.Rows[rowIndex].Height = SystemInformation.HorizontalScrollBarHeight / 4;
            DGVData.Rows[rowIndex].ReadOnly = true;
            DGVData.Rows[rowIndex].Cells[1].ReadOnly = true;
        }
        /// <summary>
        /// Wird bei anklicken der Zelle ausgeführt
        /// Wird nur benötigt um die Anzeige der DropDownList zu ermöglichen
        /// </summary>
        /// <param name="sender">Steuerelement</param>
        /// <param name="e">Event Argument</param>
        private void DGVData_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering a cell starts editing and opens a combo's list, so one click is enough to
            // choose.
            DGVData.BeginEdit(true);
            var comboBox1 = DGVData.EditingControl as DataGridViewComboBoxEditingControl;
            if (comboBox1 != null)
            {
                comboBox1.DroppedDown = true;
            }

        }

        private void DGVData_Scroll(object sender, ScrollEventArgs e)
        {
            // Repaints on scroll so the button controls follow their cells.
            DGVData.Invalidate();
        }

        /// <summary>
        /// Wird ausgeführt wenn in einer DataGridView Combobox Änderungen gemacht werden
        /// Dieses Event wird zwingend benötigt, da beim normalen SelectedIndex Event die Änderungen
        /// immer zeitversetzt aufkommen.
        /// </summary>
        /// <param name="sender">Steuerelement</param>
        /// <param name="e">Event Argument</param>
        private void DGVData_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (DGVData.IsCurrentCellDirty)
            {
                // Committing here makes CellValueChanged fire as soon as an item is picked.
                DGVData.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        } 

        private void DGVData_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only combo cells are handled; folder and separator rows do nothing here.
            if (DGVData.Rows[e.RowIndex].Cells[1] is DataGridViewComboBoxCell cell)
            {
                if (cell.Items.Count > 0)
                {
                    // Every item in a cell carries the same registry name and handler, so the
                    // first item is enough; the handler reads the new value from the cell itself.
                    var comboBoxItem = cell.Items[0] as DataGridViewComboBoxItem;
                    comboBoxItem?.Handler.Invoke(cell,
                       new DataGridViewComboBoxItemEventArgs(comboBoxItem.RegistryKey));
                }
                DGVData.Invalidate();
            }
        }        

        private void dgv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Works out the range of rows on screen, starting at the first scrolled row.
            int visibleRowsCount = DGVData.DisplayedRowCount(true);
            // The same row as FirstDisplayedCell.RowIndex; Mono leaves FirstDisplayedCell null.
            int minRow = DGVData.FirstDisplayedScrollingRowIndex;
            int maxRow = minRow + visibleRowsCount -1;

            bool buttonVisible = false;
            // Checks whether any row in that range holds a button cell.
            for (int i = minRow; i < maxRow; i++)
            {
                if (DGVData.Rows[i].Cells[1] is DataGridViewTextButtonCell)
                {
                    buttonVisible = true;
                }
            }

            // When none is visible, every button control is hidden, since those controls sit on
            // top of the grid and would stay visible otherwise.
            if (!buttonVisible)
            {
                foreach (DataGridViewRow datRow in DGVData.Rows)
                {
                    var dtCell = datRow.Cells[1] as DataGridViewTextButtonCell;
                    if (dtCell != null)
                    {
                        dtCell.EditingControl.Visible = false;
                    }
                }
                return;
            }

            // A visible button cell gets its control moved to the cell's position and width.
            if (e.ColumnIndex == 1 && e.RowIndex > -1 &&
                DGVData[e.ColumnIndex, e.RowIndex] is DataGridViewTextButtonCell)
            {
                var cell = DGVData[e.ColumnIndex, e.RowIndex] as DataGridViewTextButtonCell;
                if (cell != null)
                {
                    cell.EditingControl.Visible = true;
                    cell.EditingControl.Location = new Point(e.CellBounds.X, e.CellBounds.Y);
                    // The control keeps its own height; asking for the cell height makes Mono
                    // re-lay out the grid on every paint.
                    cell.EditingControl.Size = new Size(e.CellBounds.Width, cell.EditingControl.Height);
                }
            }
        }

        private void DGVData_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header clicks have no row and are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }

            // A right click also starts editing and opens a combo's list.
            if (e.Button != MouseButtons.Right) return;
            DGVData.BeginEdit(true);
            var comboBox1 = DGVData.EditingControl as DataGridViewComboBoxEditingControl;
            if (comboBox1 != null)
            {
                comboBox1.DroppedDown = true;
            }
        }

        private void DGVData_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            // Mouse down makes the clicked cell current, so the BeginEdit in CellMouseClick works
            // on that cell.
            DGVData.CurrentCell = DGVData.Rows[e.RowIndex].Cells[e.ColumnIndex];
            DGVData.CurrentCell.Selected = true;
        }

        /// <summary>
        /// Interface member; this view loads its data in the Load event.
        /// </summary>
        public void InitData()
        {
            // not needed
        }

        /// <summary>
        /// returns the title of the settings view
        /// </summary>
        /// <returns></returns>
        public string GetTitle()
        {
            // Title comes from resources, so it follows the UI language.
            return Properties.Resources.SettingsSettingsTitle;
        }
    }


}
