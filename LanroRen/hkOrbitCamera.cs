#pragma warning disable 1591
using System;
using Havok;
using Havok.Graphics;
using System.Windows.Forms;
using System.Diagnostics;

namespace LanroRen
{
    /// <summary>
    /// This mode implements a camera through which the user navigates the scene by orbiting the viewpoint
    /// around a designated point of attention represented by the look at vector.
    /// </summary>
    public class hkOrbitCamera : hkViewportCamera
    {
        /// <summary>
        /// Gets and sets the axis (in world space) that defines the up direction.
        /// </summary>
        public hkgVector3CLR UpWorldSpace
        { get; set; }

        /// <summary>
        /// Gets/sets the scaling to apply to mouse wheel motion to control zooming.
        /// </summary>
        public float ZoomScale
        { get; set; }

        /// <summary>
        /// Gets the name to use when displaying the camera in an editor-style listbox.
        /// </summary>
        protected override string DisplayName
        { // Basic mode name
          get { return "Orbit"; }
        }

        /// <summary>
        /// A value defining whether the camera can be enabled or not.
        /// </summary>
        public override bool CanBeEnabled
        { // Can always be enabled (no external/optional dependencies)
            get { return true; }
        }

        /// <summary>
        /// The stopwatch used for timing camera animation (for movement)
        /// </summary>
        System.Diagnostics.Stopwatch m_movementTimer = new Stopwatch();

        //Recognized movement keys (flat). WASD + QZ 
        enum MovementKeys
        {
            /// <summary>
            /// The values index m_movementKeyState, so they must stay 0..5 and match the array size
            /// of 6.
            /// </summary>
            MOVEMENT_KEY_W = 0,
            MOVEMENT_KEY_A,
            MOVEMENT_KEY_S,
            MOVEMENT_KEY_D,
            MOVEMENT_KEY_Q,
            MOVEMENT_KEY_Z
        }

        /// <summary>
        /// A flat array storing the state of movement keys.
        /// </summary>
        protected bool[] m_movementKeyState = new bool[6]; 

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="upWorldSpace">The world axis used to define the up direction.</param>
        public hkOrbitCamera(hkgVector3CLR upWorldSpace)
        {
            this.UpWorldSpace = upWorldSpace;
            // At this default, one wheel notch of 120 gives a dolly step of 0.12.
            ZoomScale = 0.001f;

            // The near and far planes give a depth ratio of 1:10000 for scenes framed at these
            // scales.
            setNear(0.1f);
            setFar(1000.0f);
        }

        /// <summary>
        /// Zooms in on an AABB. Assumes it is in world space.
        /// </summary>
        public override void ZoomToAabb(hkgAabbCLR aabb)
        {
            // A null box leaves the camera unchanged.
            if(aabb == null) return;
            // Dolly backwards (as opposed to moving forward) to adjust to a new AABB.
            hkgVector3CLR aabbSpace = new hkgVector3CLR();

            aabbSpace.setSub(aabb.getMax(), aabb.getMin());
            // The distance is twice the box diagonal. A 2×2×2 box has a diagonal of about 3.46, so
            // the eye sits about 6.93 from its centre.
            float distance = aabbSpace.len() * 2.0f;         // this is empirical! 
            // There seem to be degenerate cases in which this ends up 0.
            if (distance <= 0.01f)
                distance = 1.0f;

            hkgVector3CLR viewDirection = new hkgVector3CLR();
            // The existing view direction is kept, so framing a box moves the eye along the
            // current line of sight without rotating the view.
            viewDirection.setSub(this.getFrom(), this.getTo()); // this is very close 
            viewDirection.normalize();

            hkgVector3CLR to = new hkgVector3CLR();
            to = aabb.getCentroid();

            hkgVector3CLR from = new hkgVector3CLR();
            // The eye is placed at distance times the unit direction from the centroid, which sets
            // the radius for later orbiting.
            from.setMult(viewDirection, distance);
            from.add(to);

            this.setTo(to); // this is only adjusting the camera's look at position in the world 
            this.setFrom(from);
            this.setUp(UpWorldSpace);

            this.computeModelView(false);
        }

