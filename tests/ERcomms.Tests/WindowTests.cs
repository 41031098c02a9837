/*
 * Drives frmERcomms through its controls as a user would, while PlayRegister answers as the
 * register on a background task. Find, Type and Click reach controls by name, and Log reads
 * txtLog's lines. The assertions therefore depend on the exact wording and order of the window's
 * log.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ERcomms;
using Xunit;

// The main window driven as a user would; the test plays the register on a free port of 127.0.0.1.
public class WindowTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
    /// </summary>
    readonly TcpListener Register = new TcpListener(IPAddress.Loopback, 0);
    readonly frmERcomms Window = new frmERcomms();

    public WindowTests()
    {
        Register.Start();
        // Showing the window lets PerformClick raise Click, since PerformClick does nothing for a
        // button that cannot be selected.
        Window.Show();
    }

    public void Dispose()
    {
        Register.Stop();
        Window.Dispose();
    }

    T Find<T>(string strName) where T : Control
    {
        return (T)Window.Controls.Find(strName, true)[0];
    }

    void Type(string strName, string strText)
    {
        Find<TextBox>(strName).Text = strText;
    }

    void Click(string strName)
    {
        Find<Button>(strName).PerformClick();
    }

    string[] Log
    {
        get { return Window.txtLog.Lines; }
    }

    // Greets, reads a packet and answers it with DLE bytAnswer; after an ACK, sends the packet back
    // as its reply when bReply, and gives what the PC answers.
    Task<string> PlayRegister(byte bytAnswer, bool bReply)
    {
        return Task.Run(() =>
        {
            using (Socket Client = Register.AcceptSocket())
            {
                // Bounds each Receive so that a PC which never answers ends the task with a
                // SocketException rather than blocking it.
                Client.ReceiveTimeout = 15000;
                Client.Send(new byte[] { 0x0F, 0x00, 0x07 });
                byte[] bytPacket = new byte[6];
                Client.Receive(bytPacket);
                Client.Send(new byte[] { 0x10, bytAnswer });
                // After a NAK, the task returns and the using block closes the socket.
                if (bytAnswer != Constants.ACK)
                    return "";
                Thread.Sleep(1000);
                if (bReply)
                    Client.Send(bytPacket);
                byte[] bytPcAnswer = new byte[2];
                // Receive returns the byte count, so the PC's two-byte answer becomes "10-06" or
                // "10-15".
                return BitConverter.ToString(bytPcAnswer, 0, Client.Receive(bytPcAnswer));
            }
        });
    }

    void OpenAndSend()
    {
        Type("txtAddress", "127.0.0.1");
        Type("txtPort", ((IPEndPoint)Register.LocalEndpoint).Port.ToString());
        Click("btnOpen");
        Type("txtData", "10 02 41 10 03 00");
        Click("btnSend");
    }

    [Fact]
    public async Task ExchangesAPacketOverEthernet()
    {
        Task<string> PcAnswer = PlayRegister(Constants.ACK, true);
        OpenAndSend();
        Click("btnClose");
        // Skip(1) passes over the open line, whose text contains the varying port.
        Assert.Equal(new[] { "Greeting: AUTH_ACK", "Sent: 10 02 41 10 03 00", "ACK", "Reply: 10 02 41 10 03 00", "Link closed" }, Log.Skip(1).Take(5));
        Assert.Equal("10-06", await PcAnswer);
    }

    [Fact]
    public async Task HandlesANakAndASilentRegister()
    {
        // The task is discarded; after its NAK it needs no further check.
        _ = PlayRegister(Constants.NAK, false);
        OpenAndSend();
        Assert.Equal("NAK to the packet", Log[3]);
        Click("btnClose");

        Task<string> PcAnswer = PlayRegister(Constants.ACK, false);
        OpenAndSend();
        Assert.Equal(new[] { "ACK", "Reply: NAK" }, Log.Skip(8).Take(2));
        // The PC's SendNAK reaches the register as 10 15.
        Assert.Equal("10-15", await PcAnswer);
    }

    [Theory]
    [InlineData("rdoEthernet", "127.0.0.1", "1")]
    [InlineData("rdoSerial", "/dev/ttyERcomms", "9600")]
    public void LogsALinkThatDoesNotOpen(string strLink, string strAddress, string strPort)
    {
        // Checking one radio button unchecks the other, because both sit in the form's container.
        Find<RadioButton>(strLink).Checked = true;
        Type("txtAddress", strAddress);
        Type("txtPort", strPort);
        Click("btnOpen");
        Click("btnSend");
        // The failed open leaves Open_Port null, so Send logs "No link open" next.
        Assert.EndsWith(": did not open", Log[0]);
        Assert.Equal("No link open", Log[1]);
    }
}
