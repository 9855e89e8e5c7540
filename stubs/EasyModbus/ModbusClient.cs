// Stands in for the EasyModbus client library, which no registry here serves: a small Modbus TCP
// client with only the members that Parameters calls.
using System;
using System.IO;
using System.Net.Sockets;

namespace EasyModbus
{
    public class ModbusClient
    {
        private readonly string ipAddress;
        private readonly int port;
        private TcpClient tcpClient;
        private NetworkStream stream;
        private ushort transactionId;

        public ModbusClient(string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }

        public void Connect()
        {
            tcpClient = new TcpClient(ipAddress, port);
            stream = tcpClient.GetStream();
        }

        /// <summary>
        /// Closes the connection, if one was made.
        /// </summary>
        public void Disconnect()
        {
            if (tcpClient != null)
                tcpClient.Close();
        }

        /// <summary>
        /// Function code 2; the inputs come packed eight to a byte, lowest address in the lowest bit.
        /// </summary>
        public bool[] ReadDiscreteInputs(int startingAddress, int quantity)
        {
            byte[] data = Request(2, startingAddress, quantity);
            bool[] inputs = new bool[quantity];
            for (int i = 0; i < quantity; i++)
                inputs[i] = (data[i / 8] >> (i % 8) & 1) == 1;
            return inputs;
        }

        /// <summary>
        /// Function code 3; each register is a big-endian 16-bit value.
        /// </summary>
        public int[] ReadHoldingRegisters(int startingAddress, int quantity)
        {
            byte[] data = Request(3, startingAddress, quantity);
            int[] registers = new int[quantity];
            for (int i = 0; i < quantity; i++)
                registers[i] = data[2 * i] << 8 | data[2 * i + 1];
            return registers;
        }

        /// <summary>
        /// Sends one request (MBAP header, unit id 1) and returns the data bytes of the reply.
        /// </summary>
        private byte[] Request(byte functionCode, int startingAddress, int quantity)
        {
            transactionId++;
            byte[] frame = { (byte)(transactionId >> 8), (byte)transactionId, 0, 0, 0, 6, 1, functionCode,
                (byte)(startingAddress >> 8), (byte)startingAddress, (byte)(quantity >> 8), (byte)quantity };
            stream.Write(frame, 0, frame.Length);
            BinaryReader reader = new BinaryReader(stream);
            byte[] header = reader.ReadBytes(7);
            byte[] pdu = header.Length == 7 ? reader.ReadBytes((header[4] << 8 | header[5]) - 1) : new byte[0];
            if (pdu.Length < 2)
                throw new IOException("Modbus connection closed");
            if (pdu[0] != functionCode)
                throw new IOException("Modbus exception code " + pdu[1]);
            byte[] data = new byte[pdu[1]];
            Array.Copy(pdu, 2, data, 0, data.Length);
            return data;
        }
    }
}
