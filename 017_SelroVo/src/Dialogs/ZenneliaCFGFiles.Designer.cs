namespace SelroVo.Dialogs
{
	partial class ZenneliaCFGFiles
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( ZenneliaCFGFiles ) );
			this.DGVData = new SelroVo.Controls.DataGridView.ZenneliaDataGridView ();
			this.cmdDelete = new SelroVo.Controls.ZenneliaButton ();
			this.cmdBack = new SelroVo.Controls.ZenneliaButton ();
			this.txFilter = new System.Windows.Forms.TextBox ();
			( ( System.ComponentModel.ISupportInitialize ) ( this.DGVData ) ).BeginInit ();
			this.SuspendLayout ();
			// 
			// DGVData
			// 
			this.DGVData.AllowUserToAddRows = false;
			this.DGVData.AllowUserToDeleteRows = false;
			this.DGVData.AllowUserToResizeColumns = false;
			this.DGVData.AllowUserToResizeRows = false;
			resources.ApplyResources ( this.DGVData , "DGVData" );
			this.DGVData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.DGVData.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.DGVData.Name = "DGVData";
			this.DGVData.RowHeadersVisible = false;
			this.DGVData.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler ( this.DGVData_CellDoubleClick );
			// 
			// cmdDelete
			// 
			resources.ApplyResources ( this.cmdDelete , "cmdDelete" );
			this.cmdDelete.BackColor = System.Drawing.Color.FromArgb ( 13 , 94 , 164 );
			this.cmdDelete.ForeColor = System.Drawing.Color.White;
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.UseVisualStyleBackColor = true;
			this.cmdDelete.Click += new System.EventHandler ( this.cmdDelete_Click );
			// 
			// cmdBack
			// 
			resources.ApplyResources ( this.cmdBack , "cmdBack" );
			this.cmdBack.BackColor = System.Drawing.Color.FromArgb ( 13 , 94 , 164 );
			this.cmdBack.ForeColor = System.Drawing.Color.White;
			this.cmdBack.Name = "cmdBack";
			this.cmdBack.UseVisualStyleBackColor = true;
			this.cmdBack.Click += new System.EventHandler ( this.cmdBack_Click );
			// 
			// txFilter
			// 
			resources.ApplyResources ( this.txFilter , "txFilter" );
			this.txFilter.Name = "txFilter";
			this.txFilter.TextChanged += new System.EventHandler ( this.TxFilter_TextChanged );
			// 
			// ZenneliaCFGFiles
			// 
			resources.ApplyResources ( this , "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add ( this.txFilter );
			this.Controls.Add ( this.cmdBack );
			this.Controls.Add ( this.cmdDelete );
			this.Controls.Add ( this.DGVData );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZenneliaCFGFiles";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler ( this.ZenneliaCFGFiles_Load );
			this.KeyUp += new System.Windows.Forms.KeyEventHandler ( this.ZenneliaCFGFiles_KeyUp );
			( ( System.ComponentModel.ISupportInitialize ) ( this.DGVData ) ).EndInit ();
			this.ResumeLayout ( false );
			this.PerformLayout ();
		}

		private SelroVo.Controls.DataGridView.ZenneliaDataGridView DGVData;
		private System.Windows.Forms.TextBox txFilter;
		private SelroVo.Controls.ZenneliaButton cmdDelete;
		private SelroVo.Controls.ZenneliaButton cmdBack;
	}
}
