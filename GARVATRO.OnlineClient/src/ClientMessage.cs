/*
 * Wraps one received message with the UTC ticks at construction. ElapsedTime counts ticks since
 * then, so it includes the time the message waited in the dispatcher's queue before handling.
 */
using System;

namespace GARVATRO.OnlineClient
{
    public class ClientMessage
    {
        private PELLERIX.BinaryPCL.BinMsgIO msg;
        private long incoming;

        public ClientMessage(PELLERIX.BinaryPCL.BinMsgIO msg)
        {
            this.msg = msg;
            Incoming = DateTime.UtcNow.Ticks;
        }

        public PELLERIX.BinaryPCL.BinMsgIO Message
        {
            get { return msg; }
            set { msg = value; }
        }

        public long Incoming
        {
            get { return incoming; }
            set { incoming = value; }
        }

        public long ElapsedTime
        {
            get { return DateTime.UtcNow.Ticks - incoming; }
        }
    }
}
