/*
 * Carries the same DLE-framed exchange as the serial class over a TCP client socket. OpenPort
 * connects once and stores the socket, and every other method uses it afterwards. There is no
 * background buffer here. Each receive method reads Available once per second and calls Receive
 * only when bytes are already waiting, so the loop is not held up by an empty socket.
 * CleanReceiveBuff drains pending bytes and looks for one fixed reply at the start of the last
 * chunk.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ERcomms
{
    class EthernetPort
    {
        Socket EthernetSocket;
        byte[] bytReceiveData = new byte[4096];
        
        /// <summary>
        /// strAddress must be a literal IP address, since it is parsed and not looked up. A parse
        /// or connect failure returns false.
        /// </summary>
        public bool OpenPort(string strAddress, int intPort)
        {
            try
            {
                IPEndPoint rec_clientaddr = new IPEndPoint(IPAddress.Parse(strAddress), intPort);
                EthernetSocket = new Socket(rec_clientaddr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                EthernetSocket.Connect(rec_clientaddr);
                return true;
            }
            catch
            {
                return false;
            }

        }

        public void ClosePort()
        {
            // Shutdown comes first so both directions stop before the socket is released.
            EthernetSocket.Shutdown(SocketShutdown.Both);
            if (EthernetSocket.Connected)
                EthernetSocket.Close();
        }


        public void SendSerialData(byte[] bytSendData, int intTotalByte)
        {
            EthernetSocket.Send(bytSendData, intTotalByte, SocketFlags.None);
            // Pauses 50 ms after each send, much shorter than the serial path.
            delay(50);
          }

        /// <summary>
        /// Appends received bytes to RX_BUFFER until a DLE NAK tail or a DLE ETX frame end appears.
        /// It returns NAK, ACK or, after intTimeOut + 1 one-second passes, NAK.
        /// </summary>
        public byte ReceiveSerialData(byte[] RX_BUFFER, ref int intBufferLength, int intTimeOut)
        {
            // Progress lines go to the txtLog of a form created here for this call.
            frmERcomms frm = new frmERcomms();
            int intReceiveLength = 0;
            byte bytRet = Constants.NAK;
            int i = 0, k = 0;
            do
            {
                intReceiveLength = EthernetSocket.Available;
                if (intReceiveLength > 0)
                {
                    // Each read lands after the k bytes already held and is capped by the space
                    // left.
                    intReceiveLength = EthernetSocket.Receive(RX_BUFFER, k, RX_BUFFER.Length - k, SocketFlags.None);
                    k += intReceiveLength;
                }
                if (k > 1)
                    if (RX_BUFFER[k - 2] == Constants.DLE && RX_BUFFER[k - 1] == Constants.NAK)
                    {
                        bytRet = Constants.NAK;
                        break;
                    }
                // DLE three places from the end means the frame's last byte has arrived. Only then
                // is intBufferLength set.
                if (k > 2)
                    if (RX_BUFFER[k - 3] == Constants.DLE && RX_BUFFER[k - 2] == Constants.ETX)
                    {
                        intBufferLength = k;
                        bytRet = Constants.ACK;
                        break;
                    }
                frm.txtLog.AppendText("EthernetPort intReceiveLength " + k.ToString() + "\n");
                delay(1000);
                i++;
            } while (i <= intTimeOut);

            // Unlike the serial version, a timeout here yields plain NAK.
            if (i > intTimeOut)
                bytRet = Constants.NAK;
            return bytRet;
        }

        /// <summary>
        /// Waits for a two-byte DLE ACK or DLE NAK reply, checking once per second, and returns NAK
        /// on timeout.
        /// </summary>
        public byte WaitReceiveACK(int intTimeOut)
        {
            int i=0, intReceiveLength=0;
            byte bytRet = Constants.NAK;
            int intBufferLength = 0;
            int k = 0;
            byte[] SER_BUFFER = new byte[4096];

            do
            {
                intReceiveLength = EthernetSocket.Available;
                if (intReceiveLength > 0)
                {
                    intReceiveLength = EthernetSocket.Receive(SER_BUFFER, k, SER_BUFFER.Length - k, SocketFlags.None);
                    k += intReceiveLength;
                    intBufferLength += intReceiveLength;
                }
                if (k > 1)
                {
                    if (SER_BUFFER[k - 2] == Constants.DLE && SER_BUFFER[k - 1] == Constants.NAK)
                    {
                        bytRet = Constants.NAK;
                        break;
                    }
                    if (SER_BUFFER[k - 2] == Constants.DLE && SER_BUFFER[k - 1] == Constants.ACK)
                    {
                        bytRet = Constants.ACK;
                        break;
                    }
                    // A DLE ACK at the start of the buffer is accepted even when more bytes
                    // followed it.
                    if (SER_BUFFER[0] == Constants.DLE && SER_BUFFER[1] == Constants.ACK)
                    {
                        bytRet = Constants.ACK;
                        break;
                    }
                }
                delay(1000);
                i++;
            } while (i <= intTimeOut);

            if (i > intTimeOut)
                bytRet = Constants.NAK;
            
            return bytRet;
        }

        /// <summary>
        /// Drains pending bytes and returns AUTH_ACK when the last chunk read begins with a fixed
        /// three-byte sequence, otherwise 0.
        /// </summary>
        public byte CleanReceiveBuff(int intTimeOut)
        {
            int i = 0, intReceiveLength = 0, intBufferLength = 0;
            byte bytRet = 0;
            int k = 0;
            byte[] SER_BUFFER = new byte[4096];

            do
            {
                intReceiveLength = EthernetSocket.Available;
                if (intReceiveLength > 0)
                {
                    // Each Receive overwrites SER_BUFFER from index 0, so only the latest chunk is
                    // kept.
                    intReceiveLength = EthernetSocket.Receive(SER_BUFFER);
                    k += intReceiveLength;
                    intBufferLength += intReceiveLength;
                }
                // The loop stops at the first pass with nothing waiting. If nothing ever arrived,
                // the buffer is still all zeros and the result stays 0. If data keeps arriving
                // every pass, the loop ends by timeout and also returns 0.
                if (intReceiveLength == 0)
                {
                    if (SER_BUFFER[0] == 0x0F && SER_BUFFER[1] == 0x00 && SER_BUFFER[2] == 0x07)
                    {
                        bytRet = Constants.AUTH_ACK;                    
                    }
                    break;
                }
                delay(1000);
                i++;
            } while (i <= intTimeOut);
            return bytRet;
        }

        /// <summary>
        /// Sends the two-byte DLE ACK and then pauses like any other send.
        /// </summary>
        public void SendACK()
        {
            byte[] AckData = new byte[2] { Constants.DLE, Constants.ACK };
            SendSerialData(AckData, 2);
        }

        public void SendNAK()
        {
            byte[] NakData = new byte[] { Constants.DLE, Constants.NAK };
            SendSerialData(NakData, 2);
        }

        public void delay(int msec)
        {
            Thread.Sleep(msec);
        }
    }
}
