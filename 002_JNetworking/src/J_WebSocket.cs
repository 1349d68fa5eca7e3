/*
 * Implements a WebSocket client over a J_TCPClient. ConnectTo with a path opens TCP. When TCP
 * connects, an HTTP upgrade request is sent, and the pre_negotiated handlers collect the reply. On
 * a 101 status they swap in the framing handlers and raise CONNECTED. Incoming bytes collect in
 * RXBuffer, and AddDataToSecondBuffer splits them into frames. It joins fragmented messages in
 * secondaryBuffer, raises DataRX with each complete payload, answers pings and raises OnPong.
 * Outgoing data is wrapped in masked frames by ToWebSocketPacket. Only the overloads that take a
 * path connect; the two without one throw.
 */
using System;

using Crestron.SimplSharp;

namespace J_Networking
{
    public class J_WebSocket : J_Socket
    {
        J_Debug.J_Debugger.J_DebugSystem myDebugger = J_Debug.J_Debugger.CreateSubSystem(DebugSystem);
        public const string DebugSystem = "J_WebSocket";
        /// <summary>
        /// Replaced on every ConnectTo, and null before the first one; the properties guard against
        /// that null.
        /// </summary>
        J_TCPClient tcpClient;
        /// <summary>
        /// The request target written into the upgrade request's GET line.
        /// </summary>
        string Path = "";
        /// <summary>
        /// Holds raw received bytes not yet consumed as frames, from index 0 up to posInBuffer. Its
        /// size is set by the bufferSize given to ConnectTo.
        /// </summary>
        byte[] RXBuffer;
        /// <summary>
        /// Collects the payloads of data frames without the FIN bit until the final fragment
        /// arrives. posInSecondaryBuffer is its fill level.
        /// </summary>
        byte[] secondaryBuffer;

        int posInBuffer;
        int posInSecondaryBuffer;

        /// <summary>
        /// Raised from the frame parser while J_WebSocketOnPongEventHandler_Lock is held, the same
        /// lock the add and remove accessors take.
        /// </summary>
        private event J_WebSocketOnPongEventHandler _OnPong;
        /// <summary>
        /// Event fired when a PONG frame is returned from the server.
        /// 
        /// RFC states PING/PONG is essentially a no-op used to keep the connection alive between endpoints
        /// </summary>
        public event J_WebSocketOnPongEventHandler OnPong
        {
            add
            {
                lock (J_WebSocketOnPongEventHandler_Lock)
                {
                    _OnPong += value;
                }
            }
            remove
            {
                lock (J_WebSocketOnPongEventHandler_Lock)
                {
                    _OnPong -= value;
                }
            }
        }
        private object J_WebSocketOnPongEventHandler_Lock = new object();
        public delegate void J_WebSocketOnPongEventHandler(J_Socket j_Socket);

        public bool IsConnected
        {
            get
            {
                if (null != tcpClient)
                   return tcpClient.IsConnected;

                return false;

            }
        }

        public int Port
        {
            get
            {
                if (null != tcpClient)
                    return tcpClient.Port;

                return 0;

            }
        }

        public string RemoteAddress
        {
            get
            {
                if (null != tcpClient)
                    return tcpClient.RemoteAddress;

                return "0.0.0.0";

            }
        }

        public string LocalAddress
        {
            get
            {
                if (null != tcpClient)
                    return tcpClient.LocalAddress;

                return "0.0.0.0";

            }
        }
        #region Event Handlers
        /// <summary>
        /// Handshake reply text gathered across TCP chunks; it is cleared once a complete header
        /// block has been handled.
        /// </summary>
        string pre_negotiated_buffer = "";

