namespace LanroRen
{
    /// <summary>
    /// An abstract base class for rebuildable actions requiring a clip.
    /// </summary>
    public abstract class hkClipCommand : hkBaseNodeCommand
    {
        protected hkClip Clip
        {
            // Null when the stored node is not an hkClip, which disables the command.
            get { return m_baseNode as hkClip; }
        }

        public hkClipCommand(hkClip clip)
            : base(clip)
        {
        }

        public override bool Enabled
        {
            get { return Clip != null; }
        }
    }
}
