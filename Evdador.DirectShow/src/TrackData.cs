/*
 * Holds the editable data of one track: an ordered list of TimelineData, a volume that starts at
 * 100, and a float selection range. Durations and play lists are built by walking the timelines in
 * order, and each timeline starts where the previous one ended plus its own TimeOffset.
 * CreatePlayList turns this into AudioTrackData items with start and stop times, and can attach a
 * volume envelope scaled by a master volume. Copy builds a new TrackData from copies made by
 * Timeline.CopyTimelineData, each moved later by a given offset.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
   [Serializable]
   public class TrackData
   {
      /// <summary>
      /// Can be replaced or set to null through TimelineDataList. HasTracks, HasTrackWithSource,
      /// ShowHighlights and ForceAddVolumes then throw, while GetDuration, CreatePlayList and Copy
      /// check for null.
      /// </summary>
      private List<TimelineData> m_pTimelineDataList;

      private String m_sTrackName;
      private Int32 m_nTrackVolume;
      /// <summary>
      /// Selection bounds are floats, separate from the Int64 times used elsewhere; both
      /// constructors start them at zero.
      /// </summary>
      private float m_SelectionStart;
      private float m_SelectionEnd;

      /// <summary>
      /// Copies the volume and makes a new TimelineData for each non-null entry, dropping null
      /// ones; the name and the selection are not copied. A null trackData throws.
      /// </summary>
      public TrackData(TrackData trackData)
      {
         m_pTimelineDataList = new List<TimelineData>();
         m_SelectionStart = 0.0f; 
         m_SelectionEnd = 0.0f; 
         m_nTrackVolume = trackData.m_nTrackVolume;

         List<TimelineData> pTimelineDataList = trackData.m_pTimelineDataList;
         if (pTimelineDataList != null)
         {
            using (List<TimelineData>.Enumerator eTimelineData = pTimelineDataList.GetEnumerator())
            {
               while (eTimelineData.MoveNext())
               {
                  TimelineData pTimelineData = eTimelineData.Current;
                  if (pTimelineData != null)
                  {
                     m_pTimelineDataList.Add(new TimelineData(pTimelineData));
                  }
               }
            }
         }
      }

      public TrackData()
      {
         m_pTimelineDataList = new List<TimelineData>();
         m_nTrackVolume = 100;
         m_SelectionStart = 0.0f; 
         m_SelectionEnd = 0.0f; 
      }
      // data manipulation
      public List<TimelineData> TimelineDataList
      {
         get {  return m_pTimelineDataList; }
         set {  m_pTimelineDataList = value; }
      }

      public Int32 TrackVolume
      {
         get {  return m_nTrackVolume; }
         set { m_nTrackVolume = value; }
      }

      /// <summary>
      /// Returns true when any timeline has a non-empty TrackList. Unlike HasTracks, it reads that
      /// list directly instead of asking the timeline.
      /// </summary>
      public Boolean HasTrackWithSource()
      {
         Boolean bReturn;
         bReturn = false;
         using (List<TimelineData>.Enumerator eTimelineData = m_pTimelineDataList.GetEnumerator())
         {
            while (eTimelineData.MoveNext())
            {
               TimelineData pTimelineData = eTimelineData.Current;
               if (   (pTimelineData != null)
                  && (pTimelineData.TrackList != null)
                  && (pTimelineData.TrackList.Count > 0))
               {
                  bReturn = true;
                  break;
               }
            }
         }

         return bReturn;
      }

      public Boolean HasTracks()
      {
         Boolean bReturn;
         bReturn = false;
         using (List<TimelineData>.Enumerator eTimelineData = m_pTimelineDataList.GetEnumerator())
         {
            while (eTimelineData.MoveNext())
            {
               TimelineData pTimelineData = eTimelineData.Current;
               if (   (pTimelineData != null)
                      && (pTimelineData.HasTracks))
               {
                  bReturn = true;
                  break;
               }
            }
         }

         return bReturn;
      }

      public void ShowHighlights(Boolean bShow)
      {
         using (List<TimelineData>.Enumerator eTimelineData = m_pTimelineDataList.GetEnumerator())
         {
            while (eTimelineData.MoveNext())
            {
               TimelineData pTimelineData = eTimelineData.Current;
               if (pTimelineData != null)
               {
                  pTimelineData.ShowHighlights = bShow;
               }
            }
         }
      }

      /// <summary>
      /// This function can be useful if volume points were not created through
      /// the Interface Process, but one wants them to flow through a given
      /// audio or mpeg render graph up to the final GraphFile.
      /// </summary>
      public void ForceAddVolumes()
      {
         using (List<TimelineData>.Enumerator eTimelineData = m_pTimelineDataList.GetEnumerator())
         {
            while (eTimelineData.MoveNext())
            {
               TimelineData pTimelineData = eTimelineData.Current;
               // Only timelines that have a volume list are flagged.
               if ((pTimelineData != null) && (pTimelineData.VolumeList != null))
               {
                  pTimelineData.VolumeList.ForceAddVolumes = true;
               }
            }
         }
      }

      /// <summary>
      /// Adds up every timeline's gap and length. Example: offsets 0 and 500 with durations 1000
      /// and 2000 give 0 + 1000 + 500 + 2000 = 3500.
      /// </summary>
      public Int64 GetDuration()
      {
         Int64 wPerfectLength;
         wPerfectLength = (Int64)0;
         List<TimelineData> pTimelineDataList = m_pTimelineDataList;
         if (pTimelineDataList != null)
         {
            using (List<TimelineData>.Enumerator eTimelineData = pTimelineDataList.GetEnumerator())
            {
               while (eTimelineData.MoveNext())
               {
                  TimelineData pTimelineData = eTimelineData.Current;
                  if (pTimelineData != null)
                  {
                     wPerfectLength = wPerfectLength + pTimelineData.TimeOffset + pTimelineData.Duration;
                  }
               }
            }
         }

         return wPerfectLength;
      }
      
      /// <summary>
      /// Creates a list of objects which can be used to configure a graph render engine
      /// so that the data stored in this object becomes visible.
      /// </summary> 
      /// <param name="start"></param>
      /// <param name="masterVolume"></param>
      /// <param name="bApplyVolumeEnvelope"></param>
      /// <returns></returns>
      public List<AudioTrackData> CreatePlayList(Int64 start, Int32 masterVolume, Boolean bApplyVolumeEnvelope)
      {
         // Returns null, not an empty list, when there is no list or no timeline has tracks.
         List<AudioTrackData> pAudioTrackDataList = null;

         if (   (m_pTimelineDataList != null)
             && (HasTracks()))
         {

            Int32 wCount;
            wCount = m_pTimelineDataList.Count;
            if (wCount > 0)
            {
               pAudioTrackDataList = new List<AudioTrackData>(wCount);
               Int64 wCurrentOffset;
               wCurrentOffset = start;
               using (List<TimelineData>.Enumerator eTimelineData = m_pTimelineDataList.GetEnumerator())
               {
                  while (eTimelineData.MoveNext())
                  {
                     TimelineData pTimelineData = eTimelineData.Current;
                     if (pTimelineData != null)
                     {
                        // Each timeline starts after the previous stop time plus its own
                        // TimeOffset. Example: with start 0, offsets 0 and 50 and durations 1000
                        // and 400, the first timeline runs 0–1000 and the second 1050–1450.
                        Int64 wTimelineOffset = pTimelineData.TimeOffset + wCurrentOffset;

                             
                        List<VolumeTime> pVolumes = null;
                        if (bApplyVolumeEnvelope)
                        {
                           // The VolumeList is read only when the envelope is applied. Every
                           // non-null timeline must have a TrackList, because its Duration also
                           // sets the stop time below.
                           pVolumes = pTimelineData.VolumeList.GetVolumeListForDES(wTimelineOffset, pTimelineData.TrackList.Duration, masterVolume);
                        }
                     
                        AudioTrackData pAudioTrackData = new AudioTrackData(pTimelineData.Tracks, pVolumes);
                        pAudioTrackData.StartTime = wTimelineOffset;
                        pAudioTrackData.StopTime = pTimelineData.TrackList.Duration + pAudioTrackData.StartTime;
                        wCurrentOffset = pAudioTrackData.StopTime;
                        pAudioTrackDataList.Add(pAudioTrackData);
                     }
                  }
               }
            }
         }

         return pAudioTrackDataList;
      }
      /// <summary>
      /// These overloads default masterVolume to 100 and apply the envelope unless told otherwise.
      /// </summary>
      public List<AudioTrackData> CreatePlayList(Int64 start, Boolean bApplyVolumeEnvelope)
      {
         return CreatePlayList(start, (Int32)100, bApplyVolumeEnvelope);
      }
      public List<AudioTrackData> CreatePlayList(Int64 start, Int32 masterVolume)
      {
         return CreatePlayList(start, masterVolume, true);
      }
      public List<AudioTrackData> CreatePlayList(Int64 start)
      {
         return CreatePlayList(start, 100, true);
      }

      /// <summary>
      /// Returns a copy of the given TrackData object with the offset added.
      /// </summary>
      /// <param name="pData"></param>
      /// <param name="offset"></param>
      /// <returns></returns>
      public static TrackData Copy(TrackData pData, Int64 offset)
      {

         // Returns null when pData or its list is null. Each non-null entry is copied through
         // Timeline.CopyTimelineData and moved later by offset, and entries for which the copy
         // returns null are skipped.
         TrackData pNewData = null;
         if ((pData != null) && (pData.TimelineDataList != null))
         {
            pNewData = new TrackData();
            if(pNewData != null)
            {
               List<TimelineData> pNewTimelineDataList = pNewData.m_pTimelineDataList;
               if (pNewTimelineDataList != null)
               {
                  using (List<TimelineData>.Enumerator eTimelineData = pData.TimelineDataList.GetEnumerator())
                  {
                     while (eTimelineData.MoveNext())
                     {
                        TimelineData pOldTimelineData = eTimelineData.Current;

                        if (pOldTimelineData != null)
                        {
                           TimelineData pNewTimelineData = Timeline.CopyTimelineData(pOldTimelineData);
                           if (pNewTimelineData != null)
                           {
                              pNewTimelineData.TimeOffset = pNewTimelineData.TimeOffset + offset;
                              pNewTimelineDataList.Add(pNewTimelineData);
                              // The new track volume ends up as the MasterVolume of the last
                              // copied timeline, not pData's TrackVolume; when nothing is copied
                              // it stays at the default 100.
                              pNewData.m_nTrackVolume = pNewTimelineData.MasterVolume;
                           }
                        }
                     }
                  }
               } // end of pNewTimelineDataList != null
            }// end of pNewData != null
         }
         return pNewData;
      }

      /// <summary>
      /// An end before start sets the end to 0 instead of swapping the two, so SetSelection(5, 2)
      /// stores 5 and 0.
      /// </summary>
      public void SetSelection(float start, float end)
      {
         m_SelectionStart = start;
         if (end < start)
         {
            m_SelectionEnd = 0.0f;
         }
         else
         {
            m_SelectionEnd = end;
         }
      }

      public float SelectionStart
      {
         get { return m_SelectionStart; }
      }

      public float SelectionEnd
      {
         get{return m_SelectionEnd;}
      }
   }
}
