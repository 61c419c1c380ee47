/*
 * Builds a window filled by a bordered scroller holding two styled text items and a small solid
 * image, then focuses the scroller once the window is shown and runs the message loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "HScroller example";
            form.Size = new Size(500, 100);

            HScroller.HScroller scroller = new HScroller.HScroller();
            scroller.Dock = DockStyle.Fill;
            scroller.BorderStyle = BorderStyle.FixedSingle;
            form.Controls.Add(scroller);

            scroller.Items.Add("Markets open higher", new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold), Color.DarkBlue);
            // The image item is just a 20-by-20 bitmap cleared to one colour.
            Bitmap dot = new Bitmap(20, 20);
            using (Graphics g = Graphics.FromImage(dot))
                g.Clear(Color.OrangeRed);
            scroller.Items.Add(new HScroller.ScrollingBoxImage(dot));
            scroller.Items.Add("Rain expected tonight", new Font(FontFamily.GenericSerif, 12, FontStyle.Italic), Color.DarkGreen);

            // Focus waits for Shown, when the window is visible, so mouse wheel turns reach the
            // scroller.
            form.Shown += delegate { scroller.Focus(); };
            Application.Run(form);
        }
    }
}