        /// <summary>
        /// Before the upgrade, a TCP CONNECTED is not passed on; it triggers the upgrade request
        /// instead. Every other status is forwarded unchanged.
        /// </summary>
        private void pre_negotiated_ConnectionChange(J_Socket j_Socket, J_Socket.J_SocketStatus clientSocketStatus)
        {
            myDebugger.PrintLine("ConnectionChange: " + clientSocketStatus);
            if(J_Socket.J_SocketStatus.CONNECTED == clientSocketStatus)
            {
                string request = "GET " + Path + " HTTP/1.1\r\n";
                // Sixteen random bytes, Base64-encoded into a 24-character Sec-WebSocket-Key as
                // RFC 6455 requires.
                byte[] key = new byte[16];
                Random rnd = new Random();
                for (int i = 0; i < 16; i++)
                {
                    key[i] = (byte)rnd.Next(0, 256);
                }
                // The Host header reuses the TCP link's remote address and port.
                request += "Host: " + RemoteAddress + ":" + Port + "\r\n";
                request += "Upgrade: websocket\r\n";
                request += "Connection: Upgrade\r\n";
                request += "Sec-WebSocket-Key: " + Convert.ToBase64String(key) + "\r\n";
                request += "Origin: http://example.com\r\n";
                // Version 13 is the RFC 6455 protocol version.
                request += "Sec-WebSocket-Version: " +13+ "\r\n";
                // The empty line ends the request headers.
                request += "\r\n";


                myDebugger.PrintLine("Upgrade Request: \r\n" + request);
                tcpClient.SendData(System.Text.Encoding.ASCII.GetBytes(request));
            }else
            {
                Raise_SocketStatusChange(this, clientSocketStatus);
            }
        }


        /// <summary>
        /// Response text is collected until the blank line that ends the HTTP headers. Any frame
        /// bytes arriving in the same chunk are parsed as frames once the upgrade succeeds.
        /// </summary>
        private void pre_negotiated_RX(J_Socket j_Socket, byte[] theData)
        {
            // ASCII decoding keeps one character per byte, which the frameBytes arithmetic below
            // relies on.
            pre_negotiated_buffer +=  System.Text.Encoding.ASCII.GetString(theData, 0, theData.Length);

            // Nothing is decided until the blank line that ends the reply headers has arrived.
            if(pre_negotiated_buffer.Contains("\r\n\r\n"))
            {
                myDebugger.PrintLine("Upgrade Response: \r\n" + pre_negotiated_buffer);
                // The handshake succeeds only if the buffer starts with this exact status line.
                // Any other response closes the TCP link, which raises DISCONNECTED.
                if(0 == pre_negotiated_buffer.IndexOf("HTTP/1.1 101 Switching Protocols"))
                {
                    // Swaps the handshake handlers for the framing handlers, so later chunks go to
                    // RX and frame parsing.
                    tcpClient.SocketStatusChange -= pre_negotiated_ConnectionChange;
                    tcpClient.DataRX -= pre_negotiated_RX;
                    tcpClient.DataTX -= pre_negotiated_TX;

                    tcpClient.SocketStatusChange += ConnectionChange;
                    tcpClient.DataRX += RX;
                    tcpClient.DataTX += TX;


                    // Subscribers see CONNECTED only now, after the 101 reply, not when TCP
                    // connected.
                    Raise_SocketStatusChange(this, J_Socket.J_SocketStatus.CONNECTED);

                    // One ASCII character a byte, so the bytes after the headers end theData.
                    int frameBytes = pre_negotiated_buffer.Length - pre_negotiated_buffer.IndexOf("\r\n\r\n", StringComparison.Ordinal) - 4;
                    // Example: a buffered reply of 129 characters whose headers end at index 120
                    // gives 129 - 120 - 4 = 5, so the last 5 bytes of theData are parsed as frame
                    // data.
                    if (0 != frameBytes)
                        RX(j_Socket, new ArraySegment<byte>(theData, theData.Length - frameBytes, frameBytes).ToArray());

                }else
                {
                    // pre_negotiated_ConnectionChange hands on the DISCONNECTED this raises.
                    tcpClient.Disconnect();

                }

                // Cleared so a later handshake on this instance starts from empty text.
                pre_negotiated_buffer = "";
            }
        }

