using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using melvaRex;
using proGarnorexMB;
using RobotStandIn;
using Xunit;

public class RobotTests
{
    /// <summary>
    /// Binding to port 0 makes the system pick an unused port, which is then released so that
    /// connecting to it is refused. Another process could still take the port in between.
    /// </summary>
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void GetParametersReadsEachRegisterUnderItsName()
    {
        // Each expected line shows its value as four uppercase hex digits, so 0xAB shows as 00AB
        // and 0xFFFF as FFFF. A named register left out of this table reads 0, as Elbow joint
        // temperature does.
        Dictionary<int, int> registers = new Dictionary<int, int>
        {
            { 255, 3 }, { 256, 10 }, { 257, 7 }, { 258, 1 }, { 270, 0x1234 }, { 275, 0xAB },
            { 280, 0xFFFF }, { 284, 2 }, { 291, 0xC0 }, { 295, 5 }, { 300, 0x2A }, { 305, 0x3B }
        };
        ManualResetEvent closed = new ManualResetEvent(false);
        // The closed event is set once Modbus returns, which happens when the client ends the
        // connection.
        int port = StandIn.Serve(0, client => { StandIn.Modbus(client, registers); closed.Set(); });
        Parameters parameters = new Parameters();

        parameters.GetParameters("127.0.0.1", port);

        // GetParameters must close its connection: Modbus returns, and the event is set, within
        // five seconds.
        Assert.True(closed.WaitOne(5000), "the Modbus connection is left open");

        string text = parameters.ToString();
        foreach (string line in new[] { "Version: 0003-000A", "Robot mode: 0007", "Power on robot: 0001",
            "Base joint angle: 1234", "Wrist 3 joint angle: 00AB", "Base joint angle velocity: FFFF",
            "Wrist 2 joint angle velocity: 0002", "Shoulder joint angle current: 00C0",
            "Wrist 3 joint angle current: 0005", "Base joint temperature: 002A", "Wrist 3 joint temperature: 003B",
            "Elbow joint temperature: 0000" })
            Assert.Contains(line, text);
    }

    [Fact]
    public void GetParametersKeepsValuesWhenNothingListens()
    {
        Parameters parameters = new Parameters();
        string before = parameters.ToString();

        // The connect fails here, so GetParameters must neither throw nor change any value.
        parameters.GetParameters("127.0.0.1", FreePort());

        Assert.Equal(before, parameters.ToString());
    }

    [Fact]
    public void ControlRobotSendsTheCommandLine()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;

        Robot robot = new Robot();

        Assert.Equal(1, robot.ControlRobot("power on", "127.0.0.1", port));

        using (TcpClient client = listener.AcceptTcpClient())
        {
            // Nine bytes are read: the eight ASCII characters of "power on" and a trailing
            // newline.
            Assert.Equal("power on\n", Encoding.ASCII.GetString(new BinaryReader(client.GetStream()).ReadBytes(9)));
            // The next command closes this connection before it connects again.
            Assert.Equal(1, robot.ControlRobot("brake release", "127.0.0.1", port));
            // A socket that is readable yet yields 0 bytes has been closed by the other side.
            Assert.True(client.Client.Poll(0, SelectMode.SelectRead));
            Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
        }
        listener.Stop();
    }

    [Fact]
    public void ControlRobotReturnsZeroWhenNotSent()
    {
        Assert.Equal(0, new Robot().ControlRobot("power on", "127.0.0.1", FreePort()));
        // 1L << 40 is outside the TCP port range of 0 to 65535, so this call must also return 0
        // rather than throw.
        Assert.Equal(0, new Robot().ControlRobot("power on", "127.0.0.1", 1L << 40));
    }
}
