using System.Collections.Generic;

namespace LanroRen
{
    public class hkSelectClipsWithinStatesRootOnlyCommand : hkMultipleStatesCommand
    {
        public hkSelectClipsWithinStatesRootOnlyCommand(hkState[] states) : base(states) {}

        public override string Name
        {
            get { return "Select Clips Within States (Root Only)"; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        /// <summary>
        /// Selects the clips that are the root child of a state; states holding anything else add
        /// nothing.
        /// </summary>
        public override void Execute()
        {
            if (States == null)
            {
                return;
            }

            List<hkBaseNode> clips = new List<hkBaseNode>();
            foreach (hkState state in States)
            {
                if (state != null && state.ChildNode.QuickDeref(0) is hkClip)
                {
                    clips.Add(state.ChildNode.QuickDeref(0));
                }
            }

            // The count check keeps the current selection when no state holds a clip at its root.
            if (clips.Count > 0)
            {
                hkDataStore.Selection.SelectFromScratch(clips, null);
            }
        }
    }
}
