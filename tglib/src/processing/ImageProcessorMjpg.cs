/*
 * Encodes caller-supplied bitmaps as JPEG and streams them, together with queued commands, over
 * one client connection. Two worker threads share a pool of two memory streams. The compressor
 * asks the data bridge for a bitmap, rescales it when the source is much larger than the target,
 * encodes it into an empty stream and queues the stream as filled. The sender writes each filled
 * stream behind a four-byte length and returns it to the empty list. Queued commands always go
 * before frames, and every write first reads a request value from the client. end clears active
 * and aborts both workers.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using tglib.network;
using tglib.data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;

namespace tglib.processing
{
    class ImageProcessorMjpg : ConnectionConsumer
    {
        DataBridge dataBridge;
        ConnectionManager connection;
        /// <summary>
        /// Shared stop flag read by both workers. end clears it, and exceptions raised after that
        /// are not reported.
        /// </summary>
        bool active;

        Thread sendWorker;
        Thread compressWorker;

        /// <summary>
        /// Commands waiting to be sent, each with a code in the top byte and a value in the lower
        /// 24 bits. queueCmd and the sender both lock it, and the sender sends these ahead of any
        /// frame.
        /// </summary>
        LinkedList<int> cmdQueue = new LinkedList<int>();
        DataPool streamPool;

        /// <summary>
        /// Size of the last source bitmap. The value -1 forces reviewImageFormatting on the first
        /// frame after each connection.
        /// </summary>
        int oldWidth = -1, oldHeight = -1;
        /// <summary>
        /// The width frames are scaled to: the target width, or half of it in fake 3D mode.
        /// </summary>
        int targetWidthRuntime;

        ImageCodecInfo imageCodec;
        /// <summary>
        /// One parameter set per motion level. When motion boost is on, the data bridge's sensor
        /// speed selects the set, so that speed must be from 0 to 3.
        /// </summary>
        EncoderParameters[] encodeParamsArray = new EncoderParameters[4];
        Settings settings;
        /// <summary>
        /// The scaling target and its Graphics. Both are null when the source is encoded at its own
        /// size.
        /// </summary>
        Bitmap scaled;
        Graphics scaledGraphics;

        public ImageProcessorMjpg(DataBridge dataBridge, Settings settings)
        {
            this.dataBridge = dataBridge;
            this.settings = settings;
            streamPool = new DataPool();

            // Writing back to the shared settings makes 5 the quality for later processors as
            // well.
            if (settings.quality == 0)
            {
                settings.quality = 5; //Default
            }

            for (int i = 0; i < 4; i++)
            {
                encodeParamsArray[i] = new EncoderParameters(2);
                encodeParamsArray[i].Param[0] = new EncoderParameter(Encoder.ColorDepth, (byte)18);
                // Quality falls as the index rises but never goes below the smaller of 8 and the
                // set quality. With quality 20 the four entries are 20, 10, 8 and 8, while any
                // quality of 8 or less gives the same value in all four.
                encodeParamsArray[i].Param[1] = new EncoderParameter(Encoder.Quality, Math.Max(settings.quality / (i*i + 1), Math.Min(8, settings.quality)));
            }
            // Picks the JPEG codec by its format GUID. imageCodec stays null if none is listed.
            foreach (ImageCodecInfo img in ImageCodecInfo.GetImageDecoders())
            {
                if (img.FormatID == ImageFormat.Jpeg.Guid)
                {
                    imageCodec = img;
                    break;
                }
            }
        }

        public void init()
        {
        }

        public void connected(ConnectionManager connection)
        {
            this.connection = connection;
            try
            {
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_SUCCESS, "Connection established (video)");
                active = true;
                // Resetting the remembered size makes the first frame on this connection rebuild
                // scaling and queue the 3D mode command.
                oldWidth = -1;
                oldHeight = -1;

                // Both workers run at highest priority. If starting them throws, active is
                // cleared, so any worker already started leaves its loop.
                sendWorker = new Thread(new ThreadStart(sendFromQueue));
                sendWorker.Priority = ThreadPriority.Highest;
                sendWorker.Start();
                compressWorker = new Thread(new ThreadStart(compressImage));
                compressWorker.Priority = ThreadPriority.Highest;
                compressWorker.Start();
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_SUCCESS, "Video processor ready");
            }
            catch (Exception)
            {
                active = false;
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_SUCCESS, "Connection failed (video)");
                return;
            }
        }

        public void notConnected(String reason)
        {
        }

        protected void compressImage()
        {
            try
            {
                while (active)
                {
                    // No free stream means both pooled streams are queued or being sent, so the
                    // compressor sleeps instead of asking for a bitmap.
                    var stream = streamPool.getEmptyStream();
                    if (stream != null)
                    {
                        // The bitmap comes from the caller's request callback. Null means there is
                        // no frame now, so the stream goes back to the pool and the loop sleeps.
                        Bitmap newBitmap = dataBridge.notifyRequestBitmap();
                        if (newBitmap != null)
                        {
                            // A size change re-evaluates fake 3D and scaling. The resulting mode
                            // command is queued before this frame is filled, and the sender takes
                            // commands ahead of frames, so the client gets the command first.
                            if (oldWidth != newBitmap.Width || oldHeight != newBitmap.Height)
                            {
                                reviewImageFormatting(newBitmap.Width, newBitmap.Height);
                            }

                            if (scaledGraphics != null)
                            {
                                // Draw visible bitmap area resized to the resolution of the view
                                scaledGraphics.DrawImage(newBitmap, 0, 0, targetWidthRuntime, settings.targetHeight);
                                // From here on, the image encoded is the reused scaled bitmap, not
                                // the caller's bitmap.
                                newBitmap = scaled;
                            }

                            try
                            {
                                // Motion boost picks the parameter set by sensor speed, which
                                // lowers quality at higher indexes. Without motion boost the first
                                // set is always used.
                                if (settings.motionBoost)
                                {
                                    newBitmap.Save(stream, imageCodec, encodeParamsArray[dataBridge.getSensorSpeed()]);
                                }
                                else
                                {
                                    newBitmap.Save(stream, imageCodec, encodeParamsArray[0]);
                                }
                                streamPool.addFilledStream(stream);
                                // The filled stream now belongs to the sender, so the loop goes on
                                // without sleeping.
                                continue;
                            }
                            catch (ArgumentException ex)
                            {
                                // An ArgumentException skips only this frame. Any other exception
                                // ends the worker in the outer catch.
                                dataBridge.notifyInfoMsg(DataBridge.LEVEL_ERROR, DataBridge.CODE_INVALID_ARGUMENT, "Could not save bitmap, skipping " + ex);
                                streamPool.addEmptyStream(stream);
                            }
                        }
                        else
                        {
                            streamPool.addEmptyStream(stream);
                            Thread.Sleep(Consts.WAIT_DELAY);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Consts.WAIT_DELAY);
                    }
                } // !active
            }
            catch (ThreadAbortException)
            {
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Aborted image compression");
            }
            catch (Exception ex)
            {
                // Errors raised after end has cleared active are expected and not reported.
                if (active)
                {
                    dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_COMPRESSION_ERROR, ex.ToString());
                }
            }
        }

        private void reviewImageFormatting(int newWidth, int newHeight)
        {
            bool needs3d = false;

            // Any mode value other than the three listed leaves fake 3D off.
            switch (settings.fake3dMode)
            {
                case SharedConsts.FAKE3D_AUTO:
                    // In auto mode, fake 3D applies when width divided by height is below 1.6. So
                    // 1024x768 (1.33) gets it and 1280x720 (1.78) does not.
                    needs3d = (((float)newWidth / newHeight) < 1.6);
                    break;

                case SharedConsts.FAKE3D_ENABLED:
                    needs3d = true;
                    break;

                case SharedConsts.FAKE3D_DISABLED:
                    needs3d = false;
                    break;
            }

            if (needs3d)
            {
                // Resizes to half of the width, as it will masquerade as double width
                targetWidthRuntime = settings.targetWidth / 2;
                // Both branches queue a reset command with value 0 in the low bits, so the client
                // switches mode ahead of the following frames.
                queueCmd(SharedConsts.CMD_IMAGE_RESET_FAKE3D << 24);
                // The ratio checks only warn. A forced mode with an unsuited ratio still proceeds.
                if (((float)newWidth / newHeight) > 1.6)
                {
                    dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_BAD_RATIO, "Current aspect ratio will appear squeezed in fake3D mode");
                }
            }
            else
            {
                targetWidthRuntime = settings.targetWidth;
                queueCmd(SharedConsts.CMD_IMAGE_RESET_REAL3D << 24);

                if (((float)newWidth / newHeight) < 1.5)
                {
                    dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_BAD_RATIO, "Current aspect ratio will appear widened in fake3D mode");
                }
            }

            // Change the image size to match the target resolution
            // Only resize if the source has considerably higher resolution
            if (newWidth * newHeight > (targetWidthRuntime * settings.targetHeight) * 1.3)
            {
                // For a 1920x1080 target in fake 3D, the target area is 960x1080 = 1,036,800
                // pixels, so a source needs more than 1,347,840 pixels to be resampled. A
                // 1920x1080 source (2,073,600) is resampled, while 1024x768 is encoded unscaled.
                if (scaled != null)
                {
                    scaled.Dispose();
                }
                if (scaledGraphics != null)
                {
                    scaledGraphics.Dispose();
                }
                // The previous bitmap and Graphics were disposed above, because every format
                // change that needs scaling makes a new pair.
                scaled = new Bitmap(targetWidthRuntime, settings.targetHeight);
                scaledGraphics = Graphics.FromImage(scaled);
                scaledGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_SUCCESS, "Resampling source to match target");
            }
            else
            {
                if (scaled != null)
                {
                    scaled.Dispose();
                }
                // Nulling scaledGraphics makes compressImage encode the source bitmap directly.
                scaled = null;

                if (scaledGraphics != null)
                {
                    scaledGraphics.Dispose();
                }
                scaledGraphics = null;
            }

            // Stored last, so the next frame of the same size skips this method.
            oldWidth = newWidth;
            oldHeight = newHeight;
        }

        protected void sendFromQueue()
        {
            Stopwatch watch = new Stopwatch();
            long timesSum = 0;
            int timesCount = 1;

            MemoryStream sendStream = null;
            watch.Reset();
            watch.Start();

            try
            {
                while (active)
                {
                    // A queued command waits until the connection is available. A frame, by
                    // contrast, is dropped when the connection is busy.
                    if (cmdQueue.Count > 0)
                    {
                        int cmd = 0;
                        lock (cmdQueue)
                        {
                            cmd = cmdQueue.First.Value;
                            cmdQueue.RemoveFirst();
                        }

                        while (active && !connection.available())
                        {
                            Thread.Sleep(Consts.WAIT_DELAY);
                        }
                        if (active)
                        {
                            sendCmd(cmd);
                        }
                    }
                    else
                    {
                        sendStream = streamPool.getFilledStream();
                        if (sendStream != null)
                        {
                            // Position marks the end of the encoded data, because pooled streams
                            // are rewound but not truncated.
                            long size = sendStream.Position;
                            // The frame plus its four-byte length prefix must fit in
                            // Consts.BUFFER_LENGTH, and larger frames are dropped.
                            if (size > (Consts.BUFFER_LENGTH - 4))
                            {
                                dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_GENERIC_ERROR, "Frame too large, skipping (" + size / 1024 + ")");
                                streamPool.addEmptyStream(sendStream);
                            }
                            else
                            {
                                // When the connection is not available, the frame is dropped
                                // rather than held. The watch is not reset here, so once 4 seconds
                                // pass without a delivery, every dropped frame also raises a
                                // timeout report.
                                if (!connection.available())
                                {                        
                                    streamPool.addEmptyStream(sendStream);
                                    if (watch.ElapsedMilliseconds > 4000)
                                    {
                                        dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_TIMEOUT, "Client didn't take frame (Exceeded delivery time)");
                                    }
                                    sendStream = null;
                                    continue;
                                }
                            
                                // send reads the client's request value first, so a stopped client
                                // makes it write nothing. The stream is recycled either way.
                                send(sendStream);
                                streamPool.addEmptyStream(sendStream);
                            }
                            sendStream = null;
                            timesSum += watch.ElapsedMilliseconds;
                            // The check passes after 101 frames, when timesCount becomes 102. For
                            // example, 3,400 ms summed gives 1000 / (3400 / 102 + 1) = 1000 / 34 =
                            // 29 frames per second in integer arithmetic. The + 1 keeps the
                            // divisor above zero.
                            if (timesCount++ > 100)
                            {
                                dataBridge.notifySpeed((int)(1000 / (timesSum / timesCount + 1)), -1);
                                timesSum = 0;
                                timesCount = 1;
                            }
                            watch.Reset();
                            watch.Start();
                        }
                        else
                        {
                            Thread.Sleep(Consts.WAIT_DELAY);
                        }
                    }
                }// !active
            }
            catch (ThreadAbortException)
            {
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Aborted image delivery");
            }
            catch (Exception ex)
            {
                if (active)
                {
                    dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_FRAME_DELIVERY_ERROR, "Could not deliver frame to client, reason " + ex);
                }
            }
        }

        protected void sendCmd(int cmd)
        {
            if (validate())
            {
                // BitConverter gives host byte order. Reversing it on a little-endian host sends
                // the most significant byte first, so the code byte leads.
                byte[] icmd = BitConverter.GetBytes(cmd);
                Array.Reverse(icmd);
                connection.write(icmd);

            }
        }

        internal void queueCmd(int cmd)
        {
            lock (cmdQueue)
            {
                cmdQueue.AddLast(cmd);
            }
        }

        protected void send(MemoryStream stream)
        {
            if (validate())
            {
                // Length of frame
                byte[] sl = BitConverter.GetBytes(stream.Position);
                // Only the low four bytes of the long position are kept, in reverse order. On a
                // little-endian host this gives a most-significant-first 32-bit length, so a
                // 5,000-byte frame is preceded by 00 00 13 88.
                byte[] realsl = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    realsl[3 - i] = sl[i];
                }
                
                connection.write(realsl);
                // Only Position bytes are passed, so stale data beyond the frame in a reused
                // stream is not sent.
                connection.write(stream.ToArray(), (int)stream.Position);
            }
        }

        /// <summary>
        /// Reads one value from the client before each write and treats it as a request. END_BYTE
        /// or 0 means the client stopped, so the caller skips its write; this is reported only
        /// while active.
        /// </summary>
        protected bool validate()
        {
            bool status = true;
            int code = connection.read();
            if (code == Consts.END_BYTE || code == 0)
            {
                if (active)
                {
                    dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_SUCCESS, "Client stopped requesting data");
                }
                status = false;
            }
            return status;
        }

        public void end()
        {
            // Clearing active first lets both loops exit on their own during the 100 ms waits.
            // Workers still alive afterwards are aborted, and the connection is ended last.
            if (active)
            {
                active = false;
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Stopping video");
                if (sendWorker != null && sendWorker.IsAlive)
                {
                    Thread.Sleep(100);
                    sendWorker.Abort();
                    sendWorker = null;
                }
                if (compressWorker != null && compressWorker.IsAlive)
                {
                    Thread.Sleep(100);
                    compressWorker.Abort();
                    compressWorker = null;
                }
                if (connection != null)
                {
                    connection.end();
                }
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Video stopped");
            }
        }

        /// <summary>
        /// Two-stream pool between the compressor and the sender. Streams move from empty to filled
        /// in compressImage and back to empty in sendFromQueue, so at most two encoded frames exist
        /// at once. Each list has its own lock, so one thread can take from one list while the
        /// other adds to it.
        /// </summary>
        private class DataPool
        {
            LinkedList<MemoryStream> emptyStreams = new LinkedList<MemoryStream>();
            LinkedList<MemoryStream> filledStreams = new LinkedList<MemoryStream>();

            public DataPool()
            {
                emptyStreams.AddLast(new MemoryStream());
                emptyStreams.AddLast(new MemoryStream());
            }

            public bool emptyStreamAvailable()
            {
                return emptyStreams.Count > 0;
            }

            public MemoryStream getEmptyStream()
            {
                MemoryStream stream = null;
                if (emptyStreams.Count > 0)
                {
                    lock (emptyStreams)
                    {
                        stream = emptyStreams.First.Value;
                        emptyStreams.RemoveFirst();
                    }
                }
                return stream;
            }

            public void addEmptyStream(MemoryStream s)
            {
                // Rewinding on return makes the next Save write from the start of the stream.
                s.Position = 0;
                lock (emptyStreams)
                {
                    emptyStreams.AddLast(s);
                }
            }

            public void addFilledStream(MemoryStream s)
            {
                lock (filledStreams)
                {
                    filledStreams.AddLast(s);
                }
            }

            public MemoryStream getFilledStream()
            {
                MemoryStream stream = null;
                if (filledStreams.Count > 0)
                {
                    lock (filledStreams)
                    {
                        stream = filledStreams.First.Value;
                        filledStreams.RemoveFirst();
                    }
                }
                return stream;
            }
        }
    }
}
