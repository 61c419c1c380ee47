using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace HScroller.Tests
{
    // Reaches the control's protected mouse handlers, as Windows Forms would call them.
    class TestScroller : HScroller
    {
        public void Down(int x) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0)); }
        public void Drag(int x) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, 5, 0)); }
        public void Up(int x) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0)); }
        public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }
    }

    public class HScrollerTests
    {
        // A stopped scroller of the given width holding one solid red image item.
        static TestScroller Scroller(int width, int imageWidth)
        {
            TestScroller s = new TestScroller();
            s.ScrollEnabled = false;
            s.timer.Interval = 10;
            s.Size = new Size(width, 20);
            Bitmap img = new Bitmap(imageWidth, 10);
            using (Graphics g = Graphics.FromImage(img))
                g.Clear(Color.Red);
            s.Items.Add(new ScrollingBoxImage(img));
            return s;
        }

        // The red runs the control draws across its middle row, as "first-last" columns.
        static List<string> Red(HScroller s)
        {
            Bitmap bmp = new Bitmap(s.Width, s.Height);
            s.DrawToBitmap(bmp, new Rectangle(0, 0, s.Width, s.Height));
            List<string> runs = new List<string>();
            int start = -1;
            for (int x = 0; x <= s.Width; x++)
            {
                bool red = x < s.Width && bmp.GetPixel(x, 10).ToArgb() == Color.Red.ToArgb();
                if (red && start < 0) start = x;
                if (!red && start >= 0) { runs.Add(start + "-" + (x - 1)); start = -1; }
            }
            return runs;
        }

        // Handles the ticks the timer sends to the control's thread for the given time.
        static void Pump(int ms)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (w.ElapsedMilliseconds < ms)
                Application.DoEvents();
        }

        // Runs the timer until StopWhenInt stops it.
        static void RunUntilStopped(HScroller s)
        {
            s.ScrollEnabled = true;
            Stopwatch w = Stopwatch.StartNew();
            while (s.ScrollEnabled && w.ElapsedMilliseconds < 10000)
                Application.DoEvents();
            Assert.False(s.ScrollEnabled);
        }

        [Fact]
        public void TimerScrollsInFromTheRightEdgeAndWrapsBehindTheLastCopy()
        {
            // Two copies at 60 and 95. After 100 ticks of 1 pixel the second is at -5, and the
            // first, wrapped 30 pixels behind it on tick 92 (while the second had yet to move), at 56.
            TestScroller s = Scroller(60, 30);
            s.StopWhenInt = 99;
            RunUntilStopped(s);
            Assert.Equal(new[] { "0-24", "56-59" }, Red(s));
        }

        [Fact]
        public void ScrollEnabledHoldsAndResumes()
        {
            TestScroller s = Scroller(100, 10);
            int tickThread = 0;
            s.timer.Elapsed += delegate { tickThread = Thread.CurrentThread.ManagedThreadId; };
            Pump(200);
            Assert.Empty(Red(s));
            s.ScrollEnabled = true;
            Pump(300);
            s.ScrollEnabled = false;
            List<string> moved = Red(s);
            Assert.NotEmpty(moved);
            Pump(200);
            Assert.Equal(moved, Red(s));
            // Ticks move the items on the control's own thread.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, tickThread);
        }

        [Fact]
        public void StopWhenIntStopsAfterThatManyTicksAndOneMore()
        {
            TestScroller s = Scroller(100, 10);
            s.StopWhenInt = 3;
            RunUntilStopped(s);
            Assert.Equal(new[] { "96-99" }, Red(s));
            Pump(200);
            Assert.Equal(new[] { "96-99" }, Red(s));
        }

        [Fact]
        public void DragStepsFastBothWaysThenResumesSlowLeft()
        {
            TestScroller s = Scroller(100, 10);
            s.Wheel(120);
            s.Wheel(120);
            s.Wheel(120);
            Assert.Equal(new[] { "70-79", "85-94" }, Red(s));
            s.timer.Interval = 1000;
            s.ScrollEnabled = true;
            s.Down(50);
            Assert.False(s.ScrollEnabled);
            s.timer.Interval = 10;
            // The first move is measured from where the button went down.
            s.Drag(40);
            Assert.Equal(new[] { "60-69", "75-84", "90-99" }, Red(s));
            // Rightward, the last copy wraps round to 30 pixels before the first.
            s.Drag(60);
            Assert.Equal(new[] { "30-39", "70-79", "85-94" }, Red(s));
            s.StopWhenInt = 1;
            s.Up(60);
            RunUntilStopped(s);
            Assert.Equal(new[] { "28-37", "68-77", "83-92", "98-99" }, Red(s));
        }

        [Fact]
        public void WheelStepsFastLeftForPositiveDeltaAndRightForNegative()
        {
            TestScroller s = Scroller(100, 10);
            s.Wheel(120);
            s.Wheel(120);
            Assert.Equal(new[] { "80-89", "95-99" }, Red(s));
            // The first copy steps right, and the last wraps round to 30 pixels before it.
            s.Wheel(-120);
            Assert.Equal(new[] { "50-59", "90-99" }, Red(s));
        }

        [Fact]
        public void ResizeLaysTheStripOutAgainFromTheRightEdge()
        {
            TestScroller s = Scroller(30, 10);
            s.Wheel(120);
            s.Wheel(120);
            Assert.Equal(new[] { "10-19", "25-29" }, Red(s));
            s.Width = 60;
            Assert.Empty(Red(s));
            for (int k = 0; k < 6; k++)
                s.Wheel(120);
            // Six copies now, where the old width had three.
            Assert.Equal(new[] { "0-9", "15-24", "30-39", "45-54" }, Red(s));
        }

        [Fact]
        public void ItemsSetToANewCollectionAreLaidOutAsItChanges()
        {
            TestScroller s = Scroller(100, 10);
            // The old 10-pixel copies give way to copies of the 20-pixel item added afterwards.
            ScrollingBoxItem wide = Scroller(100, 20).Items[0];
            s.Items = new ScrollingBoxCollection();
            s.Items.Add(wide);
            s.Wheel(120);
            s.Wheel(120);
            Assert.Equal(new[] { "80-99" }, Red(s));
        }

        [Fact]
        public void BorderIsDrawnUnlessBorderStyleIsNone()
        {
            TestScroller s = Scroller(60, 10);
            Bitmap bmp = new Bitmap(60, 20);
            s.DrawToBitmap(bmp, new Rectangle(0, 0, 60, 20));
            Assert.Equal(s.BackColor.ToArgb(), bmp.GetPixel(0, 10).ToArgb());
            s.BorderStyle = BorderStyle.FixedSingle;
            s.DrawToBitmap(bmp, new Rectangle(0, 0, 60, 20));
            Assert.Equal(ControlPaint.Dark(s.BackColor).ToArgb(), bmp.GetPixel(0, 10).ToArgb());
        }

        [Theory]
        // Width 25 over 10 is 2.5, rounded up to three copies 5 pixels apart: the third shows.
        [InlineData(25, 10, new[] { "0-9", "15-24" })]
        // Width 20 over 30 rounds up to one copy, raised to two.
        [InlineData(20, 30, new[] { "0-9", "15-19" })]
        public void CopyCountIsWidthOverStripRoundedUpAndNeverUnderTwo(int width, int imageWidth, string[] expected)
        {
            TestScroller s = Scroller(width, imageWidth);
            for (int k = 0; k < 4; k++)
                s.Wheel(120);
            Assert.Equal(expected, Red(s));
        }
    }
}
