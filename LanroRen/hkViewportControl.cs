/*
 * A Windows Forms control that hosts a Havok graphics window on its own native handle and draws a
 * display world into it. Initialize creates the window, font and a default orbit camera, and must
 * run before Render or before setting a non-null Camera. Each Render call locks the shared display
 * context, updates the camera and clears the buffers. It then raises the three render events
 * around the world drawing, adds the optional axis, origin and FPS overlays, and swaps the
 * buffers. Deinitialize releases these objects in the order camera, font, context, window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using Havok.Graphics;

namespace LanroRen
{
    public class hkViewportControl : UserControl
    {
        /// <summary>
        /// Null until Initialize and again after Deinitialize; Render and SetClearColor check it
        /// and do nothing while it is null.
        /// </summary>
        private hkgWindowCLR            m_window;        
        private hkgFontCLR              m_font;
        private hkgDisplayContextCLR    m_context;

        private bool                    m_renderAxis    = true;
        private bool                    m_renderOrigin  = true;
        private bool                    m_renderFps     = false;

        private hkViewportCamera        m_camera;
        private hkOrbitCamera           m_defaultCamera;

        /// <summary>
        /// Measures the time from one RenderFps call to the next, because it is reset and restarted
        /// at the end of each call.
        /// </summary>
        private Stopwatch               m_fpsTimer      = new Stopwatch();
        /// <summary>
        /// Holds the smoothed frame time in seconds from the previous RenderFps call, starting at
        /// zero.
        /// </summary>
        public  double                  m_lastFrameTime = 0;

        private System.ComponentModel.IContainer components = null;

        public delegate void RenderHandler( object sender,
                                            hkgDisplayContextCLR displayContext,
                                            hkgFontCLR font);

        /// <summary>
        /// Each event starts with an empty handler, so Render can raise it without a null check.
        /// </summary>
        public event RenderHandler PreDisplayObjectsRender = (sender, context, font) => { };
        public event RenderHandler PostDisplayObjectsRender = (sender, context, font) => { };
        public event RenderHandler PreBufferSwapRender = (sender, context, font) => { };


        public hkgFontCLR DisplayFont
        {
            get { return m_font; }
        }
        
        public hkgDisplayContextCLR DisplayContext
        {
            get { return m_context; }
        }
        
        public bool DrawAxis
        {
            get { return m_renderAxis; }
            set { m_renderAxis = value; }
        }

        public bool DrawOrigin
        {
            get { return m_renderOrigin; }
            set { m_renderOrigin = value; }
        }
        public bool DrawFps
        {
            get
            {
                return m_renderFps;
            }
            set
            {
                m_renderFps = value;
            }
        }
        
        public hkViewportCamera Camera
        {
            get { return m_camera; }
            // Disconnects user input from the old camera before switching. A non-null camera is
            // pushed to viewport 0 and then receives input. This dereferences m_window, so it
            // needs Initialize to have run. Assigning null disconnects input but does not call
            // setCamera.
            set
            {
                if( m_camera == value )
                {
                    return;
                }

                if( m_camera != null )
                {
                    hkUserInputControlListenerUtils.Disconnect(this, m_camera);
                    m_camera = null;
                }
                m_camera = value;
                if( m_camera != null )
                {
                    hkgViewportCLR viewport = m_window.getViewport(0);
                     viewport.setCamera(value);
                     // The wrapper returned by getViewport is disposed once the camera is set;
                     // Render does the same with its own wrapper.
                     viewport.Dispose();
                    hkUserInputControlListenerUtils.Connect(this, m_camera);
                }
            }
        }
        
        public hkOrbitCamera DefaultCamera
        {
            get { return m_defaultCamera; }
        }

        public hkgViewportCLR ViewportCLR
        {
            get
            {
                if( m_window != null )
                {
                    // Returns a new wrapper from getViewport(0) on each call, or null before
                    // Initialize.
                    return m_window.getViewport(0);
                }
                return null;
            }
        }

        public bool IsViewportNull
        {
            get
            {
                if( m_window != null )
                {
                    // True when there is no window or the window has no viewports.
                    return m_window.getNumViewports() > 0 ? false : true;
                }
                else
                {
                    return true;
                }
            }
        }

        public hkViewportControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Reading Handle makes WinForms create the native window if it does not exist yet, so the
        /// Havok window can be bound to it.
        /// </summary>
        public void Initialize()
        {
            ////
            // Create the havok window corresponding to this control
            ////
            
            m_window = new hkgWindowCLR(this.Handle);            
            m_window.setWantDrawHavokLogo(false);
            m_window.setWantViewportBorders(false);
            m_window.setShadowMapMode(hkgWindowCLR.ShadowMapMode.SHADOWMAP_OFF);
            m_window.setShadowMapSplits(0);
            // Forwards every resize of the control to the Havok window.
            this.Resize += new EventHandler(m_window.eventResize);

            ////
            // Set the clear color
            ////
            SetClearColor();

            ////
            // Setup the font
            ////
            
            m_context = m_window.getContext();
            // The font is loaded into the graphics context, so this is done while the context is
            // locked.
            m_context.lockContext();
            {
                // A font object that already exists is reused and only reloaded.
                if(m_font == null)
                    m_font  = new hkgFontCLR();
                m_font.loadFromBuiltin(m_context, false);
            }
            m_context.unlockContext();

            ////
            // Setup a default camera
            ////

            hkgVector3CLR from  = new hkgVector3CLR();
            hkgVector3CLR to    = new hkgVector3CLR();
            hkgVector3CLR up    = new hkgVector3CLR();

            // The default view looks from (10, 5, 5) toward the origin with Z as the up axis.
            from.set( 10, 5, 5 );
            to.set  ( 0,  0, 0 );
            up.set  ( 0,  0, 1 );

            m_defaultCamera = new hkOrbitCamera(up);
            m_defaultCamera.setFrom(from);
            m_defaultCamera.setTo(to);
            m_defaultCamera.setUp(up);
            m_defaultCamera.setNear(0.001f);
            m_defaultCamera.setFar(1000.0f);
            m_defaultCamera.computeModelView(false);
            // Assigning through the property, not the field, also sets the viewport camera and
            // connects input.
            Camera = m_defaultCamera;
        }

        /// <summary>
        /// Reads the background color from the scheme, so calling it again picks up a changed
        /// scheme. It does nothing before Initialize.
        /// </summary>
        public void SetClearColor()
        {
            if (m_window == null)
            {
                return;
            }

            hkgVector3CLR clearColorVector = new hkgVector3CLR();
            System.Drawing.Color clearColor = hkColors.ColorScheme.Viewport_BackgroundColor;
            // Scales the 0 to 255 channels to the 0 to 1 range the window expects, for example 128
            // becomes about 0.502.
            clearColorVector.set(clearColor.R / 255f, clearColor.G / 255f, clearColor.B / 255f);
            m_window.setClearColor(clearColorVector);
        }
        
        public void Deinitialize()
        {
            if( m_defaultCamera != null)
            {
                // The default camera is detached through the property before disposal, so its
                // input listener is disconnected first. Any other camera that is assigned stays
                // assigned.
                if( m_camera == m_defaultCamera )
                {
                    Camera = null;
                }
                m_defaultCamera.Dispose();
                m_defaultCamera = null;
            }
            
            if( m_font != null)
            {
                m_font.Dispose();
                m_font = null;
            }

            if( m_context != null )
            {
                m_context.Dispose();
                m_context = null;
            }

            if( m_window != null )
            {
                // Removing a newly built delegate works because delegate equality compares target
                // and method.
                this.Resize -= new EventHandler(m_window.eventResize);
                m_window.Dispose();
                m_window = null;
            }
        }

        /// <summary>
        /// Returns silently before Initialize. Otherwise m_camera is dereferenced, so a camera must
        /// be assigned.
        /// </summary>
        public void Render(hkDisplayWorld world)
        {
            if (m_window == null)
            {
                return;
            }

            /////
            // Clear the buffers
            /////
            
            m_context.lockContext();

            hkgViewportCLR viewport = m_window.getViewport(0);
            
            /////
            // Compute the camera
            /////

            m_camera.OnPreRender();
            m_camera.computeModelView(false);
            m_camera.computeProjection();

            // When clearBuffers returns false, all drawing and events are skipped, but the buffers
            // are still swapped and the context unlocked.
            if (m_window.clearBuffers())
            {
                viewport.setAsCurrent(m_context);

                // Handlers run with the viewport current and the context locked, in this order:
                // PreDisplayObjectsRender, world objects, PostDisplayObjectsRender, overlays and
                // debug data, PreBufferSwapRender.
                PreDisplayObjectsRender(this, m_context, m_font);

                /////
                // Draw the display world objects
                /////
                if( world != null )
                {
                    world.Render(m_context, m_font);
                }

                PostDisplayObjectsRender(this, m_context, m_font);

                // Post effects are applied after the world and the Post event. The axis, origin,
                // FPS text and debug data are drawn afterwards.
                m_window.applyPostEffects();

                /////
                // Draw the axis
                /////
                
                if( m_renderAxis )
                    RenderAxis(viewport);

                /////
                // Draw the origin
                /////
                if( m_renderOrigin )
                    RenderOrigin();
                
                /////
                // Draw the FPS
                /////
                if( m_renderFps )
                    RenderFps();
                
                /////
                // Draw debug geometry
                /////
                if( world != null )
                {
                    world.RenderDebugData(m_context, m_font);
                }

                m_camera.OnPostRender();

                PreBufferSwapRender(this, m_context, m_font);
            }

            /////
            // Swap the buffers
            /////
            
            m_window.swapBuffers();
            m_context.unlockContext();
            viewport.Dispose();
        }

        /// <summary>
        /// Draws a small labelled frame fixed to the screen position (50, 50).
        /// </summary>
        private void RenderAxis(hkgViewportCLR viewport)
        {
            hkDisplayContextUtil.PushState(m_context);
            m_context.setLightingState(false);
            m_context.setBlendState(false);
            m_context.setCullFaceState(false);
            // Depth reads are off, so the overlay is not hidden by scene geometry.
            m_context.setDepthReadState(false);

            /////
            // Get the intersection between the bottom left corner and the origin
            /////

            hkgVector3CLR near = new hkgVector3CLR();
            hkgVector3CLR far = new hkgVector3CLR();

            // Unprojecting the same pixel at depth 0 and depth 1 gives the ray through it. Point
            // 0.25 of the way from near to far is used as the world position of the frame.
            m_camera.unProjectExact(50, 50, 0.0f, viewport.getWidth(), viewport.getHeight(), ref near);
            m_camera.unProjectExact(50, 50, 1.0f, viewport.getWidth(), viewport.getHeight(), ref far);

            hkgVector3CLR position = new hkgVector3CLR();
            position.setInterpolate(near, far, 0.25f);

            hkgMatrix4CLR transform = new hkgMatrix4CLR();
            transform.setIdentity();
            // An identity matrix with only the translation column set places the frame at that
            // point with world-aligned axes.
            transform.m03 = position.X;
            transform.m13 = position.Y;
            transform.m23 = position.Z;

            /////
            // Draw a frame
            /////

            m_context.beginGroup(hkgDisplayContextCLR.ImmGroup.ImmOverlay);

            hkgVector3CLR markerToEye = new hkgVector3CLR();
            markerToEye.setSub(m_camera.getFrom(), position);
            // The scale is derived from the distance between the eye and the frame, a size of 32
            // and the viewport height. This makes it follow the camera distance rather than being
            // a fixed world size.
            float scale = m_camera.computeIconVerticalDrawSize(markerToEye.len(), 32, viewport.getHeight());

            hkRenderPrimitiveUtils.RenderFrame(m_context, transform, scale);
            m_context.endGroup(false);

            /////
            // Axis should be labeled
            /////

            List<hkgVector3CLR> positions = new List<hkgVector3CLR>();

            hkgVector3CLR xPos = new hkgVector3CLR();
            hkgVector3CLR yPos = new hkgVector3CLR();
            hkgVector3CLR zPos = new hkgVector3CLR();

            // Each label sits at the tip of its axis, one scale unit along it, moved by the same
            // transform as the frame.
            xPos.set(scale, 0, 0);
            yPos.set(0, scale, 0);
            zPos.set(0, 0, scale);

            xPos.transform(transform);
            yPos.transform(transform);
            zPos.transform(transform);

            positions.Add(xPos);
            positions.Add(yPos);
            positions.Add(zPos);

            List<hkgVector4CLR> colors = new List<hkgVector4CLR>();

            hkgVector4CLR col0 = new hkgVector4CLR();
            hkgVector4CLR col1 = new hkgVector4CLR();
            hkgVector4CLR col2 = new hkgVector4CLR();

            col0.set(1, 0, 0, 1); // red
            col1.set(0, 1, 0, 1); // green
            col2.set(0, 0, 1, 1); // blue

            colors.Add(col0);
            colors.Add(col1);
            colors.Add(col2);

            List<string> strings = new List<string>();

            // The positions, colors and strings lists are parallel: index 0 is X in red, 1 is Y in
            // green, 2 is Z in blue.
            strings.Add("X");
            strings.Add("Y");
            strings.Add("Z");

            hkRenderPrimitiveUtils.RenderStrings(m_context, m_font, positions, colors, strings);

            // Pops the state pushed at the start, so the lighting, blend, cull and depth changes
            // do not leak into later drawing.
            hkDisplayContextUtil.PopState(m_context);
        }
        
        /// <summary>
        /// Draws a frame of size 0.5 at the world origin, using the same overlay state as the axis.
        /// </summary>
        private void RenderOrigin()
        {
            hkDisplayContextUtil.PushState(m_context);
            m_context.setLightingState(false);
            m_context.setBlendState(false);
            m_context.setCullFaceState(false);
            m_context.setDepthReadState(false);
            {
                m_context.beginGroup(hkgDisplayContextCLR.ImmGroup.ImmOverlay);
                {
                    hkgMatrix4CLR m = new hkgMatrix4CLR();
                    m.setIdentity();
                    hkRenderPrimitiveUtils.RenderFrame(m_context, m, 0.5f);
                }
                m_context.endGroup(false);
            }
            hkDisplayContextUtil.PopState(m_context);
        }

        private void RenderFps()
        {
            hkDisplayContextUtil.PushState(m_context);
            m_context.setLightingState(false);
            m_context.setBlendState(false);
            m_context.setCullFaceState(false);
            m_context.setDepthReadState(false);
            {
                // The first call, with the timer never started, sees zero elapsed time and uses
                // 1.0 second instead, avoiding a division by zero.
                double frameTime = m_fpsTimer.Elapsed.TotalSeconds == 0? 1.0:m_fpsTimer.Elapsed.TotalSeconds;
                // Exponential smoothing gives the new sample a weight of about 0.1. On the first
                // call 0.1 × 1.0 + 0 gives 0.1 seconds and shows 10.0 FPS. With a previous value
                // of 0.02 and a sample of 0.03, the result is 0.021 seconds, about 47.6 FPS.
                frameTime = frameTime*(1.0f - 0.9f) + m_lastFrameTime*0.9f;
                m_lastFrameTime = frameTime;

                string fpsText = string.Format("    FPS:{0:0.0}", 1.0 / frameTime);
                // The text is anchored 125 pixels left of the right edge at the bottom of the
                // control.
                hkRenderPrimitiveUtils.RenderString2d(m_context, m_font, new Point(this.Width - 125, this.Height), Color.Black, fpsText);
                m_fpsTimer.Reset();
                m_fpsTimer.Start();
            }
            hkDisplayContextUtil.PopState(m_context);
        }

        /// <summary>
        /// Only disposes designer components; the Havok objects are released through Deinitialize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // hkViewportControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.Name = "hkViewportControl";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
