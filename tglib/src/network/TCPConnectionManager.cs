/*
 * Connects to a server over TCP on a worker thread. begin starts requestConnection, which opens
 * the socket, runs the shared handshake and reports success or failure to the consumer. Once
 * connected, reads and writes go straight to the socket on the caller's thread and block until
 * data moves. end aborts the worker unless it is the calling thread, then closes and clears every
 * handle, so it can be called more than once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using tglib.data;

namespace tglib.network
{
    internal class TCPConnectionManager : ConnectionManager
    {
        /// <summary>
        /// One-byte buffer shared by every call to read().
        /// </summary>
        private byte[] miniBuffer = new byte[1];
        private Socket socket;
        private string ip;
        private int port;
        private TcpClient tcpClient;
        private NetworkStream netStream;
        private Thread worker;

        public override void setup(DataBridge dataBridge, ConnectionConsumer consumer, string ip, int port, string name)
        {
            base.setup(dataBridge, consumer, name);

            this.ip = ip;
            this.port = port;
            this.name = name;
            this.consumer = consumer;
        }

        public override void begin()
        {
            worker = new Thread(new ThreadStart(requestConnection));
            worker.Start();
        }

        private void requestConnection()
        {
            try
            {
                // send request
                dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_INFO, tglib.data.DataBridge.CODE_SUCCESS, "Requesting " + name + " connection to " + new IPEndPoint(IPAddress.Parse(ip), port));

                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // IPAddress.Parse throws on a malformed address, and Connect blocks until the
                // server answers or fails; both cases land in the general catch below.
                socket.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                // Turns off Nagle batching so that small writes, such as the handshake bytes, go
                // out at once.
                socket.NoDelay = true;

                if (base.baseHandshake())
                {
                    consumer.connected(this);
                }
                else
                {
                    dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_CRITICAL, tglib.data.DataBridge.CODE_NOT_CONNECTED, "Handshake error");
                    consumer.notConnected("Handshake error");
                    // This runs on the worker itself, so end skips the abort and only closes the
                    // handles.
                    end();
                }
            }
            catch (ThreadAbortException)
            {
                dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_DEBUG, tglib.data.DataBridge.CODE_SUCCESS, "Aborting " + this.name);
            }
            catch (Exception e)
            {
                dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_CRITICAL, tglib.data.DataBridge.CODE_NOT_CONNECTED, "Unable to connect to " + ip + " :" + e);
                consumer.notConnected("Error establishing " + name + " connection (" + e.Message + ")");
                end();
            }
        }

        public override void write(byte[] bytes)
        {
            socket.Send(bytes);
        }

        internal override void write(byte[] bytes, int length)
        {
            // Sends only the first length bytes, so a larger reused buffer can be written without
            // copying.
            socket.Send(bytes, 0, length, SocketFlags.None);
        }

        public override bool available()
        {
            // Available counts bytes already received and not yet read, so false does not mean the
            // connection has closed.
            return socket.Available > 0;
        }

        public override int read()
        {
            int ret = 0;
            try
            {
                // Blocks until a byte or an end of stream arrives. Returns 0 when the peer has
                // closed or Receive throws, which is the same value as a received zero byte.
                if (socket.Receive(miniBuffer) > 0)
                {
                    ret = miniBuffer[0];
                }
            }
            catch
            {
            }

            return ret;
        }

        public override int read(byte[] bytes)
        {
            int ret = 0;
            try
            {
                // Loops because a single Receive may return only part of the data. Example: a
                // 20-byte buffer filled by chunks of 12 and then 8 returns 20; a close after the
                // first 12 returns 12.
                while (ret < bytes.Length)
                {
                    int count = socket.Receive(bytes, ret, bytes.Length - ret, SocketFlags.None);
                    if (count <= 0)
                        break;
                    ret += count;
                }
            }
            catch
            {
            }

            return ret;
        }

        public override byte[] readBytes()
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            byte[] temp = new byte[10];

            int readBytes = 0;

            try
            {
                do
                {
                    // Blocks on the first call if nothing is pending. Example: 25 pending bytes
                    // are read as 10, 10 and 5, and the short chunk ends the loop.
                    readBytes = socket.Receive(temp);
                    ms.Write(temp, 0, readBytes);
                }
                while (readBytes == temp.Length && socket.Available > 0);
            }
            catch
            {
            }

            return ms.ToArray();
        }

        public override void end()
        {
            // interrupt thread if it's alive, unless it is the one ending the connection
            try
            {
                // Skipping the current thread keeps the worker from aborting itself when it calls
                // end from its own error path.
                if (worker != null && worker.IsAlive && worker != Thread.CurrentThread)
                {
                    Thread.Sleep(100);
                    worker.Abort();
                    worker = null;
                }
            }
            catch (Exception)
            {
            }

            // close connections
            if (socket != null)
            {
                try
                {
                    socket.Close();
                }
                catch (Exception)
                {
                }
                socket = null;
            }
            if (netStream != null)
            {
                try
                {
                    netStream.Close();
                }
                catch (Exception)
                {
                }
                netStream = null;
            }
            if (tcpClient != null)
            {
                try
                {
                    tcpClient.Close();
                }
                catch (Exception)
                {
                }
                tcpClient = null;
            }
        }
    }
}
