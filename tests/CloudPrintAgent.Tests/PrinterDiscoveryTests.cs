/*
 * Tests printer discovery against a local CUPS server: one test checks the fields reported for the
 * PDF queue, and the other adds a driverless queue with lpadmin, runs discovery in a separate
 * AppDomain, reads the printer names back through domain data, and then removes the queue.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Garravia.CloudPrintAgent;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudPrintAgent.Tests
{
    public class PrinterDiscoveryTests
    {
        [Fact]
        public void DiscoverFindsTheCupsPdfQueueWithADefaultSlot()
        {
            // Single throws unless exactly one discovered printer is named PDF.
            var printer = new PrinterDiscovery().Discover().Printers.Single(p => p.name == "PDF");

            Assert.Equal("PDF", printer.id);
            Assert.Equal("Generic CUPS-PDF Printer (w/ options)", printer.model);
            Assert.Equal(printer.model, printer.vendor);
            Assert.Equal("None", printer.state);
            Assert.Equal("default", printer.slots.Single().id);
        }

        [Fact]
        public void AQueueWhosePaperSourcesCannotBeReadIsLeftOutAndThePdfQueueIsStillFound()
        {
            // A queue with no driver, listed before PDF: Mono reads no paper sources for it when
            // its printer state is new, so discovery runs in a new AppDomain, as in a new agent.
            Process.Start("lpadmin", "-p Alpha -E -v ipp://localhost/printers/PDF").WaitForExit();
            try
            {
                var domain = AppDomain.CreateDomain("discovery", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(DiscoverNames);
                // The result equals PDF only if Alpha was left out and no other queue was
                // reported.
                Assert.Equal("PDF", domain.GetData("names"));
                AppDomain.Unload(domain);
            }
            finally
            {
                // Runs even when an assertion fails, so the Alpha queue is not left behind for
                // later tests.
                Process.Start("lpadmin", "-x Alpha").WaitForExit();
            }
        }

        private static void DiscoverNames()
        {
            var names = new PrinterDiscovery().Discover().Printers.Select(p => p.name);
            // The names cross the domain boundary as one comma-joined string, which the caller
            // reads with GetData.
            AppDomain.CurrentDomain.SetData("names", string.Join(",", names));
        }
    }
}
