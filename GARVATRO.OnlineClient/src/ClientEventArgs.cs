/*
 * Carries one event from the dispatcher to listeners: a message type, an optional decoded message
 * and a UTC tick timestamp. The type-only constructor stamps the current time and leaves the
 * message null, as the open and close notifications use it.
 */
using System;
using PELLERIX.BinaryPCL;

namespace GARVATRO.OnlineClient
{
    public class ClientEventArgs : EventArgs, IDisposable
    {
        private BinMsgIO msg;
        private ClientMessageType typ;
        private long incoming;


        public ClientEventArgs(ClientMessageType type)
        {
            typ = type;
            incoming = DateTime.UtcNow.Ticks;
        }

        public ClientEventArgs(ClientMessageType type, BinMsgIO msg, long incoming)
        {
            typ = type;
            this.msg = msg;
            this.incoming = incoming;
        }

        /// <summary>
        /// Only drops the reference to the message; the message object itself is not disposed here.
        /// </summary>
        public void Dispose()
        {
            msg = null;
        }

        public BinMsgIO Message
        {
            get { return msg; }
            set { msg = value; }
        }

        public ClientMessageType Typ
        {
            get { return typ; }
            set { typ = value; }
        }

        public long Incoming
        {
            get { return incoming; }
            set { incoming = value; }
        }
    }
}
