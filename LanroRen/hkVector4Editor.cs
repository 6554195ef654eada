using System;
using System.Drawing;
using System.Windows.Forms;
using CustomControls;

namespace LanroRen
{
    /// <summary>
    /// Edits a vector of four floats, a spinner per component. Init sets the vector, Populate
    /// shows it in the spinners (done too when the editor is first shown), and every change in a
    /// spinner goes into the vector.
    /// </summary>
    public class hkVector4Editor : UserControl
    {
        private static readonly string[] k_componentNames = { "X", "Y", "Z", "W" };

        private float[] m_vector = new float[4];
        private hkSpinnerControl[] m_spinners = new hkSpinnerControl[4];

        /// <summary>
        /// The constructor: a label and a spinner per component, the vector at 0.
        /// </summary>
        public hkVector4Editor()
        {
            for (int i = 0; i < 4; i++)
            {
                hkLabel label = new hkLabel();
                label.AutoSize = true;
                label.Location = new Point(3 + i * 91, 17);
                label.Text = k_componentNames[i];

                hkSpinnerControl spinner = new hkSpinnerControl();
                spinner.Minimum = -1000000;
                spinner.Maximum = 1000000;
                spinner.DecimalPlaces = 3;
                spinner.Increment = 0.1m;
                spinner.Location = new Point(20 + i * 91, 14);
                spinner.Width = 68;
                int component = i;
                spinner.ValueChanged += delegate(object sender, EventArgs e) { m_vector[component] = (float)spinner.Value; };

                Controls.Add(label);
                Controls.Add(spinner);
                m_spinners[i] = spinner;
            }
        }

        /// <summary>
        /// The vector, as its four floats.
        /// </summary>
        public float[] VecAsFloats
        {
            get { return (float[])m_vector.Clone(); }
        }

        /// <summary>
        /// Sets the vector; Populate shows it.
        /// </summary>
        public void Init(float x, float y, float z, float w)
        {
            m_vector = new float[] { x, y, z, w };
        }

        /// <summary>
        /// Shows the vector in the spinners.
        /// </summary>
        public void Populate()
        {
            for (int i = 0; i < 4; i++)
            {
                m_spinners[i].Value = (decimal)m_vector[i];
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            Populate();
            base.OnLoad(e);
        }
    }
}
