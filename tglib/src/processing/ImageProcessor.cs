/*
 * Holds a shared bitmap, a fill delegate and a Compressor for producing frames. runner loops while
 * active: for each memory stream it has, it lets the delegate draw into the shared bitmap,
 * compresses that bitmap, and sleeps for Consts.WAIT_DELAY milliseconds when compression reports
 * failure.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using tglib.data;
using tglib.processing;

namespace tglib.processing
{
    internal class ImageProcessor
    {
        private Compressor compressor;

        private bool active;

        private Bitmap sharedMemoryBitmap;

        // response for filling content of the bitmap
        public delegate void fillContent();
        /// <summary>
        /// Must be set before runner handles a stream, because it is invoked without a null check.
        /// </summary>
        private fillContent fillContentDelegate;

        public void init()
        {

        }

        public void requestImage()
        {

        }

        public void receiveImage(byte[] image)
        {
        }

        public void receiveImage(Bitmap image)
        {
        }

        public void receiveImage(System.IO.MemoryStream image)
        {
        }

        public void scaleImage()
        {

        }

        public void compressImage()
        {

        }

        public void receiveCompressedImage()
        {

        }

        public void sendImage()
        {

        }

        public Graphics setBitmap(int width, int height, PixelFormat format)
        {
            return null;
        }

        public void runner()
        {
            while (active)
            {
                MemoryStream ms = null;

                if (ms != null)
                {
                    // fill bitmap
                    fillContentDelegate();

                    //compress
                    bool compressed = compressor.compress(sharedMemoryBitmap);

                    // Backs off briefly after a failed compression instead of retrying at once.
                    if (!compressed)
                    {
                        Thread.Sleep(Consts.WAIT_DELAY);
                    }
                }
            }
        }
    }
}
