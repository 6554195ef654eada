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
            public static Color PlaybackControl_TopColor { get; } = Color.FromArgb(139, 149, 159);
            public static Color PlaybackControl_BottomColor { get; } = Color.FromArgb(176, 186, 196);
            public static Color PlaybackControl_PausedColor { get; } = Color.FromArgb(176, 160, 96);
            public static Color PlaybackControl_BreakpointColor { get; } = Color.FromArgb(200, 128, 64);
            public static Color PlaybackControl_ErrorColor { get; } = Color.FromArgb(192, 88, 88);
            public static Color PlaybackControl_MajorTick { get; } = Color.FromArgb(32, 32, 32);
            public static Color PlaybackControl_MinorTick { get; } = Color.FromArgb(80, 80, 80);
            public static Color PlaybackControl_StatusLabelColor { get; } = Color.White;
        }

        /// <summary>
        /// Replaces the pen with a new one of the given colour and width, disposing the old one.
        /// </summary>
        public static void CreatePen(ref Pen pen, Color color, int width)
        {
            if (pen != null)
            {
                pen.Dispose();
            }
            pen = new Pen(color, width);
        }

        /// <summary>
        /// Replaces the brush with a new one of the given colour, disposing the old one.
        /// </summary>
        public static void CreateSolidBrush(ref SolidBrush brush, Color color)
        {
            if (brush != null)
            {
                brush.Dispose();
            }
            brush = new SolidBrush(color);
        }
    }
}
