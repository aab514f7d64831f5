using CapCap.Contracts.Services;

namespace CapCap.Services;

internal class HttpClientService : IHttpClinetService
{
    /// <summary>
    /// One client is shared by every request, with at most four concurrent connections per server.
    /// </summary>
    private readonly HttpClient _httpClient = new(new HttpClientHandler() { MaxConnectionsPerServer = 4 });

    public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) => await _httpClient.SendAsync(request);
}
