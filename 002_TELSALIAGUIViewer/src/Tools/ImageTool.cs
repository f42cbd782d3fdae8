/*
 * Receives a rendered page from a native chain row by row, through callbacks registered in the
 * constructor. OpenPage locks bitmapTransfer, SubmitLine copies rows into it, and ClosePage pads
 * any missing rows and hands a clone to bitmapPaint under bitmapLock. Paint and GetAverageColor
 * read bitmapPaint under the same lock. UpdateData asks the chain for a new render of the visible
 * part of the image at the current zoom, rotation and mirror setting. Dragging the mouse in
 * Enabled mode pans Setup.Sizes.ImageSelection. All pixel arithmetic assumes 3 bytes per pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Ctx.Errors;
using CtxLog;
using TELSALIA.GUI.Viewer.Helpers;
using TELSALIA.GUI.Viewer.PInvoke;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Memory;
using TELSALIA.GUI.Viewer.ExtensionMethods;

namespace TELSALIA.GUI.Viewer.Tools
{
  public class ImageTool : BaseTool, IDisposable
  {
    /// <summary>To detect redundant calls</summary>
    private bool disposed;

    /// <summary>
    /// bitmapPaint is the displayed and sampled image and is only touched under bitmapLock.
    /// bitmapTransfer is filled by the page callbacks and is only handed over as a clone.
    /// </summary>
    private readonly LockableBitmap bitmapPaint = new LockableBitmap();
    private readonly object bitmapLock = new object();
    private readonly LockableBitmap bitmapTransfer = new LockableBitmap();

    /// <summary>
    /// headerTransfer keeps the page size from OpenPage. currentLine counts the rows submitted
    /// since then, including any beyond the announced length.
    /// </summary>
    private ImageTransferHeader headerTransfer;
    private int currentLine;

    /// <summary>
    /// This is a snapshot of the selection taken at mouse-down. Each drag offset is applied to it,
    /// so moves replace each other instead of adding up.
    /// </summary>
    private RectangleF mouseDownImageSelection;

    ~ImageTool()
    {
      this.Dispose(false);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The managed bitmaps are disposed only through Dispose(), not from the finalizer. The flag
    /// makes repeated calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (this.disposed)
        return;
      if (disposing)
        this.DisposeManagedResources();
      this.DisposeUnmanagedResources();
      this.disposed = true;
    }

    private void DisposeManagedResources()
    {
      this.bitmapPaint.Dispose();
      this.bitmapTransfer.Dispose();
    }

    private void DisposeUnmanagedResources()
    {
    }

    public ImageTool(Setup setup)
      : base(setup)
    {
      // Only Disabled and Enabled are allowed, so setting any Active mode on this tool throws
      // ArgumentException.
      this.ValidToolModes = new System.Collections.Generic.List<ToolModeType>()
        {
          ToolModeType.Disabled,
          ToolModeType.Enabled
        };
      this.DefaultToolMode = ToolModeType.Disabled;

      // The native side calls these delegates to deliver a page: open, then one call per row, then
      // close or cancel.
      setup.ViewerOptions.callbackOptions.callbackOpenPage = OpenPage;
      setup.ViewerOptions.callbackOptions.callbackSubmitLine = SubmitLine;
      setup.ViewerOptions.callbackOptions.callbackClosePage = ClosePage;
      setup.ViewerOptions.callbackOptions.callbackCancelPage = CancelPage;
    }

    public string IccSource
    {
      set
      {
        // A null or empty value, or a path that exists, is stored as given, with null stored as
        // "". Anything else is tried as a file name inside the system colour directory. If that
        // file is also missing, the error is logged and "" is stored.
        if (string.IsNullOrEmpty(value) || File.Exists(value))
        {
          this.Setup.IccSource = value ?? "";
          return;
        }
        string path1 = NativeMethods.GetColorDirectory();
        string str = value ?? "";
        string path = Path.Combine(path1, str);
        if (File.Exists(path))
        {
          this.Setup.IccSource = path;
        }
        else
        {
          Log.WriteLine(Log.Level.LOG_ERROR, string.Format("Unable to find ICC file ({0})", str));
          this.Setup.IccSource = "";
        }
      }
    }

    public RectangleF ViewedCoordinates => this.Setup.Sizes.ImageSelection;

    public RectangleF FullCoordinates => new RectangleF(PointF.Empty, this.Setup.Sizes.Image);

    public Color GetAverageColor(Rectangle bitmapCoordinates)
    {
      lock (this.bitmapLock)
      {
        try
        {
          this.bitmapPaint.Lock(ImageLockMode.ReadOnly);
          int stride = this.bitmapPaint.Data.Stride;
          int width = this.bitmapPaint.Data.Width;
          int height = this.bitmapPaint.Data.Height;
          // Copies stride × height bytes of the locked bitmap into a managed array, which the
          // static overload then indexes by row and column.
          byte[] destination = new byte[System.Math.Abs(stride * height)];
          Marshal.Copy(this.bitmapPaint.Data.Scan0, destination, 0, destination.Length);

          int stride1 = stride;
          
          // Location is clamped into the bitmap first. Size is then clamped using the new Left and
          // Top, so the area is at least 1×1. Example: with width 100, Left 150 becomes 99 and the
          // width becomes min(1, …) = 1. With Left −5 and Width 10, Left becomes 0 and the width
          // stays 10. The division in the static overload is therefore never by zero.
          bitmapCoordinates.Location = new Point(System.Math.Min(width - 1, System.Math.Max(0, bitmapCoordinates.Left)), System.Math.Min(height - 1, System.Math.Max(0, bitmapCoordinates.Top)));
                    bitmapCoordinates.Size = new Size(System.Math.Min(width - bitmapCoordinates.Left, System.Math.Max(1, bitmapCoordinates.Width)), System.Math.Min(height - bitmapCoordinates.Top, System.Math.Max(1, bitmapCoordinates.Height)));
          return ImageTool.GetAverageColor(ref destination, bitmapCoordinates, stride1);
        }
        catch (Exception ex)
        {
          Log.LogException(ex);
          return this.Setup.Colors.Background;
        }
        finally
        {
          this.bitmapPaint.Unlock();
        }
      }
    }

    /// <summary>
    /// Sums the three bytes of each pixel, at row × stride + 3 × column. Bytes 0 to 2 of a 24-bit
    /// GDI+ pixel are blue, green and red, so index 2 becomes R and index 0 becomes B. Integer
    /// division truncates. Example: first bytes 10 and 21 over 2 pixels give a blue of 15.
    /// </summary>
    private static Color GetAverageColor(ref byte[] arr, Rectangle coordinates, int stride)
    {
      long[] numArray = new long[3];
      for (int top = coordinates.Top; top < coordinates.Bottom; ++top)
      {
        for (int left = coordinates.Left; left < coordinates.Right; ++left)
        {
          int num = top * stride + 3 * left;
          for (int index = 0; index < 3; ++index)
            numArray[index] += (long) arr[num + index];
        }
      }
      int num1 = coordinates.Width * coordinates.Height;
      return Color.FromArgb((int) (numArray[2] / (long) num1), (int) (numArray[1] / (long) num1), (int) (numArray[0] / (long) num1));
    }

    internal void ClearData()
    {
      lock (this.bitmapLock)
        this.bitmapPaint.ClearImage();
    }

    internal bool UpdateData(float samplingFactor)
    {
      // The request covers only the part of the selection that lies inside the image. An empty
      // overlap needs no render and counts as success.
      RectangleF update = this.Setup.Sizes.ImageSelection.AddIntersect(this.Setup.Sizes.Image.ToRectangleF());
      if ((double) update.Height == 0.0 || (double) update.Width == 0.0)
        return true;
      ViewerChainPageOptions pageOptions = this.GetPageOptions(update, samplingFactor);
      // The native send result is wrapped in CtxResult. Any non-OK code is logged with its module
      // and value, and the method returns false.
      uint code = this.Setup.ViewerOptions.functions.functionSendPage(this.Setup.ViewerOptions.functions.handle, ref pageOptions);
      CtxResult result = new CtxResult(code);
      if (result != CtxResult.OK)
        Log.WriteLine(Log.Level.LOG_ERROR, string.Format("Error during UpdateData ({0}-{1})", result.Module, result.Value));
      return result == CtxResult.OK;
    }

    private ViewerChainPageOptions GetPageOptions(RectangleF update, float samplingFactor)
    {
      float zoom = this.Setup.Filters.Zoom;
      // samplingFactor is clamped to min(factor, 1/zoom) and then raised to at least 1. Example:
      // zoom 0.25 and factor 8 give 4, so the reader scale is 1 and outputScale is 0.25. At zoom 1
      // or above, the factor is always 1.
      samplingFactor = System.Math.Max(1f, System.Math.Min(samplingFactor, 1f / this.Setup.Filters.Zoom));
      ViewerChainPageOptions viewerChainPageOptions = ViewerChainPageOptions.Default;
      viewerChainPageOptions.readerOptions.Area = update;
      viewerChainPageOptions.readerOptions.scale = zoom * samplingFactor;
      viewerChainPageOptions.readerOptions.RotateInRadians = (double) this.Setup.Filters.RotationInRadians;
      viewerChainPageOptions.readerOptions.horizontalFlip = this.Setup.Filters.Mirror;
      viewerChainPageOptions.outputScale = 1f / samplingFactor;
      return viewerChainPageOptions;
    }

    /// <summary>
    /// Only 24-bit colour (CM_COLOR_24_BIT) is accepted; any other depth gets a non-OK code and nothing is allocated. On
    /// success bitmapTransfer stays locked for writing until ClosePage or CancelPage.
    /// </summary>
    private uint OpenPage(ImageTransferHeader header)
    {
      this.headerTransfer = header;
      if (header.colorDepth != ColorDepthType.CM_COLOR_24_BIT)
      {
        Log.WriteLine(Log.Level.LOG_ERROR, string.Format("Invalid color depth ({0})", header.colorDepth));
        return 16777215U;
      }
      // Each later SubmitLine call writes the row at currentLine × stride in this bitmap.
      this.bitmapTransfer.CreateImage(header.width, header.length);
      this.bitmapTransfer.Lock(ImageLockMode.WriteOnly);
      this.currentLine = 0;
      return CtxResult.OK.Code;
    }

    private uint SubmitLine(IntPtr buffer, int length)
    {
      // Rows past the announced length are counted but not copied. A row copies exactly the given
      // number of bytes.
      if (this.currentLine < this.headerTransfer.length)
        NativeMethods.RtlCopyMemory(IntPtr.Add(this.bitmapTransfer.Data.Scan0, this.currentLine * this.bitmapTransfer.Data.Stride), buffer, new UIntPtr((uint) length));
      ++this.currentLine;
      return CtxResult.OK.Code;
    }

    private uint ClosePage()
    {
      // If there is no lock, because the depth was rejected or the page was already closed or
      // cancelled, there is nothing to hand over.
      if (!this.bitmapTransfer.Locked)
        return CtxResult.OK.Code;
      // Missing rows are filled with 0xFF over 3 × width bytes, which is white in 24-bit. Surplus
      // rows are only logged.
      if (this.currentLine != this.headerTransfer.length)
      {
        Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Wrong length received ({0} != {1})", this.currentLine, this.headerTransfer.length));
        while (this.currentLine < this.headerTransfer.length)
        {
          int left = this.currentLine * this.bitmapTransfer.Data.Stride;
          NativeMethods.RtlFillMemory(IntPtr.Add(this.bitmapTransfer.Data.Scan0, left), (uint) (3 * this.headerTransfer.width), byte.MaxValue);
          ++this.currentLine;
        }
      }
      // The bitmap is unlocked before cloning. The clone then goes to bitmapPaint under the lock,
      // which leaves bitmapTransfer free for the next page.
      this.bitmapTransfer.Unlock();
      lock (this.bitmapLock)
        this.bitmapPaint.SetImage((Bitmap) this.bitmapTransfer.Image.Clone());
      return CtxResult.OK.Code;
    }

    private uint CancelPage()
    {
      this.bitmapTransfer.Unlock();
      return CtxResult.OK.Code;
    }

    /// <summary>
    /// The tool takes the mouse only when Enabled, and it leaves the cursor unchanged.
    /// </summary>
    public override bool WantMouse(PointF point, ref ViewerCursorType cursor) => this.ToolMode == ToolModeType.Enabled;

    public override void MouseDown(PointF point) => this.mouseDownImageSelection = this.Setup.Sizes.ImageSelection;

    public override void MouseMoved(PointF point)
    {
      // The offset is press point minus current point, so dragging right shifts the selection left
      // and the content follows the pointer.
      PointF pixel = Setup.Mouse.ButtonDownLocation - point.ToSizeF();
      pixel = pixel.Window2ImageSelectionCoordinates(this.Setup.Sizes);
      
      this.Setup.Sizes.ImageSelection = this.mouseDownImageSelection.AddOffset(pixel);
    }

    public override void Paint(FastImage image)
    {
      if (!this.Visible)
        return;
      // Every byte, padding included, is set to the background's green value, so the cleared area
      // is the grey (G, G, G).
      ImageTool.ClearBackground(image.Bitmap, this.Setup.Colors.Background.G);
      lock (this.bitmapLock)
      {
        // Before the first page has arrived, only the cleared background is drawn.
        if (this.bitmapPaint.IsEmpty)
          return;
        RectangleF windowSize = this.Setup.Sizes.Window.ToRectangleF();

        // The whole image is mapped to window coordinates and clipped to the window.
        RectangleF image2Window = new RectangleF(PointF.Empty, this.Setup.Sizes.Image).Image2WindowCoordinates(this.Setup.Sizes);
        
        RectangleF clippedImageRect = image2Window.AddIntersect(windowSize);
        RectangleF newImageR = clippedImageRect;
        // The received bitmap is aligned so its bottom-right corner meets the clipped rectangle's
        // bottom-right corner. Its size is always the bitmap size. Example: a clipped area of
        // (0,0,800,600) with a 780×600 bitmap gives (20,0,780,600).
        float newLeft = (float) ((double) newImageR.Left + ((double) newImageR.Width - (double) this.bitmapPaint.Image.Width));
        float newTop = (float) ((double) newImageR.Top + ((double) newImageR.Height - (double) this.bitmapPaint.Image.Height));
        float newWidth = newImageR.Width - (newImageR.Width - (float) this.bitmapPaint.Image.Width);
        float newHeight = newImageR.Height - (newImageR.Height - (float) this.bitmapPaint.Image.Height);
        
        RectangleF inputCoord = new RectangleF(newLeft, newTop, newWidth, newHeight);
        
        RectangleF clippedWindowRect = inputCoord.AddIntersect(windowSize);
        
        // This is the source offset inside bitmapPaint where the visible part starts. Example: if
        // inputCoord.Left is −30 and the clipped Left is 0, copying starts at bitmap column 30.
        RectangleF outputCoord = new RectangleF(clippedWindowRect.Left - inputCoord.Left, clippedWindowRect.Top - inputCoord.Top, (float) this.bitmapPaint.Image.Width, (float) this.bitmapPaint.Image.Height);
        
        // The destination is the visible rectangle in the window bitmap, and the source starts at
        // outputCoord in bitmapPaint.
        ImageTool.CopyImage(image.Bitmap, clippedWindowRect.ToRectangle(), this.bitmapPaint, outputCoord.ToRectangle());
      }
    }

    private static void ClearBackground(LockableBitmap output, byte color)
    {

      output.Lock(ImageLockMode.WriteOnly);
      try
      {
        int stride = output.Data.Stride; // Line width in bytes (3 bytes per pixel for rgb)
        int height = output.Data.Height;
        checked
        {
          // In the checked context, an overflowing or negative byte count throws instead of
          // wrapping.
          uint length = (uint) (stride * height);
          NativeMethods.RtlFillMemory(output.Data.Scan0, length, color);
        }

        
      }
      finally
      {
        output.Unlock();
      }
    }

    /// <summary>
    /// Copies min(width) × min(height) pixels row by row, 3 bytes each. Both bitmaps are locked for
    /// the copy and unlocked in finally.
    /// </summary>
    private static void CopyImage(LockableBitmap output, Rectangle outputCoordinates, LockableBitmap input, Rectangle inputCoordinates)
    {
      input.Lock(ImageLockMode.ReadOnly);
      output.Lock(ImageLockMode.WriteOnly);

      try
      {
        Rectangle inputCoord = inputCoordinates;
        Rectangle outputCoord = outputCoordinates;

        // width (max = available destination space)
        int width = System.Math.Min(inputCoord.Width, outputCoord.Width);

        // height (max = available destination space)
        int height = System.Math.Min(inputCoord.Height, outputCoord.Height);
        
        // 3 bytes per pixel (24 bit)
        const int bytesPerPixel = 3;

        IntPtr scan0 = input.Data.Scan0; // pointer to the starting byte of the source

        int sourceYOffset = input.Data.Stride * inputCoord.Y; // offset of source in bytes from start of image data

        int sourceXOffset = bytesPerPixel * inputCoord.X; // offset of source in bytes from start of row

        IntPtr source = IntPtr.Add(scan0, sourceYOffset + sourceXOffset); // pointer to starting byte of input.

        IntPtr destination = IntPtr.Add(output.Data.Scan0, output.Data.Stride * outputCoord.Y + bytesPerPixel * outputCoord.X); // pointer destination

        // This is the byte count per row, for example 780 pixels → 2340 bytes. The pointers then
        // advance by each bitmap's own stride, because the two strides can differ.
        UIntPtr intPtr = new UIntPtr((uint)(bytesPerPixel * width));   
        for (int index = 0; index < height; ++index)
        {
          NativeMethods.RtlCopyMemory(destination, source, intPtr);
          source = IntPtr.Add(source, input.Data.Stride);
          destination = IntPtr.Add(destination, output.Data.Stride);
        }
      }
      finally
      {
        input.Unlock();
        output.Unlock();
      }
    }
  }
}
