/*
 * Lists documents described by a control file on the release server and opens a chosen one
 * locally. ShowDocumentList downloads the control file into the temp folder, splits each line into
 * file name and description, and applies the search text to the description and filterFilename,
 * set from the type combo, to the file name. Only the selected row shows an Open button; clicking
 * it or double-clicking any cell downloads the document into the temp folder and starts it. Every
 * search keystroke and type change fetches the control file again.
 */
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Properties;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SelroVo.Dialogs
{

	public partial class ZenneliaDocuments : Form
	{
		private const string ControlFile = "publicDocumentsExtended.txt";
		private const string ControlFileEng = "publicDocumentsExtended_eng.txt";
		public const string ControlFileZennelia = "publicDocumentsExtended_Zennelia.txt";

		/// <summary>
		/// Starting position in the type combo, applied in Load.
		/// </summary>
		private int _index;

		private const string ColOpen = "open";
		private const string ColFilename = "fileName";
		private const string ColDocument = "document";

		public ZenneliaDocuments ( int index )
		{
			InitializeComponent ();
			_index = index;
		}

		public static string GetDocumentsControlFile ()
		{
			// A German admin UI gets the German control file, any other the English one.
			if ( Localization.IsGermanAdminUI () )
				return ControlFile;

			return ControlFileEng;
		}

		private void ZenneliaDocuments_Load ( object sender , EventArgs e )
		{
			DGVData.Columns.Add ( ColFilename , Resources.Filename );
			DGVData.Columns.Add ( ColDocument , Resources.Documents );
			// With UseColumnTextForButtonValue false, each cell's own Value is its caption; the
			// selection handlers set it per row.
			DGVData.Columns.Add ( new DataGridViewButtonColumn
			{
				Name = ColOpen ,
				HeaderText = "" ,
				Text = Resources.ReInstallSelectedRelease ,
				UseColumnTextForButtonValue = false ,
				FlatStyle = FlatStyle.Flat
			} );

			GridFunctions.SetColumnAutosize ( DGVData , ColFilename , DataGridViewAutoSizeColumnMode.AllCells );
			GridFunctions.SetColumnAutosize ( DGVData , ColDocument , DataGridViewAutoSizeColumnMode.Fill );

			GridFunctions.SetColumnSortmode ( DGVData , ColFilename , DataGridViewColumnSortMode.NotSortable );
			GridFunctions.SetColumnSortmode ( DGVData , ColDocument , DataGridViewColumnSortMode.NotSortable );
			GridFunctions.SetColumnSortmode ( DGVData , ColOpen , DataGridViewColumnSortMode.NotSortable );

			CbDocumentType.Items.Add ( new ComboBoxItem ( Resources.ZenneliaAktuell , 1 ) );
			CbDocumentType.Items.Add ( new ComboBoxItem ( Resources.ZenneliaUpdate , 2 ) );
			CbDocumentType.Items.Add ( new ComboBoxItem ( Resources.ZenneliaInfo , 3 ) );
			CbDocumentType.Items.Add ( new ComboBoxItem ( Resources.AllDocs , 0 ) );
			// Setting the index raises SelectedIndexChanged, which sets the type filter and fills
			// the grid, so Load lists nothing itself. Position 3 is the all-documents item, whose
			// value 0 clears the filter.
			CbDocumentType.SelectedIndex = _index;

			this.DGVData.CellContentClick += this.DgvDataOnCellContentClick;
			this.DGVData.SelectionChanged += this.DgvDataOnSelectionChanged;
		}

		private void DgvDataOnSelectionChanged ( object sender , EventArgs e )
		{
			this.SetSelectionStyles ();
		}

		private void SetSelectionStyles ()
		{
			foreach ( DataGridViewRow row in DGVData.Rows )
			{
				if ( row.Selected )
				{
					this.SetSelectedRowStyles ( row );
				}
				else
				{
					this.SetDeselectedRowStyles ( row );
				}
			}
		}

		private void SetDeselectedRowStyles ( DataGridViewRow row )
		{
			row.Cells[ColOpen].Value = String.Empty;
			// Deselected rows get an empty caption and a top padding of the column width plus one,
			// pushing the button content down so only selected rows show Open.
			row.Cells[ColOpen].Style = new DataGridViewCellStyle()
			{
				Padding = new Padding ( 0 , GridFunctions.GetColumn ( DGVData , ColOpen ).Width + 1 , 0 , 0 )
			};
		}

		private void SetSelectedRowStyles ( DataGridViewRow row )
		{
			row.Cells[ColOpen].Style = new DataGridViewCellStyle
			{
				BackColor = Constants.ZenneliaDarkBlue ,
				ForeColor = Color.White ,
				SelectionBackColor = Constants.ZenneliaOrange ,
				Padding = new Padding ( 0 )
			};
			row.Cells[ColOpen].Value = Resources.Open;
		}

		private void DgvDataOnCellContentClick ( object sender , DataGridViewCellEventArgs e )
		{
			// Only clicks on the Open column open a document here; double-clicks on any cell use
			// DGVData_CellDoubleClick.
			if ( e.ColumnIndex != GridFunctions.GetColumn ( DGVData , ColOpen ).Index )
			{
				return;
			}
			this.OpenDocument ( e.RowIndex , e.ColumnIndex );
		}

		public static string GetControlFile ( string filename )
		{
			// The local copy is always named after the localized control file, and the path is
			// returned even when the download left no file, so callers check existence.
			var localFile = Path.Combine ( Directories.GetTempPath () , GetDocumentsControlFile () );
			DownloadFunctions.FileDownload ( GetDocumentServer () + filename , localFile );
			return localFile;
		}

		private void ShowDocumentList ( string filter = null )
		{
			DGVData.Rows.Clear ();

			var targetfile = GetControlFile ( GetDocumentsControlFile () );
			if ( !File.Exists ( targetfile ) )
			{
				// One more download attempt when the first left no file; if that fails too, the
				// grid stays empty.
				targetfile = GetControlFile ( GetDocumentsControlFile () );
			}

			if ( !File.Exists ( targetfile ) )
			{
				return;
			}

			var lines = File.ReadAllLines ( targetfile , Encoding.Default );

			foreach ( var line in lines )
			{
				// Each line is "file;description", with "<br>" turned into a line break first,
				// e.g. "ZENNELIA-Info_1.pdf;Notes" gives two cells. Lines without a semicolon are
				// skipped and text after a second one is ignored.
				var cols = line.Replace ( "<br>" , Environment.NewLine ).Split ( ';' );
				if ( cols.Length < 2 )
				{
					continue;
				}
				if ( !string.IsNullOrEmpty ( filter ) && !cols[1].ToLowerInvariant ().Contains ( filter.ToLowerInvariant () ) )
				{
					continue;
				}
				if ( this.ShowDocumentType ( cols[0] ) )
				{
					DGVData.Rows.Add ( new object[]
					{
						cols[0] ,
						cols[1]
					} );
				}
			}

			DGVData.AutoResizeRows ();
			this.SetSelectionStyles ();
		}

		private string filterFilename;

		private bool ShowDocumentType ( string filename )
		{
			// Without a type filter every file passes; otherwise the name must contain the filter
			// text, case-sensitively.
			if ( string.IsNullOrEmpty ( filterFilename ) )
			{
				return true;
			}

			if ( filename.Contains ( filterFilename ) )
			{
				return true;
			}

			return false;
		}

		public static string GetDocumentServer ()
		{
			return DownloadFunctions.GetDownLoadAddress ( DownloadFunctions.DownLoadBasePath.Release ) +
				   "Documents/";
		}

		private void DGVData_CellDoubleClick ( object sender , DataGridViewCellEventArgs e )
		{
			this.OpenDocument ( e.RowIndex , e.ColumnIndex );
		}

		private void OpenDocument ( int rowIndex , int colIndex )
		{
			if ( rowIndex < 0 || colIndex < 0 )
			{
				return;
			}

			// OwningRow is the clicked row, so the name always comes from the file-name column
			// whatever cell was clicked.
			var file = ( string ) DGVData.Rows[rowIndex].Cells[colIndex].OwningRow.Cells[ColFilename].Value;
			var fileWeb = GetDocumentServer () + file;
			var tempPath = Directories.GetTempPath ();
			var fileLocal = Path.Combine ( tempPath , file );
			// A name such as "..\x.pdf" resolves outside the temp folder and is not downloaded.
			if ( !IsInsideFolder ( tempPath , fileLocal ) )
			{
				return;
			}
			DownloadFunctions.FileDownload ( fileWeb , fileLocal );

			if ( !File.Exists ( fileLocal ) )
			{
				return;
			}

			Process.Start ( fileLocal );
		}

		private static bool IsInsideFolder ( string baseFolder , string path )
		{
			// The trailing separator stops a sibling like Temp2 from matching base Temp; an empty
			// base means the current directory, and case is ignored.
			var basePath = Path.GetFullPath ( string.IsNullOrEmpty ( baseFolder ) ? "." : baseFolder )
				.TrimEnd ( Path.DirectorySeparatorChar , Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			return Path.GetFullPath ( path ).StartsWith ( basePath , StringComparison.OrdinalIgnoreCase );
		}

		private void ZenneliaDocuments_KeyUp ( object sender , KeyEventArgs e )
		{
		}

		private void txSearch_TextChanged ( object sender , EventArgs e )
		{
			ShowDocumentList ( txSearch.Text );
		}

		private void CbDocumentType_SelectedIndexChanged ( object sender , EventArgs e )
		{
			var cbo = ( ComboBox ) sender;

			// Switches on the item's stored value, not its position; the value 1 filter depends on
			// the UI language.
			switch ( ( ( ComboBoxItem ) cbo.SelectedItem ).Index )
			{
				case 0:
					this.filterFilename = null;
					break;
				case 1:
					this.filterFilename = Localization.IsGermanAdminUI () ? "ZENNELIA-Aktuell" : "ZENNELIA-Insight";
					break;
				case 2:
					this.filterFilename = "ZENNELIA-Update";
					break;
				case 3:
					this.filterFilename = "ZENNELIA-Info";
					break;
			}

			this.ShowDocumentList ();
		}
	}
}
