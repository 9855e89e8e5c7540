namespace melvaRex
{
    /// <summary>
    /// Compile-time constants; callers get values baked in at build.
    /// </summary>
    class Config
    {

        /// <summary>
        /// Status poll period in milliseconds.
        /// </summary>
        public const int intPollingInterval = 200;
        public const long lngRobotPort = 29999;
        /// <summary>
        /// The robot's Modbus TCP port.
        /// </summary>
        public const int intModbusPort = 502;

    }

}
