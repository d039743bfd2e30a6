/*
 * Runs one UDP socket per local IP address, all on the same port. Every outgoing datagram goes out
 * through all of these sockets, and incoming datagrams are turned into BinMsgIOV4 messages raised
 * through OnRecievedMessage. Each socket keeps one receive pending: receiveCallback finishes it,
 * feeds the bytes into that socket's message reader, and posts the next receive unless Stop was
 * called. Bytes of a message that has not yet been completed are kept in the socket's short buffer
 * and put in front of the next datagram. The cryptor given to the constructor is shared by every
 * reader and every outgoing message, and CheckRecieving restarts sockets that have had no receive
 * pending for over ten seconds.
 */
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using System;
using System.Collections.Generic;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class UDPService
    {
        /// <summary>
        /// Handlers of OnRecievedMessage; receiveCallback calls them with the sender endpoint and
        /// each completed message.
        /// </summary>
        private RecievedUDPMessage _onRecievedMessage;
        /// <summary>
        /// Per-socket state: the bound endpoint, the socket, the pending receive, the message being
        /// read and the unconsumed tail of the last datagram.
        /// </summary>
        private class Client
        {
            public IIPEndPoint EndPoint { get; set; }
            public IUdpClient UDPClient { get; set; }
            public IAsyncResult RecieveAsyncResult { get; set; }
            public bool Recieving { get; set; }
            public BinMsgIOV4 Msg { get; set; }
            /// <summary>
            /// Holds bytes the reader did not consume at the end of a datagram; receiveCallback
            /// puts them in front of the next datagram, and UsedShortBuffer tells how many of them
            /// are valid.
            /// </summary>
            public byte[] Shortbuffer { get; set; }
            public int UsedShortBuffer { get; set; }
            /// <summary>
            /// Once true, receiveCallback and CheckRecieving post no new receives; a receive that
            /// is already pending still completes.
            /// </summary>
            public bool Stop { get; set; }
            /// <summary>
            /// Time of the last receive callback or of the last restart attempt by CheckRecieving.
            /// It starts at DateTime.MinValue, so a socket that never got a callback is due for a
            /// restart on the first check.
            /// </summary>
            public DateTime RecieveCallback { get; set; }

            public Client(ICryptor cryptor)
            {
                Recieving = false;
                Stop = false;
                Shortbuffer = new byte[65536];
                Msg = new BinMsgIOV4();
                Msg.Cryptor = cryptor;
                // The reader must be initialised before the first addReaderBuf call in
                // receiveCallback.
                Msg.initReader();
            }
        }
        private List<Client> _clients;
        private ICryptor _cryptor;

        private long _recievedBytes;
        private long _sentBytes;

        /// <summary>
        /// Binds one client per local address to the same port. A failure for one address is traced
        /// and that address is left out, because the client is only added after every setup step
        /// succeeded. A failure while listing the addresses leaves the service with no clients, and
        /// every method then does nothing.
        /// </summary>
        public UDPService(int port, ICryptor cryptor)
        {
            _clients = new List<Client>();
            _cryptor = cryptor;
            try
            {
                foreach (IIPAddress ip in GARVATRODataModel.Platform.GetLocalIPAddresses())
                {
                    try
                    {
                        Client c = new Client(_cryptor);
                        c.EndPoint = GARVATRODataModel.Platform.CreateIPEndPoint(ip, port);
                        c.UDPClient = GARVATRODataModel.Platform.CreateUDPClient(c.EndPoint);
                        c.UDPClient.EnableBroadcast = true;
                        c.UDPClient.DontFragment = true;

                        c.RecieveAsyncResult = c.UDPClient.BeginReceive(receiveCallback, c);
                        // Recieving is only set when a pending receive was returned; a client left
                        // at false here is picked up later by Start or CheckRecieving.
                        if (c.RecieveAsyncResult != null)
                        {
                            c.Recieving = true;
                        }
                        _clients.Add(c);
                    }
                    catch (Exception ex)
                    {
                        GARVATRODataModel.Platform.TraceWriteLine("UDPService::ctor: " + ex.Message);
                        GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                    }
                }
             }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("UDPService::ctor: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Explicit accessors over the private delegate, so receiveCallback can test it for null
        /// before calling it.
        /// </summary>
        public event RecievedUDPMessage OnRecievedMessage { add { _onRecievedMessage += value; } remove { _onRecievedMessage -= value; } }

        /// <summary>
        /// Sets Stop so that the callback of a pending receive does not post another receive.
        /// </summary>
        public void Stop()
        {
            foreach (Client client in _clients)
            {
                client.Stop = true;
            }
        }

        /// <summary>
        /// Clears Stop on every client and posts a receive only where none is pending, so calling
        /// it twice does not post a second receive on a socket that is already receiving.
        /// </summary>
        public void Start()
        {
            foreach (Client client in _clients)
            {
                client.Stop = false;
                if (client.Recieving)
                {
                    continue;
                }
                client.RecieveAsyncResult = client.UDPClient.BeginReceive(receiveCallback, client);
                if (client.RecieveAsyncResult != null)
                {
                    client.Recieving = true;
                }
            }
        }

        /// <summary>
        /// Sends the same datagram once through every socket. _sentBytes grows by the message
        /// length per socket as soon as BeginSend returns, before the send completes: a 100-byte
        /// message over 3 sockets adds 300. A socket whose BeginSend throws is traced and not
        /// counted.
        /// </summary>
        public void Send(IIPEndPoint endPoint, byte[] msg)
        {
            foreach (Client client in _clients)
            {
                try
                {
                    client.UDPClient.BeginSend(msg, msg.Length, endPoint, sendCallback, client);
                    _sentBytes += msg.Length;
                }
                catch (Exception ex)
                {
                    GARVATRODataModel.Platform.TraceWriteLine("UDPService::Send: " + ex.Message);
                    GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Same as the endpoint overload, but BeginSend is called without a destination, so the
        /// target is left to each socket.
        /// </summary>
        public void Send(byte[] msg)
        {
            foreach (Client client in _clients)
            {
                try
                {
                    client.UDPClient.BeginSend(msg, msg.Length, sendCallback, client);
                    _sentBytes += msg.Length;
                }
                catch (Exception ex)
                {
                    GARVATRODataModel.Platform.TraceWriteLine("UDPService::Send: " + ex.Message);
                    GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Serialises the message once with the service's cryptor, passing true as the third
        /// argument of getBuffer only when a cryptor is set, and then sends those bytes through
        /// every socket. The message is disposed afterwards, so the caller must not use it again.
        /// </summary>
        public void Send(IIPEndPoint endPoint, BinMsgIOV4 msg)
        {
            byte[] outbuf = null;
            msg.Cryptor = _cryptor;
            msg.getBuffer(out outbuf, true, _cryptor != null);
            foreach (Client client in _clients)
            {
                try
                {
                    client.UDPClient.BeginSend(outbuf, outbuf.Length, endPoint, sendCallback, client);
                    _sentBytes += outbuf.Length;
                }
                catch (Exception ex)
                {
                    GARVATRODataModel.Platform.TraceWriteLine("UDPService::Send: " + ex.Message);
                    GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                }
            }
            msg.Dispose();
        }

        /// <summary>
        /// Serialises like the endpoint overload but sends without a destination. This overload
        /// does not dispose the message, so disposing it stays the caller's job.
        /// </summary>
        public void Send(BinMsgIOV4 msg)
        {
            byte[] outbuf = null;
            msg.Cryptor = _cryptor;
            msg.getBuffer(out outbuf, true, _cryptor != null);
            foreach (Client client in _clients)
            {
                try
                {
                    client.UDPClient.BeginSend(outbuf, outbuf.Length, sendCallback, client);
                    _sentBytes += outbuf.Length;
                }
                catch (Exception ex)
                {
                    GARVATRODataModel.Platform.TraceWriteLine("UDPService::Send: " + ex.Message);
                    GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The cryptor shared by every reader and every outgoing message; it has no setter, so it
        /// stays fixed for the life of the service.
        /// </summary>
        public ICryptor Cryptor
        {
            get
            {
                return _cryptor;
            }
        }

        /// <summary>
        /// Counts the datagram bytes returned by EndReceive, not the leftover bytes that are added
        /// back in front of them.
        /// </summary>
        public long RecievedBytes
        {
            get { return _recievedBytes; }
        }

        public long SentBytes
        {
            get { return _sentBytes; }
        }

        /// <summary>
        /// Restarts receiving on sockets that have no receive pending and have had no callback or
        /// restart attempt for more than ten seconds. The time is stamped before trying, so a
        /// socket whose BeginReceive keeps throwing is retried at most once every ten seconds.
        /// Stopped sockets are skipped but still stamped. For a callback at t that could not
        /// repost, a check at t+5 s does nothing and a check at t+11 s reposts.
        /// </summary>
        public void CheckRecieving()
        {
            foreach (Client client in _clients)
            {
                if (client.UDPClient != null && !client.Recieving)
                {
                    if ((DateTime.UtcNow - client.RecieveCallback).TotalSeconds > 10)
                    {
                        client.RecieveCallback = DateTime.UtcNow;
                        try
                        {
                            if (!client.Stop)
                            {
                                client.RecieveAsyncResult = client.UDPClient.BeginReceive(receiveCallback, client);
                                if (client.RecieveAsyncResult != null)
                                {
                                    client.Recieving = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes one receive, splits the bytes into messages, raises OnRecievedMessage for each
        /// one, and then posts the next receive. Recieving is cleared first so that CheckRecieving
        /// can find a socket whose next receive was never posted.
        /// </summary>
        private void receiveCallback(IAsyncResult ar)
        {
            Client client = (Client)ar.AsyncState;
            client.RecieveCallback = DateTime.UtcNow;
            client.Recieving = false;
            // Starts as the bound endpoint and is replaced by EndReceive with the sender's
            // endpoint, which is what the handlers receive.
            IIPEndPoint remote = client.EndPoint;
            byte[] inbuf = null;
            try
            {
                inbuf = client.UDPClient.EndReceive(ar, ref remote);
                _recievedBytes += inbuf.Length;
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("UDPService::receiveCallback: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                // Even after a failed receive the socket goes back to listening unless it is
                // stopped; otherwise only CheckRecieving could revive it.
                try
                {
                    if (!client.Stop)
                    {
                        client.RecieveAsyncResult = client.UDPClient.BeginReceive(receiveCallback, client);
                        if (client.RecieveAsyncResult != null)
                        {
                            client.Recieving = true;
                        }
                    }
                }
                catch (Exception)
                {
                }

                return;
            }
            int inBufLength = inbuf.Length;
            // Joins the leftover bytes with the new datagram: with 10 leftover bytes and a
            // 100-byte datagram, data is 110 bytes long and its first 10 bytes come from the short
            // buffer.
            byte[] data = new byte[inBufLength + client.UsedShortBuffer];
            for (int i = 0; i < client.UsedShortBuffer; i++)
                data[i] = client.Shortbuffer[i];
            for (int i = 0; i < inBufLength; i++)
                data[client.UsedShortBuffer + i] = inbuf[i];
            inBufLength += client.UsedShortBuffer;
            client.UsedShortBuffer = 0;

            // addReaderBuf returns how many of the offered bytes were left unused, so rest - read
            // is the amount it consumed, and all_reads moves forward by that amount.
            int read = 0;
            int all_reads = 0;
            do
            {
                int rest = inBufLength - all_reads;
                read = client.Msg.addReaderBuf(data, all_reads, rest);
                if (read >= 0)
                {
                    // Nothing was consumed, so the remaining bytes are kept in the short buffer
                    // and the same reader waits for the next datagram.
                    if (read == rest)
                    {
                        for (int i = 0; i < rest; i++)
                            client.Shortbuffer[i] = data[all_reads + i];
                        client.UsedShortBuffer = rest;
                        break;
                    }
                    // Some bytes were consumed: the message is decrypted and raised only if it
                    // holds data, and either way a fresh reader with the shared cryptor takes over
                    // the remaining bytes.
                    if (client.Msg.HasData)
                    {
                        client.Msg.decryptData();
                        if (_onRecievedMessage != null)
                        {
                            Helper.CallDelegate(_onRecievedMessage, this, remote, client.Msg);
                        }
                    }
                    client.Msg = new BinMsgIOV4();
                    client.Msg.Cryptor = _cryptor;
                    client.Msg.initReader();
                }
                // Trace: with 110 bytes where the first message takes 40, read is 70 and all_reads
                // becomes 40; the next call, with rest 70, takes all of it, read is 0 and the loop
                // ends. A negative result leaves the reader as it is and also ends the loop.
                all_reads += rest - read;
            } while (read > 0);
            // The next receive is posted only after every message in this datagram has been
            // raised.
            try
            {
                if (!client.Stop)
                {
                    client.RecieveAsyncResult = client.UDPClient.BeginReceive(receiveCallback, client);
                    if (client.RecieveAsyncResult != null)
                    {
                        client.Recieving = true;
                    }
                }
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("UDPService::receiveCallback: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Completes a send started by one of the Send overloads; failures are only traced and do
        /// not change _sentBytes.
        /// </summary>
        private void sendCallback(IAsyncResult ar)
        {
            if (ar != null)
            {
                Client client = (Client)ar.AsyncState;
                try
                {
                    client.UDPClient.EndSend(ar);
                }
                catch (Exception ex)
                {
                    GARVATRODataModel.Platform.TraceWriteLine("UDPService::sendCallback: " + ex.Message);
                    GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
                }
            }
        }
    }
}
