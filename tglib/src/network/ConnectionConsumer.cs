/*
 * Callback contract through which connection managers report a connection or a failure.
 */
using System;
using tglib.processing;

namespace tglib.network
{
    interface ConnectionConsumer
    {
        void connected(ConnectionManager connection);

        void notConnected(String reason);
    }
}
