/*
 * Tests HTTP POST translation against a local echo server, which replies with what it received.
 * Bind reads a preset from JSON text and points its URL at the server, and Config fills a preset
 * template with request rows, headers and response keys. TranslateAsync runs one translation and
 * returns the translated text. Response keys walk into the echoed JSON to pick out the result, so
 * each test can check both what was sent and how the answer was read.
 */
using System.Text;
using System.Text.Json.Nodes;
using CapCap.Enums;
using CapCap.Helpers;
using CapCap.Models;
using CapCap.Services;
using Microsoft.Extensions.Configuration;

namespace CapCap.Tests;

/// <summary>
/// A caption translated by a preset of type HttpPost: the preset's configuration is read the way
/// appsettings.json is, and the translator runs through CloudTranslatorClient and HttpClientService.
/// </summary>
public class HttpPostTranslatorTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test has its own server, and
    /// Requests counts only that test's calls.
    /// </summary>
    private readonly EchoServer _server = new();

    /// <summary>
    /// xUnit calls Dispose after each test, which closes the listener.
    /// </summary>
    public void Dispose() => _server.Dispose();

    private HttpPostConfiguration Bind(string json)
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json)))
            .Build();
        var config = configuration.GetSection("HttpPost").Get<HttpPostConfiguration>()!;
        config.TargetURL = _server.Url + config.TargetURL;
        return config;
    }

    private static async Task<string?> TranslateAsync(HttpPostConfiguration config, string text)
    {
        // The using declaration disposes the client once TranslatedText has been read.
        using var client = new CloudTranslatorClient(new HttpClientService(), TranslatorType.HttpPost.Construct(null!, null!), config);
        await client.TranslateAsync(text);
        return client.TranslatedText;
    }

    /// <summary>
    /// With $$ the single braces are literal JSON, and only double-braced names such as {{path}}
    /// are interpolated.
    /// </summary>
    private static string Config(string contentType, string bodies, string responseKeys, string path = "translate", string headers = "") => $$"""
        { "HttpPost": {
            "TargetURL": "{{path}}",
            "RequestConfiguration": { "ContentType": "{{contentType}}", "Headers": [ {{headers}} ], "Bodies": [ {{bodies}} ] },
            "ResponseConfiguration": { "ContentType": "APPLICATION_JSON", "Bodies": [ {{responseKeys}} ] } } }
        """;

    [Fact]
    public async Task TranslatesTheCaptionTextThroughTheConfiguredApi()
    {
        // The request body is {"q":"Hello world"}, the server answers {"received":{"q":"Hello
        // world"},...}, and the keys received then q lead back to the sent text.
        var config = Bind(Config("APPLICATION_JSON",
            """{ "Key": "q", "ValueKind": "Text" }""",
            """{ "Key": "received" }, { "Key": "q" }"""));

        Assert.Equal("Hello world", await TranslateAsync(config, "Hello world"));
    }

    [Fact]
    public async Task BuildsTheJsonBodyFromItsRows()
    {
        // Array and Object rows hold the number of rows that follow them; values bound from the
        // settings file arrive as strings.
        var config = Bind(Config("APPLICATION_JSON", """
            { "Key": "text", "ValueKind": "Text" },
            { "Key": "str", "ValueKind": "String", "Value": "5" },
            { "Key": "num", "ValueKind": "Number", "Value": 5 },
            { "Key": "flag", "ValueKind": "Boolean", "Value": true },
            { "Key": "list", "ValueKind": "Array", "Value": 2 },
            { "Key": "", "ValueKind": "Number", "Value": 1.5 },
            { "Key": "inner", "ValueKind": "String", "Value": "v" },
            { "Key": "obj", "ValueKind": "Object", "Value": 1 },
            { "Key": "off", "ValueKind": "Boolean", "Value": false }
            """, """{ "Key": "received" }"""));

        // With "received" as the only response key, the translated text is the echoed request body
        // as a JSON string.
        var received = JsonNode.Parse((await TranslateAsync(config, "hi"))!)!;

        // Inside list, the keyless 1.5 row becomes a plain element and the keyed inner row becomes
        // a one-member object, while obj takes the single row after it.
        Assert.Equal("""{"text":"hi","str":"5","num":5,"flag":true,"list":[1.5,{"inner":"v"}],"obj":{"off":false}}""",
            received.ToJsonString());
    }

    [Fact]
    public async Task SendsTheHeadersAndFollowsArrayIndexKeys()
    {
        // The body is {"list":["a","b"]}, so the keys received, list and array index 1 select the
        // second element, the text "b".
        var config = Bind(Config("APPLICATION_JSON",
            """{ "Key": "list", "ValueKind": "Array", "Value": 2 }, { "Key": "", "ValueKind": "String", "Value": "a" }, { "Key": "", "ValueKind": "Text" }""",
            """{ "Key": "received" }, { "Key": "list" }, { "Key": "1", "IsArrayIndex": true }""",
            headers: """{ "FieldName": "X-Api-Key", "FieldValue": "secret" }, { "FieldName": "", "FieldValue": "skipped" }"""));

        Assert.Equal("b", await TranslateAsync(config, "b"));

        // With no response keys, the translated text is the server's whole answer, which carries
        // the received headers and content type.
        config.ResponseConfiguration.Bodies.Clear();
        var answer = JsonNode.Parse((await TranslateAsync(config, "b"))!)!;
        Assert.Equal("secret", (string?)answer["headers"]!["X-Api-Key"]);
        // StartsWith is used because the content type may carry parameters after the media type.
        Assert.StartsWith("application/json", (string?)answer["contentType"]);
    }

    [Fact]
    public async Task BuildsAnEscapedFormBody()
    {
        var config = Bind(Config("APPLICATION_FORM",
            """{ "Key": "text", "ValueKind": "Text" }, { "Key": "target", "ValueKind": "String", "Value": "ja" }""",
            """{ "Key": "received" }"""));

        // The space becomes %20 and the ampersand becomes %26, and the two fields are joined with
        // "&".
        Assert.Equal("text=a%20%26%20b&target=ja", await TranslateAsync(config, "a & b"));
    }

    [Fact]
    public async Task WithoutResponseKeysGivesTheRawBody()
    {
        // The "/plain" path echoes the raw request body, and with no response keys that body is
        // returned as it stands.
        var config = Bind(Config("APPLICATION_JSON", """{ "Key": "q", "ValueKind": "Text" }""", "", path: "plain"));

        Assert.Equal("""{"q":"raw"}""", await TranslateAsync(config, "raw"));
    }

    [Fact]
    public async Task EmptyTextSendsNoRequest()
    {
        var config = Bind(Config("APPLICATION_JSON", """{ "Key": "q", "ValueKind": "Text" }""", """{ "Key": "received" }"""));

        // Empty text gives an empty result, and a request count of zero shows that no request was
        // sent.
        Assert.Equal(string.Empty, await TranslateAsync(config, string.Empty));
        Assert.Equal(0, _server.Requests);
    }

    [Fact]
    public async Task ErrorsThatBecomeToasts()
    {
        // The echoed JSON has no "nothing" key, so reading fails, and the exception's Response
        // holds the answer text that includes "received".
        var missingKey = Bind(Config("APPLICATION_JSON", """{ "Key": "q", "ValueKind": "Text" }""", """{ "Key": "received" }, { "Key": "nothing" }"""));
        var missing = await Assert.ThrowsAsync<HttpResponseException>(() => TranslateAsync(missingKey, "x"));
        Assert.Contains("\"received\"", missing.Response);

        // A form request to "/plain" gets back the raw "q=x", which is not JSON, so the response
        // keys cannot be read.
        var unreadable = Bind(Config("APPLICATION_FORM", """{ "Key": "q", "ValueKind": "Text" }""", """{ "Key": "received" }""", path: "plain"));
        Assert.Equal("q=x", (await Assert.ThrowsAsync<HttpResponseException>(() => TranslateAsync(unreadable, "x"))).Response);

        // The "/fail" path answers with status 500, which surfaces as an HttpRequestException.
        var failing = Bind(Config("APPLICATION_JSON", """{ "Key": "q", "ValueKind": "Text" }""", """{ "Key": "received" }""", path: "fail"));
        await Assert.ThrowsAsync<HttpRequestException>(() => TranslateAsync(failing, "x"));
    }
}
