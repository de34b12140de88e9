/*
 * Holds library-wide constants: the delay in milliseconds that ImageProcessor.runner sleeps after
 * a failed compression, a transfer buffer size in bytes, the mouse step per event, the keyword
 * that ConnectionManager.baseHandshake puts before its salt when hashing, and a byte value used as
 * a message terminator.
 */
namespace tglib.data
{
    internal class Consts
    {
        internal const string LIB_KEY = "tglib";

        /// <summary>
        /// Time(ms) to wait before checking again if there's data
        /// </summary>
        public const int WAIT_DELAY = 4;

        /// <summary>
        /// Size of the buffers used during transfers to reduce latency
        /// (prioritize low latency over efficiency and reliability of wifi network) 
        /// </summary>
        public const int BUFFER_LENGTH = 600000;

        /// <summary>
        /// Determine the size of movement of the mouse per event (used for the fake3d)
        /// </summary>
        public const int MOUSE_INCREMENT = 5;

        /// <summary>
        /// Keyword to identify special configurations
        /// </summary>
        public const string SPECIAL_C = "null";
        
        /// <summary>
        /// Byte marking the end of a complete message
        /// </summary>
        public const byte END_BYTE = 42;
    }
}
