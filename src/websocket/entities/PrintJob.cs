/*
 * Job payload of a print request; the client decodes data as base64 image bytes.
 */
namespace Garravia.CloudPrintAgent.websocket.entities
{
    public class PrintJob
    {
        public string dataFormat;
        public string data;
        

        public PrintJob(string dataFormat, string data)
        {
            this.dataFormat = dataFormat;
            this.data = data;
        }

    }
}
