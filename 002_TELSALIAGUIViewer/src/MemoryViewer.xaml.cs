/*
 * A WPF control that shows image data produced by a native viewer chain, which is created through
 * a ManagedTask in Attach, and maps mouse and touch input onto the tools of a Toolbox. Data
 * refreshes run on one background worker at a time: a request made while the worker is busy is
 * stored as the single pending request, and the worker picks it up before it exits. A fast pass at
 * SamplingFactorFast can be followed by a single-shot timer that triggers a quality pass at
 * SamplingFactorQuality. Painting is always marshalled to the dispatcher. Disposal first raises
 * prepareDisposing and waits for the worker, and only then releases tools, the image buffer and
 * the chain.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TELSALIA.GUI.Viewer.ExtensionMethods;
using TELSALIA.GUI.Viewer.Helpers;
using TELSALIA.GUI.Viewer.Tools;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.Memory;
using Ctx.Errors;

namespace TELSALIA.GUI.Viewer
{
    public partial class MemoryViewer : UserControl, IDisposable
    {
        /// <summary>
        /// The sampling factor passed to Tools.Image.UpdateData for every request that is not a
        /// quality pass.
        /// </summary>
        public float SamplingFactorFast { get; set; } = 1;

        /// <summary>
        /// Used only by the timer-driven quality pass, and only when NeedHighQualityUpdate reports
        /// it would differ from the fast pass.
        /// </summary>
        public float SamplingFactorQuality { get; set; } = 1;

        public TimeSpan DefaultSleepBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);

        /// <summary>
        /// The time the worker sleeps after each pass before it checks for a pending request, which
        /// throttles refreshes during continuous input.
        /// </summary>
        public TimeSpan SleepBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);

        private TimeSpan DelayBeforeQualityUpdate { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Zoom is clamped to the range ZoomMinimum to ZoomMaximum in the Zoom setter.
        /// </summary>
        public float ZoomMinimum { get; set; } = 0.01f;

        public float ZoomMaximum { get; set; } = 100;

        private readonly Setup setup = new Setup();
        /// <summary>
        /// Guards inUpdateData and queuedUpdateFlags, which are shared by the UI thread, the timer
        /// thread and the worker.
        /// </summary>
        private readonly object thisLock = new object();
        private ManagedTask managedTask = null;

        private FastImage fastImage = new FastImage();
        private readonly System.Timers.Timer updateTimer = new System.Timers.Timer();

        private bool disposed = false;
        private bool prepareDisposing = false;

        public MemoryViewer()
        {
            InitializeComponent();
            setup.ViewerOptions = ViewerChainOptions.Default;
            // Any change to filter options triggers a refresh through UpdateData.
            setup.ViewerOptions.functions.callbackFilterOptionsChanged = FilterOptionsChanged;
            Tools = new Toolbox(setup);
            Tools.RefreshNeeded += delegate
            {
                Paint();
            };

            InitializeUpdateTimer();
        }

        ~MemoryViewer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// DisposeWait runs on both the dispose path and the finalizer path, so the worker is
        /// stopped before anything it uses is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                DisposeWait();

                if (disposing)
                {
                    DisposeManagedResources();
                }

                DisposeUnmanagedResources();

                disposed = true;
            }
        }

        private void DisposeWait()
        {
            prepareDisposing = true;
            updateTimer.Stop();
            updateTimer.Dispose();
            // Waits at most five seconds for the running pass to finish. After that, disposal
            // continues even if a pass is still running.
            SpinWait.SpinUntil(() => !inUpdateData, TimeSpan.FromSeconds(5));
        }

        private void DisposeManagedResources()
        {
            Tools.Dispose();
            Tools = null;
            fastImage.Dispose();
            fastImage = null;
        }

        private void DisposeUnmanagedResources()
        {
            // A non-zero handle means a viewer chain exists, and it must be destroyed through the
            // stored managedTask.
            if (setup.ViewerOptions.functions.handle != IntPtr.Zero)
            {
                managedTask.DestroyViewerChain(setup.ViewerOptions.functions.handle);
            }
        }

        public Toolbox Tools { get; private set; }

        public Task Attach(ManagedTask managedTask)
        {
            this.managedTask = managedTask;
            // The options returned by the native side replace the defaults only when creation
            // reports OK; otherwise the defaults stay in place.
            return this.managedTask.CreateViewerChain(setup.ViewerOptions).ContinueWith(x =>
            {
                if (x.Result.Result == CtxResult.OK)
                {
                    setup.ViewerOptions = x.Result.Options;
                }
            });
        }

        public ViewerChainFunctions GetInterface()
        {
            return setup.ViewerOptions.functions;
        }

        public RectangleF GetRectGetFullWindowF()
        {
            return setup.Sizes.Window.ToRectangleF();
        }

        public void ClearImage()
        {
            setup.Sizes.Image = SizeF.Empty;
            Tools.Image.ClearData();
            Paint();
        }
        private void FilterOptionsChanged()
        {
            UpdateData();
        }

        #region Data Update methods

        /// <summary>
        /// Polls the busy flag under the lock every 100 ms and completes once no worker is running.
        /// </summary>
        public async Task WaitForUpdate()
        {
            while (true)
            {
                lock (thisLock)
                {
                    if (!inUpdateData)
                        break;
                }

                await Task.Delay(TimeSpan.FromSeconds(0.1));
            }
        }

        public void UpdateData(bool zoomToImage = false)
        {
            UpdateMethodFlags flags = UpdateMethodFlags.Active;
            if (zoomToImage)
            {
                flags |= UpdateMethodFlags.ZoomAll;
            }

            UpdateData(flags);
        }

        /// <summary>
        /// These are bit flags combined with |. Disabled (0) also means no request is pending.
        /// </summary>
        private enum UpdateMethodFlags
        {
            Disabled = 0,

            Active = 0b0001,
            Quality = 0b0010,
            ZoomAll = 0b0100,
        }

        /// <summary>
        /// The timer is stopped so that a pending quality pass cannot fire during new input. After
        /// the pass is started or queued, it is rearmed only for non-quality requests. The quality
        /// pass that the timer itself starts therefore never schedules another one.
        /// </summary>
        private void UpdateData(UpdateMethodFlags updateFlags)
        {
            if (!updateFlags.HasFlag(UpdateMethodFlags.Active))
            {
                return;
            }

            updateTimer.Stop();
            QueueOrRunUpdateData(updateFlags);

            if (!updateFlags.HasFlag(UpdateMethodFlags.Quality))
            {
                if (NeedHighQualityUpdate())
                {
                    updateTimer.Start();
                }
            }
        }

        /// <summary>
        /// Setting inUpdateData inside the lock before starting the task keeps at most one worker
        /// alive. A busy or disposing control overwrites the pending flags instead of queuing them,
        /// so only the newest request survives.
        /// </summary>
        private void QueueOrRunUpdateData(UpdateMethodFlags updateFlags)
        {
            lock (thisLock)
            {
                if (inUpdateData || prepareDisposing)
                {
                    queuedUpdateFlags = updateFlags;
                    return;
                }

                inUpdateData = true;
            }

            Task.Run(() => DoUpdateData(updateFlags));
        }

        private bool inUpdateData = false;
        private UpdateMethodFlags queuedUpdateFlags = UpdateMethodFlags.Disabled;
        /// <summary>
        /// If a pass throws, the busy flag is cleared so that later requests start a new worker
        /// instead of being queued forever. The exception is then rethrown.
        /// </summary>
        private void DoUpdateData(UpdateMethodFlags updateFlags)
        {
            try
            {
                DoUpdateDataLoop(updateFlags);
            }
            catch
            {
                lock (thisLock)
                {
                    inUpdateData = false;
                }
                throw;
            }
        }

        /// <summary>
        /// Each pass first re-reads the image size, because it depends on the rotation.
        /// </summary>
        private void DoUpdateDataLoop(UpdateMethodFlags updateFlags)
        {
            while (true)
            {
                UpdateImageSize();

                if (updateFlags.HasFlag(UpdateMethodFlags.ZoomAll))
                {
                    var imageRect = setup.Sizes.Image.ToRectangleF();
                    // Invoke is synchronous, so the fit-to-image zoom is applied before the data
                    // is sampled.
                    Dispatcher.Invoke(new Action(() => ZoomRectangle(imageRect)));
                }

                if (Tools.Image.UpdateData(updateFlags.HasFlag(UpdateMethodFlags.Quality) ? SamplingFactorQuality : SamplingFactorFast))
                {
                    Paint();
                }

                Thread.Sleep(SleepBetweenUpdates);

                lock (thisLock)
                {
                    // The exit check and the clearing of inUpdateData share one lock with
                    // QueueOrRunUpdateData. A concurrent request is therefore either queued before
                    // this check or sees the flag cleared and starts a new worker, so no request
                    // is lost.
                    if (!queuedUpdateFlags.HasFlag(UpdateMethodFlags.Active) || prepareDisposing)
                    {
                        inUpdateData = false;
                        break;
                    }

                    updateFlags = queuedUpdateFlags;
                    queuedUpdateFlags = UpdateMethodFlags.Disabled;
                }
            }
        }

        private void InitializeUpdateTimer()
        {
            // With the default of 500 ms, this gives a 500 ms single-shot delay after the last
            // non-quality request.
            updateTimer.Interval = DelayBeforeQualityUpdate.Milliseconds;
            updateTimer.AutoReset = false;
            updateTimer.Elapsed += delegate
            {
                UpdateData(UpdateMethodFlags.Active | UpdateMethodFlags.Quality);
            };
        }

        /// <summary>
        /// Example: fast 1, quality 2 and zoom 0.5 give 0.5 &lt; 1, so a quality pass follows; at
        /// zoom 2 it does not. With both factors at their default of 1, it never does.
        /// </summary>
        private bool NeedHighQualityUpdate()
        {
            return SamplingFactorQuality > SamplingFactorFast && (SamplingFactorFast * Zoom) < 1;
        }
        #endregion

        public SizeF GetImageSizeFromMemory()
        {
            double picWidth = 0, picHeight = 0, rotRad;
            rotRad = RotationInRadians;
            // If the size callback is not set, the width and height stay 0 and an empty size is
            // returned.
            setup.ViewerOptions.functions.functionGetDataSize?.Invoke(setup.ViewerOptions.functions.handle, rotRad, ref picWidth, ref picHeight);
            return new SizeF((float)picWidth, (float)picHeight);
        }

        private void UpdateImageSize()
        {
            setup.Sizes.Image = GetImageSizeFromMemory();
        }

        /// <summary>
        /// Keeps the current zoom and recentres the visible image area on the given point; its size
        /// comes from the window size and the zoom.
        /// </summary>
        public void CenterImage(PointF center)
        {
            setup.Sizes.ImageSelection = RectangleFactory.CreateFromCenter(center, setup.Sizes.Window.Div(setup.Filters.Zoom));
        }

        public event EventHandler<float> ZoomChanged;

        public float Zoom
        {
            get => setup.Filters.Zoom;
            // Example: setting 150 stores 100, and setting 0.001 stores 0.01. The view is
            // recentred on its current centre, and ZoomChanged reports the clamped value. No data
            // refresh is started here, so callers call UpdateData themselves.
            set
            {
                setup.Filters.Zoom = Math.Max(ZoomMinimum, Math.Min(ZoomMaximum, value));
                CenterImage(setup.Sizes.ImageSelection.GetCenter());
                ZoomChanged?.Invoke(this, setup.Filters.Zoom);
            }
        }

        /// <summary>
        /// An empty selection resets zoom to 1 around its location. Otherwise the selection is
        /// padded along the axis that is relatively shorter, so that its aspect ratio matches the
        /// window.
        /// </summary>
        public void ZoomRectangle(RectangleF selection)
        {
            if (selection.IsEmpty)
            {
                CenterImage(selection.Location);
                Zoom = 1;
                return;
            }
            else
            {
                // Example: window 800x600 and selection 400x100 give ratios of 0.5 wide and about
                // 0.167 high, so diff.Height = 100 * (3 - 1) / 2 = 100. Padding 100 above and
                // below yields 400x300, the window's shape, and Zoom becomes 800 / 400 = 2.
                var ratio = selection.Size.Div(setup.Sizes.Window);
                var diff = SizeF.Empty;

                if (ratio.Height < ratio.Width)
                {
                    diff.Height = selection.Height * ((ratio.Width / ratio.Height) - 1) / 2;
                }
                else
                {
                    diff.Width = selection.Width * ((ratio.Height / ratio.Width) - 1) / 2;
                }
                setup.Sizes.ImageSelection = selection.AddInflate(diff);
                Zoom = setup.Sizes.Window.Width / setup.Sizes.ImageSelection.Width;
            }
        }

        public float RotationInRadians
        {
            get => setup.Filters.RotationInRadians;
            set => setup.Filters.RotationInRadians = value;
        }

        /// <summary>
        /// Converts to and from the stored radians. Like Mirror, setting it does not start a
        /// refresh.
        /// </summary>
        public float RotationInDegrees
        {
            get => (float)(RotationInRadians * 180 / Math.PI);
            set => RotationInRadians = (float)(value * Math.PI / 180);
        }

        public bool Mirror
        {
            get => setup.Filters.Mirror;
            set => setup.Filters.Mirror = value;
        }

        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnWindowSizeChanged();
        }

        /// <summary>
        /// The current selection is refitted to the new window shape before the data is re-sampled.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnWindowSizeChanged();
            ZoomRectangle(setup.Sizes.ImageSelection);
            UpdateData();
        }

        private void OnWindowSizeChanged()
        {
            // Sizes of 1 pixel or less are ignored, so Window is never set to an empty size that
            // would break the divisions in ZoomRectangle.
            if (imageGrid.ActualWidth > 1 && imageGrid.ActualHeight > 1)
            {
                setup.Sizes.Window = new SizeF((float)imageGrid.ActualWidth, (float)imageGrid.ActualHeight);
            }
        }



        /// <summary>
        /// Can be called from any thread. The actual drawing is queued on the dispatcher at Render
        /// priority and skipped while disposing or before any window size is known.
        /// </summary>
        private void Paint()
        {
            if (prepareDisposing)
                return;

            if (setup.Sizes.Window.Width == 0 || setup.Sizes.Window.Height == 0)
            {
                return;
            }

            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(DoPaint));
        }

        private void DoPaint()
        {
            // This is checked again because disposal may have started after the paint was queued.
            if (prepareDisposing)
                return;

            // The image source is reassigned only when the buffer was resized.
            if (fastImage.UpdateSize(setup.Sizes.Window))
            {
                image.Source = fastImage.Source;
            }

            Tools.Paint(fastImage);
            fastImage.Refresh();

            // Every 100th paint forces a full garbage collection.
            gcCount++;
            if (gcCount >= 100)
            {
                gcCount = 0;
                GC.Collect();
            }
        }

        private int gcCount = 0;

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnTranslationStarting(e.GetPosition(image).ToPointF());
        }

        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnTranslationCompleted(e.GetPosition(image).ToPointF());
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            OnTranslationDelta(e.GetPosition(image).ToPointF());
        }

        /// <summary>
        /// The zoom changes only while Ctrl is held. Each wheel step multiplies or divides it by
        /// the square root of 2, so two steps double or halve it. Marking the event handled keeps
        /// it from scrolling.
        /// </summary>
        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Delta > 0)
                {
                    Zoom *= (float)Math.Sqrt(2);

                }
                else
                {
                    Zoom /= (float)Math.Sqrt(2);
                }
                UpdateData();
                e.Handled = true;
            }
        }

        private void image_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Makes manipulation positions relative to the image, the same frame the mouse
            // handlers use.
            e.ManipulationContainer = image;
            e.Handled = true;
        }

        private void image_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            OnTranslationStarting(e.ManipulationOrigin.ToPointF());
            // This zoom is the base for the pinch scale, which is cumulative from the start of the
            // gesture.
            manipulationStartZoom = Zoom;
            multiTouch = false;
        }

        private void image_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // When a second contact appears, the one-finger translation is completed once and the
            // gesture becomes a pinch. Example: a start zoom of 2 and a cumulative scale of 1.5
            // give zoom 3.
            if (e.Manipulators.Count() > 1)
            {
                if (!multiTouch)
                {
                    multiTouch = true;
                    OnTranslationCompleted(e.ManipulationOrigin.ToPointF());
                }

                Zoom = manipulationStartZoom * (float)e.CumulativeManipulation.Scale.X;
                UpdateData();
            }
            else
            {
                OnTranslationDelta(e.ManipulationOrigin.ToPointF());
            }
            e.Handled = true;
        }

        private void image_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // After a pinch, the translation was already completed in the delta handler. Otherwise
            // it is completed at the last recorded location.
            if (!multiTouch)
            {
                OnTranslationCompleted(setup.Mouse.CurrentLocation);
            }
            e.Handled = true;
        }


        private float manipulationStartZoom = 1;
        private bool multiTouch = false;

        #endregion
        #region MouseEvents

        #region Delegates

        public event EventHandler TranslationStarted;
        public event EventHandler TranslationDelta;
        public event EventHandler TranslationCompleted;

        #endregion

        private void OnTranslationStarting(PointF position)
        {
            setup.Mouse.ButtonDownLocation = position;
            setup.Mouse.CurrentLocation = setup.Mouse.ButtonDownLocation;
            setup.Mouse.ButtonDownTime = DateTime.UtcNow;
            setup.Mouse.IsButtonDown = true;
            // Capturing the mouse keeps move and up events arriving when the pointer leaves the
            // image.
            Mouse.Capture(image);

            // SelectTool returns the cursor for the position; Tools.Current may stay null when no
            // tool applies.
            Cursor = Tools.SelectTool(setup.Mouse.ButtonDownLocation);
            if (Tools.Current != null)
            {
                Tools.Current.MouseDown(setup.Mouse.ButtonDownLocation);
            }
            TranslationStarted?.Invoke(this, new EventArgs());
        }

        private void OnTranslationCompleted(PointF position)
        {
            setup.Mouse.CurrentLocation = position;
            setup.Mouse.IsButtonDown = false;
            if (Mouse.Captured == image)
            {
                Mouse.Capture(null);
            }

            // With no active tool, the method returns here and TranslationCompleted is not raised.
            if (Tools.Current == null)
            {
                return;
            }

            Tools.Current.MouseUp(setup.Mouse.CurrentLocation);

            // This must run while Tools.Current is still set. An ImageTool change needs freshly
            // sampled data, while other tools only need a repaint.
            HandleCenterImageClick();
            if (Tools.Current is ImageTool)
            {
                UpdateData();
            }
            else
            {
                Paint();
            }
            Tools.Current = null;
            Cursor = Tools.GetCursor(setup.Mouse.CurrentLocation);
            TranslationCompleted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// With an active tool, the move is forwarded to it. Without one, only the hover cursor is
        /// updated. TranslationDelta is raised in both cases.
        /// </summary>
        private void OnTranslationDelta(PointF position)
        {
            setup.Mouse.CurrentLocation = position;
            if (Tools.Current != null)
            {
                Tools.Current.MouseMoved(setup.Mouse.CurrentLocation);
                if (Tools.Current is ImageTool)
                {
                    UpdateData();
                }
                else
                {
                    Paint();
                }
            }
            else
            {
                Cursor = Tools.GetCursor(setup.Mouse.CurrentLocation);
            }
            TranslationDelta?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the condition is multi-touch, or an ImageTool
        /// click that moved under 10 px on each axis within 300 ms. Such a click is then replayed
        /// as a press at the release point and a release at the window centre.
        /// </summary>
        private void HandleCenterImageClick()
        {
            var diff = (setup.Mouse.CurrentLocation - setup.Mouse.ButtonDownLocation.ToSizeF()).ToSizeF();
            if (multiTouch || Tools.Current is ImageTool && Math.Abs(diff.Width) < 10 && Math.Abs(diff.Height) < 10 && (DateTime.UtcNow - setup.Mouse.ButtonDownTime).TotalMilliseconds < 300)
            {
                Tools.Current.MouseDown(setup.Mouse.CurrentLocation);
                Tools.Current.MouseUp(setup.Sizes.Window.ToRectangleF().GetCenter());
            }
        }

        #endregion


        #region Drop

        public event EventHandler<DragEventArgs> DragEnterOccured;

        private void imageGrid_DragEnter(object sender, DragEventArgs e)
        {
            DragEnterOccured?.Invoke(sender, e);
        }

        /// <summary>
        /// Forwarding DragOver as a drag-enter lets subscribers update the drop effect throughout
        /// the drag.
        /// </summary>
        private void imageGrid_DragOver(object sender, DragEventArgs e)
        {
            imageGrid_DragEnter(sender, e);
        }

        public event EventHandler<DragEventArgs> DropOccured;

        private void imageGrid_Drop(object sender, DragEventArgs e)
        {
            DropOccured?.Invoke(sender, e);
        }
        #endregion
    }
}
