/*
 * Holds the application's three base colours as Hsl values and derives every shade the UI draws
 * from them, alongside fixed publish-state palettes. Lighter and darker shades come from shifting
 * luminance by a constant, applied once or twice. Changes made through the Normal setters or
 * SetApplicationColours push a snapshot onto an undo list and raise ApplicationColoursChanged.
 * Undo and redo swap snapshots between two lists through ChangeColoursUndoRecord. The single
 * instance wires its undo events to the controller's UndoRedoManager when it is created, and the
 * colours can be read from or written to an XML file in the user's application data folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using Evdador.Drawing;
using Evdador.Forms;
using System.Collections.Generic;
using Evdador.Podium.Controller;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using Evdador.Diagnostics;

namespace Evdador.Podium
{
    public sealed class ApplicationColours :
        IUndoRedo
    {
        #region Fields

        /// <summary>
        /// Luminance moves by this much per step: the Light helpers add LuminanceModifierLighter
        /// and the Dark helpers subtract LuminanceModifierDarker, so a double step moves it by 60.
        /// </summary>
        private const int LuminanceModifierLighter = 30;
        private const int LuminanceModifierDarker = 30;

        /// <summary>
        /// Current base colours. Every derived shade and Normal property is computed from these on
        /// each read. Only SetApplicationColours, SetApplicationColoursNoUndo and the private
        /// setters replace them.
        /// </summary>
        private Hsl m_application;
        private Hsl m_toolStrip;
        private Hsl m_border;

        /// <summary>
        /// Lists used as stacks, where the last element is the most recent entry. Undo takes from
        /// m_undoStack and adds to m_redoStack; Redo does the reverse.
        /// </summary>
        private List<IUndoRecord> m_undoStack;
        private List<IUndoRecord> m_redoStack;

        private static ApplicationColours m_instance;

        #endregion

        #region Events

        /// <summary>
        /// Raised after every colour change, undo, redo or refresh. Its flags say which of the
        /// three base colours to treat as changed, and it can fire with all flags false.
        /// </summary>
        public event ApplicationColoursChangedEventHandler ApplicationColoursChanged;

        /// <summary>
        /// Raised before an undo snapshot is taken; a handler that sets Cancel on the args stops
        /// SetApplicationColours from recording one.
        /// </summary>
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;

        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;

        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;

        /// <summary>
        /// Raised by Undo(true) and Redo(true) in place of touching the stacks, leaving the work to
        /// the listeners.
        /// </summary>
        public event EventHandler PerformUndo;

        public event EventHandler PerformRedo;

        #endregion

        #region Defaults

        /// <summary>
        /// Starting base colours; each read builds a new Hsl, and the constructor assigns these to
        /// the fields.
        /// </summary>
        public Hsl ApplicationDefaultColour
        {
            get { return new Hsl(204, 99, 30); }
        }

        public Hsl ToolStripDefaultColour
        {
            get { return new Hsl(97, 50, 50); }
        }

        public Hsl BorderDefaultColour
        {
            get { return new Hsl(345, 6, 13); }
        }

        #endregion

        #region Internal Colour Properties

        /// <summary>
        /// Dark and DarkDark shades lower the base luminance by one or two steps, and Light and
        /// LightLight raise it; all are recomputed from the field on each read.
        /// </summary>
        public Color ApplicationDark
        {
            get { return (Color)GetDarkColor(m_application); }
        }

        public Color ApplicationDarkDark
        {
            get { return (Color)GetDarkDarkColor(m_application); }
        }

        /// <summary>
        /// Setting a Color that differs from the current one and is not Color.Empty goes through
        /// SetApplicationColours, with Empty for the other two slots, so it records undo and raises
        /// the change event. Color equality compares the whole structure, so a named colour and an
        /// unnamed one with the same ARGB value count as different.
        /// </summary>
        [XmlIgnore]
        public Color ApplicationNormal
        {
            get { return m_application.ToColor(); }
            set { if (value != ApplicationNormal && value != Color.Empty) { SetApplicationColours(value, Color.Empty, Color.Empty); } }
        }

        /// <summary>
        /// XML form of ApplicationNormal: the ARGB value written as a decimal integer string, so
        /// opaque colours come out negative (opaque black is -16777216). The setter parses the
        /// string back through ApplicationNormal's setter, and Int32.Parse throws on text that is
        /// not an integer. The attributes hide this property from property grids and IntelliSense.
        /// </summary>
        [
        XmlElement("ApplicationNormal"),
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public string XmlApplicationNormal
        {
            get { return ApplicationNormal.ToArgb().ToString(); }
            set { ApplicationNormal = Color.FromArgb(Int32.Parse(value)); }
        }

        public Color ApplicationLight
        {
            get { return (Color)GetLightColor(m_application); }
        }

        public Color ApplicationLightLight
        {
            get { return (Color)GetLightLightColor(m_application); }
        }

        public Color ToolStripDark
        {
            get { return (Color)GetDarkColor(m_toolStrip); }
        }

        public Color ToolStripDarkDark
        {
            get { return (Color)GetDarkDarkColor(m_toolStrip); }
        }

        /// <summary>
        /// Follows the same rules as ApplicationNormal, passing the value in the tool-strip slot of
        /// SetApplicationColours.
        /// </summary>
        [XmlIgnore]
        public Color ToolStripNormal
        {
            get { return m_toolStrip.ToColor(); }
            set { if (value != ToolStripNormal && value != Color.Empty) { SetApplicationColours(Color.Empty, value, Color.Empty); } }
        }
        /// <summary>
        /// Decimal ARGB string form of ToolStripNormal, used for XML.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [XmlElement("ToolStripNormal")]
        public string XmlToolStripNormal
        {
            get { return ToolStripNormal.ToArgb().ToString(); }
            set { ToolStripNormal = Color.FromArgb(Int32.Parse(value)); }
        }

        public Color ToolStripLight
        {
            get { return (Color)GetLightColor(m_toolStrip); }
        }

        public Color ToolStripLightLight
        {
            get { return (Color)GetLightLightColor(m_toolStrip); }
        }

        public Color BorderDark
        {
            get { return (Color)GetDarkColor(m_border); }
        }

        public Color BorderDarkDark
        {
            get { return (Color)GetDarkDarkColor(m_border); }
        }

        /// <summary>
        /// Follows the same rules as ApplicationNormal, for the border slot; the text colours below
        /// also read this value.
        /// </summary>
        [XmlIgnore]
        public Color BorderNormal
        {
            get { return m_border.ToColor(); }
            set { if (value != BorderNormal && value != Color.Empty) { SetApplicationColours(Color.Empty, Color.Empty, value); } }
        }

        /// <summary>
        /// Decimal ARGB string form of BorderNormal, used for XML.
        /// </summary>
        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        XmlElement("BorderNormal")
        ]
        public string XmlBorderNormal
        {
            get { return BorderNormal.ToArgb().ToString(); }
            set { BorderNormal = Color.FromArgb(Int32.Parse(value)); }
        }

        public Color BorderLight
        {
            get { return (Color)GetLightColor(m_border); }
        }

        public Color BorderLightLight
        {
            get { return (Color)GetLightLightColor(m_border); }
        }

        /// <summary>
        /// Fixed colours that ignore the base colours.
        /// </summary>
        public Color DisabledButtonBackground
        {
            get { return Color.Transparent; }
        }

        public Color DisabledButtonBorder
        {
            get { return Color.White; }
        }
        
        /// <summary>
        /// All three text states return the border colour, so changing BorderNormal changes the
        /// text colours and every shadow derived from them.
        /// </summary>
        public Color TextColour
        {
            get { return BorderNormal; }
        }

        public Color TextHoverColour
        {
            get { return BorderNormal; }
        }

        public Color TextPressedColour
        {
            get { return BorderNormal; }
        }

        
        /// <summary>
        /// Chooses a text shadow from the luminance of the text and of the tool strip. For light
        /// text (luminance 50 or more), a strip above 80 gives black, a strip above 50 gives two
        /// darker steps, and anything else gives one darker step. For dark text, a strip above 80
        /// gives one lighter step, a strip above 50 gives two lighter steps, and anything else
        /// gives white. For example, text at 60 on a strip at 70 asks for luminance 0.
        /// </summary>
        public Color TextShadowColour
        {
            get
            {
                Hsl hsl = Hsl.FromColor(TextColour);
                Hsl tray = Hsl.FromColor(ToolStripNormal);
                if (hsl.Luminance >= 50)
                {
                    if (tray.Luminance > 80)
                        return Color.Black;
                    else if (tray.Luminance > 50)
                        return (Color)GetDarkDarkColor(hsl);
                    else
                        return (Color)GetDarkColor(hsl);
                }
                else
                {
                    if (tray.Luminance > 80)
                        return (Color)GetLightColor(hsl);
                    else if (tray.Luminance > 50)
                        return (Color)GetLightLightColor(hsl);
                    else
                        return Color.White;
                }
            }
        }

        /// <summary>
        /// Unlike TextShadowColour, this ignores the tool strip: light text (luminance 50 or more)
        /// gets a shadow one step darker, and dark text gets one a step lighter.
        /// </summary>
        public Color TextShadowHoverColour
        {
            get
            {
                Hsl hsl = Hsl.FromColor(TextHoverColour);
                if (hsl.Luminance >= 50)
                {
                    return GetDarkColor(TextHoverColour);
                }
                else
                {
                    return GetLightColor(TextHoverColour);
                }
            }
        }

        /// <summary>
        /// Applies the same rule as TextShadowHoverColour to TextPressedColour.
        /// </summary>
        public Color TextShadowPressedColour
        {
            get
            {
                Hsl hsl = Hsl.FromColor(TextPressedColour);
                if (hsl.Luminance >= 50)
                {
                    return GetDarkColor(TextPressedColour);
                }
                else
                {
                    return GetLightColor(TextPressedColour);
                }
            }
        }

        #endregion

        #region Publish Colour Stuff

        /// <summary>
        /// The publish-state palettes use fixed Normal colours and derive their shades with the
        /// same luminance helpers, so they do not follow the base colours or the undo stack.
        /// </summary>
        public Color PublishAvailableDark
        {
            get { return GetDarkColor(PublishAvailableNormal); }
        }

        public Color PublishAvailableDarkDark
        {
            get { return GetDarkDarkColor(PublishAvailableNormal); }
        }

        public Color PublishAvailableNormal
        {
            get { return Color.FromArgb(255, 99, 0); }
        }

        public Color PublishAvailableLight
        {
            get { return GetLightColor(PublishAvailableNormal); }
        }

        public Color PublishAvailableLightLight
        {
            get { return GetLightLightColor(PublishAvailableNormal); }
        }

        public Color PublishUnavailableDark
        {
            get { return GetDarkColor(PublishUnavailableNormal); }
        }

        public Color PublishUnavailableDarkDark
        {
            get { return GetDarkDarkColor(PublishUnavailableNormal); }
        }

        public Color PublishUnavailableNormal
        {
            get { return Color.FromArgb(77, 97, 133); }
        }

        public Color PublishUnavailableLight
        {
            get { return GetLightColor(PublishUnavailableNormal); }
        }

        public Color PublishUnavailableLightLight
        {
            get { return GetLightLightColor(PublishUnavailableNormal); }
        }

        public Color PublishCompletedDark
        {
            get { return GetDarkColor(PublishCompletedNormal); }
        }

        public Color PublishCompletedDarkDark
        {
            get { return GetDarkDarkColor(PublishCompletedNormal); }
        }

        public Color PublishCompletedNormal
        {
            get { return Color.FromArgb(113, 191, 64); }
        }

        public Color PublishCompletedLight
        {
            get { return GetLightColor(PublishCompletedNormal); }
        }

        public Color PublishCompletedLightLight
        {
            get { return GetLightLightColor(PublishCompletedNormal); }
        }

        #endregion

        #region Singleton

        /// <summary>
        /// Created on first read, which also runs the constructor's event wiring.
        /// </summary>
        public static ApplicationColours Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new ApplicationColours();
                return m_instance;
            }
        }

        /// <summary>
        /// Private, so outside code gets the object through Instance. It reads
        /// ApplicationController.Instance.UndoRedoManager, so the controller must be reachable
        /// before first access. It subscribes that manager to all six undo/redo events.
        /// </summary>
        private ApplicationColours()
        {
            m_undoStack = new List<IUndoRecord>();
            m_redoStack = new List<IUndoRecord>();

            m_application = ApplicationDefaultColour;
            m_toolStrip = ToolStripDefaultColour;
            m_border = BorderDefaultColour;

            PreUndoRecordCreated += ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated;
            PreRedoRecordCreated += ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated;
            UndoRecordCreated += ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated;
            RedoRecordCreated += ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated;
            PerformUndo += ApplicationController.Instance.UndoRedoManager.OnPerformUndo;
            PerformRedo += ApplicationController.Instance.UndoRedoManager.OnPerformRedo;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The Color overloads convert to Hsl, apply the Hsl overload, and convert back with Hsl's
        /// explicit cast.
        /// </summary>
        public Color GetDarkColor(Color original)
        {
            return (Color)GetDarkColor(Hsl.FromColor(original));
        }

        /// <summary>
        /// Subtracts LuminanceModifierDarker from the luminance; for example, 50 asks for 20.
        /// </summary>
        public Hsl GetDarkColor(Hsl original)
        {
            original.Luminance -= LuminanceModifierDarker;
            return original;
        }

        public Color GetDarkDarkColor(Color original)
        {
            return (Color)GetDarkDarkColor(Hsl.FromColor(original));
        }

        /// <summary>
        /// Applies two dark steps in sequence; from luminance 80 it asks for 50 and then 20.
        /// </summary>
        public Hsl GetDarkDarkColor(Hsl original)
        {
            Hsl modified = GetDarkColor(original);
            return GetDarkColor(modified);
        }


        public Color GetLightColor(Color original)
        {
            return (Color)GetLightColor(Hsl.FromColor(original));
        }

        /// <summary>
        /// Adds LuminanceModifierLighter to the luminance; for example, 40 asks for 70.
        /// </summary>
        public Hsl GetLightColor(Hsl original)
        {
            original.Luminance += LuminanceModifierLighter;
            return original;
        }

        public Color GetLightLightColor(Color original)
        {
            return (Color)GetLightLightColor(Hsl.FromColor(original));
        }

        /// <summary>
        /// Applies two light steps in sequence; from luminance 20 it asks for 50 and then 80.
        /// </summary>
        public Hsl GetLightLightColor(Hsl original)
        {
            Hsl modified = GetLightColor(original);
            return GetLightColor(modified);
        }

        #endregion

        #region Undo / Redo

        /// <summary>
        /// Records the current three colours as an undo snapshot unless a PreUndoRecordCreated
        /// handler cancels. It then applies each argument that is not Color.Empty and differs from
        /// the current value. The snapshot is taken before checking whether anything differs, so a
        /// call that changes nothing still adds an undo entry and still raises
        /// ApplicationColoursChanged with all flags false.
        /// </summary>
        public void SetApplicationColours(Color application, Color toolStrip, Color border)
        {
            PreUndoRedoRecordCreatedEventArgs pre = new PreUndoRedoRecordCreatedEventArgs(true);
            OnPreUndoRecordCreated(pre);
            ChangeColoursUndoRecord undo;
            // cancel build if requested
            if (!pre.Cancel)
            {
                // if a good thing happened, build undo record and add it to the list
                undo = new ChangeColoursUndoRecord();

                // The snapshot must be read before the Set calls below replace the fields; it
                // holds the previous colours that Undo restores.
                undo.Application = m_application;
                undo.ToolStrip = m_toolStrip;
                undo.Border = m_border;

                m_undoStack.Add(undo);

                // Tells listeners, including the handlers wired in the constructor, that a record
                // was added; this passes true where Undo and Redo pass false.
                OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                // done with Undo
            }

            // The flags are computed against the current values before any field changes, and they
            // are what the change event reports.
            bool applicationChanged = application != ApplicationNormal && application != Color.Empty;
            bool toolStripChanged = toolStrip != ToolStripNormal && toolStrip != Color.Empty;
            bool borderChanged = border != BorderNormal && border != Color.Empty;

            if (applicationChanged)
            {
                SetApplicationNormal(application);
            }
            if (toolStripChanged)
            {
                SetToolStripNormal(toolStrip);
            }
            if (borderChanged)
            {
                SetBorderNormal(border);
            }

            OnApplicationColoursChanged(new ApplicationColoursChangedEventArgs(applicationChanged, toolStripChanged, borderChanged));
        }

        /// <summary>
        /// Replaces all three colours at once without raising Pre events or recording undo;
        /// ChangeColoursUndoRecord.Perform uses it. Each flag compares the incoming Hsl with the
        /// field it replaces.
        /// </summary>
        private void SetApplicationColoursNoUndo(Hsl application, Hsl toolStrip, Hsl border)
        {
            bool applicationChanged = application != m_application;
            bool toolStripChanged = toolStrip != m_toolStrip;
            bool borderChanged = border != m_border;
            m_application = application;
            m_toolStrip = toolStrip;
            m_border = border;
            OnApplicationColoursChanged(new ApplicationColoursChangedEventArgs(applicationChanged, toolStripChanged, borderChanged));
        }

        /// <summary>
        /// The getters return the stored Hsl. The private setters convert a Color to Hsl and store
        /// it without raising events, leaving the event to their caller.
        /// </summary>
        public Hsl GetApplicationNormal()
        {
            return m_application;
        }

        private void SetApplicationNormal(Color color)
        {
            m_application = Hsl.FromColor(color);
        }

        public Hsl GetToolStripNormal()
        {
            return m_toolStrip;
        }

        private void SetToolStripNormal(Color color)
        {
            m_toolStrip = Hsl.FromColor(color);
        }

        public Hsl GetBorderNormal()
        {
            return m_border;
        }

        private void SetBorderNormal(Color color)
        {
            m_border = Hsl.FromColor(color);
        }

        /// <summary>
        /// Handlers run synchronously between the two trace lines, so the Done line means all of
        /// them have returned.
        /// </summary>
        private void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            Trace.WriteLine(" -- Application Colours Changing -- ", System.Diagnostics.TraceLevel.Info);
            if (ApplicationColoursChanged != null)
            {
                ApplicationColoursChanged(this, e);
            }
            Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
        }

        /// <summary>
        /// Raises the change event with all three colours marked changed, without altering any of
        /// them; the overload below lets the caller choose the flags.
        /// </summary>
        public void RefreshColours()
        {
            OnApplicationColoursChanged(new ApplicationColoursChangedEventArgs(true, true, true));
        }

        public void RefreshColours(bool application, bool toolStrip, bool border)
        {
            OnApplicationColoursChanged(new ApplicationColoursChangedEventArgs(application, toolStrip, border));
        }

        #endregion

        #region Serialise / Deserialise

        /// <summary>
        /// Reads ApplicationColours.config from the per-user application data folder. Each loaded
        /// Normal colour is assigned through its setter, so every one that differs records its own
        /// undo entry and raises its own change event. Any exception, such as a missing or
        /// unreadable file, is swallowed and ends the load silently.
        /// </summary>
        public void LoadFromUserSettings()
        {
            string filename = Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "ApplicationColours.config");
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationColours));
                using (StreamReader reader = new StreamReader(filename))
                {
                    ApplicationColours colours = (ApplicationColours)serializer.Deserialize(reader);
                    ApplicationNormal = colours.ApplicationNormal;
                    ToolStripNormal = colours.ToolStripNormal;
                    BorderNormal = colours.BorderNormal;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes this instance to the same file, overwriting it because append is false. Only the
        /// Xml string properties are written, since the Color ones carry XmlIgnore and the shade
        /// properties have no setter. Failures are swallowed.
        /// </summary>
        public void SaveToUserSettings()
        {
            string filename = Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "ApplicationColours.config");
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationColours));
                using (StreamWriter writer = new StreamWriter(filename, false))
                {
                    serializer.Serialize(writer, this);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion


        #region IUndoRedo

        /// <summary>
        /// These raise helpers invoke each event only when it has subscribers.
        /// </summary>
        private void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreUndoRecordCreated != null)
            {
                PreUndoRecordCreated(this, e);
            }
        }

        private void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreRedoRecordCreated != null)
            {
                PreRedoRecordCreated(this, e);
            }
        }

        private void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
        {
            if (UndoRecordCreated != null)
            {
                UndoRecordCreated(this, e);
            }
        }

        private void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
        {
            if (RedoRecordCreated != null)
            {
                RedoRecordCreated(this, e);
            }
        }

        private void OnPerformUndo(EventArgs e)
        {
            if (PerformUndo != null)
            {
                PerformUndo(this, e);
            }
        }

        private void OnPerformRedo(EventArgs e)
        {
            if (PerformRedo != null)
            {
                PerformRedo(this, e);
            }
        }

        public void Undo()
        {
            Undo(false);
        }

        /// <summary>
        /// With useEvent true, only PerformUndo is raised and the stacks are untouched. Otherwise
        /// the newest undo record is applied, the record it returns (the colours just replaced)
        /// goes onto the redo stack, and the undo entry is removed. An empty stack does nothing.
        /// </summary>
        public void Undo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformUndo(EventArgs.Empty);
                return;
            }

            int count = m_undoStack.Count;

            if (count < 1)
            {
                return;
            }

            IUndoRecord undo1 = m_undoStack[count - 1];



            // Perform applies the stored colours and raises ApplicationColoursChanged before the
            // stacks are updated, so change handlers still see this record on the undo stack.
            IUndoRecord redo = undo1.Perform(this);




            m_redoStack.Add(redo);
            m_undoStack.RemoveAt(count - 1);
            OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        }

        public void Redo()
        {
            Redo(false);
        }

        /// <summary>
        /// Mirrors Undo(bool): it applies the newest redo record, moves the returned snapshot onto
        /// the undo stack and raises UndoRecordCreated with false.
        /// </summary>
        public void Redo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformRedo(EventArgs.Empty);
                return;
            }

            int count = m_redoStack.Count;

            if (count < 1)
            {
                return;
            }


            IUndoRecord redo = m_redoStack[count - 1];



            IUndoRecord undo1 = redo.Perform(this);




            m_undoStack.Add(undo1);
            m_redoStack.RemoveAt(count - 1);
            OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        }

        /// <summary>
        /// Clearing one list leaves the other alone.
        /// </summary>
        public void CleanUndoStack()
        {
            m_undoStack.Clear();
        }

        public void CleanRedoStack()
        {
            m_redoStack.Clear();
        }

        #region IUndoRedo Members

        /// <summary>
        /// The explicit interface members forward to the public methods and events, so calling or
        /// subscribing through IUndoRedo reaches the same handlers and stacks.
        /// </summary>
        void IUndoRedo.Undo()
        {
            Undo();
        }

        void IUndoRedo.Redo()
        {
            Redo();
        }

        event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreUndoRecordCreated
        {
            add { PreUndoRecordCreated += value; }
            remove { PreUndoRecordCreated -= value; }
        }

        event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreRedoRecordCreated
        {
            add { PreRedoRecordCreated += value; }
            remove { PreRedoRecordCreated -= value; }
        }

        event UndoRedoRecordCreatedEventHandler IUndoRedo.UndoRecordCreated
        {
            add { UndoRecordCreated += value; }
            remove { UndoRecordCreated -= value; }
        }

        event UndoRedoRecordCreatedEventHandler IUndoRedo.RedoRecordCreated
        {
            add { RedoRecordCreated += value; }
            remove { RedoRecordCreated -= value; }
        }

        event EventHandler IUndoRedo.PerformUndo
        {
            add { PerformUndo += value; }
            remove { PerformUndo -= value; }
        }

        event EventHandler IUndoRedo.PerformRedo
        {
            add { PerformRedo += value; }
            remove { PerformRedo -= value; }
        }

        void IUndoRedo.CleanUndoStack()
        {
            CleanUndoStack();
        }

        void IUndoRedo.CleanRedoStack()
        {
            CleanRedoStack();
        }

        #endregion

        #region Undo Records
        /// <summary>
        /// Snapshot of the three base colours. Performing it swaps the snapshot with the live
        /// colours and returns a record of what it replaced, so the same type serves for both undo
        /// and redo.
        /// </summary>
        private class ChangeColoursUndoRecord :
            IUndoRecord
        {
            private Hsl m_application;
            private Hsl m_toolStrip;
            private Hsl m_border;

            public Hsl Application
            {
                get { return m_application; }
                set { m_application = value; }
            }

            public Hsl ToolStrip
            {
                get { return m_toolStrip; }
                set { m_toolStrip = value; }
            }

            public Hsl Border
            {
                get { return m_border; }
                set { m_border = value; }
            }

            /// <summary>
            /// Casts to ApplicationColours, so any other IUndoRedo throws InvalidCastException. The
            /// live colours go into the returned record before SetApplicationColoursNoUndo
            /// overwrites them; reversing these steps would make the returned record equal to this
            /// one.
            /// </summary>
            public IUndoRecord Perform(IUndoRedo colours)
            {
                ApplicationColours _colours = (ApplicationColours)colours;
                ApplicationColours.ChangeColoursUndoRecord redo = new ApplicationColours.ChangeColoursUndoRecord();
                redo.Application = _colours.m_application;
                redo.ToolStrip = _colours.m_toolStrip;
                redo.Border = _colours.m_border;
                _colours.SetApplicationColoursNoUndo(Application, ToolStrip, Border);
                return redo;
            }

            #region IUndoRecord Members

            /// <summary>
            /// Interface entry point that forwards to the public Perform.
            /// </summary>
            IUndoRecord IUndoRecord.Perform(IUndoRedo colours)
            {
                return Perform(colours);
            }
            #endregion
        }

        #endregion

        #endregion
    }
}
