using System;
using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// A numeric spinner: a value kept within Minimum and Maximum, changed by typing or by the
    /// arrows in steps of Increment, shown with DecimalPlaces decimals. Values set from code
    /// outside the range are clamped to it. The dragging settings (the Current and Default
    /// ranges, Sensitivity, ...) are kept as set.
    /// </summary>
    public class hkSpinnerControl : NumericUpDown
    {
        /// <summary>
        /// The value, clamped to Minimum..Maximum.
        /// </summary>
        public new decimal Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        /// <summary>
        /// While true, ValueChanged is not raised.
        /// </summary>
        public bool IgnoreValueChanges { get; set; }

        public decimal CurrentMin { get; set; }
        public decimal CurrentMax { get; set; }
        public decimal DefaultMin { get; set; }
        public decimal DefaultMax { get; set; }
        public decimal DefaultValue { get; set; }
        public decimal Sensitivity { get; set; }
        public bool SensitivityIsRelativeToRange { get; set; }
        public decimal ValueMultiplier { get; set; }
        public bool AutoExtendDecimalPlaces { get; set; }
        public bool ShowGraph { get; set; }
        public int Slop { get; set; }

        protected override void OnValueChanged(EventArgs e)
        {
            if (!IgnoreValueChanges)
            {
                base.OnValueChanged(e);
            }
        }
    }
}
