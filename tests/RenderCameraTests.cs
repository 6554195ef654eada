/*
 * Checks the camera classes by number: hkServerCamera copying and settings, hkViewportCamera's
 * variable names, and hkOrbitCamera's handling of mouse, wheel and key input, box framing, pitch
 * clamping and handedness. Every orbit test starts from ZUp, an orbit camera with Z as up.
 * Positions are compared with RenderTest.Near to within 1e-3, and the comments beside the data
 * rows trace how each expected value is derived.
 */
using System.Threading;
using System.Windows.Forms;
using Havok;
using Havok.Graphics;
using Xunit;

namespace LanroRen.Tests
{
    public class RenderCameraTests
    {
        static hkOrbitCamera ZUp()
        {
            return new hkOrbitCamera(RenderTest.V(0, 0, 1));
        }

        [Fact]
        public void CopyCameraTakesPlacementAndClipPlanesButNotFovOrName()
        {
            hkServerCamera source = new hkServerCamera();
            source.setFrom(RenderTest.V(1, 2, 3));
            source.setTo(RenderTest.V(4, 5, 6));
            source.setUp(RenderTest.V(0, 1, 0));
            source.setNear(0.5f);
            source.setFar(50);
            source.setFOV(60);
            source.setCameraName("source");
            hkServerCamera copy = new hkServerCamera();

            // The copy takes placement and clip planes but reports FOV 45 and the name Server, not
            // the source's 60 and source.
            copy.CopyCamera(source);

            RenderTest.Near(1, 2, 3, copy.getFrom());
            RenderTest.Near(4, 5, 6, copy.getTo());
            RenderTest.Near(0, 1, 0, copy.getUp());
            Assert.Equal(0.5f, copy.getNear());
            Assert.Equal(50, copy.getFar());
            Assert.Equal(45, copy.getFOV());
            Assert.Equal("Server", copy.getCameraName());
        }

        [Theory]
        [InlineData(hkViewportCamera.CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Z, "inputcameraupz")]
        [InlineData(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_DISTANCE, "cameradistance")]
        [InlineData(hkViewportCamera.CameraVariables.HBT_CAMERA_VARIABLES_MAX, "")]
        public void CameraVariablesHaveTheirNames(hkViewportCamera.CameraVariables variable, string name)
        {
            // The MAX value names no variable and maps to an empty string.
            Assert.Equal(name, hkViewportCamera.GetCameraVariableString(variable));
        }

