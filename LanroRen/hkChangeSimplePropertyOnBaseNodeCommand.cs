using System;

namespace LanroRen
{
    /*
        Set a simple property on a hkBaseNode.
        Call this for properties on other classes too.

        If the node ends up actually changing the simple property's value, then rebuild some or zero nodes now.
     */
    public class hkChangeSimplePropertyOnBaseNodeCommand : hkCommand
    {
        hkBaseNode m_baseNode;
        string m_propertyName;
        object m_propertyValue;
        /// <summary>
        /// -1 targets the property itself, and other values index into an array property.
        /// </summary>
        int m_arrayPropertyIndex;
        string m_undoComment;
        

        // 'node' is the base node we want to act on.
        // 'propertyName' is the name of the member field we want to change.
        // 'propertyValue' is the value we want to set on the node for this property.
        // 'arrayPropertyIndex' can be -1 or the index into the array of possible values we want to assign.
        // 'undoComment' is name that shows up on the Undos/Redos menu items.
        public hkChangeSimplePropertyOnBaseNodeCommand(hkBaseNode baseNode, string propertyName, object propertyValue, int arrayPropertyIndex, string undoComment)
        {
            m_baseNode = baseNode;
            m_propertyName = propertyName;
            m_propertyValue = propertyValue;
            m_arrayPropertyIndex = arrayPropertyIndex;
            m_undoComment = undoComment;
        }

        public virtual string Name
        {
            get
            {
                return "Set Property " + m_propertyName;
            }
        }


        public virtual bool Enabled
        {
            get
            {
                return true;
            }
        }

        public virtual void Execute()
        {
            DateTime startTime = DateTime.Now;

            if (m_baseNode == null)
            {
                return;
            }

            hkUndoSystem.BeginGroup(m_undoComment);

            // Set GameObject's property's value
            hkRefUtils.SetProp(m_baseNode, m_propertyName, m_arrayPropertyIndex, m_propertyValue);

            // Set the parent refFile as dirty.
            hkRefFile parRefFile = m_baseNode.ParentFile.QuickDeref(0);
            if (parRefFile != null)
            {
                parRefFile.Dirty = true;
            }

            hkIRebuild rebuildNode = m_baseNode as hkIRebuild; 
            bool canChangeWithoutRebuild = false;
            if (rebuildNode != null)
            {
                // Note: This method modifies the list that will later be serialized into the Havok file,
                // so do it before the output to behaviorc. 
                rebuildNode.RebuildOnSimplePropertyChange(m_propertyName);
                canChangeWithoutRebuild = rebuildNode.CanChangeWithoutRebuild(m_propertyName);
            }

            hkMessagePump.Send(this, "SimplePropertyChangedOnNode", m_baseNode);

            // The cheap in-place update is taken only when the node allows it for this property.
            // Every other case, including nodes without hkIRebuild, does the full validity and
            // notify pass.
            if (canChangeWithoutRebuild)
            {
                hkDataStore.OnNodePropertyChanged(rebuildNode, m_propertyName, m_propertyValue);
            }
            else
            {
                hkDataStore.OuputValidityToLogAndNotifyServer();
            }

            hkUndoSystem.EndGroup(m_undoComment, true);

            // The elapsed time covers only successful runs, because a null node returns before the
            // undo group is opened.
            hkDataStore.PrintTimeElapsed(startTime);
        }
    }
}
