// Stand-in for the print cloud server, which cannot be had here: it accepts an agent's websocket,
// prints what the agent sends and sends the agent each line typed on standard input, except
// "print PRINTER FILE", which sends a PrintRequestMsg carrying the file.
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

var prefix = args.Length > 0 ? args[0] : "http://localhost:8181/";
var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Listening on {prefix}");
WebSocket? agent = null;
_ = Task.Run(SendTypedLines);

while (true)
{
    var context = await listener.GetContextAsync();
    if (!context.Request.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        context.Response.Close();
        continue;
    }

    var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
    Console.WriteLine($"Agent connected to {context.Request.Url?.AbsolutePath} with x-mhprintcloud-auth: {context.Request.Headers["x-mhprintcloud-auth"]}");
    agent = socket;
    _ = Task.Run(() => PrintReceived(socket));
}

async Task PrintReceived(WebSocket socket)
{
    var buffer = new byte[64 * 1024];
    var message = new MemoryStream();
    try
    {
        while (true)
        {
            var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                break;
            }

            message.Write(buffer, 0, result.Count);
            if (result.EndOfMessage)
            {
                Console.WriteLine("Received: " + Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
            }
        }
    }
    catch (WebSocketException)
    {
    }

    Console.WriteLine("Agent disconnected");
}

async Task SendTypedLines()
{
    string? line;
    while ((line = Console.ReadLine()) != null)
    {
        if (agent == null)
        {
            Console.WriteLine("No agent connected");
            continue;
        }

        var words = line.Split(' ', 3);
        if (words.Length == 3 && words[0] == "print")
        {
            if (!File.Exists(words[2]))
            {
                Console.WriteLine("No file " + words[2]);
                continue;
            }

            var requestId = Guid.NewGuid().ToString();
            line = JsonSerializer.Serialize(new
            {
                __class = "PrintRequestMsg",
                requestId,
                printer = new { id = words[1] },
                printJob = new { dataFormat = Path.GetExtension(words[2]).TrimStart('.'), data = Convert.ToBase64String(File.ReadAllBytes(words[2])) }
            });
            Console.WriteLine($"Sent PrintRequestMsg {requestId}");
        }

        await agent.SendAsync(Encoding.UTF8.GetBytes(line), WebSocketMessageType.Text, true, CancellationToken.None);
    }
}
