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
            var printer = new PrinterDiscovery().Discover().Printers.Single(p => p.name == "PDF");

            Assert.Equal("PDF", printer.id);
            Assert.Equal("Generic CUPS-PDF Printer (w/ options)", printer.model);
            Assert.Equal(printer.model, printer.vendor);
            Assert.Equal("None", printer.state);
            Assert.Equal("default", printer.slots.Single().id);
        }
    }
}
