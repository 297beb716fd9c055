/*
 * Tests the image viewer control docked in a shown 800 x 600 form, using the sample TIFF or a JPEG
 * made from its first page. xUnit builds a new instance for each test, so every test gets a fresh
 * form and viewer, and Dispose tears them down. Mouse input is sent by reflection into the
 * viewer's single PictureBox. The viewer's events are logged in order to the events list. The
 * scroll bars' Value and LargeChange are read as the view's offset and visible span in image
 * pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbImageViewer;
using Xunit;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The image viewer control on a shown form, with the example's three-page 1240 x 1754 TIFF.
    /// </summary>
    public class ImageViewerTests : IDisposable
    {
        /// <summary>
        /// The path is resolved five folders up from the test assembly's folder, so it depends on
        /// how deep the build output sits.
        /// </summary>
        private static readonly string Sample = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(
            typeof(ImageViewerTests).Assembly.Location), "../../../../../DbImageViewer/example/sample.tif"));
        private readonly Form form = new Form();
        private readonly uctlImageViewer viewer = new uctlImageViewer();
        private readonly List<string> events = new List<string>();

        public ImageViewerTests()
        {
            form.ClientSize = new Size(800, 600);
            viewer.Dock = DockStyle.Fill;
            viewer.MultiPage = true;
            viewer.DisplayAnnotations = true;
            viewer.AnnotationCreated += (a, i) => events.Add("Created " + i);
            viewer.AnnotationDeleted += (a, i) => events.Add("Deleted " + i);
            viewer.ZoomRegionDrawn += () => events.Add("ZoomRegionDrawn");
            form.Controls.Add(viewer);
            // The form is shown and messages pumped so that handles exist and docking has sized
            // the viewer before any test measures it.
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Single throws unless the viewer has exactly one child of the type, so the tests rely on
        /// one PictureBox, one HScrollBar and one VScrollBar.
        /// </summary>
        private T Part<T>() where T : Control
        {
            return viewer.Controls.OfType<T>().Single();
        }

        private void Open()
        {
            string err = "";
            // On failure, err receives the viewer's reason, which becomes the assertion message.
            Assert.True(viewer.OpenImage(Sample, ref err), err);
            viewer.RefreshImage();
        }

        private void Mouse(string what, MouseButtons button, int x, int y)
        {
            // OnMouseDown, OnMouseMove and OnMouseUp are protected, so they are invoked directly.
            // The picture box then raises its mouse events without a real cursor or focus.
            // Coordinates are the picture box's client pixels.
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Part<PictureBox>(), new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        /// <summary>
        /// The drag sends only one move, straight to the end point, between the press and the
        /// release.
        /// </summary>
        private void Drag(int x1, int y1, int x2, int y2)
        {
            Mouse("Down", MouseButtons.Left, x1, y1);
            Mouse("Move", MouseButtons.Left, x2, y2);
            Mouse("Up", MouseButtons.Left, x2, y2);
        }

        [Fact]
        public void MultiPageTiffCountsPagesAndPageIdxIsClamped()
        {
            Open();
            Assert.Equal(3, viewer.PagesCount);
            Assert.True(Part<PictureBox>().Visible);
            // The picture box is expected to fill the viewer's width minus the vertical bar, so
            // the vertical bar is taking its width.
            Assert.Equal(viewer.ClientSize.Width - Part<VScrollBar>().Width, Part<PictureBox>().Width);
            // Index 7 is past the last of 3 pages, and the refresh is expected to clamp it to 2.
            viewer.PageIdx = 7;
            Assert.True(viewer.RefreshImage());
            Assert.Equal(2, viewer.PageIdx);
            Assert.Equal(1240, viewer.ImageWidth);
        }

        [Fact]
        public void SinglePageJpegOpensAsOnePage()
        {
            string jpeg = Path.Combine(Path.GetTempPath(), "imageviewer-test.jpg");
            // A Bitmap opened from the TIFF saves only its active first frame, so the JPEG is one
            // 1240 x 1754 page.
            using (Bitmap page = new Bitmap(Sample))
            {
                page.Save(jpeg, ImageFormat.Jpeg);
            }
            viewer.MultiPage = false;
            viewer.FileName = jpeg;
            Assert.True(viewer.RefreshImage());
            Assert.Equal(1, viewer.PagesCount);
            Assert.Equal(1754, viewer.ImageHeight);
        }

        [Theory]
        [InlineData("")]
        [InlineData("no-such-image.tif")]
        public void BadFileNameWarns(string name)
        {
            string shown = null;
            // OpenImage shows a modal box that blocks this thread. The modal loop still pumps this
            // WinForms timer, so every 200 ms the Tick handler looks for the box by its caption,
            // records it and closes it.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Open Image");
                if (box == null) return;
                shown = box.Text;
                box.Close();
            };
            closer.Start();
            string err = "";
            Assert.False(viewer.OpenImage(name, ref err));
            closer.Dispose();
            Assert.Equal("Open Image", shown);
            // -1 is the expected width when no image is loaded.
            Assert.Equal(-1, viewer.ImageWidth);
        }

        [Fact]
        public void ZoomByActualSizeAndFitToWidthSetTheScale()
        {
            Open();
            HScrollBar bar = Part<HScrollBar>();
            int width = Part<PictureBox>().ClientSize.Width;
            viewer.ActualSize();
            // At actual size the visible span equals the picture box width in image pixels. After
            // ZoomBy(2), a 600-pixel-wide box would show 300.
            Assert.Equal(width, bar.LargeChange);
            viewer.ZoomBy(2F);
            Assert.Equal(width / 2, bar.LargeChange);
            // A factor this small is expected to leave the scale where it was.
            viewer.ZoomBy(0.001F);
            Assert.Equal(width / 2, bar.LargeChange);
            viewer.FitToWidth();
            // Fitting to width shows the whole 1240-pixel image width; the range allows one pixel
            // of rounding.
            Assert.InRange(bar.LargeChange, 1239, 1240);
        }

        [Fact]
        public void ScrollingMovesTheViewToTheBarValue()
        {
            Open();
            viewer.ActualSize();
            HScrollBar bar = Part<HScrollBar>();
            // OnScroll is protected. A ThumbPosition then EndScroll at 150 mimics dragging the
            // thumb there, and the value must survive the refresh.
            MethodInfo scroll = typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance);
            scroll.Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, 150) });
            scroll.Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.EndScroll, 150) });
            viewer.RefreshImage();
            Assert.Equal(150, bar.Value);
        }

        [Fact]
        public void BandingARegionZoomsToIt()
        {
            Open();
            // At the initial scale, about three image pixels map to each screen pixel. So the
            // band's corner at (100, 100) becomes scroll position 300 on both bars, and the zoomed
            // view shows less than 800 pixels across.
            Drag(100, 100, 300, 250);
            Assert.Equal(new[] { "ZoomRegionDrawn" }, events);
            Assert.Equal(300, Part<HScrollBar>().Value);
            Assert.Equal(300, Part<VScrollBar>().Value);
            Assert.True(Part<HScrollBar>().LargeChange < 800);
            // Turning FitPage back on is expected to return the view to the left edge.
            viewer.FitPage = true;
            viewer.RefreshImage();
            Assert.Equal(0, Part<HScrollBar>().Value);
        }

        [Fact]
        public void RotatingSwapsWidthAndHeight()
        {
            Open();
            // Turning right swaps the axes, so the horizontal maximum becomes the 1754 height and
            // the vertical one the 1240 width.
            viewer.Rotate(true);
            Assert.Equal(uctlImageViewer.RotationEnums.ROTATE_RIGHT, viewer.Rotation);
            Assert.Equal(1754, Part<HScrollBar>().Maximum);
            Assert.Equal(1240, Part<VScrollBar>().Maximum);
            // Two left turns from right pass through no rotation and end at left.
            viewer.Rotate(false);
            viewer.Rotate(false);
            Assert.Equal(uctlImageViewer.RotationEnums.ROTATE_LEFT, viewer.Rotation);
        }

        [Fact]
        public void DrawnAnnotationIsCreatedThenDeletedWithEvents()
        {
            Open();
            viewer.BandingMode = uctlImageViewer.BandingEnums.ADDEDIT;
            // A HIGHLIGHT drawing is expected to be stored with the RECTTRANSPARENT type code.
            viewer.NewAnnotationMode = uctlImageViewer.AnnotationEnum.HIGHLIGHT;
            Drag(100, 100, 300, 250);
            Annotation drawn = viewer.Annotations.Single();
            Assert.Equal((int)uctlImageViewer.AnnotationEnum.RECTTRANSPARENT, drawn.Type);
            // The 200-screen-pixel-wide drag maps to about 600 image pixels at the initial scale
            // of about three to one.
            Assert.InRange(drawn.Width, 599, 601);
            // Deleting by index is expected to flag the annotation as Deleted and raise
            // AnnotationDeleted with that index.
            viewer.Delete(0);
            Assert.True(drawn.Deleted);
            Assert.Equal(new[] { "Created 0", "Deleted 0" }, events);
        }

        [Fact]
        public void DeleteBySelectionOrNameAndClear()
        {
            Open();
            viewer.BandingMode = uctlImageViewer.BandingEnums.EDITONLY;
            // The context menu is turned off so the right clicks below do not open a menu that
            // would block the test.
            viewer.AnnotationContextMenu = false;
            // In image pixels, these boxes cover 300 to 600 and 900 to 1200. At about three to
            // one, screen point (150, 150) falls inside the first box.
            viewer.Annotations.Add(new Annotation { Left = 300, Top = 300, Width = 300, Height = 300 });
            viewer.Annotations.Add(new Annotation { Left = 900, Top = 900, Width = 300, Height = 300 });
            Mouse("Down", MouseButtons.Right, 150, 150);
            Mouse("Up", MouseButtons.Right, 150, 150);
            Drag(350, 500, 350, 500);
            viewer.Delete();
            Mouse("Down", MouseButtons.Right, 150, 150);
            Mouse("Up", MouseButtons.Right, 150, 150);
            viewer.Delete();
            viewer.Delete("2");
            viewer.Delete("nobody");
            // Across the four delete calls, only two Deleted events are expected, in index order.
            Assert.Equal(new[] { "Deleted 0", "Deleted 1" }, events);
            viewer.ClearAnnotations();
            Assert.Empty(viewer.Annotations);
        }

        [Fact]
        public void HotTrackingHighlightsOnlyFlaggedAnnotations()
        {
            Open();
            viewer.BandingMode = uctlImageViewer.BandingEnums.ADDEDIT;
            viewer.HighlightAnnotations = true;
            Annotation flagged = new Annotation { Left = 300, Top = 300, Width = 300, Height = 300, Highlight = true };
            Annotation plain = new Annotation { Left = 900, Top = 900, Width = 300, Height = 300 };
            viewer.Annotations.Add(flagged);
            viewer.Annotations.Add(plain);
            // A move with no button at (150, 150) is over the flagged box, about image (450, 450),
            // so it lights up.
            Mouse("Move", MouseButtons.None, 150, 150);
            Assert.True(flagged.IsHighlighted);
            // Screen (350, 350), about image (1050, 1050), is over the unflagged box. The flagged
            // box loses its highlight, and the unflagged one never gets one.
            Mouse("Move", MouseButtons.None, 350, 350);
            Assert.False(flagged.IsHighlighted);
            Assert.False(plain.IsHighlighted);
        }
    }
}
