/*
 * Base class for the connection managers. Subclasses implement the byte-level transport and share
 * two helpers: the protected setup, which stores the consumer, name and DataBridge, and
 * baseHandshake, which runs right after a connection is made. The handshake sends the version
 * byte, reads one reply byte, sends a random one-byte salt, and expects the peer to answer with
 * the 20-byte SHA-1 of the special keyword followed by the salt in decimal.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using tglib.data;

namespace tglib.network
{
    /// <summary>
    /// Blueprint of a Connection Manager
    /// </summary>
    internal abstract class ConnectionManager
    {
        public string name;

        public ConnectionConsumer consumer;

        internal DataBridge dataBridge;

        /// <summary>
        /// Set up the connection manager, it doesn't necessarily starts the connection process.
        /// </summary>
        public abstract void setup(DataBridge dataBridge, ConnectionConsumer consumer, string ip, int port, string name);

        /// <summary>
        /// Write byte array to connection
        /// </summary>
        public abstract void write(byte[] bytes);

        /// <summary>
        /// Write byte array of length length to connection
        /// </summary>
        internal abstract void write(byte[] bytes, int length);

        /// <summary>
        /// Read a byte from the connection, return an int with value -1 if invalid_byte
        /// </summary>
        public abstract int read();

        /// <summary>
        /// Fill bytes with data read from the connection, return byte length filled
        /// </summary>
        public abstract int read(byte[] bytes);

        /// <summary>
        /// Read as many bytes as possible
        /// </summary>
        public abstract byte[] readBytes();

        /// <summary>
        /// Returns if there is data available in this connection
        /// </summary>
        public abstract bool available();

        /// <summary>
        /// Stops the connection process and discards data not sent (aborts)
        /// </summary>
        public abstract void end();

        /// <summary>
        /// Starts the connection process 
        /// </summary>
        public abstract void begin();

        /// <summary>
        /// Setup the connection manager for a given data bridge and name
        /// </summary>
        protected void setup(DataBridge dataBridge, ConnectionConsumer consumer, string name)
        {
            // Subclass setup overloads call this first and then store their own address details.
            this.consumer = consumer;
            this.name = name;
            this.dataBridge = dataBridge;
        }

        /// <summary>
        /// HandShake executed when a connection is established
        /// </summary>
        protected bool baseHandshake()
        {
            // Stays true only if every byte matches and nothing throws.
            bool ret = true;

            try
            {
                // Send basic information and ensure that both sides are speaking the same language
                write(new byte[] { SharedConsts.VERSION });
                // Consumes the peer's one-byte reply so that the next read lines up with the hash
                // response; its value is not examined here.
                read();

                // Answer a challenge (hash of "null" appended with a single byte number)
                byte[] saltBuffer = new byte[1];
                // One random byte gives 256 possible challenges.
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(saltBuffer);
                }
                byte salt = saltBuffer[0];
                
                write(new byte[] { salt});

                // SHA-1 output is 20 bytes. If the peer closes early, read may fill fewer bytes,
                // and the zeros left behind make the comparison fail.
                byte[] response = new byte[20];
                read(response);

                // "null" is the most flagrant possible security breach ever, but it also means that an application
                // written in any language using the hash just needs to have special handling of "null"...
                string key = Consts.SPECIAL_C + salt;

                // encode & hash
                byte[] inputBuffer = null;
                byte[] outputBuffer = null;

                // convert key back to bytes for hashing
                inputBuffer = (new UTF8Encoding()).GetBytes(key);

                // create a SHA1 algorithm instances
                using (SHA1 sha = new SHA1Managed())
                {
                    // hash the data
                    outputBuffer = sha.ComputeHash(inputBuffer);
                }

                // compare output
                for(int i = 0; i < outputBuffer.Length; i++)
                {
                    // Example: salt 200 gives the key SPECIAL_C + "200". The byte is converted to
                    // decimal text, so the peer must hash the same string. The first mismatching
                    // byte ends the check with false.
                    if (response[i] != outputBuffer[i])
                    {
                        ret = false;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a closed socket or a hashing error, counts as a failed
                // handshake instead of being passed on.
                ret = false;
            }

            return ret;
        }
    }
}
