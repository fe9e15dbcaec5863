/*
 * Holds the application's shared colour values and tells subscribers when one changes. Each
 * property keeps its colour in a private field, and most setters store the new value before
 * checking it. Only if it differs from the old one do they call one of three notifiers, which
 * decide which areas are flagged as changed. Border setters flag borders only, tool-strip and text
 * setters flag tool strips only, and timeline, record, arrow, publish and disabled-button setters
 * flag application, border and tool-strip colours together. Every notifier ends in one method that
 * builds an ApplicationColoursChangedEventArgs and raises ApplicationColoursChanged synchronously.
 * The Mac display colours are plain fields and raise nothing.
 */
using System;
using System.Drawing;

namespace Evdador.Podium
{
    /// <summary>
    /// Provides a central point of colour management.  Also,
    /// notification of colour change.
    /// </summary>
    partial class ApplicationColours
    {
        #region Events

        /// <summary>
        /// Raised synchronously from inside a property setter or one of the user-interface
        /// notifiers below. Handlers receive this instance as sender and a set of flags, and should
        /// test each flag to decide which of their colours to re-read.
        /// </summary>
        public event ApplicationColoursChangedEventHandler ApplicationColoursChanged;

        #endregion

        #region Borders, headers, footers etc
        /// <summary>
        /// NonSerialized leaves this field, like every colour field in this file, out of runtime
        /// serialisation of the object. A deserialised instance therefore starts with the default
        /// Color, which equals Color.Empty, until each property is set again.
        /// </summary>
        [NonSerialized()]
        private Color m_borderNormal;
        /// <summary>
        /// Setter order matters: the field is written before the comparison, so a handler that
        /// reads BorderNormal during the event already sees the new value. Assigning the value it
        /// already holds raises nothing. A real change goes through OnBorderColoursChanged, so
        /// borderChanged is true and every other flag is false.
        /// </summary>
        public Color BorderNormal
        {
            get { return m_borderNormal; }
            set 
            {
                Color oldValue = m_borderNormal;
                m_borderNormal = value;

                if (oldValue != value)
                {
                    OnBorderColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_borderLight;
        /// <summary>
        /// BorderLight notifies exactly as BorderNormal does, so changing both in turn raises two
        /// separate border events, one per setter.
        /// </summary>
        public Color BorderLight
        {
            get { return m_borderLight; }
            set
            {
                Color oldValue = m_borderLight;
                m_borderLight = value;

                if (oldValue != value)
                {
                    OnBorderColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region ToolStrip colours
        /// <summary>
        /// Every setter in this region, including the text and text-shadow colours, calls
        /// OnToolStripColoursChanged. A subscriber therefore sees only ToolStripChanged set when
        /// any of them changes.
        /// </summary>
        [NonSerialized()]
        private Color m_toolStripNormal;
        public Color ToolStripNormal
        {
            get { return m_toolStripNormal; }
            set
            {
                Color oldValue = m_toolStripNormal;
                m_toolStripNormal = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_toolStripLight;
        public Color ToolStripLight
        {
            get { return m_toolStripLight; }
            set
            {
                Color oldValue = m_toolStripLight;
                m_toolStripLight = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_toolStripLightLight;
        /// <summary>
        /// ToolStripLightLight is a third shade beside ToolStripNormal and ToolStripLight. Nothing
        /// here derives it from the other two, so each must be assigned on its own.
        /// </summary>
        public Color ToolStripLightLight
        {
            get { return m_toolStripLightLight; }
            set
            {
                Color oldValue = m_toolStripLightLight;
                m_toolStripLightLight = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_textColour;
        /// <summary>
        /// Although named for text, this colour notifies through the tool-strip path. A handler
        /// must refresh it on ToolStripChanged to pick up a change.
        /// </summary>
        public Color TextColour
        {
            get { return m_textColour; }
            set
            {
                Color oldValue = m_textColour;
                m_textColour = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_textHoverColour;
        public Color TextHoverColour
        {
            get { return m_textHoverColour; }
            set 
            {
                Color oldValue = m_textHoverColour;
                m_textHoverColour = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_textPressedColour;
        public Color TextPressedColour
        {
            get { return m_textPressedColour; }
            set
            {
                Color oldValue = m_textPressedColour;
                m_textPressedColour = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_textShadowColour;
        /// <summary>
        /// The three shadow colours (normal, pressed, hover) notify separately, so setting all
        /// three can raise up to three tool-strip events.
        /// </summary>
        public Color TextShadowColour
        {
            get { return m_textShadowColour; }
            set
            {
                Color oldValue = m_textShadowColour;
                m_textShadowColour = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_textShadowPressedColour;
        public Color TextShadowPressedColour
        {
            get { return m_textShadowPressedColour; }
            set
            {
                Color oldValue = m_textShadowPressedColour;
                m_textShadowPressedColour = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_textShadowHoverColour;
        public Color TextShadowHoverColour
        {
            get { return m_textShadowHoverColour; }
            set
            {
                Color oldValue = m_textShadowHoverColour;
                m_textShadowHoverColour = value;

                if (oldValue != value)
                {
                    OnToolStripColoursChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Mac specific colours

        /// <summary>
        /// The Mac display colours have plain setters: assigning one stores it with no comparison
        /// and raises no event. Anything drawn with them keeps its old colour until it reads the
        /// property again for some other reason.
        /// </summary>
        [NonSerialized()]
        private Color m_macDisplayBackground;
        public Color MacDisplayBackground
        {
            get { return m_macDisplayBackground; }
            set { m_macDisplayBackground = value; }
        }

        [NonSerialized()]
        private Color m_macDisplayBorder;
        public Color MacDisplayBorder
        {
            get { return m_macDisplayBorder; }
            set { m_macDisplayBorder = value; }
        }

        [NonSerialized()]
        private Color m_macDisplayHandles;
        public Color MacDisplayHandles
        {
            get { return m_macDisplayHandles; }
            set { m_macDisplayHandles = value; }
        }

        [NonSerialized()]
        private Color m_macDisplayText;
        public Color MacDisplayText
        {
            get { return m_macDisplayText; }
            set { m_macDisplayText = value; }
        }

        [NonSerialized()]
        private Color m_macDisplayRules;
        public Color MacDisplayRules
        {
            get { return m_macDisplayRules; }
            set { m_macDisplayRules = value; }
        }

        #endregion

        #region General timeline colours


        #region Zero position line
        [NonSerialized()]
        private Color m_zeroPositionLine;
        /// <summary>
        /// ZeroPositionLine and every setter after it notify through the EventArgs overload of
        /// OnApplicationColoursChanged. That overload marks application, border and tool-strip
        /// colours as changed but not paths.
        /// </summary>
        public Color ZeroPositionLine
        {
            get { return m_zeroPositionLine; }
            set
            {
                Color oldValue = m_zeroPositionLine;
                m_zeroPositionLine = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Rule and second/frame number colours
        [NonSerialized()]
        private Color m_timelineText;
        /// <summary>
        /// TimelineText and TimelineRule are independent. A change to either raises one full
        /// application event even when the other is unchanged.
        /// </summary>
        public Color TimelineText
        {
            get { return m_timelineText; }
            set
            {
                Color oldValue = m_timelineText;
                m_timelineText = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_timelineRule;
        /// <summary>
        /// The rule colour follows the same store, compare and raise order, so handlers reading
        /// TimelineRule during the event get the new value.
        /// </summary>
        public Color TimelineRule
        {
            get { return m_timelineRule; }
            set
            {
                Color oldValue = m_timelineRule;
                m_timelineRule = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Start and end cursor colours
        [NonSerialized()]
        private Color m_cursor;
        public Color Cursor
        {
            get { return m_cursor; }
            set
            {
                Color oldValue = m_cursor;
                m_cursor = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion
        #endregion


        #region Recording timeline colours
        /// <summary>
        /// Each setter raises its own event, so updating several record colours together causes one
        /// application-wide event per changed colour. Every subscribed handler runs that many
        /// times.
        /// </summary>
        [NonSerialized()]
        private Color m_recordTrackSelectionBars;
        /// <summary>
        /// The colour of the bar denoting the currently selected records.
        /// </summary>
        public Color RecordTrackSelectionBars
        {
            get { return m_recordTrackSelectionBars; }
            set 
            {
                Color oldValue = m_recordTrackSelectionBars;
                m_recordTrackSelectionBars = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        
        [NonSerialized()]
        private Color m_recordIndentTop;
        /// <summary>
        /// RecordIndentTop and RecordIndentBottom are stored separately and nothing here keeps them
        /// consistent, so a caller changing the pair must set both.
        /// </summary>
        public Color RecordIndentTop
        {
            get { return m_recordIndentTop; }
            set 
            {
                Color oldValue = m_recordIndentTop;
                m_recordIndentTop = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_recordIndentBottom;
        /// <summary>
        /// Setting RecordIndentBottom to the colour it already holds raises nothing, even if
        /// RecordIndentTop was just changed.
        /// </summary>
        public Color RecordIndentBottom
        {
            get { return m_recordIndentBottom; }
            set 
            {
                Color oldValue = m_recordIndentBottom;
                m_recordIndentBottom = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_recordUnlinkedMarker;
        public Color RecordUnlinkedMarker
        {
            get { return m_recordUnlinkedMarker; }
            set
            {
                Color oldValue = m_recordUnlinkedMarker;
                m_recordUnlinkedMarker = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Play knob colours
        [NonSerialized()]
        private Color m_playMarker;
        /// <summary>
        /// PlayMarker uses explicit this. qualifiers but behaves exactly like the other timeline
        /// setters: store, compare, then raise the full application event on a change.
        /// </summary>
        public Color PlayMarker
        {
            get { return this.m_playMarker; }
            set
            {
                Color oldValue = this.m_playMarker;
                this.m_playMarker = value;

                if (oldValue != value)
                {
                    this.OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Record tooltips
        /// <summary>
        /// Tooltip colours for when records/chapters have been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordConfirmedTooltipTop;
        /// <summary>
        /// The confirmed tooltip colours come as a Top and Bottom pair, as do the unconfirmed ones
        /// below, and each of the four notifies independently.
        /// </summary>
        public Color RecordConfirmedTooltipTop
        {
            get { return m_recordConfirmedTooltipTop; }
            set 
            {
                Color oldValue = m_recordConfirmedTooltipTop;
                m_recordConfirmedTooltipTop = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tooltip colours for when records/chapters have been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordConfirmedTooltipBottom;
        public Color RecordConfirmedTooltipBottom
        {
            get { return m_recordConfirmedTooltipBottom; }
            set 
            {
                Color oldValue = m_recordConfirmedTooltipBottom;
                m_recordConfirmedTooltipBottom = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tooltip colours for when records/chapters have not been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordUnconfirmedTooltipTop;
        public Color RecordUnconfirmedTooltipTop
        {
            get { return m_recordUnconfirmedTooltipTop; }
            set 
            {
                Color oldValue = m_recordUnconfirmedTooltipTop;
                m_recordUnconfirmedTooltipTop = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tooltip colours for when records/chapters have not been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordUnconfirmedTooltipBottom;
        /// <summary>
        /// As with the other tooltip colours, this change is flagged as application, border and
        /// tool-strip together, not as a tooltip-specific change.
        /// </summary>
        public Color RecordUnconfirmedTooltipBottom
        {
            get { return m_recordUnconfirmedTooltipBottom; }
            set 
            {
                Color oldValue = m_recordUnconfirmedTooltipBottom;
                m_recordUnconfirmedTooltipBottom = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Advance arrow button colours
        [NonSerialized()]
        private Color m_arrowTop;
        /// <summary>
        /// ArrowTop, ArrowBottom and ArrowBorder all raise the full application event, not the
        /// border-only one, even though ArrowBorder names a border.
        /// </summary>
        public Color ArrowTop
        {
            get { return m_arrowTop; }
            set 
            {
                Color oldValue = m_arrowTop;
                m_arrowTop = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        
        [NonSerialized()]
        private Color m_arrowBottom;
        public Color ArrowBottom
        {
            get { return m_arrowBottom; }
            set 
            {
                Color oldValue = m_arrowBottom;
                m_arrowBottom = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_arrowBorder;
        public Color ArrowBorder
        {
            get { return m_arrowBorder; }
            set 
            {
                Color oldValue = m_arrowBorder;
                m_arrowBorder = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Publish available/completed button colours

        // PublishAvailable
        [NonSerialized()]
        private Color m_publishAvailableLight;
        /// <summary>
        /// PublishButton draws its resting state from this set when publishing is available. Light
        /// is the first gradient colour and Normal the second, while LightLight with Light forms
        /// the hover pair. The Completed set below fills the progress area at the same time.
        /// </summary>
        public Color PublishAvailableLight
        {
            get { return m_publishAvailableLight; }
            set 
            {
                Color oldValue = m_publishAvailableLight;
                m_publishAvailableLight = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_publishAvailableNormal;
        public Color PublishAvailableNormal
        {
            get { return m_publishAvailableNormal; }
            set 
            {
                Color oldValue = m_publishAvailableNormal;
                m_publishAvailableNormal = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        
        [NonSerialized()]
        private Color m_publishAvailableLightLight;
        public Color PublishAvailableLightLight
        {
            get { return m_publishAvailableLightLight; }
            set
            {
                Color oldValue = m_publishAvailableLightLight;
                m_publishAvailableLightLight = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        //PublishCompleted
        [NonSerialized()]
        private Color m_publishCompletedLight;
        /// <summary>
        /// The Completed set plays the opposite role in PublishButton. It is the resting gradient
        /// when PublishAvailable is false, the progress fill when it is true, and the colour the
        /// flash timer alternates to.
        /// </summary>
        public Color PublishCompletedLight
        {
            get { return m_publishCompletedLight; }
            set 
            {
                Color oldValue = m_publishCompletedLight;
                m_publishCompletedLight = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_publishCompletedNormal;
        public Color PublishCompletedNormal
        {
            get { return m_publishCompletedNormal; }
            set 
            {
                Color oldValue = m_publishCompletedNormal;
                m_publishCompletedNormal = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_publishCompletedLightLight;
        public Color PublishCompletedLightLight
        {
            get { return m_publishCompletedLightLight; }
            set
            {
                Color oldValue = m_publishCompletedLightLight;
                m_publishCompletedLightLight = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Disabled buttons
        [NonSerialized()]
        private Color m_disabledButtonBorder;
        /// <summary>
        /// PublishButton copies DisabledButtonBorder and DisabledButtonBackground only in its
        /// constructor. A later change here raises an event, but that button keeps the colours it
        /// was created with.
        /// </summary>
        public Color DisabledButtonBorder
        {
            get { return m_disabledButtonBorder; }
            set 
            {
                Color oldValue = m_disabledButtonBorder;
                m_disabledButtonBorder = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }

        [NonSerialized()]
        private Color m_disabledButtonBackground;
        public Color DisabledButtonBackground
        {
            get { return m_disabledButtonBackground; }
            set
            {
                Color oldValue = m_disabledButtonBackground;
                m_disabledButtonBackground = value;

                if (oldValue != value)
                {
                    OnApplicationColoursChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Event calling methods 'n stuff'
        #region Event calling methods

        /// <summary>
        /// Every change to a general colour ends here. The flags passed on are, in order:
        /// pathsChanged false, then applicationChanged, borderChanged and toolStripChanged true.
        /// The last three flags are false: disabling the track controller's interface, hiding the
        /// application form and showing it. The EventArgs argument is ignored.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(EventArgs e)
        {
            OnApplicationColoursChanged(false, true, true, true, false, false, false);
        }
        /// <summary>
        /// Wraps the seven flags into one ApplicationColoursChangedEventArgs in the same positional
        /// order and passes it on. All seven are plain bools, so callers must keep that order: a
        /// swapped pair still compiles.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(bool pathsChanged, bool applicationChanged, bool borderChanged, bool toolStripChanged, bool disableUserInterfaceForTrackController, bool hideApplicationForm, bool showApplicationForm)
        {
            ApplicationColoursChangedEventArgs e = new ApplicationColoursChangedEventArgs(pathsChanged, applicationChanged, borderChanged, toolStripChanged, disableUserInterfaceForTrackController, hideApplicationForm, showApplicationForm);
            OnApplicationColoursChanged(e);
        }
        /// <summary>
        /// Final step of every notification path. A null argument throws ArgumentException naming
        /// parameter e. With no subscribers the event field is null and nothing happens. Otherwise
        /// each handler runs in turn on the current thread before the setter that triggered it
        /// returns.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentException("Provided ApplicationColourChangedEventArgs is not valid!", "e");
            }

            if (ApplicationColoursChanged != null)
            {
                ApplicationColoursChanged(this, e);
            }
        }
        /// <summary>
        /// Used by the two border setters. Only borderChanged is true, so a subscriber such as
        /// RoundTextBox recomputes its border and skips application and tool-strip work.
        /// </summary>
        protected virtual void OnBorderColoursChanged(EventArgs e)
        {
            OnApplicationColoursChanged(false, false, true, false, false, false, false);
        }

        /// <summary>
        /// Used by every tool-strip and text colour setter. Only toolStripChanged is true;
        /// PublishButton, for example, reacts by reapplying its publish back colours.
        /// </summary>
        protected virtual void OnToolStripColoursChanged(EventArgs e)
        {
            OnApplicationColoursChanged(false, false, false, true, false, false, false);
        }

        /// <summary>
        /// Raises a full refresh that also asks for the application form to be shown. Passing
        /// showUserInterface true gives hideApplicationForm false and showApplicationForm true.
        /// </summary>
        protected virtual void OnUserInterfaceShowing(EventArgs e)
        {
            OnUserInterfaceColoursChanged(e, true, false);
        }
        /// <summary>
        /// Mirror of OnUserInterfaceShowing: showUserInterface false gives hideApplicationForm true
        /// and showApplicationForm false. Neither method compares colours, so the event is raised
        /// on every call.
        /// </summary>
        protected virtual void OnUserInterfaceHiding(EventArgs e)
        {
            OnUserInterfaceColoursChanged(e, false, false);
        }

        /// <summary>
        /// Shared by the show and hide paths, where the hide and show flags are always each other's
        /// inverse. Application, border and tool-strip colours are all flagged, so listeners
        /// repaint fully. Both callers here pass pathsChanged false.
        /// </summary>
        private void OnUserInterfaceColoursChanged(EventArgs e, bool showUserInterface, bool pathsChanged)
        {
            OnApplicationColoursChanged(pathsChanged, true, true, true, false, !showUserInterface, showUserInterface);
        }
        
        #endregion
        #endregion
    }
}
