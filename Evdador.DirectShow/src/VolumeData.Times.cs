/*
 * Builds a volume point from a time (a percentage of the timeline) and a volume.
 */
namespace Evdador.DirectShow
{
    public partial class VolumeData
    {
        public VolumeData(float time, float volume)
        {
            m_time = time;
            m_volume = volume;
        }
    }
}
