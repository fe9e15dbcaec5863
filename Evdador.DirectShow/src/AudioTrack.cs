/*
 * Wraps one TrackData and keeps one Timeline per TimelineData in it, so an edit made through the
 * track reaches the timeline at the same index. Setting TrackData reuses existing Timeline objects
 * in order, creates new ones for extra entries and drops surplus ones, so both lists keep the same
 * length. Each editing method takes a timeline index and checks it against the list first; when
 * the index is out of range it does nothing, or returns null or false. The track volume lives in
 * TrackData and is clamped to 0–100, and m_lastVolume is reset to it whenever the data is set or
 * cleared.
 */
using System;
using System.Collections.Generic;
using Evdador;

namespace Evdador.DirectShow
{
   [Serializable]
   public class AudioTrack
   {
      /// <summary>
      /// Holds one Timeline per entry of m_pData.TimelineDataList, in the same order; the TrackData
      /// setter keeps the two counts equal.
      /// </summary>
      private List<Timeline> m_pTimelineList;
      /// <summary>
      /// Holds the same instance the caller passed to the setter, so SetVolume and Clear write
      /// TrackVolume on the caller's object.
      /// </summary>
      private TrackData m_pData;


      /// <summary>
      /// This member is used to temporarily save the track volume when track is muted
      /// It helps to mark if track was muted or not and as well retake the volume before. 
      /// </summary>
      private int m_lastVolume;


      /// <summary>
      /// Based on object instance it copies contained data to new created instance and returns it.
      /// </summary>
      /// <param name="pTrackData">source data</param>
      /// <returns>copied TrackData instance or null</returns>
      public static TrackData CopyTrackData(TrackData pTrackData)
      {
         // Returns null for null input; otherwise the copy constructor builds a new TimelineData
         // for each entry, and the selection of the copy starts at zero.
         TrackData pData = null;
         if (pTrackData != null)
         {
            pData = new TrackData(pTrackData);
         }

         return pData;

      }


