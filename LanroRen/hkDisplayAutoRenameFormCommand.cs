namespace LanroRen
{
    /*-------------------------------------------------------
    * Show Auto-Rename dialog
    *-----------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Displays the Auto-Rename dialog.")]
    [hkNonUndoableCommand]
#endif
    public class hkDisplayAutoRenameFormCommand : hkCommand
    {
        public bool Enabled
        {
            get 
            { 
                return true;
            }
        }

        public string Name
        {
            get 
            { 
                return "Auto-Rename Settings";
            }
        }

        public void Execute()
        {
            using (hkAutoRenameForm frmAuto = new hkAutoRenameForm())
                frmAuto.ShowDialog();
        }
    }
}
