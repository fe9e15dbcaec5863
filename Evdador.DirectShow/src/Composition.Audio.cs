/*
 * The parts of Composition its undo records and MP3 export call.
 */
using System.Collections.Generic;

namespace Evdador.DirectShow
{
    public partial class Composition
    {
        /// <summary>
        /// Samples in one MPEG-1 Layer III frame.
        /// </summary>
        private const int Mp3FrameSamples = 1152;

        /// <summary>
        /// Puts back the composition a whole-composition record holds.
        /// </summary>
        internal void Restore(CompositionDataUndoRecord pRecord)
        {
            DoUndoRedo(pRecord);
        }

        /// <summary>
        /// The MP3 encoder writes whole frames only, and drops the samples of a last frame it
        /// cannot fill. The entry that ends last is therefore lengthened, with silence, to the end
        /// of a whole frame at 44.1 kHz, so the end of the mix is kept in the file.
        /// </summary>
        public static void MP3Hack(List<AudioTrackData> pAudioTrackDataList)
        {
            if (pAudioTrackDataList == null || pAudioTrackDataList.Count == 0)
                return;

            AudioTrackData pLast = null;
            foreach (AudioTrackData pData in pAudioTrackDataList)
            {
                if (pData != null && (pLast == null || pData.StopTime > pLast.StopTime))
                    pLast = pData;
            }

            if (pLast != null && pLast.StopTime > 0)
            {
                long frames = CompositionMixer.ToFrames(pLast.StopTime);
                long whole = ((frames + Mp3FrameSamples - 1) / Mp3FrameSamples) * Mp3FrameSamples;
                pLast.StopTime = CompositionMixer.ToTime(whole);
            }
        }
    }
}
