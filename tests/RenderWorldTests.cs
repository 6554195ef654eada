/*
 * Tests the render helpers against a test viewport: display objects in an hkDisplayWorld,
 * user-drawn objects such as the grid, immediate-mode primitives (corner ticks of an AABB, 2D
 * boxes, text at a world point), bone meshes, depth-of-field inputs and the push and pop of
 * enabled render state. Each test makes its own TestViewport. The world tests also build an
 * hkDisplayWorld on that viewport's display context in the same using block, so the world is
 * disposed before the viewport. The immediate-mode tests clear v.Frame first, so the counts and
 * indices they read from it cover only the call under test.
 */
using System;
using System.Drawing;
using System.Linq;
using Havok.Graphics;
using Xunit;

namespace LanroRen.Tests
{
    public class RenderWorldTests
    {
        /// <summary>
        /// Reads the diffuse colour of the first material of the first face set of the first
        /// geometry into a new vector, which is where the world's colour and transparency setters
        /// are expected to write.
        /// </summary>
        static hkgVector4CLR Diffuse(hkgDisplayObjectCLR obj)
        {
            hkgVector4CLR color = new hkgVector4CLR();
            obj.getGeometry(0).getMaterialFaceSet(0).getMaterial().getDiffuseColor(ref color);
            return color;
        }

        [Fact]
        public void DisplayObjectsTakeColourAndTransparencyAndStayInTheWorld()
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                // A box of extent 1 at the origin; both setters below act on this object, and the
                // checks read the result back from its material.
                hkgDisplayObjectCLR box = hkRenderPrimitiveUtils.CreateBoxDisplayObject(v.DisplayContext, RenderTest.V(0, 0, 0), 1);
                world.AddDisplayObject(box);
                // Color.Red is 255,0,0, which reads back as 1,0,0 in X, Y and Z; the transparency
                // 0.5 is expected in W.
                world.SetDisplayObjectColor(box, Color.Red);
                world.SetDisplayObjectTransparency(box, 0.5f);

