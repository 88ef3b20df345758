using System.Drawing;
using System.Windows.Forms;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Dialogs.Properties;

namespace Zennelia.Licensing.Dialogs
{
    /// <summary>
    /// Shows the customer and the licensed programs of the system licence.
    /// </summary>
    public class LicenceInfo : Form
    {
        public LicenceInfo()
        {
            // The licence is read once, here. The dialog does not refresh if the licence changes
            // while it is open.
            var licence = Tools.GetLicenseData(true);
            Text = Resources.LicenceInfo;
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 340);

            var lblCustomer = new Label { Text = licence.ClientName + ", " + licence.ClientNumber, Location = new Point(12, 12), Size = new Size(496, 20) };
            var lblDetails = new Label { Text = Resources.LicenceInfoDetails, Location = new Point(12, 36), Size = new Size(496, 20) };
            var list = new ListView { View = View.Details, FullRowSelect = true, Location = new Point(12, 60), Size = new Size(496, 230) };
            list.Columns.Add(Resources.Program, 250);
            list.Columns.Add(Resources.PurchasedVersion, 130);
            list.Columns.Add(Resources.LicencesCount, 110);
            // One row per licensed program: name, purchased version and licence count, in the
            // order of the three columns above.
            foreach (var item in licence.GetLicenses())
            {
                list.Items.Add(new ListViewItem(new[] { item.Name, item.PurchaseVersion, item.CountLicenses.ToString() }));
            }
            // Its DialogResult closes the modal dialog without a Click handler, and AcceptButton
            // maps Enter to it.
            var btnOk = new ZenneliaButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(408, 300), Size = new Size(100, 28) };
            Controls.Add(lblCustomer);
            Controls.Add(lblDetails);
            Controls.Add(list);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
        }
    }
}
