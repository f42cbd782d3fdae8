/*
 * Owns the viewer's six tools, paints them, and decides which tool gets the mouse. FindTool asks
 * active tools first, then every non-image tool in list order, and the image tool last.
 * SetToolMode demotes any tool already in an active mode before it activates another. Every tool's
 * mode change triggers RefreshNeeded. Batch changes suspend the event and then send a single
 * refresh when they resume.
 */
namespace TELSALIA.GUI.Viewer.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Input;

    using TELSALIA.GUI.Viewer.Helpers;

    public class Toolbox : IDisposable
    {
        #region Dispose

        private bool disposed;

        /// <summary>
        /// The finalizer path skips the managed cleanup and runs only the unmanaged step, which is
        /// empty here.
        /// </summary>
        ~Toolbox()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.DisposeManagedResources();
                }

                this.DisposeUnmanagedResources();
                this.disposed = true;
            }
        }

        /// <summary>
        /// Only the image tool and the cursor storage are disposed here; the other tools are not.
        /// </summary>
        private void DisposeManagedResources()
        {
            this.Cursors.Dispose();
            this.Cursors = null;

            this.Image.Dispose();
            this.Image = null;
        }

        private void DisposeUnmanagedResources()
        {
        }

        #endregion

        #region Initialization

        public Toolbox(Setup setup)
        {
            this.Image = new ImageTool(setup);
            this.PaperFrame = new RectangleTool(setup) { Style = new RectangleStyles.FrameRectangleStyle(setup) };
            this.BookFrame = new BookTool(setup) { Style = new BookStyles.FrameBookStyle(setup) };
            this.Selection = new RectangleTool(setup) { Style = new RectangleStyles.SelectionRectangleStyle(setup) };
            this.MeasureLine = new LineTool(setup);
            this.ColorPicker = new ColorPickerTool(setup) { Style = new RectangleStyles.SelectionRectangleStyle(setup) };

            // The list order sets both the paint order and the order in which tools are asked in
            // the second priority pass of FindTool.
            this.allTools = new List<BaseTool>
                                {
                                    this.Image,
                                    this.PaperFrame,
                                    this.BookFrame,
                                    this.Selection,
                                    this.MeasureLine,
                                    this.ColorPicker
                                };
            // The initial modes are set before the handlers below are attached, so these
            // assignments do not go through them.
            this.ResetToolModes();

            foreach (var tool in this.allTools)
            {
                tool.ToolModeChanged += (_, __) => { this.SendRefreshNeeded(); };
            }

            // This must be set before any FindTool call, because FindTool looks cursors up here.
            this.Cursors = new CursorStorage();
        }

        #endregion

        #region Public properties

        public ImageTool Image { get; private set; }

        public RectangleTool PaperFrame { get; private set; }

        public BookTool BookFrame { get; private set; }

        public RectangleTool Selection { get; private set; }

        public LineTool MeasureLine { get; private set; }

        public RectangleTool ColorPicker { get; set; }

        public BaseTool Last { get; private set; }

        /// <summary>
        /// Last keeps the most recent non-null tool, because assigning null leaves it untouched.
        /// </summary>
        internal BaseTool Current
        {
            get => this.current;
            set
            {
                this.current = value;
                if (value != null)
                {
                    this.Last = value;
                }
            }
        }

        public CursorStorage Cursors { get; private set; }

        #endregion

        #region Private members

        private readonly List<BaseTool> allTools;
        private BaseTool current;

        internal EventHandler RefreshNeeded;
        private bool refreshEventDisabled;

        #endregion

        #region Exposed methods

        /// <summary>
        /// This is a flag, not a counter: a single resume turns events back on even after nested
        /// suspends.
        /// </summary>
        public void SuspendRefreshEvents()
        {
            this.refreshEventDisabled = true;
        }

        public void ResumeRefreshEvents()
        {
            this.refreshEventDisabled = false;
            this.SendRefreshNeeded();
        }

        protected internal void SendRefreshNeeded()
        {
            if (!this.refreshEventDisabled)
            {
                // The event is sent with null event arguments.
                RefreshNeeded?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Tools paint in list order, so the image tool paints first and the colour picker paints
        /// last.
        /// </summary>
        internal void Paint(FastImage image)
        {
            foreach (var tool in this.allTools)
            {
                tool.Paint(image);
            }
        }

        /// <summary>
        /// This is a hover query, but it still calls WantMouse, which can change a tool's state;
        /// BookTool, for example, updates its mouse mode.
        /// </summary>
        internal Cursor GetCursor(PointF mouse)
        {
            return this.FindTool(mouse).Item2;
        }

        internal Cursor SelectTool(PointF mouse)
        {
            var tuple = this.FindTool(mouse);
            // The value of the inner assignment is the found tool itself, so Last also receives
            // null when no tool wants the point; this bypasses the null check in the Current
            // setter.
            this.Last = this.Current = tuple.Item1;

            return tuple.Item2;
        }

        public void SetToolMode(BaseTool tool, ToolModeType mode)
        {
            // Entering any active mode first demotes tools that are already active, so the target
            // tool ends up as the active one.
            if (mode == ToolModeType.ActiveDraw
                || mode == ToolModeType.ActiveResize
                || mode == ToolModeType.ActiveMove)
            {
                this.DisableActiveTools();
            }

            tool.ToolMode = mode;
        }

        private void DisableActiveTools()
        {
            try
            {
                this.SuspendRefreshEvents();

                foreach (var tool in this.allTools)
                {
                    switch (tool.ToolMode)
                    {
                        // A tool that was drawing disappears, while a tool that was moving or
                        // resizing stays visible in Enabled.
                        case ToolModeType.ActiveDraw:
                            tool.ToolMode = ToolModeType.Hidden;
                            break;

                        case ToolModeType.ActiveMove:
                        case ToolModeType.ActiveResize:
                            tool.ToolMode = ToolModeType.Enabled;
                            break;
                    }
                }
            }
            finally
            {
                this.ResumeRefreshEvents();
            }
        }

        public void ResetToolModes()
        {
            try
            {
                this.SuspendRefreshEvents();

                this.allTools.ForEach(x => x.ToolMode = x.DefaultToolMode);
            }
            finally
            {
                this.ResumeRefreshEvents();
            }
        }

        private Tuple<BaseTool, Cursor> FindTool(PointF mouse)
        {
            // Hand is the cursor reported when no tool wants the point; in that case the returned
            // tool is null.
            var cursor = ViewerCursorType.Hand;
            BaseTool tool = null;

            // prio 1: current active tool
            if (tool == null)
            {
                tool = this.allTools
                           .Where(x => x.Active)
                           .FirstOrDefault(x => x.WantMouse(mouse, ref cursor));
            }

            // prio 2: everything other than image tool
            if (tool == null)
            {
                tool = this.allTools
                           .Where(x => !(x is ImageTool))
                           .FirstOrDefault(x => x.WantMouse(mouse, ref cursor));
            }

            // prio 3: image tool
            if (tool == null && this.Image.WantMouse(mouse, ref cursor))
            {
                tool = this.Image;
            }

            return Tuple.Create(tool, Cursors.Lookup(cursor));
        }

        #endregion
    }
}
