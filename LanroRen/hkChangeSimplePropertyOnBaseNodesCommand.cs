/*
 * Sets one named property, at the given array index, to the same value on every node in a batch,
 * inside one undo group. For each node it sets the value, lets rebuild-aware nodes react, and
 * marks the node's file dirty. It then broadcasts the change once for the whole collection. The
 * first node decides whether nodes are updated in place or the data store only logs validity, and
 * the elapsed time is printed at the end.
 */
using System;
using System.Windows.Forms;

using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    /// <summary>
    /// Changes the specified simple property on the specified base nodes.
    /// </summary>
    public class hkChangeSimplePropertyOnBaseNodesCommand : hkCommand
    {
        private object[] m_baseNodes;
        private string m_propertyName;
        private object m_propertyValue;
        private int m_arrayPropertyIndex;
        private string m_undoComment;

        public hkChangeSimplePropertyOnBaseNodesCommand(object[] baseNodes, string propertyName, object propertyValue,
            int arrayPropertyIndex, string undoComment)
        {
            m_baseNodes = baseNodes;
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
            // Taken before the undo group opens so the printed time covers the whole batch,
            // including notifications.
            DateTime startTime = DateTime.Now;

            // Make any changes between undo groups
            hkUndoSystem.BeginGroup(m_undoComment);
            {
                foreach (object baseNode in m_baseNodes)
                {
                    hkRefUtils.SetProp(baseNode, m_propertyName, m_arrayPropertyIndex, m_propertyValue);

                    hkIRebuild rebuildable = baseNode as hkIRebuild;
                    if (rebuildable != null)
                    {
                        rebuildable.RebuildOnSimplePropertyChange(m_propertyName);
                    }

                    // Mark the assets parent ref file as dirty
                    hkRefFile parentFile = ((hkBaseNode)baseNode).ParentFile.QuickDeref(0);
                    if (parentFile != null)
                    {
                        parentFile.Dirty = true;
                    }
                }

                hkMessagePump.Send(this, "SimplePropertyChangedOnNodeCollection", m_baseNodes);

                bool tryUpdate = false;

                {
                    // Only the first node is asked whether the property can change without a
                    // rebuild. Its answer is applied to the whole batch, so nodes of other types
                    // follow it too.
                    hkIRebuild proxyForTest = m_baseNodes[0] as hkIRebuild;
                    if (proxyForTest != null)
                    {
                        tryUpdate = proxyForTest.CanChangeWithoutRebuild(m_propertyName);
                    }
                }

                if (tryUpdate)
                {
                    // Tell the data store that this property has changed on these nodes
                    // and need to be updated
                    foreach (object baseNode in m_baseNodes)
                    {
                        // Each node is cast with as, so a node that doesn't implement the rebuild
                        // interface is passed as null.
                        hkDataStore.OnNodePropertyChanged(baseNode as hkIRebuild, m_propertyName, m_propertyValue);
                    }
                }
                else
                {
                    hkDataStore.OuputValidityToLogAndNotifyServer();
                }

                // Closes the group opened above under the same comment, so every property change
                // in the loop falls inside one group.
                hkUndoSystem.EndGroup(m_undoComment, true);
            } // End of undo

            hkDataStore.PrintTimeElapsed(startTime);
        }
    }
}
