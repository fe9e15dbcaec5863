/*
 * Holds a set of named colour values for headers, the timeline, records, tooltips, arrows, publish
 * buttons and disabled buttons. Every property is a plain read-write wrapper around a private
 * field. Setters store the value without comparison, validation or notification, so unlike
 * ApplicationColours nothing is told when a colour changes. Readers must fetch the current value
 * each time they draw. Fields are marked NonSerialized and hold the default Color, which equals
 * Color.Empty, until assigned.
 */
using System;
using System.Drawing;

namespace Evdador.Podium.Settings
{
    /// <summary>
    /// Provides a central point of colour management.
    /// </summary>
    partial class Colours
    {
        #region Borders, headers, footers etc
        /// <summary>
        /// Header, Footer and Border are three independent colours; nothing derives a lighter or
        /// darker variant from them.
        /// </summary>
        [NonSerialized()]
        private Color m_header;
        public Color Header
        {
            get { return m_header; }
            set { m_header = value; }
        }

        [NonSerialized()]
        private Color m_footer;
        public Color Footer
        {
            get { return m_footer; }
            set { m_footer = value; }
        }

        [NonSerialized()]
        private Color m_border;
        public Color Border
        {
            get { return m_border; }
            set { m_border = value; }
        }
        #endregion
        
        #region General timeline colours
        #region Zero position line
        /// <summary>
        /// Assigning ZeroPositionLine, like any property here, takes effect only when a reader next
        /// asks for it.
        /// </summary>
        [NonSerialized()]
        private Color m_zeroPositionLine;
        public Color ZeroPositionLine
        {
            get { return m_zeroPositionLine; }
            set { m_zeroPositionLine = value; }
        }
        #endregion

        #region Rule and second/frame number colours
        /// <summary>
        /// Text and rule colours are separate, so setting one leaves the other at whatever it held,
        /// possibly Color.Empty.
        /// </summary>
        [NonSerialized()]
        private Color m_timelineText;
        public Color TimelineText
        {
            get { return m_timelineText; }
            set { m_timelineText = value; }
        }

        [NonSerialized()]
        private Color m_timelineRule;
        public Color TimelineRule
        {
            get { return m_timelineRule; }
            set { m_timelineRule = value; }
        }
        #endregion

        #region Start and end cursor colours
        /// <summary>
        /// Inside this class the name Cursor refers to this Color property, since the Windows Forms
        /// namespace is not imported here.
        /// </summary>
        [NonSerialized()]
        private Color m_cursor;
        public Color Cursor
        {
            get { return m_cursor; }
            set { m_cursor = value; }
        }
        #endregion
        #endregion
        
        #region Recording timeline colours
        /// <summary>
        /// The selection bar colour is a single flat colour with no paired variant.
        /// </summary>
        [NonSerialized()]
        private Color m_recordTrackSelectionBars;
        /// <summary>
        /// The colour of the bar denoting the currently selected records.
        /// </summary>
        public Color RecordTrackSelectionBars
        {
            get { return m_recordTrackSelectionBars; }
            set { m_recordTrackSelectionBars = value; }
        }
        
        /// <summary>
        /// RecordIndentTop and RecordIndentBottom form a pair, but nothing here keeps them
        /// consistent, so each must be set on its own.
        /// </summary>
        [NonSerialized()]
        private Color m_recordIndentTop;
        public Color RecordIndentTop
        {
            get { return m_recordIndentTop; }
            set { m_recordIndentTop = value; }
        }

        [NonSerialized()]
        private Color m_recordIndentBottom;
        public Color RecordIndentBottom
        {
            get { return m_recordIndentBottom; }
            set { m_recordIndentBottom = value; }
        }

        [NonSerialized()]
        private Color m_recordUnlinkedMarker;
        public Color RecordUnlinkedMarker
        {
            get { return m_recordUnlinkedMarker; }
            set { m_recordUnlinkedMarker = value; }
        }
        #endregion

        #region Play knob colours
        /// <summary>
        /// The play knob has three colours, named for minutes, seconds and frames. Each is stored
        /// separately, and any of them may be left empty.
        /// </summary>
        [NonSerialized()]
        private Color m_playKnobMinutes;
        public Color PlayKnobMinutes
        {
            get { return m_playKnobMinutes; }
            set { m_playKnobMinutes = value; }
        }

        [NonSerialized()]
        private Color m_playKnobSeconds;
        public Color PlayKnobSeconds
        {
            get { return m_playKnobSeconds; }
            set { m_playKnobSeconds = value; }
        }

        [NonSerialized()]
        private Color m_playKnobFrames;
        public Color PlayKnobFrames
        {
            get { return m_playKnobFrames; }
            set { m_playKnobFrames = value; }
        }
        #endregion

