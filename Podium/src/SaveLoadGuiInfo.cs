/*
 * Holds the minimised state of the podcast, episode, chapter, sound and script group boxes so the
 * interface layout can be stored and restored. Each property reads and writes its own field
 * directly, with no checks and no change event, so callers must apply the values to the controls
 * themselves.
 */
using Evdador.Xml;


namespace Evdador.Podium
{
	/// <summary>
	/// A simple class to hold gui state infomation
	/// </summary>
	public class SaveLoadGuiInfo 
	{
        #region Member Variables

        /// <summary>
        /// All five flags start false, so a new instance describes a layout in which every group
        /// box is expanded.
        /// </summary>
        bool m_podcastGroupBoxMin;
        bool m_episodeGroupBoxMin;
        bool m_chapterGroupBoxMin;
        bool m_soundGroupBoxMin;
        bool m_scriptGroupBoxMin;

        #endregion


        #region Properties

        /// <summary>
        /// PodcastGroupBoxMinimised state
        /// </summary>
        public bool PodcastGroupBoxMinimised
        {
            get { return m_podcastGroupBoxMin; }
            set { m_podcastGroupBoxMin = value; }
        }


        /// <summary>
        /// EpisodeGroupBoxMinimised state
        /// </summary>
        public bool EpisodeGroupBoxMinimised
        {
            get { return m_episodeGroupBoxMin; }
            set { m_episodeGroupBoxMin = value; }
        }


        /// <summary>
        /// ChapterGroupBoxMinimised state
        /// </summary>
        public bool ChapterGroupBoxMinimised
        {
            get { return m_chapterGroupBoxMin; }
            set { m_chapterGroupBoxMin = value; }
        }
        

        /// <summary>
        /// SoundGroupBoxMinimised state
        /// </summary>
        public bool SoundGroupBoxMinimised
        {
            get { return m_soundGroupBoxMin; }
            set { m_soundGroupBoxMin = value; }
        }


        /// <summary>
        /// ScriptGroupBoxMinimised state
        /// </summary>
        public bool ScriptGroupBoxMinimised
        {
            get { return m_scriptGroupBoxMin; }
            set { m_scriptGroupBoxMin = value; }
        }

        #endregion

    }
}
