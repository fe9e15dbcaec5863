namespace Evdador.DirectShow;
/// <summary>
/// Where a cut begins and ends, as sample indexes, with the track found at each end. The two tracks
/// may be the same object.
/// </summary>
internal class CutInfo
{
    /// <summary>
    /// The track at the cut start
    /// </summary>
    public Track m_pTrackAtCutStart;

    /// <summary>
    /// The track at the cut end
    /// </summary>
    public Track m_pTrackAtCutEnd;

    /// <summary>
    /// The sample index at the start of the cut
    /// </summary>
    public long m_CutStart;

    /// <summary>
    /// The sample index at the end of the cut
    /// </summary>
    public long m_CutStop;

    public CutInfo(Track pTrackAtCutStart, Track pTrackAtCutEnd, long cutStart, long cutStop)
    {
        m_pTrackAtCutStart = pTrackAtCutStart;
        m_pTrackAtCutEnd = pTrackAtCutEnd;
        m_CutStart = cutStart;
        m_CutStop = cutStop;
    }
}
