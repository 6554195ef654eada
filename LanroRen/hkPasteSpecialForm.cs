using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Lets the user choose how a copy is pasted: as new uses of the same nodes, or as copies of
    /// them (as Paste does).
    /// </summary>
    public class hkPasteSpecialForm : hkDialogForm
    {
        private ListBox m_list;

        private hkPasteSpecialForm(string items) : base("Paste Special")
        {
            AddLabel("m_label", "Paste " + items + " as:");
            m_list = AddControl("m_list", new ListBox());
            m_list.Items.AddRange(new object[] { "New uses of the same nodes", "Copies of the nodes" });
            m_list.SelectedIndex = 0;
            AddOkCancel();
        }

        /// <summary>
        /// Asks how to paste the items; false when cancelled, else asCopies tells the choice.
        /// </summary>
        public static bool DoPasteSpecialForm(string items, out bool asCopies)
        {
            using (hkPasteSpecialForm form = new hkPasteSpecialForm(items))
            {
                bool ok = form.ShowDialog() == DialogResult.OK;
                asCopies = form.m_list.SelectedIndex == 1;
                return ok;
            }
        }
    }
}