        // The camera starts at (10,10,10) looking at the origin, so its direction is -(1,1,1)/sqrt 3
        // and its right (-1,1,0)/sqrt 2.
        [Theory]
        [InlineData("left", 10.4873f, 9.4877f, 10f, 0f, 0f, 0f)]        // orbit -0.05 rad about Z
        [InlineData("middle", 10.03536f, 9.96464f, 10f, 0.03536f, -0.03536f, 0f)] // pan -0.05 along right
        [InlineData("right", 10.02887f, 10.02887f, 10.02887f, 0f, 0f, 0f)]  // dolly 0.05 back
        [InlineData("wheel", 10.06928f, 10.06928f, 10.06928f, 0f, 0f, 0f)]  // dolly 120 * 0.001 back
        [InlineData("W", 9.91340f, 9.91340f, 9.91340f, -0.08660f, -0.08660f, -0.08660f)] // 6 * 0.025 forward
        public void MouseAndKeysMoveTheOrbitCamera(string input, float fx, float fy, float fz, float tx, float ty, float tz)
        {
            hkOrbitCamera camera = ZUp();
            // Pressing at (100,100) sets the point that the following move is measured from; a
            // 10-pixel move turns into 0.05.
            camera.OnMouseDown(null, new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
            switch (input)
            {
                // Orbiting (10,10) by -0.05 rad gives (10 cos 0.05 + 10 sin 0.05, 10 cos 0.05 - 10
                // sin 0.05), which is (10.4873, 9.4877); height and target stay the same.
                case "left": camera.OnMouseMove(null, new MouseEventArgs(MouseButtons.Left, 0, 110, 100, 0)); break;
                case "middle": camera.OnMouseMove(null, new MouseEventArgs(MouseButtons.Middle, 0, 110, 100, 0)); break;
                // A vertical drag dollies the camera: the distance √300 = 17.3205 grows to
                // 17.3705, and each coordinate becomes 17.3705 / √3 = 10.02887.
                case "right": camera.OnMouseMove(null, new MouseEventArgs(MouseButtons.Right, 0, 100, 110, 0)); break;
                // One notch of 120 dollies 0.12, giving 17.4405 / √3 = 10.06928 per coordinate.
                case "wheel": camera.OnMouseWheel(null, new MouseEventArgs(MouseButtons.None, 0, 100, 100, 120)); break;
                case "W":
                    // The first frame of a press moves nothing and starts the clock; a frame more
                    // than 0.1 s later moves the most, 6 steps of 0.025.
                    camera.OnKeyDown(null, new KeyEventArgs(Keys.W));
                    camera.OnPreRender();
                    // Sleeping 150 ms passes the 0.1 s cap, so the second frame moves the full
                    // 0.15, which is 0.15 / √3 = 0.0866 off each coordinate of both eye and
                    // target.
                    Thread.Sleep(150);
                    camera.OnPreRender();
                    break;
            }
            RenderTest.Near(fx, fy, fz, camera.getFrom());
            RenderTest.Near(tx, ty, tz, camera.getTo());
        }

        // The direction (1,1,1)/sqrt 3 is kept; the eye goes twice the diagonal from the centre,
        // or 1 from it when the box has no size.
        [Theory]
        [InlineData(3f, 6f)]            // centre 2, distance 2 * sqrt 12 = 6.93 = 4 sqrt 3
        [InlineData(1f, 1.57735f)]      // centre 1, distance 1
        public void ZoomToAabbFramesTheBox(float max, float from)
        {
            hkOrbitCamera camera = ZUp();
            hkgAabbCLR box = new hkgAabbCLR();
            box.addPoint(RenderTest.V(1, 1, 1));
            box.addPoint(RenderTest.V(max, max, max));

            camera.ZoomToAabb(box);

            // The target is the box midpoint, and the data rows give the eye position along the
            // kept diagonal direction.
            float centre = (1 + max) / 2;
            RenderTest.Near(centre, centre, centre, camera.getTo());
            RenderTest.Near(from, from, from, camera.getFrom());
        }

        [Fact]
        public void ServerCameraTakesAllSevenSettings()
        {
            hkServerCamera camera = new hkServerCamera();
            hbtVdbClient.Camera settings = new hbtVdbClient.Camera
            {
                Name = "game", From = RenderTest.V(1, 2, 3), To = RenderTest.V(4, 5, 6), Up = RenderTest.V(1, 0, 0),
                NearPlane = 0.25f, FarPlane = 99, FieldOfView = 70
            };

            // All seven fields of the settings must show up on the camera, including the name and
            // the up vector.
            camera.SetCameraSettings(settings);

            RenderTest.Near(1, 2, 3, camera.getFrom());
            RenderTest.Near(4, 5, 6, camera.getTo());
            RenderTest.Near(1, 0, 0, camera.getUp());
            Assert.Equal(0.25f, camera.getNear());
            Assert.Equal(99, camera.getFar());
            Assert.Equal(70, camera.getFOV());
            Assert.Equal("game", camera.getCameraName());
        }

        // Pitching 1.5 rad up gives (0.7074, 0, 9.9749), whose unit dot with up, 0.9975, is over
        // 0.92: the excess 0.0775 moves from Z to X, (0.1482, 0, 0.92), rescaled to length 10.
        // Pitching down mirrors it below.
        [Theory]
        [InlineData(-1.5f, 9.8727f)]
        [InlineData(1.5f, -9.8727f)]
        public void OrbitPitchIsClampedNearThePole(float pitch, float z)
        {
            hkOrbitCamera camera = ZUp();
            // The eye starts 10 units out along X, level with the target.
            camera.setFrom(RenderTest.V(10, 0, 0));

            // A negative pitch raises the eye and a positive one lowers it, as the signs of z in
            // the rows show.
            camera.Orbit(0, pitch);

            RenderTest.Near(1.5907f, 0, z, camera.getFrom());
        }

        [Theory]
        [InlineData(hkgCameraCLR.HandednessMode.HandednessModeRight, 0.99833f)]
        [InlineData(hkgCameraCLR.HandednessMode.HandednessModeLeft, -0.99833f)]
        public void LeftHandedOrbitTurnsTheOtherWay(hkgCameraCLR.HandednessMode mode, float y)
        {
            hkOrbitCamera camera = ZUp();
            camera.setFrom(RenderTest.V(10, 0, 0));
            camera.setHandednessMode(mode);

            // A yaw of 0.1 from (10,0,0) gives (10 cos 0.1, 10 sin 0.1) = (9.95004, 0.99833);
            // left-handed mode negates y.
            camera.Orbit(0.1f, 0);

            RenderTest.Near(9.95004f, y, 0, camera.getFrom());
        }
    }
}
