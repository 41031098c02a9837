/*
 * Talks to a device over a serial line using DLE-prefixed control bytes. Bytes raised by the
 * port's DataReceived event are copied into a 4096-byte circular buffer. The receive methods drain
 * that buffer, checking once per second until a reply ends or the timeout passes. Only the event
 * handler moves irear and only the readers move ifront, so data is waiting whenever the two
 * differ. OpenPort must succeed before any send or receive.
 */
using System.IO.Ports;
using System.Threading;


namespace ERcomms
{
    public class ComPort
    {
        private SerialPort Serial_Port = new SerialPort();
        /// <summary>
        /// Circular store shared between the event thread and the readers. Both indices are reduced
        /// modulo 4096 just before use, so each may hold 4096 for a moment.
        /// </summary>
        private byte[] bytReceiveData = new byte[4096];
        /// <summary>
        /// Next slot the readers will take.
        /// </summary>
        private int ifront;
        /// <summary>
        /// Next slot the event handler will fill.
        /// </summary>
        private int irear;

        public bool OpenPort(string strPortName, int intBaudRate)
        {
            // SerialPort refuses a new PortName while open, so an open port is closed before it is
            // reconfigured.
            if (Serial_Port.IsOpen)
                Serial_Port.Close();

            // Any failure from setting up or opening the port, such as an unknown name, is caught
            // and turned into false.
            try
            {
                Serial_Port.PortName = strPortName;
                Serial_Port.BaudRate = intBaudRate;
                Serial_Port.Parity = Parity.None;
                Serial_Port.DataBits = 8;
                Serial_Port.StopBits = StopBits.One;
                Serial_Port.DataReceived += new SerialDataReceivedEventHandler(Serial_Port_DataReceived);
                Serial_Port.Open();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public void ClosePort()
        {
            if (Serial_Port.IsOpen)
                Serial_Port.Close();
        }

        public void SendSerialData(byte[] bytSendData, int intTotalByte)
        {
            Serial_Port.Write(bytSendData, 0, intTotalByte);
            // Each send blocks the caller for 1.5 seconds, and this includes SendACK and SendNAK.
            delay(1500);
        }

        /// <summary>
        /// Runs on a thread chosen by SerialPort, not on the caller's thread. It waits 200 ms so a
        /// burst can arrive in one read, then appends at most 4096 bytes to the ring at irear.
        /// </summary>
        void Serial_Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int k=0;
            byte[] bytData = new byte[4096];
            delay(200);
            k = Serial_Port.BytesToRead;
            if (k > bytData.Length)
                k = bytData.Length;
            if (k > 0)
            {
                // Read may return fewer bytes than were asked for, so k becomes the count actually
                // read.
                k = Serial_Port.Read(bytData, 0, k);
                for (int i = 0; i <= (k - 1); i++)
                {
                    irear %= 4096;
                    bytReceiveData[irear] = bytData[i];
                    irear++;
                }
            }
        }

        public bool rsready()
        {
            if (ifront != irear)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills RX_BUFFER from index 0 and returns ACK for a complete frame, NAK for a refusal, or
        /// TIMEOUT_NAK. With intTimeOut 2 it makes at most three passes, one second apart.
        /// </summary>
        public byte ReceiveSerialData(byte[] RX_BUFFER, ref int intBufferLength, int intTimeOut)
        {
            byte bytRet = Constants.NAK;
            int i = 0, k=0;

            do
            {
                // k carries over between passes, so a reply that arrives in pieces is joined in
                // RX_BUFFER.
                while (rsready() && k < RX_BUFFER.Length)
                {
                    ifront %= 4096;
                    RX_BUFFER[k] = bytReceiveData[ifront];
                    k++;
                    ifront++;
                }

                // A DLE NAK at the tail means the device refused, and intBufferLength is left
                // unchanged.
                if (k > 1)
                    if (RX_BUFFER[k - 2] == Constants.DLE && RX_BUFFER[k - 1] == Constants.NAK)
                    {
                        bytRet = Constants.NAK;
                        break;
                    }
                // A frame ends with DLE, ETX and one further byte, so DLE sits three places from
                // the end. Only then is intBufferLength set.
                if (k > 2)
                    if (RX_BUFFER[k - 3] == Constants.DLE && RX_BUFFER[k - 2] == Constants.ETX)
                    {
                        intBufferLength = k;
                        bytRet = Constants.ACK;
                        break;
                    }
                delay(1000);
                i++;
            } while (i <= intTimeOut);

            // A break leaves i at or below intTimeOut, so this applies only when no pass found a
            // match.
            if (i > intTimeOut)
                bytRet = Constants.TIMEOUT_NAK;
            return bytRet;
        }

        /// <summary>
        /// Collects bytes into a local buffer until a two-byte DLE ACK or DLE NAK reply appears. On
        /// timeout it returns NAK.
        /// </summary>
        public byte WaitReceiveACK(int intTimeOut)
        {
            byte bytRet = Constants.NAK;
            int i = 0, k = 0;
            byte[] SER_BUFFER = new byte[4095];

            do
            {
                while (rsready() && k < SER_BUFFER.Length)
                {
                    ifront %= 4096;
                    SER_BUFFER[k] = bytReceiveData[ifront];
                    k++;
                    ifront++;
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
                    // DLE ACK at the very start also counts, even when more bytes followed it.
                    if (SER_BUFFER[0] == Constants.DLE && SER_BUFFER[1] == Constants.ACK)
                    {
                        bytRet = Constants.ACK;
                        break;
                    }
                }
                delay(1000);
                i++;
            } while (i <= intTimeOut);

            // A timeout here gives plain NAK rather than TIMEOUT_NAK.
            if (i > intTimeOut)
                bytRet = Constants.NAK;

            return bytRet;
        }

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

        /// <summary>
        /// Sleeps the calling thread; this is what spaces the polling passes one second apart.
        /// </summary>
        private void delay(int msec)
        {
            Thread.Sleep(msec);
        }
    }
}