      // constructor
      /// <summary>
      /// Constructs new AudioTrack instance.
      /// </summary>
      /// <param name="pTrackData">TrackData instance filled with TimelineData instances.</param>
      /// <remarks> The volumeDuration parameter is used to generate a default track volume
      /// envelope when the length of a track source is known.</remarks>
      public AudioTrack(TrackData pTrackData, Int64 volumeDuration)
      {
         // The list must exist before the TrackData setter runs, because the setter ignores the
         // value while m_pTimelineList is null.
         m_pTimelineList = new List<Timeline>();
         m_pData = null;
         TrackData = pTrackData;
         // A null pTrackData throws here: the setter silently ignores null, but this line reads
         // its volume.
         m_lastVolume = pTrackData.TrackVolume; // initialized for muting property.
         // Now the necessary default volume envelope will be created.

         if (volumeDuration > 0L)
         {
            // Only the first timeline gets a default envelope, and only when its volume list
            // exists and holds no points, so an existing envelope is never overwritten. It uses
            // the timeline's own NumberDefaultVolumePoints and a level of 100.
            TrackData pTemp = m_pData;
            if (pTemp != null)
            {
               List<TimelineData> pList = pTemp.TimelineDataList;
               if ((pList != null) && (pList.Count > 0))
               {
                  TimelineData pTimeline = pTemp.TimelineDataList[0];
                  if (pTimeline != null)
                  {
                     if ((pTimeline.VolumeList != null) && (pTimeline.VolumeList.VolumeCount == 0))
                     {
                        Int32 position = pTimeline.NumberDefaultVolumePoints;
                        pTimeline.VolumeList.CreateDefaultVolumePoints(position, volumeDuration, (float)100);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Works like the other constructor but leaves every volume envelope as it is.
      /// </summary>
      public AudioTrack(TrackData pTrackData)
      {
         m_pTimelineList = new List<Timeline>();
         m_pData = null;
         TrackData = pTrackData;
         m_lastVolume = pTrackData.TrackVolume; // initialized for muting property.
      }

      public TrackData TrackData
      {
         get { return m_pData; }
         set
         {
            // A null value is ignored, and the previous data and timelines stay in place.
            if (((value != null) && (m_pTimelineList != null)))
            {
               m_pData = value;
               List<TimelineData> pDataList = value.TimelineDataList;
               if (pDataList != null)
               {
                  // bAddAll becomes true once the existing timelines run out; from then on, every
                  // remaining TimelineData gets a new Timeline.
                  bool bAddAll;
                  bAddAll = false;
                  using (List<TimelineData>.Enumerator eTimelineData = pDataList.GetEnumerator())
                  {
                     using (List<Timeline>.Enumerator eTimeline = m_pTimelineList.GetEnumerator())
                     {
                        while (eTimelineData.MoveNext())
                        {
                           TimelineData pTimelineData = eTimelineData.Current;
                           // !bAddAll is tested first, so eTimeline.MoveNext is never called after
                           // m_pTimelineList.Add. A list enumerator throws when the list has
                           // changed. Example: with 3 timelines and 5 entries, the first 3 are
                           // reused and 2 new timelines are appended.
                           if ((!bAddAll && eTimeline.MoveNext()))
                           {
                              eTimeline.Current.SetTimelineData(pTimelineData);
                           }
                           else
                           {
                              bAddAll = true;
                              // New timelines get a zero pipeline pointer, just as in
                              // CreateNewTimeline.
                              IntPtr pProcessingPipeline = new IntPtr(0);
                              Timeline pTimeline = new Timeline(pProcessingPipeline, pTimelineData);
                              m_pTimelineList.Add(pTimeline);
                           }
                        }
                     }
                  }

                  // Surplus timelines are removed only when none were added. Example: 5 timelines
                  // and 3 entries lead to RemoveRange(3, 2).
                  if (!bAddAll)
                  {
                     if (m_pTimelineList.Count > pDataList.Count)
                     {
                        m_pTimelineList.RemoveRange(pDataList.Count, m_pTimelineList.Count - pDataList.Count);
                     }
                  }

                  // Resets the mute marker to the new volume. When TimelineDataList is null, this
                  // step is skipped and m_lastVolume keeps its old value.
                  m_lastVolume = value.TrackVolume; // used to mark if track is muted or not
               }
            }
         }
      }

      /// <summary>
      /// Callers can store a volume here before muting and read it back to restore it. The class
      /// itself only overwrites it on construction, when data is set and in Clear.
      /// </summary>
      public System.Int32 LastVolume
      {
         get
         {
            return m_lastVolume;
         }
         set
         {
            m_lastVolume = value;
         }
      }

      // data manipulation
      public List<Timeline> TimelineList
      {
         get {return m_pTimelineList;}
      }
      /// <summary>
      /// The selection and highlights go to Timeline.AddTrack unchanged; an invalid index or a null
      /// timeline makes the call do nothing.
      /// </summary>
      public void AddTrackToTimeline(String pFilepath, Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd, List<Highlight> pHighlights)
      {
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               pTimeline.AddTrack(pFilepath, pHighlights, selectionStart, selectionEnd);
            }
         }
      }
      public void AddTrackToTimeline(String pFilepath, Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         AddTrackToTimeline(pFilepath, timelineIndex, selectionStart, selectionEnd, null);
      }
      /// <summary>
      /// Returns false for an invalid index or a null timeline; otherwise it returns whatever
      /// Timeline.CanDelete decides.
      /// </summary>
      public Boolean CanDelete(Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               return pTimeline.CanDelete(selectionStart, selectionEnd);
            }
         }

         return false;
      }
      /// <summary>
      /// Deletes the selection named by selectionStart & selectionEnd 
      /// from the timeline specified with its timelineIndex
      /// </summary>
      /// <param name="timelineIndex"></param>
      /// <param name="selectionStart"></param>
      /// <param name="selectionEnd"></param>
      public void DeleteSelection(Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               pTimeline.Delete(selectionStart, selectionEnd);
            }
         }
      }
      /// <summary>
      /// Keeps only the track, selection named by start & end describes.
      /// Deletes all the other parts of the track. 
      /// </summary>
      /// <param name="timelineIndex"></param>
      /// <param name="selectionStart"></param>
      /// <param name="selectionEnd"></param>
      public void TrimSelection(Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               pTimeline.Trim(selectionStart, selectionEnd);
            }
         }
      }

      /// <summary>
      /// Only adds volume data to the timeline.
      /// </summary>
      /// <param name="timelineIndex"></param>
      /// <param name="pVolumeTimes"></param>
      public void SetVolumeData(Int32 timelineIndex, List<VolumeTime> pVolumeTimes)
      {
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               // The list is copied, so later changes the caller makes to pVolumeTimes do not
               // reach the timeline. A null pVolumeTimes throws from the List constructor.
               // VolumeEdited flags the envelope as edited.
               pTimeline.VolumeTimes = new List<VolumeTime>(pVolumeTimes);
               pTimeline.VolumeEdited = true;
            }
         }
      }
      /// <summary>
      /// Sets a specified volume to the track.
      /// </summary>
      /// <param name="volume"></param>
      public void SetVolume(Int32 volume)
      {
         TrackData pTemp;
         pTemp = m_pData;

         if (pTemp != null)
         {
            // Clamps the volume to 0–100, so -5 becomes 0 and 130 becomes 100. It does nothing
            // when no TrackData is set and never touches m_lastVolume.
            if (volume < 0)
            {
               volume = (Int32)0;
            }
            else 
            {
               if (volume > (Int32)100)
               {
                  volume = (Int32)100;
               }
            }
            pTemp.TrackVolume = volume;
         }
      }

      /// <summary>
      /// Returns the pure track volume.
      /// </summary>
      /// <returns></returns>
      public Int32 GetVolume()
      {
         TrackData pTemp;
         pTemp = m_pData;

         Int32 volume;
         // Returns 0 when no TrackData is set, which is the same value a track at volume 0 would
         // return.
         volume = (Int32)0;
         if (pTemp != null)
         {
            volume = pTemp.TrackVolume;
         }

         return volume;
      }

      /// <summary>
      /// Scales the track volume by masterVolume as a percentage and gives the result only to the
      /// first timeline; the other timelines are not changed.
      /// </summary>
      public void ApplyVolume(Int32 masterVolume)
      {
         if (m_pTimelineList != null)
         {
            if (m_pTimelineList.Count > 0)
            {

               Timeline pFirstTimeline = m_pTimelineList[0];
               if (pFirstTimeline != null)
               {
                  // Dividing by 100.0 keeps the fraction; integer division would turn 80 into 0.
                  float awFactor = (float)(masterVolume / 100.0);

                  Int32 wRelVol;
                  wRelVol = (Int32)0;
                  TrackData pTemp;

                  pTemp = m_pData;

                  if (pTemp != null)
                  {
                     wRelVol = pTemp.TrackVolume;
                  }

                  // Math.Round rounds halves to even. Example: master 80 and track 50 give 40,
                  // while master 50 and track 25 give 12.5, which rounds to 12.
                  Int32 wMultVol = (int)Math.Round((double)awFactor * (double)wRelVol);

                  pFirstTimeline.MasterVolume = wMultVol;
               }
            }
         }
      }

      /// <summary>
      /// change and bMute are passed to the timeline unchanged; neither the track volume nor
      /// m_lastVolume is touched.
      /// </summary>
      public void AlterSelectionVolume(Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd, Int32 change, Boolean bMute)
      {
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               pTimeline.AlterSelectionVolume(selectionStart, selectionEnd, change, bMute);
            }
         }
      }
      /// <summary>
      /// Cuts a specified selection out of the track. 
      /// </summary>
      /// <param name="timelineIndex"></param>
      /// <param name="selectionStart"></param>
      /// <param name="selectionEnd"></param>
      /// <returns></returns>
      public TimelineData CutSelection(Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         // Returns the cut-out data from Timeline.Cut, or null for an invalid index or a null
         // timeline.
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               return pTimeline.Cut(selectionStart, selectionEnd);
            }
         }

         return null;
      }
      /// <summary>
      /// Copys the specified selection. 
      /// </summary>
      /// <param name="timelineIndex"></param>
      /// <param name="selectionStart"></param>
      /// <param name="selectionEnd"></param>
      /// <returns></returns>
      public TimelineData CopySelection(Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         // Returns Timeline.Copy's result without changing the timeline, or null for an invalid
         // index.
         if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
         {
            Timeline pTimeline = m_pTimelineList[timelineIndex];
            if (pTimeline != null)
            {
               return pTimeline.Copy(selectionStart, selectionEnd);
            }
         }

         return null;

      }
      /// <summary>
      /// Pastes a specified TimelineData node to the track.
      /// </summary>
      /// <param name="pTimelineData"></param>
      /// <param name="durationAfter"></param>
      /// <param name="timelineIndex"></param>
      /// <param name="selectionStart"></param>
      /// <param name="selectionEnd"></param>
      public void PasteSelection(TimelineData pTimelineData, Int64 durationAfter, Int32 timelineIndex, Int64 selectionStart, Int64 selectionEnd)
      {
         // A null clip, an invalid index or a null timeline makes this do nothing; durationAfter
         // and the selection go to Timeline.Paste unchanged.
         if (pTimelineData != null)
         {
            if ((m_pTimelineList != null) && (m_pTimelineList.Count > timelineIndex) && (timelineIndex >= 0))
            {
               Timeline pTimeline = m_pTimelineList[timelineIndex];
               if (pTimeline != null)
               {
                  pTimeline.Paste(pTimelineData, durationAfter, selectionStart, selectionEnd);
               }
            }
         }
      }

      /// <summary>
      /// Removes track from the timeline. Background stays empty.
      /// </summary>
      /// <param name="bKeepSamples"></param>
      public void Clear(Boolean bKeepSamples)
      {
         // Clears every timeline but keeps the Timeline objects, so the list stays matched to
         // TrackData. It then sets the volume and the mute marker to 100, so a cleared track is
         // unmuted at full level.
         if (m_pTimelineList != null)
         {
            using (List<Timeline>.Enumerator eTimeline = m_pTimelineList.GetEnumerator())
            {
               while (eTimeline.MoveNext())
               {
                  eTimeline.Current.Clear(bKeepSamples);
               }
            }

            TrackData pTrackData = m_pData;
            if (pTrackData != null)
            {
               pTrackData.TrackVolume = 100;
            }

            m_lastVolume = 100; // used to mark if track is muted
         }
      }
      /// <summary>
      /// Clears without keeping samples.
      /// </summary>
      public void Clear()
      {
         Clear(false);
      }

      /// <summary>
      /// Tests if track contains media data.
      /// </summary>
      /// <returns></returns>
      public Boolean HasTracks()
      {
         // Returns true as soon as one timeline reports tracks; an empty list returns false.
         Boolean bReturn;
         bReturn = false;
         if (m_pTimelineList != null)
         {
            using (List<Timeline>.Enumerator eTimeline = m_pTimelineList.GetEnumerator())
            {
               while (eTimeline.MoveNext())
               {
                  Timeline pTimeline = eTimeline.Current;
                  if ((pTimeline != null)
                    && (pTimeline.HasTracks))
                  {
                     bReturn = true;
                     break;
                  }
               }
            }
         }

         return bReturn;
      }

      /// <summary>
      /// Adds the timeline only to m_pTimelineList and does not add the data to m_pData, so the
      /// caller must keep the two lists matched.
      /// </summary>
      private Timeline CreateNewTimeline(TimelineData pTimelineData)
      {
         IntPtr pProcessingPipeline = new IntPtr(0);
         Timeline pTimeline = new Timeline(pProcessingPipeline, pTimelineData);
         m_pTimelineList.Add(pTimeline);
         return pTimeline;
      }

   } // end Class
} // end namespace
