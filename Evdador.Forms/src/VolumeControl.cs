/*
 * Implements a Windows Forms user control that edits a volume envelope as an ordered list of
 * draggable points joined into a filled graph. Each point is held as a pixel position in a
 * VolumeControlPoint inside a VolumeControlPointList, and the ControlPointsData property converts
 * the whole list to and from percentage-based VolumeControlPointData measured against the current
 * drawing rectangle. Mouse handlers select, insert and drag points while confining the cursor,
 * ProcessCmdKey moves the selection or deletes points, and OnSizeChanged rescales positions when
 * the area changes. Before each edit, TakeSnapshotForUndo pushes the percentage data onto an undo
 * stack, and Undo and Redo swap such snapshots with the live data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Evdador.Forms
{
  /// <summary>
  /// The control keeps the live points in pixel coordinates and the undo history in percentages.
  /// The mouse-editing fields record the drag target and the last mouse position between events, so
  /// OnMouseDown, OnMouseMove and OnMouseUp must run as one sequence for a drag to work.
  /// </summary>
  public class VolumeControl : UserControl, IUndoRedo
  {
    #region Definitions
    /// <summary>Describes the direction a VolumeControlPoint can move in.</summary>
    [Flags]
    public enum VolumeControlPointDirection
    {
      /// <summary>The point cannot move.</summary>
      None = 0,
      /// <summary>The point can move horizontally.</summary>
      Horizontal = 1,
      /// <summary>The point can move vertically.</summary>
      Vertical = 2,
      /// <summary>The point can move both horizontally and vertically.</summary>
      Both = 3,
      /// <summary>The name the track controls use for Vertical.</summary>
      VERTICAL = Vertical,
      /// <summary>The name designer code uses for an end point, which moves only vertically.</summary>
      DownRightDirection = Vertical,
      /// <summary>The name designer code uses for an inner point, which moves both ways.</summary>
      UpRightDirection = Both,
    }
    /// <summary>Represents the data for a control point on the volume control.</summary>
    public class VolumeControlPointData
    {
      /// <summary>
      /// After construction only the Time setter writes this field, so its range check covers every
      /// stored value.
      /// </summary>
      private float                  m_time;      // The specified point (percentage) in time.
      private float                  m_volume;    // The volume at the specified time.
      /// <summary>
      /// Copied to and from VolumeControlPoint.CanDelete by Load and Save. The control creates its
      /// two default end points with this set to false.
      /// </summary>
      private bool                   m_canDelete;
      /// <summary>
      /// Copied into VolumeControlPoint.Direction. SetCursorClip reads it to choose the axes along
      /// which the cursor may move during a drag.
      /// </summary>
      private VolumeControlPointDirection m_direction; // Determines which direction the point can move.

      /// <summary>The specified point (percentage) in time for the larger audio item.</summary>
      public float Time
      {
        get { return m_time; }
        set
        {
          // Both bounds are inclusive, so 0 and 100 are accepted. Save clamps pixel offsets into
          // the graph area before it computes a percentage, so the values it produces fall inside
          // this range.
          if (value < 0 || value > 100)
            throw new ArgumentOutOfRangeException("value", "The value must be in the range of 0.0 - 100.0!");
          m_time = value;
        }
      }
      /// <summary>The volume at the specified point (percentage) in time.</summary>
      public float Volume
      {
        get { return m_volume; }
        set
        {
          // By the mapping in Load and Save, 100 is the top edge of the graph area and 0 is the
          // bottom edge.
          if (value < 0 || value > 100)
            throw new ArgumentOutOfRangeException("value", "The value must be in the range of 0.0 - 100.0!");
          m_volume = value;
        }
      }
      /// <summary>Determines whether the user can delete this control point.</summary>
      public bool CanDelete
      {
        get { return m_canDelete; }
        set { m_canDelete = value; }
      }
      /// <summary>Determines which direction the point can move.</summary>
      public VolumeControlPointDirection Direction
      {
        get { return m_direction; }
        set { m_direction = value; }
      }

      /// <summary>
      /// Initializes a new instance of the VolumeControlPointData structure using 
      /// default values.
      /// </summary>
      public VolumeControlPointData() : this(0f, 0f)
      {
      }
      /// <summary>
      /// Initializes a new instance of the VolumeControlPointData structure using 
      /// the specified point (percentage) in time and the associated volume.
      /// </summary>
      /// <param name="time">The specified point (percentage) in time.</param>
      /// <param name="volume">The volume at the specified point (percentage) in time.</param>
      public VolumeControlPointData(float time, float volume)
        : this(time, volume, true, VolumeControlPointDirection.Both)
      {
      }
      /// <summary>
      /// Initializes a new instance of the VolumeControlPointData structure using 
      /// the specified point (percentage) in time and the associated volume as well
      /// as some additional flags.
      /// </summary>
      /// <param name="time">The specified point (percentage) in time.</param>
      /// <param name="volume">The volume at the specified point (percentage) in time.</param>
      /// <param name="canDelete">Determines whether the user can delete the control point.</param>
      /// <param name="direction">Determines which direction the point can move.</param>
      public VolumeControlPointData(float time, float volume, bool canDelete,
        VolumeControlPointDirection direction)
      {
        // The assignments go through the property setters, so an out-of-range time or volume
        // throws here as well. The parameterless constructor passes 0 and 0, which are in range.
        Time = time;
        Volume = volume;
        CanDelete = canDelete;
        Direction = direction;
      }

      /// <summary>Returns a descriptive string for this structure.</summary>
      /// <returns>Returns a descriptive string for this structure.</returns>
      public override string ToString()
      {
        // Doubled braces in the format string print literal braces. F2 gives two decimals, so a
        // Time of 12.5 prints as 12.50.
        return String.Format(
          "{{ Time={0:F2}, Volume={1:F2}, CanDelete={2}, Direction={3} }}",
          this.Time, this.Volume, this.CanDelete, this.Direction);
      }
    }
    /// <summary>Represents a list containing VolumeControlPointData instances.</summary>
    public class VolumeControlPointDataList : List<VolumeControlPointData>
    {
      /// <summary>
      /// Initializes a new instance of the VolumeControlPointDataList class is empty space.
      /// </summary>
      public VolumeControlPointDataList()
      {
      }
    }
    /// <summary>Represents a list containing VolumeControlPoint instances.</summary>
    protected class VolumeControlPointList : List<VolumeControlPoint>
    {
      /// <summary>Initializes a new instance of the VolumeControlPointList class that is 
      /// empty space.
      /// </summary>
      public VolumeControlPointList()
      {
      }
      /// <summary>Initializes a new instance of the VolumeControlPointList class that 
      /// contains elements from the specified collection and has sufficient capacity
      /// to accommodate the number of elements copied.
      /// </summary>
      /// <param name="collection">The collection to copy elements from.</param>
      public VolumeControlPointList(IEnumerable<VolumeControlPoint> collection)
        : base(collection)
      {
      }
      /// <summary>Initializes a new instance of the VolumeControlPointList that is empty 
      /// but has space reserved for the specified capacity.
      /// </summary>
      /// <param name="capacity">The maximum number of elements that the 
      /// VolumeControlPointList can contain before resizing is required.</param>
      public VolumeControlPointList(int capacity) : base(capacity)
      {
      }

      /// <summary>Sets the diameter for all VolumeControlPoints in this list.</summary>
      /// <param name="diameter">The new diameter to set.</param>
      public void SetControlPointsDiameter(int diameter)
      {
        // A point rebuilds its hit-test and drawing path only when Location or CanDelete is set,
        // so Location is assigned again to apply the new size to Contains and Paint.
        foreach (VolumeControlPoint controlPoint in this)
        {
          controlPoint.Diameter = diameter;
          controlPoint.Location = controlPoint.Location;
        }
      }
      /// <summary>Sets the border width for all VolumeControlPoints in this list.</summary>
      /// <param name="borderWidth">The new border width to set.</param>
      public void SetControlPointsBorderWidth(float borderWidth)
      {
        // Paint reads BorderWidth each time it draws, so the new width shows from the next repaint
        // onward.
        foreach (VolumeControlPoint controlPoint in this)
          controlPoint.BorderWidth = borderWidth;
      }
      /// <summary>Sets the control points background color for all VolumeControlPoints in this list.</summary>
      /// <param name="background">The new background color to set.</param>
      public void SetControlPointsBackgroundColor(Color background)
      {
        // The selected colours are separate properties and are left unchanged, so a selected point
        // keeps its own fill.
        foreach (VolumeControlPoint controlPoint in this)
          controlPoint.BackgroundColor = background;
      }
      /// <summary>Sets the border color for all VolumeControlPoints in this list.</summary>
      /// <param name="border">The new border color to set.</param>
      public void SetControlPointsBorderColor(Color border)
      {
        foreach (VolumeControlPoint controlPoint in this)
          controlPoint.BorderColor = border;
      }
      /// <summary>Determines whether this list contains any VolumeControlPoint that is currently selected.</summary>
      /// <returns>Returns true if this list contains any VolumeControlPoint that is currently selected.</returns>
      public bool HasSelected()
      {
        // Returns at the first selected point. An empty list returns false.
        foreach (VolumeControlPoint controlPoint in this)
          if (controlPoint.Selected)
            return true;
        return false;
      }
      /// <summary>Determines whether this list contains any VolumeControlPoint that is both deletable and selected.</summary>
      /// <returns>Returns true if this list contains any VolumeControlPoint that is both deletable and selected.</returns>
      public bool CanDeleteSelected()
      {
        // A selected point whose CanDelete is false does not count. Pressing Delete when only such
        // a point is selected therefore falls through to the base class's key handling.
        foreach (VolumeControlPoint controlPoint in this)
          if (controlPoint.Selected && controlPoint.CanDelete)
            return true;
        return false;
      }
      /// <summary>Removes deletable and selected VolumeControlPoints from this list.</summary>
      public void DeleteSelected()
      {
        // Matches are collected first and removed after the loop, because removing items from a
        // List<T> inside its own foreach throws InvalidOperationException.
        List<VolumeControlPoint> selectedList = new List<VolumeControlPoint>(1);
        int index = 0;
        // Ends up as the index of the last deletable selected point. The replacement selection is
        // searched outward from this index.
        int selectedIndex = -1;
        foreach (VolumeControlPoint controlPoint in this)
        {
          if (controlPoint.Selected && controlPoint.CanDelete)
          {
            selectedIndex = index;
            selectedList.Add(controlPoint);
          }
          index++;
        }
        VolumeControlPoint toSelect = null;
        // Four searches run in order: the next unselected deletable point after the index, the
        // previous one, then the next and the previous unselected non-deletable point. Example:
        // for A(fixed) B C D(fixed) with C selected, the forward search from index 2 rejects D,
        // and the backward search finds B. B is selected after C is removed. The searches run
        // before removal and accept only unselected points, so a point about to be removed is
        // never chosen.
        if (selectedIndex != -1)
        {
          toSelect = FindControlPoint(selectedIndex, true, false, true);
          if (toSelect == null)
          {
            toSelect = FindControlPoint(selectedIndex, false, false, true);
            if (toSelect == null)
            {
              toSelect = FindControlPoint(selectedIndex, true, false, false);
              if (toSelect == null)
              {
                toSelect = FindControlPoint(selectedIndex, false, false, false);
              }
            }
          }
        }
        // List.Remove compares with Equals. VolumeControlPoint does not override it, so this is a
        // reference comparison and removes exactly the collected objects.
        foreach (VolumeControlPoint controlPoint in selectedList)
          this.Remove(controlPoint);
        // When no candidate qualified, toSelect stays null and no point is left selected.
        if (toSelect != null)
          toSelect.Selected = true;
      }
      /// <summary>Deselects all VolumeControlPoints in this list.</summary>
      public void Deselect()
      {
        foreach (VolumeControlPoint controlPoint in this)
          controlPoint.Selected = false;
      }

      // Finds the first control point after the start of the list matching the specified flags.
      private VolumeControlPoint FindControlPoint(bool selected, bool canDelete)
      {
        // The three-argument overload steps once before its first test, so a forward search from 0
        // begins at index 1.
        return FindControlPoint(0, true, selected, canDelete);
      }
      // Finds the first control point matching the specified flags in the specified direction.
      private VolumeControlPoint FindControlPoint(bool forward, bool selected, bool canDelete)
      {
        // A backward search starting at Count - 1 likewise steps to Count - 2 before its first
        // test.
        int fromIndex = 0;
        if (!forward)
          fromIndex = this.Count - 1;
        return FindControlPoint(fromIndex, forward, selected, canDelete);
      }
      // Finds the first control point matching the specified flags starting after the specified index.
      private VolumeControlPoint FindControlPoint(int fromIndex, bool forward, bool selected, bool canDelete)
      {
        VolumeControlPoint result = null;
        VolumeControlPoint item = null;
        // fromIndex is exclusive. The index moves one step before the first test, so the search
        // starts at a neighbour of fromIndex.
        int index = fromIndex;
        if (forward)
          index++;
        else
          index--;
        // end is one step past the last valid index in the search direction: Count going forward,
        // -1 going backward.
        int end = (forward ? this.Count : -1);
        while (index != end)
        {
          item = this[index];
          // Both flags must match exactly. For example, selected false with canDelete true accepts
          // only unselected deletable points.
          if (item.Selected == selected && item.CanDelete == canDelete)
          {
            result = item;
            break;
          }
          if (forward)
            index++;
          else
            index--;
        }
        return result;
      }
      /// <summary>Loads the specified list of VolumeControlPointData into this list.</summary>
      /// <param name="dataList">The list of VolumeControlPointData into this list.</param>
      /// <param name="volumeGraphArea">The area in which the volume graph is drawn.</param>
      public void Load(VolumeControlPointDataList dataList, Rectangle volumeGraphArea)
      {
        // Lists with fewer than two items are rejected before Clear runs, so a rejected load
        // leaves the current points in place.
        if (dataList.Count < 2)
          throw new ArgumentException(
            "The number of items in the dataList must be greater than two!", "dataList");
        int graphAreaLeft = volumeGraphArea.Left;
        int graphAreaTop = volumeGraphArea.Top;
        int graphAreaWidth = volumeGraphArea.Width;
        int graphAreaHeight = volumeGraphArea.Height;
        int index = 0;
        int length = dataList.Count;
        this.Clear();
        foreach (VolumeControlPointData item in dataList)
        {
          VolumeControlPoint controlPoint = new VolumeControlPoint();
          Point location = new Point();
          // Maps Time to a share of the width. With left 10, width 500 and Time 25, X = 10 +
          // round(125) = 135. Math.Round on a double rounds exact halves to the even neighbour.
          location.X = (int)(graphAreaLeft + Math.Round(graphAreaWidth * (item.Time / 100f)));
          // Y is inverted because screen Y grows downward. With top 5, height 140 and Volume 75, Y
          // = 5 + round(140 * 0.25) = 40.
          location.Y = (int)(graphAreaTop + Math.Round(graphAreaHeight * ((100 - item.Volume) / 100f)));
          controlPoint.Location = location;
          // The first and last points are pinned to the left and right edges whatever their stored
          // Time, so the loaded graph always spans the full width.
          if (index == 0 || index == length - 1)
          {
            if (index == 0)
            {
              controlPoint.Location = new Point(graphAreaLeft, controlPoint.Location.Y);
            }
            else if (index == length - 1)
            {
              // left + width is the same value as Rectangle.Right, which
              // AdjustControlPointsSpacing uses for the same pin.
              controlPoint.Location = new Point(graphAreaLeft + graphAreaWidth, controlPoint.Location.Y);
            }
          }
          // Selection is not carried in the data, so every loaded point starts unselected.
          controlPoint.CanDelete = item.CanDelete;
          controlPoint.Direction = item.Direction;
          this.Add(controlPoint);
          index++;
        }
      }
      /// <summary>Creates a VolumeControlPointDataList and initializes it with data from this list with respect to the specified area.</summary>
      /// <param name="volumeGraphArea">The area in which the volume graph is drawn.</param>
      /// <returns>Returns a new VolumeControlPointDataList instance.</returns>
      public VolumeControlPointDataList Save(Rectangle volumeGraphArea)
      {
        VolumeControlPointDataList dataList = new VolumeControlPointDataList();
        int graphAreaLeft = volumeGraphArea.Left;
        int graphAreaTop = volumeGraphArea.Top;
        int graphAreaWidth = volumeGraphArea.Width;
        int graphAreaHeight = volumeGraphArea.Height;
        foreach (VolumeControlPoint controlPoint in this)
        {
          VolumeControlPointData data = new VolumeControlPointData();
          // Offsets are taken relative to the graph area and clamped, so a point lying outside the
          // area saves as 0 or 100.
          int x = controlPoint.Location.X - graphAreaLeft;
          int y = controlPoint.Location.Y - graphAreaTop;
          if (x > graphAreaWidth)
            x = graphAreaWidth;
          else if (x < 0)
            x = 0;
          if (y > graphAreaHeight)
            y = graphAreaHeight;
          else if (y < 0)
            y = 0;
          float time = 0f;
          // A zero width leaves Time at 0 instead of dividing by zero. Example: width 500 and x
          // 125 give Time 25. Pixels are integers, so a load then save can shift a value by up to
          // half a pixel's share of the range.
          if (graphAreaWidth > 0)
            time = ((float)x / graphAreaWidth) * 100f;
          float volume = 0f;
          if (graphAreaHeight > 0)
            volume = (1f - ((float)y / graphAreaHeight)) * 100f;
          data.Time = time;
          data.Volume = volume;
          data.CanDelete = controlPoint.CanDelete;
          data.Direction = controlPoint.Direction;
          dataList.Add(data);
        }
        return dataList;
      }
      /// <summary>Paints every VolumeControlPoint contained within this list.</summary>
      /// <param name="graphics">The graphics object used for drawing.</param>
      /// <param name="enabled">Determines whether the control is currently enabled.</param>
      public void PaintControlPoints(Graphics graphics, bool enabled)
      {
        // Paints in passes so overlapping shapes stack in a fixed order: non-deletable points
        // first, deletable points over them, and a selected point held back and drawn last, on top
        // of all the others.
        VolumeControlPoint selected = null;
        foreach (VolumeControlPoint controlPoint in this)
        {
          if (!controlPoint.CanDelete)
          {
            if (controlPoint.Selected)
              selected = controlPoint;
            else
              controlPoint.Paint(graphics, enabled);
          }
        }
        foreach (VolumeControlPoint controlPoint in this)
        {
          if (controlPoint.CanDelete)
          {
            if (controlPoint.Selected)
              selected = controlPoint;
            else
              controlPoint.Paint(graphics, enabled);
          }
        }
        if (selected != null)
          selected.Paint(graphics, enabled);
      }
      /// <summary>Moves the selection to the previous control point in the control.</summary>
      public void SelectPrevious()
      {
        // selectedIndex is set to index - 1 before each test, so at the first selected point it
        // holds that point's index minus one. Example: with index 3 selected, index 2 becomes
        // selected. Selecting backward from index 0 gives -1, which is clamped to 0 so the
        // selection stays on the first point. ProcessCmdKey calls this only when HasSelected is
        // true.
        int index = 0;
        int selectedIndex = -1;
        foreach (VolumeControlPoint controlPoint in this)
        {
          selectedIndex = index - 1;
          if (controlPoint.Selected)
            break;
          else
            index++;
        }
        if (selectedIndex < 0)
          selectedIndex = 0;
        VolumeControlPoint toSelect = this[selectedIndex];
        Deselect();
        toSelect.Selected = true;
      }
      /// <summary>Moves the selection to the next control point in the control.</summary>
      public void SelectNext()
      {
        // The loop does not stop early, so the last selected point decides the result. Example:
        // with 8 points and index 7 selected, 8 is clamped back to 7. With nothing selected, index
        // 0 would be chosen.
        int index = 0;
        int length = this.Count;
        int selectedIndex = 0;
        foreach (VolumeControlPoint controlPoint in this)
        {
          if (controlPoint.Selected)
            selectedIndex = index + 1;
          index++;
        }
        if (selectedIndex > length - 1)
          selectedIndex = length - 1;
        VolumeControlPoint toSelect = this[selectedIndex];
        Deselect();
        toSelect.Selected = true;
      }
    }
    /// <summary>Used to perform an undo and redo edit operation.</summary>
    protected class VolumeControlPointsUndoRedo : IUndoRecord
    {
      /// <summary>
      /// The snapshot is stored as percentages, so it can still be applied after the control has
      /// been resized between taking and restoring it.
      /// </summary>
      private VolumeControlPointDataList m_ControlPointsData;

      public VolumeControlPointDataList VolumeControlPoints
      {
        get { return m_ControlPointsData; }
        set { m_ControlPointsData = value; }
      }

      public IUndoRecord Perform(IUndoRedo control)
      {
        // The cast throws InvalidCastException if the record is applied to any IUndoRedo other
        // than a VolumeControl.
        VolumeControl volumeControl = (VolumeControl)control;
        // A null or empty snapshot changes nothing and returns null.
        if (m_ControlPointsData != null && m_ControlPointsData.Count > 0)
        {
          // The control's current state is captured before it is overwritten, so the returned
          // record reverses this one. Undo pushes it onto the redo stack, and Redo pushes it onto
          // the undo stack.
          VolumeControlPointsUndoRedo undoRecord = new VolumeControlPointsUndoRedo();
          undoRecord.VolumeControlPoints = volumeControl.ControlPointsData;
          // The setter reloads through VolumeControlPointList.Load against the current drawing
          // rectangle, repaints and clears the drag and last-selected state.
          volumeControl.ControlPointsData = VolumeControlPoints;
          return undoRecord;
        }
        return null;
      }
      #region IUndoRecord Members

      /// <summary>
      /// The explicit interface member forwards to the public Perform, so both entry points behave
      /// the same.
      /// </summary>
      IUndoRecord IUndoRecord.Perform(IUndoRedo control)
      {
        return Perform(control);
      }
      #endregion
    }
    /// <summary>Controls movement of a control point in the VolumeControl.</summary>
    protected class VolumeControlPoint
    {
      /// <summary>
      /// New points start with these appearance values. The control's SetControlPoints… calls
      /// update only points already in the list when a property changes.
      /// </summary>
      private int m_diameter = 18;
      private float m_borderWidth = 2.5f;
      private Color m_backgroundColor = Color.FromArgb(0x99, 0xcc, 0xff);
      private Color m_borderColor = Color.FromArgb(0x33, 0x66, 0xff);
      private Color m_selectedBackgroundColor = Color.FromArgb(0xff, 0x66, 0x00);
      private Color m_selectedBorderColor = Color.FromArgb(0x33, 0x66, 0xff);
      /// <summary>
      /// Centre of the point in control client coordinates, the same space as mouse locations and
      /// DrawingRectangle.
      /// </summary>
      private Point m_location;
      /// <summary>
      /// Cached shape used for both hit testing and painting. It is rebuilt whenever Location or
      /// CanDelete is assigned.
      /// </summary>
      private GraphicsPath m_path;
      private bool m_selected;
      private bool m_canDelete = true;
      private VolumeControlPointDirection m_direction = VolumeControlPointDirection.Both;

      public Point Location
      {
        get
        {
          return m_location;
        }
        set
        {
          m_location = value;
          // Rebuilding here keeps Contains and Paint in step with the new position. Every Move and
          // MoveTo variant ends in this setter.
          CreatePath();
        }
      }
      public int Diameter
      {
        get { return m_diameter; }
        // Setting the diameter alone does not rebuild Path. The new size applies after the next
        // Location or CanDelete assignment.
        set { m_diameter = value; }
      }
      public float BorderWidth
      {
        get { return m_borderWidth; }
        set { m_borderWidth = value; }
      }
      public Color BackgroundColor
      {
        get { return m_backgroundColor; }
        set { m_backgroundColor = value; }
      }
      public Color BorderColor
      {
        get { return m_borderColor; }
        set { m_borderColor = value; }
      }

      protected GraphicsPath Path
      {
        get
        {
          // The constructor already builds a path through the CanDelete setter, so this fallback
          // only runs if Path has been set to null.
          if (m_path == null)
            m_path = new GraphicsPath();
          return m_path;
        }
        set { m_path = value; }
      }
      public bool Selected
      {
        get { return m_selected; }
        set { m_selected = value; }
      }

      public Color SelectedBackgroundColor
      {
        get { return m_selectedBackgroundColor; }
        set { m_selectedBackgroundColor = value; }
      }
      public Color SelectedBorderColor
      {
        get { return m_selectedBorderColor; }
        set { m_selectedBorderColor = value; }
      }
      /// <summary>
      /// Determines whether this point can be deleted.
      /// </summary>
      public bool CanDelete
      {
        get { return m_canDelete; }
        set 
        {
          m_canDelete = value;
          // The shape depends on deletability, with circles for deletable points and squares for
          // fixed ones, so the path is rebuilt whenever this changes.
          CreatePath();
        }
      }
      public VolumeControlPointDirection Direction
      {
        get { return m_direction; }
        set { m_direction = value; }
      }

      /// <summary>Initializes a new instance of this class.</summary>
      public VolumeControlPoint() : this(true)
      {
      }
      /// <summary>Initializes a new instance of this class.</summary>
      /// <param name="canDelete">Determines whether this control point can be deleted.</param>
      public VolumeControlPoint(bool canDelete)
      {
        // Assigning through the property builds the initial path, centred on the default Location
        // of (0,0).
        CanDelete = canDelete;
      }

      public bool Contains(int x, int y)
      {
        return Contains(new Point(x, y));
      }
      public bool Contains(Point point)
      {
        // GraphicsPath.IsVisible tests the filled interior, so a click anywhere inside the circle
        // or square counts, not only one on its outline.
        return Path.IsVisible(point);
      }
      
      private void CreatePath()
      {
        int diameter = this.Diameter;
        // Integer halving: a diameter of 18 gives a box starting 9 pixels left of and above the
        // centre and spanning 18 pixels. A diameter of 17 gives an offset of 8, so the shape sits
        // slightly right of and below the centre.
        int halfDiameter = diameter / 2;
        // Each rebuild starts from an empty path, so shapes from earlier positions never
        // accumulate.
        this.Path = new GraphicsPath();
        if (this.CanDelete)
        {
          Path.AddEllipse(Location.X - halfDiameter, Location.Y - halfDiameter,
            diameter, diameter);
        }
        else
        {
          Rectangle rect = new Rectangle(
            Location.X - halfDiameter, Location.Y - halfDiameter, diameter, diameter);
          Path.AddRectangle(rect);
        }
      }
      public void Move(int x, int y)
      {
        Move(new Point(x, y));
      }
      /// <summary>
      /// The offset is relative to the current Location, so Move(5, -3) from (100, 40) lands at
      /// (105, 37). Nothing is clamped here. During a drag the cursor clip bounds the movement, and
      /// Save clamps the values it writes.
      /// </summary>
      public void Move(Point offset)
      {
        MoveTo(Location.X + offset.X, Location.Y + offset.Y);
      }
      /// <summary>
      /// Horizontal-only shorthand. The vertical position is unchanged.
      /// </summary>
      public void MoveX(int x)
      {
        Move(x, 0);
      }
      public void MoveY(int y)
      {
        Move(0, y);
      }
      public void MoveTo(int x, int y)
      {
        MoveTo(new Point(x, y));
      }
      public void MoveTo(Point location)
      {
        Location = location;
      }
      public void MoveToX(int x)
      {
        // Keeps the current Y. MoveSelectedControlPoint uses this to line pushed neighbours up
        // with the dragged point.
        MoveTo(x, Location.Y);
      }
      public void MoveToY(int y)
      {
        MoveTo(Location.X, y);
      }
      /// <summary>
      /// Four cases. When enabled, the plain or the selected colour is returned. When disabled, the
      /// selected colour keeps half its saturation, while the unselected colour drops to zero
      /// saturation. A selected point therefore stays distinguishable while disabled.
      /// </summary>
      private Color GetCurrentBackgroundColor(bool enabled)
      {
        if (enabled)
        {
          if (Selected)
            return SelectedBackgroundColor;
          else
            return BackgroundColor;
        }
        else
        {
          if (Selected)
          {
            Evdador.Drawing.Hsl SelectedBackgroundHsl =
              Evdador.Drawing.Hsl.FromColor(SelectedBackgroundColor);
            // The cast rounds through Math.Round, which rounds exact halves to the even neighbour.
            // An odd saturation such as 75 gives 37.5, which becomes 38.
            SelectedBackgroundHsl.Saturation =
              (int)Math.Round(SelectedBackgroundHsl.Saturation * 0.5f);
            return SelectedBackgroundHsl.ToColor();
          }
          else
          {
            Evdador.Drawing.Hsl BackgroundHsl =
              Evdador.Drawing.Hsl.FromColor(BackgroundColor);
            BackgroundHsl.Saturation = 0;
            return BackgroundHsl.ToColor();
          }
        }
      }
      /// <summary>
      /// Uses the same enabled and selected rules as the background colour, applied to the border
      /// colours.
      /// </summary>
      private Color GetCurrentBorderColor(bool enabled)
      {
        if (enabled)
        {
          if (Selected)
            return SelectedBorderColor;
          else
            return BorderColor;
        }
        else
        {
          if (Selected)
          {
            Evdador.Drawing.Hsl SelectedBorderHsl =
              Evdador.Drawing.Hsl.FromColor(SelectedBorderColor);
            SelectedBorderHsl.Saturation =
              (int)Math.Round(SelectedBorderHsl.Saturation * 0.5f);
            return SelectedBorderHsl.ToColor();
          }
          else
          {
            Evdador.Drawing.Hsl BorderHsl =
              Evdador.Drawing.Hsl.FromColor(BorderColor);
            BorderHsl.Saturation = 0;
            return BorderHsl.ToColor();
          }
        }
      }
      /// <summary>
      /// Fills first and then strokes, so the border is drawn over the fill. Anti-aliasing is
      /// switched on only for the outline, and the previous mode is restored so the caller's
      /// Graphics state is unchanged. The brush and pen are created and disposed on every call.
      /// </summary>
      public void Paint(Graphics graphics, bool enabled)
      {
        Color currentBackgroundColor = GetCurrentBackgroundColor(enabled);
        Color currentBorderColor = GetCurrentBorderColor(enabled);
        using (
          System.Drawing.SolidBrush brush =
            new System.Drawing.SolidBrush(currentBackgroundColor)
        )
        {
          graphics.FillPath(brush, this.Path);
        }
        using (
          System.Drawing.Pen pen =
            new System.Drawing.Pen(currentBorderColor, BorderWidth)
        )
        {
          SmoothingMode mode = graphics.SmoothingMode;
          graphics.SmoothingMode = SmoothingMode.AntiAlias;
          graphics.DrawPath(pen, Path);
          graphics.SmoothingMode = mode;
        }
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// No points are created here. OnLoad creates the default set, so ControlPoints is an empty
    /// list until the control is loaded.
    /// </summary>
    public VolumeControl()
    {
      this.InitializeComponent();
    }
    #endregion

    #region Component Designer
    private System.ComponentModel.IContainer components;

    /// <summary>Releases the resources used by the control.</summary>
    /// <param name="disposing">true to release both managed and unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      // components is disposed only on an explicit Dispose, not from a finalizer pass where
      // disposing is false.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// AutoScaleMode.None keeps the control's pixel size from being rescaled by font or DPI
    /// settings.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.White;
      this.Name = "VolumeControl";
      this.Size = new System.Drawing.Size(550, 150);
      this.ResumeLayout(false);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Restores the control points on the VolumeControl to their default values.
    /// </summary>
    public void ResetToDefaultPoints()
    {
      // Does nothing when UseDefaultControlPoints is false. Otherwise it replaces every point and
      // takes no undo snapshot.
      this.CreateDefaultControlPoints();
    }
    /// <summary>
    /// Indicates if there is a selected control point on the VolumeControl.
    /// </summary>
    /// <returns>Returns true if a control point is selected or false otherwise.</returns>
    public bool HasSelectedControlPoint()
    {
      // Delegates to the list, which returns false when it is empty.
      return this.ControlPoints != null && this.ControlPoints.HasSelected();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Adjusts the control points to ensure they are the correct distance 
    /// apart if any changes have occured (Size/Width/Height etc).
    /// </summary>
    private void AdjustControlPointsSpacing()
    {
      // Runs only after a previous rectangle has been recorded. OnSizeChanged records one after
      // every call, so the first size change only stores the rectangle and moves nothing.
      if (m_previousDrawingRectangle != Rectangle.Empty)
      {
        // Ratios default to 1 so that a zero previous width or height leaves that axis unscaled
        // instead of dividing by zero.
        float widthRatio = 1f;
        float heightRatio = 1f;
        if (m_previousDrawingRectangle.Width != 0)
          widthRatio = (float)DrawingRectangle.Width / (float)m_previousDrawingRectangle.Width;
        if (m_previousDrawingRectangle.Height != 0)
          heightRatio = (float)DrawingRectangle.Height / (float)m_previousDrawingRectangle.Height;
        int baseX = m_previousDrawingRectangle.Left;
        int baseY = m_previousDrawingRectangle.Top;
        int newX = 0;
        int newY = 0;
        int index = 0;
        int count = this.ControlPoints.Count;
        foreach (VolumeControlPoint controlPoint in this.ControlPoints)
        {
          // The first and last points are pinned to the left and right edges instead of being
          // scaled, which matches the pinning in Load.
          if (index == 0)
            newX = DrawingRectangle.Left;
          else if (index == count - 1)
            newX = DrawingRectangle.Right;
          else
            newX = (int)Math.Round((controlPoint.Location.X - baseX) * widthRatio)
              + DrawingRectangle.Left;
          // Y is scaled from the old top edge. A volume percentage is kept apart from pixel
          // rounding, for example 35 of 140 pixels becoming 70 of 280.
          newY = (int)Math.Round((controlPoint.Location.Y - baseY) * heightRatio)
            + DrawingRectangle.Top;
          // The clamp keeps rounding from pushing a point just outside the new area. Right and
          // Bottom are both allowed values.
          if (newX < DrawingRectangle.Left)
            newX = DrawingRectangle.Left;
          if (newX > DrawingRectangle.Right)
            newX = DrawingRectangle.Right;
          if (newY < DrawingRectangle.Top)
            newY = DrawingRectangle.Top;
          if (newY > DrawingRectangle.Bottom)
            newY = DrawingRectangle.Bottom;
          // MoveTo goes through the Location setter, so each point's hit path follows the new
          // position.
          controlPoint.MoveTo(newX, newY);
          index++;
        }
      }
    }
    /// <summary>Calculates the rectangle that VolumeControl will get to render the control graph.</summary>
    private void CalculateDrawingRectangle()
    {
      // The graph area is the client area inset by Padding. Width and height stop at 0, so a
      // control smaller than its padding yields an empty area instead of a negative size. Example:
      // a 550x150 client with padding 10 on every side gives (10, 10, 530, 130).
      m_drawingRectangle.X = this.Padding.Left;
      m_drawingRectangle.Width = Math.Max(this.ClientRectangle.Width - this.Padding.Horizontal, 0);
      m_drawingRectangle.Y = this.Padding.Top;
      m_drawingRectangle.Height = Math.Max(this.ClientRectangle.Height - this.Padding.Vertical, 0);
    }
    /// <summary>Calculates the correct location of the base control points.</summary>
    private void CalculateControlPointsLocation()
    {
      // Spaces the points evenly along the top edge, which is volume 100. With width 530 and 8
      // points, the distance is 530 / 7 ≈ 75.71, so index 3 lands at left + round(227.14) = left +
      // 227. The DefaultControlPointCount setter keeps count at 2 or more, so count - 1 is never
      // zero.
      int count = DefaultControlPointCount;
      int width = DrawingRectangle.Width;
      int baseX = DrawingRectangle.Left;
      int x = 0;
      int baseY = DrawingRectangle.Top;
      float distance = (float)width / (count - 1);
      int index = 0;
      foreach (VolumeControlPoint controlPoint in this.ControlPoints)
      {
        x = baseX + (int)Math.Round(index * distance);
        controlPoint.Location = new Point(x, baseY);
        index++;
      }
    }
    /// <summary>Creates the specified number of base control points.</summary>
    private void CreateDefaultControlPoints()
    {
      // A fresh list replaces the previous one, so every old point object is dropped.
      if (UseDefaultControlPoints)
      {
        int count = DefaultControlPointCount;
        m_controlPoints = new VolumeControlPointList(count);
        this.ControlPoints.Clear();
        for (int index = 0; index < count; index++)
        {
          VolumeControlPoint controlPoint = new VolumeControlPoint();
          if (index == 0 || index == count - 1)
          {
            // End points cannot be deleted and may move only vertically, so they stay at time 0
            // and 100. SetCursorClip enforces the single axis during a drag.
            controlPoint.CanDelete = false;
            controlPoint.Direction = VolumeControlPointDirection.Vertical;
          }
          this.ControlPoints.Add(controlPoint);
        }
        this.ControlPoints.SetControlPointsDiameter(ControlPointDiameter);
        this.ControlPoints.SetControlPointsBorderWidth(ControlPointBorderWidth);
        this.ControlPoints.SetControlPointsBackgroundColor(ControlPointBackgroundColor);
        this.ControlPoints.SetControlPointsBorderColor(ControlPointBorderColor);
        // Positions are computed after all points exist, because CalculateControlPointsLocation
        // walks the list in order.
        CalculateControlPointsLocation();
      }
    }
    /// <summary>Creates the line to be rendered.</summary>
    /// <returns>Returns the created line.</returns>
    private GraphicsPath CreateVolumeGraph()
    {
      // Builds a closed outline: the polyline through the points, then to the bottom-right corner,
      // along the bottom to the bottom-left corner, and back up to the first point. Filling it
      // shades the area under the envelope.
      GraphicsPath path = new GraphicsPath();
      VolumeControlPoint thisPoint = null;
      VolumeControlPoint lastPoint = null;
      int count = this.ControlPoints.Count;
      if (count < 2)
        return path;
      for (int index = 1; index < count; index++)
      {
        lastPoint = this.ControlPoints[index - 1];
        thisPoint = this.ControlPoints[index];
        path.AddLine(lastPoint.Location, thisPoint.Location);
      }
      Point endPoint = new Point(DrawingRectangle.Right, DrawingRectangle.Bottom);
      Point finalPoint = new Point(DrawingRectangle.Left, DrawingRectangle.Bottom);
      // After the loop, thisPoint holds the last point. The loop assigns it only when there are
      // two or more points.
      path.AddLine(thisPoint.Location, endPoint);
      path.AddLine(endPoint, finalPoint);
      path.AddLine(finalPoint, this.ControlPoints[0].Location);
      return path;
    }
    /// <summary>Creates one path for each line between neighbouring control points.</summary>
    /// <returns>Returns the created paths.</returns>
    private GraphicsPath[] GetControlPointLines()
    {
      // Makes one open path per segment, where entry i joins points i and i + 1.
      // PointOverControlLines uses that index to choose the insertion position. The caller owns
      // the returned paths.
      GraphicsPath[] linePaths = new GraphicsPath[Math.Max(ControlPoints.Count - 1, 0)];
      VolumeControlPoint thisPoint = null;
      VolumeControlPoint lastPoint = null;
      int count = this.ControlPoints.Count;
      for (int index = 0; index < count - 1; index++)
      {
        linePaths[index] = new GraphicsPath();
        lastPoint = this.ControlPoints[index];
        thisPoint = this.ControlPoints[index + 1];
        linePaths[index].AddLine(lastPoint.Location, thisPoint.Location);
      }
      return linePaths;
    }
    /// <summary>Loads a list of VolumeControlPointData objects into the VolumeControl.</summary>
    /// <param name="dataList">The list of data to load into the control.</param>
    /// <param name="volumeGraphArea">The area in which the volume graph is drawn.</param>
    private void LoadControlPoints(VolumeControlPointDataList dataList, Rectangle volumeGraphArea)
    {
      // The drag and last-selected references are cleared because Load replaced every point
      // object, so the old references would name objects no longer in the list.
      this.ControlPoints.Load(dataList, volumeGraphArea);
      this.Invalidate();
      this.m_lastSelectedControlPoint = null;
      this.m_draggingControlPoint = null;
      this.m_draggingLocation = new Point();
    }
    /// <summary>Saves the VolumeControlPoints into a list of VolumeControlPointData objects using the specified Rectangle.</summary>
    /// <param name="volumeGraphArea">The area in which the volume graph is drawn.</param>
    /// <returns>Returns a new VolumeControlPointDataList containing the data save from the control.</returns>
    private VolumeControlPointDataList SaveControlPoints(Rectangle volumeGraphArea)
    {
      // Produces a new list each time, clamped to the given area.
      return this.ControlPoints.Save(volumeGraphArea);
    }
    /// <summary>Deselects a selected control point.</summary>
    private void DeselectControlPoint()
    {
      // Setting Cursor.Clip to Rectangle.Empty releases the confinement set by SetCursorClip.
      // Selection flags are left as they are.
      Cursor.Clip = Rectangle.Empty;
    }
    /// <summary>Adds a new base control point at the specified co-ordinate.</summary>
    /// <param name="location">The point to add the new control point at.</param>
    private void AddNewControlPoint(Point location)
    {
      // The hit test traces each segment with a 14-pixel pen, so a click within about 7 pixels of
      // a segment counts. The new point is inserted at index + 1, between that segment's two
      // endpoints.
      int index;
      PointOverControlLines(location, out index);
      if (index != -1)
      {
        // The snapshot is taken before the insert, so undo restores the list without the new
        // point. OnMouseDown has already set m_DragUndoDone, so the drag that follows adds no
        // second snapshot.
        this.TakeSnapshotForUndo();
        VolumeControlPoint controlPoint = new VolumeControlPoint();
        controlPoint.Location = location;
        // The new point is selected and becomes the drag target at once, so moving the mouse with
        // the button still held positions it. The failed hit search in
        // SelectControlPointAtLocation has already cleared every other selection.
        SelectControlPoint(controlPoint);
        m_draggingControlPoint = controlPoint;
        m_draggingLocation = location;
        ControlPoints.Insert(index + 1, controlPoint);
        // The location equals the new point's centre, so both offsets are zero and the clip is the
        // drawing rectangle itself, because new points can move in both directions.
        SetCursorClip(controlPoint, location);
        // The event waits for the mouse-up, so the insert and its drag reach listeners as one
        // change, as they are one undo snapshot here.
        m_pointAdded = true;
      }
    }
    /// <summary>Selects a control point.</summary>
    /// <param name="controlPoint">The control point to select.</param>
    private void SelectControlPoint(VolumeControlPoint controlPoint)
    {
      // Other points are not deselected here. Callers clear them first when only one point should
      // stay selected.
      controlPoint.Selected = true;
      this.m_lastSelectedControlPoint = controlPoint;
    }
    /// <summary>Specifies the area the cursor can move in when dragging a control point.</summary>
    /// <param name="controlPoint">The selected control point.</param>
    /// <param name="location">The point to move the control point to.</param>
    private void SetCursorClip(VolumeControlPoint controlPoint, Point location)
    {
      // Confines the mouse in screen coordinates so the dragged point's centre cannot leave the
      // graph area along its allowed axes. The gap between the mouse and the point's centre shifts
      // the rectangle. Example: grabbing a point 3 pixels right of its centre shifts the
      // horizontal range right by 3 pixels, so the centre still stops exactly at each edge.
      Rectangle rect = Rectangle.Empty;
      switch (controlPoint.Direction)
      {
        case VolumeControlPointDirection.None :
          // A 1x1 rectangle at the current cursor position pins the mouse, so a point that cannot
          // move stays still.
          rect = new Rectangle(Cursor.Position.X, Cursor.Position.Y, 1, 1);
          break;
        case VolumeControlPointDirection.Horizontal :
          int offsetX = location.X - controlPoint.Location.X;
          Point screenLeft = this.PointToScreen(new Point(DrawingRectangle.Left + offsetX, 0));
          // The height of 1 locks the cursor to its current row. The extra pixel of width lets the
          // cursor reach DrawingRectangle.Right, because a clip rectangle excludes its own right
          // edge.
          rect = new Rectangle(screenLeft.X, Cursor.Position.Y, DrawingRectangle.Width + 1, 1);
          break;
        case VolumeControlPointDirection.Vertical :
          int offsetY = location.Y - controlPoint.Location.Y;
          // The width of 1 locks the cursor to its current column. The extra pixel of height lets
          // the cursor reach the bottom edge.
          Point screenTop = this.PointToScreen(new Point(0, DrawingRectangle.Top + offsetY));
          rect = new Rectangle(Cursor.Position.X, screenTop.Y, 1, DrawingRectangle.Height + 1);
          break;
        case VolumeControlPointDirection.Both :
          int offsetXBoth = location.X - controlPoint.Location.X;
          int offsetYBoth = location.Y - controlPoint.Location.Y;
          Rectangle clientRect = DrawingRectangle;
          // The drawing rectangle is shifted by the grab offset and grown by one pixel in each
          // direction, for the same reasons as the single-axis cases.
          clientRect.Offset(offsetXBoth, offsetYBoth);
          clientRect.Height += 1;
          clientRect.Width += 1;
          rect = RectangleToScreen(clientRect);
          break;
      }
      Cursor.Clip = rect;
    }
    /// <summary>Selects the control point at the specified location and starts dragging it.</summary>
    /// <param name="location">The location of the mouse.</param>
    /// <returns>Returns true if a control point was found at the location or false otherwise.</returns>
    private bool SelectControlPointAtLocation(Point location)
    {
      // The last selected point gets priority, so clicking where it overlaps other points grabs it
      // again. Otherwise the points are scanned, the first hit is taken, and every other point is
      // deselected along the way.
      int controlPointCount = ControlPoints.Count;
      bool lastSelectedFound = false;
      if (m_lastSelectedControlPoint != null && m_lastSelectedControlPoint.Contains(location))
      {
        lastSelectedFound = true;
        ControlPoints.Deselect();
        m_lastSelectedControlPoint.Selected = true;
        m_draggingControlPoint = m_lastSelectedControlPoint;
        m_draggingLocation = location;
        SetCursorClip(m_lastSelectedControlPoint, location);
        this.Invalidate();
      }
      bool selected = false;
      if (!lastSelectedFound)
      {
        VolumeControlPoint controlPoint = null;
        int start = 0;
        int end = controlPointCount;
        int step = 1;
        // The scan direction depends on which half of the graph was clicked, from the last point
        // backward or from the first point forward. Where several points overlap, the first hit in
        // that order is the one grabbed.
        if (location.X < DrawingRectangle.Width / 2 + DrawingRectangle.Left)
        {
          start = controlPointCount - 1;
          end = -1;
          step = -1;
        }
        for (int index = start;  index != end; index += step)
        {
          controlPoint = ControlPoints[index];
          // Checking !selected sends every later hit to the deselect branch, so at most one point
          // ends up selected.
          if (!selected && controlPoint.Contains(location))
          {
            m_draggingControlPoint = controlPoint;
            SelectControlPoint(controlPoint);
            m_draggingLocation = location;
            selected = true;
            SetCursorClip(controlPoint, location);
          }
          else
          {
            controlPoint.Selected = false;
          }
        }
        this.Invalidate();
      }
      // Returning false tells OnMouseDown to try inserting a point on a segment instead.
      if (lastSelectedFound)
        return true;
      return selected;
    }
    /// <summary>Moves the dragged control point to follow the mouse.</summary>
    /// <param name="location">The location of the mouse.</param>
    private void MoveSelectedControlPoint(Point location)
    {
      // The point moves by the change since the previous mouse event rather than jumping to the
      // mouse position, so the grab offset inside the point is kept.
      Point offset = new Point(location.X - m_draggingLocation.X, location.Y - m_draggingLocation.Y);
      m_draggingControlPoint.Move(offset);
      // Neighbours are then pushed so that points never pass each other horizontally. When moving
      // right (offset.X >= 0), equalized switches on only after the dragged point is reached, so
      // only later points are checked. When moving left, it starts on and switches off there, so
      // only earlier points are checked. Example: dragging point 2 right to X 300 while point 3
      // sits at 290 with an equal diameter moves point 3 to X 300.
      bool moveRight = (offset.X >= 0);
      bool equalized = !moveRight;
      foreach (VolumeControlPoint controlPoint in ControlPoints)
      {
        if (equalized && !object.ReferenceEquals(controlPoint, m_draggingControlPoint))
        {
          if (moveRight)
          {
            if (m_draggingControlPoint.Location.X + (m_draggingControlPoint.Diameter / 2f) >
              controlPoint.Location.X + (controlPoint.Diameter / 2f))
            {
              controlPoint.MoveToX(m_draggingControlPoint.Location.X);
            }
          }
          else
          {
            if (m_draggingControlPoint.Location.X + (m_draggingControlPoint.Diameter / 2f) <
              controlPoint.Location.X + (controlPoint.Diameter / 2f))
            {
              controlPoint.MoveToX(m_draggingControlPoint.Location.X);
            }
          }
        }
        // Toggling on reaching the dragged point is what splits the checked points into those
        // before it and those after it.
        if (object.ReferenceEquals(controlPoint, m_draggingControlPoint))
          equalized = !equalized;
      }
      // Storing the new position makes the next move event's offset a per-event change.
      m_draggingLocation = location;
      this.Invalidate();
    }
    /// <summary>Updates the cursor based upon the location of the mouse.</summary>
    /// <param name="location">The location of the mouse.</param>
    private void UpdateCursorAtLocation(Point location)
    {
      // The hand cursor shows wherever a click would grab a point or insert a new one.
      if (PointOverControlPoint(location) || PointOverControlLines(location))
        this.Cursor = Cursors.Hand;
      else
        this.Cursor = Cursors.Arrow;
    }
    /// <summary>Determines if the specified point overlaps with a control point.</summary>
    /// <param name="location">The point in which to determine whether two objects overlap.</param>
    /// <returns>Returns true if the specified point overlaps a control point or false otherwise.</returns>
    private bool PointOverControlPoint(Point location)
    {
      // Tests each point's filled shape in list order and stops at the first hit.
      foreach (VolumeControlPoint controlPoint in this.ControlPoints)
      {
        if (controlPoint.Contains(location))
          return true;
      }
      return false;
    }
    /// <summary>Determines if the specified point overlaps with a control line.</summary>
    /// <param name="location">The point in which to determine whether two objects overlap.</param>
    /// <returns>Returns true if the specified point overlaps a control line or false otherwise.</returns>
    private bool PointOverControlLines(Point location)
    {
      int index;
      return PointOverControlLines(location, out index);
    }
    /// <summary>Determines if the specified point overlaps with a control line.</summary>
    /// <param name="location">The point in which to determine whether two objects overlap.</param>
    /// <param name="index">The index of the line that was hit, or -1 if none was hit.</param>
    /// <returns>Returns true if the specified point overlaps a control line or false otherwise.</returns>
    private bool PointOverControlLines(Point location, out int index)
    {
      // Each segment is tested as if drawn with a 14-pixel pen, a band about 7 pixels on either
      // side, and the first band containing the location gives the index. Example: a click 5
      // pixels below segment 2 returns true with index 2.
      GraphicsPath[] paths = GetControlPointLines();
      int i = 0;
      bool result = false;
      
      using (Pen pen = new Pen(Color.Black, 14f))
      {
        foreach (GraphicsPath path in paths)
        {
          try
          {
            // GDI+ reports some failures as OutOfMemoryException. A segment that fails the test
            // counts as not hit, and the scan moves on.
            if (path.IsOutlineVisible(location, pen))
            {
              result = true;
              break;
            }
          }
          catch (OutOfMemoryException)
          {
          }
          // i counts the segments already checked, so after a break it is the index of the segment
          // that was hit.
          i++;
          path.Dispose();
        }
      }
      foreach (GraphicsPath linePath in paths)
        linePath.Dispose();
      if (result)
        index = i;
      else
        index = -1;
      return result;
    }
    #endregion

    #region Overrides
    /// <summary>Processes the keys used to move the selection and delete control points.</summary>
    /// <param name="msg">The window message to process.</param>
    /// <param name="keyData">The key to process.</param>
    /// <returns>Returns true if the key was processed by the control.</returns>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // ProcessCmdKey sees keys before normal key handling, which lets the arrow keys move the
      // selection instead of moving focus. Returning true stops further processing.
      switch (keyData)
      {
        // keyData includes modifiers, so only Shift with no other modifier matches. Plain arrow
        // keys fall through to the base class.
        case Keys.Shift | Keys.Left :
          if (this.ControlPoints.HasSelected())
          {
            this.ControlPoints.SelectPrevious();
            this.Invalidate();
            return true;
          }
          break;
        case Keys.Shift | Keys.Right :
          if (this.ControlPoints.HasSelected())
          {
            this.ControlPoints.SelectNext();
            this.Invalidate();
            return true;
          }
          break;
        case Keys.Back :
        case Keys.Delete :
          // The remembered point is cleared before deleting because it may be one of the points
          // removed. It is cleared even when nothing gets deleted.
          this.m_lastSelectedControlPoint = null;
          if (this.ControlPoints.CanDeleteSelected())
          {
            // The snapshot is taken before the removal, so one undo brings back every point
            // removed by this key press.
            this.TakeSnapshotForUndo();
            this.ControlPoints.DeleteSelected();
            this.Invalidate();
            if (VolumeControlPointDeleted != null)
            {
              VolumeControlPointDeleted.Invoke(this, new VolumeControlPointDeletedEventArgs());
            }
            return true;
          }
          break;
      }
      // Keys not handled above, including a delete with no deletable selection, go to the base
      // class.
      return base.ProcessCmdKey(ref msg, keyData);
    }
    /// <summary>
    /// Raises the Load event. It is called for the first time a control 
    /// is placed into a state where it can be made visible.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      // When UseDefaultControlPoints is true, the default points replace anything assigned through
      // ControlPointsData before the control loaded.
      base.OnLoad(e);
      CreateDefaultControlPoints();
    }
    /// <summary>
    /// Raises the LostFocus event. It is called when the control loses input focus.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnLostFocus(EventArgs e)
    {
      // Ends any drag and releases the cursor clip, then clears every selection. The control
      // repaints only if something had been selected.
      base.OnLostFocus(e);
      if (m_draggingControlPoint != null)
      {
        DeselectControlPoint();
        m_draggingControlPoint = null;
      }
      bool found = false;
      foreach (VolumeControlPoint controlPoint in ControlPoints)
      {
        if (controlPoint.Selected)
          found = true;
        controlPoint.Selected = false;
      }
      if (found)
        this.Invalidate();
    }
    /// <summary>Raises the MouseDown event. It is called when the mouse pointer is over the control and a mouse button is pressed.</summary>
    /// <param name="e">A MouseEventArgs that contains the event data.</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Only the left button starts selection, insertion or dragging, even when other buttons are
      // held at the same time.
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
      {
        // OnMouseUp compares the release point with this location to decide whether to raise
        // VolumeControlPointMoved.
        m_mouseDownLocation = e.Location;
        if (!SelectControlPointAtLocation(e.Location))
        {
          // The flag is set before the insert, so the insert's own snapshot covers the whole
          // add-and-drag gesture. OnMouseUp clears the flag when a drag ends.
          m_DragUndoDone = true;
          AddNewControlPoint(e.Location);
          if (m_draggingControlPoint == null)
            m_DragUndoDone = false;
        }
      }
    }
    /// <summary>Raises the MouseMove event. It is called when the mouse pointer is moved over the control.</summary>
    /// <param name="e">A MouseEventArgs that contains the event data.</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left && m_draggingControlPoint != null)
      {
        // The first move of a drag takes one snapshot and later moves in the same drag skip it, so
        // a single undo reverts the whole drag. A click without movement records nothing.
        if (!m_DragUndoDone)
        {
          m_DragUndoDone = true;
          TakeSnapshotForUndo();
        }
        MoveSelectedControlPoint(e.Location);
      }
      else
      {
        // Without an active left-button drag, only the hover cursor is updated.
        UpdateCursorAtLocation(e.Location);
      }
    }
    /// <summary>Raises the MouseUp event. It is called when the mouse pointer is over the control and a mouse button is released.</summary>
    /// <param name="e">A MouseEventArgs that contains the event data.</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // Ends the drag by releasing the clip, clearing the drag target and re-arming the undo
      // snapshot for the next drag. The point itself stays selected.
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left && m_draggingControlPoint != null)
      {
        DeselectControlPoint();
        m_draggingControlPoint = null;
        m_DragUndoDone = false;
        // A newly inserted point raises its Added event here. Otherwise the Moved event is raised
        // only when the release position differs from the press position.
        if (m_pointAdded)
        {
          m_pointAdded = false;
          if (VolumeControlPointAdded != null)
          {
            VolumeControlPointAdded.Invoke(this, new VolumeControlPointAddedEventArgs());
          }
        }
        else if (VolumeControlPointMoved != null && e.Location != m_mouseDownLocation)
        {
          VolumeControlPointMoved.Invoke(this, new VolumeControlPointMovedEventArgs());
        }
      }
    }
    /// <summary>Raises the PaddingChanged event and recalculates the drawing area.</summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnPaddingChanged(EventArgs e)
    {
      base.OnPaddingChanged(e);
      // Points are not repositioned here. The new area applies to later painting, clipping,
      // loading and saving.
      CalculateDrawingRectangle();
    }
    /// <summary>
    /// A disabled control draws the graph fill with its saturation set to zero.
    /// </summary>
    private Color GetCurrentVolumeBackgroundColor()
    {
      if (this.Enabled)
      {
        return VolumeBackgroundColor;
      }
      else
      {
        Evdador.Drawing.Hsl VolumeBackgroundHsl =
          Evdador.Drawing.Hsl.FromColor(VolumeBackgroundColor);
        VolumeBackgroundHsl.Saturation = 0;
        return VolumeBackgroundHsl.ToColor();
      }
    }
    /// <summary>
    /// The outline follows the same enabled and disabled rule as the fill.
    /// </summary>
    private Color GetCurrentVolumeBorderColor()
    {
      if (this.Enabled)
      {
        return VolumeBorderColor;
      }
      else
      {
        Evdador.Drawing.Hsl VolumeBorderHsl =
          Evdador.Drawing.Hsl.FromColor(VolumeBorderColor);
        VolumeBorderHsl.Saturation = 0;
        return VolumeBorderHsl.ToColor();
      }
    }
    /// <summary>Raises the Paint event.</summary>
    /// <param name="e">A PaintEventArgs that contains the event data.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
      // The graph fill and its outline are drawn first, and the points are drawn over them.
      base.OnPaint(e);
      using (GraphicsPath path = CreateVolumeGraph())
      {
        using (
          System.Drawing.SolidBrush brush =
            new System.Drawing.SolidBrush(GetCurrentVolumeBackgroundColor())
        )
        {
          // Fill comes before the outline so the outline stays visible. The outline uses the
          // default pen width of one pixel.
          e.Graphics.FillPath(brush, path);
        }
        using (
          System.Drawing.Pen pen =
            new System.Drawing.Pen(GetCurrentVolumeBorderColor())
        )
        {
          SmoothingMode mode = e.Graphics.SmoothingMode;
          e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
          e.Graphics.DrawPath(pen, path);
          e.Graphics.SmoothingMode = mode;
        }
      }
      // Points are drawn last so they sit above the graph, using the control's Enabled state for
      // their colours.
      ControlPoints.PaintControlPoints(e.Graphics, this.Enabled);
    }
    /// <summary>Raises the SizeChanged event. It is called when the control is resized.</summary>
    /// <param name="e">A EventArgs that contains the event data.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      // A zero client size is ignored, leaving the points and the remembered rectangle untouched,
      // so the next real size scales from the last real area.
      base.OnSizeChanged(e);
      Size thisForm = this.ClientSize;
      if (thisForm.Width == 0 && this.ClientSize.Height == 0)
      {
        return;
      }

      // Order matters: the new rectangle is computed first, then the points are scaled from the
      // old rectangle to the new one, and only then is the old one replaced.
      CalculateDrawingRectangle();
      AdjustControlPointsSpacing();
      this.Invalidate();

      // This must come after AdjustControlPointsSpacing, which reads the previous value as the
      // scaling base.
      m_previousDrawingRectangle = DrawingRectangle;
    }
    #endregion

    /// <summary>
    /// The graph area in client coordinates. Every percentage conversion, clip and edge pin is
    /// measured against it.
    /// </summary>
    protected System.Drawing.Rectangle DrawingRectangle
    {
      get { return this.m_drawingRectangle; }
    }

    /// <summary>
    /// Rectangle.Empty means no size has been recorded yet, and AdjustControlPointsSpacing skips
    /// scaling while it holds that value.
    /// </summary>
    private System.Drawing.Rectangle m_previousDrawingRectangle = Rectangle.Empty;
    private System.Drawing.Rectangle m_drawingRectangle;

    #region Design Time Properties
    /// <summary>
    /// Gets or sets the text to display when the control is disabled.
    /// </summary>
    public string DisabledText
    {
      // The getter never returns null, because a null field is replaced with an empty string.
      get { 
        if (m_disabledText == null)
          m_disabledText = "";
        return m_disabledText; 
      }
      set
      {
        // An unchanged value returns early, which avoids a needless repaint.
        if (m_disabledText == value)
          return;
        m_disabledText = value;
        if (m_disabledText == null)
          m_disabledText = "";
        this.Invalidate();
      }
    }
    /// <summary>
    /// Gets or sets the number of control points initially created on the VolumeControl.
    /// </summary>
    [Category("Appearance"),
    DefaultValue(2 + 6),
    Description("Determines the number of default control points on the VolumeEnvelope control."),
    Browsable(true)
    ]
    public int DefaultControlPointCount
    {
      get { return m_defaultControlPointCount; }
      set
      {
        // At least two points are needed for the pinned ends, and CalculateControlPointsLocation
        // divides by count - 1. A new value takes effect on the next OnLoad or
        // ResetToDefaultPoints.
        if (value < 2)
          throw new ArgumentException("The minimum number of control points is 2!", "value");
        m_defaultControlPointCount = value;
      }
    }
    /// <summary>
    /// Two end points plus six inner points.
    /// </summary>
    private int m_defaultControlPointCount = 2 + 6;
    /// <summary>
    /// Gets or sets whether the default control points are created.
    /// </summary>
    [Category("Appearance"),
    DefaultValue(true),
    Description("Specifies a flag that determines the whether the default control points on the VolumeEnvelope control will be created."),
    Browsable(true)
    ]
    public bool UseDefaultControlPoints
    {
      get { return m_useDefaultControlPoints; }
      set
      {
        // Read only by CreateDefaultControlPoints. Changing it after load has no effect until
        // ResetToDefaultPoints runs.
        m_useDefaultControlPoints = value;
      }
    }
    protected VolumeControlPointList ControlPoints
    {
      get
      {
        // The list is created lazily, so callers never get null even before OnLoad.
        if (m_controlPoints == null)
          m_controlPoints = new VolumeControlPointList();
        return m_controlPoints;
      }
    }
    /// <summary>
    /// Gets or sets the diameter of the base control points.
    /// </summary>
    [Category("Appearance"),
    DefaultValue(18),
    Description("Determines the diameter of each of the control points."),
    Browsable(true)
    ]
    public int ControlPointDiameter
    {
      get { return m_controlPointDiameter; }
      set
      {
        // The new value is pushed to existing points, whose paths are rebuilt at the new size.
        m_controlPointDiameter = value;
        this.ControlPoints.SetControlPointsDiameter(m_controlPointDiameter);
      }
    }
    /// <summary>
    /// Gets or sets the thickness of the border of the control points.
    /// </summary>
    [Category("Appearance"),
    DefaultValue(2.5f),
    Description("Determines the width of the border for each of the control points."),
    Browsable(true)
    ]
    public float ControlPointBorderWidth
    {
      get { return m_controlPointBorderWidth; }
      set 
      {
        // Negative widths are rejected before any point is changed.
        if (value < 0)
          throw new ArgumentException("The control point border width cannot be less than zero!", "value");
        m_controlPointBorderWidth = value;
        ControlPoints.SetControlPointsBorderWidth(m_controlPointBorderWidth);
      }
    }
    /// <summary>Gets or sets the background color for graph created with the control points.</summary>
    [Category("Appearance"),
    DefaultValue(typeof(Color), "153, 204, 255"),
    Description("Determines the background color of the volume graph."),
    Browsable(true)
    ]
    public Color VolumeBackgroundColor
    {
      // No repaint is requested here. The colour is read on the next OnPaint.
      get { return m_volumeBackgroundColor; }
      set { m_volumeBackgroundColor = value; }
    }
    /// <summary>Gets or sets the border color used to draw the graph.</summary>
    [Category("Appearance"),
    DefaultValue(typeof(Color), "Black"),
    Description("Determines the border color of the volume graph."),
    Browsable(true)
    ]
    public Color VolumeBorderColor
    {
      get { return m_volumeBorderColor; }
      set { m_volumeBorderColor = value; }
    }
    /// <summary>Gets or sets the background color for a control point.</summary>
    [Category("Appearance"),
    DefaultValue(typeof(Color), "153, 204, 255"),
    Description("Determines the background color of the control points."),
    Browsable(true)
    ]
    public Color ControlPointBackgroundColor
    {
      get { return m_controlPointBackgroundColor; }
      set
      {
        m_controlPointBackgroundColor = value;
        // The new fill colour is applied to existing points. Points created later start from their
        // own field default instead.
        ControlPoints.SetControlPointsBackgroundColor(m_controlPointBackgroundColor);
      }
    }
    /// <summary>Gets or sets the border color used to draw the control points.</summary>
    [Category("Appearance"),
    DefaultValue(typeof(Color), "51, 102, 255"),
    Description("Determines the border color of the control points."),
    Browsable(true)
    ]
    public Color ControlPointBorderColor
    {
      get { return m_controlPointBorderColor; }
      set
      {
        m_controlPointBorderColor = value;
        // The new border colour is applied to existing points. Selected points use
        // SelectedBorderColor, which this does not change.
        ControlPoints.SetControlPointsBorderColor(m_controlPointBorderColor);
      }
    }
    /// <summary>
    /// Determines whether a user can select multiple control points.
    /// </summary>
    [Category("Behaviour"),
    DefaultValue(false),
    Description("Determines whether a user can select more than one control point."),
    Browsable(true)
    ]
    public bool AllowMultipleControlPointSelections
    {
      get { return m_allowMultipleControlPointSelections; }
      set { m_allowMultipleControlPointSelections=value; }
    }
    #endregion

    #region Design Time Methods
    /// <summary>Gets or sets the collection of VolumeControlPointData that comprise the control and 
    /// the volume graph.</summary>
    [Browsable(false)]
    public VolumeControlPointDataList ControlPointsData
    {
      // Each get builds a new percentage list, so editing the returned list does not change the
      // control and must be assigned back. A set reloads against the current rectangle and throws
      // for fewer than two items.
      get { return SaveControlPoints(DrawingRectangle); }
      set { LoadControlPoints(value, DrawingRectangle); }
    }
    #endregion

    #region Fields
    #region Field Declarations
    private string m_disabledText;
    private VolumeControlPointList m_controlPoints;
    private int m_controlPointDiameter = 18;
    private float m_controlPointBorderWidth = 2.5f;
    private bool m_useDefaultControlPoints = true;
    private bool m_allowMultipleControlPointSelections;

    private Color m_volumeBackgroundColor = Color.FromArgb(0x99, 0xcc, 0xff);
    private Color m_volumeBorderColor = Color.Black;
    private Color m_controlPointBackgroundColor = Color.FromArgb(0x99, 0xcc, 0xff);
    private Color m_controlPointBorderColor = Color.FromArgb(0x33, 0x66, 0xff);
    #endregion
    #region Mouse Editing
    /// <summary>
    /// The point preferred by the next hit test. It is cleared on load and on a delete key press.
    /// </summary>
    private VolumeControlPoint m_lastSelectedControlPoint;
    /// <summary>
    /// Not null only between a mouse down on a point and the mouse up, the loss of focus or a
    /// reload. It decides whether mouse moves drag.
    /// </summary>
    private VolumeControlPoint m_draggingControlPoint;
    /// <summary>
    /// The last mouse position seen during a drag, in client coordinates. It is the base for the
    /// next move offset.
    /// </summary>
    private Point m_draggingLocation = new Point();
    private Point m_mouseDownLocation = new Point();
    #endregion
    #endregion

    #region Events
    #region Event Declarations
    public event VolumeControlPointMovedEventHandler VolumeControlPointMoved;
    public event VolumeControlPointDeletedEventHandler VolumeControlPointDeleted;
    public event VolumeControlPointAddedEventHandler VolumeControlPointAdded;
    #endregion
    #endregion

    #region Undo/Redo
    /// <summary>
    /// True once the current drag has taken its undo snapshot, or when an insert's snapshot already
    /// covers the gesture.
    /// </summary>
    private bool m_DragUndoDone;
    /// <summary>
    /// True from a point's insert until the mouse-up that ends its drag.
    /// </summary>
    private bool m_pointAdded;

    /// <summary>
    /// Both stacks hold VolumeControlPointsUndoRedo records, each holding a percentage snapshot.
    /// Undo moves records from the first stack to the second, and Redo moves them back.
    /// </summary>
    private Stack<IUndoRecord> m_undoStack = new Stack<IUndoRecord>();
    private Stack<IUndoRecord> m_redoStack = new Stack<IUndoRecord>();
    #endregion

    #region IUndoRedo Members
    #region Event Declarations

    public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
    public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
    public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;
    public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
    public event EventHandler PerformUndo;
    public event EventHandler PerformRedo;

    #endregion

    #region Event Handlers
    /// <summary>
    /// Raises the <see cref="IUndoRedo.PreUndoRecordCreated"/> event. Protected members in a derrived class 
    /// can call this method so that the function is transparent to the derrived class.
    /// </summary>
    /// <param name="e">A <see cref="PreUndoRedoRecordCreatedEventArgs"/> that contains event data.</param>
    protected virtual void OnPreUndoRecordCreated(
      PreUndoRedoRecordCreatedEventArgs e)
    {
      // The handler may set Cancel on the event data. TakeSnapshotForUndo and Redo check it before
      // pushing a record.
      if (PreUndoRecordCreated != null)
      {
        PreUndoRecordCreated.Invoke(this, e);
      }
    }
    /// <summary>
    /// Raises the <see cref="IUndoRedo.PreRedoRecordCreated"/> event. Protected members in a derrived class 
    /// can call this method so that the function is transparent to the derrived class.
    /// </summary>
    /// <param name="e">A <see cref="PreUndoRedoRecordCreatedEventArgs"/> that contains event data.</param>
    protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
    {
      if (PreRedoRecordCreated != null)
      {
        PreRedoRecordCreated.Invoke(this, e);
      }
    }
    /// <summary>
    /// Raises the <see cref="IUndoRedo.UndoRecordCreated"/> event. Protected members in a derrived class 
    /// can call this method so that the function is transparent to the derrived class.
    /// </summary>
    /// <param name="e">A <see cref="UndoRedoRecordCreatedEventArgs"/> that contains event data.</param>
    protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
    {
      if (UndoRecordCreated != null)
      {
        UndoRecordCreated.Invoke(this, e);
      }
    }
    /// <summary>
    /// Raises the <see cref="IUndoRedo.RedoRecordCreated"/> event. Protected members in a derrived class 
    /// can call this method so that the function is transparent to the derrived class.
    /// </summary>
    /// <param name="e">A <see cref="UndoRedoRecordCreatedEventArgs"/> that contains event data.</param>
    protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
    {
      if (RedoRecordCreated != null)
      {
        RedoRecordCreated.Invoke(this, e);
      }
    }
    /// <summary>
    /// Raises the <see cref="IUndoRedo.PerformUndo"/> event. Protected members in a derrived class 
    /// can call this method so that the function is transparent to the derrived class.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
    protected virtual void OnPerformUndo(EventArgs e)
    {
      if (PerformUndo != null)
      {
        PerformUndo.Invoke(this, e);
      }
    }
    /// <summary>
    /// Raises the <see cref="IUndoRedo.PerformRedo"/> event. Protected members in a derrived class 
    /// can call this method so that the function is transparent to the derrived class.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
    protected virtual void OnPerformRedo(EventArgs e)
    {
      if (PerformRedo != null)
      {
        PerformRedo.Invoke(this, e);
      }
    }
    #endregion

    /// <summary>
    /// The interface call uses the direct path, with no event.
    /// </summary>
    void IUndoRedo.Undo()
    {
      Undo();
    }
    /// <summary>Performs an undo operation.</summary>
    public void Undo()
    {
      Undo(false);
    }

    /// <summary>Performs an undo operation.</summary>
    /// <param name="useEvent">Determines whether this control raises an event before performing the undo operation.</param>
    public void Undo(bool useEvent)
    {
      // With useEvent set, only the PerformUndo event is raised and neither stack is touched. With
      // it cleared, the last snapshot is applied and its reverse goes onto the redo stack.
      if (useEvent)
      {
        OnPerformUndo(EventArgs.Empty);
      }
      else
      {
        int count = m_undoStack.Count;
        if (count < 1)
        {
          return;
        }
        // Perform restores the snapshot and returns a record of the state it replaced.
        IUndoRecord undoRecord = m_undoStack.Pop();
        IUndoRecord redoRecord = undoRecord.Perform(this);
        PreUndoRedoRecordCreatedEventArgs e =
          new PreUndoRedoRecordCreatedEventArgs(false);
        // If a handler cancels, the reverse record is discarded, so this undo cannot be redone.
        OnPreRedoRecordCreated(e);
        if (!e.Cancel)
        {
          m_redoStack.Push(redoRecord);
          OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        }
      }
    }
    /// <summary>
    /// The interface call uses the direct path, with no event.
    /// </summary>
    void IUndoRedo.Redo()
    {
      Redo();
    }
    /// <summary>Performs a redo operation.</summary>
    public void Redo()
    {
      Redo(false);
    }
    /// <summary>Performs a redo operation.</summary>
    /// <param name="useEvent">Determines whether this control raises an event before performing the redo operation.</param>
    public void Redo(bool useEvent)
    {
      // Mirrors Undo: with useEvent set, only PerformRedo is raised, otherwise a redo record is
      // popped and applied.
      if (useEvent)
      {
        OnPerformRedo(EventArgs.Empty);
      }
      else
      {
        int count = m_redoStack.Count;
        if (count < 1)
        {
          return;
        }
        IUndoRecord redoRecord = m_redoStack.Pop();
        // Applying the redo snapshot returns a record of the replaced state, which goes onto the
        // undo stack unless a handler cancels.
        IUndoRecord undoRecord = redoRecord.Perform(this);
        PreUndoRedoRecordCreatedEventArgs e = 
          new PreUndoRedoRecordCreatedEventArgs(false);
        OnPreUndoRecordCreated(e);
        if (!e.Cancel)
        {
          m_undoStack.Push(undoRecord);
          OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        }
      }
    }
    void IUndoRedo.CleanUndoStack()
    {
      CleanUndoStack();
    }
    void IUndoRedo.CleanRedoStack()
    {
      CleanRedoStack();
    }
    /// <summary>
    /// Cleans the undo stack. This is invoked when an undo
    /// record is no longer valid.
    /// </summary>
    public void CleanUndoStack()
    {
      // Drops every undo record. The live points are not changed.
      m_undoStack.Clear();
    }
    /// <summary>
    /// Cleans the redo stack. This is invoked when a redo
    /// record is no longer valid.
    /// </summary>
    public void CleanRedoStack()
    {
      // Drops every redo record. The live points are not changed.
      m_redoStack.Clear();
    }
    /// <summary>
    /// Called just before each edit: an insert, a delete, or the first move of a drag. A
    /// PreUndoRecordCreated handler can cancel the snapshot.
    /// </summary>
    private void TakeSnapshotForUndo()
    {
      PreUndoRedoRecordCreatedEventArgs e = 
        new PreUndoRedoRecordCreatedEventArgs(true);
      OnPreUndoRecordCreated(e);
      if (!e.Cancel)
      {
        VolumeControlPointsUndoRedo undoRedoRecord = new VolumeControlPointsUndoRedo();
        // ControlPointsData converts the live points to percentages now, so the record is
        // independent of later edits and resizes.
        undoRedoRecord.VolumeControlPoints = ControlPointsData;
        m_undoStack.Push(undoRedoRecord);
        OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
      }
    }
    #endregion

  }
}
