/*
 * Draws simple primitives through a Havok Graphics display context: screen-space lines, triangles,
 * rectangles and text, whose pixel positions ConvertScreenToWorldCoords turns into world points;
 * world-space lines, thick lines, AABB corner ticks, axis frames and bones; and retained display
 * objects for bones, spheres and boxes. The immediate helpers only feed color, normal and position
 * per vertex. Apart from RenderFilledBox2d, which opens its own groups, they rely on a group the
 * caller has begun. Text drawing is bracketed by StartOrthoDraw and EndOrthoDraw, which swap in
 * the window's orthographic viewport and then restore the old one. The display-object builders
 * lock the context while they build geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Havok.Graphics;
using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Holds only static helpers and one nested struct, so no state is shared between calls except
    /// what lives in the display context.
    /// </summary>
    public class hkRenderPrimitiveUtils
    {
        /// <summary>
        /// Turns two pixel positions into world points on the current viewport and emits them as
        /// one segment. No group is opened here, so the two vertices join whatever immediate group
        /// the caller has begun, such as the LINE_LIST that RenderFilledBox2d opens. Without a
        /// viewport or camera, both ends come back as freshly constructed vectors.
        /// </summary>
        public static void RenderLine2d( hkgDisplayContextCLR context, Point startScreenCoords, Point endScreenCoords, Color c )
        {
            hkgVector4CLR lineColor = new hkgVector4CLR();
            // The System.Drawing color is converted once and reused for both vertices.
            lineColor.fromColor( c );

            // The viewport handle is disposed when this block ends. ConvertScreenToWorldCoords
            // only borrows it and disposes just the camera it fetches.
            using ( hkgViewportCLR viewport3d = context.getCurrentViewport() )
            {
                hkgVector3CLR p0s = ConvertScreenToWorldCoords( context, viewport3d, startScreenCoords );
                hkgVector3CLR p1s = ConvertScreenToWorldCoords( context, viewport3d, endScreenCoords );

                RenderLine( context, p0s, p1s, lineColor );
            }
        }

        /// <summary>
        /// Follows the same path as RenderLine2d but with three points, so it emits three vertices
        /// and needs a triangle group open in the caller.
        /// </summary>
        public static void RenderTriangle2d( hkgDisplayContextCLR context, Point p0ss, Point p1ss, Point p2ss, Color c )
        {
            hkgVector4CLR fillColor = new hkgVector4CLR();
            fillColor.fromColor( c );

            using ( hkgViewportCLR viewport3d = context.getCurrentViewport() )
            {
                hkgVector3CLR p0s = ConvertScreenToWorldCoords( context, viewport3d, p0ss );
                hkgVector3CLR p1s = ConvertScreenToWorldCoords( context, viewport3d, p1ss );
                hkgVector3CLR p2s = ConvertScreenToWorldCoords( context, viewport3d, p2ss );

                RenderTriangle( context, p0s, p1s, p2s, fillColor );
            }
        }

        /// <summary>
        /// Draws the outline as four separate segments, which makes eight vertices for a line-list
        /// group. Rectangle.Bottom is Top+Height and Right is Left+Width. For example,
        /// Rectangle(10,20,30,40) gives bl (10,60), tl (10,20), tr (40,20) and br (40,60).
        /// </summary>
        public static void RenderBox2d( hkgDisplayContextCLR context, Rectangle r, Color c )
        {
            hkgVector4CLR lineColor = new hkgVector4CLR();
            lineColor.fromColor( c );

            using ( hkgViewportCLR viewport3d = context.getCurrentViewport() )
            {
                hkgVector3CLR bl = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Left, r.Bottom ) );
                hkgVector3CLR tl = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Left, r.Top ) );
                hkgVector3CLR tr = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Right, r.Top ) );
                hkgVector3CLR br = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Right, r.Bottom ) );

                // The edges run bl→tl→tr→br→bl, so each corner is shared by two consecutive
                // segments and the last one closes the loop.
                RenderLine( context, bl, tl, lineColor );
                RenderLine( context, tl, tr, lineColor );
                RenderLine( context, tr, br, lineColor );
                RenderLine( context, br, bl, lineColor );
            }
        }

        /// <summary>
        /// Fills the rectangle with two alpha-blended triangles and then draws its outline on top.
        /// Unlike the other 2D helpers, it opens and closes its own groups and saves and restores
        /// render state around them.
        /// </summary>
        public static void RenderFilledBox2d( hkgDisplayContextCLR context, Rectangle r, Color outline, Color fill )
        {
            // Only Color.Empty itself skips the fill. A fully transparent color built with
            // Color.FromArgb does not compare equal to Color.Empty, so it still goes through the
            // blended path.
            if ( fill == Color.Empty )
            {
                RenderBox2d( context, r, outline );
                return;
            }

            hkgVector4CLR lineColor = new hkgVector4CLR();
            hkgVector4CLR fillColor = new hkgVector4CLR();

            lineColor.fromColor( outline );
            fillColor.fromColor( fill );

            using ( hkgViewportCLR viewport3d = context.getCurrentViewport() )
            {
                // PushState here pairs with PopState at the end of the block. The lighting,
                // culling, depth and blend changes below are undone there, so the two calls must
                // stay matched.
                hkDisplayContextUtil.PushState( context );
                // With lighting off the box keeps its flat color. With culling off the triangle
                // winding does not matter. With depth reads off the box is drawn regardless of
                // what the scene has already written to depth.
                context.setLightingState( false );
                context.setCullFaceState( false );
                context.setDepthReadState( false );

                hkgVector3CLR bl = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Left, r.Bottom ) );
                hkgVector3CLR tl = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Left, r.Top ) );
                hkgVector3CLR tr = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Right, r.Top ) );
                hkgVector3CLR br = ConvertScreenToWorldCoords( context, viewport3d, new Point( r.Right, r.Bottom ) );

                // triangles
                context.setBlendState( true );
                // Source-alpha blending lets the fill's alpha, such as 70 from
                // RenderSelectionBox2d, show the scene behind it.
                context.setBlendMode( hkgDisplayContextCLR.BlendMode.BLEND_SRC_ALPHA );
                context.beginGroup( hkgDisplayContextCLR.ImmGroup.TRIANGLE_LIST );
                // The two triangles share the bl–tr diagonal and together cover the whole
                // rectangle.
                RenderTriangle( context, bl, tl, tr, fillColor );
                RenderTriangle( context, tr, br, bl, fillColor );
                context.endGroup( false );

                // lines
                context.setBlendState( false );
                // Blending is turned off for the outline. The outline is drawn after the fill so
                // it sits on top of it.
                context.beginGroup( hkgDisplayContextCLR.ImmGroup.LINE_LIST );
                RenderLine( context, bl, tl, lineColor );
                RenderLine( context, tl, tr, lineColor );
                RenderLine( context, tr, br, lineColor );
                RenderLine( context, br, bl, lineColor );
                context.endGroup( false );

                hkDisplayContextUtil.PopState( context );
            }
        }

        /// <summary>
        /// Uses a SteelBlue fill at alpha 70 of 255, about 27% opacity, with an opaque SkyBlue
        /// outline.
        /// </summary>
        public static void RenderSelectionBox2d( hkgDisplayContextCLR context, Rectangle r )
        {
            Color fill = Color.FromArgb( 70, Color.SteelBlue );
            RenderFilledBox2d( context, r, Color.SkyBlue, fill );
        }

        /// <summary>
        /// Converts the pixel position to a world point and hands it to RenderString, which
        /// projects it back into the window's orthographic viewport to place the text.
        /// </summary>
        public static void RenderString2d( hkgDisplayContextCLR context, hkgFontCLR font, Point pScreenCoords, Color c, String text )
        {
            hkgVector4CLR color = new hkgVector4CLR();
            color.fromColor( c );

            // The viewport is released before RenderString runs, because StartOrthoDraw fetches
            // the current viewport again for itself.
            hkgVector3CLR posWorldSpace = new hkgVector3CLR();
            using ( hkgViewportCLR viewport3d = context.getCurrentViewport() )
            {
                posWorldSpace = ConvertScreenToWorldCoords( context, viewport3d, pScreenCoords );
            }

            RenderString( context, font, posWorldSpace, color, text );
        }

        /// <summary>
        /// Unprojects the pixel at the near depth (0) and the far depth (1) and returns a point
        /// between the two. If the viewport or its camera is null, it returns a freshly constructed
        /// vector instead.
        /// </summary>
        public static hkgVector3CLR ConvertScreenToWorldCoords( hkgDisplayContextCLR context, hkgViewportCLR viewport3d, Point pScreenCoords )
        {
            if ( viewport3d != null )
            {
                using ( hkgCameraCLR camera = viewport3d.getCamera() )
                {
                    if ( camera != null )
                    {
                        hkgVector3CLR p0 = new hkgVector3CLR();
                        hkgVector3CLR p1 = new hkgVector3CLR();
                        // Screen Y grows downward but unProject is given a bottom-up Y. With a
                        // viewport height of 600, pixel y 100 is passed as 500.
                        camera.unProject( pScreenCoords.X, viewport3d.getHeight() - pScreenCoords.Y, 0.0f, viewport3d.getWidth(), viewport3d.getHeight(), ref p0 );
                        camera.unProject( pScreenCoords.X, viewport3d.getHeight() - pScreenCoords.Y, 1.0f, viewport3d.getWidth(), viewport3d.getHeight(), ref p1 );

                        hkgVector3CLR midPoint = new hkgVector3CLR();
                        // The weight 0.25 places the point a quarter of the way from the near
                        // point toward the far point. For example, near (0,0,0) and far (0,0,-100)
                        // give (0,0,-25).
                        midPoint.setInterpolate( p0, p1, 0.25f );
                        return midPoint;
                    }
                }
            }

            return new hkgVector3CLR();
        }

        /// <summary>
        /// Emits the two vertices of a thin line into the caller's open line group. The color is
        /// set before each position so every vertex carries it.
        /// </summary>
        public static void RenderLine( hkgDisplayContextCLR context, hkgVector3CLR start, hkgVector3CLR end, hkgVector4CLR color )
        {
            context.setCurrentColor4( color );
            context.setCurrentPosition( start );
            context.setCurrentColor4( color );
            context.setCurrentPosition( end );
        }

        /// <summary>
        /// Builds a camera-facing quad of the given world-space width and emits it as two
        /// triangles, which is six vertices for a triangle group. A thickness of zero or less falls
        /// back to the two-vertex thin line.
        /// </summary>
        public static void RenderLine( hkgDisplayContextCLR context, hkgVector3CLR startWorldSpace, hkgVector3CLR endWorldSpace, hkgVector4CLR color, float thickness )
        {
            if ( (thickness <= 0.0f) )
            {
                RenderLine( context, startWorldSpace, endWorldSpace, color );
                return;
            }

            hkgVector3CLR cameraDirWorldSpace = new hkgVector3CLR();
            using ( hkgViewportCLR viewport3d = context.getCurrentViewport() )
            {
                using ( hkgCameraCLR camera = viewport3d.getCamera() )
                {
                    camera.getDir( ref cameraDirWorldSpace );
                }
            }
            hkgVector3CLR lineDirWorldSpace = new hkgVector3CLR();
            // The direction's sign does not matter, because the offset is applied on both sides of
            // the line.
            lineDirWorldSpace.setSub( startWorldSpace, endWorldSpace );
            hkgVector3CLR d = new hkgVector3CLR();
            // The cross product of the line and view directions is perpendicular to both, so the
            // quad's width lies across the screen.
            d.setCross( lineDirWorldSpace, cameraDirWorldSpace );
            d.normalize();
            // After normalizing, d is half the thickness long. With thickness 2, each side sits 1
            // unit from the line, so the quad is 2 units wide.
            d.setMult( d, thickness * 0.5f );
            hkgVector3CLR p0 = new hkgVector3CLR();
            p0.setSub( startWorldSpace, d );
            hkgVector3CLR p1 = new hkgVector3CLR();
            p1.setAdd( startWorldSpace, d );
            hkgVector3CLR p2 = new hkgVector3CLR();
            p2.setAdd( endWorldSpace, d );
            hkgVector3CLR p3 = new hkgVector3CLR();
            p3.setSub( endWorldSpace, d );

            // p0/p1 straddle the start point and p2/p3 straddle the end point. The triangles
            // p0,p1,p2 and p2,p3,p0 split the quad along the p0–p2 diagonal.
            RenderTriangle( context, p0, p1, p2, color );
            RenderTriangle( context, p2, p3, p0, color );
        }

        /// <summary>
        /// Marks the box with three short ticks at each of its eight corners instead of drawing
        /// full edges. The result is 24 thin lines, or 48 vertices, for the caller's line group.
        /// </summary>
        public static void RenderAabb( hkgDisplayContextCLR context, hkgVector3CLR min, hkgVector3CLR max, hkgVector4CLR color, float border )
        {
            hkgVector3CLR[] corners = new hkgVector3CLR[8];
            corners[0] = new hkgVector3CLR();
            // Corners 0 and 4 are min and max. Corners 1, 2 and 3 are min with x, y or z taken
            // from max. Corners 5, 6 and 7 are max with x, y or z taken from min.
            corners[0] = min;
            corners[1] = new hkgVector3CLR();
            corners[1] = min;
            corners[1][0] = max[0];
            corners[2] = new hkgVector3CLR();
            corners[2] = min;
            corners[2][1] = max[1];
            corners[3] = new hkgVector3CLR();
            corners[3] = min;
            corners[3][2] = max[2];
            corners[4] = new hkgVector3CLR();
            corners[4] = max;
            corners[5] = new hkgVector3CLR();
            corners[5] = max;
            corners[5][0] = min[0];
            corners[6] = new hkgVector3CLR();
            corners[6] = max;
            corners[6][1] = min[1];
            corners[7] = new hkgVector3CLR();
            corners[7] = max;
            corners[7][2] = min[2];

            // use the AABB diagonal to define the tick size
            hkgVector3CLR diag = new hkgVector3CLR();
            // The tick length is a tenth of the diagonal. For a box from (0,0,0) to (3,4,12), the
            // diagonal is 13 long, so each tick is 1.3.
            diag.setSub( max, min );
            float tickSize = diag.len() * 0.1f;
            hkgVector3CLR xdir = new hkgVector3CLR();
            hkgVector3CLR ydir = new hkgVector3CLR();
            hkgVector3CLR zdir = new hkgVector3CLR();
            xdir.set( tickSize, 0, 0 );
            ydir.set( 0, tickSize, 0 );
            zdir.set( 0, 0, tickSize );

            // Render corner ticks
            xdir.add( corners[0] );
            // Each axis vector becomes an absolute tick end point by adding the corner to it. It
            // is then reset with new signs before the next corner.
            ydir.add( corners[0] );
            zdir.add( corners[0] );
            RenderLine( context, corners[0], xdir, color );
            RenderLine( context, corners[0], ydir, color );
            RenderLine( context, corners[0], zdir, color );

            // Each tick points + along axes where the corner holds the min value and − where it
            // holds the max value, so ticks run inward along the box's edges. Corner 1 has max x,
            // so its x tick is −tickSize.
            xdir.set( -tickSize, 0, 0 );
            ydir.set( 0, tickSize, 0 );
            zdir.set( 0, 0, tickSize );
            xdir.add( corners[1] );
            ydir.add( corners[1] );
            zdir.add( corners[1] );
            RenderLine( context, corners[1], xdir, color );
            RenderLine( context, corners[1], ydir, color );
            RenderLine( context, corners[1], zdir, color );

            xdir.set( tickSize, 0, 0 );
            ydir.set( 0, -tickSize, 0 );
            zdir.set( 0, 0, tickSize );
            xdir.add( corners[2] );
            ydir.add( corners[2] );
            zdir.add( corners[2] );
            RenderLine( context, corners[2], xdir, color );
            RenderLine( context, corners[2], ydir, color );
            RenderLine( context, corners[2], zdir, color );

            xdir.set( tickSize, 0, 0 );
            ydir.set( 0, tickSize, 0 );
            zdir.set( 0, 0, -tickSize );
            xdir.add( corners[3] );
            ydir.add( corners[3] );
            zdir.add( corners[3] );
            RenderLine( context, corners[3], xdir, color );
            RenderLine( context, corners[3], ydir, color );
            RenderLine( context, corners[3], zdir, color );

            xdir.set( -tickSize, 0, 0 );
            ydir.set( 0, -tickSize, 0 );
            zdir.set( 0, 0, -tickSize );
            xdir.add( corners[4] );
            ydir.add( corners[4] );
            zdir.add( corners[4] );
            RenderLine( context, corners[4], xdir, color );
            RenderLine( context, corners[4], ydir, color );
            RenderLine( context, corners[4], zdir, color );

            xdir.set( tickSize, 0, 0 );
            ydir.set( 0, -tickSize, 0 );
            zdir.set( 0, 0, -tickSize );
            xdir.add( corners[5] );
            ydir.add( corners[5] );
            zdir.add( corners[5] );
            RenderLine( context, corners[5], xdir, color );
            RenderLine( context, corners[5], ydir, color );
            RenderLine( context, corners[5], zdir, color );

            xdir.set( -tickSize, 0, 0 );
            ydir.set( 0, tickSize, 0 );
            zdir.set( 0, 0, -tickSize );
            xdir.add( corners[6] );
            ydir.add( corners[6] );
            zdir.add( corners[6] );
            RenderLine( context, corners[6], xdir, color );
            RenderLine( context, corners[6], ydir, color );
            RenderLine( context, corners[6], zdir, color );

            xdir.set( -tickSize, 0, 0 );
            ydir.set( 0, -tickSize, 0 );
            zdir.set( 0, 0, tickSize );
            xdir.add( corners[7] );
            ydir.add( corners[7] );
            zdir.add( corners[7] );
            RenderLine( context, corners[7], xdir, color );
            RenderLine( context, corners[7], ydir, color );
            RenderLine( context, corners[7], zdir, color );
        }

        /// <summary>
        /// Emits one triangle's three vertices into the caller's triangle group, with the color set
        /// before each position.
        /// </summary>
        public static void RenderTriangle( hkgDisplayContextCLR context, hkgVector3CLR a, hkgVector3CLR b, hkgVector3CLR c, hkgVector4CLR color )
        {
            context.setCurrentColor4( color );

            context.setCurrentPosition( a );
            context.setCurrentColor4( color );
            context.setCurrentPosition( b );
            context.setCurrentColor4( color );
            context.setCurrentPosition( c );
        }

        /// <summary>
        /// Draws the frame's x, y and z axes as red, green and blue lines from its origin. This
        /// makes six vertices for a line group.
        /// </summary>
        public static void RenderFrame( hkgDisplayContextCLR context, hkgMatrix4CLR frame, float size )
        {
            // frame origin
            hkgVector3CLR o = new hkgVector3CLR();
            hkgVector3CLR x = new hkgVector3CLR();
            hkgVector3CLR y = new hkgVector3CLR();
            hkgVector3CLR z = new hkgVector3CLR();

            o.set( 0.0f, 0.0f, 0.0f );
            x.set( size, 0.0f, 0.0f );
            y.set( 0.0f, size, 0.0f );
            z.set( 0.0f, 0.0f, size );
            // The origin and the three axis tips are built in the frame's local space and then
            // carried into world space by the matrix. Any scale in frame stretches the drawn axes
            // too.
            o.transform( frame );
            x.transform( frame );
            y.transform( frame );
            z.transform( frame );

            hkgVector4CLR xColor = new hkgVector4CLR();
            hkgVector4CLR yColor = new hkgVector4CLR();
            hkgVector4CLR zColor = new hkgVector4CLR();
            // The colors are opaque pure red, green and blue, with alpha 1.
            xColor.set( 1.0f, 0.0f, 0.0f, 1.0f );
            yColor.set( 0.0f, 1.0f, 0.0f, 1.0f );
            zColor.set( 0.0f, 0.0f, 1.0f, 1.0f );

            RenderLine( context, o, x, xColor );
            RenderLine( context, o, y, yColor );
            RenderLine( context, o, z, zColor );
        }

        /// <summary>
        /// Render a bone from a to b
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="a">The start position of the bone.</param>
        /// <param name="b">The end position of the bone.</param>
        /// <param name="color">The color of the bone to render.</param>
        public static void RenderBone( hkgDisplayContextCLR context, hkgVector3CLR a, hkgVector3CLR b, hkgVector4CLR color )
        {
            //...make the bone points in local space...(reletive to start point "a")
            hkgVector3CLR[] boneVertices = new hkgVector3CLR[6];  // start, end, and 4 side points of the bone

            //build a vector from a to b to find the crossVectors
            hkgVector3CLR vecBFromA = new hkgVector3CLR();
            // This vector from a to b sets both the bone's length and the axis the side points are
            // spread around.
            vecBFromA.setSub(b, a);

            //Find a coordinate system on the plane perpendicular to vecBFromA
            hkgVector3CLR binormal = new hkgVector3CLR();
            hkgVector3CLR tangent = new hkgVector3CLR();
            // The binormal and tangent span the plane perpendicular to the bone and give the two
            // directions for the four side points.
            hkgVector3CLR.computePerpendicularVectors(vecBFromA, ref binormal, ref tangent);
            
            //Extend the binormal and tangent by percentOfLength
            float percentOfLength = vecBFromA.len() * 0.1f;
            // After this line, vecBFromA holds 20% of the bone vector. The binormal and tangent
            // are scaled by a tenth of the bone length.
            vecBFromA.mult( 0.2f );
            binormal.mult( percentOfLength );
            tangent.mult( percentOfLength );

            hkgVector3CLR vecE = new hkgVector3CLR();
            // vecE lies 80% of the way from a to b. For a=(0,0,0) and b=(0,10,0), vecE is (0,8,0),
            // and with unit perpendiculars the side points sit 1 unit from it.
            vecE.setSub(b, vecBFromA);

            boneVertices[0] = a;                  //start point
            boneVertices[1] = b;                  //end point
            boneVertices[2].setAdd( vecE, binormal );  //point B1
            boneVertices[3].setSub( vecE, binormal );  //point B2
            boneVertices[4].setAdd( vecE, tangent );   //point C1
            boneVertices[5].setSub( vecE, tangent );   //point C2

            //Make the triangles
            int[] triangleIndices = {     0,2,5,    5,3,0,
                                          0,4,2,    3,4,0,
                                          5,1,3,    2,1,5,
                                          4,1,2,    4,3,1 };

            // The 24 indices form 8 triangles: four fan around the start point 0 and four around
            // the end point 1, sharing the ring of points 2 to 5.
            int numTriangles = triangleIndices.Length / 3;

            // some temps for when we're traversing the triangle list and need to compute normals
            hkgVector3CLR d1d0 = new hkgVector3CLR();
            hkgVector3CLR d2d0 = new hkgVector3CLR();
            hkgVector3CLR dN = new hkgVector3CLR();

            // The loop emits 24 vertices, so the caller must have a triangle group open. The
            // normal is computed once at the first vertex of each triangle and stays current for
            // its other two.
            for( int i=0; i < numTriangles*3; i++)
            {
                if((i%3)==0) //if i is a multiple of 3, compute normal from the next three verts
                {
                    d1d0.setSub( boneVertices[triangleIndices[i+1]], boneVertices[triangleIndices[i]] );
                    d2d0.setSub( boneVertices[triangleIndices[i+2]], boneVertices[triangleIndices[i]] );
                    dN.setCross(d1d0, d2d0);			//per-triangle normal, leverage CCW winding
                    dN.normalize();
                    context.setCurrentNormal(dN);
                }

                //Display the current vert
                context.setCurrentColor4(color);
                context.setCurrentPosition( boneVertices[triangleIndices[i]] );
            }
        }

        /// <summary>
        /// Draws several labels in one ortho session. positions, colors and texts are indexed
        /// together, so colors and texts need at least positions.Count entries.
        /// </summary>
        public static void RenderStrings( hkgDisplayContextCLR context, hkgFontCLR font, List<hkgVector3CLR> positions, List<hkgVector4CLR> colors, List<string> texts )
        {
            // The lock is held across the whole viewport switch and all font draws. It is released
            // only after EndOrthoDraw has restored state.
            context.lockContext();

            OrthoDrawSession info = StartOrthoDraw(context);

            font.setDrawState( context );
            using ( hkgCameraCLR camera = info.m_viewport.getCamera() )
            {
                for ( int i = 0; i < positions.Count; i++ )
                {
                    hkgVector3CLR textPos = new hkgVector3CLR();
                    // Each point is projected with the 3D viewport's camera but the ortho
                    // viewport's size, which gives pixel coordinates in the orthographic window
                    // view.
                    camera.project( positions[i].X, positions[i].Y, positions[i].Z, info.m_orthoViewport.getWidth(), info.m_orthoViewport.getHeight(), ref textPos );
                    // Labels whose projected depth is greater than 1 are skipped rather than drawn
                    // at a meaningless position.
                    if ( textPos.Z <= 1.0f )
                    {
                        font.render( context, texts[i], textPos.X, textPos.Y, colors[i] );
                    }
                }
            }

            EndOrthoDraw(context, info);
            context.unlockContext();
        }

        /// <summary>
        /// This is the single-label form of RenderStrings, with the same lock, ortho session,
        /// projection and depth test.
        /// </summary>
        public static void RenderString( hkgDisplayContextCLR context, hkgFontCLR font, hkgVector3CLR position, hkgVector4CLR color, string text )
        {
            context.lockContext();

            OrthoDrawSession info = StartOrthoDraw( context );

            font.setDrawState( context );
            using ( hkgCameraCLR camera = info.m_viewport.getCamera() )
            {
                hkgVector3CLR textPos = new hkgVector3CLR();
                camera.project( position.X, position.Y, position.Z, info.m_orthoViewport.getWidth(), info.m_orthoViewport.getHeight(), ref textPos );
                if ( textPos.Z <= 1.0f )
                {
                    font.render( context, text, textPos.X, textPos.Y, color );
                }
            }

            EndOrthoDraw( context, info );
            context.unlockContext();
        }

        /// <summary>
        /// Builds a small double-pyramid marker centred on the child bone's position, expressed in
        /// the parent's space. The geometry is written as 24 unindexed position-and-normal
        /// vertices, and the object is placed with parentWorldTransform.
        /// </summary>
        public static hkgDisplayObjectCLR CreateLeafBoneDisplayObject( hkgDisplayContextCLR context, hkgMatrix4CLR parentWorldTransform, hkgMatrix4CLR worldTransform )
        {
            //
            // determine the bone transforms
            //
            hkgVector3CLR boneBegin = new hkgVector3CLR();
            boneBegin.X = boneBegin.Y = boneBegin.Z = 0.0f;

            hkgMatrix4CLR bindWorldInv = new hkgMatrix4CLR();
            // Combining the inverted parent transform with the child's world transform gives a
            // matrix whose translation is read below as the bone end in the parent's frame.
            bindWorldInv.setInvert( parentWorldTransform, 0.0f );
            bindWorldInv.setMult( bindWorldInv, worldTransform );

            // indices into the reference point array.  this is a 3d shape constructed from 6 points.
            int[] refIndices = { 0, 2, 4, 0, 4, 5, 0, 5, 3, 0, 3, 2, 1, 2, 3, 1, 4, 2, 1, 5, 4, 1, 3, 5 };
            // Each triangle corner gets its own vertex, so the vertex count equals the index count
            // of 24, and the normals stay flat per face.
            int numIndices = refIndices.Length;
            hkgVector3CLR[] refPoints = new hkgVector3CLR[6];

            // Everything from creating geometry to the final dispose calls runs under this lock.
            // The unlock comes just before the return.
            context.lockContext(); // lock 

            // make the render object
            hkgDisplayObjectCLR displayObject = new hkgDisplayObjectCLR();

            // make a new geometry for the bone box
            hkgGeometryCLR geom = new hkgGeometryCLR();
            // The geometry gets one material face set holding one face set. Indices 0 are the only
            // ones fetched.
            geom.makeSingleFaceSet( context );

            hkgMaterialFaceSetCLR materialFaceSet = geom.getMaterialFaceSet( 0 );
            hkgFaceSetCLR faceSet = materialFaceSet.getFaceSet( 0 );

            //set material and initialize 
            hkgMaterialCLR material = new hkgMaterialCLR();
            // The local material handle is disposed right after being attached, and it is not used
            // again in this method.
            materialFaceSet.setMaterial( material );
            material.Dispose();
            
            // do bone decoration
            hkgVector3CLR dir = new hkgVector3CLR();
            refPoints[0] = boneBegin; // this is the reference point for all of this
            // refPoints[0] is the parent origin, and refPoints[1] is the child's position relative
            // to it.
            refPoints[1] = bindWorldInv.getTranslation();
            dir.setSub( refPoints[1], refPoints[0] );
            float l = dir.len();    // initialize bone length

            // percent of length in width, then length in width
            dir.mult(0.2f);      // similar to hkbLeafBone shape.
            // This value of w is overwritten at the next step. The leaf width ends up as the
            // length of dir, which is 5% of the bone.
            float w = l*0.1f; // hardcode percentage to .1.

            dir.mult(0.25f);
            w = dir.len();

            // start generating the orthonormal basis
            int minorAxis = (dir.getMajorAxis()+1)%3;
            hkgVector3CLR up = new hkgVector3CLR();
            up.setZero();
            up[minorAxis] = 1.0f;
            hkgVector3CLR out_ = new hkgVector3CLR();
            // For dir along y with up (0,0,1), out_ is (1,0,0), and recomputing up gives (0,0,1)
            // again.
            out_.setCross( dir, up );
            up.setCross( out_, dir );
            out_.normalize();
            out_.mult(w);
            up.normalize();
            up.mult(w);

            // generate the final reference points
            hkgVector3CLR center = new hkgVector3CLR();
            center.setAdd( refPoints[0], dir );
            // The four ring points are the centre ± up ± out_, forming a square of half-size w
            // around the centre.
            refPoints[2].setAdd( center, up );
            refPoints[3] = refPoints[2];
            refPoints[2].sub( out_ );
            refPoints[3].add( out_ );
            refPoints[4].setSub( center, up );
            refPoints[5] = refPoints[4];
            refPoints[4].sub( out_ );
            refPoints[5].add( out_ );
            // The tip is set to twice the center, and then every point is moved back by dir and
            // on to the bone's position. This places the ring there and the tips at -dir and
            // +dir from it, so the marker is centered on the bone's position.
            refPoints[1].set(center.X,center.Y,center.Z);
            refPoints[1].mult(2);
            // For a child at (0,20,0), dir is (0,1,0) and w is 1. The ring ends up centred on
            // (0,20,0), with tips at (0,19,0) and (0,21,0).
            for (int i=0;i<refPoints.Length;i++)
            {
                refPoints[i].sub( dir );
                refPoints[i].add( bindWorldInv.getTranslation() );
            }

            //Fill up the DisplayObject in Havok
            hkgVertexSetCLR vertexSet = faceSet.getVertexSet();
            // Room is allocated for 24 vertices with position and normal. The lock below must be
            // matched by the unlock after the primitive is added.
            vertexSet.setNumVerts( numIndices, hkgVertexSetCLR.VertexFormat.VF_P_N, hkgVertexSetCLR.BufferAccess.BA_DYNAMIC );
            vertexSet.@lock( hkgVertexSetCLR.LockType.WRITEONLY | hkgVertexSetCLR.LockType.SOFTWARE_LOCK );

            // temps for when we're traversing the triangle list and need to compute normals
            hkgVector3CLR normal = new hkgVector3CLR();
            hkgVector3CLR a, b;

            // The normal is computed at the first vertex of each triangle and written unchanged
            // for all three of its vertices.
            for ( int i = 0; i < numIndices; i++ )
            {
                if ( (i % 3) == 0 ) // if is my, make normal
                {
                    a = new hkgVector3CLR();
                    a.setSub( refPoints[refIndices[i + 1]], refPoints[refIndices[i]] );
                    b = new hkgVector3CLR();
                    b.setSub( refPoints[refIndices[i + 2]], refPoints[refIndices[i]] );
                    normal.setCross( a, b ); //per-triangle normal, leverage CCW winding
                    normal.normalize();
                }
                vertexSet.setVertexComponentData( hkgVertexSetCLR.VertexComponent.GD_POSITION, i, refPoints[refIndices[i]] );
                vertexSet.setVertexComponentData( hkgVertexSetCLR.VertexComponent.GD_NORMAL, i, normal );
            }

            // add primitive
            hkgFaceSetPrimitiveCLR ptemp = new hkgFaceSetPrimitiveCLR( hkgFaceSetPrimitiveCLR.RenderType.RT_TRIANGLE_LIST );
            // The primitive draws the vertices in order as a triangle list without an index
            // buffer, using the same count of 24.
            ptemp.setNoIndices( numIndices );
            faceSet.addPrimitive( ptemp );

            vertexSet.unlock();

            // add geometry to the display object and transform to the final position
            displayObject.addGeometry( geom );
            // The vertices are in the parent's frame, so placing the object with the parent's
            // world transform puts the marker at the child's world position.
            displayObject.setTransform( parentWorldTransform );

            // do cleanup
            geom.Dispose();
            // These dispose calls release only the local handles. displayObject is returned to the
            // caller undisposed.
            materialFaceSet.Dispose();
            faceSet.Dispose();
            vertexSet.Dispose();
            ptemp.Dispose();

            context.unlockContext();

            //... we can release the display object here as the context will still have a reference to it. however, we got a local references to all sub objects, so we are perfectly safe and have maximum speed (no additonal refcount tests).
            return displayObject;
        }


        /// <summary>
        /// Builds the same six-point double pyramid as the leaf version, but stretched from the
        /// parent origin to the child position. The ring sits at 20% of the length, and its
        /// half-size is a tenth of the bone length.
        /// </summary>
        public static hkgDisplayObjectCLR CreateBoneDisplayObject( hkgDisplayContextCLR context, hkgMatrix4CLR parentWorldTransform, hkgMatrix4CLR worldTransform )
        {
            //
            // determine the bone transforms
            //
            hkgVector3CLR boneBegin = new hkgVector3CLR();
            boneBegin.X = boneBegin.Y = boneBegin.Z = 0.0f;

            hkgMatrix4CLR bindWorldInv = new hkgMatrix4CLR();
            bindWorldInv.setInvert( parentWorldTransform, 0.0f );
            bindWorldInv.setMult( bindWorldInv, worldTransform );

            // indices into the reference point array.  this is a 3d shape constructed from 6 points.
            int[] refIndices = { 0, 2, 4, 0, 4, 5, 0, 5, 3, 0, 3, 2, 1, 2, 3, 1, 4, 2, 1, 5, 4, 1, 3, 5 };
            int numIndices = refIndices.Length;
            hkgVector3CLR[] refPoints = new hkgVector3CLR[6];

            context.lockContext(); // lock 

            // make the render object
            hkgDisplayObjectCLR displayObject = new hkgDisplayObjectCLR();

            // make a new geometry for the bone box
            hkgGeometryCLR geom = new hkgGeometryCLR();
            geom.makeSingleFaceSet( context );

            hkgMaterialFaceSetCLR materialFaceSet = geom.getMaterialFaceSet( 0 );
            hkgFaceSetCLR faceSet = materialFaceSet.getFaceSet( 0 );

            //set material and initialize 
            hkgMaterialCLR material = new hkgMaterialCLR();
            materialFaceSet.setMaterial( material );
            material.Dispose();

            // do bone decoration
            hkgVector3CLR dir = new hkgVector3CLR();
            refPoints[0] = boneBegin; // this is the reference point for all of this
            refPoints[1] = bindWorldInv.getTranslation();
            dir.setSub( refPoints[1], refPoints[0] );
            float l = dir.len();    // initialize bone length

            // percent of length in width, then length in width
            dir.mult( 0.2f );      // similar to hkbLeafBone shape.
            // In this method w stays at a tenth of the bone length. For a child at (0,10,0), the
            // ring is centred at (0,2,0) with half-size 1, and the tips are at the origin and
            // (0,10,0).
            float w = l * 0.1f; // hardcode percentage to .1.

            // start generating the orthonormal basis
            int minorAxis = (dir.getMajorAxis() + 1) % 3;
            hkgVector3CLR up = new hkgVector3CLR();
            up.setZero();
            up[minorAxis] = 1.0f;
            hkgVector3CLR out_ = new hkgVector3CLR();
            out_.setCross( dir, up );
            up.setCross( out_, dir );
            out_.normalize();
            out_.mult( w );
            up.normalize();
            up.mult( w );

            // generate the final reference points
            hkgVector3CLR center = new hkgVector3CLR();
            // refPoints[1] keeps the child position here, so one tip touches the parent origin and
            // the other touches the child.
            center.setAdd( refPoints[0], dir );
            refPoints[2].setAdd( center, up );
            refPoints[3] = refPoints[2];
            refPoints[2].sub( out_ );
            refPoints[3].add( out_ );
            refPoints[4].setSub( center, up );
            refPoints[5] = refPoints[4];
            refPoints[4].sub( out_ );
            refPoints[5].add( out_ );

            //Fill up the DisplayObject in Havok
            hkgVertexSetCLR vertexSet = faceSet.getVertexSet();
            vertexSet.setNumVerts( numIndices, hkgVertexSetCLR.VertexFormat.VF_P_N, hkgVertexSetCLR.BufferAccess.BA_DYNAMIC );
            vertexSet.@lock( hkgVertexSetCLR.LockType.WRITEONLY | hkgVertexSetCLR.LockType.SOFTWARE_LOCK );

            // temps for when we're traversing the triangle list and need to compute normals
            hkgVector3CLR normal = new hkgVector3CLR();
            hkgVector3CLR a, b;

            for ( int i = 0; i < numIndices; i++ )
            {
                if ( (i % 3) == 0 ) // if is my, make normal
                {
                    a = new hkgVector3CLR();
                    a.setSub( refPoints[refIndices[i + 1]], refPoints[refIndices[i]] );
                    b = new hkgVector3CLR();
                    b.setSub( refPoints[refIndices[i + 2]], refPoints[refIndices[i]] );
                    normal.setCross( a, b ); //per-triangle normal, leverage CCW winding
                    normal.normalize();
                }
                vertexSet.setVertexComponentData( hkgVertexSetCLR.VertexComponent.GD_POSITION, i, refPoints[refIndices[i]] );
                vertexSet.setVertexComponentData( hkgVertexSetCLR.VertexComponent.GD_NORMAL, i, normal );
            }

            // add primitive
            hkgFaceSetPrimitiveCLR ptemp = new hkgFaceSetPrimitiveCLR( hkgFaceSetPrimitiveCLR.RenderType.RT_TRIANGLE_LIST );
            ptemp.setNoIndices( numIndices );
            faceSet.addPrimitive( ptemp );

            vertexSet.unlock();

            // add geometry to the display object and transform to the final position
            displayObject.addGeometry( geom );
            // As in the leaf version, the shape is built in the parent's frame and placed with
            // parentWorldTransform.
            displayObject.setTransform( parentWorldTransform );

            // do cleanup
            geom.Dispose();
            materialFaceSet.Dispose();
            faceSet.Dispose();
            vertexSet.Dispose();
            ptemp.Dispose();

            context.unlockContext();

            //... we can release the display object here as the context will still have a reference to it. however, we got a local references to all sub objects, so we are perfectly safe and have maximum speed (no additonal refcount tests).
            return displayObject;
        }

        /// <summary>
        /// Wraps a sphere face set of the given centre and radius in a new display object. The
        /// centre is baked into the vertices, and no transform is set.
        /// </summary>
        public static hkgDisplayObjectCLR CreateSphereDisplayObject( hkgDisplayContextCLR context, hkgVector3CLR objCenter, float radius )
        {
            context.lockContext();

            hkgDisplayObjectCLR displayObject = new hkgDisplayObjectCLR();
            hkgGeometryCLR geom = new hkgGeometryCLR();
            geom.makeSingleFaceSet( context );
            hkgMaterialFaceSetCLR m = geom.getMaterialFaceSet( 0 );
            hkgFaceSetCLR faceSet = m.getFaceSet( 0 );

            hkgMaterialCLR material = new hkgMaterialCLR();
            m.setMaterial( material );
            material.Dispose();

            faceSet.makeSphere( objCenter, radius, 8, 8, 0, false, false );
            displayObject.addGeometry( geom );

            // Only the local handles are disposed. The sphere geometry is still reached through
            // the returned object.
            geom.Dispose();
            faceSet.Dispose();
            m.Dispose();

            context.unlockContext();

            return displayObject;
        }

        /// <summary>
        /// Builds an axis-aligned cube of side extent centred on objCenter. Its position is baked
        /// into the geometry rather than set as a transform.
        /// </summary>
        public static hkgDisplayObjectCLR CreateBoxDisplayObject( hkgDisplayContextCLR context, hkgVector3CLR objCenter, float extent  )
        {
            context.lockContext();

            hkgDisplayObjectCLR displayObject = new hkgDisplayObjectCLR();
            hkgGeometryCLR geom = new hkgGeometryCLR();
            geom.makeSingleFaceSet( context );
            hkgMaterialFaceSetCLR m = geom.getMaterialFaceSet( 0 );
            hkgFaceSetCLR faceSet = m.getFaceSet( 0 );

            hkgMaterialCLR material = new hkgMaterialCLR();
            m.setMaterial( material );
            material.Dispose();

            hkgVector3CLR halfExtent = new hkgVector3CLR(); // half the extent
            halfExtent.set( extent * 0.5f, extent * 0.5f, extent * 0.5f );
            hkgVector3CLR off = new hkgVector3CLR();
            // For example, a centre of (5,5,5) and extent 2 give a corner at (4,4,4), with the box
            // running 2 units along each axis from there.
            off.setSub( objCenter, halfExtent ); // offset from center to get to the back lower left corner of the box
            hkgVector3CLR dimx = new hkgVector3CLR();
            dimx.set( extent, 0.0f, 0.0f);
            hkgVector3CLR dimy = new hkgVector3CLR();
            dimy.set( 0.0f, extent, 0.0f);
            hkgVector3CLR dimz = new hkgVector3CLR();
            dimz.set( 0.0f, 0.0f, extent);

            faceSet.makeBox( off, dimx, dimy, dimz, 1, 1, 1, 0,  false, false );
            displayObject.addGeometry( geom );

            geom.Dispose();
            faceSet.Dispose();
            m.Dispose();

            context.unlockContext();

            return displayObject;
        }


        /// <summary>
        /// Records the 3D viewport that was current and the window's ortho viewport, so
        /// EndOrthoDraw can switch back and release both.
        /// </summary>
        protected struct OrthoDrawSession
        {
            public hkgViewportCLR m_viewport;
            public hkgViewportCLR m_orthoViewport;
        }

        /// <summary>
        /// Saves the context state and makes the owner window's orthographic viewport current. The
        /// session it returns must be passed to EndOrthoDraw so the viewport and state are
        /// restored.
        /// </summary>
        protected static OrthoDrawSession StartOrthoDraw(hkgDisplayContextCLR context)
        {
            hkDisplayContextUtil.PushState(context);

            OrthoDrawSession info = new OrthoDrawSession();
            info.m_viewport = context.getCurrentViewport();

            info.m_orthoViewport = null;
            // Only the window handle is disposed here. The ortho viewport handle is kept in the
            // session and disposed by EndOrthoDraw.
            using (hkgWindowCLR window = info.m_viewport.getOwnerWindow())
            {
                info.m_orthoViewport = window.getWindowOrthoView();
            }

            info.m_orthoViewport.setAsCurrent( context );

            return info;
        }

        /// <summary>
        /// The 3D viewport is made current again before both handles are disposed. State is popped
        /// last, matching the push in StartOrthoDraw.
        /// </summary>
        protected static void EndOrthoDraw(hkgDisplayContextCLR context, OrthoDrawSession info)
        {
            info.m_viewport.setAsCurrent(context);

            info.m_viewport.Dispose();
            info.m_orthoViewport.Dispose();

            hkDisplayContextUtil.PopState(context);
        }

    }

}
