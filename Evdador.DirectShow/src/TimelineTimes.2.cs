/*
 * Mutable start and end pair for a span of the timeline, with a computed duration.
 */
namespace Evdador.DirectShow;
public class TimelineTimes
{
    private long m_Start;
    private long m_End;

    public TimelineTimes(long start, long end)
    {
        m_Start = start;
        m_End = end;
    }

    public long Start
    {
        get
        {
            return m_Start;
        }
        set
        {
            m_Start = value;
        }
    }

    public long End
    {
        get
        {
            return m_End;
        }
        set
        {
            m_End = value;
        }
    }

    /// <summary>
    /// End minus Start, with no validation: 30..50 gives 20, and a reversed pair gives a negative
    /// value.
    /// </summary>
    public long Duration
    {
        get
        {
            return m_End - m_Start;
        }
    }
}
