/*
 * Shows the update pop-up, with one row each for release, patch and FSO status, read from the
 * stored status values whenever it loads or is activated. Each update button starts SelvoTor.exe
 * with its own switch. The release and patch buttons then hide the window, while the FSO button
 * raises FsoUpdateStarted, on which Main exits. ShowWindow starts an auto-dismiss timer that
 * entering the window with the mouse cancels; after that, leaving the window or losing focus hides
 * it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelroVo;
using SelroVo.Controls;
using SelroVo.Registry;

namespace EvveMex;

public class UpdateWindow : Form
{
    /// <summary>
    /// Set by any mouse entry and reset by ShowWindow. While it is set, the timed auto-close does
    /// nothing, and leaving the window hides it instead.
    /// </summary>
    private bool _cancelAutoClose;

    private System.ComponentModel.IContainer components;
    private Label _lblRelease;
    private Label _lblPatch;
    private Label _lblFso;
    private ZenneliaButton _btnReleaseUpdate;
    private ZenneliaButton _btnPatchUpdate;
    private ZenneliaButton _btnFsoUpdate;
    private Panel panel;
    private Panel _panelHeader;
    private Label _lbltTitle;

    public event EventHandler FsoUpdateStarted;

    public UpdateWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// When true, SetUpdate shows only the no-connection message, and the timer closes the window
    /// rather than hiding it.
    /// </summary>
    public bool NoConnection { get; set; }

    private void UpdateWindow_Load(object sender, EventArgs e)
    {
        SetUpdate();
    }

    /// <summary>
    /// Example: ReleaseStatus 2, PatchStatus 0 and FSOStatus -1 give a bold new-release label with
    /// its button, plus regular up-to-date texts for patch and FSO with their buttons hidden. Patch
    /// triggers on 3 and the others on 2, matching Main.SetUpdate.
    /// </summary>
    private void SetUpdate()
    {
        if (NoConnection)
        {
            _lblRelease.Visible = true;
            _lblRelease.ForeColor = Constants.ZenneliaOrange;
            // Bolds the label's current font. The status paths below instead build their fonts
            // from the form's font.
            _lblRelease.Font = new System.Drawing.Font(_lblRelease.Font, System.Drawing.FontStyle.Bold);
            _lblRelease.Text = SelroVo.Properties.Resources.NoConnectionToServer;
            _lblFso.Visible = false;
            _lblPatch.Visible = false;
            _btnFsoUpdate.Visible = false;
            _btnPatchUpdate.Visible = false;
            _btnReleaseUpdate.Visible = false;
            return;
        }

        var patchStatus = Functions.GetZenneliaCuManagementInt("PatchStatus");
        var releaseStatus = Functions.GetZenneliaCuManagementInt("ReleaseStatus");
        var fsoStatus = Functions.GetZenneliaCuManagementInt("FSOStatus");

        // Release
        if (releaseStatus != 2)
        {
            _btnReleaseUpdate.Visible = false;
            _lblRelease.Text = Properties.Resources.ReleaseUpToDate;
            _lblRelease.Font = new System.Drawing.Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Regular);
        }
        else
        {
            _lblRelease.Font = new System.Drawing.Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Bold);
            _lblRelease.Text = Properties.Resources.NewReleaseAvailable;
            _btnReleaseUpdate.Visible = true;
        }

        // Patch
        if (patchStatus != 3)
        {
            _btnPatchUpdate.Visible = false;
            _lblPatch.Text = Properties.Resources.PatchUpToDate;
            _lblPatch.Font = new System.Drawing.Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Regular);
        }
        else
        {
            _lblPatch.Font = new System.Drawing.Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Bold);
            _lblPatch.Text = Properties.Resources.NewPatchAvailable;
            _btnPatchUpdate.Visible = true;
        }

        // FSO
        if (fsoStatus != 2)
        {
            _btnFsoUpdate.Visible = false;
            _lblFso.Text = Properties.Resources.FsoUpToDate;
            _lblFso.Font = new System.Drawing.Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Regular);
            return;
        }

        _lblFso.Font = new System.Drawing.Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Bold);
        _lblFso.Text = Properties.Resources.NewFsoAvailable;
        _btnFsoUpdate.Visible = true;
    }

    private void _btnReleaseUpdate_Click(object sender, EventArgs e)
    {
        Main.BringFsoToFront("/updaterelease");
        Hide();
    }

    private void _btnPatchUpdate_Click(object sender, EventArgs e)
    {
        Main.BringFsoToFront("/updatepatch");
        Hide();
    }

    private void _btnFsoUpdate_Click(object sender, EventArgs e)
    {
        // Unlike the other buttons, this one does not hide the window; Main's handler for
        // FsoUpdateStarted exits the process.
        Main.BringFsoToFront("/updatefso");
        FsoUpdateStarted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Hiding rather than closing keeps the instance stored in Main._updateWindow usable for the
    /// next ShowWindow.
    /// </summary>
    private void UpdateWindow_Deactivate(object sender, EventArgs e)
    {
        Hide();
    }

    /// <summary>
    /// Each call resets the cancel flag and starts a new timer: 5 seconds with NoConnection,
    /// otherwise 10. If the mouse has not entered when the timer fires, the window closes in the
    /// no-connection case and hides otherwise.
    /// </summary>
    public void ShowWindow()
    {
        _cancelAutoClose = false;
        Task.Delay((NoConnection ? 5 : 10) * 1000).ContinueWith(delegate
        {
            if (_cancelAutoClose)
                return;

            // The Task.Delay continuation runs off the UI thread, so the form is closed or hidden
            // through Invoke.
            Invoke(new Action(() =>
            {
                if (NoConnection)
                    Close();
                else
                    Hide();
            }));
        });

        Show();
    }

    /// <summary>
    /// Refreshes on every activation, so statuses written by Main since the last show appear when
    /// the reused window returns.
    /// </summary>
    private void UpdateWindow_Activated(object sender, EventArgs e)
    {
        SetUpdate();
    }

    private void panel_MouseEnter(object sender, EventArgs e)
    {
        CancelAutoClose();
    }

    private void UpdateWindow_MouseEnter(object sender, EventArgs e)
    {
        CancelAutoClose();
    }

    private void _lbltTitle_MouseEnter(object sender, EventArgs e)
    {
        CancelAutoClose();
    }

    private void _panelHeader_MouseEnter(object sender, EventArgs e)
    {
        CancelAutoClose();
    }

    private void UpdateWindow_MouseLeave(object sender, EventArgs e)
    {
        UpdateWindowMouseLeave();
    }

    private void panel_MouseLeave(object sender, EventArgs e)
    {
        UpdateWindowMouseLeave();
    }

    private void _panelHeader_MouseLeave(object sender, EventArgs e)
    {
        UpdateWindowMouseLeave();
    }

    private void _lbltTitle_MouseLeave(object sender, EventArgs e)
    {
        UpdateWindowMouseLeave();
    }

    private void CancelAutoClose()
    {
        _cancelAutoClose = true;
    }

    /// <summary>
    /// Acts only after the mouse has entered once. It then hides only when the cursor is outside
    /// the client area, because moving between the panel, the header and the title label also
    /// raises MouseLeave while the cursor stays inside.
    /// </summary>
    private void UpdateWindowMouseLeave()
    {
        if (!_cancelAutoClose)
            return;

        if (!ClientRectangle.Contains(PointToClient(MousePosition)))
            Hide();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// The mouse enter and leave handlers are wired to the form, the outer panel, the header panel
    /// and the title label, since each control raises these events on its own.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateWindow));
        _lblRelease = new Label();
        _lblPatch = new Label();
        _lblFso = new Label();
        _btnReleaseUpdate = new ZenneliaButton();
        _btnPatchUpdate = new ZenneliaButton();
        _btnFsoUpdate = new ZenneliaButton();
        panel = new Panel();
        _panelHeader = new Panel();
        _lbltTitle = new Label();
        panel.SuspendLayout();
        _panelHeader.SuspendLayout();
        SuspendLayout();
        //
        // _lblRelease
        //
        resources.ApplyResources(_lblRelease, "_lblRelease");
        _lblRelease.Name = "_lblRelease";
        //
        // _lblPatch
        //
        resources.ApplyResources(_lblPatch, "_lblPatch");
        _lblPatch.Name = "_lblPatch";
        //
        // _lblFso
        //
        resources.ApplyResources(_lblFso, "_lblFso");
        _lblFso.Name = "_lblFso";
        //
        // _btnReleaseUpdate
        //
        resources.ApplyResources(_btnReleaseUpdate, "_btnReleaseUpdate");
        _btnReleaseUpdate.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
        _btnReleaseUpdate.FlatAppearance.BorderSize = 0;
        _btnReleaseUpdate.ForeColor = System.Drawing.Color.White;
        _btnReleaseUpdate.Name = "_btnReleaseUpdate";
        _btnReleaseUpdate.UseVisualStyleBackColor = false;
        _btnReleaseUpdate.Click += _btnReleaseUpdate_Click;
        //
        // _btnPatchUpdate
        //
        resources.ApplyResources(_btnPatchUpdate, "_btnPatchUpdate");
        _btnPatchUpdate.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
        _btnPatchUpdate.FlatAppearance.BorderSize = 0;
        _btnPatchUpdate.ForeColor = System.Drawing.Color.White;
        _btnPatchUpdate.Name = "_btnPatchUpdate";
        _btnPatchUpdate.UseVisualStyleBackColor = false;
        _btnPatchUpdate.Click += _btnPatchUpdate_Click;
        //
        // _btnFsoUpdate
        //
        resources.ApplyResources(_btnFsoUpdate, "_btnFsoUpdate");
        _btnFsoUpdate.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
        _btnFsoUpdate.FlatAppearance.BorderSize = 0;
        _btnFsoUpdate.ForeColor = System.Drawing.Color.White;
        _btnFsoUpdate.Name = "_btnFsoUpdate";
        _btnFsoUpdate.UseVisualStyleBackColor = false;
        _btnFsoUpdate.Click += _btnFsoUpdate_Click;
        //
        // panel
        //
        panel.BorderStyle = BorderStyle.FixedSingle;
        panel.Controls.Add(_panelHeader);
        panel.Controls.Add(_btnFsoUpdate);
        panel.Controls.Add(_btnPatchUpdate);
        panel.Controls.Add(_btnReleaseUpdate);
        panel.Controls.Add(_lblPatch);
        panel.Controls.Add(_lblRelease);
        panel.Controls.Add(_lblFso);
        resources.ApplyResources(panel, "panel");
        panel.Name = "panel";
        panel.MouseEnter += panel_MouseEnter;
        panel.MouseLeave += panel_MouseLeave;
        //
        // _panelHeader
        //
        resources.ApplyResources(_panelHeader, "_panelHeader");
        _panelHeader.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
        _panelHeader.Controls.Add(_lbltTitle);
        _panelHeader.Name = "_panelHeader";
        _panelHeader.MouseEnter += _panelHeader_MouseEnter;
        _panelHeader.MouseLeave += _panelHeader_MouseLeave;
        //
        // _lbltTitle
        //
        resources.ApplyResources(_lbltTitle, "_lbltTitle");
        _lbltTitle.ForeColor = System.Drawing.Color.White;
        _lbltTitle.Name = "_lbltTitle";
        _lbltTitle.MouseEnter += _lbltTitle_MouseEnter;
        _lbltTitle.MouseLeave += _lbltTitle_MouseLeave;
        //
        // UpdateWindow
        //
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = System.Drawing.Color.White;
        Controls.Add(panel);
        FormBorderStyle = FormBorderStyle.None;
        Name = "UpdateWindow";
        ShowInTaskbar = false;
        Activated += UpdateWindow_Activated;
        Deactivate += UpdateWindow_Deactivate;
        Load += UpdateWindow_Load;
        MouseEnter += UpdateWindow_MouseEnter;
        MouseLeave += UpdateWindow_MouseLeave;
        panel.ResumeLayout(false);
        panel.PerformLayout();
        _panelHeader.ResumeLayout(false);
        _panelHeader.PerformLayout();
        ResumeLayout(false);
    }
}
