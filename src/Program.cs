/*
 * Runs the agent as a Windows service through Topshelf: the host runs as LocalSystem, starts
 * automatically, and its start and stop callbacks drive PrintServiceHost. Start reads the agent
 * id, API key and server URL from app settings, wires the printing and discovery services into the
 * websocket client and connects; Stop disposes that client.
 */
using System;
using System.Configuration;
using System.Printing;
using Garravia.CloudPrintAgent.websocket;
using Garravia.CloudPrintAgent.websocket.entities;
using Topshelf;

namespace Garravia.CloudPrintAgent
{
    class Program
    {
        static void Main(string[] args)
        {
            HostFactory.Run(x =>
            {
                x.Service<PrintServiceHost>(s =>
                {
                    s.ConstructUsing(name => new PrintServiceHost());
                    s.WhenStarted((serviceListener, host) =>
                    {
                        serviceListener.Start();
                        return true;
                    });
                    s.WhenStopped((serviceListener, host) =>
                    {
                        serviceListener.Stop();
                        return true;
                    });
                });
                x.RunAsLocalSystem();
                x.SetServiceName("Dalvovan_Cloud_Print_Service");
                x.SetDisplayName("Dalvovan Cloud Print Service");
                x.SetDescription("Proxy used by the Dalvovan E-Commerce Suite to directly print on local printers.");
                x.DependsOnEventLog();
                x.StartAutomatically();
            });
        }

    }

    public class PrintServiceHost
    {
        private GarraviaPrinterCloudWebSocketClient _client;

        public void Start()
        {
            new PrinterDiscovery().Discover();

            var id = ConfigurationManager.AppSettings["AgentId"];
            var apiKey = ConfigurationManager.AppSettings["ApiKey"];
            var baseUrl = ConfigurationManager.AppSettings["CloudPrintServer"];
            var picturePrintService = new PicturePrintService();
            var printerDiscovery = new PrinterDiscovery();
            _client = new GarraviaPrinterCloudWebSocketClient(picturePrintService, printerDiscovery, apiKey);
            var uri = new Uri(baseUrl + "/agents/" + id);
            
            _client.ConnectAndListen(uri);
        }

        public void Stop()
        {
            // Clearing the field means a second Stop finds null and does nothing.
            _client?.Dispose();
            _client = null;
        }
    }
}
