/*
 * Holds simple debug line and text records, each with a color, and wraps viewport pick data into
 * disposable result objects. The base result stores the pick data and disposes it on Dispose. A
 * ray result resolves the closest picked display object and its world point, then projects that
 * point into viewport coordinates. A frustum result maps each distinct picked object index to its
 * display object. Both subclasses can only be constructed inside this assembly.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Havok.Graphics;

namespace LanroRen
{
    public class hkDebugLineInfo
    {
        public hkgVector3CLR Start;
        public hkgVector3CLR End;

        /// <summary>
        /// Initialised at construction so a new record has a color object before one is assigned.
        /// </summary>
        public hkgVector4CLR Color = new hkgVector4CLR();
    }


    public class hkDebugStringInfo
    {
        public string Text;
        public hkgVector3CLR Position;

        public hkgVector4CLR Color = new hkgVector4CLR();
    }

    public class hkPickResults : IDisposable
    {
        protected hkgViewportPickDataCLR m_pickData;
        public hkgViewportPickDataCLR PickData{get{return m_pickData;}}

        #region IDisposable Members

        virtual public void Dispose()
        {
            // Nulling the field after disposal makes a repeated Dispose call skip this block.
            if (m_pickData!=null)
            {
                m_pickData.Dispose();
                m_pickData = null;
            }
        }

        #endregion

        protected hkPickResults(hkgViewportPickDataCLR pickData)
        {
            m_pickData = pickData;
        }
    }


    public class hkRayPickResults : hkPickResults
    {
        protected hkgDisplayObjectCLR m_pickedObject;
        protected hkgVector3CLR m_pickPointInWorld;
        protected hkgVector3CLR m_pickPointInViewport;

        public hkgDisplayObjectCLR PickedObject { get { return m_pickedObject; } }
        public hkgVector3CLR PickPointInWorld { get { return m_pickPointInWorld; } }
        public hkgVector3CLR PickPointInViewport { get { return m_pickPointInViewport; } }

        #region IDisposable Members

        /// <summary>
        /// Releases the pick data through the base first, then the picked display object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (m_pickedObject!=null)
            {
                m_pickedObject.Dispose();
                m_pickedObject=null;
            }
        }

        #endregion

        internal hkRayPickResults(hkgViewportPickDataCLR pickData, hkgDisplayWorldCLR displayWorld, hkgViewportCLR viewport)
            : base(pickData)
        {
            // The closest object's index from the pick data selects which display object of the
            // world is stored.
            m_pickedObject = displayWorld.getDisplayObject(pickData.getClosestObjectIndex());
            m_pickPointInWorld = pickData.getClosestObjectWorldPos();

            m_pickPointInViewport = new hkgVector3CLR();

            // The camera wrapper is disposed as soon as the projection is done.
            using (hkgCameraCLR camera = viewport.getCamera())
            {
                // Viewport width and height turn the world point into viewport coordinates,
                // written into the field through the ref argument.
                camera.project(m_pickPointInWorld.X, m_pickPointInWorld.Y, m_pickPointInWorld.Z, viewport.getWidth(), viewport.getHeight(), ref m_pickPointInViewport);
            }
        }
    }

    public class hkFrustumPickResults : hkPickResults
    {
        protected hkgDisplayWorldCLR m_displayWorld;

        /// <summary>
        /// Filled once by the constructor; holds one entry per distinct picked object index.
        /// </summary>
        protected Dictionary<int, hkgDisplayObjectCLR> m_idxToDisplayObjectMap = new Dictionary<int, hkgDisplayObjectCLR>();

        /// <summary>
        /// Returns a new wrapper over the stored object's internal pointer rather than the stored
        /// instance, or null when the index was not among the picked objects.
        /// </summary>
        public hkgDisplayObjectCLR GetDisplayObject(hkgDisplayObjectPickDataCLR pickData)
        {
            hkgDisplayObjectCLR displayObject;
            if (m_idxToDisplayObjectMap.TryGetValue(pickData.getObjectIndex(), out displayObject))
                return new hkgDisplayObjectCLR(displayObject.getInternalPtr());
            else
                return null;
        }

        #region IDisposable Members

        public override void Dispose()
        {
            base.Dispose();
            foreach (hkgDisplayObjectCLR dispObj in m_idxToDisplayObjectMap.Values)
            {
                if (dispObj != null)
                    dispObj.Dispose();
            }
        }

        #endregion

        internal hkFrustumPickResults(hkgViewportPickDataCLR pickData, hkgDisplayWorldCLR displayWorld)
            : base(pickData)
        {
            m_displayWorld = displayWorld;
            // With null pick data the map stays empty, so lookups return null.
            if (m_pickData != null)
            {
                for (int i = 0; i < m_pickData.getNumObjectPickDatas(); ++i)
                {
                    using (hkgDisplayObjectPickDataCLR objectPickData = m_pickData.getObjectPickData(i))
                    {
                        // Example: object indices 3, 5, 3 produce two map entries, keyed 3 and 5.
                        int dispIndex = objectPickData.getObjectIndex();
                        // add object to dictionary if it wasn't added so far
                        if (!m_idxToDisplayObjectMap.ContainsKey(dispIndex))
                            m_idxToDisplayObjectMap.Add(dispIndex, m_displayWorld.getDisplayObject(dispIndex));
                    }
                }
            }
        }
    }
}
