using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Product name, version and copyright of the running program.
    /// </summary>
    public class About : Form
    {
        #region Constructor

        public About()
        {
            InitializeComponent();

            // GetEntryAssembly is null when the process did not start from a managed program; the
            // executing assembly is used then.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            string product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            string title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            string copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            string version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                             ?? assembly.GetName().Version.ToString();

            Text = "Info";
            // An empty product name shows the assembly name instead.
            lbProduct.Text = string.IsNullOrEmpty(product) ? assembly.GetName().Name : product;
            lbVersion.Text = "Version " + version;
            lbCopyright.Text = copyright ?? string.Empty;
            lbDescription.Text = title ?? string.Empty;
        }

        #endregion

        #region events

        private void CmdOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbProduct = new Label();
            lbVersion = new Label();
            lbCopyright = new Label();
            lbDescription = new Label();
            CmdOK = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbProduct
            // 
            lbProduct.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            lbProduct.Location = new Point(12, 12);
            lbProduct.Size = new Size(356, 24);
            lbProduct.Name = "lbProduct";
            // 
            // lbVersion
            // 
            lbVersion.Location = new Point(12, 44);
            lbVersion.Size = new Size(356, 20);
            lbVersion.Name = "lbVersion";
            // 
            // lbDescription
            // 
            lbDescription.Location = new Point(12, 68);
            lbDescription.Size = new Size(356, 20);
            lbDescription.Name = "lbDescription";
            // 
            // lbCopyright
            // 
            lbCopyright.Location = new Point(12, 92);
            lbCopyright.Size = new Size(356, 20);
            lbCopyright.Name = "lbCopyright";
            // 
            // CmdOK
            // 
            CmdOK.Location = new Point(268, 124);
            CmdOK.Size = new Size(100, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "OK";
            CmdOK.Click += CmdOK_Click;
            // 
            // About
            // 
            AcceptButton = CmdOK;
            BackColor = Color.White;
            ClientSize = new Size(380, 164);
            Controls.Add(lbProduct);
            Controls.Add(lbVersion);
            Controls.Add(lbDescription);
            Controls.Add(lbCopyright);
            Controls.Add(CmdOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "About";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        #endregion

        private Label lbProduct;
        private Label lbVersion;
        private Label lbCopyright;
        private Label lbDescription;
        private ZenneliaButton CmdOK;
    }
}
