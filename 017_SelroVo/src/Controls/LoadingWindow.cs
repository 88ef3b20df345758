using System.Drawing;
using System.Windows.Forms;

namespace SelroVo.Controls
{
    /// <summary>
    /// Shows LoadingText above a running marquee bar while Loading is true.
    /// </summary>
    public class LoadingWindow : UserControl
    {
        private readonly Label _label;
        private readonly ZenneliaProgressBar _progressBar;
        /// <summary>
        /// Starts true to match the bar, which is visible and animating after construction.
        /// </summary>
        private bool _loading = true;

        public LoadingWindow()
        {
            _progressBar = new ZenneliaProgressBar
            {
                Dock = DockStyle.Bottom,
                Height = 16,
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 30
            };
            _label = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            };
            // The Fill label is added before the bottom bar because docking lays out the last
            // added control first. The bar takes the bottom 16 pixels and the label the rest.
            Controls.Add(_label);
            Controls.Add(_progressBar);
            Padding = new Padding(10);
        }

        public bool Loading
        {
            get { return _loading; }
            set
            {
                _loading = value;
                _progressBar.Visible = value;
                // A speed of 0 stops the marquee animation while hidden. 30 restores the starting
                // speed.
                _progressBar.MarqueeAnimationSpeed = value ? 30 : 0;
            }
        }

        public string LoadingText
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }
    }
}
