using System.Linq;
using System.Windows.Forms;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// Base class for objects drawn by a hkDisplayWorld. It tracks which world holds the object and
    /// offers hooks before and after each world render.
    /// </summary>
    public abstract class hkUserRenderDisplayObject
    {
        protected hkDisplayWorld m_displayWorld;

        /// <summary>
        /// Null before the object is added to a world and after it is removed.
        /// </summary>
        public hkDisplayWorld DisplayWorld
        {
            get
            {
                return m_displayWorld;
            }
        }

        /// <summary>
        /// Called when a hkgDisplayObject is added to a hkDisplayWorld.  Called by the hkDisplayWorld.
        /// </summary>
        /// <param name="world">The hkDisplayWorld that this hkgDisplayObject has been added to.</param>
        public virtual void OnAddedToDisplayWorld(hkDisplayWorld world) 
        {
            // Overrides should call this base method, or DisplayWorld stays null.
            m_displayWorld = world;
        }
        /// <summary>
        /// Called when a hkgDisplayObject is removed from a hkDisplayWorld.  Called by the hkDisplayWorld.
        /// </summary>
        /// <param name="world">The hkDisplayWorld that this hkgDisplayObject has been removed from.</param>
        public virtual void OnRemovedFromDisplayWorld(hkDisplayWorld world) 
        {
            // The field is cleared whichever world is passed in.
            m_displayWorld = null;
        }
        /// <summary>
        /// Called before rendering a hkDisplayWorld that this hkgDisplayObject is within.  Called by the hkDisplayWorld.
        /// </summary>
        /// <param name="displayContext">The display context used for rendering.</param>
        public virtual void PreWorldRender(hkgDisplayContextCLR displayContext) { }

        /// <summary>
        /// Called after rendering a hkDisplayWorld that this hkgDisplayObject is within.  Called by the hkDisplayWorld.
        /// </summary>
        /// <param name="displayContext">The display context used for rendering.</param>
        public virtual void PostWorldRender(hkgDisplayContextCLR displayContext) { }
    }
}
