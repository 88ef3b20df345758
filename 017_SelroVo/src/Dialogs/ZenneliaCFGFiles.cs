/*
 * Lists configuration-type files from the folder given by Settings.GetZenneliaUserPathCu and lets
 * the user open, delete, back up or restore them. Initlist is the one place that rebuilds the
 * rows, and every action that changes files on disk calls it afterwards so the grid matches the
 * folder. Each row keeps the bare file name in a visible column and the full path in a hidden one,
 * and all file operations read the hidden path. Filtering only hides rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Properties;

namespace SelroVo.Dialogs
{
	public partial class ZenneliaCFGFiles : Form
	{
		private const string ColFilename = ( "filename" );
		private const string ColPath = ( "path" );
		/// <summary>
		/// Marker put before the extension of backup copies and removed again on restore; whether a
		/// path contains it decides which of the two actions is allowed.
		/// </summary>
		private const string Backup = ( "_Backup" );

		public ZenneliaCFGFiles ()
		{
			InitializeComponent ();
		}

		private void ZenneliaCFGFiles_Load ( object sender , EventArgs e )
		{
			DGVData.Columns.Add ( ColFilename , "Files" );
			DGVData.Columns.Add ( ColPath , ColPath );

			GridFunctions.SetColumnAutosize ( this.DGVData , ColFilename , DataGridViewAutoSizeColumnMode.Fill );
			GridFunctions.SetColumnVisible ( this.DGVData , ColPath , false );

			DGVData.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			DGVData.ContextMenuStrip = this.AddContextMenu ();

			// KeyPreview lets the form's KeyUp handler see Escape and Delete while the grid or
			// filter box has focus.
			this.KeyPreview = true;

			this.Initlist ();
		}

		private void Initlist ()
		{
			DGVData.Rows.Clear ();

			// Four separate scans cover the patterns, so a file whose name matches more than one
			// pattern is added once per match. Rows are sorted only after all scans.
			var files = Directory.GetFiles ( Settings.GetZenneliaUserPathCu () , "*.CFG" );
			this.AddFilesToGrid ( files.ToList () );

			files = Directory.GetFiles ( Settings.GetZenneliaUserPathCu () , "*.INI" );
			this.AddFilesToGrid ( files.ToList () );

			files = Directory.GetFiles ( Settings.GetZenneliaUserPathCu () , "*.Layout*" );
			this.AddFilesToGrid ( files.ToList () );

			files = Directory.GetFiles ( Settings.GetZenneliaUserPathCu () , "*.Settings*" );
			this.AddFilesToGrid ( files.ToList () );

			DGVData.Sort ( new GridFunctions.MyRowComparer ( SortOrder.Ascending , 0 ) );
		}

		private void AddFilesToGrid ( List<string> files )
		{
			foreach ( string file in files )
			{
				DGVData.Rows.Add ( new object[]
				{
					Path.GetFileName ( file ) ,
					file
				} );
			}
		}

		private void DGVData_CellDoubleClick ( object sender , DataGridViewCellEventArgs e )
		{
			ShowFileContent ( e.RowIndex );
		}

		private void ShowFileContent ( int rowIndex )
		{
			// Header double-clicks report row index -1 and are ignored.
			if ( rowIndex < 0 )
			{
				return;
			}

			var file = ( string ) DGVData.Rows[rowIndex].Cells[ColPath].Value;
			if ( !File.Exists ( file ) )
			{
				return;
			}

			Process.Start ( file );
		}

		private void DeleteFiles_Click ( object sender , EventArgs e )
		{
			DeleteFiles ();
		}

		private void DeleteFiles ()
		{
			// One confirmation covers every selected row.
			if ( MessageBox.Show ( this , Resources.DeleteFilesConfirmation , Resources.HintDeleteFiles , MessageBoxButtons.YesNo ) == DialogResult.No )
			{
				return;
			}

			foreach ( DataGridViewRow selRow in DGVData.SelectedRows )
			{
				Files.DeleteFile ( ( string ) selRow.Cells[ColPath].Value );
			}

			this.Initlist ();
		}

		private void ResetCopyToOriginal_Click ( object sender , EventArgs e )
		{
			ResetCopyToOriginal();
		}

		private string GetSelectedFile ()
		{
			// With no current cell null is returned; File.Exists(null) is false, so callers stop
			// at their existence check.
			if ( DGVData.CurrentCell == null )
			{
				return null;
			}

			return ( string ) DGVData.CurrentCell.OwningRow.Cells[ColPath].Value;
		}

		private void ResetCopyToOriginal ()
		{
			var fullFilename = GetSelectedFile ();
			if ( !File.Exists ( fullFilename ) )
			{
				return;
			}

			// Only a backup can be restored: removing the marker gives the original path, e.g.
			// Main_Backup.CFG becomes Main.CFG. The user is asked only when that original already
			// exists.
			if ( !fullFilename.Contains ( Backup ) )
			{
				return;
			}

			var originalFileName = fullFilename.Replace ( Backup , "" );

			if ( File.Exists ( originalFileName ) && MessageBox.Show ( this , Resources.OverwriteBackup , Resources.HintDeleteFiles , MessageBoxButtons.OKCancel ) == DialogResult.Cancel )
			{
				return;
			}

			Files.CopyFile ( fullFilename , originalFileName );
			this.Initlist ();
		}

		private void CreateBackup_Click ( object sender , EventArgs e )
		{
			CreateCopy ();
		}

		public void CreateCopy ()
		{
			var fullFilename = GetSelectedFile ();
			if ( !File.Exists ( fullFilename ) )
			{
				return;
			}

			// Backups are not backed up again. The copy goes next to the source with the marker
			// before the extension, so Main.CFG becomes Main_Backup.CFG; no confirmation is asked
			// here.
			if ( fullFilename.Contains ( Backup ) )
			{
				return;
			}

			var dir = Path.GetDirectoryName ( fullFilename );
			if ( string.IsNullOrEmpty ( dir ) )
			{
				return;
			}

			var newFilenameWithExtension = Path.GetFileNameWithoutExtension ( fullFilename ) + Backup + Path.GetExtension ( fullFilename );
			var targetFileName = Path.Combine ( dir , newFilenameWithExtension );

			Files.CopyFile ( fullFilename , targetFileName );
			this.Initlist ();
		}

		/// <summary>
		/// The items call the same methods as the button and keys; backup and restore act on the
		/// current cell's row only, while delete acts on all selected rows.
		/// </summary>
		public ContextMenuStrip AddContextMenu ()
		{
			return new ContextMenuStrip
			{
				Items =
				{
					{ "Datei(en) löschen" , null , this.DeleteFiles_Click } ,
					{ "Original -> Backup" , null , this.CreateBackup_Click } ,
					{ "Backup -> Original" , null , this.ResetCopyToOriginal_Click }
				}
			};
		}

		private void cmdDelete_Click ( object sender , EventArgs e )
		{
			DeleteFiles ();
		}

		private void cmdBack_Click ( object sender , EventArgs e )
		{
			this.Close ();
		}

		private void ZenneliaCFGFiles_KeyUp ( object sender , KeyEventArgs e )
		{
			switch ( e.KeyCode )
			{
				case Keys.Escape:
					Close ();
					break;
				case Keys.Delete:
					// Delete inside the filter box only edits text; elsewhere it deletes the
					// selected files after confirmation.
					if ( !txFilter.Focused )
					{
						this.DeleteFiles ();
					}
					break;
			}
		}

		private void TxFilter_TextChanged ( object sender , EventArgs e )
		{
			// Matches the first column as a case-insensitive substring, e.g. "cfg" keeps Main.CFG;
			// an empty filter shows every row.
			string filterValue = txFilter.Text;

			DGVData.SuspendLayout ();
			foreach ( DataGridViewRow row in DGVData.Rows )
			{
				string filename = row.Cells[0].Value.ToString ();
				row.Visible = filename.ToUpperInvariant ().Contains ( filterValue.ToUpperInvariant () );
			}
			DGVData.ResumeLayout ();
		}
	}
}
