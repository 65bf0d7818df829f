/*
 * Printer record exchanged with the server as JSON and tagged by __class. Newtonsoft.Json fills it
 * through the constructor, matching parameters to fields by name; ToString returns the name for
 * log lines.
 */
using System.Collections.Generic;

namespace Garravia.CloudPrintAgent.websocket.entities
{
    public class Printer
    {
        /// <summary>
        /// Holds the queue's full name, which printing uses as the printer name.
        /// </summary>
        public string id;
        public string name;
        public string vendor;
        public string model;
        public string state;
        public List<PrinterSlot> slots;
        public string __class = "Printer";
        public PrinterMetaData metaData = new PrinterMetaData();

        public Printer(string id, string name, string vendor, string model, string state, List<PrinterSlot> slots)
        {
            this.id = id;
            this.name = name;
            this.vendor = vendor;
            this.model = model;
            this.state = state;
            this.slots = slots;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class PrinterMetaData
    {
    }
}
