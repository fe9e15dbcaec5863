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
        SamplesLoaded,

        // Older names of the same three states, still used by the callers.
        Empty = NoSamplesToLoad,
        NoMediaLoaded = NoSamplesToLoad,
        Pictures = NoSamplesToLoad,
        Loaded = SamplesNotLoaded,
        FilePathSet = SamplesNotLoaded,
        Ready = SamplesNotLoaded,
        Complete = SamplesNotLoaded,
        Audio = SamplesLoaded,
        Recorded = SamplesLoaded,
        TO_STANDALONE = SamplesLoaded
    }
    #endregion
}
