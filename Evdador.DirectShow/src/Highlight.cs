/*
 * Describes a coloured region of the timeline by a start time, an end time and a colour index.
 * Clones copy only the times and the index; the constructor sets the colours back to black and
 * gray. The colour properties are private, and SecondColor works out its shade from the main
 * colour each time it is read.
 */
using System;

using System.Drawing;

using Evdador.Drawing;

namespace Evdador.DirectShow
{
    [Serializable]
    public class Highlight : ICloneable
    {
        private long m_startTime;
        private long m_endTime;
        private Color m_color;
        private Color m_secondColor;
        private int m_colorIndex;

        public Highlight(long startTime, long endTime, int colorIndex)
        {
            m_startTime = startTime;
            m_endTime = endTime;
            m_color = Color.Black;
            m_secondColor = Color.Gray;
            m_colorIndex = colorIndex;
        }

        public Highlight()
        {
            m_startTime = 0;
            m_endTime = 0;
            m_color = Color.Black;
            m_secondColor = Color.Gray;
            m_colorIndex = -1;
        }

        /// <summary>
        /// Returns the typed copy; the explicit ICloneable.Clone below builds the same object for
        /// callers that hold only the interface.
        /// </summary>
        public Highlight Clone()
        {
            return new Highlight(m_startTime, m_endTime, m_colorIndex);
        }


        public long StartTime { get { return m_startTime; } set { m_startTime = value; } }
        public long EndTime { get { return m_endTime; } set { m_endTime = value; } }
        public int ColorIndex { get { return m_colorIndex; } set { m_colorIndex = value; } }

        private Color Color { get { return m_color; } set { m_color = value; } }
        private Color SecondColor 
        { 
            get 
            { 
                // Color.Empty has no shade to lighten, so it comes back unchanged.
                if(m_color != Color.Empty)
                {
                    Hsl hslColor = Hsl.FromColor(m_color);
                    // Moves luminance half way towards 100 using whole numbers, taking Hsl
                    // luminance on a 0 to 100 scale: 40 gives half 30 and a result of 70, 41 gives
                    // 29 and 70, and 100 stays 100.
                    Int32 half = (100- hslColor.Luminance) / 2;
                    hslColor.Luminance = hslColor.Luminance + half;
                    return hslColor.ToColor();
                }
                return Color.Empty; 
            } 
        }
        /// <summary>
        /// Negative when EndTime is set before StartTime, because the setters do not check order.
        /// </summary>
        public long Duration { get { return m_endTime - m_startTime; } }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return new Highlight(m_startTime, m_endTime, m_colorIndex);
        }

        #endregion
    }
}
