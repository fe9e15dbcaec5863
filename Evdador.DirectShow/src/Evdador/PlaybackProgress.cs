/*
 * Holds the state of a running playback: total and current time as Int64 values, plus a position
 * split into hour, minute, second and millisecond, all set by callers. Reset zeroes every value
 * except DetailedInformation, which keeps its last setting.
 */
using System;

namespace Evdador
{

namespace DirectShow
{
   public class PlaybackProgress
   {
      /// <summary>
      /// Nothing here keeps the split fields in step with CurrentTime; callers must set each one.
      /// </summary>
      private Int64 m_totalDuration;
      private Int64 m_currentTime;
      private Int32 m_hour;
      private Int32 m_minute;
      private Int32 m_second;
      private Int32 m_millisecond;
      /// <summary>
      /// Reset does not clear this, so the setting carries over from one playback to the next.
      /// </summary>
      private Boolean m_detailedInformation;

      public PlaybackProgress()
      {
		m_totalDuration = 0;
		m_currentTime = 0;
		m_hour = 0;
		m_minute = 0;
		m_second = 0;
		m_millisecond = 0;
      m_detailedInformation = false;
	}

      public void Reset()
		{
			m_totalDuration = 0;
			m_currentTime = 0;
			m_hour = 0;
			m_minute = 0;
			m_second = 0;
			m_millisecond = 0;
		 }

      public Int64 TotalDuration
      {
         get { return m_totalDuration; }
         set { m_totalDuration = value; }
      }

      public Int64 CurrentTime
      {
         get { return m_currentTime; }
         set { m_currentTime = value; }
      }

      public Int32 Hour
      {
         get { return m_hour; }
         set { m_hour = value; }
      }

      public Int32 Minute
      {
         get { return m_minute; }
         set { m_minute = value; }
      }

      public Int32 Second
      {
         get { return m_second; }
         set { m_second = value; }
      }

      public Int32 Millisecond
      {
         get { return m_millisecond; }
         set { m_millisecond = value; }
      }

      public Boolean DetailedInformation
      {
         get { return m_detailedInformation; }
         set { m_detailedInformation = value; }
      }
   }

}
}
