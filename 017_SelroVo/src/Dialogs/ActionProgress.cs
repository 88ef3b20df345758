using SelroVo.Controls;
using SelroVo.Helper;
using System;
using System.Windows.Forms;

namespace SelroVo.Dialogs
{
    public class ActionProgress : System.Windows.Forms.Form
    {
        #region Member

        private string _title;
        private bool _showProgress;
        private string _info;
        private bool _loaded;


        #endregion

        #region Constructor

        public ActionProgress()
        {
            InitializeComponent();
        }

        #endregion

        #region Set

        public void SetTitle(string title)
        {
            _title = title;
            if (_loaded) { SetControls(); }
        }

        public void SetProgressVisible(bool visible)
        {
            _showProgress = visible;
            if (_loaded) { SetControls(); }
        }

        #endregion

        #region events

        private void ActionProgress_Load(object sender, System.EventArgs e)
        {
            _loaded = true;
            SetControls();
        }

        private void SetControls()
        {
            Invoke(new Action(() =>
            {
                Text = _title;
                lbInfo.Text = _info;
                _progressBar.Visible = _showProgress;
                Refresh();
            }));
        }

        public void SetProgress(int count, int maxCount, string message = null)
        {
            Invoke(new Action(() =>
                {
                    _progressBar.Maximum = maxCount;
                    _progressBar.Value = count;
                    _progressBar.Visible = true;
                    Refresh();
                    if (message != null)
                    {
                        lbInfo.Text = message;
                    }
                    Refresh();
                }));
        }

        public void SetInfoLabel(string text)
        {
            _info = text;
            if (_loaded) { SetControls(); }
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }));
        }

        public void SetClosedDelayed()
        {
            DelayedActions.Execute(3000, Close, this);
            Invoke(new Action(() =>
                {
                    TopMost = false;
                    Refresh();
                }));
        }
       
        public void ShowDialogSeconds(int i)
        {
            DelayedActions.Execute(i * 1000, Close, this);
            ShowDialog();
        }
        #endregion
        #region UI-Functions

        /// <summary>
        /// Releases the unmanaged resources used by the form and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Required method for Designer support - do not edit
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionProgress));
			this._progressBar = new Controls.ZenneliaProgressBar();
			this.lbInfo = new System.Windows.Forms.Label();
			this.CmdCancel = new Controls.ZenneliaButton();
			this.SuspendLayout();
			// 
			// _progressBar
			// 
			resources.ApplyResources(this._progressBar, "_progressBar");
			this._progressBar.Name = "_progressBar";
			// 
			// lbInfo
			// 
			resources.ApplyResources(this.lbInfo, "lbInfo");
			this.lbInfo.Name = "lbInfo";
			// 
			// CmdCancel
			// 
			this.CmdCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this.CmdCancel, "CmdCancel");
            this.CmdCancel.ForeColor = System.Drawing.Color.White;
            this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.UseVisualStyleBackColor = true;
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ControlBox = false;
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this._progressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActionProgress";
			this.Load += new System.EventHandler(this.ActionProgress_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private Controls.ZenneliaProgressBar _progressBar;
		private System.Windows.Forms.Label lbInfo;
		private Controls.ZenneliaButton CmdCancel;
    }
}
