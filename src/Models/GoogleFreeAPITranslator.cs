/*
 * Translates text with a single GET request to Google's public translate endpoint, sending the
 * language tags of the two Language values and the escaped text as query parameters, then joins
 * the translated pieces from the returned JSON array.
 */
using CapCap.Contracts.Model;
using CapCap.Contracts.Services;
using System.Net.Http;
using System.Text.Json.Nodes;
using CapCap.Helpers;
using Windows.Globalization;

namespace CapCap.Models {
    public class GoogleFreeAPITranslator : ICloudTranslator {
        private static readonly string s_baseUri = "https://translate.googleapis.com/translate_a/single?client=gtx&dt=t";

        public Language SourceLanguage { get; init; }
        public Language TargetLanguage { get; init; }

        public GoogleFreeAPITranslator(Language sourceLanguage, Language targetLanguage) {
            SourceLanguage = sourceLanguage;
            TargetLanguage = targetLanguage;
        }

        public async Task<string> TranslateAsync(IHttpClinetService httpClientService, string originalText, object extraData) {
            // Null or empty input returns an empty string without any request.
            if (string.IsNullOrEmpty(originalText)) return string.Empty;

            var request = new HttpRequestMessage(HttpMethod.Get,
                $"{s_baseUri}&sl={SourceLanguage.LanguageTag}&tl={TargetLanguage.LanguageTag}&q={Uri.EscapeDataString(originalText)}");
            // A non-success status throws here before the body is read, and the response is
            // disposed when the method ends.
            using var response = (await httpClientService.SendAsync(request)).EnsureSuccessStatusCode();
            var responseContent = await response.Content.ReadAsStringAsync();

            // The answer's first element lists the translated segments; each segment starts with its piece of the translation.
            try {
                return string.Concat(JsonNode.Parse(responseContent)![0]!.AsArray().Select(segment => (string?)segment![0]));
            } catch (Exception) {
                // Any parse failure, including a missing element, is rethrown with the raw body
                // attached.
                throw new HttpResponseException(responseContent, "Unable to parse response body.\n" + responseContent);
            }
        }
    }
}
