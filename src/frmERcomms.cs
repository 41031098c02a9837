/*
 * Drives one link to a register from a window. Open builds a ComPort or an EthernetPort from the
 * radio choice and the two text boxes. Send parses hex bytes, sends them, and walks the exchange:
 * acknowledge, then reply, then the PC's answer. Close ends the link. Open_Port is the only state
 * the handlers share: it stays null until an open succeeds and becomes null again after Close, and
 * Send and Close check it first. Each step is appended as one line of txtLog, which the window
 * tests read line by line.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ERcomms
{
    public partial class frmERcomms : Form
    {
        /// <summary>
        /// Passed unchanged to every wait and receive call; its unit is whatever the port classes
        /// take.
        /// </summary>
        private const int intTimeOut = 5;
        private dynamic Open_Port; // the open link, a ComPort or an EthernetPort: both have the same send and receive members

        public frmERcomms()
        {
            InitializeComponent();
        }

        private void Log(string strText)
        {
            txtLog.AppendText(strText + Environment.NewLine);
        }

        /// <summary>
        /// Shows only the first intLength bytes, so a reply buffer of MAX_DATA prints just what
        /// arrived: for example, 10-02-41 becomes "10 02 41".
        /// </summary>
        private static string Hex(byte[] bytData, int intLength)
        {
            return BitConverter.ToString(bytData, 0, intLength).Replace('-', ' ');
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            string strLink = (rdoSerial.Checked ? "Serial " : "Ethernet ") + txtAddress.Text + " " + txtPort.Text;
            // The cast to dynamic gives both branches one type, so the conditional compiles and
            // calls bind at run time.
            dynamic New_Port = rdoSerial.Checked ? (dynamic)new ComPort() : new EthernetPort();
            if (!New_Port.OpenPort(txtAddress.Text, int.Parse(txtPort.Text)))
            {
                Log(strLink + ": did not open");
                return;
            }
            // Assigned only after a successful open, so a failed attempt leaves any earlier link
            // in Open_Port.
            Open_Port = New_Port;
            Log(strLink + ": open");
            if (rdoEthernet.Checked)
            {
                Open_Port.delay(1000);
                // In the window tests, the register's greeting of 0F 00 07 is logged here as
                // AUTH_ACK.
                Log(Open_Port.CleanReceiveBuff(intTimeOut) == Constants.AUTH_ACK ? "Greeting: AUTH_ACK" : "No greeting");
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (Open_Port == null)
            {
                Log("No link open");
                return;
            }
            // "10 02  41" gives {0x10, 0x02, 0x41}, because RemoveEmptyEntries drops the doubled
            // space; an empty box sends an empty array.
            byte[] bytData = txtData.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToByte(s, 16)).ToArray();
            Log("Sent: " + Hex(bytData, bytData.Length));
            Open_Port.SendSerialData(bytData, bytData.Length);
            if (Open_Port.WaitReceiveACK(intTimeOut) != Constants.ACK)
            {
                Log("NAK to the packet");
                return;
            }
            Log("ACK");
            byte[] RX_BUFFER = new byte[Constants.MAX_DATA];
            int intBufferLength = 0;
            // Fills RX_BUFFER and sets intBufferLength through ref; only the filled length is
            // logged.
            byte bytRet = Open_Port.ReceiveSerialData(RX_BUFFER, ref intBufferLength, intTimeOut);
            if (bytRet == Constants.ACK)
            {
                Log("Reply: " + Hex(RX_BUFFER, intBufferLength));
                Open_Port.SendACK();
            }
            else
            {
                // Any result other than ACK or NAK is logged as TIMEOUT_NAK.
                Log("Reply: " + (bytRet == Constants.NAK ? "NAK" : "TIMEOUT_NAK"));
                Open_Port.SendNAK();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (Open_Port == null)
            {
                Log("No link open");
                return;
            }
            Open_Port.ClosePort();
            Open_Port = null;
            Log("Link closed");
        }
    }
}
