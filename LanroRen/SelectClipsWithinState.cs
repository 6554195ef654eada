/*
 * Two commands collect the hkClip nodes found beneath states and pass them to the shared
 * selection. The single-state version searches from the state's child and adds the matches to the
 * current selection. The multi-state version gathers matches from every state into one list and
 * replaces the selection with it. Both leave the selection untouched when no clip is found.
 */
using System.Collections.Generic;

namespace LanroRen
{
    /*
        Selection of clips/animations corresponding to the state
    */
    public class hkSelectClipsWithinStateCommand : hkStateCommand
    {
        public hkSelectClipsWithinStateCommand(hkState state) : base(state) { }

        public override string Name
        {
            get { return "Select Clips Within State (All)"; }
        }

        public override bool Enabled
        {
            // Requires a child because Execute starts its clip search from State.Child, not from
            // the state itself.
            get { return State != null && State.Child != null; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            // Select animation(s)
            if (State == null) { return; }
            hkBaseNode node = State.Child;
            List<hkBaseNode> clips = new List<hkBaseNode>();
            hkDataStore.GetAllChildrenOfType(node, typeof(hkClip), clips, false);
            if (clips.Count > 0) // must check for at least one match, otherwise we will clear the selection
            {
                hkDataStore.Selection.SelectChildren(clips);
            }
            
        }
    }

    /*
        Selection of clips/animations corresponding to the states
    */
    public class hkSelectClipsWithinStatesCommand : hkMultipleStatesCommand
    {
        public hkSelectClipsWithinStatesCommand(hkState[] states) : base(states) { }

        public override string Name
        {
            get { return "Select Clips Within States"; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            // Selects animation(s) in all states
            if (States == null) { return; }
        
            List<hkBaseNode> clips = new List<hkBaseNode>();
            foreach (hkState state in States)
            {
                // The same list is passed for every state, so matches from all states build up in
                // it before the selection is replaced once.
                hkDataStore.GetAllChildrenOfType(state, typeof(hkClip), clips, false);
            }

            if (clips.Count > 0)
            {
                hkDataStore.Selection.SelectFromScratch(clips, null);
            }
        }
    }
}
