/*
 * Draws a playback bar: a time ruler with a draggable frame marker above two panels of movie,
 * simulation and recording buttons. Host code subscribes to the public callback fields, and button
 * clicks and ruler drags leave through them. The host pushes state back in through
 * SetPlaybackState, DurationInFrames, ElapsedTimeInFrames and IncrementElapsedRecordingTime.
 * SetPlaybackState turns a state into enabled buttons, images, Tag strings and status text, and
 * the tooltip code later reads those Tags and states back. The ruler layout is built lazily during
 * painting into a cached Timeline value and is discarded by RebuildTimeline. Marker placement and
 * click-to-frame mapping both depend on its PixelsPerFrame, while frame and seconds conversions
 * depend on PlaybackSamplesPerSecond and the speed spinner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CustomControls;
using LanroRen;
using Properties = VisualDebuggerClient.Properties;

namespace LanroRen
{
    /// <summary>
    /// A user control whose own painted surface holds the ruler and the highlight marker, with a
    /// bottom-docked strip of buttons. It needs a front end that the simulation and recording
    /// branches of SetPlaybackState query for the recording flag, connection type and generator
    /// name.
    /// </summary>
    public class hkPlaybackControl : UserControl
    {
        /// <summary>
        /// Selects how ruler labels and the recording status count time. Changing it through
        /// TimeDisplayUnits rebuilds the ruler.
        /// </summary>
        public enum hkTimeDisplayUnit
        {
            Frames,
            Seconds
        }

        /// <summary>
        /// Shared signature for every parameterless button callback field below.
        /// </summary>
        public delegate void ButtonClickCallback();

        /// <summary>
        /// Receives the frame picked by clicking or dragging on the ruler, after
        /// ElapsedTimeInFrames already holds it.
        /// </summary>
        public delegate void FrameControlCallback(int frame);

        /// <summary>
        /// Receives the spinner's value as a float each time the spinner reports a change.
        /// </summary>
        public delegate void PlaybackSpeedCallback(float playbackSpeed);

        /// <summary>
        /// Cached ruler layout produced by BuildTimeline and stored whole in m_timeline. Because it
        /// is a struct, each build replaces every field at once, and a cleared IsBuilt marks it
        /// stale for the next paint.
        /// </summary>
        private struct Timeline
        {
            /// <summary>
            /// False means the next DrawTimeline rebuilds the layout. RebuildTimeline and every
            /// non-movie state branch clear it.
            /// </summary>
            public bool IsBuilt;
            /// <summary>
            /// Ruler width divided by the duration, with the duration clamped to at least 1 frame.
            /// It maps frames to x for ticks and the marker, and x back to frames in SetTimeFromX.
            /// </summary>
            public float PixelsPerFrame;
            /// <summary>
            /// Frames between labelled major ticks. It is either 1 or a multiple of 5, as chosen by
            /// the search in BuildTimeline.
            /// </summary>
            public int FramesPerMajorRuling;
            /// <summary>
            /// Count of minor intervals inside one major interval. A value of 0 means DrawTimeline
            /// draws no minor ticks and steps by whole major intervals.
            /// </summary>
            public int NumberOfMinorRulings;

            /// <summary>
            /// Reads only after checking that NumberOfMinorRulings is above 0. BuildTimeline leaves
            /// it at 0 for a 1-frame major step, and the division would then throw.
            /// </summary>
            public int FramesPerMinorRuling
            {
                get { return FramesPerMajorRuling / NumberOfMinorRulings; }
            }
        }

        #region Form Controls
        /// <summary>
        /// Container released in Dispose. The image list is created with it as its owner.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Status text shown in simulation and recording states and hidden in Disabled and the
        /// movie states. The paused-dots timer and IncrementElapsedRecordingTime rewrite it.
        /// </summary>
        private hkLabel m_statusLabel;
        /// <summary>
        /// Narrow picture box marking the current frame. Its x comes from
        /// UpdateHighlightLocationAndPlaybackButtons, and its Y and height set the tick heights in
        /// DrawTimeline.
        /// </summary>
        private PictureBox m_highlight;
        private Panel m_controlsPanel;
        /// <summary>
        /// Left-docked panel holding the save, load and record buttons. Its MouseMove drives
        /// tooltips for its children, including disabled ones.
        /// </summary>
        private Panel m_simulationControlPanel;
        /// <summary>
        /// Right-docked panel holding the simulation buttons, the frame-step buttons, the speed
        /// spinner and options.
        /// </summary>
        private Panel m_movieControlPanel;
        private hkRoundedButton m_toggleMoviePlaybackButton;
        private hkRoundedButton m_previousFrameButton;
        private hkRoundedButton m_goToStartButton;
        private hkRoundedButton m_toggleRecordButton;
        private hkRoundedButton m_toggleSimulationButton;
        private hkRoundedButton m_loadMovieButton;
        private hkRoundedButton m_saveMovieButton;
        private hkRoundedButton m_goToEndButton;
        private hkRoundedButton m_nextFrameButton;
        private ImageList playbackControlImageList;
        private hkRoundedButton m_stopSimulationButton;
        private hkRoundedButton m_optionsButton;
        /// <summary>
        /// Backs PlaybackSpeedMultiplier. Its designer range keeps UI values between 0.01 and 50,
        /// and its ValueChanged is forwarded to PlaybackSpeedChanged.
        /// </summary>
        private hkSpinnerControl m_playbackSpeedSpinner;
        private hkRoundedButton m_simulateFromRoot;
        #endregion

        /// <summary>
        /// Frame rate used by both conversions. It is 0 until a host assigns it, so conversions
        /// made before then divide by zero in float.
        /// </summary>
        private int m_playbackSamplesPerSecond;

        /// <summary>
        /// -1 marks a duration that has not been set yet. While it is negative, ElapsedTimeInFrames
        /// rejects every value.
        /// </summary>
        private int m_durationInFrames = -1;
        /// <summary>
        /// -1 until a frame inside 0..duration has been accepted.
        /// </summary>
        private int m_elapsedTimeInFrames = -1;

        /// <summary>
        /// Starts as Frames, the enum's first member.
        /// </summary>
        private hkTimeDisplayUnit m_timeDisplayUnits;

        // The above variables are currently only for VDB Movies
        // However there might be scenarios where we want to view the timeline information
        // for the current simulation running through the VDB
        private bool m_forceDurationDisplay = false;

        /// <summary>
        /// Seconds of recording, scaled by the speed multiplier. IncrementElapsedRecordingTime
        /// accumulates it, and entering Recording from a state the controller does not count as
        /// paused resets it.
        /// </summary>
        private float m_elapsedTimeRecording = 0.0f;

        /// <summary>
        /// Right end of the ruler in pixels, set to the control width minus 5 in the constructor
        /// and in ResizeToFitWindow.
        /// </summary>
        private int m_timelineXMaximum;
        /// <summary>
        /// Left end of the ruler, so frame 0 is drawn at x=1 and SetTimeFromX subtracts this before
        /// dividing.
        /// </summary>
        private int m_timelineXMinimum = 1;

        /// <summary>
        /// Starts as Disabled, so the constructor's SetPlaybackState(Disabled) call stops at the
        /// equality check and the designer's Enabled settings stay in force until a different state
        /// arrives.
        /// </summary>
        private hkVdbPlaybackHandler.State m_playbackState = hkVdbPlaybackHandler.State.Disabled;

        /// <summary>
        /// Dot suffix appended to paused status text. It is empty or holds one to three " ." pairs.
        /// </summary>
        private string m_pausedEllipsisText = "";
        /// <summary>
        /// Created on the first pause by StartPausedTimer and reused afterwards.
        /// </summary>
        private Timer m_pausedEllipsisTimer;

        /// <summary>
        /// Source of the recording flag, connection type, generator name and playback controller.
        /// It is assigned only at the end of the constructor.
        /// </summary>
        private hkVdbFrontEnd m_frontEnd;

        /// <summary>
        /// Filled through hkColors from the colour scheme in InitializeColorComponents. These three
        /// fields are used only while drawing the ruler.
        /// </summary>
        private Pen m_majorTimelineTickPen;
        private Pen m_minorTimelineTickPen;
        private SolidBrush m_timelineNumberLabelBrush;

        /// <summary>
        /// The one tooltip currently shown, or null when there is none. The display methods create
        /// it, and MouseLeaveHandler and the hit-test miss in DisplayToolTipWhenMouseAt dispose it.
        /// </summary>
        private ToolTip m_toolTip;

        /// <summary>
        /// Changed only through AlwaysRecord, which also swaps the record button's visibility and
        /// the load button's shape.
        /// </summary>
        private bool m_alwaysRecord = false;

        /// <summary>
        /// Default-initialised, so IsBuilt starts false and the first paint in a movie state builds
        /// the ruler.
        /// </summary>
        private Timeline m_timeline;

        #region Callbacks

        /// <summary>
        /// Each callback starts as an empty delegate, so Invoke works with no subscribers. These
        /// are public fields: += adds a handler, while = replaces the existing delegate, including
        /// the empty default.
        /// </summary>
        public ButtonClickCallback ToggleSimulationButtonClicked = delegate { };
        public ButtonClickCallback SimulateFromRootButtonClicked = delegate { };
        public ButtonClickCallback StopSimulationButtonClicked = delegate { };

        public ButtonClickCallback ToggleMoviePlaybackButtonClicked = delegate { };
        public ButtonClickCallback NextFrameButtonClicked = delegate { };
        public ButtonClickCallback GoToEndButtonClicked = delegate { };
        public ButtonClickCallback PreviousFrameButtonClicked = delegate { };
        public ButtonClickCallback GoToStartButtonClicked = delegate { };

        public ButtonClickCallback ToggleMovieRecordButtonClicked = delegate { };
        public ButtonClickCallback LoadMovieButtonClicked = delegate { };
        public ButtonClickCallback SaveMovieButtonClicked = delegate { };
        public ButtonClickCallback OptionsButtonClicked = delegate { };

        /// <summary>
        /// Raised only from SetTimeFromX, and only when the picked frame differs from the current
        /// one.
        /// </summary>
        public FrameControlCallback SetFrameCallback = delegate { };

        /// <summary>
        /// Raised from the spinner's ValueChanged handler with the value converted to float.
        /// </summary>
        public PlaybackSpeedCallback PlaybackSpeedChanged = delegate { };

        #endregion

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base class
        /// release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The two button panels sit inside the bottom-docked controls panel, and
        /// the highlight and status label sit on the control's own surface. Both panels send
        /// MouseMove to ControlPanelMouseMove for hit-tested tooltips. The control and the
        /// highlight send MouseMove to MouseMoveHandler for dragging, and only the control itself
        /// takes MouseDown. Every button sends hover and leave events to the tooltip handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(hkPlaybackControl));
            this.m_statusLabel = new CustomControls.hkLabel();
            this.m_controlsPanel = new System.Windows.Forms.Panel();
            this.m_movieControlPanel = new System.Windows.Forms.Panel();
            this.m_playbackSpeedSpinner = new CustomControls.hkSpinnerControl();
            this.m_simulationControlPanel = new System.Windows.Forms.Panel();
            this.playbackControlImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_simulateFromRoot = new CustomControls.hkRoundedButton();
            this.m_optionsButton = new CustomControls.hkRoundedButton();
            this.m_stopSimulationButton = new CustomControls.hkRoundedButton();
            this.m_goToEndButton = new CustomControls.hkRoundedButton();
            this.m_toggleSimulationButton = new CustomControls.hkRoundedButton();
            this.m_nextFrameButton = new CustomControls.hkRoundedButton();
            this.m_toggleMoviePlaybackButton = new CustomControls.hkRoundedButton();
            this.m_goToStartButton = new CustomControls.hkRoundedButton();
            this.m_previousFrameButton = new CustomControls.hkRoundedButton();
            this.m_saveMovieButton = new CustomControls.hkRoundedButton();
            this.m_loadMovieButton = new CustomControls.hkRoundedButton();
            this.m_toggleRecordButton = new CustomControls.hkRoundedButton();
            this.m_highlight = new System.Windows.Forms.PictureBox();
            this.m_controlsPanel.SuspendLayout();
            this.m_movieControlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_playbackSpeedSpinner)).BeginInit();
            this.m_simulationControlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_highlight)).BeginInit();
            this.SuspendLayout();
            // 
            // m_statusLabel
            // 
            this.m_statusLabel.AutoSize = true;
            this.m_statusLabel.ForeColor = System.Drawing.Color.White;
            this.m_statusLabel.Location = new System.Drawing.Point(5, 10);
            this.m_statusLabel.Name = "m_statusLabel";
            this.m_statusLabel.Size = new System.Drawing.Size(66, 13);
            this.m_statusLabel.TabIndex = 117;
            this.m_statusLabel.Text = "Status Label";
            this.m_statusLabel.Visible = false;
            // 
            // m_controlsPanel
            // 
            this.m_controlsPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(176)))), ((int)(((byte)(186)))), ((int)(((byte)(196)))));
            this.m_controlsPanel.Controls.Add(this.m_movieControlPanel);
            this.m_controlsPanel.Controls.Add(this.m_simulationControlPanel);
            this.m_controlsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_controlsPanel.Location = new System.Drawing.Point(0, 33);
            this.m_controlsPanel.Name = "m_controlsPanel";
            this.m_controlsPanel.Size = new System.Drawing.Size(741, 32);
            this.m_controlsPanel.TabIndex = 119;
            // 
            // m_movieControlPanel
            // 
            this.m_movieControlPanel.Controls.Add(this.m_simulateFromRoot);
            this.m_movieControlPanel.Controls.Add(this.m_playbackSpeedSpinner);
            this.m_movieControlPanel.Controls.Add(this.m_optionsButton);
            this.m_movieControlPanel.Controls.Add(this.m_stopSimulationButton);
            this.m_movieControlPanel.Controls.Add(this.m_goToEndButton);
            this.m_movieControlPanel.Controls.Add(this.m_toggleSimulationButton);
            this.m_movieControlPanel.Controls.Add(this.m_nextFrameButton);
            this.m_movieControlPanel.Controls.Add(this.m_toggleMoviePlaybackButton);
            this.m_movieControlPanel.Controls.Add(this.m_goToStartButton);
            this.m_movieControlPanel.Controls.Add(this.m_previousFrameButton);
            this.m_movieControlPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_movieControlPanel.Location = new System.Drawing.Point(349, 0);
            this.m_movieControlPanel.Name = "m_movieControlPanel";
            this.m_movieControlPanel.Size = new System.Drawing.Size(392, 32);
            this.m_movieControlPanel.TabIndex = 113;
            this.m_movieControlPanel.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_movieControlPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlPanelMouseMove);
            // 
            // m_playbackSpeedSpinner
            // 
            this.m_playbackSpeedSpinner.AutoExtendDecimalPlaces = false;
            this.m_playbackSpeedSpinner.CurrentMax = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.m_playbackSpeedSpinner.CurrentMin = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.m_playbackSpeedSpinner.DecimalPlaces = 2;
            this.m_playbackSpeedSpinner.DefaultMax = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.m_playbackSpeedSpinner.DefaultMin = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.m_playbackSpeedSpinner.DefaultValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_playbackSpeedSpinner.Enabled = false;
            this.m_playbackSpeedSpinner.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_playbackSpeedSpinner.IgnoreValueChanges = false;
            this.m_playbackSpeedSpinner.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.m_playbackSpeedSpinner.Location = new System.Drawing.Point(287, 5);
            this.m_playbackSpeedSpinner.Margin = new System.Windows.Forms.Padding(7);
            this.m_playbackSpeedSpinner.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.m_playbackSpeedSpinner.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.m_playbackSpeedSpinner.Name = "m_playbackSpeedSpinner";
            this.m_playbackSpeedSpinner.Sensitivity = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_playbackSpeedSpinner.SensitivityIsRelativeToRange = false;
            this.m_playbackSpeedSpinner.ShowGraph = false;
            this.m_playbackSpeedSpinner.Size = new System.Drawing.Size(64, 23);
            this.m_playbackSpeedSpinner.Slop = 3;
            this.m_playbackSpeedSpinner.TabIndex = 114;
            this.m_playbackSpeedSpinner.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.m_playbackSpeedSpinner.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_playbackSpeedSpinner.ValueMultiplier = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_simulationControlPanel
            // 
            this.m_simulationControlPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(176)))), ((int)(((byte)(186)))), ((int)(((byte)(196)))));
            this.m_simulationControlPanel.Controls.Add(this.m_saveMovieButton);
            this.m_simulationControlPanel.Controls.Add(this.m_loadMovieButton);
            this.m_simulationControlPanel.Controls.Add(this.m_toggleRecordButton);
            this.m_simulationControlPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_simulationControlPanel.Location = new System.Drawing.Point(0, 0);
            this.m_simulationControlPanel.Name = "m_simulationControlPanel";
            this.m_simulationControlPanel.Size = new System.Drawing.Size(109, 32);
            this.m_simulationControlPanel.TabIndex = 112;
            this.m_simulationControlPanel.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_simulationControlPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlPanelMouseMove);
            // 
            // playbackControlImageList
            // 
            this.playbackControlImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("playbackControlImageList.ImageStream")));
            this.playbackControlImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.playbackControlImageList.Images.SetKeyName(0, "End.png");
            this.playbackControlImageList.Images.SetKeyName(1, "LoadSharp.png");
            this.playbackControlImageList.Images.SetKeyName(2, "Next.png");
            this.playbackControlImageList.Images.SetKeyName(3, "Pause.png");
            this.playbackControlImageList.Images.SetKeyName(4, "Play.png");
            this.playbackControlImageList.Images.SetKeyName(5, "Previous.png");
            this.playbackControlImageList.Images.SetKeyName(6, "Record.png");
            this.playbackControlImageList.Images.SetKeyName(7, "Reset.png");
            this.playbackControlImageList.Images.SetKeyName(8, "Save.png");
            this.playbackControlImageList.Images.SetKeyName(9, "Simulate.png");
            this.playbackControlImageList.Images.SetKeyName(10, "SimulateFromRoot.png");
            this.playbackControlImageList.Images.SetKeyName(11, "Start.png");
            this.playbackControlImageList.Images.SetKeyName(12, "Stop.png");
            // 
            // m_simulateFromRoot
            // 
            this.m_simulateFromRoot.ButtonShape = CustomControls.hkRoundedButtonShape.Orange170;
            this.m_simulateFromRoot.Enabled = false;
            this.m_simulateFromRoot.FlatAppearance.BorderSize = 0;
            this.m_simulateFromRoot.Image = global::VisualDebuggerClient.Properties.Resources.SimulateFromRoot;
            this.m_simulateFromRoot.Location = new System.Drawing.Point(38, 2);
            this.m_simulateFromRoot.Name = "m_simulateFromRoot";
            this.m_simulateFromRoot.Size = new System.Drawing.Size(35, 28);
            this.m_simulateFromRoot.TabIndex = 125;
            this.m_simulateFromRoot.UseVisualStyleBackColor = true;
            this.m_simulateFromRoot.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_simulateFromRoot.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_optionsButton
            // 
            this.m_optionsButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange255;
            this.m_optionsButton.Image = global::VisualDebuggerClient.Properties.Resources.Options;
            this.m_optionsButton.Location = new System.Drawing.Point(354, 2);
            this.m_optionsButton.Name = "m_optionsButton";
            this.m_optionsButton.Size = new System.Drawing.Size(35, 28);
            this.m_optionsButton.TabIndex = 116;
            this.m_optionsButton.UseVisualStyleBackColor = true;
            this.m_optionsButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_optionsButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_stopSimulationButton
            // 
            this.m_stopSimulationButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange190;
            this.m_stopSimulationButton.Enabled = false;
            this.m_stopSimulationButton.FlatAppearance.BorderSize = 0;
            this.m_stopSimulationButton.Image = global::VisualDebuggerClient.Properties.Resources.Stop;
            this.m_stopSimulationButton.Location = new System.Drawing.Point(72, 2);
            this.m_stopSimulationButton.Name = "m_stopSimulationButton";
            this.m_stopSimulationButton.Size = new System.Drawing.Size(35, 28);
            this.m_stopSimulationButton.TabIndex = 124;
            this.m_stopSimulationButton.UseVisualStyleBackColor = true;
            this.m_stopSimulationButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_stopSimulationButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_goToEndButton
            // 
            this.m_goToEndButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange190;
            this.m_goToEndButton.Enabled = false;
            this.m_goToEndButton.Image = global::VisualDebuggerClient.Properties.Resources.End;
            this.m_goToEndButton.Location = new System.Drawing.Point(248, 2);
            this.m_goToEndButton.Name = "m_goToEndButton";
            this.m_goToEndButton.Size = new System.Drawing.Size(35, 28);
            this.m_goToEndButton.TabIndex = 123;
            this.m_goToEndButton.UseVisualStyleBackColor = true;
            this.m_goToEndButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_goToEndButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_toggleSimulationButton
            // 
            this.m_toggleSimulationButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange235;
            this.m_toggleSimulationButton.Enabled = false;
            this.m_toggleSimulationButton.FlatAppearance.BorderSize = 0;
            this.m_toggleSimulationButton.Image = global::VisualDebuggerClient.Properties.Resources.Simulate;
            this.m_toggleSimulationButton.Location = new System.Drawing.Point(5, 2);
            this.m_toggleSimulationButton.Name = "m_toggleSimulationButton";
            this.m_toggleSimulationButton.Size = new System.Drawing.Size(35, 28);
            this.m_toggleSimulationButton.TabIndex = 117;
            this.m_toggleSimulationButton.UseVisualStyleBackColor = true;
            this.m_toggleSimulationButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_toggleSimulationButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_nextFrameButton
            // 
            this.m_nextFrameButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange170;
            this.m_nextFrameButton.Enabled = false;
            this.m_nextFrameButton.Image = global::VisualDebuggerClient.Properties.Resources.Next;
            this.m_nextFrameButton.Location = new System.Drawing.Point(214, 2);
            this.m_nextFrameButton.Name = "m_nextFrameButton";
            this.m_nextFrameButton.Size = new System.Drawing.Size(35, 28);
            this.m_nextFrameButton.TabIndex = 122;
            this.m_nextFrameButton.UseVisualStyleBackColor = true;
            this.m_nextFrameButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_nextFrameButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_toggleMoviePlaybackButton
            // 
            this.m_toggleMoviePlaybackButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange170;
            this.m_toggleMoviePlaybackButton.Enabled = false;
            this.m_toggleMoviePlaybackButton.Image = global::VisualDebuggerClient.Properties.Resources.Play;
            this.m_toggleMoviePlaybackButton.Location = new System.Drawing.Point(180, 2);
            this.m_toggleMoviePlaybackButton.Name = "m_toggleMoviePlaybackButton";
            this.m_toggleMoviePlaybackButton.Size = new System.Drawing.Size(35, 28);
            this.m_toggleMoviePlaybackButton.TabIndex = 121;
            this.m_toggleMoviePlaybackButton.UseVisualStyleBackColor = true;
            this.m_toggleMoviePlaybackButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_toggleMoviePlaybackButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_goToStartButton
            // 
            this.m_goToStartButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange235;
            this.m_goToStartButton.Enabled = false;
            this.m_goToStartButton.Image = global::VisualDebuggerClient.Properties.Resources.Start;
            this.m_goToStartButton.Location = new System.Drawing.Point(112, 2);
            this.m_goToStartButton.Name = "m_goToStartButton";
            this.m_goToStartButton.Size = new System.Drawing.Size(35, 28);
            this.m_goToStartButton.TabIndex = 119;
            this.m_goToStartButton.UseVisualStyleBackColor = true;
            this.m_goToStartButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_goToStartButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_previousFrameButton
            // 
            this.m_previousFrameButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange170;
            this.m_previousFrameButton.Enabled = false;
            this.m_previousFrameButton.Image = global::VisualDebuggerClient.Properties.Resources.Previous;
            this.m_previousFrameButton.Location = new System.Drawing.Point(146, 2);
            this.m_previousFrameButton.Name = "m_previousFrameButton";
            this.m_previousFrameButton.Size = new System.Drawing.Size(35, 28);
            this.m_previousFrameButton.TabIndex = 120;
            this.m_previousFrameButton.UseVisualStyleBackColor = true;
            this.m_previousFrameButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_previousFrameButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_saveMovieButton
            // 
            this.m_saveMovieButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange235;
            this.m_saveMovieButton.Enabled = false;
            this.m_saveMovieButton.Image = global::VisualDebuggerClient.Properties.Resources.Save;
            this.m_saveMovieButton.Location = new System.Drawing.Point(3, 2);
            this.m_saveMovieButton.Name = "m_saveMovieButton";
            this.m_saveMovieButton.Size = new System.Drawing.Size(35, 28);
            this.m_saveMovieButton.TabIndex = 114;
            this.m_saveMovieButton.UseVisualStyleBackColor = true;
            this.m_saveMovieButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_saveMovieButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_loadMovieButton
            // 
            this.m_loadMovieButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange170;
            this.m_loadMovieButton.Image = global::VisualDebuggerClient.Properties.Resources.LoadSharp;
            this.m_loadMovieButton.Location = new System.Drawing.Point(37, 2);
            this.m_loadMovieButton.Name = "m_loadMovieButton";
            this.m_loadMovieButton.Size = new System.Drawing.Size(35, 28);
            this.m_loadMovieButton.TabIndex = 115;
            this.m_loadMovieButton.UseVisualStyleBackColor = true;
            this.m_loadMovieButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_loadMovieButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_toggleRecordButton
            // 
            this.m_toggleRecordButton.ButtonShape = CustomControls.hkRoundedButtonShape.Orange190;
            this.m_toggleRecordButton.Enabled = false;
            this.m_toggleRecordButton.Image = global::VisualDebuggerClient.Properties.Resources.Record;
            this.m_toggleRecordButton.Location = new System.Drawing.Point(71, 2);
            this.m_toggleRecordButton.Name = "m_toggleRecordButton";
            this.m_toggleRecordButton.Size = new System.Drawing.Size(35, 28);
            this.m_toggleRecordButton.TabIndex = 118;
            this.m_toggleRecordButton.UseVisualStyleBackColor = true;
            this.m_toggleRecordButton.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_toggleRecordButton.MouseHover += new System.EventHandler(this.ButtonMouseHoverHandler);
            // 
            // m_highlight
            // 
            this.m_highlight.BackColor = System.Drawing.Color.Transparent;
            this.m_highlight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.m_highlight.Image = global::VisualDebuggerClient.Properties.Resources.Highlight;
            this.m_highlight.Location = new System.Drawing.Point(369, 0);
            this.m_highlight.Margin = new System.Windows.Forms.Padding(2);
            this.m_highlight.Name = "m_highlight";
            this.m_highlight.Size = new System.Drawing.Size(5, 37);
            this.m_highlight.TabIndex = 118;
            this.m_highlight.TabStop = false;
            this.m_highlight.Visible = false;
            this.m_highlight.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.m_highlight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
            this.m_highlight.MouseHover += new System.EventHandler(this.HighlightMouseHover);
            // 
            // hkPlaybackControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(139)))), ((int)(((byte)(149)))), ((int)(((byte)(159)))));
            this.Controls.Add(this.m_controlsPanel);
            this.Controls.Add(this.m_highlight);
            this.Controls.Add(this.m_statusLabel);
            this.Name = "hkPlaybackControl";
            this.Size = new System.Drawing.Size(741, 65);
            this.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownHandler);
            this.m_controlsPanel.ResumeLayout(false);
            this.m_movieControlPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_playbackSpeedSpinner)).EndInit();
            this.m_simulationControlPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_highlight)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Plain pass-through. Changing it does not rebuild the ruler, so seconds labels and layout
        /// pick up the new rate only after the next RebuildTimeline.
        /// </summary>
        public int PlaybackSamplesPerSecond
        {
            get { return m_playbackSamplesPerSecond; }
            set { m_playbackSamplesPerSecond = value; }
        }

        /// <summary>
        /// Reads and writes the spinner directly. Its designer range is 0.01 to 50 in steps of 0.1,
        /// so values from the UI are never 0.
        /// </summary>
        public float PlaybackSpeedMultiplier
        {
            get
            {
                // Converts the spinner's decimal to float.
                return (float)m_playbackSpeedSpinner.Value;
            }
            // Writes straight to the spinner and does not rebuild the ruler, although seconds
            // labels and both conversions use this value.
            set
            {
                m_playbackSpeedSpinner.Value = (decimal)value;
            }
        }

        /// <summary>
        /// Label widths differ between frames and seconds, and they drive the ruler spacing, so a
        /// unit change needs a rebuild.
        /// </summary>
        public hkTimeDisplayUnit TimeDisplayUnits
        {
            get { return m_timeDisplayUnits; }
            set
            {
                // Skips the rebuild when the unit is already selected.
                if (m_timeDisplayUnits != value)
                {
                    m_timeDisplayUnits = value;
                    RebuildTimeline();
                }
            }
        } 

        public int DurationInFrames
        {
            get { return m_durationInFrames; }
            set
            {
                // Acts only on a real change. Worked example: with elapsed at 90 and a new
                // duration of 60, elapsed is pulled to 60, which also moves the marker and
                // disables end/next. If the new duration is -1, that clamp is refused by the range
                // check in ElapsedTimeInFrames, and elapsed keeps its old value.
                if (m_durationInFrames != value)
                {
                    m_durationInFrames = value;
                    // Shortening the duration pulls the elapsed frame back inside the new range
                    // before the rebuild.
                    if (ElapsedTimeInFrames > m_durationInFrames)
                    {
                        ElapsedTimeInFrames = m_durationInFrames;
                    }
                    RebuildTimeline();
                }
            }
        }

        /// <summary>
        /// Converts at the current sample rate and speed. The setter goes through the rounding
        /// SecondsToFrames, so 1.0 s at 60 samples/s and speed 1 stores 60 frames, while fractional
        /// frames are lost on the way back.
        /// </summary>
        public float DurationInSeconds
        {
            get { return FramesToSeconds(m_durationInFrames); }
            set { DurationInFrames = SecondsToFrames(value); }
        }

        /// <summary>
        /// Only stored. It takes effect at the next SetPlaybackState call and the next paint, and
        /// it triggers no redraw by itself.
        /// </summary>
        public bool ForceDurationDisplay
        {
            get { return m_forceDurationDisplay; }
            set { m_forceDurationDisplay = value; }
        }

        /// <summary>
        /// Values outside 0..DurationInFrames are ignored without notice. While the duration is
        /// still -1, every value is rejected.
        /// </summary>
        public int ElapsedTimeInFrames
        {
            get { return m_elapsedTimeInFrames; }
            set
            {
                if (value >= 0 && value <= DurationInFrames)
                {
                    m_elapsedTimeInFrames = value;
                    // Accepted values move the marker, if a ruler has been built, and refresh the
                    // four frame buttons.
                    UpdateHighlightLocationAndPlaybackButtons();
                }
            }
        }

        /// <summary>
        /// Read-only. Before any frame is accepted, the -1 frame converts to a negative number of
        /// seconds.
        /// </summary>
        public float ElapsedTimeInSeconds
        {
            get { return FramesToSeconds(ElapsedTimeInFrames); }
        }

        /// <summary>
        /// m_frontEnd is assigned last, so nothing earlier in the constructor may reach a state
        /// branch that reads it. The Disabled branch does not read it.
        /// </summary>
        public hkPlaybackControl(hkVdbFrontEnd frontEnd)
        {
            // Must run first, since every later line touches designer-created controls.
            InitializeComponent();

            // set up the custom paints
            InitializeColorComponents();

            // Leaves a 5 px right margin. With the designer width of 741 and a minimum of 1, the
            // timeline spans 735 px.
            m_timelineXMaximum = this.Width - 5;

            // Because the field already holds Disabled, this returns at the first check in
            // SetPlaybackState.
            SetPlaybackState(hkVdbPlaybackHandler.State.Disabled);

            // Record, save, load, movie playback and options go straight to their callbacks. The
            // four frame buttons go through the Go… handlers, which re-check Enabled. The
            // simulation buttons go through handlers that consult AlwaysRecord.
            m_toggleRecordButton.Click += delegate(object sender, EventArgs args) { ToggleMovieRecordButtonClicked.Invoke(); };
            m_saveMovieButton.Click += delegate(object sender, EventArgs args) { SaveMovieButtonClicked.Invoke(); };
            m_loadMovieButton.Click += delegate(object sender, EventArgs args) { LoadMovieButtonClicked.Invoke(); };
            m_toggleMoviePlaybackButton.Click += delegate(object sender, EventArgs args) { ToggleMoviePlaybackButtonClicked.Invoke(); };
            m_goToStartButton.Click += new EventHandler(this.GoToStartFrame);
            m_goToEndButton.Click += new EventHandler(this.GoToEndFrame);
            m_previousFrameButton.Click += new EventHandler(this.GoToPreviousFrame);
            m_nextFrameButton.Click += new EventHandler(this.GoToNextFrame);
            m_toggleSimulationButton.Click += new EventHandler(this.OnToggleSimulateButtonClick);
            m_simulateFromRoot.Click += new EventHandler(this.OnSimulateFromRootButtonClick);
            m_stopSimulationButton.Click += new EventHandler(this.OnStopSimulationButtonClick);
            m_optionsButton.Click += delegate(object sender, EventArgs args) { OptionsButtonClicked.Invoke(); };
            // Reports the same float that the PlaybackSpeedMultiplier getter would return.
            m_playbackSpeedSpinner.ValueChanged += delegate(object sender, EventArgs args) { PlaybackSpeedChanged.Invoke(Convert.ToSingle(m_playbackSpeedSpinner.Value)); };
            // Hovering the spinner directly shows the speed tooltip. When the spinner is disabled,
            // the panel's hit-test shows it instead.
            m_playbackSpeedSpinner.MouseHover += new EventHandler(this.DisplayPlaybackSpeedToolTip);

            m_frontEnd = frontEnd;
        }

        /// <summary>
        /// Public and can be run again to reapply the colour scheme. It fills the pen and brush
        /// fields through hkColors and recolours the bar for the stored state.
        /// </summary>
        public void InitializeColorComponents()
        {
            hkColors.CreatePen(ref m_majorTimelineTickPen, hkColors.ColorScheme.PlaybackControl_MajorTick, 1);
            hkColors.CreatePen(ref m_minorTimelineTickPen, hkColors.ColorScheme.PlaybackControl_MinorTick, 1);
            hkColors.CreateSolidBrush(ref m_timelineNumberLabelBrush, hkColors.ColorScheme.PlaybackControl_StatusLabelColor);

            // Uses the stored state, so the top colour matches whatever state is current.
            UpdateBackColor(m_playbackState);

            m_simulationControlPanel.Tag = this;
            m_controlsPanel.Tag = this;
            m_movieControlPanel.Tag = this;

            // All three panels share the scheme's bottom colour, so the lower strip reads as one
            // band.
            m_simulationControlPanel.BackColor = hkColors.ColorScheme.PlaybackControl_BottomColor;
            m_controlsPanel.BackColor = hkColors.ColorScheme.PlaybackControl_BottomColor;
            m_movieControlPanel.BackColor = hkColors.ColorScheme.PlaybackControl_BottomColor;


        }

        #region Play Controls
        /// <summary>
        /// These handlers are public and can be called outside a click. The Enabled check keeps
        /// them from firing at the ends of the timeline or outside movie states.
        /// </summary>
        public void GoToEndFrame(object sender, EventArgs args)
        {
            if (m_goToEndButton.Enabled)
            {
                GoToEndButtonClicked.Invoke();
            }
        }

        public void GoToStartFrame(object sender, EventArgs args)
        {
            if (m_goToStartButton.Enabled)
            {
                GoToStartButtonClicked.Invoke();
            }
        }

        public void GoToNextFrame(object sender, EventArgs args)
        {
            if (m_nextFrameButton.Enabled)
            {
                NextFrameButtonClicked.Invoke();
            }
        }

        public void GoToPreviousFrame(object sender, EventArgs args)
        {
            if (m_previousFrameButton.Enabled)
            {
                PreviousFrameButtonClicked.Invoke();
            }
        }

        /// <summary>
        /// The root callback runs before the usual toggle logic, so its subscribers act first.
        /// </summary>
        private void OnSimulateFromRootButtonClick(object sender, EventArgs args)
        {
            SimulateFromRootButtonClicked.Invoke();
            OnToggleSimulateButtonClick(sender, args);
        }

        /// <summary>
        /// In AlwaysRecord mode, starting from SimulationReady fires the record callback instead,
        /// so simulating also records.
        /// </summary>
        private void OnToggleSimulateButtonClick(object sender, EventArgs args)
        {
            // in AlwaysRecord mode
            // the toggle simulation button could be used to start
            // simulation, which would immediately start recording to
            // memory.
            if (AlwaysRecord)
            {
                if (m_playbackState == hkVdbPlaybackHandler.State.SimulationReady)
                {
                    ToggleMovieRecordButtonClicked.Invoke();
                }
                else
                {
                    ToggleSimulationButtonClicked.Invoke();
                }
            }
            else
            {
                ToggleSimulationButtonClicked.Invoke();
            }
        }

        /// <summary>
        /// In AlwaysRecord mode, this button stops recording or unloads a movie in those states,
        /// which matches its tooltip.
        /// </summary>
        private void OnStopSimulationButtonClick(object sender, EventArgs args)
        {
            if (AlwaysRecord)
            {
                switch (m_playbackState)
                {
                    // stop recording instead
                    case hkVdbPlaybackHandler.State.MoviePlaying:
                    case hkVdbPlaybackHandler.State.MoviePaused:
                    case hkVdbPlaybackHandler.State.Recording:
                        {
                            ToggleMovieRecordButtonClicked.Invoke();
                            break;
                        }

                    // Every state not listed above, including the simulation states, fires the
                    // plain stop callback.
                    default:
                        {
                            StopSimulationButtonClicked.Invoke();
                            break;
                        }
                }
            }
            else
            {
                StopSimulationButtonClicked.Invoke();
            }
        }
        #endregion

        /// <summary>
        /// Does not call base.OnPaint, so handlers on this control's Paint event are not raised.
        /// The background still comes from OnPaintBackground, and only the ruler is drawn here.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawTimeline(e);
        }

        /// <summary>
        /// m_timelineXMaximum is updated only here and in the constructor, so this must be called
        /// after the control is resized.
        /// </summary>
        public void ResizeToFitWindow()
        {
            // Uses the same 5 px right margin as the constructor.
            m_timelineXMaximum = this.Size.Width - 5;
            RebuildTimeline();
        }

        /// <summary>
        /// Hides the highlight until the next paint has rebuilt the ruler and placed it again.
        /// </summary>
        public void RebuildTimeline()
        {
            m_timeline.IsBuilt = false;
            m_highlight.Visible = false;
            // Queues the paint in which DrawTimeline rebuilds the layout and shows the marker
            // again.
            this.Invalidate();
        }

        /// <summary>
        /// Maps a playback state onto button enablement, images, Tags and status text. The Tag
        /// strings "Record", "Playback", "Stop", "Play", "Pause" and "Simulate" are compared
        /// literally by DisplayToolTipForButton, so they must stay in step with it.
        /// </summary>
        public void SetPlaybackState(hkVdbPlaybackHandler.State state)
        {
            // Compares against the requested state before the mapping below. With forced duration
            // display, a request for SimulationPaused while already in MoviePaused still passes
            // this check and runs the MoviePaused branch again.
            if (m_playbackState == state)
            {
                return;
            }

            // With forced duration display, simulation states are shown as movie states, so
            // DrawTimeline, which draws only in movie states or when forced, keeps the timeline
            // visible.
            if (m_forceDurationDisplay)
            {
                switch (state)
                {
                    case hkVdbPlaybackHandler.State.SimulationReady:
                    case hkVdbPlaybackHandler.State.SimulationPaused:
                    case hkVdbPlaybackHandler.State.SimulationPausedWithScriptBreakpoint:
                        state = hkVdbPlaybackHandler.State.MoviePaused;
                        break;

                    case hkVdbPlaybackHandler.State.SimulationPlaying:
                        state = hkVdbPlaybackHandler.State.MoviePlaying;
                        break;
                }
            }


            // Captured before the overwrite. The Recording branch uses it to decide whether to
            // keep the accumulated recording time.
            hkVdbPlaybackHandler.State priorState = m_playbackState;
            m_playbackState = state;

            // The background colour is set before the buttons, using the mapped state, so forced
            // display shows the movie colour.
            UpdateBackColor(state);

            switch (state)
            {
                // Disabled leaves only the load button usable among the state-driven buttons, and
                // it drops the ruler and the marker.
                case hkVdbPlaybackHandler.State.Disabled:
                    m_statusLabel.Visible = false;
                    m_stopSimulationButton.Enabled = false;
                    m_saveMovieButton.Enabled = false;
                    m_loadMovieButton.Enabled = true;
                    m_toggleRecordButton.Enabled = false;
                    m_toggleRecordButton.Image = Properties.Resources.Record;
                    m_toggleRecordButton.Tag = "Record";
                    m_toggleSimulationButton.Enabled = false;
                    m_toggleSimulationButton.Image = Properties.Resources.Simulate;
                    m_toggleSimulationButton.Tag = "Simulate";
                    m_simulateFromRoot.Enabled = false;
                    m_playbackSpeedSpinner.Enabled = false;
                    m_timeline.IsBuilt = false;
                    m_highlight.Visible = false;

                    DisableMovieControlButtons();
                    break;

                // Stop is enabled only in AlwaysRecord, where it acts as unload, and only without
                // forced display.
                case hkVdbPlaybackHandler.State.MoviePaused:
                    if (AlwaysRecord)
                    {
                        m_stopSimulationButton.Enabled = !m_forceDurationDisplay;
                    }
                    else
                    {
                        m_stopSimulationButton.Enabled = false;
                    }

                    m_statusLabel.Visible = false;
                    m_saveMovieButton.Enabled = true;
                    m_loadMovieButton.Enabled = true;
                    m_toggleRecordButton.Enabled = true;
                    // The record button turns into an unload button. The "Playback" Tag is what
                    // DisplayToolTipForButton reads to choose its text.
                    m_toggleRecordButton.Image = Properties.Resources.UnloadRecording;
                    m_toggleRecordButton.Tag = "Playback";

                    m_toggleMoviePlaybackButton.Image = Properties.Resources.Play;
                    m_toggleMoviePlaybackButton.Tag = "Play";

                    m_simulateFromRoot.Enabled = !m_forceDurationDisplay;
                    m_toggleSimulationButton.Enabled = !m_forceDurationDisplay;
                    m_toggleSimulationButton.Image = Properties.Resources.Simulate;
                    m_toggleSimulationButton.Tag = "Simulate";

                    m_playbackSpeedSpinner.Enabled = true;

                    // The order matters. Everything is enabled first, then UpdateFrameControls
                    // disables start/previous at frame 0 and end/next at the last frame.
                    EnableMovieControlButtons();
                    UpdateFrameControls();
                    break;

                // While a movie plays, frame stepping is off and the playback button stays enabled
                // showing Pause.
                case hkVdbPlaybackHandler.State.MoviePlaying:
                    if (AlwaysRecord)
                    {
                        m_stopSimulationButton.Enabled = !m_forceDurationDisplay;
                    }
                    else
                    {
                        m_stopSimulationButton.Enabled = false;
                    }

                    m_statusLabel.Visible = false;
                    m_saveMovieButton.Enabled = true;
                    m_loadMovieButton.Enabled = true;
                    // Overwritten a few lines below by the forced-display rule, which decides the
                    // final value.
                    m_toggleSimulationButton.Enabled = true;
                    m_toggleRecordButton.Enabled = true;
                    m_toggleRecordButton.Image = Properties.Resources.UnloadRecording;
                    m_toggleRecordButton.Tag = "Playback";
                    m_toggleMoviePlaybackButton.Image = Properties.Resources.Pause;
                    m_toggleMoviePlaybackButton.Tag = "Pause";
                    m_simulateFromRoot.Enabled = !m_forceDurationDisplay;
                    m_toggleSimulationButton.Enabled = !m_forceDurationDisplay;
                    m_toggleSimulationButton.Image = Properties.Resources.Simulate;
                    m_toggleSimulationButton.Tag = "Simulate";
                    m_playbackSpeedSpinner.Enabled = true;
                    m_toggleMoviePlaybackButton.Enabled = true;

                    m_goToEndButton.Enabled = false;
                    m_nextFrameButton.Enabled = false;
                    m_goToStartButton.Enabled = false;
                    m_previousFrameButton.Enabled = false;

                    break;

                // Ready state: simulate, simulate-from-root and record are available, and movie
                // controls are off.
                case hkVdbPlaybackHandler.State.SimulationReady:
                    m_statusLabel.Visible = true;
                    m_statusLabel.Text = "Ready to Simulate or Record";
                    m_stopSimulationButton.Enabled = false;
                    m_saveMovieButton.Enabled = false;
                    m_loadMovieButton.Enabled = true;
                    m_toggleRecordButton.Enabled = true;
                    m_toggleRecordButton.Tag = "Record";
                    m_toggleRecordButton.Image = Properties.Resources.Record;
                    m_toggleSimulationButton.Enabled = true;
                    m_toggleSimulationButton.Image = Properties.Resources.Simulate;
                    m_toggleSimulationButton.Tag = "Simulate";
                    m_simulateFromRoot.Enabled = true;
                    m_playbackSpeedSpinner.Enabled = true;
                    m_timeline.IsBuilt = false;
                    m_highlight.Visible = false;

                    DisableMovieControlButtons();
                    break;

                case hkVdbPlaybackHandler.State.SimulationStoppedWithScriptError:
                    {
                        // Reads the front end, so this branch and the ones below must not run
                        // before the constructor assigns m_frontEnd.
                        bool isRecording = m_frontEnd.VdbClient.isRecordingMovie;
                        m_statusLabel.Visible = true;
                        m_stopSimulationButton.Enabled = false;
                        m_saveMovieButton.Enabled = false;
                        m_loadMovieButton.Enabled = true;
                        m_simulateFromRoot.Enabled = true;
                        m_toggleSimulationButton.Enabled = true;
                        m_toggleSimulationButton.Image = Properties.Resources.Simulate;
                        m_toggleSimulationButton.Tag = "Simulate";
                        m_toggleRecordButton.Enabled = true;
                        // In AlwaysRecord mode the record button shows the Simulate image here.
                        m_toggleRecordButton.Image = ((AlwaysRecord) ? Properties.Resources.Simulate : Properties.Resources.Record);
                        m_toggleRecordButton.Tag = "Record";
                        m_statusLabel.Text = isRecording ? "Recording stopped with script error" : "Simulation stopped with script error";
                        m_playbackSpeedSpinner.Enabled = true;
                        m_timeline.IsBuilt = false;
                        m_highlight.Visible = false;

                        DisableMovieControlButtons();
                        break;
                    }

                case hkVdbPlaybackHandler.State.SimulationPaused:
                    {
                        bool isRecording = m_frontEnd.VdbClient.isRecordingMovie;
                        m_statusLabel.Visible = true;
                        // Stop stays disabled while a movie is recording and on a remote
                        // connection.
                        m_stopSimulationButton.Enabled = !isRecording
                            && (m_frontEnd.ConnectionHandler.ActiveConnectionType != hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION);
                        m_saveMovieButton.Enabled = false;
                        m_loadMovieButton.Enabled = true;
                        m_simulateFromRoot.Enabled = false;
                        m_toggleSimulationButton.Enabled = true;
                        m_toggleSimulationButton.Image = Properties.Resources.Resume;
                        m_toggleSimulationButton.Tag = "Simulate";
                        m_toggleRecordButton.Enabled = true;
                        m_toggleRecordButton.Image = (isRecording) ? Properties.Resources.Stop : Properties.Resources.Record;
                        m_toggleRecordButton.Tag = isRecording ? "Stop" : "Record";
                        m_statusLabel.Text = isRecording ? "Recording paused" : "Simulation paused";
                        m_playbackSpeedSpinner.Enabled = true;
                        m_timeline.IsBuilt = false;
                        m_highlight.Visible = false;

                        DisableMovieControlButtons();
                        // Starts the dot animation on the status text. The timer stops itself once
                        // the controller is no longer paused.
                        StartPausedTimer();
                        break;
                    }

                case hkVdbPlaybackHandler.State.SimulationPausedWithScriptBreakpoint:
                    {
                        bool isRecording = m_frontEnd.VdbClient.isRecordingMovie;
                        m_statusLabel.Visible = true;
                        m_stopSimulationButton.Enabled = !isRecording;
                        m_saveMovieButton.Enabled = false;
                        m_loadMovieButton.Enabled = true;
                        m_simulateFromRoot.Enabled = false;
                        m_toggleSimulationButton.Enabled = true;
                        m_toggleSimulationButton.Image = Properties.Resources.Resume;
                        m_toggleSimulationButton.Tag = "Simulate";
                        m_toggleRecordButton.Enabled = true;
                        m_toggleRecordButton.Image = (isRecording) ? Properties.Resources.Stop : Properties.Resources.Record;
                        m_toggleRecordButton.Tag = isRecording ? "Stop" : "Record";
                        m_statusLabel.Text = isRecording ? "Recording paused while Script has hit a breakpoint" : "Simulation paused while Script has hit a breakpoint";
                        m_playbackSpeedSpinner.Enabled = true;
                        m_timeline.IsBuilt = false;
                        m_highlight.Visible = false;

                        DisableMovieControlButtons();
                        StartPausedTimer();
                        break;
                    }

                // Live simulation: the toggle becomes Pause, and stop is allowed unless the
                // connection is remote.
                case hkVdbPlaybackHandler.State.SimulationPlaying:
                    {
                        // An empty generator name leaves out the " from " part.
                        String selectedGeneratorName = (m_frontEnd.SelectedGeneratorName != "") 
                            ? " from " + m_frontEnd.SelectedGeneratorName
                            : "";

                        m_statusLabel.Visible = true;
                        m_statusLabel.Text = "Simulating" + selectedGeneratorName;
                        m_stopSimulationButton.Enabled = !(m_frontEnd.ConnectionHandler.ActiveConnectionType == hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION);
                        m_saveMovieButton.Enabled = false;
                        m_loadMovieButton.Enabled = true;
                        m_toggleRecordButton.Enabled = true;
                        m_toggleRecordButton.Image = Properties.Resources.Record;
                        m_toggleRecordButton.Tag = "Record";
                        m_simulateFromRoot.Enabled = false;
                        m_toggleSimulationButton.Enabled = true;
                        m_toggleSimulationButton.Image = Properties.Resources.Pause;
                        m_toggleSimulationButton.Tag = "Pause";
                        m_playbackSpeedSpinner.Enabled = true;
                        m_timeline.IsBuilt = false;
                        m_highlight.Visible = false;

                        DisableMovieControlButtons();
                        break;
                    }


                // Recording: the record button becomes Stop, and the simulation toggle still
                // pauses.
                case hkVdbPlaybackHandler.State.Recording:
                    {
                        String selectedGeneratorName = (m_frontEnd.SelectedGeneratorName != "")
                            ? " from " + m_frontEnd.SelectedGeneratorName
                            : "";

                        // Stop is enabled only in AlwaysRecord, where OnStopSimulationButtonClick
                        // routes it to the record toggle.
                        if (AlwaysRecord)
                        {
                            m_stopSimulationButton.Enabled = true;
                        }
                        else
                        {
                            m_stopSimulationButton.Enabled = false;
                        }

                        m_saveMovieButton.Enabled = false;
                        m_loadMovieButton.Enabled = true;
                        m_toggleRecordButton.Enabled = true;
                        m_toggleRecordButton.Image = Properties.Resources.Stop;
                        m_toggleRecordButton.Tag = "Stop";
                        m_toggleSimulationButton.Enabled = true;
                        m_toggleSimulationButton.Image = Properties.Resources.Pause;
                        m_toggleSimulationButton.Tag = "Pause";
                        m_simulateFromRoot.Enabled = false;
                        m_playbackSpeedSpinner.Enabled = true;
                        m_timeline.IsBuilt = false;
                        m_highlight.Visible = false;

                        m_statusLabel.Visible = true;
                        m_statusLabel.Text = "Recording to cache" + selectedGeneratorName;

                        // Coming back from a state the playback controller counts as paused keeps
                        // the elapsed recording time. Any other entry restarts it from 0.
                        if (!m_frontEnd.PlaybackController.IsPaused(priorState))
                        {
                            m_elapsedTimeRecording = 0.0f;
                        }

                        DisableMovieControlButtons();
                        break;
                    }
            }

            // Runs after the switch so that it overrides whatever each state branch enabled.
            if (m_forceDurationDisplay)
            {
                m_saveMovieButton.Enabled = false;
                m_loadMovieButton.Enabled = false;
                m_toggleRecordButton.Enabled = false;
            }

            // Repaints so that DrawTimeline shows or hides the ruler for the new state.
            this.Invalidate();
        }

        /// <summary>
        /// The status label copies the control's new BackColor so it blends with the bar.
        /// </summary>
        public void UpdateBackColor(hkVdbPlaybackHandler.State state)
        {
            // A state not listed here leaves BackColor as it was.
            switch (state)
            {
                case hkVdbPlaybackHandler.State.Disabled:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_TopColor;
                    break;

                case hkVdbPlaybackHandler.State.MoviePaused:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_TopColor;
                    break;

                case hkVdbPlaybackHandler.State.MoviePlaying:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_TopColor;
                    break;

                case hkVdbPlaybackHandler.State.SimulationReady:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_TopColor;
                    break;

                case hkVdbPlaybackHandler.State.SimulationStoppedWithScriptError:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_ErrorColor;
                    break;

                case hkVdbPlaybackHandler.State.SimulationPaused:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_PausedColor;
                    break;

                case hkVdbPlaybackHandler.State.SimulationPausedWithScriptBreakpoint:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_BreakpointColor;
                    break;

                case hkVdbPlaybackHandler.State.SimulationPlaying:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_TopColor;
                    break;

                case hkVdbPlaybackHandler.State.Recording:
                    this.BackColor = hkColors.ColorScheme.PlaybackControl_TopColor;
                    break;
            }
            m_statusLabel.BackColor = this.BackColor;
        }

        /// <summary>
        /// Changing this does not re-run SetPlaybackState. Enablement and images chosen for the
        /// current state stay until the next state change, though tooltips and click routing follow
        /// the new value at once.
        /// </summary>
        public bool AlwaysRecord
        {
            get { return m_alwaysRecord; }
            set
            {
                if (m_alwaysRecord != value)
                {
                    m_alwaysRecord = value;
                    if (m_alwaysRecord)
                    {
                        // With the record button hidden, the load button takes the record button's
                        // Orange190 shape.
                        m_toggleRecordButton.Visible = false;
                        m_loadMovieButton.ButtonShape = hkRoundedButtonShape.Orange190;
                        // Repaints the button so the new shape shows straight away.
                        m_loadMovieButton.Invalidate();
                    }
                    else
                    {
                        m_toggleRecordButton.Visible = true;
                        m_loadMovieButton.ButtonShape = hkRoundedButtonShape.Orange170;
                        m_loadMovieButton.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mapped state, so with forced duration display a simulation state reads back
        /// as a movie state.
        /// </summary>
        public hkVdbPlaybackHandler.State GetPlaybackState()
        {
            return m_playbackState;
        }

        #region Paused Timer
        /// <summary>
        /// A Windows Forms timer, so ticks arrive on the UI thread and can edit the label directly.
        /// </summary>
        private void InitializePausedTimer()
        {
            m_pausedEllipsisTimer = new Timer();
            // Integer arithmetic gives 333 ms, about three ticks per second.
            m_pausedEllipsisTimer.Interval = 1 * 1000 / 3;
            m_pausedEllipsisTimer.Tick += new EventHandler(PausedEllipsisTimerTick);
        }

        /// <summary>
        /// Cycles the suffix "", " .", " . .", " . . ." (length 6), then back to "". The timer
        /// stops itself once the front end is no longer paused.
        /// </summary>
        private void PausedEllipsisTimerTick(object sender, EventArgs e)
        {
            // Calls the controller's parameterless check, not the stored state, so the dots stop
            // once the controller leaves its paused state, even before a state change reaches this
            // control.
            if (!m_frontEnd.PlaybackController.IsPaused())
            {
                m_pausedEllipsisTimer.Stop();
                return;
            }

            if (m_pausedEllipsisText.Length == 6)
            {
                m_pausedEllipsisText = String.Empty;
            }
            else
            {
                m_pausedEllipsisText += " .";
            }

            String normalText = "";

            // The base status text must contain no '.' of its own. The first '.' marks where the
            // suffix starts, and the cut at index-1 also drops the space before it. Worked
            // example: "Simulation paused . ." has its first '.' at 18, and Substring(0, 17)
            // leaves "Simulation paused".
            int ellipsesIndex = m_statusLabel.Text.IndexOf('.');
            if (ellipsesIndex == -1)
            {
                normalText = m_statusLabel.Text;
            }
            else
            {
                normalText = m_statusLabel.Text.Substring(0, ellipsesIndex - 1);
            }

            m_statusLabel.Text = normalText + m_pausedEllipsisText;
        }

        private void StartPausedTimer()
        {
            // Created lazily and kept for later pauses.
            if (m_pausedEllipsisTimer == null)
            {
                InitializePausedTimer();
            }

            // Each pause starts without dots.
            m_pausedEllipsisText = String.Empty;
            m_pausedEllipsisTimer.Start();
        }
        #endregion

        /// <summary>
        /// Only positive deltas are counted, and only in the Recording state. The delta is divided
        /// by the speed multiplier. Worked example: with multiplier 2, a delta of 0.1 adds 0.05.
        /// </summary>
        public void IncrementElapsedRecordingTime(float deltaTime)
        {
            if (m_playbackState == hkVdbPlaybackHandler.State.Recording && deltaTime > 0.0f)
            {
                // Guards against a multiplier of 0, which can come through the
                // PlaybackSpeedMultiplier setter.
                deltaTime *= (1.0f / ((PlaybackSpeedMultiplier == 0) ? 1.0f : PlaybackSpeedMultiplier));
                m_elapsedTimeRecording += deltaTime;

                // The same " from" suffix rule as the Recording branch of SetPlaybackState.
                String selectedGeneratorName = (m_frontEnd.SelectedGeneratorName != "") ? " from " + m_frontEnd.SelectedGeneratorName : "";

                String statusText = "Recording to cache" + selectedGeneratorName + ":";
                if (m_timeDisplayUnits == hkTimeDisplayUnit.Frames)
                {
                    // Frames mode converts the scaled seconds back through SecondsToFrames, which
                    // divides by the multiplier again. Worked example: at speed 1 and 60
                    // samples/s, 0.5 s shows "Recording to cache:30 frames", with no space after
                    // the colon.
                    statusText = statusText + SecondsToFrames(m_elapsedTimeRecording) + " frames";
                }
                else
                {
                    // Seconds mode prints two decimals, for example "Recording to cache:1.25
                    // seconds".
                    statusText = statusText + String.Format("{0:0.00}", m_elapsedTimeRecording) + " seconds";
                }

                // Leaves the label alone when the text would not change.
                if (statusText != m_statusLabel.Text)
                {
                    m_statusLabel.Text = statusText;
                }
            }
        }

        /// <summary>
        /// Same enable rule as UpdateHighlightLocationAndPlaybackButtons: end/next are off at the
        /// last frame, and start/previous are off at frame 0.
        /// </summary>
        private void UpdateFrameControls()
        {
            // Reads the fields directly. Worked example: before any duration is set, both are -1
            // and equal, so end/next go off, while start/previous go on because -1 is not 0.
            if (m_elapsedTimeInFrames == m_durationInFrames)
            {
                m_goToEndButton.Enabled = false;
                m_nextFrameButton.Enabled = false;
            }
            else
            {
                m_goToEndButton.Enabled = true;
                m_nextFrameButton.Enabled = true;
            }

            if (m_elapsedTimeInFrames == 0)
            {
                m_goToStartButton.Enabled = false;
                m_previousFrameButton.Enabled = false;
            }
            else
            {
                m_goToStartButton.Enabled = true;
                m_previousFrameButton.Enabled = true;
            }
        }

        /// <summary>
        /// Used by every non-movie state, so stepping and movie playback are unavailable outside
        /// movies.
        /// </summary>
        private void DisableMovieControlButtons()
        {
            m_toggleMoviePlaybackButton.Enabled = false;
            m_goToEndButton.Enabled = false;
            m_goToStartButton.Enabled = false;
            m_previousFrameButton.Enabled = false;
            m_nextFrameButton.Enabled = false;
        }

        /// <summary>
        /// MoviePaused follows this with UpdateFrameControls, which turns the end or start pair
        /// back off.
        /// </summary>
        private void EnableMovieControlButtons()
        {
            m_toggleMoviePlaybackButton.Enabled = true;
            m_goToEndButton.Enabled = true;
            m_goToStartButton.Enabled = true;
            m_previousFrameButton.Enabled = true;
            m_nextFrameButton.Enabled = true;
        }

        /// <summary>
        /// frames = seconds * samples per second / speed. Worked example: 2 s at 60 samples/s and
        /// speed 0.5 gives 240 frames. Midpoints round away from zero.
        /// </summary>
        public int SecondsToFrames(float seconds)
        {
            // The product is computed in float before widening to double.
            double frames = seconds * PlaybackSamplesPerSecond / PlaybackSpeedMultiplier;
            frames = Math.Round(frames, MidpointRounding.AwayFromZero);
            // The value was already rounded, so the cast only drops the zero fraction.
            return (int)frames;
        }

        /// <summary>
        /// Inverse of SecondsToFrames: 240 / 60 * 0.5 = 2 s. PlaybackSamplesPerSecond must be
        /// non-zero, or float division yields infinity or NaN rather than an exception.
        /// </summary>
        public float FramesToSeconds(float frames)
        {
            return (frames / PlaybackSamplesPerSecond) * PlaybackSpeedMultiplier;
        }

        #region Building and Drawing the Timeline

        /// <summary>
        /// Sizes the ruler so that labels never crowd each other. The major step grows in 5-frame
        /// increments until one major interval is at least as wide as the longest label plus 15
        /// pixels. Worked example: with 735 px and 300 frames, PixelsPerFrame is 2.45. If the
        /// minimum width is 35 px, the steps try 1, 5, 10 and 15 frames, and 15 frames at 36.8 px
        /// is the first to fit.
        /// </summary>
        private Timeline BuildTimeline(Graphics graphics, int widthInPixels, float durationInFrames, hkTimeDisplayUnit timeDisplayUnit)
        {
            Timeline timeline = new Timeline();
            float minRulingWidth;

            string maxValueText;

            // Seconds mode measures the duration as two-decimal seconds text, and frames mode
            // measures the integer count. For 300 frames that is "300".
            if (timeDisplayUnit == hkTimeDisplayUnit.Seconds)
            {
                maxValueText = String.Format("{0:0.00}", FramesToSeconds(durationInFrames));
            }
            else
            {
                maxValueText = ((int)durationInFrames).ToString();
            }

            // Measured in the control's font, the same font DrawTimeline uses for the labels, so
            // the spacing matches what is drawn.
            SizeF textSize = graphics.MeasureString(maxValueText, this.Font);
            // The 15 px is the gap reserved between neighbouring labels.
            minRulingWidth = textSize.Width + 15;

            // The label is measured before this clamp, so a duration of 0 or -1 still measures its
            // own text. The clamp keeps PixelsPerFrame finite and positive.
            if (durationInFrames < 1.0f)
            {
                durationInFrames = 1.0f;
            }

            // The search below ends only while PixelsPerFrame is positive, which needs a positive
            // width in pixels.
            timeline.PixelsPerFrame = widthInPixels / durationInFrames;

            // The first candidate is one frame per major step. If a single frame is already wide
            // enough, the loop never runs and the step stays 1.
            float rulingWidth = timeline.PixelsPerFrame;
            timeline.FramesPerMajorRuling = 1;
            int alternateFramesPerMajorRuling = 5;
            while (rulingWidth < minRulingWidth)
            {
                rulingWidth = timeline.PixelsPerFrame * alternateFramesPerMajorRuling;
                timeline.FramesPerMajorRuling = alternateFramesPerMajorRuling;
                alternateFramesPerMajorRuling += 5;
            }

            // Picks the smallest divisor whose minor spacing is still at least 5 px, so minor
            // ticks are as dense as that allows. In the example above, 15 frames at 36.8 px gives
            // i=3: 5 minor rulings of 3 frames, 7.4 px apart. If no divisor reaches 5 px, the last
            // divisor found stays in place. NumberOfMinorRulings stays 0 when the major step is 1
            // frame.
            timeline.NumberOfMinorRulings = 0;
            for (int i = 1; i < timeline.FramesPerMajorRuling; i++)
            {
                if (timeline.FramesPerMajorRuling % i == 0)
                {
                    timeline.NumberOfMinorRulings = timeline.FramesPerMajorRuling / i;
                    if (rulingWidth / timeline.NumberOfMinorRulings >= 5)
                    {
                        break;
                    }
                }
            }

            timeline.IsBuilt = true;

            return timeline;
        }

        private void DrawTimeline(PaintEventArgs e)
        {
            // Don't draw timeline unless playing back a movie
            if (m_playbackState != hkVdbPlaybackHandler.State.MoviePaused && m_playbackState != hkVdbPlaybackHandler.State.MoviePlaying && !m_forceDurationDisplay)
            {
                return;
            }

            // Built here rather than in RebuildTimeline because label widths can only be measured
            // with a Graphics object.
            if (!m_timeline.IsBuilt)
            {
                m_timeline = BuildTimeline(e.Graphics, m_timelineXMaximum - m_timelineXMinimum, m_durationInFrames, m_timeDisplayUnits);
            }

            Graphics graphics = e.Graphics;

            // All four tick y values come from the marker's Y and height, so moving or resizing
            // the marker also moves the ticks and the label row.
            int tickMinorStart = m_highlight.Location.Y;
            int tickMinorEnd = (int)(tickMinorStart + (m_highlight.Height / 2.5f));
            int tickMajorEnd = m_highlight.Location.Y;
            int tickMajorStart = (int)(tickMajorEnd + (m_highlight.Height / 3.0f));

            int x;

            // Labels start 2 px below the end of the major tick.
            int textPosition = tickMinorEnd + 2;

            // The loop stops before t reaches the duration, so the closing tick at the exact
            // duration is drawn here on its own.
            int lastTickX = (int)Math.Round(m_durationInFrames * m_timeline.PixelsPerFrame + m_timelineXMinimum); ;
            graphics.DrawLine(m_minorTimelineTickPen, lastTickX, tickMajorEnd, lastTickX, tickMinorStart);

            // t is advanced inside the minor loop. With 5 minor rulings of 3 frames, the major
            // tick is at 0, the minors at 3, 6, 9 and 12, and the extra step below lands on the
            // next major tick at 15.
            for (float t = 0; t < m_durationInFrames; )
            {
                // Uses the same frame-to-x mapping as the marker, so the marker lines up with the
                // ticks.
                x = (int)Math.Round(t * m_timeline.PixelsPerFrame + m_timelineXMinimum);
                graphics.DrawLine(m_majorTimelineTickPen, x, tickMajorStart, x, tickMinorEnd);

                String unitText;

                // In seconds mode the first label still prints "0" rather than "0.00".
                if (m_timeDisplayUnits == hkTimeDisplayUnit.Frames || t == 0.0f)
                {
                    unitText = String.Format("{0:0}", t);
                }
                else
                {
                    unitText = String.Format("{0:0.00}", FramesToSeconds(t));
                }

                // Centres the label on its tick.
                int textLocationX = x - ((int)graphics.MeasureString(unitText, this.Font).Width / 2);
                graphics.DrawString(unitText, this.Font, m_timelineNumberLabelBrush, textLocationX, textPosition);

                // Without minor rulings, each pass advances by one whole major interval.
                if (m_timeline.NumberOfMinorRulings > 0)
                {
                    int tickX;
                    for (int i = 1; i < m_timeline.NumberOfMinorRulings; i++)
                    {
                        t += m_timeline.FramesPerMinorRuling;
                        // Stops minor ticks past the end. t keeps the overshoot, so after the
                        // following step the outer loop ends.
                        if (t > m_durationInFrames)
                        {
                            break;
                        }

                        tickX = (int)Math.Round(t * m_timeline.PixelsPerFrame + m_timelineXMinimum);
                        graphics.DrawLine(m_minorTimelineTickPen, tickX, tickMajorEnd, tickX, tickMinorStart);
                    }

                    t += m_timeline.FramesPerMinorRuling;
                }
                else
                {
                    t += m_timeline.FramesPerMajorRuling;
                }
            }

            // RebuildTimeline hides the highlight, and it is placed again only after a rebuild
            // here. Its position depends on PixelsPerFrame.
            if (!m_highlight.Visible)
            {
                m_highlight.Visible = true;
                UpdateHighlightLocationAndPlaybackButtons();
            }
        }

        #endregion

        #region Set Frame Numbers
        /// <summary>
        /// Inverse of the highlight mapping. Worked example: with PixelsPerFrame 2.45 and a minimum
        /// of 1, x=50 gives (50-1)/2.45 = 20, so frame 20. Out-of-range x is clamped to
        /// 0..duration.
        /// </summary>
        private void SetTimeFromX(int x)
        {
            // Does nothing before a ruler exists, for example in states where DrawTimeline returns
            // early.
            if (!m_timeline.IsBuilt)
            {
                return;
            }

            // Rounds to the nearest frame, so a click between two ticks snaps to the closer one.
            int newTime = (int)Math.Round((x - m_timelineXMinimum) / m_timeline.PixelsPerFrame);
            if (newTime < 0)
            {
                newTime = 0;
            }
            else if (newTime > m_durationInFrames)
            {
                newTime = m_durationInFrames;
            }

            // An unchanged frame fires no callback and causes no repaint, so small drags within
            // one frame are silent.
            if (ElapsedTimeInFrames != newTime)
            {
                // Set before the callback so that subscribers reading ElapsedTimeInFrames see the
                // new frame.
                ElapsedTimeInFrames = newTime;
                // The field is public and can be assigned null, which would replace the empty
                // default.
                if (SetFrameCallback != null)
                {
                    SetFrameCallback(m_elapsedTimeInFrames);
                }
                // Repaints at once so the highlight follows a drag without waiting for the message
                // queue.
                this.Update();
            }
        }

        private void UpdateHighlightLocationAndPlaybackButtons()
        {
            if (m_timeline.IsBuilt)
            {
                // Frame to pixel, the same formula DrawTimeline uses for tick positions.
                int x = (int)Math.Round(m_timeline.PixelsPerFrame * m_elapsedTimeInFrames + m_timelineXMinimum);
                // Centres the 5 px marker on its frame: (5-1)/2 = 2, so a frame at x=50 puts the
                // marker's left edge at 48.
                m_highlight.Location = new Point(x - (m_highlight.Width - 1) / 2, m_highlight.Location.Y);
            }

            // Refreshed even when no ruler exists. The rule matches UpdateFrameControls but goes
            // through the properties.
            m_goToEndButton.Enabled = !(ElapsedTimeInFrames == DurationInFrames);
            m_goToStartButton.Enabled = !(ElapsedTimeInFrames == 0);
            m_previousFrameButton.Enabled = !(ElapsedTimeInFrames == 0);
            m_nextFrameButton.Enabled = !(ElapsedTimeInFrames == DurationInFrames);
        }
        #endregion



        #region Tooltips

        /// <summary>
        /// Only one tooltip exists at a time. While m_toolTip is set, no new one is shown until
        /// MouseLeaveHandler or a miss in DisplayToolTipWhenMouseAt disposes it. An empty message
        /// creates no tooltip.
        /// </summary>
        private void DisplayToolTipForButton(Button b)
        {
            if (m_toolTip == null)
            {
                String message = "";

                if (b == m_goToStartButton)
                {
                    message = "Go to start\r\n(Ctrl+[)";
                }
                else if (b == m_goToEndButton)
                {
                    message = "Go to end\r\n(Ctrl+])";
                }
                else if (b == m_previousFrameButton)
                {
                    message = "Go to previous frame\r\n([)";
                }
                else if (b == m_nextFrameButton)
                {
                    message = "Go to next frame\r\n(])";
                }
                else if (b == m_stopSimulationButton)
                {
                    // in alwaysrecord mode, this button is actually
                    // the 'stop recording' button
                    if (AlwaysRecord)
                    {
                        switch (m_playbackState)
                        {
                            case hkVdbPlaybackHandler.State.Recording:
                                {
                                    message = "Stop recording\r\n(Space)";
                                    break;
                                }

                            case hkVdbPlaybackHandler.State.MoviePlaying:
                            case hkVdbPlaybackHandler.State.MoviePaused:
                                {
                                    message = "Unload recording\r\n(Shift+Space)";
                                    break;
                                }

                            default:
                                {
                                    // In other states the stop button gets no tooltip, because an
                                    // empty message creates none.
                                    message = "";
                                    break;
                                }
                        }
                    }
                    else
                    {
                        message = "Stop simulation, reset world, and assign selection\r\n(Space)";
                    }
                }
                else if (b == m_simulateFromRoot)
                {
                    if (AlwaysRecord)
                    {
                        message = "Start recording with root behavior\r\n(Ctrl+Space)";
                    }
                    else
                    {
                        message = "Start simulating with root behavior\r\n(Ctrl+Space)";
                    }
                }
                else if (b == m_toggleMoviePlaybackButton)
                {
                    // The shortcut hint is left out while the movie is playing or the button is
                    // disabled.
                    String space = (m_toggleMoviePlaybackButton.Enabled) ? "(Space)" : "";
                    if (m_playbackState == hkVdbPlaybackHandler.State.MoviePlaying)
                    {
                        space = "";
                    }

                    // Reads the Tag that SetPlaybackState last assigned, so the text follows the
                    // button's current image.
                    if ((String)(b.Tag) == "Pause")
                    {
                        message = "Pause" + "\r\n" + space;
                    }
                    else
                    {
                        message = "Play" + "\r\n" + space;
                    }
                }
                else if (b == m_toggleRecordButton)
                {
                    if ((String)(b.Tag) == "Record")
                    {
                        if (AlwaysRecord)
                        {
                            message = "Start recording\r\n(Space)";
                        }
                        else
                        {
                            message = "Start recording to file\r\n(Shift+Space)";
                        }
                    }
                    else if ((String)b.Tag == "Playback")
                    {
                        message = "Unload recording and return to simulation\r\n(Shift+Space)";
                    }
                    else
                    {
                        message = "Stop recording\r\n(Space)";
                    }
                }
                else if (b == m_toggleSimulationButton)
                {
                    if (AlwaysRecord)
                    {
                        switch (m_playbackState)
                        {
                            case hkVdbPlaybackHandler.State.Recording:
                                {
                                    message = "Pause simulation\r\n(Ctrl+Space)";
                                    break;
                                }

                            case hkVdbPlaybackHandler.State.SimulationPaused:
                                {
                                    message = "Resume simulation\r\n(Ctrl+Space)";
                                    break;
                                }

                            default:
                                {
                                    message = "Start recording selected node\r\n(Space)";
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // Stop being enabled is the cue for a paused simulation, so the tooltip
                        // offers resume instead of start.
                        if ((String)b.Tag == "Simulate")
                        {
                            if (m_stopSimulationButton.Enabled)
                            {
                                message = "Resume simulation\r\n(Ctrl+Space)";
                            }
                            else
                            {
                                message = "Start simulating selected node\r\n(Space)";
                            }
                        }
                        else
                        {
                            message = "Pause simulation\r\n(Ctrl+Space)";
                        }
                    }
                }
                else if (b == m_loadMovieButton)
                {
                    message = "Open Movie";
                }
                else if (b == m_saveMovieButton)
                {
                    message = "Save Movie";
                }
                else if( b == m_optionsButton )
                {
                    message = "Display the general Options dialog";
                }

				// Shows the tooltip centred under the button, 5 px below its bottom edge.
				if (message != String.Empty)
                {
                    m_toolTip = new ToolTip();
                    m_toolTip.Show(message, b, b.Width / 2, b.Height + 5);
                }
            }
        }

        /// <summary>
        /// Hit-tests the panel's children by hand. Windows Forms passes mouse moves over a disabled
        /// child to its parent, so disabled buttons still get tooltips this way. The location is in
        /// panel coordinates, the same space as each child's Location.
        /// </summary>
        private void DisplayToolTipWhenMouseAt(object sender, Point location)
        {
            // The sender is one of the two button panels, and a non-control sender is ignored.
            Control panel = sender as Control;
            if (panel == null)
            {
                return;
            }

            Rectangle rect = new Rectangle();

            // The first child whose bounds contain the point wins, in the panel's Controls order.
            foreach (Control c in panel.Controls)
            {
                if (c is Button)
                {
                    Button b = c as Button;
                    rect.Location = b.Location;
                    rect.Width = b.Width;
                    rect.Height = b.Height;
                    if (rect.Contains(location))
                    {
                        DisplayToolTipForButton(b);
                        return;
                    }
                }
                else if (c is hkSpinnerControl)
                {
                    hkSpinnerControl spinner = c as hkSpinnerControl;
                    rect.Location = spinner.Location;
                    rect.Width = spinner.Width;
                    rect.Height = spinner.Height;
                    if (rect.Contains(location))
                    {
                        // Passes null for the event arguments, which the speed tooltip method does
                        // not read.
                        DisplayPlaybackSpeedToolTip(spinner, null);
                        return;
                    }
                }
            }
            // The pointer is over no button or spinner, so the current tooltip is removed.
            if (m_toolTip != null)
            {
                m_toolTip.Dispose();
                m_toolTip = null;
            }

        }

        /// <summary>
        /// Uses SetToolTip on the marker, so the text appears on the ToolTip's own hover delay
        /// rather than immediately.
        /// </summary>
        private void HighlightMouseHover(object sender, EventArgs e)
        {
            // Frames and seconds use the same conversions as the ruler, so the seconds change with
            // the speed multiplier.
            String sec = "Seconds: " + (String.Format("{0:0.000}", FramesToSeconds(m_elapsedTimeInFrames))) + " of " + (String.Format("{0:0.000}", FramesToSeconds(m_durationInFrames)));
            String fra = "Frames: " + m_elapsedTimeInFrames + " of " + m_durationInFrames;
            // Worked example: 30 of 120 frames shows 25.0.
            String per = "Percent: " + String.Format("{0:0.0}", (float)m_elapsedTimeInFrames / (float)m_durationInFrames * 100);

            m_toolTip = new ToolTip();
            m_toolTip.SetToolTip(m_highlight, sec + "\n" + fra + "\n" + per);
        }
        #endregion

        #region MouseOver

        /// <summary>
        /// Only the control's own surface is wired for MouseDown, so presses on the buttons and
        /// panels never move the frame.
        /// </summary>
        private void MouseDownHandler(object sender, MouseEventArgs e)
        {
            if (m_timeline.IsBuilt)
            {
                if (e.Button == MouseButtons.Left)
                {
                    SetTimeFromX(e.X);
                }
            }
        }

        private void DisplayPlaybackSpeedToolTip(Object sender, EventArgs e)
        {
            // The sender is the spinner, from its own hover event or from the panel hit-test.
            hkSpinnerControl spinner = sender as hkSpinnerControl;
            if (m_toolTip == null)
            {
                // Built only when no tooltip is showing, the same single-tooltip rule as the
                // buttons.
                String message = "Controls how fast animations and the cache play back, or the speed at which a simulation occurs." + "\r\n" + 
                    "For example, a value of 1 is normal speed, 0.5 is one-half " +
                    " speed (slower), and a value of 3 is three times faster.";

                m_toolTip = new ToolTip();
                m_toolTip.Show(message, spinner, spinner.Width / 2, spinner.Height + 5);
            }
        }

        /// <summary>
        /// Drag scrubbing: the frame follows the mouse only while the left button is held and a
        /// ruler exists.
        /// </summary>
        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            if (m_timeline.IsBuilt)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Mouse coordinates on the highlight are relative to the highlight. Adding its
                    // Location.X turns them into control coordinates, which is what SetTimeFromX
                    // expects.
                    if (sender == m_highlight)
                    {
                        SetTimeFromX(e.X + m_highlight.Location.X);
                    }
                    else
                    {
                        SetTimeFromX(e.X);
                    }
                    
                    // Refreshes the frame buttons from the fields after the drag step.
                    UpdateFrameControls();
                }
            }
        }

        private void ControlPanelMouseMove(object sender, MouseEventArgs e)
        {
            // Tooltips are shown only while no mouse button is held.
            if (e.Button == MouseButtons.None)
            {
                DisplayToolTipWhenMouseAt(sender, e.Location);
            }
        }

        /// <summary>
        /// Hover on a button, enabled ones included, shows its tooltip through the same message
        /// table as the hit-test.
        /// </summary>
        private void ButtonMouseHoverHandler(object sender, EventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                DisplayToolTipForButton(b);
            }
        }

        /// <summary>
        /// Any wired control losing the mouse clears the tooltip, which lets the next hover create
        /// a new one.
        /// </summary>
        private void MouseLeaveHandler(object sender, EventArgs e)
        {
            if (m_toolTip != null)
            {
                m_toolTip.Dispose();
                m_toolTip = null;
            }
        }
        #endregion
    }
}
