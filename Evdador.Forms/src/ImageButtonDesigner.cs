/*
 * Sets how an ImageButton behaves on the designer surface. SelectionRules always lets it be moved,
 * but lets it be resized from every side only when Stretch is true. PreFilterProperties hides the
 * background, flat-style, font and text properties from the property grid, and the base drag
 * rectangle is turned off so that no second border appears.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;
using System.ComponentModel;
using Evdador.Forms;

namespace Evdador.Forms
{
	internal class ImageButtonDesigner : ControlDesigner
	{
		/// <summary>
		/// Forces through the selection rules that this designer system uses if it is able to.
		/// </summary>
		public override SelectionRules SelectionRules
		{
            get
            {
                // Attaching this designer to any other control type throws as soon as the rules
                // are read.
                ImageButton imageButton = this.Control as ImageButton;
                if (imageButton == null)
                {
                    throw new InvalidCastException("Only the ImageButton class may use the ImageButtonDesigner control design class!");
                }
                if (imageButton.Stretch == true)
                {
                    return SelectionRules.Visible | SelectionRules.Moveable | SelectionRules.TopSizeable | SelectionRules.BottomSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
                }
                else
                {
                    return SelectionRules.Visible | SelectionRules.Moveable;
                }
            }
		}

        /// <summary>
		/// Adjusts the set of properties the component will expose through a TypeDescriptor. <see cref="ControlDesigner.PreFilterProperties"/>
		/// </summary>
        /// <param name="properties">Current set of properties, to be edited in place</param>
        protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Removing entries here hides them from the designer's property grid; the properties
			// still exist on the control.
			properties.Remove("BackgroundImage");
			properties.Remove("BackgroundImageLayout");
			properties.Remove("FlatAppearance");
			properties.Remove("FlatStyle");
			properties.Remove("Font");
            properties.Remove("Text");
		}

        /// <summary>
        /// We don't want the base DragRect to appear becauses otherwise we get double borders with the top sizable handle.
        /// </summary>
        protected override bool EnableDragRect
		{
			get
			{
				return false;
			}
		}
	}
}
