/*
 * Produces the frames the service pulls. capture() limits the rate to settings.maxFps and copies
 * the region chosen by getRegion() into a reused bitmap. It can draw the cursor on top, then
 * scales the result into a second reused bitmap of tgManager.getMaxTargetSize(). start() must run
 * before capture() or getRegion(), since both read settings. Both bitmaps are kept between calls,
 * so every capture returns the same frame object and overwrites what it held before.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using tglib;
using tgui.data;

namespace tgui
{
    /// <summary>
    /// The bitmap that the service sends as the next frame: the capture mode's region, less the
    /// border fix, scaled to the phone's size.
    /// </summary>
    internal class ScreenCapture
    {
        private TGManager tgManager;
        private UISettings settings;
        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// screen holds the raw region and frame the scaled result; each is recreated only when its
        /// size changes.
        /// </summary>
        private Bitmap screen = null, frame = null;

        internal ScreenCapture(TGManager tgManager)
        {
            this.tgManager = tgManager;
        }

        internal void start(UISettings settings)
        {
            this.settings = settings;
            // Reset stops the watch, so the first capture() after a start skips the rate check.
            watch.Reset();
        }

        // null until 1000/maxFps ms have passed since the last frame
        internal Bitmap capture()
        {
            // The interval uses integer division: maxFps 30 gives 33 ms, so a call 20 ms after the
            // last frame returns null.
            if (watch.IsRunning && watch.ElapsedMilliseconds < 1000 / settings.maxFps)
            {
                return null;
            }
            // The timer restarts before the copy, so the interval runs from the start of one
            // capture to the start of the next.
            watch.Restart();

            Rectangle region = getRegion();
            if (screen == null || screen.Size != region.Size)
            {
                screen = new Bitmap(region.Width, region.Height);
            }
            using (Graphics graphics = Graphics.FromImage(screen))
            {
                graphics.CopyFromScreen(region.Location, Point.Empty, region.Size);
                if (settings.captureCursor)
                {
                    Cursor cursor = Cursors.Default;
                    Point position = Cursor.Position;
                    // The pointer position is shifted by the region's origin and the cursor's
                    // hotspot, so the drawing lands where the pointer sits inside the region. It
                    // always draws the default cursor shape.
                    cursor.Draw(graphics, new Rectangle(new Point(position.X - region.X - cursor.HotSpot.X, position.Y - region.Y - cursor.HotSpot.Y), SystemInformation.CursorSize));
                }
            }

            // target holds width, then height.
            int[] target = tgManager.getMaxTargetSize();
            if (frame == null || frame.Width != target[0] || frame.Height != target[1])
            {
                frame = new Bitmap(target[0], target[1]);
            }
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.InterpolationMode = settings.fastResample ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
                // The whole region is stretched to the target size, whatever the aspect ratio.
                graphics.DrawImage(screen, 0, 0, target[0], target[1]);
            }
            return frame;
        }

        internal Rectangle getRegion()
        {
            Rectangle region;
            switch (settings.captureMode)
            {
                case UIConsts.CAPTURE_ALL:
                    region = SystemInformation.VirtualScreen;
                    break;
                case UIConsts.CAPTURE_CURSOR_SCREEN:
                    region = Screen.FromPoint(Cursor.Position).Bounds;
                    break;
                case UIConsts.CAPTURE_CURSOR_AREA:
                    // the target size centred on the cursor, kept on the cursor's screen
                    int[] target = tgManager.getMaxTargetSize();
                    Rectangle bounds = Screen.FromPoint(Cursor.Position).Bounds;
                    // The region's corner is clamped into the cursor's screen. Example: a
                    // 1920x1080 screen at 0,0, target 800x480, cursor at 1800,100. X = max(0,
                    // min(1400, 1120)) = 1120 and Y = max(0, min(-140, 600)) = 0, giving a region
                    // at 1120,0 that ends at the screen's right edge.
                    region = new Rectangle(Math.Max(bounds.X, Math.Min(Cursor.Position.X - target[0] / 2, bounds.Right - target[0])),
                        Math.Max(bounds.Y, Math.Min(Cursor.Position.Y - target[1] / 2, bounds.Bottom - target[1])), target[0], target[1]);
                    // When the target is larger than the screen, the clamp puts the region at the
                    // screen's corner and this crops it to the screen.
                    region.Intersect(bounds);
                    break;
                default:
                    region = Screen.PrimaryScreen.Bounds;
                    break;
            }
            // Every side shrinks by borderFix: 5 on a 1920x1080 region gives 1910x1070, starting 5
            // pixels in.
            region.Inflate(-settings.borderFix, -settings.borderFix);
            return region;
        }
    }
}
