using System.Drawing;

namespace SelroVo.Controls
{
    /// <summary>
    /// An advertising picture and the web page it opens when clicked.
    /// </summary>
    public class ZenneliaAd
    {
        public ZenneliaAd(Image image, string link)
        {
            Image = image;
            Link = link;
        }

        public Image Image { get; }

        public string Link { get; }
    }
}