        /// <summary>
        /// During the handshake, sends are only logged and DataTX is not raised to subscribers.
        /// </summary>
        private void pre_negotiated_TX(J_Socket j_Socket,int numberOfBytes)
        {
            myDebugger.PrintLine("Sent: " + numberOfBytes);
        }

        /// <summary>
        /// After the upgrade, every TCP status is passed straight through to subscribers.
        /// </summary>
        private void ConnectionChange(J_Socket j_Socket,J_Socket.J_SocketStatus clientSocketStatus)
        {
            myDebugger.PrintLine("ConnectionChange: " + clientSocketStatus);
            Raise_SocketStatusChange(this, clientSocketStatus);

        }

        /// <summary>
        /// Appends the chunk to RXBuffer and then parses whatever frames are complete. A chunk that
        /// does not fit in the remaining space makes Array.Copy throw, and the link is closed.
        /// Example: a 32000-byte buffer holding 31990 bytes, plus a 20-byte chunk, leads to a
        /// disconnect.
        /// </summary>
        private void RX(J_Socket j_Socket, byte[] theData)
        {
            myDebugger.PrintLine("Received: " + theData.Length + " bytes");
            try
            {
                Array.Copy(theData, 0, RXBuffer, posInBuffer, theData.Length);
                posInBuffer += theData.Length;
                AddDataToSecondBuffer();
                myDebugger.PrintLine("Bytes in buffer: " + posInBuffer);
            }
            catch (Exception e)
            {
                myDebugger.PrintLine("Exception doing copy: " + e.ToString());
                tcpClient.Disconnect();
                return;


            }
        }


        private void TX(J_Socket j_Socket, int numberOfBytes)
        {
            myDebugger.PrintLine("Sent: " + numberOfBytes + " bytes");

            Raise_TX(this,numberOfBytes);
        }

        #endregion Event Handlers


        /// <summary>
        /// Builds one client frame: byte 0 is 129 (0x81, FIN plus the text opcode), then the length
        /// bytes, the 4-byte mask and the masked payload. Lengths up to 125 use a single byte
        /// carrying the 0x80 mask bit. Lengths up to 65535 use 0xFE (mask bit plus 126) followed by
        /// a 16-bit big-endian length. Example: 5 bytes give the header [0x85] and an 11-byte
        /// packet; 300 bytes give [0xFE, 0x01, 0x2C] and a 308-byte packet.
        /// </summary>
        byte[] ToWebSocketPacket(byte[] theData)
        {
            byte[] packet;
            byte[] headerBytes;

            byte[] mask = new byte[4];
            if(theData.Length < 126)
            {
                headerBytes = new byte[1];
                headerBytes[0] = (byte)(0x80 | theData.Length);

            }else if (theData.Length <= 65535)
            {
                headerBytes = new byte[3];
                headerBytes[0] = 0xFE;
                headerBytes[1] = (byte)(theData.Length >> 8);
                headerBytes[2] = (byte)(theData.Length & 0xFF);
            }else
            {
                // Payloads over 65535 bytes produce an empty array instead of a frame.
                return new byte[0];
            }

            Random random = new Random();
            for(int i=0;i<4;i++)
            {
                // The upper bound of Random.Next is exclusive, so each mask byte is in the range 0
                // to 255.
                mask[i] = (byte)random.Next(0, 256); // Random(min, max)
            }

            for(int i=0;i<theData.Length;i++)
            {
                // Masks the caller's array in place, so after this call theData holds the masked
                // bytes.
                theData[i] = (byte)(theData[i] ^ mask[i%4]);
            }

            packet = new byte[1+headerBytes.Length + mask.Length + theData.Length];
            // The length byte or bytes follow at index 1, then the mask key, then the payload.
            packet[0] = 129;

            int j = 1;
            for(int i=0;i<headerBytes.Length;i++,j++)
            {
                packet[j] = headerBytes[i];
            }

            for(int i=0;i<mask.Length;i++,j++)
            {
                packet[j] = mask[i];
            }

            for (int i=0;i<theData.Length;i++,j++)
            {
                packet[j] = theData[i];
            }


            return packet;
        }
        #region Helper Functions

