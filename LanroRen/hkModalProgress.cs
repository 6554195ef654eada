using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A small window with a progress bar, for work done on the window's own thread (loading a
    /// movie): each update repaints it at once.
    /// </summary>
    public class hkModalProgress : Form
    {
        private ProgressBar m_progressBar;

        /// <summary>
        /// The constructor: an empty bar; the caller sets the title and shows the window.
        /// </summary>
        public hkModalProgress()
        {
            m_progressBar = new ProgressBar();
            m_progressBar.Location = new Point(12, 12);
            m_progressBar.Size = new Size(300, 23);
            Controls.Add(m_progressBar);
            ClientSize = new Size(324, 47);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Shows the progress, a fraction from 0 to 1.
        /// </summary>
        public void progressUpdatedHandler(object sender, float progress)
        {
            m_progressBar.Value = Math.Max(0, Math.Min(100, (int)(progress * 100)));
            Refresh();
        }
    }
}
