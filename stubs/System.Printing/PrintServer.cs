// Stand-in for Windows' System.Printing assembly, which Mono lacks: only the members that
// PrinterDiscovery calls, answered by asking CUPS through libcups.
using System;
using System.Runtime.InteropServices;

namespace System.Printing
{
    public class PrintServer : IDisposable
    {
        private readonly string _name;

        public PrintServer(string path) => _name = path;

        protected PrintServer() { }

        public PrintQueue GetPrintQueue(string printQueueName)
        {
            IntPtr dest = Cups.cupsGetNamedDest(IntPtr.Zero, printQueueName, null);
            if (dest == IntPtr.Zero)
            {
                // An unknown printer throws InvalidOperationException in this stub, where
                // System.Printing throws PrintQueueException.
                throw new InvalidOperationException("CUPS has no printer " + printQueueName);
            }

            try
            {
                var fullName = _name == null ? printQueueName : _name + "\\" + printQueueName;
                var driver = Cups.GetOption(dest, "printer-make-and-model");
                var state = Cups.GetOption(dest, "printer-state");
                return new PrintQueue(fullName, printQueueName, new PrintDriver(driver), ToStatus(state));
            }
            finally
            {
                Cups.cupsFreeDests(1, dest);
            }
        }

        private static PrintQueueStatus ToStatus(string state)
        {
            // Only CUPS states 4 and 5 map to a status here, so every other state reads None,
            // while System.Printing's PrintQueueStatus flags also report states such as Error and
            // Offline.
            switch (state)
            {
                case "4": return PrintQueueStatus.Printing;
                case "5": return PrintQueueStatus.Paused;
                default: return PrintQueueStatus.None;
            }
        }

        public void Dispose() { }
    }

    public class LocalPrintServer : PrintServer
    {
        public LocalPrintServer() { }
    }

    public class PrintQueue : IDisposable
    {
        public PrintQueue(string fullName, string name, PrintDriver queueDriver, PrintQueueStatus queueStatus)
        {
            FullName = fullName;
            Name = name;
            QueueDriver = queueDriver;
            QueueStatus = queueStatus;
        }

        public string FullName { get; }
        public string Name { get; }
        public PrintDriver QueueDriver { get; }
        public PrintQueueStatus QueueStatus { get; }

        public void Dispose() { }
    }

    public class PrintDriver
    {
        public PrintDriver(string name) => Name = name;

        public string Name { get; }
    }

    public enum PrintQueueStatus
    {
        None,
        Printing,
        Paused
    }

    internal static class Cups
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Dest
        {
            public IntPtr name;
            public IntPtr instance;
            public int isDefault;
            public int numOptions;
            public IntPtr options;
        }

        [DllImport("libcups.so.2")]
        internal static extern IntPtr cupsGetNamedDest(IntPtr http, string name, string instance);

        [DllImport("libcups.so.2")]
        private static extern IntPtr cupsGetOption(string name, int numOptions, IntPtr options);

        [DllImport("libcups.so.2")]
        internal static extern void cupsFreeDests(int numDests, IntPtr dests);

        internal static string GetOption(IntPtr dest, string name)
        {
            var d = Marshal.PtrToStructure<Dest>(dest);
            return Marshal.PtrToStringAnsi(cupsGetOption(name, d.numOptions, d.options));
        }
    }
}