        /// <summary>
        /// Takes the data from the RXBuffer and adds it to the secondary buffer
        /// </summary>
        void AddDataToSecondBuffer()
        {
            // Holds one complete message to raise; it is emptied after every pass of the loop.
            byte[] returnBuffer = new byte[0];
            bool masked = false;
            bool again = false;
            int payloadLength = -1;
            int offset = 0;

            // Each pass parses at most one frame from the start of RXBuffer. The loop repeats only
            // when a frame was consumed and bytes remain behind it.
            do
            {
                again = false;
                masked = false;
                if (0 == posInBuffer)
                    break;

                // Only a high nibble of 0x0 or 0x8 is accepted, meaning the RSV bits are clear;
                // anything else closes the TCP link.
                if(0x00 != (RXBuffer[0] >> 4) && 0x8 != (RXBuffer[0]>>4))
                {
                    tcpClient.Disconnect();
                }

                if (posInBuffer < 2)
                {
                    //Not enough data to parse
                    break;
                }

                // The mask bit in the second byte says whether a 4-byte key follows the length
                // field.
                if (128 == (RXBuffer[1] & 128))
                {
                    masked = true;
                }
                // The 7-bit length value 126 means a 16-bit length follows; 127 means a 64-bit
                // length follows.
                payloadLength = (RXBuffer[1] & 127);
                if (payloadLength < 126)
                {
                    offset = 2;
                }
                else if (payloadLength == 126)
                {
                    if (posInBuffer < 4)
                    {
                        //not enough data to parse;
                        break;
                    }

                    // Big-endian: the bytes 0x01 and 0x2C give 300, with the payload starting at
                    // offset 4 before any mask.
                    payloadLength = (RXBuffer[2] << 8);
                    payloadLength += RXBuffer[3];
                    offset = 4;

                }
                else if (payloadLength == 127)
                {
                    if (posInBuffer < 10)
                    {
                        break;
                    }
                    // The 8 bytes are read big-endian. A negative value (top bit set) or one
                    // larger than RXBuffer closes the link and drops all buffered bytes.
                    long longPayloadLength = 0;
                    for (int k = 2; k < 10; k++)
                    {
                        longPayloadLength <<= 8;
                        longPayloadLength += RXBuffer[k];
                    }
                    if (longPayloadLength < 0 || longPayloadLength > RXBuffer.Length)
                    {
                        myDebugger.PrintLine("Frame length " + longPayloadLength + " exceeds buffer size " + RXBuffer.Length);
                        tcpClient.Disconnect();
                        posInBuffer = 0;
                        break;
                    }
                    payloadLength = (int)longPayloadLength;
                    offset = 10;
                }

                if (masked)
                {
                    // The offset now points past the mask key to the first payload byte.
                    offset += 4;
                }
                // A frame that could never fit in RXBuffer would never complete, so the link is
                // closed and the buffer emptied. Example: a 16-bit length of 40000 with a
                // 32000-byte buffer.
                if (payloadLength < -1 || payloadLength > RXBuffer.Length - offset)
                {
                    myDebugger.PrintLine("Frame length " + payloadLength + " exceeds buffer size " + RXBuffer.Length);
                    tcpClient.Disconnect();
                    posInBuffer = 0;
                    break;
                }
                if (payloadLength != -1)
                {
                    // Until the whole frame is buffered, the bytes stay in place for the next RX
                    // call.
                    if (posInBuffer >= payloadLength + offset)
                    {
                        byte[] mask = new byte[4];
                        if (masked)
                        {
                            // The mask key is the four bytes just before the payload.
                            mask[0] = RXBuffer[offset - 4];
                            mask[1] = RXBuffer[offset - 3];
                            mask[2] = RXBuffer[offset - 2];
                            mask[3] = RXBuffer[offset - 1];
                        }

                        // The low nibble of the first byte is the opcode. Opcodes not listed here
                        // are consumed without any effect.
                        switch(0xF & (RXBuffer[0]))
                        {
                            case 0: // Continuation
                            case 1: // TEXT
                            case 2: // BINARY

                                returnBuffer = new byte[] { };
                                //Create a copy of our current data

                                long j = 0;
                                // A FIN data frame completes a message. It is combined with any
                                // earlier fragments, so fragments of 3 and 4 bytes followed by a
                                // final 2 bytes raise one 9-byte message.
                                if (0x80 == (RXBuffer[0] & 0x80))
                                {
                                    returnBuffer = new byte[posInSecondaryBuffer + payloadLength];
                                    if (0 != posInSecondaryBuffer)
                                    {
                                        for (j = 0; j < posInSecondaryBuffer; j++)
                                        {
                                            returnBuffer[j] = secondaryBuffer[j];
                                        }
                                    }


                                    // j equals posInSecondaryBuffer after the copy above, or 0
                                    // when there were no fragments, so the payload is appended
                                    // after the earlier fragments.
                                    for (long i = offset, newPos = j, newPosCrypto = 0; i < payloadLength + offset; i++, newPos++, newPosCrypto++)
                                    {
                                        returnBuffer[newPos] = RXBuffer[i];
                                        if (masked)
                                            returnBuffer[newPos] = (byte)(returnBuffer[newPos] ^ mask[newPosCrypto % 4]);
                                    }
                                    if (0 != posInSecondaryBuffer)
                                        posInSecondaryBuffer = 0;

                                }
                                else
                                {
                                    // A non-final fragment is unmasked into secondaryBuffer, and
                                    // anything beyond its capacity is cut off.
                                    for (long i = offset, newPosCrypto = 0; i < payloadLength + offset && posInSecondaryBuffer < secondaryBuffer.Length; i++, posInSecondaryBuffer++, newPosCrypto++)
                                    {
                                        secondaryBuffer[posInSecondaryBuffer] = RXBuffer[i];
                                        if (masked)
                                            secondaryBuffer[posInSecondaryBuffer] = (byte)(secondaryBuffer[posInSecondaryBuffer] ^ mask[newPosCrypto % 4]);

                                    }
                                }
                                break;
                            case 8://clean up and close the conn

                                // Subscribers learn of the close through the TCP status change
                                // passed on by ConnectionChange.
                                this.tcpClient.Disconnect();
                                returnBuffer = new byte[] { };

                                break;
                            case 9://ping packet, answer with a pong
                                // returnBuffer is empty here, so the pong carries no payload and
                                // its length byte is 0x80.
                                byte[] pongPacket = ToWebSocketPacket(returnBuffer);

                                // 138 is 0x8A, FIN plus the pong opcode, replacing the text opcode
                                // that ToWebSocketPacket wrote.
                                pongPacket[0] = 138;

                                tcpClient.SendDataASync(pongPacket);

                                returnBuffer = new byte[] { };
                                break;
                            case 10://pong packet
                                lock(J_WebSocketOnPongEventHandler_Lock )
                                { 
                                    if (null != _OnPong)
                                        _OnPong(this);
                                }
                                returnBuffer = new byte[] { };
                                break;

                        }


                        // Shifts the bytes after this frame to the front. Example: posInBuffer 20,
                        // offset 2 and payload 5 give frameEnd 7, so 13 bytes move down and the
                        // loop runs again.
                        int frameEnd = offset + payloadLength;
                        Array.Copy(RXBuffer, frameEnd, RXBuffer, 0, posInBuffer - frameEnd);
                        posInBuffer -= frameEnd;
                        if(posInBuffer != 0)
                            again = true;
                    }
                }

                // Only complete, non-empty data messages reach DataRX; control frames leave
                // returnBuffer empty.
                if (0 != returnBuffer.Length)
                {
                    Raise_RX(this, returnBuffer);
                }
                returnBuffer = new byte[] { };
            } while (again);

        }
        #endregion Helper Functions



