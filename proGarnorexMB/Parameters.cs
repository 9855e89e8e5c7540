using System;
using System.Windows.Forms;
using EasyModbus;

namespace proGarnorexMB
{
    /// <summary>
    /// Holds the robot's latest status values as hexadecimal strings, filled by GetParameters from
    /// Modbus registers.
    /// </summary>
    class Parameters
    {
        //version
        private string strVersion;

        //robot mode
        private string strRobotMode;

        //power on robot
        private string strPowerOnRobot;

        //base joint angle
        private string strBaseJointAngle;
        //shoulder joint angle
        private string strShoulderJointAngle;
        //elbow joint angle
        private string strElbowJointAngle;
        //wrist 1 joint angle
        private string strWrist1JointAngle;
        //wrist 2 joint angle
        private string strWrist2JointAngle;
        //wrist 3 joint angle
        private string strWrist3JointAngle;

        //base joint angle velocity
        private string strBaseJointAngleVelocity;
        //shoulder joint angle velocity
        private string strShoulderJointAngleVelocity;
        //elbow joint angle velocity
        private string strElbowJointAngleVelocity;
        //wrist 1 joint angle velocity
        private string strWrist1JointAngleVelocity;
        //wrist 2 joint angle velocity
        private string strWrist2JointAngleVelocity;
        //wrist 3 joint angle velocity
        private string strWrist3JointAngleVelocity;

        //base joint angle current
        private string strBaseJointAngleCurrent;
        //shoulder joint angle current
        private string strShoulderJointAngleCurrent;
        //elbow joint angle current
        private string strElbowJointAngleCurrent;
        //wrist 1 joint angle current
        private string strWrist1JointAngleCurrent;
        //wrist 2 joint angle current
        private string strWrist2JointAngleCurrent;
        //wrist 3 joint angle current
        private string strWrist3JointAngleCurrent;

        //base joint temperature
        private string strBaseJointAngleTemp;
        //shoulder joint temperature
        private string strShoulderJointAngleTemp;
        //elbow joint temperature
        private string strElbowJointAngleTemp;
        //wrist 1 joint temperature
        private string strWrist1JointAngleTemp;
        //wrist 2 joint temperature
        private string strWrist2JointAngleTemp;
        //wrist 3 joint temperature
        private string strWrist3JointAngleTemp;


