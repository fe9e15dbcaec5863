using System;
using System.Collections.Generic;
using System.Drawing;

using Evdador.DirectShow;

namespace Evdador.Podium.Controls
{
    #region Delagate classes

    /*
     * Records the timing of actor changes during the recording of the current
     * chapter, so that they can be turned into timeline highlights
     */
    internal class ScriptProgress
    {
        #region Variables...

        // The time that the progress acumulation began
        private DateTime m_startTime;

        // Timing vars for the current progress acumulation
        private DateTime m_pauseStartTime;
        private Int64 m_pauseTicks;
        private bool m_bPaused;

        // The list of the script progress items, which will be collated into
        // highlighting
        private List<ActorTimeStamp> m_ActorColourList = new List<ActorTimeStamp>();

        /// <summary>
        /// Returns the live list, so callers can change the stamps that ToArrayList reads.
        /// </summary>
        public List<ActorTimeStamp> ScriptProgressList
        {
            get { return m_ActorColourList; }
        }

        #endregion

        /// <summary>
        /// Starts timing at once and seeds the list with a stamp at time zero, so ToArrayList
        /// always has a first actor to pair with.
        /// </summary>
        public ScriptProgress(ScriptActor Actor)
        {
            //  Actor can be null
            Color oColour = Color.Black;
            if (Actor != null)
            {
                oColour = Actor.Colour;
            }
            // Start our timing process...
            m_startTime = DateTime.Now;

            // Record the starting actor colour
            m_ActorColourList.Add(new ActorTimeStamp(0, oColour));
        }

        public void Pause()
        {
            // Record when the pause began
            m_pauseStartTime = DateTime.Now;
            // Set the indicator
            m_bPaused = true;
        }

        public void Resume()
        {
            // Determine how long the paused delay was and increment our pause time
            TimeSpan ts = (DateTime.Now - m_pauseStartTime);
            // Adds to the running pause total, so several pause and resume pairs accumulate; a
            // Resume without a prior Pause measures from the default DateTime and adds a very
            // large span.
            m_pauseTicks += ts.Ticks;
            // Clear the indicator
            m_bPaused = false;
        }

        public void Stop()
        {
            // Determine the time elapsed since the start
            TimeSpan ts = (DateTime.Now - m_startTime);

            // Record the final elements finishing time
            m_ActorColourList.Add(new ActorTimeStamp((ts.Ticks - m_pauseTicks), Color.Empty));
        }

        public void ActorChanged(ScriptActor Actor)
        {
            // Determine the point at which the actor switching has occured
            DateTime AlteredTime = DateTime.Now;

            // If there was a pause in the accumulation..
            Int64 pauseTicks = m_pauseTicks;
            if (m_bPaused)
            {
                // Take that pause time as the pause time
                TimeSpan ptl = (AlteredTime - m_pauseStartTime);
                // The current open pause is added to a local total only, so pause time already
                // accumulated from earlier Resume calls is kept and Resume adds this pause once.
                pauseTicks += ptl.Ticks;
            }

            // Determine how much time has passed since we started listening
            TimeSpan ts = (AlteredTime - m_startTime);

            // Record the actor change progress
            Color oColour = Color.Black;
            if (Actor != null)
            {
                oColour = Actor.Colour;
            }
            // Stamps are in ticks of unpaused time since the constructor; for example 5 s elapsed
            // with 1 s paused gives 40,000,000 ticks.
            m_ActorColourList.Add(new ActorTimeStamp((ts.Ticks - pauseTicks), oColour));
        }
        
        /// <summary>
        /// Turns consecutive stamps into highlights; each highlight runs from the previous stamp's
        /// time to this one in the previous actor's colour. Stamps at 0, 3 s and 7 s give two
        /// highlights, 0 to 3 s and 3 to 7 s. With only the starting stamp the result is empty.
        /// </summary>
        public System.Collections.ArrayList ToArrayList()
        {
            // Base the capacity of the returned list on the number of entries
            System.Collections.ArrayList arrHighlights = new System.Collections.ArrayList(this.m_ActorColourList.Count);

            Int64 ticksWrittenPosition = 00;
            ActorTimeStamp lastActorTimeStamp = null;

            // We must rip the actors up into a well formed highlight array
            // that can be used by the sound controller for drawing the timeline
            foreach (ActorTimeStamp ats in this.m_ActorColourList)
            {
                // The first stamp only opens a span, so N stamps produce N - 1 highlights.
                if (null != lastActorTimeStamp)
                {
                    // Push the items out in a reasonable timeline aligned list
                    arrHighlights.Add(new Highlight(
                        ticksWrittenPosition,
                        ats.Time,
                        lastActorTimeStamp.ActorColour));

                    // Accumulate the *true* ticks position that we are up to writing
                    ticksWrittenPosition = ats.Time;
                }

                // Store historical actor change time stamps
                lastActorTimeStamp = ats;
            } // for

            return arrHighlights;
        }
    } // class
    #endregion
}
