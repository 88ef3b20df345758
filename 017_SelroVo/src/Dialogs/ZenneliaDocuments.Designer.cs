namespace SelroVo.Dialogs
{
	partial class ZenneliaDocuments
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( ZenneliaDocuments ) );
			this.DGVData = new SelroVo.Controls.DataGridView.ZenneliaDataGridView ();
			this.txSearch = new System.Windows.Forms.TextBox ();
			this.label1 = new System.Windows.Forms.Label ();
			this.CbDocumentType = new System.Windows.Forms.ComboBox ();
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
			this.DGVData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.DGVData.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler ( this.DGVData_CellDoubleClick );
			// 
			// txSearch
			// 
			resources.ApplyResources ( this.txSearch , "txSearch" );
			this.txSearch.Name = "txSearch";
			this.txSearch.TextChanged += new System.EventHandler ( this.txSearch_TextChanged );
			// 
			// label1
			// 
			resources.ApplyResources ( this.label1 , "label1" );
			this.label1.Name = "label1";
			// 
			// CbDocumentType
			// 
			this.CbDocumentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CbDocumentType.FormattingEnabled = true;
			resources.ApplyResources ( this.CbDocumentType , "CbDocumentType" );
			this.CbDocumentType.Name = "CbDocumentType";
			this.CbDocumentType.SelectedIndexChanged += new System.EventHandler ( this.CbDocumentType_SelectedIndexChanged );
			// 
			// ZenneliaDocuments
			// 
			resources.ApplyResources ( this , "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add ( this.CbDocumentType );
			this.Controls.Add ( this.label1 );
			this.Controls.Add ( this.txSearch );
			this.Controls.Add ( this.DGVData );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZenneliaDocuments";
			this.ShowIcon = false;
			this.Load += new System.EventHandler ( this.ZenneliaDocuments_Load );
			this.KeyUp += new System.Windows.Forms.KeyEventHandler ( this.ZenneliaDocuments_KeyUp );
			( ( System.ComponentModel.ISupportInitialize ) ( this.DGVData ) ).EndInit ();
			this.ResumeLayout ( false );
			this.PerformLayout ();
		}

		private SelroVo.Controls.DataGridView.ZenneliaDataGridView DGVData;
		private System.Windows.Forms.TextBox txSearch;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox CbDocumentType;
	}
}
