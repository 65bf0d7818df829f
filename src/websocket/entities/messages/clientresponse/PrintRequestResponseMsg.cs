/*
 * Reply to a print request, carrying the server's request id and whether printing returned without
 * an exception.
 */
namespace Garravia.CloudPrintAgent.websocket.entities.messages.clientresponse
{
    public class PrintRequestResponseMsg
    {
        public string requestId;
        public bool successful;
        public string __class = "PrintRequestResponseMsg";

        public PrintRequestResponseMsg(string requestId, bool successful)
        {
            this.requestId = requestId;
            this.successful = successful;
        }
    }
}
