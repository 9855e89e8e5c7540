// Stand-in for the robot, a device that is not rebuilt here. On 127.0.0.1 it serves Modbus TCP
// (holding registers from the command line as address=value, any other reads 0; discrete inputs
// all off) on port 502 unless another is given, and prints each command line sent to its
// dashboard port 29999.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RobotStandIn
{
    public static class StandIn
    {
        static void Main(string[] args)
        {
            int modbusPort = 502;
            Dictionary<int, int> registers = new Dictionary<int, int>();
            foreach (string arg in args)
            {
                string[] pair = arg.Split('=');
                if (pair.Length == 2)
                    registers[int.Parse(pair[0])] = int.Parse(pair[1]);
                else
                    modbusPort = int.Parse(arg);
            }
            Serve(modbusPort, client => Modbus(client, registers));
            Serve(29999, client =>
            {
                StreamReader reader = new StreamReader(client.GetStream());
                for (string line; (line = reader.ReadLine()) != null;)
                    Console.WriteLine(line);
            });
            Console.WriteLine("Robot stand-in: Modbus TCP on 127.0.0.1:" + modbusPort + ", dashboard on 127.0.0.1:29999");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on the port (0 takes a free one) and serves each connection on its own thread
        /// until the client closes it; returns the port.
        /// </summary>
        public static int Serve(int port, Action<TcpClient> handle)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try { using (client) handle(client); }
                        catch (IOException) { }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Answers function 3 from the registers, function 2 with all inputs off, any other
        /// function with exception code 1.
        /// </summary>
        public static void Modbus(TcpClient client, IDictionary<int, int> registers)
        {
            NetworkStream stream = client.GetStream();
            BinaryReader reader = new BinaryReader(stream);
            for (byte[] header; (header = reader.ReadBytes(7)).Length == 7;)
            {
                byte[] pdu = reader.ReadBytes((header[4] << 8 | header[5]) - 1);
                if (pdu.Length < 5)
                    return;
                int address = pdu[1] << 8 | pdu[2], count = pdu[3] << 8 | pdu[4];
                byte[] reply;
                if (pdu[0] == 3 || pdu[0] == 2)
                {
                    // Discrete inputs are packed eight to a byte and all stay off.
                    reply = new byte[2 + (pdu[0] == 3 ? 2 * count : (count + 7) / 8)];
                    reply[0] = pdu[0];
                    reply[1] = (byte)(reply.Length - 2);
                    for (int i = 0; pdu[0] == 3 && i < count; i++)
                    {
                        int value;
                        registers.TryGetValue(address + i, out value);
                        reply[2 + 2 * i] = (byte)(value >> 8);
                        reply[3 + 2 * i] = (byte)value;
                    }
                }
                else
                    reply = new byte[] { (byte)(pdu[0] | 0x80), 1 };
                header[4] = (byte)((reply.Length + 1) >> 8);
                header[5] = (byte)(reply.Length + 1);
                stream.Write(header, 0, 7);
                stream.Write(reply, 0, reply.Length);
            }
        }
    }
}
