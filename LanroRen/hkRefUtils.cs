using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanroRen
{
    /// <summary>
    /// Helpers on nodes and their references for the commands.
    /// </summary>
    public static class hkRefUtils
    {
        // The nodes in use when BeginAutoDeleting was called; null outside Begin/EndAutoDeleting.
        private static List<hkBaseNode> s_nodesInUse;

        /// <summary>
        /// Sets the public property of obj; with an array index of 0 or more, that entry of the
        /// list the property holds.
        /// </summary>
        public static void SetProp(object obj, string propertyName, int arrayIndex, object value)
        {
            System.Reflection.PropertyInfo property = obj.GetType().GetProperty(propertyName);
            if (arrayIndex < 0)
            {
                property.SetValue(obj, value, null);
            }
            else
            {
                ((IList)property.GetValue(obj, null))[arrayIndex] = value;
            }
        }

        public static void DeleteObjects(List<hkBaseNode> nodes)
        {
            foreach (hkBaseNode node in nodes)
            {
                hkDataStore.DeleteObject(node);
            }
        }

        /// <summary>
        /// From here to EndAutoDeleting, a node of the project that loses its last use is deleted.
        /// </summary>
        public static void BeginAutoDeleting()
        {
            s_nodesInUse = hkDataStore.AllFiles().SelectMany(file => file.Items).Where(node => node.ParentNodes.RefCount > 0).ToList();
        }

        /// <summary>
        /// Deletes the nodes that were in use at BeginAutoDeleting and have no use left, and then
        /// those that lost their last use by these deletions.
        /// </summary>
        public static void EndAutoDeleting()
        {
            List<hkBaseNode> unused;
            while ((unused = s_nodesInUse.Where(node => node.ParentNodes.RefCount == 0 && node.GetRefFile() != null).ToList()).Count > 0)
            {
                DeleteObjects(unused);
            }
            s_nodesInUse = null;
        }

        /// <summary>
        /// The list of parent that uses child, or null.
        /// </summary>
        internal static hkRefList FindUse(hkBaseNode parent, hkBaseNode child)
        {
            if (parent == null || child == null)
            {
                return null;
            }
            return parent.m_ownedLists.FirstOrDefault(list => list != parent.ParentNodes && list.ContainsRef(child.ParentNodes));
        }

        /// <summary>
        /// Puts replacement in the place of child in the list of parent that uses it, keeping the
        /// order of the list.
        /// </summary>
        internal static void ReplaceUse(hkBaseNode parent, hkBaseNode child, hkBaseNode replacement)
        {
            hkRefList list = FindUse(parent, child);
            hkIRefBase[] targets = list.m_refs.ToArray();
            int index = Array.IndexOf(targets, child.ParentNodes);
            list.ClearRefs();
            for (int i = 0; i < targets.Length; i++)
            {
                list.AddRef(i == index ? replacement.ParentNodes : targets[i]);
            }
        }
    }
}