        #region Record tooltips
        /// <summary>
        /// Tooltip colours for when records/chapters have been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordConfirmedTooltipTop;
        /// <summary>
        /// Confirmed and unconfirmed tooltips each have a Top and a Bottom colour, four values in
        /// all. A reader chooses a pair by the linked state named in the summaries.
        /// </summary>
        public Color RecordConfirmedTooltipTop
        {
            get { return m_recordConfirmedTooltipTop; }
            set { m_recordConfirmedTooltipTop = value; }
        }

        /// <summary>
        /// Tooltip colours for when records/chapters have been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordConfirmedTooltipBottom;
        public Color RecordConfirmedTooltipBottom
        {
            get { return m_recordConfirmedTooltipBottom; }
            set { m_recordConfirmedTooltipBottom = value; }
        }

        /// <summary>
        /// Tooltip colours for when records/chapters have not been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordUnconfirmedTooltipTop;
        public Color RecordUnconfirmedTooltipTop
        {
            get { return m_recordUnconfirmedTooltipTop; }
            set { m_recordUnconfirmedTooltipTop = value; }
        }

        /// <summary>
        /// Tooltip colours for when records/chapters have not been linked.
        /// </summary>
        [NonSerialized()]
        private Color m_recordUnconfirmedTooltipBottom;
        public Color RecordUnconfirmedTooltipBottom
        {
            get { return m_recordUnconfirmedTooltipBottom; }
            set { m_recordUnconfirmedTooltipBottom = value; }
        }
        #endregion

        #region Advance arrow button colours
        /// <summary>
        /// The three arrow colours are independent values; ArrowBorder is not tied to Border above.
        /// </summary>
        [NonSerialized()]
        private Color m_arrowTop;
        public Color ArrowTop
        {
            get { return m_arrowTop; }
            set { m_arrowTop = value; }
        }
        
        [NonSerialized()]
        private Color m_arrowBottom;
        public Color ArrowBottom
        {
            get { return m_arrowBottom; }
            set { m_arrowBottom = value; }
        }

        [NonSerialized()]
        private Color m_arrowBorder;
        public Color ArrowBorder
        {
            get { return m_arrowBorder; }
            set { m_arrowBorder = value; }
        }
        #endregion

        #region Publish available/completed button colours
        #region PublishAvailable
        /// <summary>
        /// The PublishAvailable trio follows the same Light, Normal and LightLight naming that
        /// PublishButton reads from ApplicationColours. Nothing in these setters passes the values
        /// on to ApplicationColours.
        /// </summary>
        [NonSerialized()]
        private Color m_publishAvailableLight;
        public Color PublishAvailableLight
        {
            get { return m_publishAvailableLight; }
            set { m_publishAvailableLight = value; }
        }

        [NonSerialized()]
        private Color m_publishAvailableNormal;
        public Color PublishAvailableNormal
        {
            get { return m_publishAvailableNormal; }
            set { m_publishAvailableNormal = value; }
        }
        
        [NonSerialized()]
        private Color m_publishAvailableLightLight;
        public Color PublishAvailableLightLight
        {
            get { return m_publishAvailableLightLight; }
            set { m_publishAvailableLightLight = value; }
        }
        #endregion
        #region PublishCompleted
        /// <summary>
        /// The PublishCompleted trio mirrors the available one. A reader switching between the two
        /// states must swap the whole trio, not single colours.
        /// </summary>
        [NonSerialized()]
        private Color m_publishCompletedLight;
        public Color PublishCompletedLight
        {
            get { return m_publishCompletedLight; }
            set { m_publishCompletedLight = value; }
        }

        [NonSerialized()]
        private Color m_publishCompletedNormal;
        public Color PublishCompletedNormal
        {
            get { return m_publishCompletedNormal; }
            set { m_publishCompletedNormal = value; }
        }

        [NonSerialized()]
        private Color m_publishCompletedLightLight;
        public Color PublishCompletedLightLight
        {
            get { return m_publishCompletedLightLight; }
            set { m_publishCompletedLightLight = value; }
        }
        #endregion
        #endregion

        #region Disabled buttons
        /// <summary>
        /// The disabled button border and background are plain values. Because Color is a value
        /// type, a control that copied them earlier keeps its copy after a later assignment.
        /// </summary>
        [NonSerialized()]
        private Color m_disabledButtonBorder;
        public Color DisabledButtonBorder
        {
            get { return m_disabledButtonBorder; }
            set { m_disabledButtonBorder = value; }
        }

        [NonSerialized()]
        private Color m_disabledButtonBackground;
        public Color DisabledButtonBackground
        {
            get { return m_disabledButtonBackground; }
            set { m_disabledButtonBackground = value; }
        }
        #endregion
    }
}
