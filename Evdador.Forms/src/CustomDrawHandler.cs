/*
 * Answers the custom-draw notifications that the parent reflects back to a control. The stage in
 * the NMCUSTOMDRAW data picks the ICustomDraw method; what that method writes into the data goes
 * back to the sender, and its return value becomes the message result. MessageHandled tells the
 * control whether the message was answered here or still needs the normal processing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Evdador.Forms
{
	public class CustomDrawHandler
	{
		private readonly ICustomDraw m_control;
		private bool m_messageHandled;

		public CustomDrawHandler(ICustomDraw control)
		{
			m_control = control;
		}

		/// <summary>
		/// True when the last message given to HandleReflectedCustDrawMessage was answered there.
		/// </summary>
		public bool MessageHandled
		{
			get { return m_messageHandled; }
		}

		/// <summary>
		/// Answers a reflected NM_CUSTOMDRAW notification through the control's ICustomDraw
		/// methods. Any other message, or a stage the interface has no method for, is left alone.
		/// </summary>
		public void HandleReflectedCustDrawMessage(ref Message m)
		{
			m_messageHandled = false;
			if (m.Msg != (int)Win32.Message.OCM_NOTIFY || m.LParam == IntPtr.Zero)
				return;

			Win32.NMCUSTOMDRAW nmcd = (Win32.NMCUSTOMDRAW)m.GetLParam(typeof(Win32.NMCUSTOMDRAW));
			if (nmcd.hdr.code != Win32.NM_CUSTOMDRAW)
				return;

			int idCtrl = nmcd.hdr.idFrom.ToInt32();
			int result;
			switch ((Win32.CDDS)nmcd.dwDrawStage)
			{
				case Win32.CDDS.PREPAINT:
					result = m_control.OnPrePaint(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.POSTPAINT:
					result = m_control.OnPostPaint(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.PREERASE:
					result = m_control.OnPreErase(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.POSTERASE:
					result = m_control.OnPostErase(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.ITEMPREPAINT:
					result = m_control.OnItemPrePaint(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.ITEMPOSTPAINT:
					result = m_control.OnItemPostPaint(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.ITEMPREERASE:
					result = m_control.OnItemPreErase(idCtrl, ref nmcd);
					break;
				case Win32.CDDS.ITEMPOSTERASE:
					result = m_control.OnItemPostErase(idCtrl, ref nmcd);
					break;
				default:
					return;
			}

			Marshal.StructureToPtr(nmcd, m.LParam, false);
			m.Result = (IntPtr)result;
			m_messageHandled = true;
		}
	}
}
