/*
 * Keeps a websocket session with the print server and answers its requests. ConnectAndListen
 * builds the client with an API key header, sends a printer survey, subscribes the message handler
 * and then starts the connection. Incoming text is routed by content: a ping gets a pong, print
 * requests are decoded and printed with the result reported by request id, and survey requests get
 * a fresh discovery. Every reply is JSON except the pong, and sends run on the thread pool without
 * being awaited.
 */
using System;
using Garravia.CloudPrintAgent.websocket.entities.messages.clientresponse;
using Websocket.Client;
using Garravia.CloudPrintAgent.websocket.entities.messages.serversiderequest;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garravia.CloudPrintAgent.websocket.entities.formatting;

namespace Garravia.CloudPrintAgent.websocket
{
    public class GarraviaPrinterCloudWebSocketClient : IDisposable
    {
        private readonly PicturePrintService _picturePrintService;
        private readonly PrinterDiscovery _printerDiscovery;
        private readonly string _apiKey;
        private WebsocketClient _client;

        public GarraviaPrinterCloudWebSocketClient(PicturePrintService picturePrintService, PrinterDiscovery printerDiscovery, string apiKey)
        {
            _picturePrintService = picturePrintService;
            _printerDiscovery = printerDiscovery;
            _apiKey = apiKey;
        }

        public void ConnectAndListen(Uri uri)
        {

            // The client reconnects when no message has arrived for an hour.
            _client = new WebsocketClient(uri, CreateClientWebSocket)
            {
                ReconnectTimeout = TimeSpan.FromHours(1)
            };
            
            _client.ReconnectionHappened.Subscribe(info =>
                Console.WriteLine($"Reconnection happened, type: {info.Type}"));

            var printerSurveyResponseMsg = new PrinterSurveyResponseMsg(_printerDiscovery.Discover());
            Send(_client, printerSurveyResponseMsg);
            _client.MessageReceived
                .Subscribe(msg =>
                {
                    // Pings are matched exactly and answered with the bare text "mhpong", not a
                    // JSON object.
                    if (msg.Text == "mhping")
                    {
                        Console.WriteLine("Server sent a PING");
                        Send(_client, "mhpong");
                    }
                    else if (msg.Text.Contains("PrintRequestMsg"))
                    {
                        // Other messages are matched by substring on the class name; print is
                        // tested before survey, so text containing both names is treated as a
                        // print request.
                        Console.WriteLine("Server requested a print: " + msg.Text);
                        Print(_client, msg);
                    }
                    else if (msg.Text.Contains("PrinterSurveyRequestMsg"))
                    {
                        Console.WriteLine("Server requested a printer survey: " + msg.Text);
                        RespondPrinterSurvey(_client);
                    }
                    else
                        Console.WriteLine($"Got an unknown request from server: {msg}");
                });
            _client.Start();
        }

        private ClientWebSocket CreateClientWebSocket()
        {
            var webSocket = new ClientWebSocket();
            // The API key travels in this request header on the opening handshake.
            webSocket.Options.SetRequestHeader("x-mhprintcloud-auth", _apiKey);
            return webSocket;
        }

        private void Print(WebsocketClient c, ResponseMessage msg)
        {
            // The request carries the target printer and a base64 payload holding the image bytes.
            var printRequest = JsonFormatter.Parse<PrintRequestMsg>(msg.Text);
            byte[] printData = System.Convert.FromBase64String(printRequest.printJob.data);

            try
            {
                // Success is reported once the picture has printed; a failure sends false instead.
                _picturePrintService.PrintPicture(printData, printRequest.printer);
                // The server's request id is sent back with the outcome so the reply can be paired
                // with its request.
                var successful = new PrintRequestResponseMsg(printRequest.requestId, true);
                Send(c, successful);
            }
            catch (Exception)
            {
                var notSuccessful = new PrintRequestResponseMsg(printRequest.requestId, false);
                Send(c, notSuccessful);

            }
        }

        private void RespondPrinterSurvey(WebsocketClient c)
        {
            var printerSurveyResponseMsg = new PrinterSurveyResponseMsg(_printerDiscovery.Discover());
            Send(c, printerSurveyResponseMsg);

        }

        private static void Send(WebsocketClient c, object msg)
        {
            // Objects are sent as indented JSON, including their __class tag field.
            var output = JsonFormatter.Format(msg);
            Send(c, output);
        }

        private static void Send(WebsocketClient c, string msg)
        {
            // Task.Run returns at once, so callers continue before the send completes and its
            // outcome is not observed here.
            Task.Run(() => c.Send(msg));
        }

        public void Dispose()
        {
            // Disposing closes the underlying websocket client; the field is null if
            // ConnectAndListen never ran.
            _client?.Dispose();
        }


    }
}
