namespace SelroVo.Dialogs
{
    partial class InstallationDefaults
    {
        System.ComponentModel.IContainer components;
        System.Windows.Forms.TextBox txWorkFolder;
        System.Windows.Forms.TextBox txLayoutFolder;
        System.Windows.Forms.Label label1;
        System.Windows.Forms.Label label2;
        Controls.ZenneliaButton cmdDialogWorkFolder;
        Controls.ZenneliaButton cmdDialogLayoutFolder;
        Controls.ZenneliaButton cmdOK;
        Controls.ZenneliaButton CmdAbort;
        System.Windows.Forms.Label label4;
        System.Windows.Forms.TextBox txProgramPath;
        System.Windows.Forms.Label label3;
        System.Windows.Forms.Label lbAdmin;
        System.Windows.Forms.CheckBox ChkProxy;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbLanguage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallationDefaults));
            this.txWorkFolder = new System.Windows.Forms.TextBox();
            this.txLayoutFolder = new System.Windows.Forms.TextBox();
            this.cmdDialogWorkFolder = new SelroVo.Controls.ZenneliaButton();
            this.cmdDialogLayoutFolder = new SelroVo.Controls.ZenneliaButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdOK = new SelroVo.Controls.ZenneliaButton();
            this.CmdAbort = new SelroVo.Controls.ZenneliaButton();
            this.label4 = new System.Windows.Forms.Label();
            this.txProgramPath = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lbAdmin = new System.Windows.Forms.Label();
            this.ChkProxy = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // txWorkFolder
            // 
            resources.ApplyResources(this.txWorkFolder, "txWorkFolder");
            this.txWorkFolder.BackColor = System.Drawing.Color.White;
            this.txWorkFolder.Name = "txWorkFolder";
            this.txWorkFolder.ReadOnly = true;
            // 
            // txLayoutFolder
            // 
            resources.ApplyResources(this.txLayoutFolder, "txLayoutFolder");
            this.txLayoutFolder.Name = "txLayoutFolder";
            // 
            // cmdDialogWorkFolder
            // 
            resources.ApplyResources(this.cmdDialogWorkFolder, "cmdDialogWorkFolder");
            this.cmdDialogWorkFolder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this.cmdDialogWorkFolder.ForeColor = System.Drawing.Color.White;
            this.cmdDialogWorkFolder.Name = "cmdDialogWorkFolder";
            this.cmdDialogWorkFolder.TabStop = false;
            this.cmdDialogWorkFolder.UseVisualStyleBackColor = true;
            this.cmdDialogWorkFolder.Click += new System.EventHandler(this.CmdDialogWorkFolder_Click);
            // 
            // cmdDialogLayoutFolder
            // 
            resources.ApplyResources(this.cmdDialogLayoutFolder, "cmdDialogLayoutFolder");
            this.cmdDialogLayoutFolder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this.cmdDialogLayoutFolder.ForeColor = System.Drawing.Color.White;
            this.cmdDialogLayoutFolder.Name = "cmdDialogLayoutFolder";
            this.cmdDialogLayoutFolder.TabStop = false;
            this.cmdDialogLayoutFolder.UseVisualStyleBackColor = true;
            this.cmdDialogLayoutFolder.Click += new System.EventHandler(this.CmdDialogLayoutFolder_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this.cmdOK.ForeColor = System.Drawing.Color.White;
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // CmdAbort
            // 
            resources.ApplyResources(this.CmdAbort, "CmdAbort");
            this.CmdAbort.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this.CmdAbort.ForeColor = System.Drawing.Color.White;
            this.CmdAbort.Name = "CmdAbort";
            this.CmdAbort.TabStop = false;
            this.CmdAbort.UseVisualStyleBackColor = true;
            this.CmdAbort.Click += new System.EventHandler(this.CmdAbort_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txProgramPath
            // 
            resources.ApplyResources(this.txProgramPath, "txProgramPath");
            this.txProgramPath.Name = "txProgramPath";
            this.txProgramPath.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lbAdmin
            // 
            resources.ApplyResources(this.lbAdmin, "lbAdmin");
            this.lbAdmin.Name = "lbAdmin";
            // 
            // ChkProxy
            // 
            resources.ApplyResources(this.ChkProxy, "ChkProxy");
            this.ChkProxy.Name = "ChkProxy";
            this.ChkProxy.TabStop = false;
            this.ChkProxy.UseVisualStyleBackColor = true;
            this.ChkProxy.CheckedChanged += new System.EventHandler(this.ChkProxy_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cbLanguage
            // 
            resources.ApplyResources(this.cbLanguage, "cbLanguage");
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Name = "cbLanguage";
            // 
            // InstallationDefaults
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ChkProxy);
            this.Controls.Add(this.lbAdmin);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txProgramPath);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.CmdAbort);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdDialogLayoutFolder);
            this.Controls.Add(this.cmdDialogWorkFolder);
            this.Controls.Add(this.txLayoutFolder);
            this.Controls.Add(this.txWorkFolder);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallationDefaults";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.InstallationDefaults_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
