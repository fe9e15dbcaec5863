/*
 * Three states for an episode's samples: none to load, present but not loaded, and loaded.
 */
namespace Evdador.Xml.Podcasting
{
    #region EpisodeStatus enum
    public enum EpisodeStatus
    {
        NoSamplesToLoad,
        SamplesNotLoaded,
        SamplesLoaded
    }
    #endregion
}