        /// <summary>
        /// Method for reading parameters of robot.
        /// </summary>
        public void GetParameters(string strIp, int intPort)
        {
            // Any exception stops the sequence at that point, so fields assigned before it hold
            // new values while later ones keep whatever they held before, and one set of fields
            // can mix two polls. Nothing is reported to the caller.
            //connect
            ModbusClient mbClient = new ModbusClient(strIp, intPort);
            try
            {
                // The client is connected before any read, since every request below goes over
                // this connection.
                mbClient.Connect();
                //Read Discrete Input [function code 2]
                //Discrete Input: 0 - 7
                bool[] discreteInputs = mbClient.ReadDiscreteInputs(0, 8);
                //read holding registers [address 255]
                int[] intRegHoldingRegistersInitVal = mbClient.ReadHoldingRegisters(255, 4);
                // The version is two registers joined by a dash, each padded to four uppercase hex
                // digits; for example 3 and 10 become "0003-000A".
                strVersion = intRegHoldingRegistersInitVal[0].ToString("X4") + "-" + intRegHoldingRegistersInitVal[1].ToString("X4");
                // "X4" pads to at least four digits but never truncates, so a value above FFFF
                // gives a longer string.
                strRobotMode = intRegHoldingRegistersInitVal[2].ToString("X4");
                strPowerOnRobot = intRegHoldingRegistersInitVal[3].ToString("X4");
                //read holding registers [address 270 - 275]
                int[] intRegHoldingRegisters1 = mbClient.ReadHoldingRegisters(270, 6);
                // Each joint block is read with a count of 6, so indexes 0 to 5 are valid. The
                // order is always base, shoulder, elbow, wrist 1, wrist 2, wrist 3, repeated in
                // the blocks at 270, 280, 290 and 300.
                strBaseJointAngle = intRegHoldingRegisters1[0].ToString("X4");
                strShoulderJointAngle = intRegHoldingRegisters1[1].ToString("X4");
                strElbowJointAngle = intRegHoldingRegisters1[2].ToString("X4");
                strWrist1JointAngle = intRegHoldingRegisters1[3].ToString("X4");
                strWrist2JointAngle = intRegHoldingRegisters1[4].ToString("X4");
                strWrist3JointAngle = intRegHoldingRegisters1[5].ToString("X4");
                //read holding registers [address 280 - 285]
                int[] intRegHoldingRegisters2 = mbClient.ReadHoldingRegisters(280, 6);
                // Velocity registers follow the same joint order as the angle block, ten addresses
                // further on.
                strBaseJointAngleVelocity = intRegHoldingRegisters2[0].ToString("X4");
                strShoulderJointAngleVelocity = intRegHoldingRegisters2[1].ToString("X4");
                strElbowJointAngleVelocity = intRegHoldingRegisters2[2].ToString("X4");
                strWrist1JointAngleVelocity = intRegHoldingRegisters2[3].ToString("X4");
                strWrist2JointAngleVelocity = intRegHoldingRegisters2[4].ToString("X4");
                strWrist3JointAngleVelocity = intRegHoldingRegisters2[5].ToString("X4");
                //read holding registers [address 290 - 295]
                int[] intRegHoldingRegisters3 = mbClient.ReadHoldingRegisters(290, 6);
                // Current registers start at 290 and keep the same joint order.
                strBaseJointAngleCurrent = intRegHoldingRegisters3[0].ToString("X4");
                strShoulderJointAngleCurrent = intRegHoldingRegisters3[1].ToString("X4");
                strElbowJointAngleCurrent = intRegHoldingRegisters3[2].ToString("X4");
                strWrist1JointAngleCurrent = intRegHoldingRegisters3[3].ToString("X4");
                strWrist2JointAngleCurrent = intRegHoldingRegisters3[4].ToString("X4");
                strWrist3JointAngleCurrent = intRegHoldingRegisters3[5].ToString("X4");
                //read holding registers [address 300 - 305]
                int[] intRegHoldingRegisters4 = mbClient.ReadHoldingRegisters(300, 6);
                // Temperature registers start at 300 and keep the same joint order.
                strBaseJointAngleTemp = intRegHoldingRegisters4[0].ToString("X4");
                strShoulderJointAngleTemp = intRegHoldingRegisters4[1].ToString("X4");
                strElbowJointAngleTemp = intRegHoldingRegisters4[2].ToString("X4");
                strWrist1JointAngleTemp = intRegHoldingRegisters4[3].ToString("X4");
                strWrist2JointAngleTemp = intRegHoldingRegisters4[4].ToString("X4");
                strWrist3JointAngleTemp = intRegHoldingRegisters4[5].ToString("X4");
            }
            catch
            {

            }
            finally
            {
                //disconnect
                mbClient.Disconnect();
            }
        }

        /// <summary>
        /// The latest values, one "name: value" line each, in field order.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine,
                "Version: " + strVersion,
                "Robot mode: " + strRobotMode,
                "Power on robot: " + strPowerOnRobot,
                "Base joint angle: " + strBaseJointAngle,
                "Shoulder joint angle: " + strShoulderJointAngle,
                "Elbow joint angle: " + strElbowJointAngle,
                "Wrist 1 joint angle: " + strWrist1JointAngle,
                "Wrist 2 joint angle: " + strWrist2JointAngle,
                "Wrist 3 joint angle: " + strWrist3JointAngle,
                "Base joint angle velocity: " + strBaseJointAngleVelocity,
                "Shoulder joint angle velocity: " + strShoulderJointAngleVelocity,
                "Elbow joint angle velocity: " + strElbowJointAngleVelocity,
                "Wrist 1 joint angle velocity: " + strWrist1JointAngleVelocity,
                "Wrist 2 joint angle velocity: " + strWrist2JointAngleVelocity,
                "Wrist 3 joint angle velocity: " + strWrist3JointAngleVelocity,
                "Base joint angle current: " + strBaseJointAngleCurrent,
                "Shoulder joint angle current: " + strShoulderJointAngleCurrent,
                "Elbow joint angle current: " + strElbowJointAngleCurrent,
                "Wrist 1 joint angle current: " + strWrist1JointAngleCurrent,
                "Wrist 2 joint angle current: " + strWrist2JointAngleCurrent,
                "Wrist 3 joint angle current: " + strWrist3JointAngleCurrent,
                "Base joint temperature: " + strBaseJointAngleTemp,
                "Shoulder joint temperature: " + strShoulderJointAngleTemp,
                "Elbow joint temperature: " + strElbowJointAngleTemp,
                "Wrist 1 joint temperature: " + strWrist1JointAngleTemp,
                "Wrist 2 joint temperature: " + strWrist2JointAngleTemp,
                "Wrist 3 joint temperature: " + strWrist3JointAngleTemp);
        }
    }
}
