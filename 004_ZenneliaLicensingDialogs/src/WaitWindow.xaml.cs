/*
 * Shows a window whose title and wait text are set once, from the constructor arguments.
 */
using System.Windows;

namespace Zennelia.Licensing.Dialogs
{
    /// <summary>
    /// Interaktionslogik für WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow
    {
        public WaitWindow(string title, string waitText)
        {
            InitializeComponent();
            Title = title;
            txtWaitText.Text = waitText;
        }
    }
}
