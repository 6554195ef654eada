/*
 * Draws a square reference grid as one display object: a filled plane plus one thin box per grid
 * line, with every Nth line thicker and colored as a major line. The mesh is built only once the
 * grid is attached to a display world. It is rebuilt whenever orientation, size, cell count or
 * colors change. Center moves the mesh within its plane in whole major-interval steps toward a
 * point, so lines stay on the same lattice. Removing the grid from the world removes and disposes
 * the mesh.
 */
using System;
using Havok.Graphics;

namespace LanroRen
{
    public class hkGrid : hkUserRenderDisplayObject, IDisposable
    {
        /// <summary>
        /// The two letters name the axes the plane spans. The remaining axis is the plane's normal.
        /// </summary>
        public enum GridOrientation
        {
            XY = 0,
            XZ = 1,
            YZ = 2
        };

        public GridOrientation Orientation
        {
            get { return m_orientation; }
            set { m_orientation = value; Rebuild(); }    
        }

        /// <summary>
        /// This is the total edge length, not the cell size. Cells become value / NumCellsPerSide,
        /// so a grid with 10 cells given 20 gets cells of 2.
        /// </summary>
        public float GridSize
        {
            get { return m_gridSize.X; }
            set { m_gridSize.set(value, value, value); Rebuild(); }
        }
        /// <summary>
        /// Keeps the total size and changes the cell size instead. The major-line interval does not
        /// change.
        /// </summary>
        public int NumCellsPerSide
        {
            get { return m_numCells; }
            set { m_numCells = value; Rebuild(); }
        }

        public void SetColors()
        {
            m_majorGridLineColor = new hkgVector4CLR();
            m_majorGridLineColor.fromColor(hkColors.ColorScheme.Viewport_GridMajorLineColor);
            m_minorGridLineColor = new hkgVector4CLR();
            m_minorGridLineColor.fromColor(hkColors.ColorScheme.Viewport_GridMinorLineColor);
            m_planeColor = new hkgVector4CLR();
            m_planeColor.fromColor(hkColors.ColorScheme.Viewport_GridFillColor);
            // The constructor calls this before any world is attached, so it rebuilds only when a
            // mesh already exists.
            if (m_mesh != null)
            {
                Rebuild();
            }
        }

        private float m_minorLineThickness = 0.01f;
        private float m_majorLineThickness = 0.025f;
        private GridOrientation m_orientation;
        private hkgVector3CLR m_gridSize;
        private int m_numCells;
        /// <summary>
        /// Changing this field does not trigger a rebuild.
        /// </summary>
        public int m_majorGridLineInterval;
        private hkgVector4CLR m_minorGridLineColor;
        private hkgVector4CLR m_majorGridLineColor;
        private hkgVector4CLR m_planeColor;
        private hkgDisplayObjectCLR m_mesh;

        public hkGrid(GridOrientation orientation, float cellSize, int numCells, int majorGridLineInterval)
        {
            m_orientation = orientation;
            m_numCells = numCells;
            // A non-positive interval becomes the cell count, so only the first and last lines (i
            // = 0 and i = numCells) are major.
            m_majorGridLineInterval = majorGridLineInterval <= 0 ? m_numCells : majorGridLineInterval;

            m_gridSize = new hkgVector3CLR();
            m_gridSize.set(cellSize * numCells, cellSize * numCells, cellSize * numCells);

            SetColors();
        }
        public void Dispose()
        {
            // Detaching runs OnRemovedFromDisplayWorld, which removes and disposes the mesh.
            if (m_displayWorld != null)
            {
                m_displayWorld.RemoveUserRenderDisplayObject(this);
            }
        }

        public void Center(hkgVector3CLR position)
        {
            // Nothing moves until Rebuild has created a mesh.
            if (m_mesh == null)
                return;
            hkgVector3CLR transPos = m_mesh.getTransform().getTranslation();

            hkgVector3CLR translation = new hkgVector3CLR();
            while (true)
            {
                translation.setSub(position, transPos);

                int mainIdx = 0;
                switch (m_orientation)
                {
                    case GridOrientation.XY: mainIdx = 2; break;
                    case GridOrientation.XZ: mainIdx = 1; break;
                    case GridOrientation.YZ: mainIdx = 0; break;

                }
                // The offset along the plane's normal is dropped, so the grid never moves out of
                // its plane.
                translation[mainIdx] = 0;

                // One step is one major interval. With a size of 10, 10 cells and an interval of
                // 5, the step is 5.
                float incrAmt = ((m_gridSize.X / m_numCells) * m_majorGridLineInterval);
                hkgVector3CLR incr = new hkgVector3CLR();
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(translation[i]) > incrAmt)
                    {
                        incr[i] += incrAmt * (translation[i] > 0 ? 1 : -1);
                    }
                }
                // The loop stops once no axis is more than one step away. A mesh at 0 with a
                // target x of 12 moves to 5, then 10, then stops with 2 left.
                if (!(incr.len() > 0))
                    break;

