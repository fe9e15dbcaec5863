/*
 * Actor tool strip button with enabled and disabled resource images that can be tinted by an
 * optional actor colour during border colour updates.
 */
using System;
using System.Drawing;
using Evdador.Podium.Properties;

namespace Evdador.Podium.Controls {
    internal class ToolStripScriptActor : ToolStripImageButton {
        #region Data members

        private Color m_actorColor = Color.Empty;

        #endregion

        #region Properties

        public Color ActorColor {
            get { return m_actorColor; }
            set { m_actorColor = value; }
        }

        #endregion

        public override void SetEnabledImage() {
            SetNormalImageFromByteArray( Resources.ActorEnabled );
        }

        public override void SetDisabledImage() {
            SetNormalImageFromByteArray( Resources.ActorDisabled );
        }

        protected override void OnUpdateBorderColours() {
            base.OnUpdateBorderColours();

            // Color.Empty means no tint. After the base update, the existing map is copied into an
            // array one longer and slot 1 maps pure cyan to ActorColor, so a one-entry map becomes
            // entry 0 copied plus entry 1 mapping cyan to the actor colour.
            if ( ActorColor != Color.Empty ) {
                System.Drawing.Imaging.ColorMap[] colorMap = ColorMap;
                System.Drawing.Imaging.ColorMap[] newColorMap = new System.Drawing.Imaging.ColorMap[ colorMap.Length + 1 ];
                colorMap.CopyTo( newColorMap, 0 );
                newColorMap[ 1 ] = new System.Drawing.Imaging.ColorMap();
                newColorMap[ 1 ].NewColor = ActorColor;
                newColorMap[ 1 ].OldColor = Color.FromArgb( 0, 255, 255 );
                ColorMap = newColorMap;
            }
        }
    }
}
