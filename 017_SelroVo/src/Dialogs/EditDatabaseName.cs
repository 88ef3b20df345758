/*
 * Edits either a database file name or an alias name in one text box, switched by IsAlias. The
 * caller must set IsAlias, DbPath and the matching name property before the form loads. Load picks
 * labels and tooltips for that mode, and OK writes the text back only into DbAliasName or
 * DbFileName, chosen by the same flag.
 */
using System;
using System.Windows.Forms;
using SelroVo.Properties;

namespace SelroVo.Dialogs
{
	public partial class EditDatabaseName : Form
	{
		public string DbPath { get; set; }
		public string DbFileName { get; set; }
		public string DbAliasName { get; set; }
		public bool IsAlias { get; set; }

		public EditDatabaseName ()
		{
			InitializeComponent ();
		}

		private void EditDatabaseName_Load ( object sender , EventArgs e )
		{
			var toolTip = new ToolTip();

			// The path is shown read-only; in alias mode it is then replaced by a note that no
			// path is needed.
			TxPath.Enabled = false;
			TxPath.Text = this.DbPath;

			if ( this.IsAlias )
			{
				LbInfo.Text = Resources.AliasNameServer;
				TxPath.Text = Resources.AliasNoPathRequired;
				string text = this.IsAlias ? this.DbAliasName : this.DbFileName;
				TxFilename.Text = text;
				toolTip.SetToolTip ( TxPath, Resources.ApplyAliasOnServer );

				LbFile.Text = "Alias";
				LbPath.Text = string.Empty;
			}
			else
			{
				LbInfo.Text = Resources.AdaptFileNamesDB;
				TxFilename.Text = this.DbFileName;
				toolTip.SetToolTip ( TxPath, Resources.PathOnlyConnection );
				toolTip.SetToolTip ( TxFilename, Resources.OnlyInSpecialCases );

				LbFile.Text = Resources.File;
			}
		}

		private void CmdOk_Click ( object sender , EventArgs e )
		{
			if ( this.IsAlias )
			{
				this.DbAliasName = TxFilename.Text;
			}
			else
			{
				this.DbFileName = TxFilename.Text;
			}
			this.DialogResult = DialogResult.OK;
			this.Close ();
		}

		private void CmdCancel_Click ( object sender , EventArgs e )
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close ();
		}

		/// <summary>
		/// Enter in the name box moves focus to OK instead of closing the form; SuppressKeyPress
		/// keeps the key from reaching the text box.
		/// </summary>
		private void TxFilename_KeyDown ( object sender , KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Return )
			{
				e.SuppressKeyPress = true;
				CmdOk.Focus ();
			}
		}
	}
}
