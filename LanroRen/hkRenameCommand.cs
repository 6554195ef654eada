/*
 * Opens a modal rename dialog for the given node and disposes it once the dialog closes; the
 * dialog performs the renaming itself.
 */
namespace LanroRen
{
    public class hkRenameCommand : hkBaseNodeCommand
    {
        public hkRenameCommand(hkBaseNode node)
            : base(node)
        {
        }

        #region hkRightClickMenu.ICommand implementation
        public override string Name
        {
            get
            {
                return "Rename";
            }
        }

        public override void Execute()
        {
            using (hkRenameForm dlg = new hkRenameForm(m_baseNode))
            {
                // The dialog result is ignored.
                dlg.ShowDialog();
            }
        }
        #endregion hkRightClickMenu.ICommand implementation
    }
}
