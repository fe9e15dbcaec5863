namespace Evdador.DirectShow;
using System.Runtime.InteropServices;

/// <summary>
/// Tracks whether the item with this ID has been edited since the last reset.
/// </summary>
internal class Watch
{
    /// <summary>
    /// our id
    /// </summary>
    private long m_id;

    /// <summary>
    /// This is set when we get a canEditTimeline=true and cleared when an export is done
    /// </summary>
    private bool m_bEdited;

    public Watch(long userSetId, [MarshalAs(UnmanagedType.U1)] bool bInitialState)
    {
        m_id = userSetId;
        m_bEdited = bInitialState;
    }

    public void MarkAsEdited()
    {
        m_bEdited = true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool HasEdited()
    {
        return m_bEdited;
    }

    public void ResetToUnedited()
    {
        m_bEdited = false;
    }

    public long GetID()
    {
        return m_id;
    }
}
