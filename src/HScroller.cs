/*
 * Scrolls a row of text and image items sideways across a picture box, wrapping each item around
 * once it leaves the view. Any change to the public item collection rebuilds a private draw list
 * that repeats the items enough times to span the width, measures each text or image and lines
 * them up starting at the right edge. A timer tick, mouse drag or wheel step shifts every draw
 * item by the current direction code, wraps the ones that left the view and invalidates the
 * control, so OnPaint draws the items that meet the clip area. Resize, font and padding changes
 * rebuild the draw list, which puts the strip back at the right edge.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Timers;
using System.ComponentModel;

namespace HScroller
{
    /// <summary>
    /// Custom-painted control whose visible content is the draw list built from Items; its timer
    /// drives the automatic scrolling.
    /// </summary>
    [ToolboxBitmap("ScrollBoxToolIcon")]
    public class HScroller : PictureBox
    {
        public System.Timers.Timer timer;
        private ScrollingBoxCollection items;
        /// <summary>
        /// Copies of the items that actually carry positions; the items in the public collection
        /// are measured but never moved or drawn.
        /// </summary>
        private ScrollingBoxCollection drawItems;
        /// <summary>
        /// Direction code read by PositionItems: "L" moves 1 pixel left per step, "FL" 10 pixels
        /// left, "FR" 10 pixels right; any other value moves nothing.
        /// </summary>
        private string Direction = "";
        private int stopAfterTicks;
        /// <summary>
        /// Ticks left before auto-stop, counted down by timer_Elapsed and reset by StopWhenInt.
        /// </summary>
        private int ticksLeft;
        private bool isMouseDown = false;
        private Point mousePos = new Point();
        /// <summary>
        /// Mouse X seen by the previous move event, compared with the next one to pick the drag
        /// direction.
        /// </summary>
        private int lastX = 0;
        /// <summary>
        /// Holds the summed item width first, then is reused as the number of times the item set is
        /// repeated.
        /// </summary>
        private decimal TotWidth;

        public HScroller()
        {
            // Double-buffered user painting avoids flicker when the whole strip is invalidated on
            // every tick.
            SetStyle(
              ControlStyles.UserPaint |
              ControlStyles.AllPaintingInWmPaint |
              ControlStyles.OptimizedDoubleBuffer, true);

            items = new ScrollingBoxCollection();
            drawItems = new ScrollingBoxCollection();
            // Every Add or Clear on Items rebuilds the draw list.
            items.OnCollectionChanged += new EventHandler(items_OnCollectionChanged);
            Direction = "L";
            lastX = 0;
            isMouseDown = false;
            mousePos = new Point();

            timer = new System.Timers.Timer();
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            // Ticks run on the control's thread, not the timer's pool thread, so they never move
            // items while a resize or item change rebuilds them.
            timer.SynchronizingObject = this;
            // Scrolling starts as soon as the control exists, matching the default of
            // ScrollEnabled.
            timer.Enabled = true;
        }


        private void items_OnCollectionChanged(object sender, EventArgs e)
        {
            RecalculateItems();
        }

        /// <summary>
        /// Rebuilds drawItems in two passes: first the total width of one item set, then the copies
        /// with their sizes and start positions. The Graphics is only for measuring text and is
        /// disposed at the end.
        /// </summary>
        private void RecalculateItems()
        {
            SizeF size = new SizeF();
            Graphics g = this.CreateGraphics();
            TotWidth = 0;

            for (int i = 0; i < items.Count; i++)
            {
                ScrollingBoxItem item = items[i];

                if (item.GetType() == typeof(ScrollingBoxText))
                {
                    ScrollingBoxText sbt = (ScrollingBoxText)item;
                    size = g.MeasureString(sbt.Text, sbt.Fnt);
                }
                else if (item.GetType() == typeof(ScrollingBoxImage))
                {
                    ScrollingBoxImage sbi = (ScrollingBoxImage)item;
                    size = sbi.Image.Size;
                }

                TotWidth += (decimal)size.Width;
            }
            if (TotWidth > 0)
            {
                // Copies needed to cover the width, rounded up. Example: Width 300 and items 120
                // wide give 300 / 120 = 2.5, so 3 copies; a Width of 0 gives 0 copies and an empty
                // draw list.
                TotWidth = decimal.Ceiling(this.Width / TotWidth);

                if (TotWidth == 1)
                {
                    // A single set that already spans the width is still doubled, so a second copy
                    // can follow the first across the view.
                    TotWidth = 2;
                }


                drawItems.Clear();

                // New item objects are made for each copy so each one keeps its own rectangle;
                // image copies share the same Image.
                for (int j = 0; j < TotWidth; j++)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        ScrollingBoxItem item = items[i];

                        if (item.GetType() == typeof(ScrollingBoxText))
                        {
                            ScrollingBoxText sbt = (ScrollingBoxText)item;
                            drawItems.Add(sbt.Text, sbt.Fnt, sbt.Clr);
                        }
                        else if (item.GetType() == typeof(ScrollingBoxImage))
                        {
                            ScrollingBoxImage sbi = (ScrollingBoxImage)item;
                            drawItems.Add(new ScrollingBoxImage(sbi.Image));
                        }
                    }

                }

                for (int i = 0; i < drawItems.Count; i++)
                {
                    ScrollingBoxItem item = drawItems[i];

                    if (item.GetType() == typeof(ScrollingBoxText))
                    {
                        ScrollingBoxText sbt = (ScrollingBoxText)item;
                        size = g.MeasureString(sbt.Text, sbt.Fnt);
                    }
                    else if (item.GetType() == typeof(ScrollingBoxImage))
                    {
                        ScrollingBoxImage sbi = (ScrollingBoxImage)item;
                        size = sbi.Image.Size;
                    }

                    item.rectF.Height = size.Height;
                    item.rectF.Width = size.Width;
                    // Centres the item vertically in the control.
                    item.rectF.Y = (this.Height - size.Height) / 2;

                    if (i == 0)
                    {
                        // The first copy starts just past the right edge, so the strip enters from
                        // the right.
                        item.rectF.X = this.Width;
                    }
                    else
                    {
                        // Each later item starts 5 pixels after the right edge of the item before
                        // it.
                        item.rectF.X = drawItems[i - 1].rectF.X + drawItems[i - 1].rectF.Width + 5;
                    }
                }
            }
            g.Dispose();
        }

        /// <summary>
        /// Moves every draw item one step in the current direction and wraps those fully out of
        /// view; called by the timer, mouse drag and wheel, then invalidates to repaint.
        /// </summary>
        private void PositionItems()
        {
            for (int i = 0; i < drawItems.Count; i++)
            {
                ScrollingBoxItem item = drawItems[i];

                if (Direction == "L")
                {
                    // The item is wrapped only once its right edge passes 0, that is, once it is
                    // fully out of view. Example: X -50 with width 40 gives -10, so it wraps; a
                    // wrapped item doesn't move in that same step.
                    if (item.rectF.X + item.rectF.Width < 0)
                    {
                        if (i == 0)
                        {
                            // The first item goes 30 pixels after the last one, which leaves a
                            // wider gap between passes of the whole set.
                            item.rectF.X = drawItems[drawItems.Count - 1].rectF.X + drawItems[drawItems.Count - 1].rectF.Width + 30;
                        }
                        else
                        {
                            // The previous item has already been moved in this pass, so this one
                            // lines up 5 pixels behind its new position.
                            item.rectF.X = drawItems[i - 1].rectF.X + drawItems[i - 1].rectF.Width + 5;
                        }
                    }
                    else
                    {
                        item.rectF.X -= 1;
                    }
                }
                else if (Direction == "FL")
                {
                    if (item.rectF.X + item.rectF.Width < 0)
                    {
                        if (i == 0)
                        {
                            item.rectF.X = drawItems[drawItems.Count - 1].rectF.X + drawItems[drawItems.Count - 1].rectF.Width + 30;
                        }
                        else
                        {
                            item.rectF.X = drawItems[i - 1].rectF.X + drawItems[i - 1].rectF.Width + 5;
                        }
                    }
                    else
                    {
                        item.rectF.X -= 10;
                    }
                }
                else if (Direction == "FR")
                {
                    // Moving right, an item wraps once its left edge passes the right edge of the
                    // control.
                    if (item.rectF.X > this.Width)
                    {
                        if (i == drawItems.Count - 1)
                        {
                            // The last item goes 30 pixels before the first one, mirroring the
                            // wrap to the left.
                            item.rectF.X = drawItems[0].rectF.X - item.rectF.Width - 30;
                        }
                        else
                        {
                            item.rectF.X = drawItems[i + 1].rectF.X - item.rectF.Width - 5;
                        }
                    }
                    else
                    {
                        item.rectF.X += 10;
                    }
                }
            }
            this.Invalidate();
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A tick sent to the control's thread before the timer was stopped is dropped, so a
            // paused strip holds still.
            if (!timer.Enabled)
            {
                return;
            }
            // StopWhenInt set to 0 means never auto-stop. Otherwise ticksLeft counts down once per
            // tick. With a value of 3, the fourth tick finds 0, reloads the count and disables the
            // timer. That tick still moves the items once.
            if (StopWhenInt != 0)
            {
                if (ticksLeft == 0)
                {
                    ticksLeft = StopWhenInt;
                    ScrollEnabled = false;
                }
                else
                {
                    ticksLeft -= 1;
                }
            }
            PositionItems();
        }

        [Browsable(false)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        [Browsable(false)]
        public ScrollingBoxCollection Items
        {
            get { return items; }
            // Setting Items rebuilds the draw list from the new collection.
            set
            {
                // The change handler moves to the new collection, whose items are laid out at once.
                items.OnCollectionChanged -= new EventHandler(items_OnCollectionChanged);
                items = value;
                items.OnCollectionChanged += new EventHandler(items_OnCollectionChanged);
                RecalculateItems();
            }
        }

        [Browsable(true), DefaultValueAttribute(true)]
        public Boolean ScrollEnabled
        {
            // Reads and writes the timer state, so disabling it pauses scrolling and mouse up
            // enables it again.
            get { return timer.Enabled; }
            set { timer.Enabled = value; }
        }

        [Browsable(true)]
        public int StopWhenInt
        {
            get { return stopAfterTicks; }
            // Setting a value also resets the countdown, so a new limit starts counting from the
            // full value.
            set
            {
                stopAfterTicks = value;
                ticksLeft = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Items that don't meet the repainted area are skipped.
            RectangleF clipArea = new RectangleF(e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width, e.ClipRectangle.Height);

            for (int i = 0; i < drawItems.Count; i++)
            {
                ScrollingBoxItem item = drawItems[i];

                if (clipArea.IntersectsWith(item.rectF))
                {
                    if (item.GetType() == typeof(ScrollingBoxText))
                    {
                        // A brush is made and disposed for each text item on every paint.
                        using (SolidBrush brush = new SolidBrush(((ScrollingBoxText)item).Clr))
                        {
                            g.DrawString(((ScrollingBoxText)item).Text,
                                     ((ScrollingBoxText)item).Fnt,
                                     brush, item.rectF);
                        }
                    }
                    else if (item.GetType() == typeof(ScrollingBoxImage))
                    {
                        g.DrawImage(((ScrollingBoxImage)item).Image, item.rectF);
                    }
                }
            }

            //Draw Border
            if (this.BorderStyle != System.Windows.Forms.BorderStyle.None)
            {
                // The border is a solid line in a darker shade of the back colour.
                ControlPaint.DrawBorder(g, ClientRectangle, ControlPaint.Dark(this.BackColor), ButtonBorderStyle.Solid);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A new size changes how many copies are needed and where the strip starts, so the
            // layout is rebuilt.
            RecalculateItems();
            Invalidate();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RecalculateItems();
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Pressing pauses the timer so only drag movement moves the strip.
            isMouseDown = true;
            mousePos = new Point(e.X, e.Y);
            lastX = e.X;
            timer.Enabled = false;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            isMouseDown = false;
            // Releasing restarts the timer whatever ScrollEnabled was before the press, and
            // returns to the slow leftward scroll.
            timer.Enabled = true;
            Direction = "L";
            Cursor = Cursors.Default;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!DesignMode)
                if (isMouseDown)
                {
                    //FL = FastLeft
                    //FR = FastRight
                    //L = Left

                    if (lastX < e.X)
                    {
                        Direction = "FR";
                    }
                    else
                    {
                        Direction = "FL";
                    }

                    lastX = e.X;

                    PositionItems();
                }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // A positive wheel delta moves 10 pixels left, a negative one 10 pixels right, as a
            // single step.
            if (e.Delta > 0)
            {
                Direction = "FL";
            }
            else
            {
                Direction = "FR";
            }

            PositionItems();
            // Restored so the next timer tick moves at the slow leftward pace.
            Direction = "L";
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            RecalculateItems();
            Invalidate();
        }

    }

    public class ScrollingBoxItem
    {
        /// <summary>
        /// Position and size in control coordinates, all zero until RecalculateItems lays the item
        /// out.
        /// </summary>
        internal RectangleF rectF;

        public ScrollingBoxItem()
        {
            rectF = new RectangleF(0, 0, 0, 0);
        }
    }

    public class ScrollingBoxText : ScrollingBoxItem
    {
        private String text;
        private Color clr;
        private Font fnt;

        public ScrollingBoxText(String Text, Font Fnt, Color Clr)
        {
            text = Text;
            clr = Clr;
            fnt = Fnt;
        }

        public String Text
        {
            get { return text; }
            set { text = value; }
        }

        public Color Clr
        {
            get { return clr; }
            set { clr = value; }
        }

        public Font Fnt
        {
            get { return fnt; }
            set { fnt = value; }
        }
    }

    public class ScrollingBoxImage : ScrollingBoxItem
    {
        private Image img;

        public ScrollingBoxImage(Image Image)
        {
            img = Image;
        }

        public Image Image
        {
            get { return img; }
            set { img = value; }
        }
    }

    public class ScrollingBoxCollection
    {
        private List<ScrollingBoxItem> list;

        /// <summary>
        /// Raised after every Add and Clear, so adding n items to Items rebuilds the layout n
        /// times.
        /// </summary>
        public event EventHandler OnCollectionChanged;

        public ScrollingBoxCollection()
        {
            list = new List<ScrollingBoxItem>();
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Read-only access by position; items can't be replaced through the indexer.
        /// </summary>
        public ScrollingBoxItem this[int index]
        {
            get { return list[index]; }
        }

        public void Clear()
        {
            list.Clear();
            CollectionChanged();
        }

        public void Add(String Text, Font Fnt, Color Clr)
        {
            Add(new ScrollingBoxText(Text, Fnt, Clr));
        }

        public void Add(ScrollingBoxItem item)
        {
            list.Add(item);
            CollectionChanged();
        }

        private void CollectionChanged()
        {
            // With no subscriber attached the change is not reported.
            if (OnCollectionChanged != null)
                OnCollectionChanged(this, EventArgs.Empty);
        }
    }
}