        #region Functions

        #region OverRide
        /// <summary>
        /// Detaches every handler from the previous link before closing it, so that link's
        /// DISCONNECTED is not reported. It then allocates fresh buffers and starts a new TCP link
        /// with the handshake handlers. CONNECTED is raised later, after the 101 reply.
        /// </summary>
        public  void ConnectTo(string host, int port, int bufferSize,string path)
        {
            this.Path = path;
            myDebugger.PrintLine("Connect to: " + host + ":" + port + " with a buffer of: " + bufferSize + " bytes");
            if (null != this.tcpClient)
            {
                // The previous link is released without events, so it cannot report on the new one.
                this.tcpClient.SocketStatusChange -= pre_negotiated_ConnectionChange;
                this.tcpClient.DataRX -= pre_negotiated_RX;
                this.tcpClient.DataTX -= pre_negotiated_TX;
                this.tcpClient.SocketStatusChange -= ConnectionChange;
                this.tcpClient.DataRX -= RX;
                this.tcpClient.DataTX -= TX;
                this.tcpClient.Disconnect();
            }
            // New buffers discard any partial frame or fragment left over from the previous link.
            this.RXBuffer = new byte[bufferSize];
            this.secondaryBuffer = new byte[bufferSize];
            // Both fill counters restart at 0 to match the new, empty buffers.
            posInSecondaryBuffer = posInBuffer = 0;
            this.tcpClient = new J_TCPClient();
            this.tcpClient.SocketStatusChange += pre_negotiated_ConnectionChange;
            this.tcpClient.DataRX += pre_negotiated_RX;
            this.tcpClient.DataTX += pre_negotiated_TX;
           this.tcpClient.ConnectTo(host, port, bufferSize);
        }

