/*
 * A toolbar actor button whose image switches between enabled and disabled resources and can be
 * tinted with a per-actor colour.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Drawing;
using System.Drawing;

namespace Evdador.Podium.Controls
{
	internal class ToolStripScriptActor : ToolStripImageButton
	{
		#region Variables

		/// <summary>
		/// Color.Empty means no tint; the border hook then leaves the inherited colour map
		/// untouched.
		/// </summary>
		private System.Drawing.Color m_actorColor = System.Drawing.Color.Empty;

		#endregion

		#region Properties

		public System.Drawing.Color ActorColor
		{
			get { return m_actorColor; }
			set { m_actorColor = value; }
		}

		#endregion
		
		public ToolStripScriptActor()
		{
		}

		public override void SetEnabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.ActorEnabled);
		}

		public override void SetDisabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.ActorDisabled);
		}

		#region Methods

		protected override void OnUpdateBorderColours()
		{
			base.OnUpdateBorderColours();

            if (ActorColor != Color.Empty) {
                // Copies the inherited colour map into an array one entry longer, then writes at
                // index 1 an entry mapping (0,255,255) pixels to ActorColor and assigns the new
                // array back.
                System.Drawing.Imaging.ColorMap[] colorMaps = ColorMap;

                System.Drawing.Imaging.ColorMap[] newColorMaps = new System.Drawing.Imaging.ColorMap[colorMaps.Length + 1];
                colorMaps.CopyTo(newColorMaps, 0);

                newColorMaps[1] = new System.Drawing.Imaging.ColorMap();
                newColorMaps[1].OldColor = Color.FromArgb(0, 255, 255);
                newColorMaps[1].NewColor = ActorColor;

                ColorMap = newColorMaps;
            }
		}

		#endregion
	}
}
