/*
 * Shows a borderless password prompt and keeps whatever is typed in InputFromUser, which the
 * caller reads once the form has closed. Load builds the label text from RequestedDay or Header
 * and, when ShowInput is set, turns off masking. Enter or Escape closes the form, and Escape
 * clears the input first.
 */
using System;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    public partial class InputPassword : System.Windows.Forms.Form
    {
        public string Header { get; set; }
        public bool ShowInput { get; set; }
        public int TextWidth { get; set; }
        public string InputFromUser { get; set; }
        public int RequestedDay { get; set; }

        public InputPassword()
        {
            this.InitializeComponent();
        }

        private void txValue_TextChanged(object sender, EventArgs e)
        {
            // This runs on every edit, and also when Escape clears a non-empty box, so
            // InputFromUser is empty by the time the form closes.
            this.InputFromUser = this.txValue.Text;
        }

        private void InputValue_Load(object sender, EventArgs e)
        {
            var text = "Geben Sie das Passwort ein";
            // A RequestedDay of 0 or below keeps the plain prompt, while a value of 3 puts "(3)"
            // into it.
            if(this.RequestedDay > 0)
            {
                text = $"Geben Sie das Passwort({this.RequestedDay}) ein";
            }
            this.label1.Text = text;

            // Key preview lets the form's KeyDown see Enter and Escape while the text box has
            // focus.
            this.KeyPreview = true;

            // A non-empty Header replaces either prompt, because it is assigned after them.
            if(!string.IsNullOrEmpty(this.Header))
            {
                this.label1.Text = this.Header;
            }

            if(this.ShowInput)
            {
                this.txValue.UseSystemPasswordChar = false;

                // TextWidth is only applied when ShowInput is true.
                if(this.TextWidth > 0)
                {
                    this.Width = this.TextWidth;
                }
            }
        }

        private void InputValue_KeyDown(object sender, KeyEventArgs e)
        {

            if(e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }

            if(e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                this.txValue.Text = string.Empty;
            }

            // Only Enter and Escape set this flag, so every other key leaves the form open.
            // DialogResult is never set, so the caller tells the two keys apart only by
            // InputFromUser.
            if(e.SuppressKeyPress)
            {
                this.Close();
            }
        }
    }
}
