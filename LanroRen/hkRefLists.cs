using System;
using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// Something a reference can be made to: a node's ParentNodes, a node's or file's
    /// RefEntryPoint, or a reference list. OwnerObj is the node, file or directory behind it.
    /// </summary>
    public interface hkIRefBase
    {
        object OwnerObj { get; }
    }

    /// <summary>
    /// How far hkRefDirectory.EnumerateFiles looks: All is the directory and every directory below it.
    /// ACTIVE_DIRECTORY_AND_SOURCE_CONTROL adds the files only source control knows of; no file is on
    /// a server here, so it looks as far as All.
    /// </summary>
    public enum hkRefEnumerateDirection
    {
        All,
        ACTIVE_DIRECTORY_AND_SOURCE_CONTROL
    }

    /// <summary>
    /// The entry point of a node or file. A reference made to it is a plain pointer (a start
    /// state, a character's behavior): the target records the referring list among its referrers,
    /// not among its ParentNodes.
    /// </summary>
    public class hkRefEntryPoint : hkIRefBase
    {
        internal readonly object m_owner;
        internal readonly List<hkRefList> m_referrers = new List<hkRefList>();

        public hkRefEntryPoint(object owner)
        {
            m_owner = owner;
        }

        public object OwnerObj
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Removes every reference made to this entry point.
        /// </summary>
        internal void RemoveReferrers()
        {
            foreach (hkRefList referrer in m_referrers.ToArray())
            {
                while (referrer.ContainsRef(this))
                {
                    referrer.RemoveRef(this);
                }
            }
        }
    }

    /// <summary>
    /// A list of references held by an owner. A reference made to a node's ParentNodes is a use of
    /// the node as a child: both lists record each other, so the node's ParentNodes lists every
    /// list (and through it every parent) that uses it. A reference made to a RefEntryPoint is
    /// recorded among the entry point's referrers. Removing a reference removes both records.
    /// </summary>
    public abstract class hkRefList : hkIRefBase
    {
        internal object m_owner;
        internal readonly List<hkIRefBase> m_refs = new List<hkIRefBase>();
        // False for plain pointers that the targets don't record (the file of a node).
        internal readonly bool m_tracked;

        internal hkRefList(object owner, bool tracked)
        {
            m_tracked = tracked;
            SetOwner(owner);
        }

        public object OwnerObj
        {
            get { return m_owner; }
        }

        public int RefCount
        {
            get { return m_refs.Count; }
        }

        /// <summary>
        /// Sets the node that holds this list; a node knows its lists, so deleting it removes them.
        /// </summary>
        public void SetOwner(object owner)
        {
            m_owner = owner;
            hkBaseNode node = owner as hkBaseNode;
            if (m_tracked && node != null && !node.m_ownedLists.Contains(this))
            {
                node.m_ownedLists.Add(this);
            }
        }

        public void AddRef(hkIRefBase target)
        {
            m_refs.Add(target);
            Link(target, true);
            Changed();
        }

        public void RemoveRef(hkIRefBase target)
        {
            int index = m_refs.IndexOf(target);
            if (index >= 0)
            {
                RemoveRefAt(index);
            }
        }

        public void RemoveRefAt(int index)
        {
            hkIRefBase target = m_refs[index];
            m_refs.RemoveAt(index);
            Link(target, false);
            Changed();
        }

        public bool ContainsRef(hkIRefBase target)
        {
            return m_refs.Contains(target);
        }

        public void ClearRefs()
        {
            while (m_refs.Count > 0)
            {
                RemoveRefAt(m_refs.Count - 1);
            }
        }

        public void ClearAndAddRef(hkIRefBase target)
        {
            ClearRefs();
            AddRef(target);
        }

        internal virtual bool IsParameter
        {
            get { return false; }
        }

        private void Link(hkIRefBase target, bool add)
        {
            if (!m_tracked)
            {
                return;
            }
            hkRefList list = target as hkRefList;
            hkRefEntryPoint entry = target as hkRefEntryPoint;
            if (list != null && add)
            {
                list.m_refs.Add(this);
            }
            else if (list != null)
            {
                list.m_refs.Remove(this);
                // A node's ParentNodes is not written; the list of the parent that lost the use is.
                if (m_owner is hkBaseNode && ((hkBaseNode)m_owner).ParentNodes == this)
                {
                    list.Changed();
                }
            }
            else if (entry != null && add)
            {
                entry.m_referrers.Add(this);
            }
            else if (entry != null)
            {
                entry.m_referrers.Remove(this);
            }
        }

        private void Changed()
        {
            hkBaseNode node = m_owner as hkBaseNode;
            if (node != null)
            {
                node.MarkDirty();
            }
        }
    }

    /// <summary>
    /// A reference list whose entries read as T: entry i is the owner of the i-th target. Reading
    /// past the end gives null.
    /// </summary>
    public class hkRefMakerList<T> : hkRefList where T : class
    {
        public hkRefMakerList(object owner) : base(owner, true)
        {
        }

        internal hkRefMakerList(object owner, bool tracked) : base(owner, tracked)
        {
        }

        public T this[int index]
        {
            get { return QuickDeref(index); }
        }

        public T QuickDeref(int index)
        {
            return index >= 0 && index < m_refs.Count ? m_refs[index].OwnerObj as T : null;
        }

        public T Deref(int index)
        {
            return QuickDeref(index);
        }

        public T[] DerefAll()
        {
            return m_refs.ConvertAll(r => r.OwnerObj as T).ToArray();
        }

        /// <summary>
        /// The entries that are of type T, nulls left out.
        /// </summary>
        public List<T> SafeDerefAllToList()
        {
            List<T> result = new List<T>();
            foreach (hkIRefBase target in m_refs)
            {
                if (target.OwnerObj is T)
                {
                    result.Add(target.OwnerObj as T);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A single reference kept as a value in a custom node's parameters; its owner is set by
    /// SetOwner or by the hkList it is added to.
    /// </summary>
    public class hkRefMaker<T> : hkRefMakerList<T> where T : class
    {
        public hkRefMaker() : base(null)
        {
        }

        internal override bool IsParameter
        {
            get { return true; }
        }
    }

    /// <summary>
    /// An array value of a custom node's parameters. References added to it belong to its parent node.
    /// </summary>
    public class hkList<T>
    {
        private readonly List<T> m_items = new List<T>();
        private hkBaseNode m_parent;

        public int Count
        {
            get { return m_items.Count; }
        }

        internal List<T> Items
        {
            get { return m_items; }
        }

        public T this[int index]
        {
            get { return m_items[index]; }
            set { m_items[index] = value; Adopt(value); }
        }

        public void Add(T item)
        {
            m_items.Add(item);
            Adopt(item);
        }

        public void SetParent(hkBaseNode parent)
        {
            m_parent = parent;
            m_items.ForEach(Adopt);
        }

        private void Adopt(T item)
        {
            hkRefList list = item as hkRefList;
            if (list != null && m_parent != null)
            {
                list.SetOwner(m_parent);
            }
        }
    }

    /// <summary>
    /// Orders file items by name.
    /// </summary>
    public class hkIRefFileItemComparer : IComparer<hkIRefFileItem>
    {
        public int Compare(hkIRefFileItem x, hkIRefFileItem y)
        {
            return string.Compare((x as hkRefFileItemBase).Name, (y as hkRefFileItemBase).Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Orders files by name.
    /// </summary>
    public class hkRefFileComparer : IComparer<hkRefFile>
    {
        public int Compare(hkRefFile x, hkRefFile y)
        {
            return string.Compare(x.ItemName, y.ItemName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
