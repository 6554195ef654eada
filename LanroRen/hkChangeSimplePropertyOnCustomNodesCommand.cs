using System;
using System.Collections.Generic;

namespace LanroRen
{
    /*
        Set a simple property on a 'collection of custom nodes' (Command Plugin object).
        If the custom node ends up actually changing a simple property's value, then rebuild some or zero nodes now.

        Note: Must not construct parameters.
     */
    public class hkChangeSimplePropertyOnCustomNodesCommand : hkCommand
    {
        hkCustomNodeStackElement.SubItemInfo m_subItemInfo;
        List<hkCustomNode> m_customNodes;
        List<hkCustomNodeStackElement> m_stackElements;
        object m_newValue;
        string m_undoComment;
        

        /*
            'customNodes' and 'stackElements' expected to be lists of the same size.
         * 'subItemInfo' contains desription of element being changed
         * 'undoComment' is name that shows up on the Undos/Redos menu items.
         */
        public hkChangeSimplePropertyOnCustomNodesCommand(List<hkCustomNode> customNodes, List<hkCustomNodeStackElement> stackElements, hkCustomNodeStackElement.SubItemInfo subItemInfo, object newValFromUi, string undoComment)
        {
            m_customNodes = customNodes;
            m_stackElements = stackElements;
            m_subItemInfo = subItemInfo;
            m_newValue = newValFromUi;
            m_undoComment = undoComment;
        }

        public virtual string Name
        {
            get
            {
                return "Set Property " + m_subItemInfo.PropName + (m_subItemInfo.IsArraySubItem ? ("[" + m_subItemInfo.ParamName + "]") : "");
            }
        }


        public virtual bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// m_customNodes and m_stackElements are indexed together, so they must be the same length
        /// and non-empty, because element 0 is read below.
        /// </summary>
        public virtual void Execute()
        {
            DateTime startTime = DateTime.Now;

            hkUndoSystem.BeginGroup(m_undoComment);

            // Find out if any of custom nodes will require a rebuild after set is done.
            bool canChangeWithoutRebuild = false;
            string startingValidityString = null;
            // Only the first node decides whether a rebuild is needed, so the collection is
            // assumed to hold nodes of one kind.
            hkIRebuild firstNode = m_customNodes[0] as hkIRebuild;
            if (firstNode != null)
            {
                canChangeWithoutRebuild = firstNode.CanChangeWithoutRebuild(m_subItemInfo.PropName);
                hkIValidCLI firstValidCLINode = firstNode as hkIValidCLI;
                if (firstValidCLINode != null)
                {
                    // This is the validity before the change, compared after the set to detect
                    // whether which CLIs are valid has changed.
                    startingValidityString = firstValidCLINode.ComputeInvalidCLIString();
                }
            }

            // Set custom param's value as complex custom nodes will translate it
            for (int i = 0; i < m_customNodes.Count; i++)
            {
                hkCustomNode customNode = m_customNodes[i];
                hkCustomNodeStackElement element = m_stackElements[i];
                // Elements where this sub item does not apply are skipped, but the other nodes in
                // the collection are still updated.
                if (!m_subItemInfo.IsValidInStack(element)) { continue; }

                // Set value... 
                if (m_subItemInfo.SetParamValue(element, m_newValue))
                {
                    m_subItemInfo.UpdateRuntimeValue(element);
                }

                // Mark nodes
                hkRefFile parRefFile = customNode.ParentFile.QuickDeref(0);
                if (parRefFile != null)
                {
                    parRefFile.Dirty = true;
                }
            }
            hkMessagePump.Send(this, "SimplePropertyChangedOnNodeCollection", m_customNodes.ToArray());

            if (canChangeWithoutRebuild)
            {
                // Find out if new value will be another recognizable type of custom node that will not require a rebuild.
                string finalValidityString = null;
                hkIValidCLI firstValidCLINode = m_customNodes[0] as hkIValidCLI;
                if (firstValidCLINode != null)
                {
                    finalValidityString = firstValidCLINode.ComputeInvalidCLIString();
                }

                // The cheap in-place update is used only when both strings are null, meaning the
                // nodes were valid before and after. Any other outcome takes the full validity and
                // notify path.
                if (startingValidityString == finalValidityString && finalValidityString == null)
                {
                    // No change from the outside in what CLIs are valid - just rebuild on the inside.
                    foreach (object customNode in m_customNodes)
                    {
                        hkDataStore.OnNodePropertyChanged(customNode as hkIRebuild, m_subItemInfo.PropName, m_newValue);
                    }
                }
                else
                {
                    hkDataStore.OuputValidityToLogAndNotifyServer();
                }
            }
            else
            {
                hkDataStore.OuputValidityToLogAndNotifyServer();
            }

            // The group closes the one opened at the start, so every edit made in between undoes
            // as a single step.
            hkUndoSystem.EndGroup(m_undoComment, true);

            hkDataStore.PrintTimeElapsed(startTime);
        }
    }
}
