/*
 * A hidden control that counts down once per second from StartCount to StopCount. Start makes it
 * visible and starts a one-second timer. Each tick lowers the number shown and repaints it, and
 * Finished fires once the stop value has been displayed for a full tick. Calling Stop while the
 * count is running hides it and raises Aborted.
 */
namespace Evdador.Forms
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  public class CountDown : UserControl
  {
    /// <summary>
    /// The defaults count 3, 2, 1.
    /// </summary>
    private int m_startCount = 3;
    private int m_stopCount = 1;
    private Color m_shadowColor = Color.FromArgb(255, 99, 0);
    private IContainer components;
    public event EventHandler Started;
    public event EventHandler Aborted;
    public event EventHandler Finished;
    public event EventHandler StartCountChanged;
    public event EventHandler StopCountChanged;

    private int m_current;
    private Timer m_timer;

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      BorderStyle = BorderStyle.None;
      Visible = false;
    }


    protected override void OnPaint(PaintEventArgs e)
    {
      string number = this.m_current.ToString();
      Rectangle rect = new Rectangle();
      // The number is drawn at 60 points in the application's font, using the font name only.
      using (Font font = new Font(Podium.ApplicationFonts.Instance.Font.Name, 60))
      using (SolidBrush brush = new SolidBrush(this.ForeColor))
      {
        SizeF textSize = e.Graphics.MeasureString(number, font);

        // The text is centred in a square based on the shorter side. For a 120 by 100 control the
        // side is 99, and Inflate shrinks it to 89, giving x = 44 minus half the text width.
        rect.Width = Math.Min(this.ClientRectangle.Width, this.ClientRectangle.Height) - 1;
        rect.Height = rect.Width;
        rect.Inflate(-5, -5);

        int x = (int)((rect.Width / 2)- textSize.Width / 2f);
        int y = (int)((rect.Height / 2 )- textSize.Height / 2f);
        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        // The ForeColor copy is drawn first, 2 right and 4 down. ShadowColor is then drawn on top
        // at x, y.
        e.Graphics.DrawString(number, font, brush, new PointF(x + 2, y + 4));

        brush.Color = this.ShadowColor;
        e.Graphics.DrawString(number, font, (Brush)brush, new PointF(x, y));
      }

      base.OnPaint(e);
    }


    public int StartCount
    {
      get
      {
        return this.m_startCount;
      }
      set
      {
        // StartCount must stay above StopCount. To set StopCount to 5 from the defaults, raise
        // StartCount first, because 5 is not less than 3.
        if (value <= this.StopCount)
        {
          throw new ArgumentException("The StartCount cannot be less than or equal to the StopCount!", "value");
        }
        this.m_startCount = value;
        this.OnStartCountChanged(EventArgs.Empty);
      }
    }

    public int StopCount
    {
      get
      {
        return this.m_stopCount;
      }
      set
      {
        if (value >= this.StartCount)
        {
          throw new ArgumentException("The StopCount cannot be greater than or equal to the StartCount!", "value");
        }
        this.m_stopCount = value;
        this.OnStopCountChanged(EventArgs.Empty);
      }
    }

    protected int Current
    {
      get
      {
        return this.m_current;
      }
    }

    protected Timer Timer
    {
      get
      {
        // The timer is created on first use and added to components, so Dispose also disposes it.
        // It ticks every 1000 ms.
        if (this.m_timer == null)
        {
          this.m_timer = new Timer(this.components);
          this.m_timer.Interval = 1000;
          this.m_timer.Tick += new EventHandler(Timer_Tick);
        }
        return this.m_timer;
      }
    }

    public Color ShadowColor
    {
      get
      {
        return this.m_shadowColor;
      }
      set
      {
        this.m_shadowColor = value;
      }
    }

    protected virtual void OnStarted(EventArgs e)
    {
      if (this.Started != null)
      {
        this.Started(this, e);
      }
    }


    protected virtual void OnAborted(EventArgs e)
    {
      if (this.Aborted != null)
      {
        this.Aborted(this, e);
      }
    }


    protected virtual void OnFinished(EventArgs e)
    {
      if (this.Finished != null)
      {
        this.Finished(this, e);
      }
    }


    protected virtual void OnStartCountChanged(EventArgs e)
    {
      if (this.StartCountChanged != null)
      {
        this.StartCountChanged(this, e);
      }
    }


    protected virtual void OnStopCountChanged(EventArgs e)
    {
      if (this.StopCountChanged != null)
      {
        this.StopCountChanged(this, e);
      }
    }
    public CountDown()
    {
      this.InitializeComponent();
      DoubleBuffered = true;
      // ResizeRedraw repaints the whole control on resize, which keeps the number centred.
      this.SetStyle(ControlStyles.ResizeRedraw, true);
    }

    public void Start()
    {
      // The first number is shown at once. With the defaults, the display goes 3, 2, 1 at
      // one-second steps, and the third tick finishes the count.
      this.m_current = this.StartCount;
      Visible = true;
      this.Timer.Start();
      this.OnStarted(EventArgs.Empty);
    }

    public void Stop()
    {
      Stop(true);
    }

    private void Stop(bool aborted)
    {
      // Calling Stop when the timer is not running does nothing and raises no event.
      if (!this.Timer.Enabled)
      {
        return;
      }
      this.Timer.Stop();
      Visible = false;
      if (aborted)
      {
        this.OnAborted(EventArgs.Empty);
      }
      else
      {
        this.OnFinished(EventArgs.Empty);
      }
    }

    #region Events

    private void Timer_Tick(object sender, EventArgs e)
    {
      if (this.m_current > this.StopCount)
      {
        this.m_current -= 1;
        Invalidate();
        // Update paints immediately instead of waiting for the next paint message.
        Update();
      }
      else
      {
        Stop(false);
      }
    }

    #endregion Events
  }
}
