/*
 * Recycles MemoryStream buffers through three queues: idle, requested and delivery. While active,
 * listenClientRequest moves idle streams, or new ones when none are idle, into the requested
 * queue. A producer takes one with getRequestedStream and passes it on with addDeliveryStream, and
 * deliver moves delivered streams back to idle. Each queue is locked on its own list, so the loops
 * and their callers may run on different threads.
 */
using System.Collections.Generic;
using System.IO;

namespace tglib.processing
{
    internal class Deliverer
    {
        bool active;

        LinkedList<MemoryStream> idleStreams = new LinkedList<MemoryStream>();
        LinkedList<MemoryStream> requestedStreams = new LinkedList<MemoryStream>();
        LinkedList<MemoryStream> deliveryStreams = new LinkedList<MemoryStream>();

        /// <summary>
        /// Pre-fills the idle queue; with a queueSize of 0, every request allocates a new stream.
        /// </summary>
        public Deliverer(int queueSize)
        {
            for (int i = 0; i < queueSize; i++)
                idleStreams.AddLast(new MemoryStream());
        }

        public void addIdleStream(MemoryStream stream)
        {
            lock (idleStreams)
            {
                idleStreams.AddLast(stream);
            }
        }

        public MemoryStream getRequestedStream()
        {
            MemoryStream stream = null;
            lock (requestedStreams)
            {
                // Returns null when nothing is queued, so callers must poll.
                if (requestedStreams.Count > 0)
                {
                    stream = requestedStreams.First.Value;
                    requestedStreams.RemoveFirst();
                }
            }

            return stream;
        }

        public void addDeliveryStream(MemoryStream stream)
        {
            lock (deliveryStreams)
            {
                deliveryStreams.AddLast(stream);
            }
        }

        public void listenClientRequest()
        {
            MemoryStream stream = null;
            while (active)
            {
                // ask for an idle memory stream
               
                lock (idleStreams)
                {
                    // When the pool is empty a new stream is created, so the number of streams can
                    // grow beyond queueSize.
                    if (idleStreams.Count > 0)
                    {
                        stream = idleStreams.First.Value;
                        idleStreams.RemoveFirst();
                        // Rewinds the recycled stream so the next writer starts at the beginning.
                        stream.Position = 0;
                    }
                    else
                        stream = new MemoryStream();
                }

                // send it to requests
                lock (requestedStreams)
                {
                    requestedStreams.AddLast(stream);
                }
            }
        }

        public void deliver(Stream stream)
        {
            while (active)
            {
                MemoryStream ms = null;

                // get a memory stream
                lock (deliveryStreams)
                {
                    if (deliveryStreams.Count > 0)
                    {
                        ms = deliveryStreams.First.Value;
                        deliveryStreams.RemoveFirst();
                    }
                }

                // add to idle
                if (ms != null)
                {
                    addIdleStream(ms);
                }
            }
        }
    }
}
