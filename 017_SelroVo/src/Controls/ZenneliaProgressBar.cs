using System.Drawing;
using System.Windows.Forms;

namespace SelroVo.Controls
{
    /// <summary>
    /// Progress bar in the Zennelia orange.
    /// </summary>
    public class ZenneliaProgressBar : ProgressBar
    {
        public ZenneliaProgressBar()
        {
            ForeColor = Color.DarkOrange;
        }
    }
}
