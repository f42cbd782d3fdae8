using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TELSALIA.GUI.Viewer.Helpers
{
    /// <summary>
    /// The window's picture: a WPF bitmap whose pixels are also a 24 bpp GDI+ bitmap, so the tools
    /// draw with Graphics or write the bits directly and Refresh shows the result. Its methods
    /// run on the UI thread. The WPF bitmap stays locked between refreshes.
    /// </summary>
    public class FastImage : IDisposable
    {
        private WriteableBitmap writeable;

        public ImageSource Source => writeable;

        public LockableBitmap Bitmap { get; } = new LockableBitmap();

        public Graphics Graphics { get; private set; }

        /// <summary>
        /// Makes a new buffer when the whole-pixel size changed. Returns true when it did, so the
        /// caller shows the new Source.
        /// </summary>
        public bool UpdateSize(SizeF size)
        {
            int width = (int)size.Width;
            int height = (int)size.Height;
            if (width < 1 || height < 1 || (writeable != null && writeable.PixelWidth == width && writeable.PixelHeight == height))
            {
                return false;
            }

            ReleaseBuffer();
            writeable = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
            writeable.Lock();
            Bitmap.SetImage(new Bitmap(width, height, writeable.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writeable.BackBuffer));
            Graphics = Graphics.FromImage(Bitmap.Image);
            return true;
        }

        public void Refresh()
        {
            if (writeable == null)
            {
                return;
            }

            writeable.AddDirtyRect(new Int32Rect(0, 0, writeable.PixelWidth, writeable.PixelHeight));
            writeable.Unlock();
            writeable.Lock();
        }

        private void ReleaseBuffer()
        {
            Graphics?.Dispose();
            Graphics = null;
            Bitmap.ClearImage();
            writeable?.Unlock();
            writeable = null;
        }

        public void Dispose()
        {
            ReleaseBuffer();
        }
    }
}
