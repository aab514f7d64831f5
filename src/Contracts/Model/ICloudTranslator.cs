/*
 * Translates text through a given HTTP client service, with extra per-call data.
 */
using CapCap.Contracts.Services;

namespace CapCap.Contracts.Model;

public interface ICloudTranslator
{
    Task<string> TranslateAsync(IHttpClinetService httpClientService, string originalText, object extraData);
}
