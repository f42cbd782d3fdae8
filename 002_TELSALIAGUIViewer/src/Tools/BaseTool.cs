/*
 * Abstract base for viewer tools. It holds the shared Setup and a current ToolMode, and derives
 * Visible and Active from that mode. A host routes mouse input through WantMouse, MouseDown,
 * MouseMoved and MouseUp. MouseUp first replays the release point through MouseMoved and then
 * calls PostMouseUp, which moves a tool out of ActiveDraw back to Enabled. Subclasses supply the
 * hit-testing, the drag behaviour and the painting into a FastImage.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.Tools
{
  public abstract class BaseTool
  {
    private ToolModeType toolMode;

    protected Setup Setup { get; private set; }

    protected float MouseRadius { get; set; }

    protected List<ToolModeType> ValidToolModes { get; set; }

    internal ToolModeType DefaultToolMode { get; set; }

    public ToolModeType ToolMode
    {
      get => this.toolMode;
      internal set
      {
        // The constructor allows every enum value, so this check only rejects modes when a
        // subclass narrows ValidToolModes.
        if (!this.ValidToolModes.Contains(value))
          throw new ArgumentException();
        this.toolMode = value;
        // The event fires on every accepted assignment, even when the mode is unchanged.
        this.ToolModeChanged?.Invoke(this, this.ToolMode);
      }
    }

    public EventHandler<ToolModeType> ToolModeChanged;

    public bool Visible
    {
      get
      {
        switch (this.ToolMode)
        {
          case ToolModeType.ActiveDraw:
            // While drawing, the tool is shown only as long as a mouse button is held.
            return this.Setup.Mouse.IsButtonDown;
          case ToolModeType.Hidden:
            return false;
          default:
            return true;
        }
      }
    }

    public bool Active
    {
      get
      {
        switch (this.ToolMode)
        {
          case ToolModeType.ActiveDraw:
          case ToolModeType.ActiveResize:
          case ToolModeType.ActiveMove:
            return true;
          default:
            return false;
        }
      }
    }

    public abstract bool WantMouse(PointF point, ref ViewerCursorType cursor);

    public abstract void MouseDown(PointF point);

    public void MouseUp(PointF point)
    {
      this.MouseMoved(point);
      this.PostMouseUp();
    }

    public abstract void MouseMoved(PointF point);

    protected virtual void PostMouseUp()
    {
      if (this.ToolMode != ToolModeType.ActiveDraw)
        return;
      this.ToolMode = ToolModeType.Enabled;
    }

    public abstract void Paint(FastImage image);

    public BaseTool(Setup setup)
    {
      this.Setup = setup;
      this.MouseRadius = 3f;
      // Every ToolModeType value starts out valid. Subclasses may replace this list after the base
      // constructor runs.
      this.ValidToolModes = Enum.GetValues(typeof (ToolModeType)).Cast<ToolModeType>().ToList();
    }
  }
}
