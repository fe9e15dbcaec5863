
/*
 * Value type carrying one podcast URL; its default value leaves PodcastUrl null.
 */
namespace Evdador.Podium
{
    struct PromoteData
    {
        private string m_podcastUrl;

        public string PodcastUrl
        {
            get { return m_podcastUrl; }
            set { m_podcastUrl = value; }
        }

        public PromoteData(string podcastUrl)
        {
            m_podcastUrl = podcastUrl;
        }
    }
}
