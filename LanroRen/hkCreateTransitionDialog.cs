using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Asks how a new transition is set up: whether the clips of its source state get an event
    /// trigger, and at which fraction of each clip's duration.
    /// </summary>
    public class hkCreateTransitionDialog : hkDialogForm
    {
        private CheckBox m_addTrigger;
        private List<NumericUpDown> m_fractions = new List<NumericUpDown>();

        private hkCreateTransitionDialog(List<hkClip> fromClips, string fromName, string toName)
            : base("Transition From \"" + fromName + "\" to \"" + toName + "\"")
        {
            m_addTrigger = AddControl("m_addTrigger", new CheckBox());
            m_addTrigger.Text = "Add an event trigger to the clips of \"" + fromName + "\"";
            for (int i = 0; i < fromClips.Count; i++)
            {
                AddLabel("m_clipLabel" + i, fromClips[i].Name + ": fraction of the clip's duration");
                NumericUpDown fraction = AddControl("m_fraction" + i, new NumericUpDown());
                fraction.DecimalPlaces = 2;
                fraction.Increment = 0.05m;
                fraction.Maximum = 1;
                fraction.Value = 1;
                m_fractions.Add(fraction);
            }
            AddOkCancel();
        }

        /// <summary>
        /// The setup of a transition whose source state plays fromClips; null when cancelled. With
        /// no source clips there is nothing to ask and no trigger to add.
        /// </summary>
        public static hkTransitionSetupInfo CreateTransitionSetupInfo(List<hkClip> fromClips, hkClip toClip, string fromName, string toName, hkRefFile file)
        {
            hkTransitionSetupInfo setup = new hkTransitionSetupInfo();
            if (fromClips == null || fromClips.Count == 0)
            {
                return setup;
            }
            using (hkCreateTransitionDialog dialog = new hkCreateTransitionDialog(fromClips, fromName, toName))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                setup.m_addEventTriggerToFromGenerator = dialog.m_addTrigger.Checked;
                dialog.m_fractions.ForEach(fraction => setup.m_eventTriggerTimeFractions.Add((float)fraction.Value));
                return setup;
            }
        }
    }
}
