using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms.Design;

namespace Evdador.Forms
{
    /// <summary>
    /// Provides a custom designer for the <see cref="TextButton"/> class.
    /// </summary>
    class TextButtonDesigner : ControlDesigner
    {
        /// <summary>
        /// Allows a designer to change the set of properties that it is exposing through a TypeDescriptor.
        /// </summary>
        /// <param name="properties">The <see cref="T:System.Collections.IDictionary"/> to post-process.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
        }

        /// <summary>
        /// Disabling the drag rectangle keeps the designer from resizing by rubber-band drag.
        /// </summary>
        protected override bool EnableDragRect
        {
            get
            {
                return false;
            }
        }

        public override SelectionRules SelectionRules
        {
            get
            {
                TextButton button = Control as TextButton;

                if (null == button)
                {
                    throw new InvalidCastException("Only the TextButton class may use the TextButtonDesigner control design class!");
                }

                // An autosized button decides its own size, so the designer only lets it be moved.
                // A fixed-size button gets all four resize edges.
                if (button.AutoSize)
                {
                    return SelectionRules.Visible | SelectionRules.Moveable;
                }
                else
                {
                    return SelectionRules.Visible | SelectionRules.Moveable | SelectionRules.TopSizeable | SelectionRules.BottomSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
                }
            }
        }
    }
}
