namespace SelroVo.Dialogs
{
    partial class ProxySettings
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxySettings));
            this.txPWRepeat = new System.Windows.Forms.TextBox();
            this.chkLoginProxy = new System.Windows.Forms.CheckBox();
            this.txProxyPassword = new System.Windows.Forms.TextBox();
            this.txProxyUserName = new System.Windows.Forms.TextBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.cmdClear = new SelroVo.Controls.ZenneliaButton();
            this.cmdCancel = new SelroVo.Controls.ZenneliaButton();
            this.cmdOK = new SelroVo.Controls.ZenneliaButton();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.txProxyPort = new System.Windows.Forms.TextBox();
            this.txProxyIP = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txPWRepeat
            // 
            resources.ApplyResources(this.txPWRepeat, "txPWRepeat");
            this.txPWRepeat.Name = "txPWRepeat";
            this.txPWRepeat.UseSystemPasswordChar = true;
            // 
            // chkLoginProxy
            // 
            resources.ApplyResources(this.chkLoginProxy, "chkLoginProxy");
            this.chkLoginProxy.Name = "chkLoginProxy";
            this.chkLoginProxy.UseVisualStyleBackColor = true;
            this.chkLoginProxy.CheckedChanged += new System.EventHandler(this.chkLoginProxy_CheckedChanged);
            // 
            // txProxyPassword
            // 
            resources.ApplyResources(this.txProxyPassword, "txProxyPassword");
            this.txProxyPassword.Name = "txProxyPassword";
            this.txProxyPassword.UseSystemPasswordChar = true;
            // 
            // txProxyUserName
            // 
            resources.ApplyResources(this.txProxyUserName, "txProxyUserName");
            this.txProxyUserName.Name = "txProxyUserName";
            // 
            // Label3
            // 
            resources.ApplyResources(this.Label3, "Label3");
            this.Label3.Name = "Label3";
            // 
            // cmdClear
            // 
            this.cmdClear.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this.cmdClear, "cmdClear");
            this.cmdClear.ForeColor = System.Drawing.Color.White;
            this.cmdClear.Name = "cmdClear";
            this.cmdClear.UseVisualStyleBackColor = true;
            this.cmdClear.Click += new System.EventHandler(this.CmdClear_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.ForeColor = System.Drawing.Color.White;
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.ForeColor = System.Drawing.Color.White;
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // Label2
            // 
            resources.ApplyResources(this.Label2, "Label2");
            this.Label2.Name = "Label2";
            // 
            // Label1
            // 
            resources.ApplyResources(this.Label1, "Label1");
            this.Label1.Name = "Label1";
            // 
            // txProxyPort
            // 
            resources.ApplyResources(this.txProxyPort, "txProxyPort");
            this.txProxyPort.Name = "txProxyPort";
            // 
            // txProxyIP
            // 
            resources.ApplyResources(this.txProxyIP, "txProxyIP");
            this.txProxyIP.Name = "txProxyIP";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // ProxySettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txPWRepeat);
            this.Controls.Add(this.chkLoginProxy);
            this.Controls.Add(this.txProxyPassword);
            this.Controls.Add(this.txProxyUserName);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.cmdClear);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.txProxyPort);
            this.Controls.Add(this.txProxyIP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxySettings";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.ProxySettings_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProxySettings_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        internal System.Windows.Forms.TextBox txPWRepeat;
        internal System.Windows.Forms.CheckBox chkLoginProxy;
        internal System.Windows.Forms.TextBox txProxyPassword;
        internal System.Windows.Forms.TextBox txProxyUserName;
        internal System.Windows.Forms.Label Label3;
        internal Controls.ZenneliaButton cmdClear;
        internal Controls.ZenneliaButton cmdCancel;
        internal Controls.ZenneliaButton cmdOK;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.TextBox txProxyPort;
        internal System.Windows.Forms.TextBox txProxyIP;
        internal System.Windows.Forms.Label label4;
        internal System.Windows.Forms.Label label5;
        internal System.Windows.Forms.Label label6;
    }
}
