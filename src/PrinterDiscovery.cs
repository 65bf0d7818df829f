/*
 * Builds the list of printers reported to the server from the printers installed on this machine.
 * Each installed name that is not a URL is opened as a print queue, on the named server for
 * UNC-style names or on the local print server otherwise. Each queue is read into a Printer whose
 * slots are its paper sources. A failure on one printer drops only that printer; a failure while
 * listing installed printers yields an empty list.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Text.RegularExpressions;
using Garravia.CloudPrintAgent.websocket.entities;

namespace Garravia.CloudPrintAgent
{
    public class DiscoverResult
    {
        public List<Printer> Printers;

        public DiscoverResult(List<Printer> printers) => Printers = printers;
    }

    public class PrinterDiscovery
    {
        public DiscoverResult Discover()
        {
            var printers = GetPrinters();
            return new DiscoverResult(printers);
        }

        private List<Printer> GetPrinters()
        {
           
            var printers = new List<Printer>();
            // Holds the name being processed so both catch blocks can log it; it stays empty if
            // listing fails before the first name.
            string printerName = string.Empty;
            try
            {
                
                PrinterSettings.StringCollection localPrinters = PrinterSettings.InstalledPrinters;
                foreach (string installedPrinter in localPrinters)
                {
                    printerName = installedPrinter;
                    // Names that are http or https URLs are skipped and never reported.
                    if (Regex.Match(installedPrinter, @"http(s)?:\/\/.+$").Success)
                    {
                        continue;
                    }

                    // For "\\srv01\Labels" the lazy machine group stops at the first backslash
                    // after the leading two, giving machine "\\srv01" and queue "Labels".
                    Match match = Regex.Match(installedPrinter, @"(?<machine>\\\\.*?)\\(?<queue>.*)");
                    try
                    {
                        using (PrintServer server = match.Success ? new PrintServer(match.Groups["machine"].Value) : new LocalPrintServer())
                        {
                            string shareName = match.Success ? match.Groups["queue"].Value : installedPrinter;
                            using (var queue = server.GetPrintQueue(shareName))
                            {
                                var printer = ReadSettings(queue);
                                printers.Add(printer);

                                System.Console.WriteLine("Discovered printer {0}", printer);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A printer that cannot be read is left out; the others are still reported.
                        System.Console.WriteLine($"Error while discovering printer {printerName}:{e}");
                    }
                }

                return printers;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine($"Error while discovering printer {printerName}:{e}");
                return new List<Printer>();
            }
        }

        private Printer ReadSettings(PrintQueue queue)
        {
            var settings = new PrinterSettings { PrinterName = queue.FullName };
            // Each paper source becomes a slot whose id and name are both the source name; a
            // printer with none gets one slot called "default", so slots is never empty.
            var slots = settings.PaperSources.Cast<PaperSource>().Select(x => new PrinterSlot(x.SourceName, x.SourceName)).ToList();
            if (!slots.Any()) slots = new List<PrinterSlot>() {new PrinterSlot("default", "default")};
            // The driver name fills both vendor and model, and the queue status flags become their
            // enum text.
            var printer = new Printer(
                queue.FullName, 
                queue.Name,
                queue.QueueDriver.Name,
                queue.QueueDriver.Name,
                queue.QueueStatus.ToString(),
                slots
                );
            return printer;
        }
    }
}
