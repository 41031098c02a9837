/*
 * Tests ComPort against a real serial byte stream. socat joins two pseudo-terminals: ComPort opens
 * the pc end, and a SerialPort plays the register on the ecr end. The constructor builds a fresh
 * pair for each test, and Dispose closes both ports, stops socat and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ERcomms;
using Xunit;

// ComPort over two ptys joined by socat: ComPort opens one, the test plays the register on the other.
public class SerialTests : IDisposable
{
    static readonly byte[] bytPacket = { 0x10, 0x02, 0x41, 0x10, 0x03, 0x00 };
    readonly string strFolder = Directory.CreateTempSubdirectory().FullName;
    readonly Process Socat;
    readonly SerialPort Register;
    readonly ComPort Com_Port = new ComPort();

    public SerialTests()
    {
        Socat = Process.Start("socat", $"pty,raw,echo=0,link={strFolder}/pc pty,raw,echo=0,link={strFolder}/ecr");
        // Polls up to 50 times, 100 ms apart, for socat to create its links; only the ecr link is
        // checked.
        for (int i = 0; i < 50 && !File.Exists(strFolder + "/ecr"); i++)
            Thread.Sleep(100);
        Assert.True(Com_Port.OpenPort(strFolder + "/pc", 9600));
        // With a ReadTimeout of 5000, a missing byte ends the read with a TimeoutException instead
        // of hanging.
        Register = new SerialPort(strFolder + "/ecr", 9600) { ReadTimeout = 5000 };
        Register.Open();
    }

    public void Dispose()
    {
        Com_Port.ClosePort();
        Register.Close();
        Socat.Kill();
        Socat.WaitForExit();
        Directory.Delete(strFolder, true);
    }

    byte[] RegisterReads(int intCount)
    {
        byte[] bytData = new byte[intCount];
        // Read may return fewer bytes than asked, so the loop continues until intCount bytes are
        // in.
        for (int k = 0; k < intCount; )
            k += Register.Read(bytData, k, intCount - k);
        return bytData;
    }

    [Fact]
    public void ExchangesAPacketOverSerial()
    {
        Com_Port.SendSerialData(bytPacket, bytPacket.Length);
        Assert.Equal(bytPacket, RegisterReads(6));
        Register.Write(new byte[] { 0x10, 0x06 }, 0, 2);
        // The register's 10 06 must come back from WaitReceiveACK as ACK.
        Assert.Equal(Constants.ACK, Com_Port.WaitReceiveACK(3));

        Register.Write(bytPacket, 0, bytPacket.Length);
        byte[] RX_BUFFER = new byte[Constants.MAX_DATA];
        int intBufferLength = 0;
        Assert.Equal(Constants.ACK, Com_Port.ReceiveSerialData(RX_BUFFER, ref intBufferLength, 3));
        // Take(intBufferLength) compares only the filled part of the buffer.
        Assert.Equal(bytPacket, RX_BUFFER.Take(intBufferLength));
        Com_Port.SendACK();
        Assert.Equal(new byte[] { 0x10, 0x06 }, RegisterReads(2));
    }

    [Fact]
    public void ReportsANakAndASilentRegister()
    {
        Register.Write(new byte[] { 0x10, 0x15 }, 0, 2);
        Assert.Equal(Constants.NAK, Com_Port.WaitReceiveACK(3));
        int intBufferLength = 0;
        // Nothing follows the NAK, so a receive with a wait of 1 must end as TIMEOUT_NAK.
        Assert.Equal(Constants.TIMEOUT_NAK, Com_Port.ReceiveSerialData(new byte[Constants.MAX_DATA], ref intBufferLength, 1));
    }
}
