/*
 * The window-message numbers, custom-draw structures and codes, and the few window calls the
 * controls use. No user32 is called: SendMessage hands the message to the WndProc of the control
 * that owns the handle, MessageBeep plays the matching system sound, and HideCaret and ShowCaret
 * report that the caret could not be changed, because the toolkit offers no way to hide it.
 */
using System;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Evdador
{
	public static class Win32
	{
		#region Structures
		/// <summary>
		/// A rectangle given by its edges. Right and Bottom lie just outside it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		/// <summary>
		/// The header every notification starts with: the sender's handle and id and the code.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct NMHDR
		{
			public IntPtr hwndFrom;
			public IntPtr idFrom;
			public int code;
		}

		/// <summary>
		/// The data of one custom-draw notification: the stage, the device context, the area and
		/// the item being drawn.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct NMCUSTOMDRAW
		{
			public NMHDR hdr;
			public int dwDrawStage;
			public IntPtr hdc;
			public RECT rc;
			/// <summary>
			/// Pointer-sized in the native structure, so the fields after it keep their offsets.
			/// </summary>
			private IntPtr itemSpec;
			public int uItemState;
			public IntPtr lItemlParam;

			/// <summary>
			/// The item being drawn, such as a TKCD part of a trackbar.
			/// </summary>
			public int dwItemSpec
			{
				get { return itemSpec.ToInt32(); }
			}
		}
		#endregion Structures

		#region Constants
		/// <summary>
		/// Notification code of a custom-draw notification.
		/// </summary>
		public const int NM_CUSTOMDRAW = -12;

		/// <summary>
		/// Window messages, under their Windows names and under the names the script boxes use.
		/// </summary>
		public enum Message
		{
			WM_PAINT = 0x000F,
			WM_CONTEXTMENU = 0x007B,
			WM_KEYDOWN = 0x0100,
			WM_KEYUP = 0x0101,
			WM_LBUTTONDOWN = 0x0201,
			WM_LBUTTONDBLCLK = 0x0203,
			WM_RBUTTONDOWN = 0x0204,
			WM_RBUTTONDBLCLK = 0x0206,
			WM_CUT = 0x0300,
			WM_PASTE = 0x0302,
			WM_CLEAR = 0x0303,
			WM_UNDO = 0x0304,
			EM_GETSEL = 0x00B0,
			EM_SETSEL = 0x00B1,
			EM_UNDO = 0x00C7,
			/// <summary>
			/// A notification the parent reflects back to the control that sent it.
			/// </summary>
			OCM_NOTIFY = 0x204E,

			Paint = WM_PAINT,
			ContextMenu = WM_CONTEXTMENU,
			KeyDown = WM_KEYDOWN,
			KeyUp = WM_KEYUP,
			LeftButtonDown = WM_LBUTTONDOWN,
			LeftButtonDoubleClick = WM_LBUTTONDBLCLK,
			RightButtonDown = WM_RBUTTONDOWN,
			RightButtonDoubleClick = WM_RBUTTONDBLCLK,
			Cut = WM_CUT,
			Paste = WM_PASTE,
			Clear = WM_CLEAR,
			Undo = WM_UNDO,
			GetSelection = EM_GETSEL,
			SetSelection = EM_SETSEL,
		}

		/// <summary>
		/// Control-specific messages.
		/// </summary>
		public enum MessageFlags
		{
			/// <summary>
			/// Asks a trackbar for its thumb rectangle; lParam points to a RECT.
			/// </summary>
			TBM_GETTHUMBRECT = 0x0419,
		}

		/// <summary>
		/// Custom-draw stages, in NMCUSTOMDRAW.dwDrawStage. The item stages add ITEM.
		/// </summary>
		public enum CDDS
		{
			PREPAINT = 0x0001,
			POSTPAINT = 0x0002,
			PREERASE = 0x0003,
			POSTERASE = 0x0004,
			ITEM = 0x00010000,
			ITEMPREPAINT = ITEM | PREPAINT,
			ITEMPOSTPAINT = ITEM | POSTPAINT,
			ITEMPREERASE = ITEM | PREERASE,
			ITEMPOSTERASE = ITEM | POSTERASE,
		}

		/// <summary>
		/// Custom-draw replies: what the control wants done and which later stages it wants to
		/// hear of.
		/// </summary>
		public enum CDRF
		{
			DODEFAULT = 0x0000,
			NOTIFYPOSTPAINT = 0x0010,
			NOTIFYITEMDRAW = 0x0020,
		}

		/// <summary>
		/// The parts of a trackbar named by NMCUSTOMDRAW.dwItemSpec.
		/// </summary>
		public enum TKCD
		{
			TICS = 0x0001,
			CHANNEL = 0x0003,
		}

		/// <summary>
		/// The sounds MessageBeep can play.
		/// </summary>
		public enum BeepType
		{
			Exclamation = 0x0030,
			IconAsterisk = 0x0040,
		}
		#endregion Constants

		#region Methods
		/// <summary>
		/// The protected Control.WndProc, through which a message reaches a control.
		/// </summary>
		private static readonly MethodInfo s_wndProc = typeof(Control).GetMethod("WndProc",
			BindingFlags.Instance | BindingFlags.NonPublic, null,
			new Type[] { typeof(System.Windows.Forms.Message).MakeByRefType() }, null);

		/// <summary>
		/// Delivers the message at once to the control that owns the handle and returns its result.
		/// A handle that belongs to no control gets nothing and returns zero.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, Message msg, IntPtr wParam, IntPtr lParam)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return IntPtr.Zero;

			object[] args = new object[] { System.Windows.Forms.Message.Create(hWnd, (int)msg, wParam, lParam) };
			s_wndProc.Invoke(control, args);
			return ((System.Windows.Forms.Message)args[0]).Result;
		}

		/// <summary>
		/// Sends WM_CUT, WM_PASTE or WM_UNDO to the window for the keys that cut, paste or undo, and
		/// says whether keys was one of them.
		/// </summary>
		public static bool SendEditKey(IntPtr hWnd, Keys keys)
		{
			if (keys == (Keys.Control | Keys.X) || keys == (Keys.Shift | Keys.Delete))
				SendMessage(hWnd, Message.WM_CUT, IntPtr.Zero, IntPtr.Zero);
			else if (keys == (Keys.Control | Keys.V) || keys == (Keys.Shift | Keys.Insert))
				SendMessage(hWnd, Message.WM_PASTE, IntPtr.Zero, IntPtr.Zero);
			else if (keys == (Keys.Control | Keys.Z))
				SendMessage(hWnd, Message.WM_UNDO, IntPtr.Zero, IntPtr.Zero);
			else
				return false;
			return true;
		}

		/// <summary>
		/// Sends a message whose lParam points to a RECT, and copies back what the control wrote
		/// there.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, Message msg, IntPtr wParam, ref RECT lParam)
		{
			IntPtr rect = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECT)));
			try
			{
				Marshal.StructureToPtr(lParam, rect, false);
				IntPtr result = SendMessage(hWnd, msg, wParam, rect);
				lParam = (RECT)Marshal.PtrToStructure(rect, typeof(RECT));
				return result;
			}
			finally
			{
				Marshal.FreeHGlobal(rect);
			}
		}

		/// <summary>
		/// Plays the system sound that goes with the beep type. Returns true.
		/// </summary>
		public static bool MessageBeep(BeepType type)
		{
			if (type == BeepType.Exclamation)
				SystemSounds.Exclamation.Play();
			else
				SystemSounds.Asterisk.Play();
			return true;
		}

		/// <summary>
		/// The caret cannot be hidden here, so this returns false and the caller counts no hide.
		/// </summary>
		public static bool HideCaret(IntPtr hWnd)
		{
			return false;
		}

		/// <summary>
		/// Balances HideCaret, which never hides the caret, so there is nothing to show again.
		/// Returns false.
		/// </summary>
		public static bool ShowCaret(IntPtr hWnd)
		{
			return false;
		}
		#endregion Methods
	}
}
