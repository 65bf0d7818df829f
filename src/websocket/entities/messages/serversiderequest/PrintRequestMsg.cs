/*
 * Print request parsed from server JSON; it has no constructor, so the JSON fills its public
 * fields.
 */
namespace Garravia.CloudPrintAgent.websocket.entities.messages.serversiderequest
{
    public class PrintRequestMsg
    {
        public string requestId;
        public Printer printer;
        public PrintJob printJob;
        public PrintRequestMsgMetaData metaData = new PrintRequestMsgMetaData();
    }

    public class PrintRequestMsgMetaData
    {
    }
}
