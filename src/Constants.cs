/*
 * Gathers the shared values of the ERcomms namespace in one static class: ASCII framing bytes,
 * reply codes, size and retry limits, a port number, one-byte command codes, and negative error
 * codes beside a zero success value.
 */
using System;

namespace ERcomms
{
    public static class Constants
    {
        /// <summary>
        /// STX through NAK keep their standard ASCII control-character values.
        /// </summary>
        public const Byte STX = 0x02;
        public const Byte ETX = 0x03;
        public const Byte ACK = 0x06;
        public const Byte LF  = 0x0A;
        public const Byte CR  = 0x0D;
        public const Byte DLE = 0x10;
        public const Byte NAK = 0x15;

        public const Byte PACKET_NAK  = 0x25;
        public const Byte TIMEOUT_NAK = 0x35;
        public const Byte CRC_NAK     = 0x45;
        public const Byte DATA_NAK    = 0x55;

        public const Byte AUTH_ACK = 0x16;

        public const Int32 MAX_DATA  = 4096;
        public const int MAX_FIELD_NUMBER = 100;
        public const int MAX_BYTE_NUMBER  = 500;
        public const int MAX_RETRY   = 3;
        public const int NR_IP_PORT  = 23057;

        /// <summary>
        /// Command codes are declared as Byte, so every value here must stay within 0 to 255.
        /// </summary>
        public const Byte X1_POLL = 10;
        public const Byte X2_POLL = 11;
        public const Byte Z1_POLL = 12;
        public const Byte Z2_POLL = 13;
        public const Byte PGM_DOWN =  20;
        public const Byte PGM_UP   =  30;
        public const Byte BATCH_COMM = 60;
        public const Byte ERMODELINFO = 97;
        public const Byte NRMODELINFO = 98;
        public const Byte ONLINE      = 99;

        // Error codes start here
        public const Int32 SUCCESS    =    0;
        /// <summary>
        /// _E_START and _E_BAD_ARGUE both equal -1, so they cannot both be case labels in one
        /// switch.
        /// </summary>
        public const Int32 _E_START   =   -1;
        public const Int32 _E_BAD_ARGUE = -1;
        public const Int32 _E_FILE_OPEN = -2;
        public const Int32 _E_FILE_INFO = -3;
        public const Int32 _E_FILE_SIZE = -4;
        public const Int32 _E_FILE_CONV = -5;
        public const Int32 _E_FILE_WRITE = -6;
        public const Int32 _E_UNKNOWN_COMM = -7;
        public const Int32 _E_TIMEOUT = -8;
        public const Int32 _E_ECR_NAK = -9;
        public const Int32 _E_PACKET_SIZE = -10;
        public const Int32 _E_PACKET_NO = -11;
        public const Int32 _E_BAD_CRC = -12;
        public const Int32 _E_BUSY = -13;
        public const Int32 _E_PPOL = -14;
        public const Int32 _E_PPOL_COL = -15;
        /// <summary>
        /// Error codes run from -1 down to -16 with no gaps, so a new code would take -17 to stay
        /// distinct.
        /// </summary>
        public const Int32 _E_CLEAR = -16;            
    }
}
