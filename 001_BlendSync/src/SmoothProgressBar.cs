/*
 * A custom-drawn progress bar. Setting Minimum, Maximum or Value invalidates it, and the next
 * paint fills a block in ForeColor, then draws a gray border around the whole control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SmoothProgressBar
{
    /// <summary>
    /// A progress bar painted as one solid block, filled in proportion to Value between Minimum
    /// and Maximum.
    /// </summary>
    public class SmoothProgressBar : UserControl
    {
        int minimum = 0;
        int maximum = 100;
        int value = 0;

        public SmoothProgressBar()
        {
            // Double buffering keeps the frequent repaints from flickering.
            DoubleBuffered = true;
            ForeColor = Color.LimeGreen;
        }

        public int Minimum
        {
            get { return minimum; }
            set { minimum = value; Invalidate(); }
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public int Value
        {
            get { return value; }
            set { this.value = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // An empty or reversed range draws no fill, which also avoids dividing by zero.
            if (maximum > minimum)
            {
                // The long cast keeps width times offset from overflowing int: for a 404-pixel bar
                // with range 0 to 100 and Value 25, the fill is 404*25/100 = 101 pixels.
                int width = (int)((long)ClientSize.Width * (value - minimum) / (maximum - minimum));
                using (SolidBrush brush = new SolidBrush(ForeColor))
                    e.Graphics.FillRectangle(brush, 0, 0, width, ClientSize.Height);
            }
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
        }
    }
}
