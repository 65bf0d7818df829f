/*
 * Paper source of a printer, sent in surveys under the __class tag; discovery uses the source name
 * as both id and name, and the format list starts empty.
 */
using System.Collections.Generic;

namespace Garravia.CloudPrintAgent.websocket.entities
{
    public class PrinterSlot
    {
        public string id;
        public string name;
        public string __class = "PrinterSlot";
        public PrinterSlotMetaData metaData = new PrinterSlotMetaData();

        public List<OutputFormat> supportedOutputFormats = new List<OutputFormat>();

        public PrinterSlot(string id, string name)
        {
            this.id = id;
            this.name = name;
            supportedOutputFormats = new List<OutputFormat>();
        }
    }

    public class PrinterSlotMetaData
    {
    }
}
