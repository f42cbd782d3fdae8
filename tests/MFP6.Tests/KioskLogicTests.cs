using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using SmartWorks_MFP6;
using Xunit;

namespace MFP6.Tests
{
    // The kiosk's (005) classes that need no WPF and no App, through their own code.
    public class KioskLogicTests
    {
        private static readonly Assembly Kiosk = typeof(Hash).Assembly;

        private static object CallInternal(string type, string method, params object[] args)
        {
            try
            {
                return Kiosk.GetType("SmartWorks_MFP6." + type, true)
                    .GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void PasswordChecksAgainstItsHashOnly()
        {
            Hash hash = new Hash();
            byte[] salt;
            byte[] stored = hash.HashPassword("kiosk pin 4711", out salt);

            Assert.True(hash.CheckHashPassword("kiosk pin 4711", salt, stored));
            Assert.False(hash.CheckHashPassword("kiosk pin 4712", salt, stored));
            Assert.False(hash.CheckHashPassword("kiosk pin 4711", new byte[salt.Length], stored));
        }

        [Fact]
        public void EncryptedStreamComesBackWithItsPasswordOnly()
        {
            byte[] plain = Encoding.UTF8.GetBytes("<SaveSettings><user>admin</user></SaveSettings>");
            MemoryStream encrypted = new MemoryStream();
            CallInternal("EncryptStream", "Encrypt", new MemoryStream(plain), encrypted, "secret");

            MemoryStream decrypted = new MemoryStream();
            CallInternal("EncryptStream", "Decrypt", new MemoryStream(encrypted.ToArray()), decrypted, "secret");
            Assert.Equal(plain, decrypted.ToArray());

            Assert.ThrowsAny<CryptographicException>(() =>
                CallInternal("EncryptStream", "Decrypt", new MemoryStream(encrypted.ToArray()), new MemoryStream(), "wrong"));
        }

        [Fact]
        public void RotationMapsIntoTheRotatedImageAndBack()
        {
            Size image = new Size(100, 50);

            // at 90° the 100x50 image becomes 50x100: its top right corner is the bottom right one
            PointF corner = RotationHelper.ToRotatedCoordinates(new PointF(100, 0), 90, false, false, image);
            Assert.Equal(50, corner.X, 3);
            Assert.Equal(100, corner.Y, 3);

            // any angle, with mirroring, maps back to where it came from
            foreach (double angle in new[] { 90.0, 180.0, 270.0, -135.0, 3.5 })
            {
                PointF p = new PointF(20, 30);
                PointF back = RotationHelper.FromRotatedCoordinates(
                    RotationHelper.ToRotatedCoordinates(p, angle, true, true, image), angle, true, true, image);
                Assert.Equal(p.X, back.X, 2);
                Assert.Equal(p.Y, back.Y, 2);
            }

            Assert.Equal(-90, RotationHelper.NormalizeDegrees(270));
            Assert.Equal(180, RotationHelper.NormalizeDegrees(540));

            RectangleF turned = RotationHelper.RectToRotatedCoordinates(new RectangleF(10, 10, 40, 20), 270, 0, false, false, image);
            Assert.Equal(20, turned.Width, 3);
            Assert.Equal(40, turned.Height, 3);
        }

        [Fact]
        public void DeskewRectFitsInsideTheSkewedPage()
        {
            RectangleF bounds = new RectangleF(100, 50, 2000, 3000);

            Assert.Equal(bounds, (RectangleF)CallInternal("DeskewHelper", "FindAutoDeskewRect", bounds, 0.0));

            foreach (double angle in new[] { 2.0, -2.0 })
            {
                RectangleF r = (RectangleF)CallInternal("DeskewHelper", "FindAutoDeskewRect", bounds, angle);
                Assert.True(r.Width < bounds.Width && r.Height < bounds.Height);
                Assert.True(r.Width > bounds.Width * 0.9 && r.Height > bounds.Height * 0.9);
                Assert.Equal(bounds.X + bounds.Width / 2, r.X + r.Width / 2, 1);
                Assert.Equal(bounds.Y + bounds.Height / 2, r.Y + r.Height / 2, 1);
            }

            // a page skewed the other way is cut to the same size
            RectangleF clockwise = (RectangleF)CallInternal("DeskewHelper", "FindAutoDeskewRect", bounds, 2.0);
            RectangleF anticlockwise = (RectangleF)CallInternal("DeskewHelper", "FindAutoDeskewRect", bounds, -2.0);
            Assert.Equal(clockwise.Width, anticlockwise.Width, 1);
            Assert.Equal(clockwise.Height, anticlockwise.Height, 1);

            // past the diagonal's angle the corners can't be placed on the page's edges
            object[] args = { 0.0, 0.0, 0.0, 0.0, 40.0, 2000.0, 3000.0 };
            Assert.False((bool)CallInternal("DeskewHelper", "FindDeskewRectPoints", args));
        }

        [Fact]
        public void PrinterStatusChangesOnlyWhenAValueDoes()
        {
            PrinterStatus status = new PrinterStatus();

            status.SetPrinterStatus(PRINTERSTATUS.PRINTER_ON_LINE, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE);
            Assert.True(status.HasChanged());

            status.SetPrinterStatus(PRINTERSTATUS.PRINTER_ON_LINE, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE);
            Assert.False(status.HasChanged());

            status.SetPrinterStatus(PRINTERSTATUS.PRINTER_ON_LINE, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 17);
            Assert.True(status.HasChanged());
            Assert.Equal(17, status.currentPrinterError);

            status.SetPrinterStatus(PRINTERSTATUS.PRINTER_OFF_LINE, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 17);
            Assert.True(status.HasChanged());
            Assert.Equal(PRINTERSTATUS.PRINTER_ON_LINE, status.lastPrinterStatus);
        }
    }
}
