/*
 * Survey reply listing discovered printers, tagged by __class with empty metadata. The second
 * constructor takes the list straight from a discovery result, which the client uses for both of
 * its survey replies.
 */
using System.Collections.Generic;
using Garravia.CloudPrintAgent.websocket.entities;

namespace Garravia.CloudPrintAgent.websocket.entities.messages.clientresponse
{
    public class PrinterSurveyResponseMsg
    {
        public List<Printer> printers;
        public string __class = "PrinterSurveyResponseMsg";
        public PrinterSurveyResponseMsgMetaData metaData = new PrinterSurveyResponseMsgMetaData();

        public PrinterSurveyResponseMsg(List<Printer> printers) => this.printers = printers;
        public PrinterSurveyResponseMsg(DiscoverResult discoveryResult) => printers = discoveryResult.Printers;
    }

    public class PrinterSurveyResponseMsgMetaData
    {
    }
}
