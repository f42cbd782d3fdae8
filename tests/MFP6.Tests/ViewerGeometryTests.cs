using System;
using System.Drawing;
using Ctx.Errors;
using TELSALIA.GUI.Viewer;
using TELSALIA.GUI.Viewer.ExtensionMethods;
using TELSALIA.GUI.Viewer.Helpers;
using TELSALIA.GUI.Viewer.Tools;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using Xunit;

namespace MFP6.Tests
{
    // 002's geometry (no WPF): the window <-> image mapping the tools draw and drag with, LineF
    // for the measure line, the rectangle rules of the frame tools, and the pages the image tool
    // takes from the chain.
    public class ViewerGeometryTests
    {
        // An 800x600 window showing the image area at (100, 50) of 400x300: zoom 2.
        private static ViewerSizes Zoom2() => new ViewerSizes
        {
            Window = new SizeF(800, 600),
            Image = new SizeF(1000, 700),
            ImageSelection = new RectangleF(100, 50, 400, 300),
        };

        [Fact]
        public void WindowAndImageCoordinatesMapThroughSelectionAndZoom()
        {
            var sizes = Zoom2();

            Assert.Equal(new PointF(200, 100), new PointF(200, 100).Window2ImageCoordinates(sizes));
            var frame = new RectangleF(150, 75, 100, 50);
            var window = frame.Image2WindowCoordinates(sizes);
            Assert.Equal(new RectangleF(100, 50, 200, 100), window);
            Assert.Equal(frame, window.Window2ImageCoordinates(sizes));
            Assert.Equal(new LineF(0, 0, 200, 100), new LineF(100, 50, 200, 100).Image2WindowCoordinates(sizes));
            // A drag is a size: scaled, not moved by the selection's origin.
            Assert.Equal(new SizeF(20, -10), new SizeF(40, -20).Window2ImageCoordinates(sizes));
        }

        [Fact]
        public void PanKeepsTheGrabbedImagePointUnderTheCursor()
        {
            // As ImageTool.MouseMoved pans: the selection moves by (press - current) in image units.
            var sizes = Zoom2();
            var press = new PointF(300, 200);
            var current = new PointF(420, 150);
            var grabbed = press.Window2ImageCoordinates(sizes);

            var offset = (press - current.ToSizeF()).Window2ImageSelectionCoordinates(sizes);
            sizes.ImageSelection = sizes.ImageSelection.AddOffset(offset);

            Assert.Equal(new RectangleF(40, 75, 400, 300), sizes.ImageSelection);
            Assert.Equal(grabbed, current.Window2ImageCoordinates(sizes));
        }

        [Fact]
        public void LineHasLengthAngleAndSegmentDistance()
        {
            var line = new LineF(new PointF(1, 2), new PointF(4, 6));
            Assert.Equal(5f, line.Length);
            Assert.Equal(Math.Atan2(4, 3), line.Angle, 10);
            Assert.Equal(Math.PI, new LineF(0, 0, -2, 0).Angle, 10);
            Assert.Equal(new LineF(3, 4, 6, 8), line + new SizeF(2, 2));

            var horizontal = new LineF(0, 0, 10, 0);
            Assert.Equal(3f, new PointF(5, 3).Distance(horizontal));
            // Beyond an end the distance is to that end, not to the infinite line.
            Assert.Equal(5f, new PointF(13, 4).Distance(horizontal));
            Assert.Equal(5f, new PointF(3, 4).Distance(new LineF(0, 0, 0, 0)));
            Assert.True(new LineF(2, 2, 2, 2).IsEmpty);
        }

        [Fact]
        public void NormalizeTurnsAFrameDraggedPastItsCornerOver()
        {
            // Dragging the south-east corner 140 left and 110 up from a 100x80 frame at (100, 80).
            var dragged = new RectangleF(100, 80, -40, -30);
            Assert.Equal(new RectangleF(60, 50, 40, 30), dragged.Normalize());
            Assert.Equal(new RectangleF(1, 2, 3, 4), new RectangleF(1, 2, 3, 4).Normalize());
        }

        [Fact]
        public void BookResizeGrabsTheNearestEdgeCornerOrSpine()
        {
            var book = new RectangleF(0, 0, 400, 300);
            var spine = new RectangleF(180, 0, 40, 300);

            Assert.Equal((MouseModeType.ResizeNW, ViewerCursorType.SizeNWSE), ResizeMode.CheckBook(new PointF(3, 4), book, spine));
            Assert.Equal((MouseModeType.ResizeSW, ViewerCursorType.SizeNESW), ResizeMode.CheckBook(new PointF(10, 295), book, spine));
            Assert.Equal((MouseModeType.ResizeN, ViewerCursorType.SizeNS), ResizeMode.CheckBook(new PointF(100, 2), book, spine));
            Assert.Equal((MouseModeType.ResizeE, ViewerCursorType.SizeWE), ResizeMode.CheckBook(new PointF(398, 150), book, spine));
            Assert.Equal((MouseModeType.SpineW, ViewerCursorType.SizeWE), ResizeMode.CheckBook(new PointF(178, 150), book, spine));
            Assert.Equal((MouseModeType.SpineE, ViewerCursorType.SizeWE), ResizeMode.CheckBook(new PointF(223, 150), book, spine));
        }

        [Fact]
        public void BookFrameFollowsATouchDragOfItsEdge()
        {
            var setup = new Setup();
            setup.Sizes.Window = new SizeF(800, 600);
            setup.Sizes.Image = new SizeF(800, 600);
            setup.Sizes.ImageSelection = new RectangleF(0, 0, 800, 600);
            var book = new BookTool(setup) { ImageCoordinates = new RectangleF(100, 100, 400, 300), SpineRadius = 20 };
            var mode = typeof(BaseTool).GetProperty("ToolMode");
            var cursor = ViewerCursorType.Arrow;
            // The shown frame is hit first, then Toolbox.SetToolMode puts it into touch resizing.
            mode.SetValue(book, ToolModeType.Enabled);
            Assert.True(book.WantMouse(new PointF(498, 250), ref cursor));
            mode.SetValue(book, ToolModeType.ActiveResize);
            Assert.True(book.WantMouse(new PointF(498, 250), ref cursor));
            book.MouseDown(new PointF(498, 250));
            book.MouseMoved(new PointF(540, 250));

            // The east edge goes to the pointer and the west edge mirrors it about the spine.
            Assert.Equal(new RectangleF(60, 100, 480, 300), book.ImageCoordinates);
        }

        [Fact]
        public void ImageToolTakesTheChainsTwentyFourBitPages()
        {
            var setup = new Setup();
            using (new ImageTool(setup))
            {
                var open = setup.ViewerOptions.callbackOptions.callbackOpenPage;
                var page = new ImageTransferHeader { colorDepth = ColorDepthType.CM_COLOR_24_BIT, width = 4, length = 2 };
                Assert.Equal(CtxResult.OK.Code, open(page));
                Assert.Equal(CtxResult.OK.Code, setup.ViewerOptions.callbackOptions.callbackCancelPage());

                page.colorDepth = ColorDepthType.CM_GRAY_8_BIT;
                Assert.NotEqual(CtxResult.OK.Code, open(page));
            }
        }
    }
}