                // Diffuse is called once per component, and each call fills a newly made vector,
                // so no reading can see a value left by another.
                Assert.Equal(new[] { 1f, 0f, 0f, 0.5f }, new[] { Diffuse(box).X, Diffuse(box).Y, Diffuse(box).Z, Diffuse(box).W });
                Assert.True(world.IsInWorld(box));
                // After one add the world holds exactly one object; removing it must also make
                // IsInWorld false.
                Assert.Equal(1, world.GetNumDisplayObjects());
                world.RemoveDisplayObject(box);
                Assert.False(world.IsInWorld(box));
            }
        }

        // A cube of side e has a diagonal of e sqrt 3: 0.17 and 20.8 are outside 0.25..20.
        [Theory]
        [InlineData(0.1f, false)]
        [InlineData(1f, true)]
        [InlineData(12f, false)]
        public void OnlyMidSizedObjectsCastShadows(float extent, bool casts)
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                hkgDisplayObjectCLR box = hkRenderPrimitiveUtils.CreateBoxDisplayObject(v.DisplayContext, RenderTest.V(0, 0, 0), extent);
                // Both flags are set before the add, so the assertions show that adding clears
                // only the shadow flag and leaves UNLIT alone.
                box.setStatusFlags(hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_CAST_SHADOWS | hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_UNLIT);

                world.AddDisplayObject(box);

                // With extent 1 the diagonal is about 1.73, inside the range, so the shadow flag
                // survives the add; for 0.1 and 12 it is cleared.
                Assert.Equal(casts, box.getStatusFlags().HasFlag(hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_CAST_SHADOWS));
                Assert.True(box.getStatusFlags().HasFlag(hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_UNLIT));
            }
        }

        [Fact]
        public void UserObjectsAreFoundByExactTypeAndLeaveTheWorld()
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                // The grid and a RecordingObject are both accepted as user objects; the lookup by
                // hkGrid must return the grid alone.
                hkGrid grid = new hkGrid(hkGrid.GridOrientation.XY, 1, 10, 5);
                world.AddUserRenderDisplayObject(grid);
                world.AddUserRenderDisplayObject(new RecordingObject());

                Assert.Equal(new[] { grid }, world.FindUserRenderDisplayObjects<hkGrid>());
                // Asking for the base type finds neither object, so the lookup matches the exact
                // runtime type, not any type the object can be assigned to.
                Assert.Empty(world.FindUserRenderDisplayObjects<hkUserRenderDisplayObject>());
                world.RemoveUserRenderDisplayObject(grid);
                // Removing the grid detaches it, so its DisplayWorld is null, and also removes the
                // mesh it had added, so the count drops to zero.
                Assert.Null(grid.DisplayWorld);
                Assert.Equal(0, world.GetNumDisplayObjects());
            }
        }

        [Fact]
        public void GridBuildsAPlaneAndTwentyTwoLinesAndCentresInMajorSteps()
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                hkGrid grid = new hkGrid(hkGrid.GridOrientation.XY, 1, 10, 5);
                world.AddUserRenderDisplayObject(grid);

                // The grid's mesh is the only display object in the world, so it sits at index 0.
                hkgDisplayObjectCLR mesh = world.GetDisplayObject(0);
                Assert.Equal(1, world.GetNumDisplayObjects());
                // 23 geometries are the plane plus the twenty-two lines: over -5..5 at spacing 1
                // that is eleven lines in each direction.
                Assert.Equal(23, mesh.getNumGeometry());
                // Compared with equality, so the check fails if any flag other than these two is
                // set.
                Assert.Equal(hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_UNLIT | hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_AFFECTED_BY_WORLD_LIGHTS, mesh.getStatusFlags());
                // The plane lies half a major line (0.025) under Z = 0; the last lines at +5 are a
                // major line thick.
                hkgVector3CLR min = new hkgVector3CLR(), max = new hkgVector3CLR();
                mesh.getAABB(ref min, ref max);
                RenderTest.Near(-5, -5, -0.0125f, min, 1e-5f);
                RenderTest.Near(5.025f, 5.025f, 0.025f, max, 1e-5f);

                // Steps of 10 / 10 * 5 = 5 along X and Y only: (12,3) ends at (10,0).
                grid.Center(RenderTest.V(12, 3, 7));
                // Only X and Y snap to the grid step; the requested Z of 7 is dropped and the mesh
                // stays at Z 0.
                RenderTest.Near(10, 0, 0, mesh.getTransform().getTranslation());
            }
        }

        [Fact]
        public void RenderAabbDrawsThreeInwardTicksAtEachCorner()
        {
            using (TestViewport v = new TestViewport())
            {
                v.Frame.Clear();
                hkgVector4CLR white = new hkgVector4CLR();
                white.setOne();

                // The box spans 3 by 4 in the XY plane and is flat in Z, yet each of its 8 corners
                // still gets three ticks.
                hkRenderPrimitiveUtils.RenderAabb(v.DisplayContext, RenderTest.V(0, 0, 0), RenderTest.V(3, 4, 0), white, 0);

                // 8 corners, 3 lines of 2 vertices; ticks are a tenth of the diagonal 5.
                Assert.Equal(48, v.Frame.Count);
                // Six vertices per corner: vertex 1 ends the first tick of the corner at the
                // origin, 0.5 along X; vertex 7 ends the first tick of the next corner, 0.5 in
                // from X 3; vertex 15 ends the second tick of the third corner, 0.5 down from Y 4.
                RenderTest.Near(0.5f, 0, 0, v.Frame[1].Position);
                RenderTest.Near(2.5f, 0, 0, v.Frame[7].Position);
                RenderTest.Near(0, 3.5f, 0, v.Frame[15].Position);
            }
        }

        [Theory]
        [InlineData(true, 6)]
        [InlineData(false, 0)]
        public void FilledBox2dDrawsTwoTrianglesAndAnOutlineAndRestoresTheState(bool filled, int triangleVertices)
        {
            using (TestViewport v = new TestViewport())
            {
                v.LookAlongY(null, 0);
                v.Frame.Clear();
                hkgDisplayContextCLR.EnabledState state = v.DisplayContext.getEnabledState();

                // The rectangle has x 10, y 20, width 100 and height 50, so its bottom edge is at
                // y 70; Color.Empty as the fill leaves out the triangles.
                hkRenderPrimitiveUtils.RenderFilledBox2d(v.DisplayContext, new Rectangle(10, 20, 100, 50), Color.Blue, filled ? Color.Red : Color.Empty);

                Assert.Equal(triangleVertices, v.Frame.Count(e => e.Group == hkgDisplayContextCLR.ImmGroup.TRIANGLE_LIST));
                // The outline adds 8 vertices whether the box is filled or not: four lines of two.
                Assert.Equal(triangleVertices + 8, v.Frame.Count);
                // The enabled state is the same before and after, so the call puts back every
                // render flag it changed.
                Assert.Equal(state, v.DisplayContext.getEnabledState());
                // The first corner, bottom left (10,70), is a quarter of the way into the view.
                hkgVector3CLR pixel = new hkgVector3CLR();
                hkgVector3CLR corner = v.Frame[0].Position;
                // Projected into a 400 by 300 view, pixel Y counts up from the bottom, so the
                // rectangle's y of 70, counted from the top, comes out as 300 - 70 = 230.
                v.Camera.project(corner.X, corner.Y, corner.Z, 400, 300, ref pixel);
                Assert.Equal(10, pixel.X, 2);
                Assert.Equal(300 - 70, pixel.Y, 2);
            }
        }

        // The camera looks from (0,-10,0) to the origin with its far plane at 1000.
        [Theory]
        [InlineData(0f, true)]
        [InlineData(2000f, false)]
        public void TextAtAWorldPointIsDrawnAtItsPixelUnlessBeyondTheFarPlane(float y, bool drawn)
        {
            using (TestViewport v = new TestViewport())
            {
                v.LookAlongY(null, 0);
                v.Frame.Clear();
                hkgVector4CLR white = new hkgVector4CLR();
                white.setOne();

                // At y 0 the point is the camera target and projects to the view centre (200,150).
                // At y 2000 it is 2010 from the camera, beyond the far plane at 1000, so nothing
                // is recorded.
                hkRenderPrimitiveUtils.RenderString(v.DisplayContext, v.DisplayFont, RenderTest.V(0, y, 0), white, "hello");

                Assert.Equal(drawn ? 1 : 0, v.Frame.Count);
                if (drawn)
                {
                    Assert.Equal("hello", v.Frame[0].Text);
                    RenderTest.Near(200, 150, 0, v.Frame[0].Position);
                }
                // Whether or not the text is drawn, the test viewport must be current afterwards.
                Assert.Same(v.ViewportCLR, v.DisplayContext.getCurrentViewport());
            }
        }

        // A bone to a child at (10,0,0): tips at 0 and 10, ring at 2 of width 1. A leaf bone is
        // that shape shrunk to 5 % and centred on the bone: tips at 10 +-0.5, ring 0.5 wide.
        [Theory]
        [InlineData(false, 0f, -1f, 10f, 1f)]
        [InlineData(true, 9.5f, -0.5f, 10.5f, 0.5f)]
        public void BoneMeshesSpanParentToChild(bool leaf, float minX, float minYZ, float maxX, float maxYZ)
        {
            using (TestViewport v = new TestViewport())
            {
                hkgMatrix4CLR parent = new hkgMatrix4CLR(), child = new hkgMatrix4CLR();
                parent.setIdentity();
                child.setIdentity();
                // m03 holds the X translation that puts the child at (10,0,0), while the parent
                // stays at the origin.
                child.m03 = 10;

                hkgDisplayObjectCLR bone = leaf
                    ? hkRenderPrimitiveUtils.CreateLeafBoneDisplayObject(v.DisplayContext, parent, child)
                    : hkRenderPrimitiveUtils.CreateBoneDisplayObject(v.DisplayContext, parent, child);

                hkgVector3CLR min = new hkgVector3CLR(), max = new hkgVector3CLR();
                // The bounds are recomputed from the mesh just built before they are read.
                bone.computeAABB();
                bone.getAABB(ref min, ref max);
                RenderTest.Near(minX, minYZ, minYZ, min);
                RenderTest.Near(maxX, maxYZ, maxYZ, max);
                // Both the bone and the leaf bone have 24 vertices in their first face set, since
                // the leaf is the same shape scaled and moved.
                Assert.Equal(24, bone.getGeometry(0).getMaterialFaceSet(0).getFaceSet(0).m_numVerts);
            }
        }

        [Fact]
        public void DepthOfFieldFocusesOnTheCameraTarget()
        {
            using (TestViewport v = new TestViewport())
            {
                // A post effect on the test context; the test reads only its m_inputs entries.
                hkgPostEffectCLR effect = new hkgPostEffectCLR(v.DisplayContext);

                // A reset camera is sqrt 300 = 17.32 from its target.
                hkEffectFactory.UpdateDepthOfField(effect, new hkServerCamera());

                // The near blur plane is a hundredth of the focal distance and the far one ten
                // times it: 17.32 / 100 = 0.1732 and 17.32 * 10 = 173.2, each checked to the
                // decimal places given.
                Assert.Equal(17.32051f, (float)effect.m_inputs["g_fFocalPlaneDistance"], 4);
                Assert.Equal(0.173205f, (float)effect.m_inputs["g_fNearBlurPlaneDistance"], 5);
                Assert.Equal(173.2051f, (float)effect.m_inputs["g_fFarBlurPlaneDistance"], 3);
                // Without the effect files beside the program there is no effect to build.
                Assert.Null(hkEffectFactory.BuildBloom(v.DisplayContext));
            }
        }

        [Fact]
        public void PopStateRestoresWhatPushStateSavedAndFailsWhenEmpty()
        {
            using (TestViewport v = new TestViewport())
            {
                hkgDisplayContextCLR context = v.DisplayContext;
                hkgDisplayContextCLR.EnabledState state = context.getEnabledState();
                // PushState saves the current enabled state before lighting and face culling are
                // changed.
                hkDisplayContextUtil.PushState(context);
                context.setLightingState(false);
                context.setCullFaceState(true);

                // A single pop undoes both changes at once.
                hkDisplayContextUtil.PopState(context);

                Assert.Equal(state, context.getEnabledState());
                // A second pop finds nothing saved and throws InvalidOperationException; the stack
                // is shared state, so a push left without its pop would carry over to later tests.
                Assert.Throws<InvalidOperationException>(() => hkDisplayContextUtil.PopState(context));
            }
        }
    }
}
