// Stand-in for the host app's Ixtelin.Synapse3.Logging: its log writer (here, the trace listeners).
using System.Diagnostics;

namespace Ixtelin.Synapse3.Logging
{
    public static class RzLogger
    {
        public static void WriteLine(string message) => Trace.WriteLine(message);
        public static void WriteLogs(string message) => Trace.WriteLine(message);
        public static void Error(string message) => Trace.TraceError(message);
        public static void UIPerformanceTimeLog(string message) => Trace.WriteLine(System.DateTime.Now.ToString("HH:mm:ss.fff ") + message);
    }
}
