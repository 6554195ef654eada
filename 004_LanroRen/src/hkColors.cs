using System.Drawing;

namespace LanroRen
{
    /// <summary>
    /// The colours of the tool's controls.
    /// </summary>
    public class hkColors
    {
        /// <summary>
        /// The current colour scheme, one colour per use.
        /// </summary>
        public static class ColorScheme
        {
            public static Color Viewport_BackgroundColor { get; } = Color.FromArgb(128, 128, 128);
            public static Color Viewport_GridFillColor { get; } = Color.FromArgb(112, 112, 112);
            public static Color Viewport_GridMinorLineColor { get; } = Color.FromArgb(96, 96, 96);
            public static Color Viewport_GridMajorLineColor { get; } = Color.FromArgb(64, 64, 64);
        }
    }
}
