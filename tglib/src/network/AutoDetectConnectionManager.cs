/*
 * Detects a client by waiting for a single UDP datagram on a port. begin starts a worker thread
 * that binds a UdpClient, blocks until something arrives and then reports the connection to the
 * consumer; after that, receivedIP gives the sender's address. No data is exchanged afterwards:
 * the stream-style read and write overrides do nothing or return empty results. end aborts the
 * worker and closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace tglib.network
{
    internal class AutoDetectConnectionManager : ConnectionManager
    {
        private bool received;

        protected IPEndPoint receiveIP;
        protected UdpClient udpClient;
        protected Thread worker;

        /// <summary>
        /// The ip argument is ignored; the endpoint listens on every local address at the given
        /// port.
        /// </summary>
        public override void setup(tglib.data.DataBridge dataBridge, ConnectionConsumer consumer, string ip, int port, string name)
        {
            base.setup(dataBridge, consumer, name);

            receiveIP = new IPEndPoint(IPAddress.Any, port);
        }

        public override void begin()
        {
            // Reset so that receivedIP returns null until the new wait completes.
            this.received = false;

            worker = new Thread(new ThreadStart(requestConnection));
            worker.Start();
        }

        private void requestConnection()
        {
            try
            {
                dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_INFO, tglib.data.DataBridge.CODE_SUCCESS, "Waiting for client at port " + receiveIP.Port);
             
                udpClient = new UdpClient(receiveIP.Port);
          
                // wait for data
                read();
          
                this.received = true;
                
                consumer.connected(this);
            }
            catch (ThreadAbortException)
            {
                dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_DEBUG, tglib.data.DataBridge.CODE_SUCCESS, "Aborting " + this.name);
            }
            catch (Exception e)
            {
                // A critical level here also stops the manager through DataBridge before the
                // consumer is told.
                dataBridge.notifyInfoMsg(tglib.data.DataBridge.LEVEL_CRITICAL, tglib.data.DataBridge.CODE_NOT_CONNECTED, "Error finding connection " + e);
                consumer.notConnected("Error finding connection for " + name + " (" + e.Message + ")");
                end();
            }
        }

        public override void end()
        { 
            // interrupt thread if it's alive
            try
            {
                if (worker != null && worker.IsAlive)
                {
                    // Gives the worker a short moment before it is forcibly aborted.
                    Thread.Sleep(100);
                    worker.Abort();
                    worker = null;
                }
            }
            catch(Exception)
            {
            }

            if (udpClient != null)
            {
                try
                {
                    udpClient.Close();
                }
                catch (Exception)
                {
                }
                // Cleared so that a repeated end skips the close.
                udpClient = null;
            }
        }

        /// <summary>
        /// return the IP address if received
        /// </summary>
        public IPAddress receivedIP()
        {
            if (received)
                return receiveIP.Address;

            return null;
        }

        public override int read()
        {
            // Receive overwrites receiveIP with the sender's endpoint, which is what receivedIP
            // later returns. An empty datagram makes received[0] throw, and requestConnection
            // reports that as a connection error.
            Byte[] received = udpClient.Receive(ref receiveIP);
            
            return received[0];
        }

        public override void write(byte[] bytes)
        {
        }

        internal override void write(byte[] bytes, int length)
        {
        }

        public override int read(byte[] bytes)
        {
            return -1;
        }
        
        public override byte[] readBytes()
        {
            return new byte[0];
        }

        public override bool available()
        {
            return false; // not yet necessarily ready to read
        }
    }
}
