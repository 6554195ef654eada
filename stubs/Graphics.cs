// A plain stand-in for the renderer library that the viewport code calls (the hkg*CLR types), which
// can't be had here. Its math is real: vectors, matrices, boxes, and the camera's view, projection
// and unprojection. Windows, contexts, viewports, display worlds, objects, geometry, materials,
// lights, fonts and post effects keep the state that callers set and read back, and picking is done
// for real on that state. It draws nothing: swapBuffers only clears the control to the window's
// clear colour. The vertices and texts sent through a context during a frame are kept until the
// next frame starts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Havok.Graphics
{
    public struct hkgVector3CLR
    {
        public float X, Y, Z;

        public float this[int i]
        {
            get { return i == 0 ? X : i == 1 ? Y : Z; }
            set
            {
                if (i == 0) X = value;
                else if (i == 1) Y = value;
                else Z = value;
            }
        }

        public void set(float x, float y, float z) { X = x; Y = y; Z = z; }
        public void setZero() { set(0, 0, 0); }
        public void setAdd(hkgVector3CLR a, hkgVector3CLR b) { set(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public void setSub(hkgVector3CLR a, hkgVector3CLR b) { set(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public void setMult(hkgVector3CLR v, float s) { set(v.X * s, v.Y * s, v.Z * s); }
        public void setCross(hkgVector3CLR a, hkgVector3CLR b) { set(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        public void setInterpolate(hkgVector3CLR a, hkgVector3CLR b, float t) { set(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t); }
        public void add(hkgVector3CLR v) { setAdd(this, v); }
        public void sub(hkgVector3CLR v) { setSub(this, v); }
        public void mult(float s) { setMult(this, s); }
        public float dot(hkgVector3CLR v) { return X * v.X + Y * v.Y + Z * v.Z; }
        public float lenSqrd() { return dot(this); }
        public float len() { return (float)Math.Sqrt(lenSqrd()); }

        /// <summary>
        /// A zero vector stays zero.
        /// </summary>
        public void normalize()
        {
            float l = len();
            if (l > 0) mult(1 / l);
        }

        public bool isOk() { return Finite(X) && Finite(Y) && Finite(Z); }
        static bool Finite(float f) { return !float.IsNaN(f) && !float.IsInfinity(f); }

        /// <summary>
        /// The index of the component with the largest magnitude.
        /// </summary>
        public int getMajorAxis()
        {
            float x = Math.Abs(X), y = Math.Abs(Y), z = Math.Abs(Z);
            return x >= y ? (x >= z ? 0 : 2) : (y >= z ? 1 : 2);
        }

        /// <summary>
        /// Transforms this point by m, translation included.
        /// </summary>
        public void transform(hkgMatrix4CLR m)
        {
            set(m.m00 * X + m.m01 * Y + m.m02 * Z + m.m03,
                m.m10 * X + m.m11 * Y + m.m12 * Z + m.m13,
                m.m20 * X + m.m21 * Y + m.m22 * Z + m.m23);
        }

        /// <summary>
        /// Gives two unit vectors at right angles to v and to each other.
        /// </summary>
        public static void computePerpendicularVectors(hkgVector3CLR v, ref hkgVector3CLR a, ref hkgVector3CLR b)
        {
            hkgVector3CLR other = new hkgVector3CLR();
            other[(v.getMajorAxis() + 1) % 3] = 1;
            a.setCross(v, other);
            a.normalize();
            b.setCross(v, a);
            b.normalize();
        }
    }

    public struct hkgVector4CLR
    {
        public float X, Y, Z, W;

        public void set(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public void setOne() { set(1, 1, 1, 1); }
        public void fromColor(System.Drawing.Color c) { set(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f); }
    }

    /// <summary>
    /// mRC is row R, column C. Points are column vectors, so the translation is in column 3.
    /// </summary>
    public struct hkgMatrix4CLR
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        public void setIdentity() { FromArray(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }

        public hkgVector3CLR getTranslation()
        {
            hkgVector3CLR t = new hkgVector3CLR();
            t.set(m03, m13, m23);
            return t;
        }

        public void setTranslation(hkgVector3CLR t) { m03 = t.X; m13 = t.Y; m23 = t.Z; }

        /// <summary>
        /// Sets this to a * b; either may be this matrix.
        /// </summary>
        public void setMult(hkgMatrix4CLR a, hkgMatrix4CLR b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            FromArray(r);
        }

        /// <summary>
        /// Sets this to the inverse of m by Gauss-Jordan elimination. A pivot no larger than
        /// tolerance counts as singular and leaves this matrix unchanged.
        /// </summary>
        public void setInvert(hkgMatrix4CLR m, float tolerance)
        {
            float[] a = m.ToArray();
            hkgMatrix4CLR id = new hkgMatrix4CLR();
            id.setIdentity();
            float[] r = id.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                if (Math.Abs(a[p * 4 + c]) <= tolerance) return;
                for (int j = 0; j < 4; j++)
                {
                    float t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                float d = a[c * 4 + c];
                for (int j = 0; j < 4; j++) { a[c * 4 + j] /= d; r[c * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    float f = a[i * 4 + c];
                    if (i == c || f == 0) continue;
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[c * 4 + j]; r[i * 4 + j] -= f * r[c * 4 + j]; }
                }
            }
            FromArray(r);
        }

        /// <summary>
        /// A rotation by angle radians about axis, counter-clockwise looking down the axis.
        /// </summary>
        public static hkgMatrix4CLR buildRotation(hkgVector3CLR axis, float angle)
        {
            axis.normalize();
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
            float x = axis.X, y = axis.Y, z = axis.Z;
            hkgMatrix4CLR m = new hkgMatrix4CLR();
            m.FromArray(new float[] {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0,
                0, 0, 0, 1 });
            return m;
        }

        internal float[] ToArray() { return new float[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 }; }

        internal void FromArray(float[] e)
        {
            m00 = e[0]; m01 = e[1]; m02 = e[2]; m03 = e[3];
            m10 = e[4]; m11 = e[5]; m12 = e[6]; m13 = e[7];
            m20 = e[8]; m21 = e[9]; m22 = e[10]; m23 = e[11];
            m30 = e[12]; m31 = e[13]; m32 = e[14]; m33 = e[15];
        }
    }

    public class hkgAabbCLR : IDisposable
    {
        hkgVector3CLR m_min, m_max;

        public hkgAabbCLR()
        {
            m_min.set(float.MaxValue, float.MaxValue, float.MaxValue);
            m_max.set(-float.MaxValue, -float.MaxValue, -float.MaxValue);
        }

        public void addPoint(hkgVector3CLR p)
        {
            for (int i = 0; i < 3; i++)
            {
                m_min[i] = Math.Min(m_min[i], p[i]);
                m_max[i] = Math.Max(m_max[i], p[i]);
            }
        }

        public hkgVector3CLR getMin() { return m_min; }
        public hkgVector3CLR getMax() { return m_max; }

        public hkgVector3CLR getCentroid()
        {
            hkgVector3CLR c = new hkgVector3CLR();
            c.setInterpolate(m_min, m_max, 0.5f);
            return c;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// A perspective camera. computeModelView and computeProjection take the current settings;
    /// project, unProject and the get*(ref) directions use what they took last.
    /// </summary>
    public class hkgCameraCLR : IDisposable
    {
        public enum HandednessMode
        {
            HandednessModeRight,
            HandednessModeLeft,
        }

        hkgVector3CLR m_from, m_to, m_up;
        float m_near = 0.1f, m_far = 1000, m_fov = 45;
        HandednessMode m_handedness;
        string m_name = "";

        /// <summary>
        /// The viewport showing this camera; its size gives the aspect ratio.
        /// </summary>
        internal hkgViewportCLR m_viewport;

        hkgVector3CLR m_eye, m_dir, m_right, m_viewUp;
        float m_tanHalfFov, m_aspect, m_projNear, m_projFar;

        public hkgCameraCLR()
        {
            m_from.set(0, 0, 1);
            m_up.set(0, 1, 0);
            computeModelView(false);
            computeProjection();
        }

        public void Dispose() { }

        public void setCameraName(string name) { m_name = name; }
        public string getCameraName() { return m_name; }
        public hkgVector3CLR getFrom() { return m_from; }
        public hkgVector3CLR getTo() { return m_to; }
        public hkgVector3CLR getUp() { return m_up; }
        public void getFrom(ref hkgVector3CLR v) { v = m_from; }
        public void getTo(ref hkgVector3CLR v) { v = m_to; }
        public void setFrom(hkgVector3CLR v) { m_from = v; }
        public void setTo(hkgVector3CLR v) { m_to = v; }
        public void setUp(hkgVector3CLR v) { m_up = v; }
        public float getNear() { return m_near; }
        public float getFar() { return m_far; }
        public void setNear(float n) { m_near = n; }
        public void setFar(float f) { m_far = f; }

        /// <summary>
        /// The vertical field of view in degrees.
        /// </summary>
        public float getFOV() { return m_fov; }
        public void setFOV(float degrees) { m_fov = degrees; }

        /// <summary>
        /// Left-handed mode mirrors the view horizontally: right becomes up x dir.
        /// </summary>
        public HandednessMode getHandednessMode() { return m_handedness; }
        public void setHandednessMode(HandednessMode mode) { m_handedness = mode; }

        /// <summary>
        /// The view direction, screen right and screen up, as last computed.
        /// </summary>
        public void getDir(ref hkgVector3CLR v) { v = m_dir; }
        public void getRight(ref hkgVector3CLR v) { v = m_right; }
        public void getUp(ref hkgVector3CLR v) { v = m_viewUp; }

        /// <summary>
        /// Takes the eye and its unit axes from from, to, up and the handedness. The flag is not
        /// used here.
        /// </summary>
        public void computeModelView(bool flag)
        {
            m_eye = m_from;
            Axes(out m_dir, out m_right, out m_viewUp);
        }

        /// <summary>
        /// Takes the field of view, near and far planes, and the aspect ratio of the camera's
        /// viewport (1 without one).
        /// </summary>
        public void computeProjection()
        {
            m_tanHalfFov = (float)Math.Tan(m_fov * Math.PI / 360);
            m_aspect = m_viewport != null && m_viewport.getHeight() > 0 ? (float)m_viewport.getWidth() / m_viewport.getHeight() : 1;
            m_projNear = m_near;
            m_projFar = m_far;
        }

        /// <summary>
        /// Gives pixel x, pixel y counted from the bottom, and depth: 0 on the near plane, 1 on the
        /// far plane, more beyond it.
        /// </summary>
        public void project(float x, float y, float z, int width, int height, ref hkgVector3CLR result)
        {
            hkgVector3CLR p = new hkgVector3CLR();
            p.set(x, y, z);
            p.sub(m_eye);
            float d = p.dot(m_dir);
            float sx = p.dot(m_right) / (d * m_tanHalfFov * m_aspect);
            float sy = p.dot(m_viewUp) / (d * m_tanHalfFov);
            result.set((sx + 1) * 0.5f * width, (sy + 1) * 0.5f * height, m_projFar * (d - m_projNear) / (d * (m_projFar - m_projNear)));
        }

        /// <summary>
        /// The inverse of project: the world point under pixel (x, y from the bottom) at depth.
        /// </summary>
        public void unProject(int x, int y, float depth, int width, int height, ref hkgVector3CLR result)
        {
            float d = m_projFar * m_projNear / (m_projFar - depth * (m_projFar - m_projNear));
            float sx = (2f * x / width - 1) * d * m_tanHalfFov * m_aspect;
            float sy = (2f * y / height - 1) * d * m_tanHalfFov;
            result = m_eye;
            result.add(Scaled(m_dir, d));
            result.add(Scaled(m_right, sx));
            result.add(Scaled(m_viewUp, sy));
        }

        public void unProjectExact(int x, int y, float depth, int width, int height, ref hkgVector3CLR result)
        {
            unProject(x, y, depth, width, height, ref result);
        }

        /// <summary>
        /// The world height that covers the given pixels of a viewport that high at distance.
        /// </summary>
        public float computeIconVerticalDrawSize(float distance, int pixels, int viewportHeight)
        {
            return 2 * distance * (float)Math.Tan(m_fov * Math.PI / 360) * pixels / viewportHeight;
        }

        /// <summary>
        /// Moves the eye away from the target by amount (towards it when negative), and the target
        /// with it when moveTo is set.
        /// </summary>
        public void dolly(float amount, bool moveTo, bool updateView)
        {
            hkgVector3CLR back = new hkgVector3CLR();
            back.setSub(m_from, m_to);
            back.normalize();
            Move(Scaled(back, amount), moveTo, updateView);
        }

        /// <summary>
        /// Moves the eye by dx along screen right and dy along screen up, and the target with it
        /// when moveTo is set.
        /// </summary>
        public void pan(float dx, float dy, bool moveTo, bool updateView)
        {
            hkgVector3CLR dir, right, up;
            Axes(out dir, out right, out up);
            hkgVector3CLR offset = Scaled(right, dx);
            offset.add(Scaled(up, dy));
            Move(offset, moveTo, updateView);
        }

        /// <summary>
        /// A camera for a light's shadow map: it looks along the light's direction at the centre of
        /// the box, from outside the box.
        /// </summary>
        public static hkgCameraCLR createFixedShadowFrustumCamera(hkgLightCLR light, hkgAabbCLR bounds, bool flag, float a, float b)
        {
            hkgCameraCLR camera = new hkgCameraCLR();
            hkgVector3CLR size = new hkgVector3CLR(), up = new hkgVector3CLR(), side = new hkgVector3CLR();
            size.setSub(bounds.getMax(), bounds.getMin());
            float radius = size.len() * 0.5f;
            hkgVector3CLR dir = light.m_direction;
            dir.normalize();
            hkgVector3CLR.computePerpendicularVectors(dir, ref up, ref side);
            camera.m_to = bounds.getCentroid();
            camera.m_from.setSub(camera.m_to, Scaled(dir, 2 * radius));
            camera.m_up = up;
            camera.m_near = radius;
            camera.m_far = 3 * radius;
            camera.computeModelView(false);
            camera.computeProjection();
            return camera;
        }

        void Axes(out hkgVector3CLR dir, out hkgVector3CLR right, out hkgVector3CLR up)
        {
            dir = new hkgVector3CLR();
            dir.setSub(m_to, m_from);
            dir.normalize();
            right = new hkgVector3CLR();
            right.setCross(dir, m_up);
            right.normalize();
            up = new hkgVector3CLR();
            up.setCross(right, dir);
            if (m_handedness == HandednessMode.HandednessModeLeft) right.mult(-1);
        }

        void Move(hkgVector3CLR offset, bool moveTo, bool updateView)
        {
            m_from.add(offset);
            if (moveTo) m_to.add(offset);
            if (updateView) computeModelView(false);
        }

        static hkgVector3CLR Scaled(hkgVector3CLR v, float s)
        {
            v.mult(s);
            return v;
        }
    }

    /// <summary>
    /// A window over a control: one perspective viewport and an orthographic view, both the
    /// control's size, and one display context.
    /// </summary>
    public class hkgWindowCLR : IDisposable
    {
        public enum ShadowMapMode
        {
            SHADOWMAP_OFF,
            HKG_SHADOWMAP_GLOBAL
        }

        readonly Control m_control;
        readonly hkgViewportCLR m_viewport, m_orthoView;
        readonly hkgDisplayContextCLR m_context;
        internal hkgVector3CLR m_clearColor;
        internal ShadowMapMode m_shadowMapMode;
        internal hkgCameraCLR m_shadowCamera;

        public hkgWindowCLR(IntPtr hwnd)
        {
            m_control = Control.FromHandle(hwnd);
            m_viewport = new hkgViewportCLR(this, hkgDisplayContextCLR.Lighting | hkgDisplayContextCLR.DepthRead);
            m_orthoView = new hkgViewportCLR(this, 0);
            eventResize(this, EventArgs.Empty);
            m_context = new hkgDisplayContextCLR(this);
        }

        public void Dispose() { }

        // The logo, borders and shadow map layout only change what a frame would show.
        public void setWantDrawHavokLogo(bool want) { }
        public void setWantViewportBorders(bool want) { }
        public void setShadowMapSplits(int splits) { }
        public void setShadowMapSize(int size) { }

        public void setShadowMapMode(ShadowMapMode mode) { setShadowMapMode(mode, null); }

        public void setShadowMapMode(ShadowMapMode mode, hkgCameraCLR camera)
        {
            m_shadowMapMode = mode;
            m_shadowCamera = camera;
        }

        /// <summary>
        /// Sizes both viewports to the control.
        /// </summary>
        public void eventResize(object sender, EventArgs e)
        {
            m_viewport.m_width = m_orthoView.m_width = m_control.ClientSize.Width;
            m_viewport.m_height = m_orthoView.m_height = m_control.ClientSize.Height;
        }

        public void setClearColor(hkgVector3CLR color) { m_clearColor = color; }
        public hkgDisplayContextCLR getContext() { return m_context; }
        public hkgViewportCLR getViewport(int index) { return index == 0 ? m_viewport : null; }
        public int getNumViewports() { return 1; }
        public hkgViewportCLR getWindowOrthoView() { return m_orthoView; }

        /// <summary>
        /// Starts a frame; false when the window has no area to draw into.
        /// </summary>
        public bool clearBuffers()
        {
            m_context.m_frame.Clear();
            return m_viewport.m_width > 0 && m_viewport.m_height > 0;
        }

        // No post effect is ever added to a window, so there is none to apply.
        public void applyPostEffects() { }

        /// <summary>
        /// Shows the frame, which here is the control cleared to the clear colour.
        /// </summary>
        public void swapBuffers()
        {
            using (System.Drawing.Graphics g = m_control.CreateGraphics())
            {
                g.Clear(System.Drawing.Color.FromArgb(Byte(m_clearColor.X), Byte(m_clearColor.Y), Byte(m_clearColor.Z)));
            }
        }

        static int Byte(float c) { return (int)Math.Round(Math.Max(0, Math.Min(1, c)) * 255); }
    }

    public class hkgDisplayContextCLR : IDisposable
    {
        [Flags]
        public enum EnabledState
        {
            stateCullFaces = 4,
            HKG_WIREFRAME = 16
        }

        internal const EnabledState Lighting = (EnabledState)1, Blending = (EnabledState)2, DepthRead = (EnabledState)8;

        public enum CullFaceMode
        {
            modeCullCounterClockwiseFaces,
            modeCullClockwiseFaces
        }

        public enum BlendMode
        {
            BLEND_SRC_ALPHA
        }

        public enum ImmGroup
        {
            ImmOverlay,
            HKG_IMM_LINES,
            LINE_LIST,
            TRIANGLE_LIST
        }

        /// <summary>
        /// A vertex sent in a group, or a text (with its pixel position) rendered by a font.
        /// </summary>
        internal struct Emitted
        {
            public ImmGroup Group;
            public hkgVector3CLR Position;
            public hkgVector4CLR Color;
            public string Text;
        }

        /// <summary>
        /// What was sent since the frame began.
        /// </summary>
        internal readonly List<Emitted> m_frame = new List<Emitted>();
        internal hkgViewportCLR m_viewport;
        readonly hkgWindowCLR m_owner;
        EnabledState m_state = Lighting | DepthRead;
        CullFaceMode m_cullFaceMode;
        BlendMode m_blendMode;
        ImmGroup m_group;
        hkgVector4CLR m_color;

        internal hkgDisplayContextCLR(hkgWindowCLR owner)
        {
            m_owner = owner;
            m_viewport = owner.getViewport(0);
        }

        public void Dispose() { }

        public EnabledState getEnabledState() { return m_state; }
        public CullFaceMode getCullfaceMode() { return m_cullFaceMode; }
        public BlendMode getBlendMode() { return m_blendMode; }

        public void matchState(EnabledState state, CullFaceMode cullFaceMode, BlendMode blendMode)
        {
            m_state = state;
            m_cullFaceMode = cullFaceMode;
            m_blendMode = blendMode;
        }

        /// <summary>
        /// Re-entrant: one thread may lock again while it holds the lock.
        /// </summary>
        public void lockContext() { Monitor.Enter(this); }
        public void unlockContext() { Monitor.Exit(this); }

        public hkgWindowCLR getOwner() { return m_owner; }
        public hkgViewportCLR getCurrentViewport() { return m_viewport; }
        public void setLightingState(bool on) { SetState(Lighting, on); }
        public void setBlendState(bool on) { SetState(Blending, on); }
        public void setCullFaceState(bool on) { SetState(EnabledState.stateCullFaces, on); }
        public void setDepthReadState(bool on) { SetState(DepthRead, on); }
        public void setBlendMode(BlendMode mode) { m_blendMode = mode; }
        public void beginGroup(ImmGroup group) { m_group = group; }
        public void endGroup(bool flag) { }
        public void setCurrentColor4(hkgVector4CLR color) { m_color = color; }

        // Normals and materials only shade what would be drawn.
        public void setCurrentNormal(hkgVector3CLR normal) { }
        public void setCurrentMaterial(hkgMaterialCLR material, object textures) { }

        /// <summary>
        /// Sends a vertex in the current group and colour.
        /// </summary>
        public void setCurrentPosition(hkgVector3CLR position)
        {
            m_frame.Add(new Emitted { Group = m_group, Position = position, Color = m_color });
        }

        void SetState(EnabledState bit, bool on)
        {
            m_state = on ? m_state | bit : m_state & ~bit;
        }
    }

    public class hkgViewportCLR : IDisposable
    {
        readonly hkgWindowCLR m_owner;
        internal int m_width, m_height;
        hkgCameraCLR m_camera;
        hkgDisplayContextCLR.EnabledState m_desiredState;
        hkgDisplayContextCLR.CullFaceMode m_desiredCullFaceMode;

        internal hkgViewportCLR(hkgWindowCLR owner, hkgDisplayContextCLR.EnabledState desiredState)
        {
            m_owner = owner;
            m_desiredState = desiredState;
        }

        public void Dispose() { }

        public hkgCameraCLR getCamera() { return m_camera; }

        public void setCamera(hkgCameraCLR camera)
        {
            m_camera = camera;
            if (camera != null) camera.m_viewport = this;
        }

        public int getWidth() { return m_width; }
        public int getHeight() { return m_height; }
        public hkgWindowCLR getOwnerWindow() { return m_owner; }
        public hkgDisplayContextCLR.EnabledState getDesiredState() { return m_desiredState; }
        public void setDesiredState(hkgDisplayContextCLR.EnabledState state) { m_desiredState = state; }
        public hkgDisplayContextCLR.CullFaceMode getDesiredCullFaceMode() { return m_desiredCullFaceMode; }
        public void setDesiredCullFaceMode(hkgDisplayContextCLR.CullFaceMode mode) { m_desiredCullFaceMode = mode; }

        /// <summary>
        /// Makes this the context's viewport and gives the context this viewport's desired state.
        /// </summary>
        public void setAsCurrent(hkgDisplayContextCLR context)
        {
            context.m_viewport = this;
            context.matchState(m_desiredState, m_desiredCullFaceMode, context.getBlendMode());
        }

        /// <summary>
        /// Casts the ray under pixel (x, y from the bottom) from the near to the far plane against
        /// every triangle of the world's objects.
        /// </summary>
        public bool pick(int x, int y, hkgDisplayWorldCLR world, hkgViewportPickDataCLR pickData)
        {
            hkgVector3CLR start = new hkgVector3CLR(), end = new hkgVector3CLR();
            m_camera.unProject(x, y, 0, m_width, m_height, ref start);
            m_camera.unProject(x, y, 1, m_width, m_height, ref end);
            end.sub(start);
            return Pick(world, pickData, (hkgVector3CLR p0, hkgVector3CLR p1, hkgVector3CLR p2, out float s, out hkgVector3CLR at) =>
            {
                at = end;
                at.mult(s = RayHit(start, end, p0, p1, p2));
                at.add(start);
                return s >= 0;
            });
        }

        /// <summary>
        /// Picks every triangle with a corner inside the pixel rectangle from (x, y) to
        /// (x + dx, y + dy), y from the bottom, between the near and far planes.
        /// </summary>
        public bool pick(int x, int y, int dx, int dy, hkgDisplayWorldCLR world, hkgViewportPickDataCLR pickData)
        {
            int left = Math.Min(x, x + dx), right = Math.Max(x, x + dx), bottom = Math.Min(y, y + dy), top = Math.Max(y, y + dy);
            return Pick(world, pickData, (hkgVector3CLR p0, hkgVector3CLR p1, hkgVector3CLR p2, out float depth, out hkgVector3CLR at) =>
            {
                depth = float.MaxValue;
                at = p0;
                foreach (hkgVector3CLR p in new[] { p0, p1, p2 })
                {
                    hkgVector3CLR s = new hkgVector3CLR();
                    m_camera.project(p.X, p.Y, p.Z, m_width, m_height, ref s);
                    if (s.X >= left && s.X <= right && s.Y >= bottom && s.Y <= top && s.Z >= 0 && s.Z <= 1 && s.Z < depth)
                    {
                        depth = s.Z;
                        at = p;
                    }
                }
                return depth <= 1;
            });
        }

        delegate bool TriangleTest(hkgVector3CLR p0, hkgVector3CLR p1, hkgVector3CLR p2, out float depth, out hkgVector3CLR at);

        /// <summary>
        /// Fills pickData with every object that has a triangle passing the test, nearest first.
        /// </summary>
        static bool Pick(hkgDisplayWorldCLR world, hkgViewportPickDataCLR pickData, TriangleTest test)
        {
            float closest = float.MaxValue;
            for (int i = 0; i < world.m_objects.Count; i++)
            {
                List<hkgVector3CLR> t = world.m_objects[i].WorldTriangles();
                float nearest = float.MaxValue;
                for (int k = 0; k + 2 < t.Count; k += 3)
                {
                    float depth;
                    hkgVector3CLR at;
                    if (!test(t[k], t[k + 1], t[k + 2], out depth, out at)) continue;
                    pickData.m_numTrianglesHit++;
                    nearest = Math.Min(nearest, depth);
                    if (depth < closest)
                    {
                        closest = depth;
                        pickData.m_closestIndex = i;
                        pickData.m_closestPosition = at;
                    }
                }
                if (nearest < float.MaxValue) pickData.m_objects.Add(new hkgDisplayObjectPickDataCLR(i, nearest));
            }
            pickData.m_objects.Sort((a, b) => a.m_depth.CompareTo(b.m_depth));
            return pickData.m_numTrianglesHit > 0;
        }

        /// <summary>
        /// Where the segment from start along dir meets the triangle, as a fraction of dir; -1 if
        /// it misses.
        /// </summary>
        static float RayHit(hkgVector3CLR start, hkgVector3CLR dir, hkgVector3CLR p0, hkgVector3CLR p1, hkgVector3CLR p2)
        {
            hkgVector3CLR e1 = new hkgVector3CLR(), e2 = new hkgVector3CLR(), pv = new hkgVector3CLR(), tv = new hkgVector3CLR(), qv = new hkgVector3CLR();
            e1.setSub(p1, p0);
            e2.setSub(p2, p0);
            pv.setCross(dir, e2);
            float det = e1.dot(pv);
            if (det == 0) return -1;
            tv.setSub(start, p0);
            float u = tv.dot(pv) / det;
            qv.setCross(tv, e1);
            float v = dir.dot(qv) / det;
            float s = e2.dot(qv) / det;
            return u < 0 || v < 0 || u + v > 1 || s < 0 || s > 1 ? -1 : s;
        }
    }

    public class hkgViewportPickDataCLR : IDisposable
    {
        internal int m_closestIndex = -1, m_numTrianglesHit;
        internal hkgVector3CLR m_closestPosition;
        internal readonly List<hkgDisplayObjectPickDataCLR> m_objects = new List<hkgDisplayObjectPickDataCLR>();

        public void Dispose() { }

        public int getClosestObjectIndex() { return m_closestIndex; }
        public hkgVector3CLR getClosestObjectWorldPos() { return m_closestPosition; }
        public int getNumObjectPickDatas() { return m_objects.Count; }
        public hkgDisplayObjectPickDataCLR getObjectPickData(int i) { return m_objects[i]; }
        public int getNumTrianglesHit() { return m_numTrianglesHit; }
    }

    public class hkgDisplayObjectPickDataCLR : IDisposable
    {
        readonly int m_index;
        internal readonly float m_depth;

        internal hkgDisplayObjectPickDataCLR(int index, float depth)
        {
            m_index = index;
            m_depth = depth;
        }

        public void Dispose() { }

        public int getObjectIndex() { return m_index; }
    }

    public class hkgDisplayWorldCLR : IDisposable
    {
        internal readonly List<hkgDisplayObjectCLR> m_objects = new List<hkgDisplayObjectCLR>();
        readonly hkgLightManagerCLR m_lightManager = new hkgLightManagerCLR();

        public hkgDisplayWorldCLR(hkgDisplayContextCLR context, bool flag) { }

        public void Dispose() { }

        // Sorting only orders drawing.
        public void sortByMaterial(bool on) { }
        public void setAlphaDepthSortEnabled(bool on) { }

        public hkgLightManagerCLR getLightManager() { return m_lightManager; }
        public void addDisplayObject(hkgDisplayObjectCLR obj) { m_objects.Add(obj); }
        public hkgDisplayObjectCLR getDisplayObject(int i) { return i >= 0 && i < m_objects.Count ? m_objects[i] : null; }
        public int getNumDisplayObjects() { return m_objects.Count; }

        /// <summary>
        /// The index of the object, or of another wrapper of it; -1 if it is not in this world.
        /// </summary>
        public int findDisplayObject(hkgDisplayObjectCLR obj)
        {
            return m_objects.FindIndex(o => o.m_state == obj.m_state);
        }

        public hkgDisplayObjectCLR removeDisplayObject(hkgDisplayObjectCLR obj) { return removeDisplayObject(findDisplayObject(obj)); }

        public hkgDisplayObjectCLR removeDisplayObject(int i)
        {
            hkgDisplayObjectCLR obj = getDisplayObject(i);
            if (obj != null) m_objects.RemoveAt(i);
            return obj;
        }

        // Nothing is drawn.
        public void render(hkgDisplayContextCLR context, bool a, bool shadows, bool b) { }
    }

    public class hkgLightManagerCLR : IDisposable
    {
        internal readonly List<hkgLightCLR> m_lights = new List<hkgLightCLR>(), m_activeSet = new List<hkgLightCLR>();
        hkgVector3CLR m_ambient;

        public void Dispose() { }

        public hkgVector3CLR getSceneAmbient() { return m_ambient; }
        public void setSceneAmbient(hkgVector3CLR ambient) { m_ambient = ambient; }
        public int getNumLights() { return m_lights.Count; }
        public void addLight(hkgLightCLR light) { m_lights.Add(light); }

        public hkgLightCLR removeLight(int i)
        {
            if (i < 0 || i >= m_lights.Count) return null;
            hkgLightCLR light = m_lights[i];
            m_lights.RemoveAt(i);
            m_activeSet.Remove(light);
            return light;
        }

        /// <summary>
        /// The active set is every enabled light; the lights here reach everywhere.
        /// </summary>
        public void computeActiveSet(hkgVector3CLR position)
        {
            m_activeSet.Clear();
            m_activeSet.AddRange(m_lights.FindAll(l => l.m_enabled));
        }

        public int getActiveSetSize() { return m_activeSet.Count; }
    }

    public class hkgLightCLR : IDisposable
    {
        public enum LightType
        {
            HKG_LIGHT_TYPE_DIRECTIONAL
        }

        internal hkgVector3CLR m_direction;
        internal bool m_enabled;

        public void Dispose() { }

        // The type, position and colours only light what would be drawn.
        public void setType(LightType type) { }
        public void setPosition(hkgVector3CLR v) { }
        public void setDiffuse(hkgVector3CLR v) { }
        public void setSpecular(hkgVector3CLR v) { }

        public void setDirection(hkgVector3CLR v) { m_direction = v; }
        public void setDesiredEnabledState(bool enabled) { m_enabled = enabled; }
    }

    public class hkgDisplayObjectCLR : IDisposable
    {
        [Flags]
        public enum ObjectStatus
        {
            HKG_DISPLAY_CAST_SHADOWS = 1,
            HKG_DISPLAY_UNLIT = 2,
            HKG_DISPLAY_AFFECTED_BY_WORLD_LIGHTS = 4
        }

        /// <summary>
        /// Shared by every wrapper made from the same internal pointer.
        /// </summary>
        internal class State
        {
            public readonly List<hkgGeometryCLR> Geometry = new List<hkgGeometryCLR>();
            public hkgMatrix4CLR Transform;
            public ObjectStatus Flags = ObjectStatus.HKG_DISPLAY_CAST_SHADOWS;
            public hkgVector3CLR Min, Max;
            public IntPtr Pointer, UserPointer;
        }

        internal readonly State m_state;

        /// <summary>
        /// A new object has no geometry, an identity transform, and casts shadows.
        /// </summary>
        public hkgDisplayObjectCLR()
        {
            m_state = new State();
            m_state.Transform.setIdentity();
        }

        /// <summary>
        /// Another wrapper of the object that getInternalPtr gave the pointer of.
        /// </summary>
        public hkgDisplayObjectCLR(IntPtr ptr)
        {
            m_state = (State)GCHandle.FromIntPtr(ptr).Target;
        }

        public void Dispose() { }

        public IntPtr getInternalPtr()
        {
            if (m_state.Pointer == IntPtr.Zero)
            {
                m_state.Pointer = GCHandle.ToIntPtr(GCHandle.Alloc(m_state, GCHandleType.Weak));
            }
            return m_state.Pointer;
        }

        /// <summary>
        /// The world box of the object's triangles; a point at its position without any.
        /// </summary>
        public void computeAABB()
        {
            hkgAabbCLR box = new hkgAabbCLR();
            box.addPoint(m_state.Transform.getTranslation());
            List<hkgVector3CLR> t = WorldTriangles();
            if (t.Count > 0) box = new hkgAabbCLR();
            t.ForEach(box.addPoint);
            m_state.Min = box.getMin();
            m_state.Max = box.getMax();
        }

        public void getAABB(ref hkgVector3CLR min, ref hkgVector3CLR max)
        {
            min = m_state.Min;
            max = m_state.Max;
        }

        public void setStatusFlags(ObjectStatus flags) { m_state.Flags = flags; }
        public ObjectStatus getStatusFlags() { return m_state.Flags; }
        public int getNumGeometry() { return m_state.Geometry.Count; }
        public hkgGeometryCLR getGeometry(int i) { return m_state.Geometry[i]; }
        public void addGeometry(hkgGeometryCLR geometry) { m_state.Geometry.Add(geometry); }
        public hkgMatrix4CLR getTransform() { return m_state.Transform; }
        public void setTransform(hkgMatrix4CLR transform) { m_state.Transform = transform; }

        // Transparency only orders drawing.
        public void computeTransparency() { }

        /// <summary>
        /// Gives every material of the object this colour.
        /// </summary>
        public void setColor(hkgDisplayWorldCLR world, hkgVector4CLR color)
        {
            foreach (hkgGeometryCLR g in m_state.Geometry)
            {
                foreach (hkgMaterialFaceSetCLR set in g.m_sets)
                {
                    if (set.m_material != null) set.m_material.setDiffuseColor(color);
                }
            }
        }

        /// <summary>
        /// One user pointer per object, whatever the slot.
        /// </summary>
        public IntPtr getUserPointer() { return m_state.UserPointer; }
        public void setUserPointer(int slot, IntPtr ptr) { m_state.UserPointer = ptr; }

        /// <summary>
        /// The corners of every triangle in world space, three per triangle.
        /// </summary>
        internal List<hkgVector3CLR> WorldTriangles()
        {
            List<hkgVector3CLR> t = new List<hkgVector3CLR>();
            foreach (hkgGeometryCLR g in m_state.Geometry)
            {
                foreach (hkgMaterialFaceSetCLR set in g.m_sets)
                {
                    hkgVector3CLR[] p = set.m_faceSet.m_vertexSet.m_positions;
                    for (int i = 0; i < Math.Min(set.m_faceSet.m_numVerts, p.Length); i++)
                    {
                        hkgVector3CLR v = p[i];
                        v.transform(m_state.Transform);
                        t.Add(v);
                    }
                }
            }
            return t;
        }
    }

    public class hkgGeometryCLR : IDisposable
    {
        internal readonly List<hkgMaterialFaceSetCLR> m_sets = new List<hkgMaterialFaceSetCLR>();

        public void Dispose() { }

        public void makeSingleFaceSet(hkgDisplayContextCLR context) { m_sets.Add(new hkgMaterialFaceSetCLR()); }
        public int getNumMaterialFaceSets() { return m_sets.Count; }
        public hkgMaterialFaceSetCLR getMaterialFaceSet(int i) { return m_sets[i]; }

        // Transparency only orders drawing.
        public void recomputeAlphaSets() { }
    }

    public class hkgMaterialFaceSetCLR : IDisposable
    {
        internal hkgMaterialCLR m_material;
        internal readonly hkgFaceSetCLR m_faceSet = new hkgFaceSetCLR();

        public void Dispose() { }

        public hkgMaterialCLR getMaterial() { return m_material; }
        public void setMaterial(hkgMaterialCLR material) { m_material = material; }

        /// <summary>
        /// A material face set holds one face set.
        /// </summary>
        public hkgFaceSetCLR getFaceSet(int i) { return m_faceSet; }
    }

    public class hkgMaterialCLR : IDisposable
    {
        internal hkgVector4CLR m_diffuse = new hkgVector4CLR { X = 1, Y = 1, Z = 1, W = 1 };

        public void Dispose() { }

        public void getDiffuseColor(ref hkgVector4CLR color) { color = m_diffuse; }
        public void setDiffuseColor(hkgVector4CLR color) { m_diffuse = color; }
    }

    /// <summary>
    /// Triangles as a list of corners, three per triangle, without indices.
    /// </summary>
    public class hkgFaceSetCLR : IDisposable
    {
        internal readonly hkgVertexSetCLR m_vertexSet = new hkgVertexSetCLR();

        /// <summary>
        /// The vertices that the primitives use.
        /// </summary>
        internal int m_numVerts;

        public void Dispose() { }

        public hkgVertexSetCLR getVertexSet() { return m_vertexSet; }
        public void addPrimitive(hkgFaceSetPrimitiveCLR primitive) { m_numVerts += primitive.m_numIndices; }

        /// <summary>
        /// A sphere of slices around the axis by stacks from pole to pole, on Z.
        /// </summary>
        public void makeSphere(hkgVector3CLR centre, float radius, int slices, int stacks, int flags, bool a, bool b)
        {
            List<hkgVector3CLR> t = new List<hkgVector3CLR>();
            for (int i = 0; i < stacks; i++)
            {
                for (int j = 0; j < slices; j++)
                {
                    hkgVector3CLR p00 = Sphere(centre, radius, i, j, slices, stacks), p10 = Sphere(centre, radius, i + 1, j, slices, stacks);
                    hkgVector3CLR p11 = Sphere(centre, radius, i + 1, j + 1, slices, stacks), p01 = Sphere(centre, radius, i, j + 1, slices, stacks);
                    t.AddRange(new[] { p00, p10, p11, p00, p11, p01 });
                }
            }
            SetTriangles(t);
        }

        /// <summary>
        /// The box from origin spanned by three edges; the subdivisions don't change its surface.
        /// </summary>
        public void makeBox(hkgVector3CLR origin, hkgVector3CLR ex, hkgVector3CLR ey, hkgVector3CLR ez, int nx, int ny, int nz, int flags, bool a, bool b)
        {
            SetTriangles(Box(origin, ex, ey, ez));
        }

        internal void SetTriangles(List<hkgVector3CLR> corners)
        {
            m_vertexSet.setNumVerts(corners.Count, hkgVertexSetCLR.VertexFormat.VF_P_N, hkgVertexSetCLR.BufferAccess.BA_DYNAMIC);
            corners.CopyTo(m_vertexSet.m_positions);
            m_numVerts = corners.Count;
        }

        /// <summary>
        /// Two triangles for the parallelogram at corner spanned by e1 and e2.
        /// </summary>
        internal static List<hkgVector3CLR> Quad(List<hkgVector3CLR> t, hkgVector3CLR corner, hkgVector3CLR e1, hkgVector3CLR e2)
        {
            hkgVector3CLR p1 = corner, p2 = corner, p3 = corner;
            p1.add(e1);
            p2.add(e1);
            p2.add(e2);
            p3.add(e2);
            t.AddRange(new[] { corner, p1, p2, corner, p2, p3 });
            return t;
        }

        internal static List<hkgVector3CLR> Box(hkgVector3CLR corner, hkgVector3CLR a, hkgVector3CLR b, hkgVector3CLR c)
        {
            List<hkgVector3CLR> t = new List<hkgVector3CLR>();
            hkgVector3CLR far = corner;
            far.add(a);
            far.add(b);
            far.add(c);
            Quad(t, corner, a, b);
            Quad(t, corner, b, c);
            Quad(t, corner, c, a);
            a.mult(-1);
            b.mult(-1);
            c.mult(-1);
            Quad(t, far, a, b);
            Quad(t, far, b, c);
            return Quad(t, far, c, a);
        }

        static hkgVector3CLR Sphere(hkgVector3CLR centre, float radius, int stack, int slice, int slices, int stacks)
        {
            double theta = Math.PI * stack / stacks, phi = 2 * Math.PI * slice / slices;
            hkgVector3CLR p = centre;
            p.X += radius * (float)(Math.Sin(theta) * Math.Cos(phi));
            p.Y += radius * (float)(Math.Sin(theta) * Math.Sin(phi));
            p.Z += radius * (float)Math.Cos(theta);
            return p;
        }
    }

    public class hkgVertexSetCLR : IDisposable
    {
        public enum VertexFormat
        {
            VF_P_N
        }

        public enum BufferAccess
        {
            BA_DYNAMIC
        }

        [Flags]
        public enum LockType
        {
            WRITEONLY = 1,
            SOFTWARE_LOCK = 2
        }

        public enum VertexComponent
        {
            GD_POSITION,
            GD_NORMAL
        }

        internal hkgVector3CLR[] m_positions = new hkgVector3CLR[0], m_normals = new hkgVector3CLR[0];

        public void Dispose() { }

        public void setNumVerts(int count, VertexFormat format, BufferAccess access)
        {
            m_positions = new hkgVector3CLR[count];
            m_normals = new hkgVector3CLR[count];
        }

        // The vertices live in plain arrays, so there is nothing to map or release.
        public void @lock(LockType type) { }
        public void unlock() { }

        public void setVertexComponentData(VertexComponent component, int i, hkgVector3CLR value)
        {
            (component == VertexComponent.GD_POSITION ? m_positions : m_normals)[i] = value;
        }
    }

    public class hkgFaceSetPrimitiveCLR : IDisposable
    {
        public enum RenderType
        {
            RT_TRIANGLE_LIST
        }

        internal int m_numIndices;

        public hkgFaceSetPrimitiveCLR(RenderType type) { }

        public void Dispose() { }

        /// <summary>
        /// The primitive uses this many vertices in order, without an index buffer.
        /// </summary>
        public void setNoIndices(int count) { m_numIndices = count; }
    }

    public static class hkgDisplayObjectBuilderCLR
    {
        public static hkgGeometryCLR buildPlane(hkgDisplayContextCLR context, hkgVector3CLR corner, hkgVector3CLR e1, hkgVector3CLR e2, hkgVector4CLR color)
        {
            return Build(context, hkgFaceSetCLR.Quad(new List<hkgVector3CLR>(), corner, e1, e2), color);
        }

        public static hkgGeometryCLR buildBox(hkgDisplayContextCLR context, hkgVector3CLR corner, hkgVector3CLR e1, hkgVector3CLR e2, hkgVector3CLR e3, hkgVector4CLR color)
        {
            return Build(context, hkgFaceSetCLR.Box(corner, e1, e2, e3), color);
        }

        static hkgGeometryCLR Build(hkgDisplayContextCLR context, List<hkgVector3CLR> corners, hkgVector4CLR color)
        {
            hkgGeometryCLR geometry = new hkgGeometryCLR();
            geometry.makeSingleFaceSet(context);
            hkgMaterialCLR material = new hkgMaterialCLR();
            material.setDiffuseColor(color);
            geometry.m_sets[0].setMaterial(material);
            geometry.m_sets[0].m_faceSet.SetTriangles(corners);
            return geometry;
        }
    }

    public class hkgFontCLR : IDisposable
    {
        public void Dispose() { }

        // The built-in font needs no loading, and text needs no state, as nothing is drawn.
        public void loadFromBuiltin(hkgDisplayContextCLR context, bool flag) { }
        public void setDrawState(hkgDisplayContextCLR context) { }

        /// <summary>
        /// Sends the text at pixel (x, y from the bottom).
        /// </summary>
        public void render(hkgDisplayContextCLR context, string text, float x, float y, hkgVector4CLR color)
        {
            hkgVector3CLR at = new hkgVector3CLR();
            at.set(x, y, 0);
            context.m_frame.Add(new hkgDisplayContextCLR.Emitted { Position = at, Color = color, Text = text });
        }
    }

    /// <summary>
    /// Keeps the inputs set by name; the effect file only changes what a frame would show.
    /// </summary>
    public class hkgPostEffectCLR : IDisposable
    {
        internal readonly Dictionary<string, object> m_inputs = new Dictionary<string, object>();

        public hkgPostEffectCLR(hkgDisplayContextCLR context) { }

        public void Dispose() { }

        public void realizeFromFile(string file) { }
        public void setFloatInputByName(string name, float value) { m_inputs[name] = value; }
        public void setFloatInputByName(string name, hkgVector3CLR value) { m_inputs[name] = value; }
    }
}
