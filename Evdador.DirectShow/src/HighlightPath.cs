/*
 * Pairs a GDI+ GraphicsPath with a colour. The constructor and the Path setter keep the caller's
 * path object, while Clone gives the copy its own path through GraphicsPath.Clone. Disposing or
 * changing one object's path therefore leaves the clone's intact; Color is a value type and is
 * copied as it is.
 */
namespace Evdador.DirectShow
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    [Serializable]
    public class HighlightPath : ICloneable
    {
        private GraphicsPath m_path;
        private System.Drawing.Color m_color;

        /// <summary>
        /// Stores the path passed in rather than a copy, so the caller shares it with this object
        /// until it is replaced.
        /// </summary>
        public HighlightPath(GraphicsPath pPath, System.Drawing.Color Colour)
        {
            this.m_path = pPath;
            this.m_color = Colour;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public virtual HighlightPath Clone()
        {
            return new HighlightPath((GraphicsPath) this.m_path.Clone(), this.m_color);
        }

        public System.Drawing.Color Color
        {
            get
            {
                return this.m_color;
            }
            set
            {
                this.m_color = value;
            }
        }

        public GraphicsPath Path
        {
            get
            {
                return this.m_path;
            }
            set
            {
                this.m_path = value;
            }
        }
    }
}
