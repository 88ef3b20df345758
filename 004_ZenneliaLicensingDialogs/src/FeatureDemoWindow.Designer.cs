namespace Zennelia.Licensing.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public sealed class FeatureDemoWindow : Form
    {
        #region protected types & fields

        private const int CP_NOCLOSE_BUTTON = 0x200;

        #endregion

        public FeatureDemoWindow(string program, TimeSpan remaningTime)
        {
            this.InitializeComponent();
            this.Text = String.Format(Zennelia.Licensing.Dialogs.Properties.Resources.FeatureDemoTitle, program);
            this._lblDemoRemaining.Text = remaningTime.TotalHours > 24
                ? String.Format(Zennelia.Licensing.Dialogs.Properties.Resources.DemoVersionDays, program,
                    remaningTime.Add(TimeSpan.FromHours(8)).Days)
                : String.Format(Zennelia.Licensing.Dialogs.Properties.Resources.DemoVersionHours, program, remaningTime.Hours, remaningTime.Minutes);
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureDemoWindow));
            this._lblDemoRemaining = new System.Windows.Forms.Label();
            this._btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _lblDemoRemaining
            // 
            resources.ApplyResources(this._lblDemoRemaining, "_lblDemoRemaining");
            this._lblDemoRemaining.Name = "_lblDemoRemaining";
            // 
            // _btnOK
            // 
            resources.ApplyResources(this._btnOK, "_btnOK");
            this._btnOK.Name = "_btnOK";
            this._btnOK.UseVisualStyleBackColor = true;
            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
            // 
            // FeatureDemoWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._lblDemoRemaining);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeatureDemoWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _lblDemoRemaining;
        private Button _btnOK;

        /// <summary>
        /// Kein SchließenKnopf
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;
                return cp;
            }
        }

        private void _btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
