/*
 * Prompts for one line of text: the caller sets Description and an optional starting UserValue
 * before showing it, Load copies both into the controls, and OK writes the edited text back to
 * UserValue.
 */
using System;
using System.Windows.Forms;

namespace SelroVo.Dialogs
{
	public partial class DialogGetStringFromUser : Form
	{
		public DialogGetStringFromUser()
		{
			this.InitializeComponent ();
		}

		public string Description { get; set; }
		public string UserValue { get; set; }

		private void CmdOK_Click ( object sender , EventArgs e )
		{
			this.UserValue = TxTextFromUser.Text;
			this.DialogResult = DialogResult.OK;
			this.Close ();
		}

		private void CmdCancel_Click ( object sender , EventArgs e )
		{
			// Cancel leaves UserValue exactly as the caller set it.
			this.DialogResult = DialogResult.Cancel;
			this.Close ();
		}

		private void DialogGetStringFromUser_Load ( object sender , EventArgs e )
		{
			LbDescription.Text = this.Description;
			TxTextFromUser.Text = this.UserValue;
		}
	}
}
