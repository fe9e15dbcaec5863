namespace Evdador.Podium
{
    /// <summary>
    /// Additional information to save to and load from the Gui settings schema file
    /// </summary>
    public class SaveLoadGuiInfo
    {
        /// <summary>
        /// Podcast GroupBox State
        /// </summary>
        private bool m_podcastGroupBoxMin = false;

        /// <summary>
        /// Episode GroupBox State
        /// </summary>
        private bool m_episodeGroupBoxMin = false;

        /// <summary>
        /// Chapter GroupBox State
        /// </summary>
        private bool m_chapterGroupBoxMin = false;

        /// <summary>
        /// Sound GroupBox State
        /// </summary>
        private bool m_soundGroupBoxMin = false;

        /// <summary>
        /// Script GroupBox State
        /// </summary>
        private bool m_scriptGroupBoxMin = false;

        /// <summary>
        /// Get/Set the Podcast Output GroupBox minimized state
        /// </summary>
        public bool PodcastGroupBoxMinimised
        {
            // False means the panel is shown expanded. This is plain storage and raises no change
            // notice.
            get { return m_podcastGroupBoxMin; }
            set { m_podcastGroupBoxMin = value; }
        }

        /// <summary>
        /// Get/Set the Episode Output GroupBox minimized state
        /// </summary>
        public bool EpisodeGroupBoxMinimised
        {
            // False means the panel is shown expanded. Nothing is notified when this changes.
            get { return m_episodeGroupBoxMin; }
            set { m_episodeGroupBoxMin = value; }
        }

        /// <summary>
        /// Get/Set the Chapter Output GroupBox minimized state
        /// </summary>
        public bool ChapterGroupBoxMinimised
        {
            // False means the panel is shown expanded. Nothing is notified when this changes.
            get { return m_chapterGroupBoxMin; }
            set { m_chapterGroupBoxMin = value; }
        }

        /// <summary>
        /// Get/Set the Sound Output GroupBox minimized state
        /// </summary>
        public bool SoundGroupBoxMinimised
        {
            // False means the panel is shown expanded. Nothing is notified when this changes.
            get { return m_soundGroupBoxMin; }
            set { m_soundGroupBoxMin = value; }
        }

        /// <summary>
        /// Get/Set the Script Output GroupBox minimized state
        /// </summary>
        public bool ScriptGroupBoxMinimised
        {
            // False means the panel is shown expanded. Nothing is notified when this changes.
            get { return m_scriptGroupBoxMin; }
            set { m_scriptGroupBoxMin = value; }
        }
    }
}
