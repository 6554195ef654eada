using System.Drawing;

namespace LanroRen
{
    /// <summary>
    /// Placement of nodes in the graph view.
    /// </summary>
    public static class hkScreenUtils
    {
        /// <summary>
        /// Where the index-th of several new nodes goes: each a step further down and right of
        /// the one before, so none hides another.
        /// </summary>
        public static Point GetCascadingPointForGraphViewNode(int index)
        {
            const int step = (int)hkPositionedBaseNode.Size.MEDIUM / 2;
            return new Point(index * step, index * step);
        }
    }
}
