using SelroVo.Controls;
using SelroVo.Registry;
using SelroVo.TabViews;
using System;
using System.Windows.Forms;

namespace SelroVo.Dialogs
{
    public class DemoLicenceInfo : System.Windows.Forms.Form
    {
        #region UI-Controls

        private System.ComponentModel.IContainer components;
        private ZenneliaButton _btnExistingLicence;
        private ZenneliaButton _btnRequestLicence;
        private Label _lblText1;
        private ZenneliaButton _btnUseAsDemo;
        private Label _lblDemoText;
        private Panel panel1;
        private Label _lblText2;

        #endregion

        #region Constructor

        public DemoLicenceInfo()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        private void _btnExistingLicence_Click(object sender, EventArgs e)
        {
            if(LicenceView.SearchLicenceFile())
            {
                RemoveDemoMessage();
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }

        private void _btnUseAsDemo_Click(object sender, EventArgs e)
        {
            RemoveDemoMessage();
            DialogResult = System.Windows.Forms.DialogResult.Ignore;
            Close();
        }

        private void _btnRequestLicence_Click(object sender, EventArgs e)
        {
            new RequestLicenceCustomerInfo().ShowDialog(this);
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Helper Functions

        public static void RemoveDemoMessage()
        {
            Functions.SetZenneliaCuSettings(Constants.RegItemLicenceShowDemoMessage, 0);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoLicenceInfo));
			this._lblText1 = new System.Windows.Forms.Label();
			this._lblDemoText = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this._lblText2 = new System.Windows.Forms.Label();
			this._btnRequestLicence = new ZenneliaButton();
			this._btnExistingLicence = new ZenneliaButton();
			this._btnUseAsDemo = new ZenneliaButton();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _lblText1
			// 
			resources.ApplyResources(this._lblText1, "_lblText1");
			this._lblText1.Name = "_lblText1";
			// 
			// _lblDemoText
			// 
			resources.ApplyResources(this._lblDemoText, "_lblDemoText");
			this._lblDemoText.ForeColor = System.Drawing.Color.DarkOrange;
			this._lblDemoText.Name = "_lblDemoText";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this._lblText2);
			this.panel1.Controls.Add(this._btnRequestLicence);
			this.panel1.Controls.Add(this._btnExistingLicence);
			this.panel1.Controls.Add(this._lblText1);
			this.panel1.Controls.Add(this._lblDemoText);
			this.panel1.Name = "panel1";
			// 
			// _lblText2
			// 
			resources.ApplyResources(this._lblText2, "_lblText2");
			this._lblText2.Name = "_lblText2";
			// 
			// _btnRequestLicence
			// 
			this._btnRequestLicence.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
			resources.ApplyResources(this._btnRequestLicence, "_btnRequestLicence");
			this._btnRequestLicence.ForeColor = System.Drawing.Color.White;
			this._btnRequestLicence.Name = "_btnRequestLicence";
			this._btnRequestLicence.UseVisualStyleBackColor = true;
			this._btnRequestLicence.Click += new System.EventHandler(this._btnRequestLicence_Click);
			// 
			// _btnExistingLicence
			// 
			this._btnExistingLicence.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this._btnExistingLicence, "_btnExistingLicence");
            this._btnExistingLicence.ForeColor = System.Drawing.Color.White;
            this._btnExistingLicence.Name = "_btnExistingLicence";
			this._btnExistingLicence.UseVisualStyleBackColor = true;
			this._btnExistingLicence.Click += new System.EventHandler(this._btnExistingLicence_Click);
			// 
			// _btnUseAsDemo
			// 
			resources.ApplyResources(this._btnUseAsDemo, "_btnUseAsDemo");
			this._btnUseAsDemo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
			this._btnUseAsDemo.ForeColor = System.Drawing.Color.White;
			this._btnUseAsDemo.Name = "_btnUseAsDemo";
			this._btnUseAsDemo.UseVisualStyleBackColor = true;
			this._btnUseAsDemo.Click += new System.EventHandler(this._btnUseAsDemo_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this._btnUseAsDemo);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DemoLicenceInfo";
			this.ShowIcon = false;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
    }
}
