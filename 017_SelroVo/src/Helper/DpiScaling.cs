using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SelroVo.Helper
{
    /// <summary>
    /// Scales sizes and images designed for 96 dpi to the screen's resolution.
    /// </summary>
    public static class DpiScaling
    {
        /// <summary>
        /// Weak keys: an entry goes away with its button and does not keep the button alive.
        /// </summary>
        private static readonly ConditionalWeakTable<Button, Image> OriginalImages = new ConditionalWeakTable<Button, Image>();

        private static float? _scalingFactor;

        public static float GetScalingFactor()
        {
            // Computed once per process; a later DPI change is not picked up.
            if (_scalingFactor == null)
            {
                try
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        // E.g. 144 dpi gives 1.5, 120 dpi gives 1.25.
                        _scalingFactor = g.DpiX / 96f;
                    }
                }
                catch (Exception)
                {
                    // Without a screen to query, sizes stay unscaled.
                    _scalingFactor = 1f;
                }
            }

            return _scalingFactor.Value;
        }

        public static int GetScaledValue(int value)
        {
            // Math.Round rounds halves to even: 7 at 1.25 is 8.75, giving 9; 2 at 1.25 is 2.5,
            // giving 2.
            return (int)Math.Round(value * GetScalingFactor());
        }

        /// <summary>
        /// Returns a new bitmap that the caller owns; the source image is only read.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            // Keeps the source's dpi so the image is not scaled again when drawn.
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(image, 0, 0, width, height);
            }

            return result;
        }

        /// <summary>
        /// Fits the button's image to the button's current (scaled) size, always from the image
        /// the button had first, so repeated calls do not blur it.
        /// </summary>
        public static void AdjustButtonImageDpiScale(Button button)
        {
            // A zero width or height is skipped because a bitmap of that size cannot be created.
            if (button?.Image == null || button.ClientSize.Width <= 0 || button.ClientSize.Height <= 0)
            {
                return;
            }

            // Stores the image only on the first call; later calls get that first image back.
            Image original = OriginalImages.GetValue(button, b => b.Image);
            button.Image = ResizeImage(original, button.ClientSize.Width, button.ClientSize.Height);
        }
    }
}
