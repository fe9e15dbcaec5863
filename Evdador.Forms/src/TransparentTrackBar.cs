/*
 * A trackbar that lets the controls behind it show through its channel and its tick area. Each
 * window message goes first to a CustomDrawHandler built around this control, and only messages it
 * leaves unhandled reach the normal TrackBar processing. Through the custom-draw reply codes it
 * asks for per-item notifications. At the pre-paint of the channel or the ticks, it repaints that
 * strip with the painting of the parent and of the siblings behind it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Evdador.Forms
{
    public class TransparentTrackBar : System.Windows.Forms.TrackBar, ICustomDraw
    {
        private System.ComponentModel.IContainer components;
        private CustomDrawHandler m_custDrawHandler;

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public TransparentTrackBar()
        {
            InitializeComponent();
            m_custDrawHandler = new CustomDrawHandler(this);
            // Lets BackColor be set to Color.Transparent, which the base control otherwise
            // refuses.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// Read when the window handle is created; a vertical trackbar gets one extra style bit on
        /// top of the base styles.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (this.Orientation == Orientation.Vertical)
                    cp.Style |= 0x0200;
                return cp;
            }
        }

        /// <summary>
        /// MessageHandled is checked right after the handler sees the message; when it is true,
        /// base.WndProc is skipped entirely.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // See if CustomDrawHandler can handle this message first
            m_custDrawHandler.HandleReflectedCustDrawMessage(ref m);

            // Give the base class or message a chance
            if (!m_custDrawHandler.MessageHandled)
                base.WndProc(ref m);
        }

        public int OnPrePaint(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.NOTIFYITEMDRAW;	// Tell windows to notify us specific item paint events
        }

        public int OnPostPaint(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.NOTIFYPOSTPAINT;		// Tell windows to notify us postpaint events
        }

        public int OnPreErase(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.DODEFAULT;			// Tell windows to default erase the control
        }

        public int OnPostErase(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.DODEFAULT;			// Tell windows to default posterase the control
        }


        public int OnItemPrePaint(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            // Only the channel and the tick marks get the see-through background. Any other item,
            // such as the thumb, falls through and is drawn normally.
            switch (nmcd.dwItemSpec)
            {
                // The slider channel
                case (int)Win32.TKCD.CHANNEL:
                    {
                        // The thumb rectangle gives the band's thickness. The rect written back
                        // into nmcd runs the full length of the control and is only as thick as
                        // the thumb. Example: a horizontal bar 200 wide with thumb Top 10 and
                        // Bottom 30 repaints (0,10)-(200,30).
                        Win32.RECT thumbRect = new Win32.RECT();

                        Win32.SendMessage(this.Handle, (Win32.Message)(Win32.MessageFlags.TBM_GETTHUMBRECT), IntPtr.Zero, ref thumbRect);

                        if (this.Orientation == Orientation.Vertical)
                        {
                            nmcd.rc.Top = 0;
                            nmcd.rc.Bottom = this.Height;
                            nmcd.rc.Left = thumbRect.Left;
                            nmcd.rc.Right = thumbRect.Right;
                        }
                        else
                        {
                            nmcd.rc.Top = thumbRect.Top;
                            nmcd.rc.Bottom = thumbRect.Bottom;
                            nmcd.rc.Left = 0;
                            nmcd.rc.Right = this.Width;
                        }
                        PaintBackground(nmcd.hdc, nmcd.rc);
                        break;
                    }
                // The tick marks
                case (int)Win32.TKCD.TICS:
                    {
                        // The tick marks are covered by repainting the whole client area.
                        nmcd.rc.Left = 0;
                        nmcd.rc.Right = this.ClientRectangle.Width;
                        nmcd.rc.Top = 0;
                        nmcd.rc.Bottom = this.ClientRectangle.Height;
                        PaintBackground(nmcd.hdc, nmcd.rc);
                        break;
                    }
            }
            return (int)Win32.CDRF.NOTIFYPOSTPAINT;		// Tell windows to notify us specific item postpaint events
        }

        /// <summary>
        /// Adds this control's location to move the strip into parent coordinates, then translates
        /// the Graphics back by the same amount. Example: for a control at Left 50, Top 20, a strip
        /// at (0,10) becomes bounds (50,30), and parent painting at (50,30) lands at (0,10).
        /// </summary>
        private void PaintBackground(IntPtr hdc, Win32.RECT rect)
        {
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                GraphicsContainer gc = graphics.BeginContainer();
                int width = rect.Right - rect.Left;
                int height = rect.Bottom - rect.Top;
                Rectangle bounds = new Rectangle(rect.Left + Bounds.Left, rect.Top + Bounds.Top, width, height);
                graphics.TranslateTransform(-Left, -Top);
                // The clip is set after the transform, so it is in parent coordinates and keeps
                // the painting inside the strip.
                graphics.SetClip(bounds);
                PaintControls(Parent, graphics, bounds);
                Control.ControlCollection controls = this.Parent.Controls;
                int index = controls.IndexOf(this);
                // Siblings with a higher index in Controls lie further back in z-order. Walking
                // from the last one down to just above this control paints them back to front over
                // the parent.
                for (int i = controls.Count - 1; i > index; --i)
                {
                    Control control = controls[i];
                    GraphicsState state = graphics.Save();
                    graphics.TranslateTransform(control.Left, control.Top);
                    PaintControls(control, graphics, new Rectangle(bounds.Left - control.Left, bounds.Top - control.Top, bounds.Width, bounds.Height));
                    graphics.Restore(state);
                }
                graphics.ResetTransform();
                graphics.EndContainer(gc);
            }
        }

        /// <summary>
        /// Skips this control, which would otherwise repaint itself inside its own custom draw. The
        /// other controls get a background pass and then a paint pass, in the usual order.
        /// </summary>
        private void PaintControls(Control control, Graphics graphics, Rectangle rect)
        {
            if (this != control)
            {
                PaintEventArgs e = new PaintEventArgs(graphics, rect);
                InvokePaintBackground(control, e);
                InvokePaint(control, e);
            }
        }

        public int OnItemPostPaint(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.DODEFAULT;
        }

        public int OnItemPreErase(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.DODEFAULT;			// Tell windows to default erase the item
        }

        public int OnItemPostErase(int idCtrl, ref Win32.NMCUSTOMDRAW nmcd)
        {
            return (int)Win32.CDRF.DODEFAULT;			// Tell windows to default posterase the item
        }
    }
}
