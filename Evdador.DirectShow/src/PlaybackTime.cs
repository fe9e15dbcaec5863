/*
 * Plain holder for a playback position. It stores a total duration, a current time, hour, minute,
 * second and millisecond fields, and a detailed-info flag, each set and read through its own
 * method. The clock fields are stored separately and are not derived from the current time here.
 */
namespace Evdador.DirectShow;
using System.Runtime.InteropServices;

public class PlaybackTime
{
    private long m_TotalDuration;

    private long m_CurrentTime;

    private int m_Hour;

    private int m_Minute;

    private int m_Second;

    private int m_Millisecond;

    private bool bDetailedInfo;

    public PlaybackTime()
    {
        m_TotalDuration = 0L;
        m_CurrentTime = 0L;
        m_Hour = 0;
        m_Minute = 0;
        m_Second = 0;
        m_Millisecond = 0;
        bDetailedInfo = false;
    }

    /// <summary>
    /// Zeroes the times and clock fields but leaves the detailed-info flag as it was.
    /// </summary>
    public void Reset()
    {
        m_TotalDuration = 0L;
        m_CurrentTime = 0L;
        m_Hour = 0;
        m_Minute = 0;
        m_Second = 0;
        m_Millisecond = 0;
    }

    public void SetDetailedInfo([MarshalAs(UnmanagedType.U1)] bool value)
    {
        bDetailedInfo = value;
    }

    public void SetTotalDuration(long value)
    {
        m_TotalDuration = value;
    }

    public void SetCurrentTime(long value)
    {
        m_CurrentTime = value;
    }

    public void SetHour(int value)
    {
        m_Hour = value;
    }

    public void SetMinute(int value)
    {
        m_Minute = value;
    }

    public void SetSecond(int value)
    {
        m_Second = value;
    }

    public void SetMilliSecond(int value)
    {
        m_Millisecond = value;
    }

    public long GetTotalDuration()
    {
        return m_TotalDuration;
    }

    /// <summary>
    /// Returns the value stored by SetCurrentTime.
    /// </summary>
    public long GetTickCount()
    {
        return m_CurrentTime;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetDetailedInfo()
    {
        return bDetailedInfo;
    }

    public int GetHour()
    {
        return m_Hour;
    }

    public int GetMinute()
    {
        return m_Minute;
    }

    public int GetSecond()
    {
        return m_Second;
    }

    public int GetMillisecond()
    {
        return m_Millisecond;
    }
}
