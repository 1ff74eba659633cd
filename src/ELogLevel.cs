namespace TelriTra
{
    // Numerical Code Severity
    // 0 Emergency: system is unusable
    // 1 Alert: action must be taken immediately
    // 2 Critical: critical conditions
    // 3 Error: error conditions
    // 4 Warning: warning conditions
    // 5 Notice: normal but significant condition
    // 6 Informational: informational messages
    // 7 Debug: debug-level messages
    enum eLogLevel : byte
    {
        /// <summary>
        /// A lower value is more severe: Emergency is 0 and Debug is 7, stored as a byte.
        /// </summary>
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Information = 6,
        Debug = 7
    }
}
