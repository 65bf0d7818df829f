using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace CloudPrintAgent.Tests
{
    public class AgentTests
    {
        [Fact]
        public void StartConnectsWithTheApiKeyAndSendsTheSurveyStopDisconnects()
        {
            using (var server = new CloudServer())
            {
                var agent = server.StartAgent();
                server.WaitFor("Agent connected to /agents/test-agent with x-mhprintcloud-auth: test-key");
                // The lazy repetition takes whole lines after the first "Received:" up to the
                // first line that starts with "}". With indented JSON, only the closing brace of
                // the top-level object starts a line, so the match is exactly the first message.
                var first = server.WaitFor(@"Received: ([^\n]*\n)+?}");
                Assert.Contains("\"__class\": \"PrinterSurveyResponseMsg\"", first.Value);
                Assert.Contains("\"id\": \"PDF\"", first.Value);

                agent.Stop();
                server.WaitFor("Agent disconnected");
            }
        }

        [Fact]
        public void PingIsAnsweredWithPongAndAnUnknownMessageIsNotAnswered()
        {
            using (var server = new CloudServer())
            {
                var agent = server.StartAgent();
                server.Type("hello");
                server.Type("mhping");
                server.WaitFor("Received: mhpong");
                agent.Stop();
                server.WaitFor("Agent disconnected");

                // Two matches are the survey sent on connect and the pong, which proves that
                // "hello" got no reply.
                Assert.Equal(2, Regex.Matches(server.Output, "Received:").Count);
            }
        }

        [Fact]
        public void SurveyRequestIsAnsweredWithThePrinters()
        {
            using (var server = new CloudServer())
            {
                var agent = server.StartAgent();
                server.Type("{\"__class\":\"PrinterSurveyRequestMsg\"}");
                // [^$] excludes only a literal dollar sign, so it spans newlines. The pattern
                // therefore needs two surveys: the one sent on connect and the answer to the typed
                // request.
                var survey = server.WaitFor("(PrinterSurveyResponseMsg[^$]*){2}").Value;
                agent.Stop();

                Assert.Contains("\"__class\": \"Printer\"", survey);
                Assert.Contains("\"__class\": \"PrinterSlot\"", survey);
            }
        }

        [Fact]
        public void PictureIsPrintedOnCupsAndAnUnknownPrinterIsAnsweredNotSuccessful()
        {
            var file = Path.Combine(Path.GetTempPath(), "landscape.png");
            using (var picture = new Bitmap(300, 150))
            {
                picture.Save(file, ImageFormat.Png);
            }

            var jobs = CompletedPdfJobs();
            using (var server = new CloudServer())
            {
                var agent = server.StartAgent();
                server.Type("print PDF " + file);
                var id = server.WaitFor("Sent PrintRequestMsg (.*)").Groups[1].Value;
                server.WaitFor($"\"requestId\": \"{id}\",\\s*\"successful\": true");
                server.Type("print NoSuchPrinter " + file);
                // The output still holds the first "Sent PrintRequestMsg" line. Group 1 takes that
                // first id, the greedy (.|\n)* runs on to the last such line, and group 3 is the
                // id of the request just sent.
                id = server.WaitFor("Sent PrintRequestMsg (.*)\n(.|\n)*Sent PrintRequestMsg (.*)").Groups[3].Value;
                server.WaitFor($"\"requestId\": \"{id}\",\\s*\"successful\": false");
                // The pong round trip gives the agent time to send any further reply about the
                // failed request before the check that none reports success.
                server.Type("mhping");
                server.WaitFor("Received: mhpong");
                Assert.DoesNotMatch($"\"requestId\": \"{id}\",\\s*\"successful\": true", server.Output);
                agent.Stop();
            }

            // Polls up to 300 times at 100 ms, about 30 seconds, for CUPS to finish the job.
            for (var i = 0; i < 300 && CompletedPdfJobs() == jobs; i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            Assert.Equal(jobs + 1, CompletedPdfJobs());
        }

        private static int CompletedPdfJobs()
        {
            var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W completed -o PDF")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            var output = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            // Splitting on newline gives one more piece than there are lines: "a\nb\n" gives 3,
            // and empty output gives 1. Only the difference between two counts is used.
            return output.Split('\n').Length;
        }
    }
}
