// EcrStandIn: a stand-in for an ER/NR cash register (a device), to try ERcomms' Ethernet link without one.
// It listens on 127.0.0.1, port 23057 unless given, greets each connection with 0F 00 07 and answers each packet
// that ends in DLE ETX and one more byte: DLE ACK when it begins with DLE STX, else DLE NAK. About two seconds
// after an ACK it sends the packet back as its reply, then reads the PC's DLE ACK or DLE NAK.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EcrStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int intPort = args.Length > 0 ? int.Parse(args[0]) : 23057;
            TcpListener Listener = new TcpListener(IPAddress.Loopback, intPort);
            Listener.Start();
            Console.WriteLine("EcrStandIn listening on 127.0.0.1 port " + intPort);
            while (true)
            {
                using (Socket Client = Listener.AcceptSocket())
                {
                    Console.WriteLine("Connected");
                    Send(Client, new byte[] { 0x0F, 0x00, 0x07 });
                    List<byte> Packet = new List<byte>();
                    byte[] bytOne = new byte[1];
                    while (Client.Receive(bytOne) > 0)
                    {
                        Packet.Add(bytOne[0]);
                        int k = Packet.Count;
                        if (k < 3 || Packet[k - 3] != 0x10 || Packet[k - 2] != 0x03)
                            continue;
                        Console.WriteLine("Received " + Hex(Packet.ToArray(), k));
                        bool bGood = Packet[0] == 0x10 && Packet[1] == 0x02;
                        Send(Client, new byte[] { 0x10, (byte)(bGood ? 0x06 : 0x15) });
                        if (bGood)
                        {
                            Thread.Sleep(2000);
                            Send(Client, Packet.ToArray());
                            byte[] bytAnswer = new byte[2];
                            Console.WriteLine("Received " + Hex(bytAnswer, Client.Receive(bytAnswer)));
                        }
                        Packet.Clear();
                    }
                    Console.WriteLine("Closed");
                }
            }
        }

        static void Send(Socket Client, byte[] bytData)
        {
            Client.Send(bytData);
            Console.WriteLine("Sent " + Hex(bytData, bytData.Length));
        }

        static string Hex(byte[] bytData, int intLength)
        {
            return BitConverter.ToString(bytData, 0, intLength).Replace('-', ' ');
        }
    }
}
