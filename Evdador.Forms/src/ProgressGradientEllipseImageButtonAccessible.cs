/*
 * Presents the progress button to accessibility tools as a progress bar. Its value reads as the
 * button's Value with a percent sign, such as 42%, taken regardless of Minimum and Maximum, or as
 * the accessible name plus "complete" from 100 upward.
 */
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Forms
{
	public class ProgressGradientEllipseImageButtonAccessible : System.Windows.Forms.Control.ControlAccessibleObject
	{
		public ProgressGradientEllipseImageButtonAccessible(ProgressGradientEllipseImageButton owner)
			: base(owner)
		{
		}

		public override string Value
		{
			get
			{
				ProgressGradientEllipseImageButton button = this.Owner as ProgressGradientEllipseImageButton;
				if (button != null)
				{
					if (button.Value < 100)
					{
						return button.Value.ToString() + "%";
					}
					return button.AccessibleName + " complete";
				}
				return "";
			}
		}
		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.ProgressBar;
			}
		}
	}
}
