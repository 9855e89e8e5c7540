/*
 * Sends one newline-terminated ASCII text command to a robot over TCP. ControlRobot connects
 * through ConnectRobot, encodes the action, and hands the stream to WriteOnRobot. Each step
 * returns 1 on success and 0 on failure, and the try/catch blocks turn exceptions into 0.
 */
using System.Net.Sockets;
using EasyModbus;
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace melvaRex
{
    /// <summary>
    /// Each ControlRobot call opens a new TcpClient and replaces client and stream; the earlier
    /// connection is closed first.
    /// </summary>
    class Robot
    {
        
        string IpAddress;
        int port;
        private Thread connectionCheck;

        private byte[] arrayBytesCommand;
        private TcpClient client;
        private NetworkStream stream;
        public int ConnectRobot(string strIp, long lngPort)
        {
            int intConnectionStatus = 0;
            try
            {
                IpAddress = strIp;
                // A port value beyond int range makes Convert.ToInt32 throw OverflowException,
                // which the catch turns into 0.
                port = Convert.ToInt32(lngPort);
                if (client != null)
                    client.Close();
                // This constructor connects synchronously, so an unreachable host throws here and
                // the method returns 0.
                client = new TcpClient(IpAddress, port);
                stream = client.GetStream();
                if (client.Connected)
                {
                    intConnectionStatus = 1;
                }
                return intConnectionStatus;
            }
            catch
            {
                return 0;
            }
        }


        public int ControlRobot(string strAction, string strIp, long lngPort)
        {


            if (ConnectRobot(strIp, lngPort) == 1)
            {
                // For example, "MOVE" becomes the five bytes M, O, V, E, '\n'; Encoding.ASCII
                // replaces non-ASCII characters with '?'.
                arrayBytesCommand = System.Text.Encoding.ASCII.GetBytes(strAction + "\n");
                if (WriteOnRobot(stream,arrayBytesCommand) == 1)
                    return 1;
                else
                    return 0;
            }
            else
                return 0;
        }

        private int WriteOnRobot(NetworkStream stream ,byte[] arrayBytesCommand)
        {
            try
            {
                // Write either sends the whole buffer or throws; a throw from a dropped connection
                // gives 0.
                stream.Write(arrayBytesCommand, 0, arrayBytesCommand.Length);
                return 1;
            }
            catch
            {
                
                return 0;
            }
        }
          




    }

   
}
