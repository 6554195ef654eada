using System.Collections.Generic;

namespace LanroRen
{
    /*-------------------------------------------------------
    * Save all files in the project
    *-----------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Saves all the files in the current project which have been modified.")]
    [hkNonUndoableCommand]
#endif
    public class hkSaveAllCommand : hkCommand
    {
        public hkSaveAllCommand() { }
        public bool Enabled
        {
            get
            {
                return hkDataStore.ProjectLoaded;
            }
        }

        public string Name
        {
            get
            {
                return "Save All";
            }
        }

        public void Execute()
        {
            hkDataStore.SaveProject(null);
        }
    }

    /*-------------------------------------------------------
    * Paste from an item in the history.
    *-----------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Paste the item with the given name from the copy history.\r\n"+
               "This option is disabled if nothing is in the copy history buffer or if a behavior is not in the selection trace.")]
    [hkNonUndoableCommand]
#endif
    public class hkPasteFromHistoryCommand : hkCommand
    {
        private int m_index;
        private string m_name;

        public hkPasteFromHistoryCommand(string commandName, int index)
        {
            m_name = commandName;
            m_index = index;
        }

        public bool Enabled
        {
            get
            {
                return hkCutCopyPaste.CanPaste();
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public void Execute()
        {
            hkCutCopyPaste.PasteFromHistory(m_index);
        }
    }

    /*-------------------------------------------------------
    * Paste special from an item in the history.
    *-----------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Display the Paste Special dialog for the item with the given name from the copy history.\r\n"+
               "This option is disabled if nothing is in the copy history buffer or if a behavior is not in the selection trace.")]
    [hkNonUndoableCommand]
#endif
    public class hkPasteSpecialFromHistoryCommand : hkCommand
    {
        private int m_index;
        private string m_name;

        public hkPasteSpecialFromHistoryCommand(string commandName, int index)
        {
            m_name = commandName;
            m_index = index;
        }

        public bool Enabled
        {
            get
            {
                return hkCutCopyPaste.CanPaste();
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public void Execute()
        {
            hkCutCopyPaste.PasteSpecialFromHistory(m_index);
        }
    }

    /*-------------------------------------------------------
    * Remove This Use
    *-----------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Removes a single use of the selected item(s).\r\n"+
               " If the items are not referenced elsewhere this is the same as using the Delete menu. "+
               "If the items are multiply referenced that this will remove the selected items only - the others references will remain.")]
#endif
    public class hkRemoveThisUseForSelectedObjectsCommand : hkCommand
    {
        public hkRemoveThisUseForSelectedObjectsCommand() {}

        public bool Enabled
        {
            get
            {
                hkBaseNode[] selectedObjects = hkDataStore.Selection.Selections.DerefAll();

                foreach (hkBaseNode selection in selectedObjects)
                {
                    if ((selection.ClassType != hkClassEnum.RootLevelContainer) || 
                        (selection.Priority != 1))
                        return true;
                }
                
                return false;
            }
        }

        public string Name
        {
            get
            {
                return "Remove This Use";
            }
        }

        public void Execute()
        {
            hkDataStore.RemoveThisUseForSelectedObjects();
        }
    }

    /*--------------------------------------------------------------
    * hkAssignTransitionEventCommand 
    *------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Assigns the event for the selected transition.")]
#endif
    public class hkAssignTransitionEventCommand : hkBaseNodeCommand
    {
        public hkAssignTransitionEventCommand(hkTransition transition) : base(transition) { }

        public override bool Enabled
        {
            get
            {
                return m_baseNode != null && (m_baseNode.ClassType == hkClassEnum.Transition);
            }
        }

        public override string Name
        {
            get
            {
                return "Assign Event...";
            }
        }

        public override void Execute()
        {
            hkTransition transition = m_baseNode as hkTransition;
            if (transition == null)
                return;

            if (hkSelectObjectsForm.PickAndAssignSingleChild("Transition",
                                                 transition,
                                                 "Event", transition.Event, 0,
                                                 hkClassEnum.Event, typeof(hkEvent), false))
                hkDataStore.DataChanged(transition, "Transition");
        }
    } 

    /*--------------------------------------------------------------
    * 
    * hkAddOtherToLayerCommand 
    * 
    *-------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Adds a child of a type not listed in other commands to the selected layer generator. The child is chosen in a dialog.")]
    [hkUndoDescription("Add Generator to Layer Generator...")]
#endif
    public class hkAddOtherToLayerCommand : hkLayerGeneratorNodeCommand
    {
        public hkAddOtherToLayerCommand(hkLayerGenerator layerGenerator)
            : base(layerGenerator){}

        public override string Name
        {
            get { return "Generator..."; }
        }

        public override bool RequiresRebuild
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        { 
            hkGeneratorCommandUtils.AddOtherToNode(m_baseNode as hkIHasGeneratorChildren, m_baseNode.ParentFile.QuickDeref(0));
        }
    }

    /*--------------------------------------------------------------
    * 
    * hkAddTriggerToClipsCommand 
    * 
    *-------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Add a trigger to a clip.")]
#endif
    public class hkAddTriggerToClipsCommand : hkCommand
    {
        private List<hkClip> m_clips;
        private hkEvent m_event;
        private List<float> m_triggerTimeFractions;

        public hkAddTriggerToClipsCommand(List<hkClip> clips, hkEvent e, List<float> triggerTimeFractions)
        {
            m_clips = clips;
            m_event = e;
            m_triggerTimeFractions = triggerTimeFractions;
        }

        public virtual string Name
        {
            get { return "Add Trigger..."; }
        }

        public virtual bool Enabled
        {
            get
            {
                return false;
            }
        }

        public virtual void Execute()
        {
            // Validate
            if (m_clips == null || m_clips.Count == 0)
                return;

            hkRefFile parentRefFile = m_clips[0].ParentFile.QuickDeref(0);

            // Create a trigger for each clip
            int index = 0;
            foreach (hkClip clip in m_clips)
            {
                // Create the trigger
                hkEventTrigger trigger = (hkEventTrigger)hkDataStore.CreateObject(typeof(hkEventTrigger), parentRefFile, (int)hkPositionedBaseNode.Size.MEDIUM);

                // Assign trigger to clip
                clip.ClipEventTriggers.AddRef(trigger.ParentNodes);

                // Assign event to trigger
                trigger.Event.AddRef(m_event.ParentNodes);

                // Set trigger time
                trigger.Time = m_triggerTimeFractions[index] * clip.Duration;
                ++index;
            }
        }
    }
}
