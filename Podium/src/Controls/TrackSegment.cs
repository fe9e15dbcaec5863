/*
 * Shows a waveform below a volume curve editor and keeps the two lined up. On resize and in
 * Arrange, the top third of the height (at most 200 pixels) goes to the volume curve, a 10-pixel
 * gap follows, and the waveform fills the rest. Arrange also shifts both children left by a scroll
 * offset and widens them by the inverse of the waveform's zoom scale, so the curve and the
 * waveform stay in step horizontally. Left-button moves and releases that reach this control are
 * mapped into the waveform's own coordinates and forwarded to it, and m_insideWaveform remembers
 * whether the last drag move was over it. SetWaveformVolumeFromVolumeControlPoints turns the
 * curve's percent-based points into absolute times for the waveform.
 */
namespace Evdador.Podium.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;

  using Evdador.DirectShow;
  using Evdador.Forms;
  using Evdador.Podium.Controller;
  using Math = System.Math;
  using UserControl = System.Windows.Forms.UserControl;

  public class TrackSegment : UserControl
  {
    #region Fields

    /// <summary>
    ///   Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private WaveformForm waveformForm1;
    private VolumeControl volumeControl1;

    /// <summary>
    ///   in the waveform control
    /// </summary>
    private bool m_insideWaveform;

    #endregion

    #region Methods

    /// <summary>
    ///   Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    ///   Required method for Designer support - do not modify
    ///   the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata1 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata2 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata3 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata4 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata5 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata6 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata7 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();
      Evdador.Forms.VolumeControl.VolumeControlPointData volumecontrolpointdata8 =
        new Evdador.Forms.VolumeControl.VolumeControlPointData();

      this.waveformForm1 = new WaveformForm();
      this.volumeControl1 = new Evdador.Forms.VolumeControl();

      this.SuspendLayout();
      // 
      // waveformForm1
      // 
      this.waveformForm1.AccessibleDescription = Sr.GetString("AccessibleDescription_Waveform");
      this.waveformForm1.AccessibleName = Sr.GetString("AccessibleName_Waveform");
      this.waveformForm1.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.None);
      this.waveformForm1.CuePointColour = System.Drawing.Color.Black;
      this.waveformForm1.DatumLineColour = System.Drawing.Color.Silver;
      this.waveformForm1.DisabledText = "";
      this.waveformForm1.DontCalculateScale = false;
      this.waveformForm1.LoadedFile = false;
      this.waveformForm1.Location = new System.Drawing.Point(0, 68);
      this.waveformForm1.Name = "waveformForm1";
      this.waveformForm1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      this.waveformForm1.PlaybackIndicatorColour = System.Drawing.Color.DarkBlue;
      this.waveformForm1.PlaybackTimerInterval = 50f;
      this.waveformForm1.RMSWaveformColour = System.Drawing.Color.LightGreen;
      this.waveformForm1.Selected = false;
      this.waveformForm1.SelectionColour = System.Drawing.Color.FromArgb(((int) (((byte) (150)))),
                                                                         ((int) (((byte) (0)))),
                                                                         ((int) (((byte) (0)))),
                                                                         ((int) (((byte) (0)))));
      this.waveformForm1.Size = new System.Drawing.Size(551, 82);
      this.waveformForm1.TabIndex = 0;
      this.waveformForm1.TotalDuration = ((long) (0));
      this.waveformForm1.WaveformColour = System.Drawing.Color.Green;
      this.waveformForm1.ZoomScale = 100;
      // 
      // volumeControl1
      // 
      this.volumeControl1.AccessibleName = Sr.GetString("AccessibleName_VolumeControl");
      this.volumeControl1.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.None);
      this.volumeControl1.BackColor = System.Drawing.SystemColors.Window;
      this.volumeControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      volumecontrolpointdata1.CanDelete = false;
      volumecontrolpointdata1.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.DownRightDirection;
      volumecontrolpointdata1.Time = 0F;
      volumecontrolpointdata1.Volume = 100F;
      volumecontrolpointdata2.CanDelete = true;
      volumecontrolpointdata2.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.UpRightDirection;
      volumecontrolpointdata2.Time = 14.33962F;
      volumecontrolpointdata2.Volume = 100F;
      volumecontrolpointdata3.CanDelete = true;
      volumecontrolpointdata3.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.UpRightDirection;
      volumecontrolpointdata3.Time = 28.49057F;
      volumecontrolpointdata3.Volume = 100F;
      volumecontrolpointdata4.CanDelete = true;
      volumecontrolpointdata4.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.UpRightDirection;
      volumecontrolpointdata4.Time = 42.83019F;
      volumecontrolpointdata4.Volume = 100F;
      volumecontrolpointdata5.CanDelete = true;
      volumecontrolpointdata5.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.UpRightDirection;
      volumecontrolpointdata5.Time = 57.16981F;
      volumecontrolpointdata5.Volume = 100F;
      volumecontrolpointdata6.CanDelete = true;
      volumecontrolpointdata6.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.UpRightDirection;
      volumecontrolpointdata6.Time = 71.50944F;
      volumecontrolpointdata6.Volume = 100F;
      volumecontrolpointdata7.CanDelete = true;
      volumecontrolpointdata7.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.UpRightDirection;
      volumecontrolpointdata7.Time = 85.66038F;
      volumecontrolpointdata7.Volume = 100F;
      volumecontrolpointdata8.CanDelete = false;
      volumecontrolpointdata8.Direction =
        Evdador.Forms.VolumeControl.VolumeControlPointDirection.DownRightDirection;
      volumecontrolpointdata8.Time = 100F;
      volumecontrolpointdata8.Volume = 100F;
      Evdador.Forms.VolumeControl.VolumeControlPointDataList volumecontrolpointdatalist1 =
        new Evdador.Forms.VolumeControl.VolumeControlPointDataList();
      volumecontrolpointdatalist1.Add(volumecontrolpointdata1);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata2);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata3);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata4);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata5);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata6);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata7);
      volumecontrolpointdatalist1.Add(volumecontrolpointdata8);
      this.volumeControl1.DisabledText = "";
      this.volumeControl1.Location = new System.Drawing.Point(0, 0);
      this.volumeControl1.Name = "volumeControl1";
      this.volumeControl1.Padding = new System.Windows.Forms.Padding(10, 10, 10, 1);
      this.volumeControl1.Size = new System.Drawing.Size(550, 71);
      this.volumeControl1.TabIndex = 1;
      // 
      // TrackSegment
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.volumeControl1);
      this.Controls.Add(this.waveformForm1);
      this.Name = "TrackSegment";
      this.Size = new System.Drawing.Size(551, 150);
      this.SizeChanged += new System.EventHandler(this.TrackSegment_SizeChanged);
      this.ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// The timeline is handed to the waveform only after InitializeComponent, and the colours set
    /// here replace the designer values, such as its selection colour.
    /// </summary>
    public TrackSegment(Timeline timeline)
    {
      this.InitializeComponent();

      this.WaveformControl.BackColor = SystemColors.Window;
      this.WaveformControl.CuePointColour = SystemColors.WindowText;
      this.WaveformControl.Name = "waveform";
      this.WaveformControl.SelectionColour = Color.FromArgb(150, Color.OrangeRed);
      this.WaveformControl.WaveformColour = Color.Green;

      // Only move and release are hooked, and the waveform learns of drags through
      // OutsideDragStarted and OutsideMouseUp.
      this.MouseMove += new MouseEventHandler(this.TrackSegment_MouseMove);
      this.MouseUp += new MouseEventHandler(this.TrackSegment_MouseUp);

      this.WaveformControl.SetTimeline(timeline);

      this.VolumeControl.TabStop = false;
    }

    /// <summary>
    /// Note that we don't get mouse presses on this control (those are captured by the control on top of
    /// it), so we need to simulate mouse capturing of the waveform control manually.
    /// </summary>
    private void TrackSegment_MouseMove(object sender, MouseEventArgs e)
    {
      // A bitwise test, so the drag is still seen when other buttons are held as well.
      bool isLeftButtonDown = ((e.Button & MouseButtons.Left) == MouseButtons.Left);

      if (isLeftButtonDown)
      {
        if (this.WaveformControl != null)
        {
          if (e.X > this.WaveformControl.Left || e.X <= this.WaveformControl.Left)
          {
            if (e.X < this.WaveformControl.Right || e.X >= this.WaveformControl.Right)
            {
              if (e.Y > this.WaveformControl.Top && e.Y < this.WaveformControl.Bottom)
              {
                this.m_insideWaveform = true;

                // Going through screen coordinates maps a point here into the waveform's client
                // space, and stays right after Arrange has moved the waveform by a scroll offset.
                // For example, with the waveform at Left 10 and Top 60, the point (110, 100)
                // becomes (100, 40).
                Point pt = this.PointToScreen(e.Location);

                // Now we convert from screen co-ordinates into base image co-ordinates
                Point ptcts = this.WaveformControl.PointToClient(pt);
                MouseEventArgs mea =
                  new MouseEventArgs(e.Button, e.Clicks, ptcts.X, ptcts.Y, e.Delta);

                // Tell the drawing area that a drag is starting, as the mouse left it.
                this.WaveformControl.OutsideDragStarted(mea);
                // Returning here leaves m_insideWaveform true, so the first move that lands
                // outside the waveform triggers one refresh.
                return;
              }
            }
          }
        }

        // The refresh runs only on the first outside move after an inside one, because the flag is
        // cleared straight after, so later outside moves do not refresh again.
        if (this.m_insideWaveform)
        {
          // This ensures that the cursor is updated if the mouse leaves the control while in drag
          // mode. Normal MouseMove() events ensure it is updated whilst in the control, and this
          // takes care of the areas outside of it.
          ApplicationController.Instance.RefreshUI();
        }
        this.m_insideWaveform = false;
      }
    }

    private void TrackSegment_MouseUp(object sender, MouseEventArgs e)
    {
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
      {
        if (this.WaveformControl != null)
        {
          if (e.X > this.WaveformControl.Left || e.X <= this.WaveformControl.Left)
          {
            if (e.X < this.WaveformControl.Right || e.X >= this.WaveformControl.Right)
            {
              if (e.Y > this.WaveformControl.Top && e.Y < this.WaveformControl.Bottom)
              {
                Point pt = this.PointToScreen(e.Location);

                // Now we convert from screen co-ordinates into base image co-ordinates
                Point ptcts = this.WaveformControl.PointToClient(pt);
                MouseEventArgs mea =
                  new MouseEventArgs(e.Button, e.Clicks, ptcts.X, ptcts.Y, e.Delta);

                // Tell the drawing area that the mouse button was released.
                this.WaveformControl.OutsideMouseUp(mea);

                ApplicationController.Instance.RefreshUI();
              }
            }
          }
        }
      }
    }

    public WaveformForm WaveformControl
    {
      get
      {
        return this.waveformForm1;
      }
      set
      {
        this.waveformForm1 = value;
      }
    }

    public VolumeControl VolumeControl
    {
      get
      {
        return this.volumeControl1;
      }
      set
      {
        this.volumeControl1 = value;
      }
    }

    private void TrackSegment_SizeChanged(object sender, EventArgs e)
    {
      // For a height of 150, the volume curve gets 50 and the waveform gets 150-50-10 = 90, placed
      // at y=60. For a height of 900, the curve is capped at 200. Max keeps the waveform height at
      // zero or above for very short controls.
      int volumeControlHeight = Math.Min(200, this.Height/3);
      int waveFormControlHeight = Math.Max(0, this.Height - volumeControlHeight - 10);

      // The waveform is inset by its horizontal padding, while the volume curve spans the full
      // width.
      this.waveformForm1.Size = new Size(this.Width - this.waveformForm1.Padding.Horizontal, waveFormControlHeight);
      this.waveformForm1.Location = new Point(this.waveformForm1.Padding.Left, volumeControlHeight + 10);

      this.volumeControl1.Size = new Size(this.Width, volumeControlHeight);
      this.volumeControl1.Location = new Point(0, 0);
    }

    public void Arrange(int start)
    {
      // A ZoomScale of 100 gives factor 1, and 50 gives factor 2. So with Width 551 and padding
      // 10+10, the waveform becomes 1102-20 = 1082 pixels wide.
      double factor = (double)100.0 / this.WaveformControl.ZoomScale;
      int width = (int) Math.Round(factor * this.Width) - this.WaveformControl.Padding.Horizontal;

      int volumeControlHeight = Math.Min(200, this.Height/3);
      int waveFormControlHeight = Math.Max(0, this.Height - volumeControlHeight - 10);

      // Negating the scroll offset moves both children left, so the visible part starts at start.
      // The volume curve gets the padding back, so it covers the same span as the padded waveform.
      int childLeft = -start;
      this.WaveformControl.Location = new Point(childLeft + this.WaveformControl.Padding.Left, volumeControlHeight + 10);
      this.WaveformControl.Size = new Size(width, waveFormControlHeight);

      this.VolumeControl.Location = new Point(childLeft, 0);
      this.VolumeControl.Size = new Size(width + this.WaveformControl.Padding.Horizontal, volumeControlHeight);

      this.Visible = true;
    }

    public void SetWaveformVolumeFromVolumeControlPoints()
    {
      if ((this.WaveformControl != null) && (this.VolumeControl != null))
      {
        // A null or empty point list leaves the waveform's volume times unchanged.
        if ((this.VolumeControl.ControlPointsData != null) && (this.VolumeControl.ControlPointsData.Count > 0))
        {
          // convert waveform coordinate layout to desired layout
          List<VolumeTime> desired = null;

          VolumeControl.VolumeControlPointDataList current = this.VolumeControl.ControlPointsData;
          if (current != null)
          {
            // Point times run from 0 to 100, as the designer defaults show, so each percent is a
            // hundredth of the duration. For example, with TotalDuration 1,000,000, a point at
            // 14.33962 maps to 143396.
            float valuePerPoint = this.WaveformControl.TotalDuration / 100f;

            desired = new List<VolumeTime>(current.Count);

            foreach (VolumeControl.VolumeControlPointData vcpd in current)
            {
              long time = (long)Math.Round(valuePerPoint * vcpd.Time);
              desired.Add(new VolumeTime(vcpd.Volume, time));
            }
          }

          this.WaveformControl.SetVolumeTimes(desired);
        }
      }
    }

    public void RefreshControl()
    {
      // The volume curve is shown only once the waveform has a positive duration to map its points
      // onto.
      this.VolumeControl.Visible  = (this.WaveformControl.TotalDuration > 0);
      this.WaveformControl.Visible = true;
    }

    #endregion Methods
  }
}
