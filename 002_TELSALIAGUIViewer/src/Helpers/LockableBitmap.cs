using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace TELSALIA.GUI.Viewer.Helpers
{
    /// <summary>
    /// A 24 bpp bitmap (3 bytes per pixel, B-G-R) whose bits can be locked for direct access
    /// through Data. Unlock does nothing when the bitmap is not locked.
    /// </summary>
    public class LockableBitmap : IDisposable
    {
        public Bitmap Image { get; private set; }

        public BitmapData Data { get; private set; }

        public bool Locked => Data != null;

        public bool IsEmpty => Image == null;

        public void Lock(ImageLockMode mode)
        {
            Data = Image.LockBits(new Rectangle(0, 0, Image.Width, Image.Height), mode, PixelFormat.Format24bppRgb);
        }

        public void Unlock()
        {
            if (Locked)
            {
                Image.UnlockBits(Data);
                Data = null;
            }
        }

        public void CreateImage(int width, int height)
        {
            SetImage(new Bitmap(width, height, PixelFormat.Format24bppRgb));
        }

        /// <summary>
        /// Takes ownership of the bitmap and disposes the previous one.
        /// </summary>
        public void SetImage(Bitmap image)
        {
            ClearImage();
            Image = image;
        }

        public void ClearImage()
        {
            Unlock();
            Image?.Dispose();
            Image = null;
        }

        public void Dispose()
        {
            ClearImage();
        }
    }
}
