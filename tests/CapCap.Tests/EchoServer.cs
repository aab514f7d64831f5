using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CapCap.Tests;

/// <summary>
/// A loopback HTTP server that answers each request with what it received: the body (parsed when
/// it is JSON, else as text), the content type and the headers. The path "/fail" answers 500 and
/// "/plain" answers the body as plain text.
/// </summary>
internal sealed class EchoServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public string Url { get; }

    public int Requests { get; private set; }

    public EchoServer()
    {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            Requests++;

            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var body = await reader.ReadToEndAsync();
            JsonNode? received;
            try { received = JsonNode.Parse(body); }
            catch (JsonException) { received = JsonValue.Create(body); }

            var headers = new JsonObject();
            foreach (string name in context.Request.Headers.AllKeys!)
            {
                headers[name] = context.Request.Headers[name];
            }
            var answer = new JsonObject
            {
                ["received"] = received,
                ["contentType"] = context.Request.ContentType,
                ["headers"] = headers,
            };

            var path = context.Request.Url!.AbsolutePath;
            context.Response.StatusCode = path == "/fail" ? 500 : 200;
            var bytes = Encoding.UTF8.GetBytes(path == "/plain" ? body : answer.ToJsonString());
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
