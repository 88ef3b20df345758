using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennelia.InstallSync
{
    /// <summary>
    /// Shows the progress of one sync run and closes when it is completed.
    /// </summary>
    public partial class MainForm : Form
    {
        private readonly Syncer _syncer;

        public MainForm(string baseUrl, string syncDir)
        {
            InitializeComponent();
            _syncer = new Syncer(baseUrl, syncDir);
            _syncer.ProgressChanged += Syncer_ProgressChanged;
            _syncer.Completed += () => BeginInvoke(new Action(Close));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _syncer.Start();
        }

        private void Syncer_ProgressChanged(int progress, string text, Result result)
        {
            if (InvokeRequired)
            {
                Invoke(new Syncer.ProgressChangedHandler(Syncer_ProgressChanged), progress, text, result);
                return;
            }

            // -1 keeps the bar where it is
            if (progress >= 0)
            {
                _progressBar.Value = Math.Min(progress, _progressBar.Maximum);
            }

            if (!string.IsNullOrEmpty(text))
            {
                _lblStatus.Text = text;
                _progressBar.ProgressbarText = text;
            }

            _lblStatus.ForeColor = result == Result.Error || result == Result.Fatal ? Color.Red
                : result == Result.Warning ? Color.DarkOrange : SystemColors.ControlText;
            // painted now: the Syncer may sleep on this thread after reporting
            _lblStatus.Refresh();
            _progressBar.Refresh();
        }
    }
}