        public void ConnectTo(string host, int port,string path)
        {
            ConnectTo(host, port, J_Socket.DEFAULT_BUFFERSIZE, path);
        }

        /// <summary>
        /// Always throws, because the upgrade request needs a path.
        /// </summary>
        public override void ConnectTo(string host, int port)
        {
            throw new NotImplementedException("WebSocket requires you also provide a path to connect to on upgrade");

            
        }

        /// <summary>
        /// Always throws, for the same reason as the two-argument overload.
        /// </summary>
        public override void ConnectTo(string host, int port, int bufferSize)
        {
            throw new NotImplementedException("WebSocket requires you also provide a path to connect to on upgrade");


        }

        /// <summary>
        /// Must follow ConnectTo. DISCONNECTED reaches subscribers through the TCP status event
        /// rather than from here.
        /// </summary>
        public override void Disconnect()
        {
            myDebugger.PrintLine("Disconnecting: " + this.RemoteAddress + ":" + this.Port);
            this.tcpClient.Disconnect();
        }

        public override void SendData(byte[] theData)
        {
            // Logged before framing, because ToWebSocketPacket masks theData in place.
            myDebugger.PrintLine("To Send:" + System.Text.Encoding.ASCII.GetString(theData, 0, theData.Length));

            this.tcpClient.SendData(ToWebSocketPacket(theData));
        }



        public override void SendDataASync(byte[] theData)
        {
            // Follows the same framing path as SendData; DataTX is raised through TX once the TCP
            // client reports the send.
            this.tcpClient.SendDataASync(ToWebSocketPacket(theData));
        }
        #endregion OverRide

        public void SendPing()
        {
            // The four bytes "PING" are framed as text, and the first byte is then rewritten.
            byte[] data = ToWebSocketPacket(System.Text.Encoding.ASCII.GetBytes("PING"));
            // 137 is 0x89, FIN plus the ping opcode; the server's pong later raises OnPong.
            data[0] = 137;
            this.tcpClient.SendDataASync(data);
        }

        #endregion Functions

        #region Overloads

        public override string ToString()
        {
            if (IsConnected)
            {
                return LocalAddress +" is connected to " + RemoteAddress + ":" + Port;
            }
            else
                return "Not Connected";
        }

        #endregion

    }
}
