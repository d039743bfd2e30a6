using System;
using PELLERIX.CommonPCL;
using PELLERIX.BinaryPCL;

namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    class TCPClient
    {
        protected Boolean connected;
        protected Boolean connecting;
        // Client-Object
        protected BinMsgIO msg;
        protected byte[] shortbuffer;
        protected int usedShortBuffer;
        protected MessageDispatcher dispatcher;
        
        protected ITcpClient client;

        protected byte[] readBuffer;
        public TCPClient(MessageDispatcher disp)
        {
            connected = false;
            connecting = false;
            usedShortBuffer = 0;
            dispatcher = disp;
            shortbuffer = new byte[1024];
            readBuffer = new byte[4096];
            msg = new BinMsgIO();
            msg.initReader();
            client = Client.Platform.CreateTCPClient();
        }

        public void connect(string host, int port)
        {
            try
            {
                if( !Connected )
                {
                    connected = false;
                    if (client != null)
                        client.Dispose();
                    client = null;
                    connecting = true;
                    client = Client.Platform.CreateTCPClient();
                    client.BeginConnect( host, port, connectCallback, client);
                }
            }
            catch (Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.connect: " + excep.Message);
                connecting = false;
            }
        }

        public void close()
        {
            try
            {
                client.Close();
            }
            catch (Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.close: " + excep.Message);
            }
            connected = false;
            connecting = false;
        }

        public void sendBuf(byte[] buf, int len)
        {
            try
            {
                if (Connected)
                {
                    client.GetStream().BeginWrite( buf, 0, len, writeCallback, client);
                }
            }
            catch (Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.sendBuf: " + excep.Message);
                dispatcher.handle_close();
                connected = false;
            }
        }

        public Boolean Connected
        {
            get { return connected; }
        }

        public Boolean Connecting
        {
            get { return connecting; }
        }

        protected void doRead()
        {
            try
            {
                client.GetStream().BeginRead(readBuffer, 0, readBuffer.Length, readCallback, client);
            }
            catch (Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.doReader: " + excep.Message);
                dispatcher.handle_close();
                connected = false;
            }
        }

        protected void connectCallback(IAsyncResult ar)
        {
            try
            {
                if (ar.AsyncState == client)
                {
                    client.EndConnect(ar);
                    connected = true;
                    connecting = false;
                    dispatcher.handle_open();
                    doRead();
                }
            }
            catch(Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.connectCallback: " + excep.Message);
                connected = false;
                connecting = false;
            }
        }

        protected void writeCallback(IAsyncResult ar)
        {
            try
            {
                client.GetStream().EndWrite(ar);
            }
            catch (Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.writeCallback: " + excep.Message);
                dispatcher.handle_close();
                connected = false;
            }
        }

       
        protected void readCallback(IAsyncResult ar)
        {
            try
            {
                int bytesread = 0;

                bytesread = client.GetStream().EndRead(ar);
                if( bytesread > 0 )
                {
                    byte[] bbuf = new byte[ bytesread + usedShortBuffer ];
                    int msgOfs;
                    int readOfs;
                    for (int i = 0; i < usedShortBuffer; i++)
                        bbuf[i] = shortbuffer[i];
                    for (int i = 0; i < bytesread; i++)
                        bbuf[usedShortBuffer + i] = readBuffer[i];
                    bytesread += usedShortBuffer;
                    usedShortBuffer = 0;
                    
                    msgOfs = 0;
                    readOfs = 0;
                    do
                    {
                        int readlen = bytesread - readOfs;
                        msgOfs = msg.addReaderBuf(bbuf, readOfs, readlen);
                        if (msgOfs >= 0)
                        {
                            if (msgOfs == readlen)
                            {
                                for (int i = 0; i < readlen; i++)
                                    shortbuffer[i] = bbuf[readOfs + i];
                                usedShortBuffer = readlen;
                                break;
                            }
                            dispatcher.addMessage(new ClientMessage(msg));
                            msg = new BinMsgIO();
                            msg.initReader();
                        }
                        readOfs += (readlen - msgOfs);
                    }
                    while (msgOfs > 0);
                    doRead();
                }
                else
                {
                    dispatcher.handle_close();
                    connected = false;
                }
            }
            catch (Exception excep)
            {
                Client.Platform.TraceWriteLine("TCPClient.readCallback: " + excep.Message);
                dispatcher.handle_close();
                connected = false;
            }
        }
    }
#endif
}
