/*
 * Runs hkViewportControl through TestViewport, which hosts it on a shown form and reads back each
 * frame's output from the display context's m_frame list. RenderTest holds vector helpers that the
 * camera tests use too. RecordingObject logs the world render hooks, and TestWorld exposes the
 * light manager and flashlight for assertions. The tests cover the initial camera and clear
 * colour, the order of hooks and overlays, skipping an empty viewport, overlay geometry, input
 * routing between cameras, freezing, default lighting, one-frame debug drawing, and ray and
 * rectangle picking. Each test disposes the viewport, which in turn disposes its form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Havok.Graphics;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// An initialised 400 x 300 viewport control on a shown form, which can raise its own input.
    /// </summary>
    class TestViewport : hkViewportControl
    {
        Form m_form = new Form();

        /// <summary>
        /// The form's client area matches the control, and showing it creates the window handle
        /// before Initialize runs.
        /// </summary>
        public TestViewport()
        {
            Size = new Size(400, 300);
            m_form.ClientSize = Size;
            m_form.Controls.Add(this);
            m_form.Show();
            Initialize();
        }

        /// <summary>
        /// What the last frame sent: a group name per vertex, the text for a text.
        /// </summary>
        public List<hkgDisplayContextCLR.Emitted> Frame { get { return DisplayContext.m_frame; } }

        /// <summary>
        /// Joins each emitted item's text, or its group name when it has no text, e.g.
        /// "HKG_IMM_LINES,HKG_IMM_LINES,note".
        /// </summary>
        public string FrameKinds { get { return string.Join(",", Frame.Select(e => e.Text ?? e.Group.ToString())); } }

        /// <summary>
        /// Raises the control's own wheel handler; a delta of 120 is one notch.
        /// </summary>
        public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }

        /// <summary>
        /// Makes the camera from (0,-10,z) to (0,0,z), up Z, current and draws a frame.
        /// </summary>
        public void LookAlongY(hkDisplayWorld world, float z)
        {
            hkOrbitCamera camera = new hkOrbitCamera(RenderTest.V(0, 0, 1));
            camera.setFrom(RenderTest.V(0, -10, z));
            camera.setTo(RenderTest.V(0, 0, z));
            Camera = camera;
            Render(world);
        }

        protected override void Dispose(bool disposing)
        {
            // The field is cleared first, so a second Dispose call skips the form; the form is
            // disposed after the control's own disposal.
            Form form = m_form;
            m_form = null;
            base.Dispose(disposing);
            if (form != null) form.Dispose();
        }
    }

    static class RenderTest
    {
        public static hkgVector3CLR V(float x, float y, float z)
        {
            hkgVector3CLR v = new hkgVector3CLR();
            v.set(x, y, z);
            return v;
        }

        /// <summary>
        /// Each component must lie strictly within tolerance of its expected value, and the failure
        /// message gives both vectors.
        /// </summary>
        public static void Near(float x, float y, float z, hkgVector3CLR v, float tolerance = 1e-3f)
        {
            Assert.True(System.Math.Abs(v.X - x) < tolerance && System.Math.Abs(v.Y - y) < tolerance && System.Math.Abs(v.Z - z) < tolerance,
                string.Format("expected ({0},{1},{2}), got ({3},{4},{5})", x, y, z, v.X, v.Y, v.Z));
        }

        /// <summary>
        /// Length of the vector from target to eye; for the reset orbit camera at (10,10,10) this
        /// is √300 = 17.3205.
        /// </summary>
        public static float Distance(hkgCameraCLR camera)
        {
            hkgVector3CLR d = new hkgVector3CLR();
            d.setSub(camera.getFrom(), camera.getTo());
            return d.len();
        }
    }

    class RecordingObject : hkUserRenderDisplayObject
    {
        public List<string> Log = new List<string>();
        public override void PreWorldRender(hkgDisplayContextCLR context) { Log.Add("world pre"); }
        public override void PostWorldRender(hkgDisplayContextCLR context) { Log.Add("world post"); }
    }

    /// <summary>
    /// Exposes the display world's light manager and the flashlight field, so tests can inspect
    /// lighting.
    /// </summary>
    class TestWorld : hkDisplayWorld
    {
        public TestWorld(hkgDisplayContextCLR context) : base(context) { }
        public hkgLightManagerCLR Lights { get { return m_displayWorld.getLightManager(); } }
        public hkgLightCLR Flashlight { get { return m_flashlight; } }
    }

    public class RenderViewportTests
    {
        [Fact]
        public void InitializeSetsUpTheDefaultCameraAndTheClearColour()
        {
            using (TestViewport v = new TestViewport())
            {
                Assert.False(v.IsViewportNull);
                Assert.Same(v.DefaultCamera, v.Camera);
                Assert.Same(v.DefaultCamera, v.ViewportCLR.getCamera());
                RenderTest.Near(10, 5, 5, v.Camera.getFrom());
                // The default camera starts at (10,5,5) with a near plane of 0.001.
                Assert.Equal(0.001f, v.Camera.getNear());
                // Viewport_BackgroundColor is grey 128: 128 / 255.
                RenderTest.Near(0.50196f, 0.50196f, 0.50196f, v.DisplayContext.getOwner().m_clearColor, 1e-5f);
            }
        }

        [Fact]
        public void FrameRunsHooksWorldOverlaysAndDebugDataInOrder()
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                RecordingObject recorder = new RecordingObject();
                List<string> log = recorder.Log;
                // Each hook logs how many items the frame has emitted so far, which shows where it
                // runs relative to the drawing.
                v.PreDisplayObjectsRender += (s, c, f) => log.Add("pre " + v.Frame.Count);
                v.PostDisplayObjectsRender += (s, c, f) => log.Add("post " + v.Frame.Count);
                v.PreBufferSwapRender += (s, c, f) => log.Add("swap " + v.Frame.Count);
                world.AddUserRenderDisplayObject(recorder);
                world.RenderDebugLine(RenderTest.V(0, 0, 0), RenderTest.V(1, 1, 1), Color.White);

                v.Render(world);

                // Axis: 3 lines and 3 labels; origin: 3 lines; then the debug line.
                Assert.Equal(new[] { "pre 0", "world pre", "world post", "post 0", "swap 17" }, log);
                // Each line adds two vertices: three axis lines give six ImmOverlay entries,
                // followed by the labels X, Y and Z, six more for the origin frame, and two for
                // the debug line.
                Assert.Equal("ImmOverlay,ImmOverlay,ImmOverlay,ImmOverlay,ImmOverlay,ImmOverlay,X,Y,Z,"
                    + "ImmOverlay,ImmOverlay,ImmOverlay,ImmOverlay,ImmOverlay,ImmOverlay,HKG_IMM_LINES,HKG_IMM_LINES", v.FrameKinds);
            }
        }

        [Fact]
        public void ViewportWithoutAreaOnlySwaps()
        {
            using (TestViewport v = new TestViewport())
            {
                List<string> log = new List<string>();
                v.PreDisplayObjectsRender += (s, c, f) => log.Add("pre");
                v.PreBufferSwapRender += (s, c, f) => log.Add("swap");
                // With zero size neither hook fires and nothing is emitted, even though Render is
                // called.
                v.Size = new Size(0, 0);

                v.Render(null);

                Assert.Empty(log);
                Assert.Empty(v.Frame);
            }
        }

        [Fact]
        public void OverlaysDrawTheAxisAtPixel50TheOriginFrameAndTheFps()
        {
            using (TestViewport v = new TestViewport())
            {
                v.DrawFps = true;
                v.Render(null);

                // The axis tripod sits at pixel (50,50) from the bottom left. Its axes are as long
                // as 32 of 300 pixels cover at its distance s: 2 s tan(45 / 2) 32 / 300.
                hkgVector3CLR pixel = new hkgVector3CLR(), eye = new hkgVector3CLR(), axis = new hkgVector3CLR();
                // The first emitted vertex is the tripod's origin; projecting it into 400 x 300
                // must land on (50,50).
                hkgVector3CLR tripod = v.Frame[0].Position;
                v.Camera.project(tripod.X, tripod.Y, tripod.Z, 400, 300, ref pixel);
                Assert.Equal(50, pixel.X, 1);
                Assert.Equal(50, pixel.Y, 1);
                eye.setSub(v.Camera.getFrom(), tripod);
                axis.setSub(v.Frame[5].Position, tripod);
                // 0.414214 is tan 22.5°, half of the 45° field of view, so the axis spans 32 of
                // 300 pixels at the tripod's distance.
                Assert.Equal(2 * eye.len() * 0.414214f * 32 / 300, axis.len(), 3);
                // The origin frame: half-unit red, green and blue axes.
                hkgDisplayContextCLR.Emitted[] origin = v.Frame.Skip(9).Take(6).ToArray();
                RenderTest.Near(0.5f, 0, 0, origin[1].Position);
                RenderTest.Near(0, 0.5f, 0, origin[3].Position);
                RenderTest.Near(0, 0, 0.5f, origin[5].Position);
                Assert.Equal(1, origin[1].Color.X);
                Assert.Equal(1, origin[5].Color.Z);
                // The first frame counts as 1 s, smoothed by 0.1: 0.1 s is 10 frames per second.
                Assert.Contains(v.Frame, e => e.Text == "    FPS:10.0");
            }
        }

        [Fact]
        public void OnlyTheCurrentCameraGetsTheInputAndOnlyOnce()
        {
            using (TestViewport v = new TestViewport())
            {
                hkOrbitCamera second = new hkOrbitCamera(RenderTest.V(0, 0, 1));
                float before = RenderTest.Distance(v.DefaultCamera);
                // Setting the same camera twice must not hook its input twice: one notch adds
                // 0.12, where a double hook would add 0.24.
                v.Camera = second;
                v.Camera = second;

                v.Wheel(120);

                Assert.Same(second, v.ViewportCLR.getCamera());
                // The default camera, no longer current, gets no input, so its distance is
                // unchanged.
                Assert.Equal(before, RenderTest.Distance(v.DefaultCamera));
                // Reset puts it at (10,10,10); one notch dollies 120 * 0.001 back.
                Assert.Equal(17.3205f + 0.12f, RenderTest.Distance(second), 3);
            }
        }

        [Fact]
        public void FreezeSwapsInACopyAndUnfreezeRestoresOnlyWhileItIsCurrent()
        {
            using (TestViewport v = new TestViewport())
            {
                // Freezing puts in a copy named after the current camera, with the same placement,
                // which cannot be enabled.
                hkFreezeCamera.FreezeViewportCamera(v);
                Assert.IsType<hkFreezeCamera>(v.Camera);
                Assert.Equal("<frozen>Orbit", v.Camera.getCameraName());
                Assert.False(v.Camera.CanBeEnabled);
                RenderTest.Near(10, 5, 5, v.Camera.getFrom());
                hkFreezeCamera.UnfreezeViewportCamera();
                Assert.Same(v.DefaultCamera, v.Camera);

                hkOrbitCamera other = new hkOrbitCamera(RenderTest.V(0, 0, 1));
                hkFreezeCamera.FreezeViewportCamera(v);
                // Once another camera is made current, unfreezing leaves it in place rather than
                // restoring the old one.
                v.Camera = other;
                hkFreezeCamera.UnfreezeViewportCamera();
                Assert.Same(other, v.Camera);
            }
        }

        [Fact]
        public void DefaultLightingFollowsTheCameraAndCastsShadowsAroundItsTarget()
        {
            using (TestViewport v = new TestViewport())
            using (TestWorld world = new TestWorld(v.DisplayContext))
            {
                world.SetupDefaultLighting(10, RenderTest.V(0, 0, 1), RenderTest.V(0, 1, 0), 0.2f);
                Assert.Equal(1, world.Lights.getNumLights());
                // Set up again over two lights, it leaves only its own.
                world.Lights.addLight(new hkgLightCLR());
                world.SetupDefaultLighting(10, RenderTest.V(0, 0, 1), RenderTest.V(0, 1, 0), 0.2f);
                Assert.Equal(1, world.Lights.getNumLights());
                Assert.Equal(0.2f, world.AmbientLevel);
                // Before any frame, the flashlight points along (0,-1,-1)/√2.
                RenderTest.Near(0, -0.7071f, -0.7071f, world.Flashlight.m_direction);

                // The camera looks from (0,-10,2) toward (0,0,2), so the flashlight follows it and
                // the shadow camera targets (0,0,2).
                v.LookAlongY(world, 2);

                // Direction (0,1,0), less 0.1 of up (0,0,1) and 0.1 of right (1,0,0).
                RenderTest.Near(-0.1f, 1, -0.1f, world.Flashlight.m_direction);
                hkgWindowCLR window = v.DisplayContext.getOwner();
                Assert.Equal(hkgWindowCLR.ShadowMapMode.HKG_SHADOWMAP_GLOBAL, window.m_shadowMapMode);
                RenderTest.Near(0, 0, 2, window.m_shadowCamera.getTo());
            }
        }

        [Fact]
        public void DebugLinesAndTextsShowForOneFrame()
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                // Axis and origin overlays are off, so the frame holds only the debug line's two
                // vertices and the text.
                v.DrawAxis = false;
                v.DrawOrigin = false;
                world.RenderDebugLine(RenderTest.V(1, 2, 3), RenderTest.V(4, 5, 6), Color.Red);
                world.RenderDebugText("note", RenderTest.V(0, 0, 0), Color.Red);

                v.Render(world);
                Assert.Equal("HKG_IMM_LINES,HKG_IMM_LINES,note", v.FrameKinds);
                RenderTest.Near(4, 5, 6, v.Frame[1].Position);

                // Debug items last one frame: a second render with no new calls emits nothing.
                v.Render(world);
                Assert.Empty(v.Frame);
            }
        }

        [Theory]
        [InlineData(200, 150, true)]
        [InlineData(5, 5, false)]
        public void RayPickFindsTheBoxUnderThePixel(int x, int y, bool hit)
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                // A box of size 2 at the origin; its near face is at y = -1 when seen from y =
                // -10.
                hkgDisplayObjectCLR box = hkRenderPrimitiveUtils.CreateBoxDisplayObject(v.DisplayContext, RenderTest.V(0, 0, 0), 2);
                world.AddDisplayObject(box);
                v.LookAlongY(world, 0);

                // Pixel (200,150) is the centre of the 400 x 300 viewport and hits the box; (5,5)
                // near the corner misses, and DoPick returns null.
                hkRayPickResults results = world.DoPick(v.ViewportCLR, x, y);

                Assert.Equal(hit, results != null);
                if (hit)
                {
                    Assert.Same(box, results.PickedObject);
                    // The centre ray meets the near face y = -1 at the middle pixel.
                    RenderTest.Near(0, -1, 0, results.PickPointInWorld);
                    Assert.Equal(200, results.PickPointInViewport.X, 1);
                    Assert.Equal(150, results.PickPointInViewport.Y, 1);
                }
            }
        }

        [Fact]
        public void RectanglePickFindsEachObjectOnceNearestFirst()
        {
            using (TestViewport v = new TestViewport())
            using (hkDisplayWorld world = new hkDisplayWorld(v.DisplayContext))
            {
                // Seen from y = -10, the box at (2,-4,0) is 6 units deep and the one at (-3,0,0)
                // is 10, so the nearer one must be listed first.
                hkgDisplayObjectCLR far = hkRenderPrimitiveUtils.CreateBoxDisplayObject(v.DisplayContext, RenderTest.V(-3, 0, 0), 1);
                hkgDisplayObjectCLR near = hkRenderPrimitiveUtils.CreateBoxDisplayObject(v.DisplayContext, RenderTest.V(2, -4, 0), 1);
                world.AddDisplayObject(far);
                world.AddDisplayObject(near);
                v.LookAlongY(world, 0);

                // From the top left corner over the whole viewport.
                hkFrustumPickResults results = world.DoPick(v.ViewportCLR, 0, 0, 400, 300);

                Assert.Equal(2, results.PickData.getNumObjectPickDatas());
                hkgDisplayObjectCLR first = results.GetDisplayObject(results.PickData.getObjectPickData(0));
                // The two are compared through getInternalPtr, not by reference.
                Assert.Equal(near.getInternalPtr(), first.getInternalPtr());
                Assert.True(world.IsInWorld(first));
            }
        }
    }
}
