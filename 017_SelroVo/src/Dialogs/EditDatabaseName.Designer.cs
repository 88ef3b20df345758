namespace SelroVo.Dialogs
{
	partial class EditDatabaseName
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose ( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose ();
			}
			base.Dispose ( disposing );
		}

		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( EditDatabaseName ) );
			this.TxFilename = new System.Windows.Forms.TextBox ();
			this.TxPath = new System.Windows.Forms.TextBox ();
			this.LbInfo = new System.Windows.Forms.Label ();
			this.LbPath = new System.Windows.Forms.Label ();
			this.LbFile = new System.Windows.Forms.Label ();
			this.CmdCancel = new SelroVo.Controls.ZenneliaButton ();
			this.CmdOk = new SelroVo.Controls.ZenneliaButton ();
			this.SuspendLayout ();
			// 
			// TxFilename
			// 
			resources.ApplyResources ( this.TxFilename , "TxFilename" );
			this.TxFilename.Name = "TxFilename";
			this.TxFilename.KeyDown += new System.Windows.Forms.KeyEventHandler ( this.TxFilename_KeyDown );
			// 
			// TxPath
			// 
			resources.ApplyResources ( this.TxPath , "TxPath" );
			this.TxPath.Name = "TxPath";
			// 
			// LbInfo
			// 
			resources.ApplyResources ( this.LbInfo , "LbInfo" );
			this.LbInfo.Name = "LbInfo";
			// 
			// LbPath
			// 
			resources.ApplyResources ( this.LbPath , "LbPath" );
			this.LbPath.Name = "LbPath";
			// 
			// LbFile
			// 
			resources.ApplyResources ( this.LbFile , "LbFile" );
			this.LbFile.Name = "LbFile";
			// 
			// CmdCancel
			// 
			resources.ApplyResources ( this.CmdCancel , "CmdCancel" );
			this.CmdCancel.BackColor = System.Drawing.Color.FromArgb ( 13 , 94 , 164 );
			this.CmdCancel.ForeColor = System.Drawing.Color.White;
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.UseVisualStyleBackColor = true;
			this.CmdCancel.Click += new System.EventHandler ( this.CmdCancel_Click );
			// 
			// CmdOk
			// 
			resources.ApplyResources ( this.CmdOk , "CmdOk" );
			this.CmdOk.BackColor = System.Drawing.Color.FromArgb ( 13 , 94 , 164 );
			this.CmdOk.ForeColor = System.Drawing.Color.White;
			this.CmdOk.Name = "CmdOk";
			this.CmdOk.UseVisualStyleBackColor = true;
			this.CmdOk.Click += new System.EventHandler ( this.CmdOk_Click );
			// 
			// EditDatabaseName
			// 
			resources.ApplyResources ( this , "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add ( this.CmdOk );
			this.Controls.Add ( this.CmdCancel );
			this.Controls.Add ( this.LbFile );
			this.Controls.Add ( this.LbPath );
			this.Controls.Add ( this.LbInfo );
			this.Controls.Add ( this.TxPath );
			this.Controls.Add ( this.TxFilename );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditDatabaseName";
			this.ShowIcon = false;
			this.Load += new System.EventHandler ( this.EditDatabaseName_Load );
			this.ResumeLayout ( false );
			this.PerformLayout ();
		}

		private System.Windows.Forms.TextBox TxFilename;
		private System.Windows.Forms.TextBox TxPath;
		private System.Windows.Forms.Label LbInfo;
		private System.Windows.Forms.Label LbPath;
		private System.Windows.Forms.Label LbFile;
		private SelroVo.Controls.ZenneliaButton CmdCancel;
		private SelroVo.Controls.ZenneliaButton CmdOk;
	}
}
