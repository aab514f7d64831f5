/*
 * Sends an HTTP request and returns its response asynchronously.
 */
namespace CapCap.Contracts.Services;

public interface IHttpClinetService
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
}
