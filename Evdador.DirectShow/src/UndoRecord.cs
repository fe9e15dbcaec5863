/*
 * Wraps one TimelineData for undo, holding the reference passed in rather than a copy.
 */
namespace Evdador.DirectShow;
using System;

[Serializable]
public class UndoRecord
{
    private TimelineData m_pData;

    public UndoRecord(TimelineData pData)
    {
        m_pData = pData;
    }

    public TimelineData GetData()
    {
        return m_pData;
    }
}