                hkgVector3CLR newPos = new hkgVector3CLR();
                newPos.setAdd(transPos, incr);
                hkgMatrix4CLR temp = new hkgMatrix4CLR();
                temp.setIdentity();
                // The new transform is a pure translation, so any rotation or scale on the mesh is
                // dropped.
                temp.setTranslation(newPos);
                m_mesh.setTransform(temp);
                transPos = m_mesh.getTransform().getTranslation();
            }
        }


        protected void Rebuild()
        {
            // Without a world there is nothing to build into, which is why construction alone
            // creates no mesh.
            if (m_displayWorld == null)
                return;
            if (m_mesh != null)
            {
                // rebuild
                m_displayWorld.RemoveDisplayObject(m_mesh);
                m_mesh.Dispose();
            }
            m_mesh = new hkgDisplayObjectCLR();
            m_mesh.setStatusFlags(hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_UNLIT |
                                   hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_AFFECTED_BY_WORLD_LIGHTS);


            

            float cellSize = (m_gridSize.X) / m_numCells;

            m_minorLineThickness = cellSize * 0.01f;
            m_majorLineThickness = cellSize * 0.025f;

            // a and b are the plane axes and c is the normal, chosen per orientation.
            int a = 0;
            int b = 1;
            int c = 0;

            switch (m_orientation)
            {
                case GridOrientation.XY:
                    a = 0; b = 1; c = 2;
                    break;

                case GridOrientation.XZ:
                    a = 0; b = 2; c = 1;
                    break;

                case GridOrientation.YZ:
                    a = 1; b = 2; c = 0;
                    break;
            }

            hkgVector3CLR minimum = new hkgVector3CLR();
            minimum.setMult(m_gridSize, -0.5f);
            // The plane sits half a major thickness below zero along the normal, centered on the
            // origin in the plane.
            minimum[c] = -m_majorLineThickness/2;

            hkgVector3CLR vertex1 = new hkgVector3CLR();
            vertex1[b] = m_gridSize[b];
            hkgVector3CLR vertex2 = new hkgVector3CLR();
            vertex2[a] = m_gridSize[a];

            hkgVector3CLR cross = new hkgVector3CLR();
            cross.setCross(vertex1, vertex2);
            hkgVector3CLR worldUp = new hkgVector3CLR();
            worldUp[c] = 1;

            // The edges are ordered so that the second argument crossed with the third always
            // points along the negative normal axis. This gives every orientation the same
            // winding.
            hkgGeometryCLR geom = hkgDisplayObjectBuilderCLR.buildPlane(m_displayWorld.Context, minimum,
                                                      worldUp.dot(cross) < 0 ? vertex1 : vertex2,
                                                      worldUp.dot(cross) < 0 ? vertex2 : vertex1,
                                                      m_planeColor);
            m_mesh.addGeometry(geom);
            geom.Dispose();

            hkgVector3CLR min1 = new hkgVector3CLR();
            min1.setZero();
            // min1 starts at (+half, -half) in the plane. Its boxes extend the full width along -a
            // and step by one cell along +b.
            min1[a] = m_gridSize[a] * 0.5f;
            min1[b] = m_gridSize[b] * -0.5f;

            hkgVector3CLR min3 = new hkgVector3CLR();
            min3.setZero();
            // min3 starts at (+half, +half). Its boxes extend the full height along -b and step by
            // one cell along -a.
            min3[a] = m_gridSize[a] * 0.5f;
            min3[b] = m_gridSize[b] * 0.5f;

            // The inclusive bound yields numCells + 1 lines per direction. With 10 cells that is
            // 22 boxes plus the plane.
            for (int i = 0; i <= m_numCells; i++)
            {
                bool major = i % m_majorGridLineInterval == 0;

                hkgVector3CLR size1 = new hkgVector3CLR();
                size1[b] = major ? m_majorLineThickness : m_minorLineThickness;
                hkgVector3CLR size2 = new hkgVector3CLR();
                size2[c] = major ? m_majorLineThickness : m_minorLineThickness;
                hkgVector3CLR size3 = new hkgVector3CLR();
                size3[a] = -m_gridSize[a];
                geom = hkgDisplayObjectBuilderCLR.buildBox(m_displayWorld.Context, min1, size3, size2,
                                                        size1, major ? m_majorGridLineColor : m_minorGridLineColor);
                m_mesh.addGeometry(geom);
                geom.Dispose();

                size1 = new hkgVector3CLR();
                size2 = new hkgVector3CLR();
                size1[a] = major ? m_majorLineThickness : m_minorLineThickness;
                size2[c] = major ? m_majorLineThickness : m_minorLineThickness;
                size3 = new hkgVector3CLR();
                size3[b] = -m_gridSize[b];
                geom = hkgDisplayObjectBuilderCLR.buildBox(m_displayWorld.Context, min3, size3, size2, size1,
                                                       major ? m_majorGridLineColor : m_minorGridLineColor);
                m_mesh.addGeometry(geom);
                geom.Dispose();

                // Each pass steps the line origins by one cell.
                min1[b] += m_gridSize[b] / m_numCells;

                min3[a] -= m_gridSize[a] / m_numCells;
            }

            // Added through AddDisplayObject, so the shadow size filter applies to the whole grid
            // mesh.
            m_displayWorld.AddDisplayObject(m_mesh);
        }

        public override void OnAddedToDisplayWorld(hkDisplayWorld world)
        {
            base.OnAddedToDisplayWorld(world);
            // The base handling runs first, because Rebuild does nothing while m_displayWorld is
            // null.
            Rebuild();
        }
        public override void OnRemovedFromDisplayWorld(hkDisplayWorld world)
        {
            if (m_mesh != null)
            {
                m_displayWorld.RemoveDisplayObject(m_mesh);
                m_mesh.Dispose();
                // Nulling the mesh makes later SetColors skip rebuilding and makes Center do
                // nothing.
                m_mesh = null;
            }
            base.OnRemovedFromDisplayWorld(world);
        }
    }
}
