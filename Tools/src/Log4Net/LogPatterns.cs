namespace Tools.Log4Net
{
    /// <summary>
    /// Layouts of the log lines. All but ConsoleCydaLioAPhy are log4net patterns;
    /// ConsoleCydaLioAPhy is handed to the A-PHY SDK's own console log.
    /// </summary>
    public static class LogPatterns
    {
        public const string ConsoleTordeNo = "%date{HH:mm:ss.fff} %-5level [%logger] %message%newline";
        public const string ConsoleCydaLio = "%date{HH:mm:ss.fff} %-5level %message%newline";
        public const string ConsoleCydaLioAPhy = "[%H:%M:%S.%e] [%l] %v";
        public const string File = "%date{yyyy-MM-dd HH:mm:ss.fff} %-5level [%thread] [%logger] %message%newline";
    }
}
