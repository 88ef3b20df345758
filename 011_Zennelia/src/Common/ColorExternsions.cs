using System;
using System.Drawing;

using Color = System.Drawing.Color;

namespace Zennelia.Common
{
    public static class ColorExternsions
    {
        /// <summary>
        /// Creates color with corrected brightness.
        /// </summary>
        /// <param name="color">Color to correct</param>
        /// <param name="factor">
        /// The brightness correction factor. Must be 
        /// between -1 and 1. Negative values produce darker colors.</param>
        public static Color WithChangedBrightness(this Color color, Single factor)
        {
            Int32 red = color.R;
            Int32 green = color.G;
            Int32 blue = color.B;

            // A factor of -1 becomes 0 here, which gives black.
            if (factor < 0)
            {
                factor = 1 + factor;
                red = (Int32)((Single)red * factor);
                green = (Int32)((Single)green * factor);
                blue = (Int32)((Single)blue * factor);
            }
            else
            {
                red = (Int32)((255 - (Single)red) * factor + (Single)red);
                green = (Int32)((255 - (Single)green) * factor + (Single)green);
                blue = (Int32)((255 - (Single)blue) * factor + (Single)blue);
            }

            // Alpha is kept. Outside -1..1 a channel leaves 0..255 and FromArgb throws
            // ArgumentException.
            return Color.FromArgb(color.A, red, green, blue);
        }
    }
}
