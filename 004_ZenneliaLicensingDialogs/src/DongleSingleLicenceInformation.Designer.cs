namespace Zennelia.Licensing.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class DongleSingleLicenceInformation : Form
    {
        #region private types & fields

        private readonly List<KeyValuePair<string, List<string>>> _devices;
        private readonly List<KeyValuePair<string, List<string>>> _singleLicences;

        #endregion

        public DongleSingleLicenceInformation(
            List<KeyValuePair<string, List<string>>> devices, 
            List<KeyValuePair<string, List<string>>> singleLicences)
        {
            this.InitializeComponent();
            Application.EnableVisualStyles();

            _devices = devices;
            _singleLicences = singleLicences;
        }

        private void DongleSingleLicenceInformation_Load(object sender, EventArgs e)
        {
            lbDongle.DataSource = _devices.Select(c => c.Key).ToList();
            lbSingleLicence.DataSource = _singleLicences.Select(c => c.Key).ToList();
            lbSingleLicence.ClearSelected();
            lbDongle.ClearSelected();
            lbPrograms.DataSource = null;
        }

        private void lbDongle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbDongle.SelectedItem == null)
                return;

            lbSingleLicence.ClearSelected();
            string dongle = lbDongle.SelectedItem.ToString();
            lbPrograms.DataSource = null;
            lbPrograms.DataSource = _devices.First(c => c.Key == dongle).Value;
            lbPrograms.Refresh();
        }

        private void lbSingleLicence_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbSingleLicence.SelectedItem == null)
                return;

            lbDongle.ClearSelected();
            string singleLicence = lbSingleLicence.SelectedItem.ToString();
            lbPrograms.DataSource = null;
            lbPrograms.DataSource = _singleLicences.First(c => c.Key == singleLicence).Value;
            lbPrograms.Refresh();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DongleSingleLicenceInformation));
            this.label1 = new System.Windows.Forms.Label();
            this.lbDongle = new System.Windows.Forms.ListBox();
            this.lbPrograms = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbSingleLicence = new System.Windows.Forms.ListBox();
            this.Einzelplätze = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbDongle
            // 
            resources.ApplyResources(this.lbDongle, "lbDongle");
            this.lbDongle.FormattingEnabled = true;
            this.lbDongle.Name = "lbDongle";
            this.lbDongle.SelectedIndexChanged += new System.EventHandler(this.lbDongle_SelectedIndexChanged);
            // 
            // lbPrograms
            // 
            resources.ApplyResources(this.lbPrograms, "lbPrograms");
            this.lbPrograms.FormattingEnabled = true;
            this.lbPrograms.Name = "lbPrograms";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbSingleLicence
            // 
            resources.ApplyResources(this.lbSingleLicence, "lbSingleLicence");
            this.lbSingleLicence.FormattingEnabled = true;
            this.lbSingleLicence.Name = "lbSingleLicence";
            this.lbSingleLicence.SelectedIndexChanged += new System.EventHandler(this.lbSingleLicence_SelectedIndexChanged);
            // 
            // Einzelplätze
            // 
            resources.ApplyResources(this.Einzelplätze, "Einzelplätze");
            this.Einzelplätze.Name = "Einzelplätze";
            // 
            // DongleSingleLicenceInformation
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lbSingleLicence);
            this.Controls.Add(this.Einzelplätze);
            this.Controls.Add(this.lbPrograms);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbDongle);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DongleSingleLicenceInformation";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.DongleSingleLicenceInformation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lbDongle;
        private System.Windows.Forms.ListBox lbPrograms;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lbSingleLicence;
        private System.Windows.Forms.Label Einzelplätze;

    }
}
