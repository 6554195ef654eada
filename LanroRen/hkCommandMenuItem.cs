namespace LanroRen
{
    /*--------------------------------------------------------------
    * For executing a menu command with some additional custom info
    *------------------------------------------------------------*/
    public class hkCommandMenuItem
    {
        private hkCommand m_command;
        public hkCommand Command
        {
            get
            {
                return m_command;
            }
            set
            {
                m_command = value;
            }
        }

        private bool m_checked;
        public bool Checked
        {
            get
            {
                return m_checked;
            }
            set
            {
                m_checked = value;
            }
        }

        private string m_name;
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public hkCommandMenuItem(hkCommand command, bool isChecked, string name)
        {
            Command = command;
            Checked = isChecked;
            Name = name;
        }
    }
    
    /*--------------------------------------------------------------
    * For adding a blend to a behavior file
    *------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Adds a new blend to the current behavior file.\r\nEnabled when you right-click on the background in the Graph View.")]
#endif
    public class hkAddBlendToBehaviorFileCommand : hkAddNodeToBehaviorFileCommand
    {
        public hkAddBlendToBehaviorFileCommand(hkRefFile refFile, float nodeX, float nodeY) : base(refFile, nodeX, nodeY) {}

        public override string Name
        {
            get
            {
                return "Add Blend...";
            }
        }

        public override void Execute()
        {
            hkClip[] newAnimations = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(m_refFiles[0]);
            if (newAnimations != null)
            {
                hkBlend newGraphNode = hkDataStore.CreateObject(hkClassEnum.Blend, m_refFiles[0], (int)hkPositionedBaseNode.Size.MEDIUM) as hkBlend;
                newGraphNode.X = m_nodeX;
                newGraphNode.Y = m_nodeY;

                foreach (hkClip clip in newAnimations)
                    newGraphNode.AddNodeToBlend(clip);

                hkDataStore.Selection.SelectChild(newGraphNode);
            }
        }
    }
}
