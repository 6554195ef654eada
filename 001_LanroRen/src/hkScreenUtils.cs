using System.Drawing;

namespace LanroRen
{
    /// <summary>
    /// Placement of new nodes in the graph view.
    /// </summary>
    public static class hkScreenUtils
    {
        // The step between two cascaded nodes, in graph units.
        private const int k_cascadeStep = 20;

        /// <summary>
        /// Where the index-th of several new nodes goes, so that they don't lie on top of each
        /// other: the first at the origin, each next one a step down and to the right.
        /// </summary>
        public static Point GetCascadingPointForGraphViewNode(int index)
        {
            return new Point(index * k_cascadeStep, index * k_cascadeStep);
        }
    }
}