        /// <summary>
        /// invoked at the beginning of a Render step (typically on a timer from the panel)
        /// </summary>
        public override void OnPreRender()
        {
            float elapsedSeconds = (float)m_movementTimer.ElapsedMilliseconds / 1000.0f;
            //Clamp scaled factor if frame rate stutters or hangs (e.g. on window move)
            float movementScale = elapsedSeconds > 0.1f ? 6.0f : elapsedSeconds * 60.0f;
            bool moveCamera = false;
            if(m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_W]) { dolly(-0.025f* movementScale, true, true); moveCamera = true;}
            if(m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_S]) { dolly(0.025f* movementScale, true, true); moveCamera = true;}
            if(m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_A]) { pan(-0.025f* movementScale, 0, true, true); moveCamera = true;}
            if(m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_D]) { pan(0.025f* movementScale, 0, true, true); moveCamera = true;}
            if(m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_Q]) { pan(0, 0.025f* movementScale, true, true); moveCamera = true;}
            if(m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_Z]) { pan(0, -0.025f* movementScale, true, true); moveCamera = true;}
            if(moveCamera)
            {
                // The timer restarts after every moving frame so the next frame measures only the
                // time since this move. While no key is held it stays stopped, so a fresh key
                // press first renders a zero-length move and that frame starts the clock.
                m_movementTimer.Reset();
                m_movementTimer.Start();
            }
        }

        /// <summary>
        /// Handle key down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Modified keys pass straight to the base handler, so shortcuts such as Ctrl+S or
            // Ctrl+Z never start camera movement.
            if(e.Control || e.Shift || e.Alt)
            {
                base.OnKeyDown(sender, e);
                return;
            }
            if(e.KeyCode == Keys.W) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_W] = true; e.Handled = true; }
            if(e.KeyCode == Keys.A) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_A] = true; e.Handled = true; }
            if(e.KeyCode == Keys.S) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_S] = true; e.Handled = true; }
            if(e.KeyCode == Keys.D) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_D] = true; e.Handled = true; }
            if(e.KeyCode == Keys.Q) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_Q] = true; e.Handled = true; }
            if(e.KeyCode == Keys.Z) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_Z] = true; e.Handled = true; }
            base.OnKeyDown(sender, e);
        }

        /// <summary>
        /// Handle key up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Releases are handled even with modifiers held, so a key pressed plainly and released
            // after Ctrl/Shift/Alt still clears its state.
            if(e.KeyCode == Keys.W) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_W] = false; e.Handled = true; }
            if(e.KeyCode == Keys.A) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_A] = false; e.Handled = true; }
            if(e.KeyCode == Keys.S) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_S] = false; e.Handled = true; }
            if(e.KeyCode == Keys.D) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_D] = false; e.Handled = true; }
            if(e.KeyCode == Keys.Q) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_Q] = false; e.Handled = true; }
            if(e.KeyCode == Keys.Z) { m_movementKeyState[(int)MovementKeys.MOVEMENT_KEY_Z] = false; e.Handled = true; }
            // Reset stops the timer as well as zeroing it, so a later press begins from zero
            // elapsed time rather than the idle gap.
            if(e.Handled) m_movementTimer.Reset();
            base.OnKeyUp(sender, e);
        }

        /// <summary>
        /// Copies relevant state from one camera to another.
        /// </summary>
        /// <param name="camera">Camera to copy from.</param>
        public override void CopyCamera(hkViewportCamera camera)
        {
            // The base copy may bring across another camera's up vector, so the orbit camera's
            // world up is forced back afterwards and the view is rebuilt.
            base.CopyCamera(camera);

            // Force the users current up setting
            this.setUp(UpWorldSpace);
            this.computeModelView(false);
        }

        /// <summary>
        /// Orbits the camera around the look at point.
        /// </summary>
        /// <param name="deltaX">Angle to orbit about the up direction, in degrees.</param>
        /// <param name="deltaY">Angle to orbit about the horizontal, in degrees.</param>
        public void Orbit(float deltaX, float deltaY)
        {
            // Calculate the vector from the look at point to the from point
            hkgVector3CLR viewVector = new hkgVector3CLR();
            hkgVector3CLR from = this.getFrom();
            hkgVector3CLR to = this.getTo();
            viewVector.setSub(from, to);

            // It is critical that the view is orbited about the point of attention rather than the camera
            // (although the camera itself moves with the horizontal component of the orbit motion.
            // We do this by working with world space coordinates...
            hkgVector3CLR viewVectorCopy = new hkgVector3CLR();
            viewVectorCopy.set(viewVector.X, viewVector.Y, viewVector.Z);

            hkgVector3CLR viewVectorToSide = new hkgVector3CLR();
            // The side axis is perpendicular to both up and the view vector. Pitching about it
            // tilts the view up or down around the look-at point.
            viewVectorToSide.setCross(this.UpWorldSpace, viewVector);
            viewVectorToSide.normalize();

            // Compensate for handedness
            if(getHandednessMode() == hkgCameraCLR.HandednessMode.HandednessModeLeft)
            {
                // Negating yaw keeps a drag in the same screen direction turning the view the same
                // way in both handedness modes.
                deltaX = -deltaX;
            }

            // Rotate the camera around its horizontal by the given amount
            hkgMatrix4CLR pitchXform = hkgMatrix4CLR.buildRotation(viewVectorToSide, deltaY);
            // Pitch is applied before yaw, both to a copy of the offset from the look-at point, so
            // the target stays fixed and only the eye position moves.
            viewVectorCopy.transform(pitchXform);

            // Rotate the camera orbital position around the up direction by the given amount
            hkgMatrix4CLR yawXform = hkgMatrix4CLR.buildRotation(this.UpWorldSpace, deltaX);
            viewVectorCopy.transform(yawXform);

            //Prevent the camera from pitching over the noise limit (towards upVector or to AntiUp vector)
            hkgVector3CLR clampedVector = new hkgVector3CLR();
            // 0.92 is a limit on the dot product of the normalized view vector with up, not an
            // angle. Any tilt beyond it toward up or away from up is pulled back.
            clampedVector = ClampNormalizedRotation(viewVectorCopy, this.UpWorldSpace, 0.92f);

            hkgVector3CLR vectorToFromPoint = new hkgVector3CLR();
            vectorToFromPoint.setAdd(clampedVector, to);
            // Up is re-applied on every orbit so no roll builds up between frames.
            this.setUp(this.UpWorldSpace);
            this.setFrom(vectorToFromPoint);
            this.computeModelView(false);
        }

        /// <summary>Helper function that clamps a normalized viewer input vector so that yaw never exceeds a value
        /// This is done in a control space defined by the upvector.</summary>
        /// @param viewVector The vector the direction represented by the current viewon point
        /// @param upVector The control space vector. E.g. 0, 1, 0
        /// @param clampAngle. Normalized [0,1] value that determines how far the yaw can go.
        /// @returns The clamped vector    
        private hkgVector3CLR ClampNormalizedRotation(hkgVector3CLR viewVector, hkgVector3CLR upVector, float clampAngle)
        {
            //We want to keep the vector scale the same, so compute and store
            float length = viewVector.len();

            //Normalize the incoming vector to get around later on
            hkgVector3CLR vector = viewVector;
            vector.normalize();

            //Dot up to capture the roll factor and whether we are within the clamp region
            float rollAngle = vector.dot(upVector);

            //Have we exceeded the max roll angle?
            if (rollAngle > clampAngle || rollAngle < -clampAngle)
            {
                //Find the largest up axis term. We are going to leave this alone
                int mainIndex = (upVector.X < upVector.Y 
                                    ? (upVector.Y < upVector.Z 
                                        ? 2 
                                        : 1) 
                                    : (upVector.X < upVector.Z 
                                        ? 2 
                                        : 0));

                int index1 = (mainIndex + 1) % 3;
                int index2 = (mainIndex + 2) % 3;
                // Calculate an interpolation factor for how to redist components. To simplify we assume that component magnitude
                // is not proportional to the angle and maintain local weightings
                float item1 = (vector[index1] * vector[index1]);
                float item2 = (vector[index2] * vector[index2]);

                // The horizontal correction is split by squared weight, so factor1 + factor2 is 1
                // and the existing horizontal direction is kept.
                float factor1 = item1 / (item1 + item2);
                float factor2 = item2 / (item1 + item2);

                //Ok, where did we go wrong? Sort what we need to interpolate out and where we need to interpolate back
                float additionalValue = 0;
                if (rollAngle > clampAngle)
                {
                    // The excess over the limit is added to the horizontal components away from
                    // zero and taken off the vertical one. A dot of 0.95 gives an excess of 0.03.
                    additionalValue = rollAngle - clampAngle;
                    vector[index1] += factor1 * additionalValue * Math.Sign(vector[index1]);
                    vector[index2] += factor2 * additionalValue * Math.Sign(vector[index2]);
                }
                else if (rollAngle < -clampAngle)
                {
                    // Here the excess is negative, so subtracting it from the vertical component
                    // raises the vector back toward the limit, and the horizontal components grow
                    // away from zero by as much.
                    additionalValue = clampAngle + rollAngle;
                    vector[index1] -= factor1 * additionalValue * Math.Sign(vector[index1]);
                    vector[index2] -= factor2 * additionalValue * Math.Sign(vector[index2]);
                }

                //The cap means that we need to subtract this excess. Yes, its a slight cheat,
                //but satisfies the requirements of the edge case.
                vector[mainIndex] -= additionalValue;

                //And readjust the vector and length
                vector.normalize();
                // The vector is normalized again after the adjustment and then rescaled, so the
                // orbit radius stays the same.
                vector.mult(length);

                // Copy back
                viewVector = vector;
            }

            //Return the requested clamped vector
            return viewVector;
        }

        /// <summary>
        /// Handles mouse wheel events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public override void OnMouseWheel(object sender, MouseEventArgs e)
        {
            // With any modifier held the wheel does not zoom and the event passes only to the base
            // handler.
            if((Control.ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt)) == 0)
            {
                // A standard wheel notch of 120 at the default ZoomScale of 0.001 dollies by 0.12.
                float dolly = e.Delta * ZoomScale;
                this.dolly(dolly, false, true);
            }

            base.OnMouseWheel(sender, e);
        }

        /// <summary>
        /// Handles mouse move events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // No modifier keys
            if((Control.ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt)) == 0)
            {
                // Middle button pans
                if(e.Button == MouseButtons.Middle)
                {
                    const float panScale = 0.005f;
                    // Panning uses the X difference reversed and the Y difference reversed
                    // relative to screen coordinates, so the scene follows the cursor. A 10-pixel
                    // drag pans 0.05.
                    float panX = (m_lastMousePosition.X - e.Location.X) * panScale;
                    float panY = (e.Location.Y - m_lastMousePosition.Y) * panScale;
                    pan(panX, panY, true, true);
                }

                // Left mouse causes orbit
                if(e.Button == MouseButtons.Left)
                {
                    // Adjust these terms to change the orbit speed
                    const float orbitScale = 0.005f;
                    // A 10-pixel drag orbits by 0.05. Both axes are negated so that dragging right
                    // or down turns the view the opposite way around the target.
                    float orbitX = (e.Location.X - m_lastMousePosition.X) * -orbitScale;
                    float orbitY = (e.Location.Y - m_lastMousePosition.Y) * -orbitScale;
                    this.Orbit(orbitX, orbitY);
                }

                // Right mouse dollies the camera
                if(e.Button == MouseButtons.Right)
                {
                    const float dollyScale = 0.005f;
                    // Dragging down by 10 pixels dollies by 0.05 and dragging up dollies the other
                    // way.
                    float dollyY = (e.Location.Y - m_lastMousePosition.Y) * dollyScale;
                    this.dolly(dollyY, false, true);
                }
            }

            // The base handler runs after the movement code, which reads m_lastMousePosition from
            // the previous event.
            base.OnMouseMove(sender, e);
        }
    }
}
