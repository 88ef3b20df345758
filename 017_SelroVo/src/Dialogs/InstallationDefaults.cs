/*
 * Shows the install folders and the UI language, lets the user change them, and then saves them
 * one of two ways. Load fills the work and layout folders from the RootPath and BasePath registry
 * values, falling back to fixed defaults when they are missing. The two folder pickers check each
 * choice and turn OK on or off. OK either has the admin program write the values through an
 * action-list file, or stores user defaults and writes a ';'-separated file of registry lines. It
 * then closes the form, first running the proxy command if that box is ticked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SelroVo.Admin;
using SelroVo.Models;
using SelroVo.Properties;
using static SelroVo.Registry.Functions;
using Common = SelroVo.Helper.Common;
using Directory = System.IO.Directory;

namespace SelroVo.Dialogs
{
    public partial class InstallationDefaults : Form
    {
        /// <summary>
        /// Load reads this to relabel OK and CmdOK_Click reads it to pick the save path, so set it
        /// before the form is shown.
        /// </summary>
        public bool SaveSettingsToRegistry { get; set; }

        public InstallationDefaults()
        {
            InitializeComponent();
        }

        private void InstallationDefaults_Load(object sender, EventArgs e)
        {
            // A missing or empty RootPath falls back to the fixed folder below.
            string folderInRegistry = GetZenneliaLmDirectories("RootPath");
            if (String.IsNullOrEmpty(folderInRegistry))
            {
                folderInRegistry = @"C:\ZenneliaStatik";
            }
            txWorkFolder.Text = folderInRegistry;

            folderInRegistry = GetZenneliaLmDirectories("BasePath");
            if (String.IsNullOrEmpty(folderInRegistry))
            {
                // The default layout folder is built from the work folder text set just above,
                // e.g. C:\ZenneliaStatik\Layouts, so the two blocks must keep this order.
                folderInRegistry = Path.Combine(txWorkFolder.Text, "Layouts");
            }
            txLayoutFolder.Text = folderInRegistry;

            // Shown read-only; nothing in this form writes it back.
            txProgramPath.Text = IO.Directories.GetInstallationPath();

            if (SaveSettingsToRegistry)
            {
                cmdOK.Text = Resources.Save;
            }

            ToolTip toolTip = new ToolTip { IsBalloon = true };
            toolTip.SetToolTip(ChkProxy, Resources.Tooltip_Proxy);
            toolTip.SetToolTip(txProgramPath, Resources.Tooltip_ProgramFolder);
            toolTip.SetToolTip(txWorkFolder, Resources.Tooltip_DatabaseAndProjects);
            toolTip.SetToolTip(txLayoutFolder, Resources.Tooltip_LayoutFolder);

            cbLanguage.Items.Add(new ComboBoxItem(Resources.German, 1031));
            cbLanguage.Items.Add(new ComboBoxItem(Resources.English, 1033));
            // English (index 1) is selected only when the UI culture LCID is 1033; any other
            // culture, German 1031 included, selects index 0. The items must keep their order.
            cbLanguage.SelectedIndex = Thread.CurrentThread.CurrentUICulture.LCID == 1033 ? 1 : 0;

            // Stays hidden until ChkProxy is ticked; ChkProxy_CheckedChanged toggles it.
            lbAdmin.Visible = false;
        }

        private void CmdDialogWorkFolder_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current text, which is empty after a rejected pick.
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog { SelectedPath = txWorkFolder.Text };

            DialogResult dialogResult = folderBrowserDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                // A rejected folder empties the box and disables OK; OK is enabled again only by
                // picking a valid folder here while the layout folder is valid too.
                bool isValidFolder = IO.Directories.IsValidWorkdingDir(folderBrowserDialog.SelectedPath);
                if (!isValidFolder)
                {
                    MessageBox.Show(Resources.OnlyFixedDrivesCanBeUsed);
                    txWorkFolder.Text = "";
                }
                else
                {
                    txWorkFolder.Text = folderBrowserDialog.SelectedPath;
                }

                // The layout check compares against the message text, because a rejected layout
                // folder is stored in the box as that message. A cancelled dialog leaves both the
                // text and OK unchanged.
                cmdOK.Enabled = isValidFolder && txLayoutFolder.Text != Resources.RootPathNotAllowed;
            }
        }

        private void CmdDialogLayoutFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog { SelectedPath = txLayoutFolder.Text };

            // The result is not checked; on cancel SelectedPath keeps its preset text, so the
            // checks below run again on the current value.
            folderBrowserDialog.ShowDialog();

            bool foderIsNotValid = Common.IsRootFolder(folderBrowserDialog.SelectedPath);

            txLayoutFolder.Text = foderIsNotValid ? Resources.RootPathNotAllowed : folderBrowserDialog.SelectedPath;

            // For a valid folder, the plain path written just above is replaced by the value from
            // UNCPath.GetFromPath.
            if (!foderIsNotValid) { txLayoutFolder.Text = Zennelia.Network.UNCPath.GetFromPath(folderBrowserDialog.SelectedPath); }

            // The work-folder handler clears the work folder after a rejected pick, so OK also
            // needs it to be non-empty.
            cmdOK.Enabled = !foderIsNotValid && !String.IsNullOrEmpty(txWorkFolder.Text);
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            if (SaveSettingsToRegistry)
            {
                //Programm wurde gestartet, um die Einstellungen nachträglich zu ändern
                SaveValuesToRegistry();
            }
            else
            {
                // Programm wird zum ersten mal gestartet, um Dateipfade einzurichten
                SaveSettingsForFirstInstallation();
            }

            // Both save paths end here with OK; Abort is set only by CmdAbort_Click.
            DialogResult = DialogResult.OK;

            if (ChkProxy.Checked)
            {
                // Runs only after the folder settings have been saved or handed to the admin
                // program.
                Commands.Execute(null, null, "-proxy", false);
            }

            Close();
        }

        private void SaveSettingsForFirstInstallation()
        {
            string rootFolder = txWorkFolder.Text;
            string layoutFolder = txLayoutFolder.Text;
            int languageId = ((ComboBoxItem)cbLanguage.SelectedItem).Index;
            IO.Directories.SetUserDefaults(rootFolder, layoutFolder, languageId);

            // Each line has the form key;valueName;value, e.g. key;RootPath;C:\ZenneliaStatik.
            List<string> linesToWritetoFile = new List<string>
            {
                @"Software\Valsatec + Beldevan GmbH\Globals\Directories;RootPath;" + rootFolder,
                @"Software\Valsatec + Beldevan GmbH\Globals\Directories;BasePath;" + layoutFolder
            };

            // File.WriteAllLines replaces any file already at that path.
            File.WriteAllLines(Commands.GetFileNameHklmValues(false), linesToWritetoFile);
        }

        private void CmdAbort_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void SaveValuesToRegistry()
        {
            var actionList = new List<InstallAction>();

            // Action strings use '%' as separator, e.g. key%RootPath%C:\ZenneliaStatik, unlike the
            // ';' lines of the first-install file.
            string Delim = Convert.ToString('%');
            var baseNode = new InstallAction((@"Software\Valsatec + Beldevan GmbH\Globals\Directories" + Delim + "RootPath" + Delim + txWorkFolder.Text), ActionType.SetHklm, true, true, 0, false);

            var layoutNode = new InstallAction((@"Software\Valsatec + Beldevan GmbH\Globals\Directories" + Delim + "BasePath" + Delim + txLayoutFolder.Text), ActionType.SetHklm, true, true, 0, false);

            actionList.Add(baseNode);
            actionList.Add(layoutNode);

            // The path is wrapped in quotes so that a path containing spaces reaches the admin
            // program as one argument.
            string actionlistPath = Commands.SaveActionlistForAdmin(actionList);
            string myArgs = "-actionlist " + "\"" + actionlistPath + "\"";

            Commands.StartAdminProgram(Installation.Release.GetInstalledReleaseName(), IO.Directories.GetInstalledReleaseFolder(), 
                myArgs, null, null);
        }

        private void ChkProxy_CheckedChanged(object sender, EventArgs e)
        {
            // The label is visible exactly while the box is ticked.
            lbAdmin.Visible = ChkProxy.Checked;
        }
    }
}
