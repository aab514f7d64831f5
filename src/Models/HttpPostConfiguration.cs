/*
 * Describes a user-defined HTTP POST translation endpoint and performs the request.
 * HttpPostConfiguration groups a target URL with request settings (content type, headers and a
 * flat list of body entries) and response settings (content type and a path of keys), and each
 * copy constructor deep-copies its collections. HttpPostTranslator.TranslateAsync receives such a
 * configuration as extraData and builds a JSON or form body from the entries, putting in language
 * tags and the text to translate. It adds the headers, posts through the injected client service,
 * then follows the response key path to pull out the translated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Threading.Tasks;
using CapCap.Contracts.Model;
using CapCap.Contracts.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using CapCap.Enums;
using CapCap.Helpers;
using Windows.Globalization;

namespace CapCap.Models;

public class HttpPostConfiguration : ObservableObject
{
    public string TargetURL { get; set; } = string.Empty;

    public HttpRequestConfiguration RequestConfiguration { get; set; } = new();

    public HttpResponseConfiguration ResponseConfiguration { get; set; } = new();

    public HttpPostConfiguration(){}

    public HttpPostConfiguration(HttpPostConfiguration config)
    {
        // A null source leaves the empty URL and fresh sub-configurations in place.
        if(config == null)
            return;
        TargetURL = config.TargetURL;
        // Deep copies, so editing the copy's headers or bodies does not touch the original
        // collections.
        RequestConfiguration = new HttpRequestConfiguration(config.RequestConfiguration);
        ResponseConfiguration = new HttpResponseConfiguration(config.ResponseConfiguration);
    }
}

public partial class HttpRequestConfiguration : ObservableObject
{
    [ObservableProperty]
    private HttpContentType contentType;

    [ObservableProperty]
    private ObservableCollection<HttpRequestHeader> headers = new();
    
    [ObservableProperty]
    private ObservableCollection<HttpRequestBody> bodies = new();

    public HttpRequestConfiguration(){}

    public HttpRequestConfiguration(HttpRequestConfiguration config)
    {
        ContentType = config.ContentType;
        foreach (var header in config.Headers)
        {
            Headers.Add(new (header));
        }
        foreach (var body in config.Bodies)
        {
            Bodies.Add(new(body));
        }
    }
}

public partial class HttpResponseConfiguration : ObservableObject
{
    [ObservableProperty]
    private HttpContentType contentType;
    
    [ObservableProperty]
    private ObservableCollection<HttpResponseBody> bodies = new();
    
    public HttpResponseConfiguration(){}

    public HttpResponseConfiguration(HttpResponseConfiguration config)
    {
        ContentType = config.ContentType;
        foreach (var body in config.Bodies)
        {
            Bodies.Add(new (body));
        }
    }
}

public class HttpPostTranslator : ICloudTranslator
{
    public Language SourceLanguage { get; init; }

    public Language TargetLanguage { get; init; }

    /// <summary>
    /// The languages are fixed per instance, while each TranslateAsync call supplies the endpoint
    /// configuration.
    /// </summary>
    public HttpPostTranslator(Language sourceLanguage,Language targetLanguage)
    {
        SourceLanguage = sourceLanguage;
        TargetLanguage = targetLanguage;
    }

    /// <summary>
    /// Used for form bodies, which have no nesting: only the language and text kinds are
    /// substituted, and every other kind, including Number, Array and Object, sends its raw Value.
    /// </summary>
    private object GetHttpQueryValue(HttpRequestBody body, string originalText)
    {
        return body.ValueKind switch
        {
            HttpQueryValueKind.SourceLanguage => SourceLanguage.LanguageTag,
            HttpQueryValueKind.TargetLanguage => TargetLanguage.LanguageTag,
            HttpQueryValueKind.Text => originalText,
            _ => body.Value
        };
    }
    
    /// <summary>
    /// Resolves the entry at beginIndex and reports in nextIndex where the next sibling starts. For
    /// Array and Object entries, Value holds the count of following entries that belong to it;
    /// those are consumed recursively, so nextIndex skips past all of them, nested children
    /// included.
    /// </summary>
    private object GetHttpQueryValue(IList<HttpRequestBody> bodies,int beginIndex, string originalText,out int nextIndex)
    {
        var body = bodies[beginIndex];
        nextIndex = beginIndex + 1;
        return body.ValueKind switch
        {
            HttpQueryValueKind.SourceLanguage => SourceLanguage.LanguageTag,
            HttpQueryValueKind.TargetLanguage => TargetLanguage.LanguageTag,
            HttpQueryValueKind.Text => originalText,
            HttpQueryValueKind.Number => MyUtility.ConvertObjToDouble(body.Value),
            HttpQueryValueKind.Boolean => MyUtility.ConvertObjToBoolean(body.Value),
            HttpQueryValueKind.Array => CreateJsonArray(bodies, nextIndex, Convert.ToInt32(body.Value),originalText,out nextIndex),
            HttpQueryValueKind.Object => CreateJsonObject(bodies, nextIndex, Convert.ToInt32(body.Value),originalText,out nextIndex),
            _ => body.Value
        };
    }

    private Dictionary<string, object> CreateJsonObject(IList<HttpRequestBody> bodies, string originalText)
    {
        // A size of -1 means no limit, so the top-level object takes every entry.
        return CreateJsonObject(bodies, 0, -1, originalText, out _);
    }
    
    /// <summary>
    /// Example: entries a(Object, Value 2), b(Text), c(Number "1"), d(String "x"). At i=0, a
    /// recurses from index 1 with size 2, takes b and c and returns nextIndex 3; the loop resumes
    /// at d, giving {a:{b:text,c:1}, d:"x"}. A repeated key overwrites the earlier value.
    /// </summary>
    private Dictionary<string, object> CreateJsonObject(IList<HttpRequestBody> bodies,int beginIndex,int size, string originalText,out int nextIndex)
    {
        var json = new Dictionary<string, object>();
        var end = size >= 0 ? size : int.MaxValue;
        nextIndex = beginIndex;
        // The loop advances by nextIndex, not i++, because a child container may have consumed
        // several entries.
        for (var i = beginIndex; i < bodies.Count;i = nextIndex)
        {
            // end counts the children still to take; a size of 0 yields an empty container and
            // leaves nextIndex at beginIndex.
            if (end <= 0)
                break;
            json[bodies[i].Key] = GetHttpQueryValue(bodies,i, originalText,out nextIndex);
            end--;
        }

        return json;
    }
    
    private ArrayList CreateJsonArray(IList<HttpRequestBody> bodies,int beginIndex,int size, string originalText,out int nextIndex)
    {
        var jsonList = new ArrayList();
        var end = size >= 0 ? size : int.MaxValue;
        nextIndex = beginIndex;
        for (var i = beginIndex; i < bodies.Count; i = nextIndex)
        {
            if (end <= 0)
                break;
            var key = bodies[i].Key;
            var value = GetHttpQueryValue(bodies, i, originalText,out nextIndex);
            // Entries with an empty key become bare elements; keyed ones are wrapped as
            // single-property objects, e.g. key n with value 1 becomes {"n":1}.
            jsonList.Add(string.IsNullOrEmpty(key) ? value : new Dictionary<string, object>{{key,value}} );
            end--;
        }
        return jsonList;
    }

    public async Task<string> TranslateAsync(IHttpClinetService httpClientService, string originalText, object extraData)
    {
        // Missing text or a configuration of the wrong type yields an empty result without sending
        // any request.
        if (extraData == null) return string.Empty;
        if (string.IsNullOrEmpty(originalText)) return string.Empty;
        if (extraData is not HttpPostConfiguration extraConfig) return string.Empty;

        var reqeustConfig = extraConfig.RequestConfiguration;
        var content = new StringBuilder();
        //construct content.
        if (reqeustConfig.ContentType == HttpContentType.APPLICATION_JSON)
        {
            //construct json.
            var json = CreateJsonObject(reqeustConfig.Bodies, originalText);
            content.Append(JsonSerializer.Serialize(json));
        }
        else if (reqeustConfig.ContentType == HttpContentType.APPLICATION_FORM)
        {
            var split = string.Empty;
            foreach (var body in reqeustConfig.Bodies)
            {
                // Pairs are joined with &, and only values are percent-escaped, e.g. text "a b"
                // under key q gives q=a%20b.
                content.Append(split).Append(body.Key).Append('=').Append(Uri.EscapeDataString(GetHttpQueryValue(body, originalText).ToString()));
                split = "&";
            }
        }
        else 
        {
            // Content types other than JSON and form are rejected before any request is built.
            throw new NotSupportedException();
        }

        var request = new HttpRequestMessage()
        {
            Method = HttpMethod.Post,
            Content = new StringContent(content.ToString(),Encoding.UTF8, reqeustConfig.ContentType.GetMIME()),
            RequestUri = new Uri(extraConfig.TargetURL),
        };
        foreach (var header in reqeustConfig.Headers)
        {
            // Headers without a name are skipped; the content type itself comes from the
            // StringContent, not from this list.
            if (string.IsNullOrEmpty(header.FieldName))
                continue;
            request.Headers.Add(header.FieldName, header.FieldValue);
        }

        // A non-success status throws from EnsureSuccessStatusCode, and the response is disposed
        // when the method returns.
        using var response = (await httpClientService.SendAsync(request)).EnsureSuccessStatusCode();

        var responseConfig = extraConfig.ResponseConfiguration;
        // With no key path configured, the whole response text is returned as is.
        if (responseConfig.Bodies.Count == 0)
        {
            return await response.Content.ReadAsStringAsync();
        }

        if (responseConfig.ContentType == HttpContentType.APPLICATION_JSON)
        {
            var responseContent = await response.Content.ReadAsStringAsync();
            JsonNode body;
            try
            {
                body = JsonNode.Parse(responseContent)!;
            }
            catch (JsonException)
            {
                // Text that is not JSON is reported with the raw body attached.
                throw new HttpResponseException(responseContent, "Unable to parse response body.\n" + responseContent);
            }

            // Each key descends one level. Example: keys "data", 0 (array index), "text" read
            // data[0].text.
            foreach (var key in responseConfig.Bodies)
            {
                // Property names are quoted in error messages and array indexes are not, e.g.
                // Key["data"] versus Key[0].
                var error = key.IsArrayIndex ? string.Empty : "\"";
                try
                {
                    // An index key that fails to parse falls back to 0. Indexing the wrong kind of
                    // node or past an array's end throws and is caught below, while a missing
                    // property yields null and is caught by the null check.
                    body = key.IsArrayIndex ? body?[Int32.TryParse(key.Key, out var intIndex) ? intIndex : 0] : body?[key.Key];
                }
                catch (Exception)
                {
                    throw new HttpResponseException(responseContent,$"Key[{error}{key.Key}{error}] does not exist in response.");
                }

                if (body == null)
                    throw new HttpResponseException(responseContent,$"Key[{error}{key.Key}{error}] does not exist in response.");
            }

            return body.ToString().Trim();
        }

        // A key path paired with a non-JSON response content type returns an empty string.
        return string.Empty;
    }
}
