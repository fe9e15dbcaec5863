/*
 * Lets a control answer Win32 custom-draw notifications. Each method gets the control id and the
 * NMCUSTOMDRAW data by reference for one paint or erase stage, for the whole control or an item,
 * and returns an int.
 */
using System;
using static Evdador.Win32;

namespace Evdador.Forms{
	public interface ICustomDraw
	{
		int OnPrePaint(int idCtrl, ref NMCUSTOMDRAW nmcd);
		int OnPostPaint (int idCtrl, ref NMCUSTOMDRAW nmcd);

		int OnPreErase (int idCtrl, ref NMCUSTOMDRAW nmcd);
		int OnPostErase (int idCtrl, ref NMCUSTOMDRAW nmcd);

		int OnItemPrePaint (int idCtrl, ref NMCUSTOMDRAW nmcd);
		int OnItemPostPaint (int idCtrl, ref NMCUSTOMDRAW nmcd);

		int OnItemPreErase (int idCtrl, ref NMCUSTOMDRAW nmcd);
		int OnItemPostErase (int idCtrl, ref NMCUSTOMDRAW nmcd);
		IntPtr Handle{ get;}
	}
}
