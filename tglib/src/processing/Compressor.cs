/*
 * compress reports whether an output stream was produced for the bitmap; ImageProcessor.runner
 * sleeps for WAIT_DELAY milliseconds whenever it returns false.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using tglib.data;

namespace tglib.processing
{
    internal class Compressor
    {
        public bool compress(Bitmap image)
        {
            bool done = false;
            MemoryStream outputStream = null;

            if (outputStream != null)
                done = true;

            return done;
        }
    }
}
