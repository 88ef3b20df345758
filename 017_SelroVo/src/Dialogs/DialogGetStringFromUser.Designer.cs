namespace SelroVo.Dialogs
{
	partial class DialogGetStringFromUser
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( DialogGetStringFromUser ) );
			this.TxTextFromUser = new System.Windows.Forms.TextBox ();
			this.LbDescription = new System.Windows.Forms.Label ();
			this.CmdCancel = new SelroVo.Controls.ZenneliaButton ();
			this.CmdOK = new SelroVo.Controls.ZenneliaButton ();
			this.SuspendLayout ();
			// 
			// TxTextFromUser
			// 
			resources.ApplyResources ( this.TxTextFromUser , "TxTextFromUser" );
			this.TxTextFromUser.Name = "TxTextFromUser";
			// 
			// LbDescription
			// 
			resources.ApplyResources ( this.LbDescription , "LbDescription" );
			this.LbDescription.Name = "LbDescription";
			// 
			// CmdCancel
			// 
			resources.ApplyResources ( this.CmdCancel , "CmdCancel" );
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.UseVisualStyleBackColor = true;
			this.CmdCancel.Click += new System.EventHandler ( this.CmdCancel_Click );
			// 
			// CmdOK
			// 
			resources.ApplyResources ( this.CmdOK , "CmdOK" );
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.UseVisualStyleBackColor = true;
			this.CmdOK.Click += new System.EventHandler ( this.CmdOK_Click );
			// 
			// DialogGetStringFromUser
			// 
			resources.ApplyResources ( this , "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add ( this.CmdOK );
			this.Controls.Add ( this.CmdCancel );
			this.Controls.Add ( this.LbDescription );
			this.Controls.Add ( this.TxTextFromUser );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogGetStringFromUser";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler ( this.DialogGetStringFromUser_Load );
			this.ResumeLayout ( false );
			this.PerformLayout ();
		}

		private System.Windows.Forms.TextBox TxTextFromUser;
		private System.Windows.Forms.Label LbDescription;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdOK;
	}
}
