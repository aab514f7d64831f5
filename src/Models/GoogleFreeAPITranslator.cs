using CapCap.Contracts.Model;
using CapCap.Contracts.Services;
using System.Net.Http;
using System.Text.Json;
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
            await Task.CompletedTask;

            return originalText;
        }
    }
}
